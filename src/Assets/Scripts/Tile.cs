using UnityEngine;

namespace Assets.Scripts {
	//A tile of the board and where it stands now
	public class Tile {
		public GameObject GameObject;
		public int CurrentI, CurrentJ;
	}
}
