// Stand-in for the Unity engine, which cannot run here: objects, components and the scene they join.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public class Object {
		public string name;
		private bool destroyed;

		//Destroyed at once: Game asks for no delay
		public static void Destroy (Object obj, float t) {
			obj.destroyed = true;
			SceneManager.objects.Remove (obj as GameObject);
		}

		//A destroyed object compares equal to null, as the engine's do
		public static bool operator == (Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) {
			return !(a == b);
		}
		public override bool Equals (object other) {
			return ReferenceEquals (this, other);
		}
		public override int GetHashCode () {
			return base.GetHashCode ();
		}
	}

	public class GameObject : Object {
		public Transform transform = new Transform ();
		public bool activeSelf { get; private set; } = true;
		private List<Component> components = new List<Component> ();

		//A new object joins the current scene
		public GameObject () {
			name = "New Game Object";
			SceneManager.objects.Add (this);
		}

		public void SetActive (bool value) {
			activeSelf = value;
		}

		public T AddComponent<T> () where T : Component, new() {
			T component = new T ();
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () where T : Component {
			foreach (Component component in components) {
				if (component is T found) {
					return found;
				}
			}
			return null;
		}

		//Active objects of the current scene only
		public static GameObject Find (string name) {
			return SceneManager.objects.Find (o => o.activeSelf && o.name == name);
		}
	}

	public class Transform {
		public Vector3 position;
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
	}
}
