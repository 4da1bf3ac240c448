/*
 * Lights an object with the colour of sound pulses that reach it, delayed by travel time. Each hit
 * waits until the wavefront has covered the pulse-to-object distance plus the object-to-camera
 * distance, then adds its colour scaled by remaining volume until the pulse's width has passed.
 * Colours of overlapping hits add together, and the material returns to black when nothing is
 * audible. TimeSinceLastHit lets MovingSoundFlasher retire idle ghosts.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundFlasher : MonoBehaviour {

	float timeSinceLastHit;

	public float TimeSinceLastHit {
		get {
			return timeSinceLastHit;
		}
	}

	List<SoundHit> hitTimeStamps = new List<SoundHit>();

	public List<Vector3> offsets;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (Camera.main != null) {

			float listenOffset = Vector3.Distance(transform.position, Camera.main.transform.position);
			Color addToColor = Color.black;
			for (int i = 0; i < hitTimeStamps.Count; i ++) {
				var s = hitTimeStamps[i];
				s.Update(Time.deltaTime);
				
				// Example: speed 10, Distance 5, camera 5 away gives a total path of 10, so the
				// hit becomes visible once Age exceeds 1.0.
				if (s.Age * s.SpeedOfSound > s.Distance + listenOffset) {
					// Brightness falls off with path length: Volume 20 and path 10 give (20-10)/20
					// = 0.5; paths at or beyond Volume give 0.
					addToColor += s.Color * Mathf.Clamp((s.Volume - (s.Distance + listenOffset)) / s.Volume, 0, 1);
				}

				// With PulseWidth 0.2 in the same example, the hit is dropped once Age exceeds
				// 1.2.
				if ((s.Age - s.PulseWidth) * s.SpeedOfSound > s.Distance + listenOffset) {
					s.Dispose = true;
				}
				
				if (hitTimeStamps[i].Dispose) {
					hitTimeStamps.RemoveAt(i);
					i--;
				}
			}


			if (addToColor != renderer.material.color) {
				renderer.material.color = addToColor;
			}

			// Stays at zero while any hit is pending and counts up only once the list is empty.
			if (hitTimeStamps.Count > 0) {
				timeSinceLastHit = 0f;
			} else {
				timeSinceLastHit += Time.deltaTime;
			}
		}
	}

	public void AddHit (float distance, float speedOfSound, float volume, float pulseWidth, Color color) {
		hitTimeStamps.Add(new SoundHit(distance, speedOfSound, volume, pulseWidth, color));
	}
};
