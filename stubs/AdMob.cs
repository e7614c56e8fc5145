// Stand-in for the ad service, which is not rebuilt here: it shows no ad and reports it closed at once.
namespace Assets.Scripts {
	public class AdMob {
		public static AdMob singleton = new AdMob ();

		public void ShowAd () {
			GameData.adVisible = false;
		}
	}
}
