/*
 * Drives the lobby and match flow over Unity's legacy networking and master server. It persists
 * across scene loads, lists hosts or starts a server while unconnected, and once connected offers
 * a one-time level load followed by a one-time spawn. Spawning creates a networked player prefab,
 * enables its local-only control components and points the main camera's HardChaseCamera at it.
 * The chosen level number reaches clients through a buffered RPC sent when the server starts.
 */
using UnityEngine;

public class Networking : MonoBehaviour {
	string serverName = "Default Blindsight Server";
	int serverLevel = 1;
	string serverIP;
	bool canLoad = true;
	bool canSpawn;

	void Awake () {
		DontDestroyOnLoad(gameObject);
		Application.LoadLevel("MainMenu");

		// Requests hosts under the same game type string used later by RegisterHost, then
		// pre-fills the editable master server address.
		MasterServer.RequestHostList("Blindsight");
		serverIP = MasterServer.ipAddress;
	}

	void Update () {
		Debug.Log(serverLevel);
		Debug.Log(Application.loadedLevel);
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Network.Disconnect();
			Application.LoadLevel("Menu");
		}
	}
	
	void OnGUI ()
	{
		if (!Network.isServer && !Network.isClient)
		{
			serverIP = GUILayout.TextArea(serverIP);
			serverName = GUILayout.TextField(serverName);
			GUILayout.Label("Server Number: Should be 1-3.");
			int level;
			// The level field keeps its old value whenever the typed text does not parse as an
			// integer.
			if (int.TryParse(GUILayout.TextField(serverLevel.ToString()), out level))
				serverLevel = level;
			if (GUILayout.Button("Start Server"))
			{
				MasterServer.ipAddress = serverIP;
				// Up to 32 connections on port 25002; NAT punch-through is enabled only when the
				// machine has no public address.
				Network.InitializeServer(32, 25002, !Network.HavePublicAddress());				
				MasterServer.RegisterHost("Blindsight", serverName, "GGJ14. Fear the darkness.");
				// Buffered with OthersBuffered, so clients that connect later still receive the
				// level number.
				networkView.RPC("RPCSyncLevel", RPCMode.OthersBuffered, serverLevel);
			}
			
			if (GUILayout.Button("Refresh"))
			{
				MasterServer.ipAddress = serverIP;
				MasterServer.RequestHostList("Blindsight");
			}
			
			HostData[] data = MasterServer.PollHostList();
			foreach (var element in data)
			{
				GUILayout.BeginHorizontal();
				var name = element.gameName + " " + element.connectedPlayers + " / " + element.playerLimit;
				GUILayout.Label(name);
				GUILayout.Space(5);
				string hostInfo = "[";
				foreach (var host in element.ip)
					hostInfo = hostInfo + host + ":" + element.port + " ";
				hostInfo = hostInfo + "]";
				GUILayout.Label(hostInfo);
				GUILayout.Space(5);
				GUILayout.Label(element.comment);
				GUILayout.Space(5);
				GUILayout.FlexibleSpace();
				if (GUILayout.Button("Connect"))
				{
					Network.Connect(element);
				}
				GUILayout.EndHorizontal();
			}
		}
		else
		{
			// The flags limit each peer to one level load, and Spawn only becomes available after
			// that load.
			if (canLoad && GUILayout.Button("Load Level (This can take a long time)"))
			{
				Application.LoadLevel(serverLevel);
				canLoad = false;
				canSpawn = true;
			}
			if (canSpawn && GUILayout.Button("Spawn"))
			{
				// Only the server rerolls statues; their RPCs are buffered, so every client sees
				// the same statues.
				if (Network.isServer)
				{
					ResetStatues();
				}
				SpawnPlayer();
				canSpawn = false;
			}
		}
	}

	void SpawnPlayer () {
		// Select a random spawn location.
		SpawnPoint[] spawnPoints = FindObjectsOfType(typeof(SpawnPoint)) as SpawnPoint[];
		// Random.Range with integer bounds excludes the upper bound, so any spawn point index from
		// 0 to Length-1 can be chosen.
		Transform location = spawnPoints[Random.Range(0, spawnPoints.Length)].transform;
		GameObject player = Network.Instantiate(Resources.Load("Shapeshifter"), location.position, location.rotation, 0) as GameObject;
		player.GetComponentInChildren<Camera>().gameObject.GetComponent<MouseLook>().enabled = true;
		player.GetComponent<CharacterMotor>().enabled = true;
		player.GetComponent<FPSInputController>().enabled = true;
		player.GetComponent<SonicPulse>().enabled = true;
		player.GetComponent<MouseLook>().enabled = true;
		// The local player's own MovingSoundFlasher is disabled so pulses never create ghosts of
		// the player on their own machine.
		player.GetComponent<MovingSoundFlasher>().enabled = false;
		SnapCamera(player.networkView);
	}

	/// <summary>
	/// Moves no camera itself; it retargets the persistent main camera to follow the spawned
	/// player's child camera.
	/// </summary>
	void SnapCamera (NetworkView player) {
		Camera cam = player.GetComponentInChildren<Camera>();
		Camera.main.GetComponent<HardChaseCamera>().target = cam.gameObject;
	}

	void OnPlayerDisconnected (NetworkPlayer player) {
		Network.DestroyPlayerObjects(player);
		// Removing the departed player's buffered RPCs stops them being replayed to later joiners,
		// and the rescan drops their moving flasher.
		Network.RemoveRPCs(player); 
		SoundSystem.ActiveSoundSystem.ScanForMovingFlashers();
	}

	void OnDisconnectedFromServer (NetworkDisconnection info) {
		Application.LoadLevel("MainMenu");
	}

	void ResetStatues () {
		var statues = FindObjectsOfType(typeof(StatueSpawner)) as StatueSpawner[];
		foreach (var statue in statues) {
			statue.Reset();
		}
	}
	
	/// <summary>
	/// Runs on clients when the server's buffered call arrives, overwriting the locally typed level
	/// number.
	/// </summary>
	[RPC] void RPCSyncLevel (int level, NetworkMessageInfo info) {
		serverLevel = level;
	}

};
