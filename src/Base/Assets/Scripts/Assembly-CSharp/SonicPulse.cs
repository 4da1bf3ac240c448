/*
 * Player component that turns walking, pinging and shooting into sound pulses through SoundSystem,
 * and handles kills. Walking pulses repeat on a timer; ping and shoot need their cooldowns elapsed
 * plus a mouse press. Shooting also sends a universal pulse and raycasts from the main camera,
 * killing another player or destroying a statue and taking its ID as the player's ghost. Every
 * networked effect follows the same pattern: an RPC to other peers plus a direct local call, so
 * all copies of the player change together.
 */
using UnityEngine;


public class SonicPulse : MonoBehaviour {
	public float walkRate;
	public float walkVolume;
	public float walkSpeedOfSound;
	public float walkPulseWidth;
	float walkTimer;

	public float clickRate;
	public float clickVolume;
	public float clickSpeedOfSound;
	public float clickPulseWidth;
	float clickTimer;

	public float shootRate;
	public float shootVolume;
	public float shootSpeedOfSound;
	public float shootPulseWidth;
	float shootTimer;

	public AudioClip shootSound;
	public AudioClip pingSound;
	public AudioClip deathSound;

	public string console;

	// Use this for initialization
	void Start () {
		if (gameObject.activeInHierarchy)
		{
			// Integer Random.Range excludes 4, giving a ghost index from 0 to 3; it is buffered so
			// later joiners see the same ghost for this player.
			int ghost = Random.Range(0, 4);
			networkView.RPC("RPCSetCurrentGhost", RPCMode.OthersBuffered, ghost);
			RPCSetCurrentGhost(ghost, new NetworkMessageInfo());
		}
	}
	
	// Update is called once per frame
	void Update () {
		walkTimer += Time.deltaTime;
		// Subtracting the rate keeps the remainder: rate 0.5 and timer 0.52 leave 0.02, so the
		// walking rhythm does not drift. At most one pulse is sent per frame.
		if (walkTimer > walkRate) {
			walkTimer -= walkRate;
			SoundSystem.ActiveSoundSystem.Pulse(transform.position, walkSpeedOfSound, walkVolume, walkPulseWidth, Color.gray);
		}

		clickTimer += Time.deltaTime;
		// Unlike the walk timer, ping and shoot reset to zero, discarding any time past the
		// cooldown.
		if (clickTimer >= clickRate && Input.GetKeyDown(KeyCode.Mouse1)) {
			networkView.RPC("RPCPlayPing", RPCMode.Others);
			RPCPlayPing(new NetworkMessageInfo());
			SoundSystem.ActiveSoundSystem.Pulse(transform.position, clickSpeedOfSound, clickVolume, clickPulseWidth, Color.white);
			clickTimer = 0;
		}

		shootTimer += Time.deltaTime;
		if (shootTimer >= shootRate && Input.GetKeyDown(KeyCode.Mouse0)) {
			networkView.RPC("RPCPlayShot", RPCMode.Others);
			RPCPlayShot(new NetworkMessageInfo());
			// A universal pulse reaches every flasher regardless of which probe can see it.
			SoundSystem.ActiveSoundSystem.PulseUniversal(transform.position, shootSpeedOfSound, shootVolume, shootPulseWidth, Color.white);
			shootTimer = 0f;

			RaycastHit whatIHit;
			Ray ray = new Ray();
			ray.origin = Camera.main.transform.position;
			ray.direction = Camera.main.transform.forward;
			if (Physics.Raycast(ray, out whatIHit)) {
				// Excludes this player's own collider so a shot cannot kill the shooter.
				if (whatIHit.collider.GetComponent<SonicPulse>() != null && whatIHit.collider != collider)
				{
					whatIHit.collider.GetComponent<SonicPulse>().Kill();
					console = "You survived.";
				}
				// Hitting a statue makes its statueID this player's ghost index on every peer,
				// then removes the statue everywhere.
				if (whatIHit.collider.GetComponent<StatueSpawner>() != null)
				{
					networkView.RPC("RPCSetCurrentGhost", RPCMode.OthersBuffered, whatIHit.collider.GetComponent<StatueSpawner>().statueID);
					RPCSetCurrentGhost(whatIHit.collider.GetComponent<StatueSpawner>().statueID, new NetworkMessageInfo());
					whatIHit.collider.GetComponent<StatueSpawner>().Destroy();
				}
			}
		}

		// Falling below y = -10 kills the player; RPCKill disables this component, so Kill is not
		// repeated each frame.
		if (transform.position.y < -10f) {
			Kill ();
		}
	}

	void OnGUI () {
		string shootTimerString;
		// Shows cooldown progress as a fraction: timer 0.75 with rate 1.5 displays 0.5, switching
		// to the action label once the fraction reaches 1.
		if (shootTimer / shootRate < 1f) {
			shootTimerString = (shootTimer / shootRate).ToString();
		} else {
			shootTimerString = "LMB: Shoot";
		}
		GUILayout.Label(shootTimerString);

		string pingTimerString;
		if (clickTimer / clickRate < 1f) {
			pingTimerString = (clickTimer / clickRate).ToString();
		} else {
			pingTimerString = "RMB: Ping";
		}
		GUILayout.Label(pingTimerString);

		GUILayout.Label(console);
	}
	
	/// <summary>
	/// Sends the kill to other peers and applies it locally, so the player is disabled on every
	/// machine.
	/// </summary>
	public void Kill () {
		networkView.RPC("RPCKill", RPCMode.Others);
		RPCKill(new NetworkMessageInfo());
	}
	

	/// <summary>
	/// Disabling movement, input, pulses and the moving flasher leaves a dead player unable to act
	/// and no longer producing ghosts.
	/// </summary>
	[RPC] void RPCKill (NetworkMessageInfo info) {
		GetComponent<CharacterMotor>().enabled = false;
		GetComponent<SonicPulse>().enabled = false;
		GetComponent<MovingSoundFlasher>().enabled = false;
		GetComponent<FPSInputController>().enabled = false;
		audio.PlayOneShot(deathSound);
		console = "You died.";
	}
	
	[RPC] void RPCPlayPing (NetworkMessageInfo info) {
		audio.PlayOneShot(pingSound);	
	}
	
	
	[RPC] void RPCPlayShot (NetworkMessageInfo info) {
		audio.PlayOneShot(shootSound);	
	}

	[RPC] void RPCSetCurrentGhost (int ghost, NetworkMessageInfo info) {
		GetComponent<MovingSoundFlasher>().currentGhost = ghost;
	}
};
