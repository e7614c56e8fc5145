/*
 * Keeps GameData in one text file in the application's data folder and loads it back. SaveAllData
 * writes ten single-value lines, then four boards of maxRows lines each. ReadAllData takes the
 * same lines off a queue in the same order, so a field added to one method must go in the same
 * place in the other. The two board sizes are read before any board, since ReadBoard loops over
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Assets.Scripts {
	//Saves GameData to a plain text file, a value a line and a board row a line
	public class DataIO {
		public static DataIO singleton = new DataIO ();

		private string SavePath () {
			return Path.Combine (Application.persistentDataPath, "save.txt");
		}

		public void SaveAllData () {
			var lines = new List<string> {
				"" + GameData.level, "" + GameData.highestLevel, "" + GameData.peekCount, "" + GameData.peekUsed,
				"" + GameData.difficulty, "" + GameData.colorScheme, "" + GameData.soundFXOn, "" + GameData.levelDrawn,
				"" + GameData.maxColumns, "" + GameData.maxRows
			};
			WriteBoard (lines, GameData.solution);
			WriteBoard (lines, GameData.peekSolution);
			WriteBoard (lines, GameData.partialSolution);
			WriteBoard (lines, GameData.partialFlags);
			File.WriteAllLines (SavePath (), lines);
		}

		//The board after a move: it is kept in the one file with the rest
		public void SaveSolution () {
			SaveAllData ();
		}

		//With no save, the new player's defaults stand
		public void ReadAllData () {
			if (!File.Exists (SavePath ())) {
				return;
			}
			var lines = new Queue<string> (File.ReadAllLines (SavePath ()));
			GameData.level = int.Parse (lines.Dequeue ());
			GameData.highestLevel = int.Parse (lines.Dequeue ());
			GameData.peekCount = int.Parse (lines.Dequeue ());
			GameData.peekUsed = bool.Parse (lines.Dequeue ());
			GameData.difficulty = int.Parse (lines.Dequeue ());
			GameData.colorScheme = int.Parse (lines.Dequeue ());
			GameData.soundFXOn = bool.Parse (lines.Dequeue ());
			GameData.levelDrawn = bool.Parse (lines.Dequeue ());
			GameData.maxColumns = int.Parse (lines.Dequeue ());
			GameData.maxRows = int.Parse (lines.Dequeue ());
			ReadBoard (lines, GameData.solution, s => s);
			ReadBoard (lines, GameData.peekSolution, s => s);
			ReadBoard (lines, GameData.partialSolution, s => s);
			ReadBoard (lines, GameData.partialFlags, bool.Parse);
		}

		/// <summary>
		/// Each row j becomes one line of maxColumns words, board[0, j] first; with 3 columns and 2
		/// rows that is two lines of three words. A null string cell becomes an empty word, and a
		/// bool becomes "True" or "False", which bool.Parse reads back.
		/// </summary>
		private void WriteBoard<T> (List<string> lines, T[,] board) {
			for (int j = 0; j < GameData.maxRows; j++) {
				var row = new string[GameData.maxColumns];
				for (int i = 0; i < GameData.maxColumns; i++) {
					row [i] = "" + board [i, j];
				}
				lines.Add (string.Join (" ", row));
			}
		}

		private void ReadBoard<T> (Queue<string> lines, T[,] board, Func<string, T> parse) {
			for (int j = 0; j < GameData.maxRows; j++) {
				// Split keeps empty words, so a null cell that was saved as an empty word comes
				// back as an empty string, not as null.
				string[] row = lines.Dequeue ().Split (' ');
				for (int i = 0; i < GameData.maxColumns; i++) {
					board [i, j] = parse (row [i]);
				}
			}
		}
	}
}
