using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//The game's start on the stand-in engine: a typed command a line, and the screen after each
public static class Program {
	private const string usage = "usage: tap X Y | hold X Y | press NAME [ARG] | wait S | quit\n";

	public static void Main () {
		Engine.BuildScene ();
		Console.Write (Command ("wait 0"));
		string line;
		while ((line = Console.ReadLine ()) != null && line.Trim () != "quit") {
			Console.Write (Command (line));
		}
	}

	//Runs a command, then a second of frames so that an animation ends, and gives the screen
	public static string Command (string line) {
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		string word = words.Length > 0 ? words [0] : "";
		float x = 0.0f, y = 0.0f;
		bool point = words.Length == 3 && Number (words [1], out x) && Number (words [2], out y);
		if (word == "tap" && point) {
			Engine.Tap (x, y);
		} else if (word == "hold" && point) {
			Engine.Hold (x, y);
		} else if (word == "wait" && words.Length == 2 && Number (words [1], out x)) {
			Engine.Wait (x);
		} else if (!(word == "press" && words.Length >= 2 && words.Length <= 3 && Press (words [1], words.Length == 3 ? words [2] : ""))) {
			return usage;
		}
		Engine.Wait (1.0f);
		return Show ();
	}

	private static bool Number (string word, out float number) {
		return float.TryParse (word, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
	}

	//A click on a button of an open canvas: that method of the scene's Buttons, the argument converted to its parameter
	private static bool Press (string name, string arg) {
		var canvas = Array.Find (Engine.canvases, c => c.buttons.Any (b => b.Split (' ') [0] == name));
		if (canvas.name == null || !GameObject.Find (canvas.name).GetComponent<Canvas> ().enabled) {
			return false;
		}
		var method = typeof (Buttons).GetMethod (name);
		object[] args;
		try {
			args = Array.ConvertAll (method.GetParameters (), p => Convert.ChangeType (arg, p.ParameterType, CultureInfo.InvariantCulture));
		} catch (FormatException) {
			return false;
		}
		method.Invoke (GameObject.Find ("Buttons").GetComponent<Buttons> (), args);
		return true;
	}

	//The screen as the camera shows it: the open canvases, the board a row a line from the top, the icons
	public static string Show () {
		var screen = new StringBuilder ();
		foreach (var canvas in Engine.canvases) {
			if (GameObject.Find (canvas.name).GetComponent<Canvas> ().enabled) {
				screen.Append ("[" + canvas.name + "]");
				foreach (string text in canvas.texts) {
					screen.Append (" " + GameObject.Find (text).GetComponent<Text> ().text.Replace ('\n', ' '));
				}
				if (canvas.buttons.Length > 0) {
					screen.Append ("   press: " + string.Join (", ", canvas.buttons));
				}
				screen.AppendLine ();
			}
		}

		//Each place shows the tile nearest the camera; the icons are the smaller sprites
		var tiles = new Dictionary<(float x, float y), GameObject> ();
		var icons = new StringBuilder ();
		foreach (GameObject o in SceneManager.objects) {
			SpriteRenderer sr = o.GetComponent<SpriteRenderer> ();
			if (!o.activeSelf || sr == null) {
				continue;
			}
			Vector3 pos = o.transform.position;
			if (sr.sprite.rect.width < 100.0f) {
				icons.AppendLine (o.name + ": tap " + Text (pos.x + 0.25f) + " " + Text (pos.y + 0.25f));
			} else if (!tiles.TryGetValue ((pos.x, pos.y), out GameObject other) || pos.z < other.transform.position.z) {
				tiles [(pos.x, pos.y)] = o;
			}
		}
		var xs = tiles.Keys.Select (k => k.x).Distinct ().OrderBy (k => k).ToList ();
		screen.AppendLine (("Y \\ X  " + string.Concat (xs.Select (column => Text (column + 0.5f).PadRight (12)))).TrimEnd ());
		foreach (float row in tiles.Keys.Select (k => k.y).Distinct ().OrderByDescending (k => k)) {
			string names = string.Concat (xs.Select (column => (tiles.TryGetValue ((column, row), out GameObject tile) ? tile.GetComponent<SpriteRenderer> ().sprite.texture.name : "").PadRight (12)));
			screen.AppendLine ((Text (row + 0.5f).PadRight (7) + names).TrimEnd ());
		}
		return screen.Append (icons).ToString ();
	}

	private static string Text (float number) {
		return number.ToString ("0.##", CultureInfo.InvariantCulture);
	}
}
