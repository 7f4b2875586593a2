/*
 * Simulates taps on UI colliders. Every half second it gathers colliders on the "UI", "UI3D" and
 * "UI MTD" layers, picks a random one from a shuffle bag, and injects a short TouchScript touch at
 * its screen position. Tapped colliders go into recent, which only grows, so each collider is
 * tapped at most once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TouchScript;

public class UITest : MonoBehaviour {

	private float time;
	private List<Collider> recent = new List<Collider>();
	/// <summary>
	/// Unity runs this as a coroutine, looping while the application plays.
	/// </summary>
	IEnumerator Start () {
		while (Application.isPlaying) {
			yield return new WaitForSeconds(0.5f);
			URandom.ShuffleBagCollection<ColliderDistance> colliders = new URandom.ShuffleBagCollection<ColliderDistance>();
			
			Collider[] allColliders = FindObjectsOfType<Collider>();
			foreach (Collider c in allColliders) {
				if (c.gameObject.layer == LayerMask.NameToLayer("UI") ||
				    c.gameObject.layer == LayerMask.NameToLayer("UI3D") ||
				    c.gameObject.layer == LayerMask.NameToLayer("UI MTD")) {
					ColliderDistance d = new ColliderDistance();
					d.collider = c;
					d.distance = c.transform.position.z;
					// Excluding tapped colliders here keeps the bag to untapped candidates.
					if (!recent.Contains(c)) colliders.Add(d);
				}
			}
			
			if(colliders.Size > 0) {
				bool searching = true;
				while (searching) {
					ColliderDistance collider = colliders.Next();
					if(!recent.Contains(collider.collider)) {
						// Projecting through the orthographic UI camera places the touch over the
						// collider on screen.
						int id = TouchManager.Instance.BeginTouch(
							UICameraOrtho.Instance.camera.WorldToScreenPoint(collider.collider.transform.position),
						                                          TouchSource.Mobile
						                                          );
						// Yielding between begin and end keeps the touch active across at least
						// one frame.
						yield return new WaitForSeconds(0.05f);
						TouchManager.Instance.EndTouch(id);
						searching = false;
						recent.Add(collider.collider);
					}
				}
			}
			
			// time advances 0.5 per cycle and wraps to 0 once above 10.
			if (time > 10) {
				time = 0;
			}
			time += 0.5f;
		}
	}

	public class ColliderDistance {
		public Collider collider;
		public float distance;
	}
}
