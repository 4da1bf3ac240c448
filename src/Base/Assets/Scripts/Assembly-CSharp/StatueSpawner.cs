/*
 * Places a randomly chosen statue at this spot and lets it be destroyed, keeping every peer in
 * sync. Reset rolls a statue and rotation and applies them everywhere through a buffered RPC; the
 * receiving code copies mesh, material, scale, offset and ID from a temporary instance of the
 * chosen prefab. Destroy hides the statue and disables its collider on all peers.
 */
using UnityEngine;

public class StatueSpawner : MonoBehaviour {
	public Transform		statueModel;
	public int				statueID;
	public string[]			allStatues;
	public AudioClip		deathSound;

	GameObject				statue;

	public void Reset () {
		int r = Random.Range(0, allStatues.Length);
		// EulerAngles takes radians, so this is a random yaw over a full turn.
		Quaternion rotation = Quaternion.EulerAngles(0f, Random.Range(0f, 2f * Mathf.PI), 0f);
		// Buffered, so players joining later replay the same statue choice; a later buffered
		// destroy replays after it.
		networkView.RPC("RPCSyncID", RPCMode.OthersBuffered, r, rotation);
		RPCSyncID(r, rotation, new NetworkMessageInfo());
	}

	public void Destroy () {
		// Buffered so late joiners also see the statue as gone.
		networkView.RPC("RPCDestroyStatue", RPCMode.OthersBuffered);
		RPCDestroyStatue(new NetworkMessageInfo());
	}

	[RPC] void RPCDestroyStatue (NetworkMessageInfo info) {
		collider.enabled = false;
		statueModel.renderer.enabled = false;
		audio.PlayOneShot(deathSound);
	}

	[RPC] void RPCSyncID (int id, Quaternion rotation, NetworkMessageInfo info) {
		collider.enabled = true;
		statueModel.renderer.enabled = true;
		// The prefab is only a source of data; everything needed is copied off it before it is
		// destroyed below.
		GameObject tempObject = Instantiate(Resources.Load(allStatues[id]), transform.position, Quaternion.identity) as GameObject;
		tempObject.transform.position += tempObject.GetComponent<StealableStatue>().offset;
		statueModel.transform.position = tempObject.transform.position;
		statueModel.transform.localScale = tempObject.GetComponent<StealableStatue>().scale;
		statueModel.GetComponent<MeshFilter>().mesh = tempObject.GetComponent<StealableStatue>().mesh;
		statueModel.renderer.material = tempObject.GetComponent<StealableStatue>().material;
		// This ID is what SonicPulse reads when a player shoots the statue and uses it as that
		// player's ghost index.
		statueID = tempObject.GetComponent<StealableStatue>().statueID;
		Destroy(tempObject);
		transform.rotation = rotation;
	}
};
