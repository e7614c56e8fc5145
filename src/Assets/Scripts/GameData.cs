/*
 * Holds the game's state in static fields, so it lasts across scene loads and any script can read
 * or change it. DataIO saves progress, settings and the four boards, but not newGame,
 * restartPartial, adVisible or the button flags. Each board is MaxColumns + 3 by MaxRows, that is
 * 11 by 12, indexed [column, row]. maxColumns and maxRows start at 0 and bound the part that
 * DataIO writes.
 */
namespace Assets.Scripts {
	//The game's data, kept between scenes and saved by DataIO; a new player's defaults
	public static class GameData {
		public static bool newGame = true;
		public static int level = 1, highestLevel = 1;
		public static int peekCount = 3;
		public static bool peekUsed = false;
		public static bool soundFXOn = true;
		public static int difficulty = 0, colorScheme = 0;
		public static bool levelDrawn = false;
		public static int maxColumns = 0, maxRows = 0;
		public static string[,] solution = new string[Constants.MaxColumns + 3, Constants.MaxRows];
		public static string[,] peekSolution = new string[Constants.MaxColumns + 3, Constants.MaxRows];
		public static string[,] partialSolution = new string[Constants.MaxColumns + 3, Constants.MaxRows];
		public static bool[,] partialFlags = new bool[Constants.MaxColumns + 3, Constants.MaxRows];
		public static bool restartPartial = false;
		public static bool adVisible = false;

		//Set by the canvases' buttons
		public static bool levelSelectPressed = false, helpPressed = false, aboutPressed = false;
		public static int levelSelected = 0;
		public static bool levelSelectExit = false, levelSelectConfirm = false;
		public static bool peekYesPressed = false, peekCancelPressed = false;
		public static bool restartPartialPressed = false, restartFullPressed = false;
	}
}
