/*
 * Shows where a moving object was as heard by sound pulses, using short-lived "ghost" objects
 * instead of rendering the object itself. SoundSystem calls AddGhost whenever a pulse reaches this
 * object; hits are merged into the nearest live ghost, or a new ghost prefab is spawned at the
 * current position. Each ghost's SoundFlasher then fades its hits in and out, and Update destroys
 * ghosts that have gone quiet. On its first frame the component asks SoundSystem to rescan, so
 * objects spawned mid-game start receiving pulses.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovingSoundFlasher : MonoBehaviour {
	/// <summary>
	/// Hits within this distance (world units) of an existing ghost's parent are merged into that
	/// ghost rather than spawning another.
	/// </summary>
	const float POSSIBLE_GHOST_CLOSENESS = 1.5f;

	List<SoundFlasher> sensorGhosts = new List<SoundFlasher>();

	bool scanned;

	public List<string> allPossibleGhosts = new List<string>();
	public int currentGhost;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Runs once, on the first Update, so the SoundSystem's moving-flasher array includes this
		// newly created object.
		if (scanned == false) {
			SoundSystem.ActiveSoundSystem.ScanForMovingFlashers();
			scanned = true;
		}
		if (Camera.main != null) {
			for (int i = 0; i < sensorGhosts.Count; i ++) {
				var d = sensorGhosts[i];
				// A ghost is shown again once its SoundFlasher has lit it with any non-black
				// colour.
				if (d.renderer.enabled == false && d.renderer.material.color != Color.black) {
					d.renderer.enabled = true;
				}
				// Ghosts with no pending hits for more than half a second are removed; the parent
				// is destroyed when present, since the ghost prefab's SoundFlasher sits on a
				// child.
				if (d.TimeSinceLastHit > 0.5f) {
					if (d.transform.parent != null) {
						Destroy(d.transform.parent.gameObject);

					} else {
						Destroy(d.gameObject);
					}
					// Stepping i back keeps the loop on the element that slid into this slot after
					// RemoveAt.
					sensorGhosts.RemoveAt(i);
					i--;
				}
			}
		}
	}

	/// <summary>
	/// Ignored while the component is disabled, which SpawnPlayer and RPCKill use to stop ghosts
	/// being made for the local player and for dead players.
	/// </summary>
	public void AddGhost (float distance, float speedOfSound, float volume, float pulseWidth, Color color) {
		if (enabled) {
			float closest = float.PositiveInfinity;
			SoundFlasher soundFlasher = null;

			foreach (var g in sensorGhosts) {
				if (Vector3.Distance(g.transform.parent.position, transform.position) < closest) {
					soundFlasher = g;
					closest = Vector3.Distance(g.transform.parent.position, transform.position);
				}
			}

			// Example: the nearest ghost is 2.0 units away, which exceeds 1.5, so a new ghost is
			// spawned from the prefab named by currentGhost; at 1.0 units the hit goes to that
			// existing ghost.
			if (soundFlasher == null || closest > POSSIBLE_GHOST_CLOSENESS) {
				GameObject go = Instantiate(Resources.Load(allPossibleGhosts[currentGhost]), transform.position, transform.rotation) as GameObject;

				sensorGhosts.Add (go.GetComponentInChildren<SoundFlasher>());
				go.GetComponentInChildren<SoundFlasher>().AddHit(distance, speedOfSound, volume, pulseWidth, color);
			} else {
				soundFlasher.AddHit(distance, speedOfSound, volume, pulseWidth, color);
			}
		}
	}
};
