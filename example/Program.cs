// The start: does Unity's part on the engine stand-in in stubs/. It builds the scenes and prefabs (blank art),
// runs frames and hands on what the player types (see README.md).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public static class Program {
	/// <summary>
	/// Players added by "join", numbered from 1 so that none takes index 0; "leave" always removes
	/// the most recent one.
	/// </summary>
	static List<NetworkPlayer> joined = new List<NetworkPlayer>();

	/// <summary>
	/// Runs the setup once, then passes each line read from standard input to Command until the
	/// input ends.
	/// </summary>
	public static void Main () {
		Start();
		string line;
		while ((line = Console.ReadLine()) != null) {
			Command(line);
		}
	}

	public static void Start () {
		Engine.Reset();
		// Cleared along with the engine so that a repeated Start numbers joiners from 1 again.
		joined.Clear();
		Application.scenes.Add("Blindsight", () => Make("Networking", new Vector3(), typeof(NetworkView), typeof(Networking)));
		for (int i = 1; i < 4; i++) {
			// All three levels share the one builder, so Level1, Level2 and Level3 have the same
			// layout.
			Application.scenes.Add("Level" + i, Level);
		}
		// The two menu scenes build nothing.
		Application.scenes.Add("MainMenu", () => { });
		Application.scenes.Add("Menu", () => { });

		// The player prefab; its pulse, motor, input and both MouseLook components are switched
		// off below before it goes into Resources, so the stored copy holds them disabled.
		var player = Make("Shapeshifter", new Vector3(), typeof(NetworkView), typeof(Collider), typeof(AudioSource), typeof(CharacterMotor), typeof(FPSInputController), typeof(MouseLook), typeof(SonicPulse), typeof(MovingSoundFlasher));
		var eye = Make("Eye", new Vector3(), typeof(Camera), typeof(MouseLook));
		eye.transform.parent = player.transform;
		var pulse = player.GetComponent<SonicPulse>();
		pulse.enabled = player.GetComponent<CharacterMotor>().enabled = player.GetComponent<FPSInputController>().enabled = false;
		player.GetComponent<MouseLook>().enabled = eye.GetComponent<MouseLook>().enabled = false;
		// Walk, click and shoot pulses rise in rate, volume and speed of sound in that order, all
		// with the same 0.3 width.
		pulse.walkRate = 1f; pulse.walkVolume = 30f; pulse.walkSpeedOfSound = 20f; pulse.walkPulseWidth = 0.3f;
		pulse.clickRate = 2f; pulse.clickVolume = 200f; pulse.clickSpeedOfSound = 30f; pulse.clickPulseWidth = 0.3f;
		pulse.shootRate = 3f; pulse.shootVolume = 300f; pulse.shootSpeedOfSound = 40f; pulse.shootPulseWidth = 0.3f;
		pulse.shootSound = new AudioClip { name = "shot" };
		pulse.pingSound = new AudioClip { name = "ping" };
		pulse.deathSound = new AudioClip { name = "death" };
		// Four ghost prefabs, Ghost0 to Ghost3, each an empty parent with a hidden shape child;
		// their count matches the 0 to 3 that Random.Range(0, 4) picks on join.
		for (int i = 0; i < 4; i++) {
			var ghost = new GameObject("Ghost" + i);
			Make("Ghost" + i + " shape", new Vector3(), typeof(SoundFlasher), typeof(Renderer)).transform.parent = ghost.transform;
			ghost.GetComponentInChildren<Renderer>().enabled = false;
			// The MovingSoundFlasher is given the ghosts' names, not the objects.
			player.GetComponent<MovingSoundFlasher>().allPossibleGhosts.Add(ghost.name);
			Resources.Add(ghost);
		}
		Resources.Add(player);
		// Statue i gets offset height i/2 and scale i, so Statue2 sits 1 up at scale 2 and Statue3
		// sits 1.5 up at scale 3.
		for (int i = 1; i < 4; i++) {
			var statue = Make("Statue" + i, new Vector3(), typeof(StealableStatue)).GetComponent<StealableStatue>();
			statue.statueID = i;
			statue.offset = new Vector3(0f, i / 2f, 0f);
			statue.scale = new Vector3(i, i, i);
			statue.mesh = new Mesh { name = "Statue" + i + " mesh" };
			statue.material = new Material();
			Resources.Add(statue.gameObject);
		}
		// Comes after every scene and prefab is added, so whatever level 0 builds can find them.
		Application.LoadLevel(0);
	}

	/// <summary>
	/// Builds each level: the sound system, four flashers and a probe, two spawn points, the statue
	/// spawner and a chase camera tagged MainCamera.
	/// </summary>
	static void Level () {
		Make("SoundSystem", new Vector3(), typeof(NetworkView), typeof(SoundSystem));
		// The last flasher is hidden from the probe behind the first.
		foreach (var at in new[] { new Vector3(10f, 1f, 0f), new Vector3(5f, 1f, 5f), new Vector3(5f, 1f, -5f), new Vector3(13f, 1f, 0f) }) {
			// Each flasher gets a single offset of zero.
			Make("Flasher", at, typeof(Collider), typeof(Renderer), typeof(SoundFlasher)).GetComponent<SoundFlasher>().offsets = new List<Vector3> { new Vector3() };
		}
		Make("SoundProbe", new Vector3(5f, 1f, 0f), typeof(SoundProbe));
		// Both spawn points face the statue spawner.
		Make("SpawnPoint", new Vector3(0f, 1f, 0f), typeof(SpawnPoint));
		Make("SpawnPoint", new Vector3(0f, 1f, -3f), typeof(SpawnPoint));
		var spawner = Make("StatueSpawner", new Vector3(0f, 1f, 10f), typeof(Collider), typeof(NetworkView), typeof(AudioSource), typeof(StatueSpawner)).GetComponent<StatueSpawner>();
		// Physics.Raycast uses half of localScale.x as the radius, so scale 2 gives a sphere of
		// radius 1 that spans z 9 to 11 along its centre line.
		spawner.transform.localScale = new Vector3(2f, 2f, 2f);
		spawner.allStatues = new[] { "Statue1", "Statue2", "Statue3" };
		spawner.deathSound = new AudioClip { name = "statue" };
		spawner.statueModel = Make("Statue model", new Vector3(), typeof(MeshFilter), typeof(Renderer)).transform;
		spawner.statueModel.parent = spawner.transform;
		Make("Main Camera", new Vector3(0f, 10f, 0f), typeof(Camera), typeof(HardChaseCamera)).tag = "MainCamera";
	}

	/// <summary>
	/// Creates a named object at the position and adds the given component types in order; with no
	/// types it stays a bare object.
	/// </summary>
	static GameObject Make (string name, Vector3 position, params Type[] parts) {
		var go = new GameObject(name);
		go.transform.position = position;
		foreach (var part in parts) {
			go.AddComponent(part);
		}
		return go;
	}

	/// <summary>
	/// The first space-separated word picks the action, and unknown words do nothing. A missing or
	/// unparsable argument throws.
	/// </summary>
	public static void Command (string line) {
		string[] w = line.Split(' ');
		switch (w[0]) {
		case "click":
			// Queues the rest of the line as a button label, so "click A B" queues "A B".
			// GUILayout.Button returns true, and removes the label, when a button with exactly
			// that text is drawn.
			GUILayout.clicks.Add(string.Join(" ", w, 1, w.Length - 1));
			break;
		case "type":
			// Sets the text of the n-th text field drawn in a GUI pass, counting from 1; "type 2
			// hello world" gives field 2 the text "hello world".
			GUILayout.typed[int.Parse(w[1])] = string.Join(" ", w, 2, w.Length - 2);
			break;
		case "key":
			// Adds the key to the set that GetKeyDown reads.
			Input.keys.Add(Enum.Parse<KeyCode>(w[1]));
			break;
		case "frames":
			// A count of zero or less runs no frame but still prints.
			for (int i = int.Parse(w[1]); i > 0; i--) {
				Engine.Frame();
			}
			// Prints the GUI text lines, then every enabled renderer whose colour is not pure
			// black, as name, position and colour.
			foreach (var l in GUILayout.lines) {
				Console.WriteLine(l);
			}
			foreach (Renderer r in Object.FindObjectsOfType(typeof(Renderer))) {
				if (r.enabled && r.material.color != Color.black) {
					Console.WriteLine(r.gameObject.name + " " + r.transform.position + " " + r.material.color);
				}
			}
			break;
		case "join":
			// The other player's Network.Instantiate arriving, then its SonicPulse.Start telling its shape.
			var other = (GameObject)Object.Instantiate(Resources.Load("Shapeshifter"), new Vector3(float.Parse(w[1]), float.Parse(w[2]), float.Parse(w[3])), Quaternion.identity);
			// The first joiner gets owner index 1 and the next gets 2, which keeps their objects'
			// owner apart from this game's player, index 0.
			joined.Add(other.networkView.owner = new NetworkPlayer { index = joined.Count + 1 });
			// Picks ghost 0 to 3, with the upper bound excluded; RPCMode.All then calls
			// RPCSetCurrentGhost on the new object's own components.
			other.networkView.RPC("RPCSetCurrentGhost", RPCMode.All, Random.Range(0, 4));
			break;
		case "leave":
			// Sends OnPlayerDisconnected for the most recent joiner; with nobody joined,
			// joined[-1] throws ArgumentOutOfRangeException.
			Engine.Send("OnPlayerDisconnected", joined[joined.Count - 1]);
			joined.RemoveAt(joined.Count - 1);
			break;
		}
	}
}
