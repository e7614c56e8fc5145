using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//Does the Unity engine's part on the stand-in: builds the game's scene and runs its frames
public static class Engine {
	//The scene's canvases, each with the texts it holds and its buttons (the Buttons methods they call)
	public static readonly (string name, string[] texts, string[] buttons)[] canvases = {
		("OptionsMenu", new string[0], new [] { "OptionsLevelSelect", "OptionsHelp", "OptionsAbout", "OptionsSound", "OptionsDifficulty 0-3", "OptionsColorScheme 0-1", "OptionsClose" }),
		("LevelComplete", new [] { "LevelCompleteText" }, new string[0]),
		("LevelCompleteNoPeek", new [] { "LevelCompleteTextNoPeek" }, new string[0]),
		("PeekDialogue", new [] { "PeekDialogueCount" }, new [] { "PeekYes", "PeekRestartPartial", "PeekRestartFull", "PeekCancel" }),
		("PeekFail", new string[0], new [] { "PeekFailRestart", "PeekFailCancel" }),
		("PeekCountdown", new [] { "PeekCountdownText" }, new string[0]),
		("LevelSelect", new string[0], new [] { "LevelSelectEnter LEVEL", "LevelSelectBack" }),
		("LevelSelectConfirm", new [] { "LevSelConfQuestion" }, new [] { "LevelSelectYes", "LevelSelectNo" }),
		("HelpText", new string[0], new [] { "HelpClose" }),
		("AboutText", new [] { "AboutTextMessage1" }, new [] { "AboutClose" })
	};
	private static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour> ();

	//Builds the scene that Game.Start looks up by name
	public static void BuildScene () {
		SceneManager.objects.Clear ();
		SceneManager.loading = null;
		started.Clear ();
		new GameObject { name = "Main Camera" }.AddComponent<Camera> ();
		foreach (var canvas in canvases) {
			new GameObject { name = canvas.name }.AddComponent<Canvas> ();
			foreach (string text in canvas.texts) {
				new GameObject { name = text }.AddComponent<Text> ();
			}
		}
		foreach (string sound in new [] { "LevelCompleteSound", "TileSelectSound", "TileMoveSound" }) {
			new GameObject { name = sound }.AddComponent<AudioSource> ();
		}
		new GameObject { name = "Buttons" }.AddComponent<Buttons> ();
		new GameObject { name = "Game" }.AddComponent<Game> ();
	}

	//One frame, 1/60 s: the mouse as given, then Start once, Update and OnGUI for the scene's behaviours
	public static void Frame (bool held, bool up, float x, float y) {
		if (SceneManager.loading != null) {
			BuildScene ();
		}
		Input.mouseButton = held;
		Input.mouseButtonUp = up;
		Input.mousePosition = new Vector3 (x, y, 0.0f);
		var behaviours = new List<MonoBehaviour> ();
		foreach (GameObject o in SceneManager.objects) {
			MonoBehaviour behaviour = o.GetComponent<MonoBehaviour> ();
			if (o.activeSelf && behaviour != null && behaviour.enabled) {
				behaviours.Add (behaviour);
			}
		}
		foreach (MonoBehaviour behaviour in behaviours) {
			if (started.Add (behaviour)) {
				Call (behaviour, "Start");
			}
		}
		behaviours.ForEach (b => Call (b, "Update"));
		behaviours.ForEach (b => Call (b, "OnGUI"));
	}

	private static void Call (MonoBehaviour behaviour, string method) {
		behaviour.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (behaviour, null);
	}

	//Pressed at a world point for one frame and released the next
	public static void Tap (float x, float y) {
		Frame (true, false, x, y);
		Frame (false, true, x, y);
	}

	//Pressed for 0.6 s of frames, then released
	public static void Hold (float x, float y) {
		for (int f = 0; f < 36; f++) {
			Frame (true, false, x, y);
		}
		Frame (false, true, x, y);
	}

	public static void Wait (float seconds) {
		for (int f = 0; f < Mathf.RoundToInt (seconds * 60.0f); f++) {
			Frame (false, false, 0.0f, 0.0f);
		}
	}
}
