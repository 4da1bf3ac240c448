/*
 * Caches which static flashers have line of sight from this probe, so SoundSystem can light
 * flashers around a pulse without raycasting per pulse. Scan rebuilds the cached list; the
 * inspector flags rescan or colour the result for inspection.
 */
using UnityEngine;
using System.Collections;

public class SoundProbe : MonoBehaviour {
	public bool ScanNow;
	
	public bool Visualize;

	public SoundFlasher[] AllValidFlashers;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Both flags act once and clear themselves.
		if (ScanNow) {
			Scan(SoundSystem.ActiveSoundSystem.AllFlashers);
			ScanNow = false;
		}
		if (Visualize) {
			foreach (var f in SoundSystem.ActiveSoundSystem.AllFlashers) {
				f.renderer.material.color = Color.blue;
			}
			foreach (var f in AllValidFlashers) {
				f.renderer.material.color = Color.red;
			}
			Visualize = false;
		}
	}

	/// <summary>
	/// For each flasher, rays aim at its centre shifted by each entry in offsets; the first ray
	/// whose first hit is the flasher or its parent counts it as visible, and break skips remaining
	/// offsets.
	/// </summary>
	public void Scan (SoundFlasher[] allFlashers) {
		var validFlashers = new ArrayList();
		foreach (var f in allFlashers) {
			foreach (var offset in f.offsets) {
				RaycastHit whatIHit;
				Ray r = new Ray ();
				r.origin = transform.position;
				r.direction = (f.transform.position - transform.position) + offset;
				if ( Physics.Raycast (r, out whatIHit)) {
					if (whatIHit.collider == f.collider || (f.transform.parent != null && whatIHit.collider == f.transform.parent.collider)) {
						validFlashers.Add (f);
						break;
					}
				}
			}
		}
		AllValidFlashers = (SoundFlasher[])validFlashers.ToArray(typeof(SoundFlasher));
	}
}
