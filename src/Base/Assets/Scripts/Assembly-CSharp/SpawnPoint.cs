using UnityEngine;

/// <summary>
/// SpawnPlayer picks one of these at random.
/// </summary>
public class SpawnPoint : MonoBehaviour {
	// This script is so that we can more easily detect where our objects should spawn.
};
