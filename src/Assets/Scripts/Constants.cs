/*
 * Fixed values shared by the scripts: the board's size limits, the scene name that Buttons reloads
 * after a scheme change, and two-entry tables that give each colour scheme its colours, icon and
 * tile names and edge colour letters.
 */
using UnityEngine;

namespace Assets.Scripts {
	public static class Constants {
		public const int MaxColumns = 8;
		public const int MaxRows = 12;
		public const string sceneName = "Game";
		public const string copyright = "Copyright (c) 2026. All rights reserved.";

		//Colour schemes: 0 light, 1 dark
		//A tile's name holds its edge colours at 0, 2, 4 and 6 (up, right, down, left)
		public static Color[] gameBgColor = { new Color (1.0f, 1.0f, 1.0f), new Color (0.1f, 0.1f, 0.1f) };
		public static Color[] gameFontColor = { new Color (0.0f, 0.0f, 0.0f), new Color (1.0f, 1.0f, 1.0f) };
		public static string[] menuIcon = { "menu_icon", "menu_icon" };
		public static string[] peekIcon = { "peek_icon", "peek_icon" };
		/// <summary>
		/// Entry 0 has backgroundColor[0], 'w', at characters 0, 2, 4 and 6, and entry 1 has 'k',
		/// so a background tile shows the background colour on all four edges.
		/// </summary>
		public static string[] backgroundTile = { "w_w_w_w", "k_k_k_k" };
		public static string[] backgroundAnimTile = { "w_w_w_w_anim", "k_k_k_k_anim" };
		public static string[] blankTile = { "blank", "blank_dark" };
		public static char[] backgroundColor = { 'w', 'k' };
		public static char[] color1 = { 'r', 'c' };
		public static char[] color2 = { 'g', 'm' };
		public static char[] color3 = { 'b', 'y' };
	}
}
