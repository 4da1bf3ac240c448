/*
 * Central hub that all sound pulses pass through, reachable via the static ActiveSoundSystem.
 * Pulse and PulseUniversal broadcast an RPC to every peer, including the sender; each peer then
 * adds hits to static flashers and ghosts to moving flashers. A normal pulse reaches only the
 * static flashers visible from the probe nearest the pulse and the moving flashers visible by
 * direct raycast, while a universal pulse reaches all of them. Probes are scanned once in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundSystem : MonoBehaviour {
	public static SoundSystem ActiveSoundSystem = null;

	public SoundFlasher[] AllFlashers;

	public SoundProbe[] AllProbes = null;

	public MovingSoundFlasher[] AllMovingFlashers = null;

	// Use this for initialization
	void Start () {
		// Sets the static instance others call; Start must run before any SonicPulse or
		// MovingSoundFlasher uses it.
		ActiveSoundSystem = this;
		AllFlashers = GameObject.FindObjectsOfType(typeof(SoundFlasher)) as SoundFlasher[];
		AllProbes = GameObject.FindObjectsOfType(typeof(SoundProbe)) as SoundProbe[];
		AllMovingFlashers = GameObject.FindObjectsOfType(typeof(MovingSoundFlasher)) as MovingSoundFlasher[];

		foreach (var p in AllProbes) {
			p.Scan (AllFlashers);
		}
	}

	public void ScanForMovingFlashers () {
		AllMovingFlashers = GameObject.FindObjectsOfType(typeof(MovingSoundFlasher)) as MovingSoundFlasher[];
	}

	public void Pulse (Vector3 position, float speedOfSound, float volume, float pulseWidth, Color color) {
		// Legacy RPC parameters accept Vector3 but not Color, so RGB is packed into a Vector3 and
		// alpha is restored as 1 on receipt.
		networkView.RPC("RPCPulse", RPCMode.All, position, speedOfSound, volume, pulseWidth, new Vector3(color.r, color.g, color.b));
	}

	public void PulseUniversal (Vector3 position, float speedOfSound, float volume, float pulseWidth, Color color) {
		networkView.RPC("RPCPulseUniversal", RPCMode.All, position, speedOfSound, volume, pulseWidth, new Vector3(color.r, color.g, color.b));
	}

	/// <summary>
	/// Linear search for the closest probe; it seeds with AllProbes[0], so at least one probe must
	/// exist.
	/// </summary>
	public SoundProbe FindNearestProbe (Vector3 position) {
		SoundProbe nearestProbe = AllProbes[0];
		float minDist = float.PositiveInfinity;
		foreach (var sp in AllProbes) {
			if (Vector3.Distance(sp.transform.position, position) < minDist) {
				nearestProbe = sp;
				minDist = Vector3.Distance(sp.transform.position, position);
			}
		}
		return nearestProbe;
	}

	[RPC] void RPCPulse (Vector3 position, float speedOfSound, float volume, float pulseWidth, Vector3 color, NetworkMessageInfo info) {
		// Rescans first so players who joined or left since the last pulse are included.
		ScanForMovingFlashers();
		SoundProbe nearestProbe = FindNearestProbe(position);

		// Distance here is from the pulse origin only; SoundFlasher adds the distance to the
		// camera itself.
		foreach (var r in nearestProbe.AllValidFlashers) {
			r.AddHit(Vector3.Distance(r.transform.position, position), speedOfSound, volume, pulseWidth, new Color(color.x, color.y, color.z, 1f)); 
		}

		List<MovingSoundFlasher> visibleFromPosition = FlashersVisibleFromPosition(position);

		foreach (var f in visibleFromPosition) {
			// Gives each visible moving flasher a ghost hit; MovingSoundFlasher decides whether to
			// merge it or spawn a new ghost.
			f.AddGhost(Vector3.Distance(f.transform.position, position), speedOfSound, volume, pulseWidth, new Color(color.x, color.y, color.z, 1f));
		}
	}

	[RPC] void RPCPulseUniversal (Vector3 position, float speedOfSound, float volume, float pulseWidth, Vector3 color, NetworkMessageInfo info) {
		// Reaches every flasher with no visibility test, so shots are heard everywhere.
		ScanForMovingFlashers();
		foreach (var r in AllFlashers) {
			r.AddHit(Vector3.Distance(r.transform.position, position), speedOfSound, volume, pulseWidth, new Color(color.x, color.y, color.z, 1f)); 
		}
		foreach (var r in AllMovingFlashers) {
			r.AddGhost(Vector3.Distance(r.transform.position, position), speedOfSound, volume, pulseWidth, new Color(color.x, color.y, color.z, 1f));
		}
	}

	/// <summary>
	/// A flasher counts as visible only when the first collider the ray hits is its own or its
	/// parent's.
	/// </summary>
	List<MovingSoundFlasher> FlashersVisibleFromPosition (Vector3 position) {
		List<MovingSoundFlasher> visibleFlashers = new List<MovingSoundFlasher>();
		foreach (var f in AllMovingFlashers) {
			RaycastHit hit;
			Ray r = new Ray();
			r.origin = position;
			r.direction = f.transform.position - position;
			if (Physics.Raycast(r, out hit)) {
				if (f.collider == hit.collider || (f.transform.parent != null && hit.collider == f.transform.parent.collider)) {
					visibleFlashers.Add(f);
				}
			}
		}
		return visibleFlashers;
	}
};
