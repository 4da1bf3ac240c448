/*
 * Each frame, after Update moves things, copies the target's position and rotation onto this
 * object.
 */
using UnityEngine;

public class HardChaseCamera : MonoBehaviour {
	public GameObject target;

	void LateUpdate () {
		if (target != null) {
			transform.position = target.transform.position;
			transform.rotation = target.transform.rotation;
		}
	}
};
