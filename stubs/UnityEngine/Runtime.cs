// Stand-in for the Unity engine, which cannot run here: time, input, screen, save folder and scenes.
// The host (example/) sets the input, runs the frames and builds a scene afresh when one is loaded.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime = 1.0f / 60.0f;
	}

	public static class Input {
		public static bool mouseButton, mouseButtonUp;
		public static Vector3 mousePosition;

		public static bool GetMouseButton (int button) {
			return mouseButton;
		}
		public static bool GetMouseButtonUp (int button) {
			return mouseButtonUp;
		}
	}

	//A portrait phone unless the host sets another screen
	public static class Screen {
		public static int width = 1080, height = 1920;
	}

	public static class Application {
		public static string persistentDataPath = Directory.CreateDirectory (Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.LocalApplicationData), "Game")).FullName;
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		//The current scene's objects, and the scene to build afresh before the next frame
		public static List<GameObject> objects = new List<GameObject> ();
		public static string loading;

		public static void LoadScene (string sceneName) {
			loading = sceneName;
		}
	}
}
