// Stand-in for the Unity engine, which cannot run here: rays and 2D hits.
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public struct Ray {
		public Vector3 origin, direction;

		public Ray (Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit2D {
		public BoxCollider2D collider;
	}

	public class BoxCollider2D : Behaviour {
	}

	public static class Physics2D {
		//Hits the collider of an active object whose sprite's box holds the point, the one nearest the camera
		public static RaycastHit2D Raycast (Vector2 origin, Vector2 direction) {
			RaycastHit2D hit = new RaycastHit2D ();
			float nearest = float.MaxValue;
			foreach (GameObject o in SceneManager.objects) {
				BoxCollider2D box = o.GetComponent<BoxCollider2D> ();
				SpriteRenderer sr = o.GetComponent<SpriteRenderer> ();
				if (!o.activeSelf || box == null || sr == null || sr.sprite == null) {
					continue;
				}
				Vector3 pos = o.transform.position;
				Rect rect = sr.sprite.rect;
				bool inside = origin.x >= pos.x && origin.x <= pos.x + rect.width / 100.0f && origin.y >= pos.y && origin.y <= pos.y + rect.height / 100.0f;
				if (inside && pos.z < nearest) {
					nearest = pos.z;
					hit.collider = box;
				}
			}
			return hit;
		}
	}
}
