/*
 * Data for one statue variant that StatueSpawner copies onto its model.
 */
using UnityEngine;

public class StealableStatue : MonoBehaviour {
	public int statueID;
	public Vector3 offset;
	public Vector3 scale;
	public Mesh mesh;
	public Material material;
}
