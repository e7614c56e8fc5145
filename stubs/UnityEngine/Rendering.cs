// Stand-in for the Unity engine, which cannot run here: camera, canvases, texts, sprites and sounds.
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public class Camera : Behaviour {
		public Color backgroundColor;

		//The camera of the current scene
		public static Camera main {
			get {
				foreach (GameObject o in SceneManager.objects) {
					Camera camera = o.GetComponent<Camera> ();
					if (camera != null) {
						return camera;
					}
				}
				return null;
			}
		}

		//The stand-in's screen shows the world one unit to one unit
		public Ray ScreenPointToRay (Vector3 position) {
			return new Ray (position, new Vector3 (0.0f, 0.0f, 1.0f));
		}
	}

	public class Canvas : Behaviour {
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
	}

	//The pivot is not kept: Game gives every sprite a bottom-left one
	public class Sprite : Object {
		public Texture2D texture;
		public Rect rect;

		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class Texture2D : Object {
	}

	//The art is missing: each texture is a blank placeholder that keeps the name asked for
	public static class Resources {
		public static T Load<T> (string path) where T : Object, new() {
			return new T { name = path };
		}
	}

	//There is no sound device here: a sound writes a line naming its object
	public class AudioSource : Behaviour {
		public void Play () {
			System.Console.WriteLine ("sound: " + gameObject.name);
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = "";
		public Color color;
	}
}
