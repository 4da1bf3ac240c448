using UnityEngine;

/// <summary>
/// Per-pulse record like SoundHit that also holds a Transform. Age grows only through Update.
/// </summary>
public class SensorGhost {
	public float Distance;
	public float Age;
	public float Volume;
	public Color Color;
	public float SpeedOfSound;
	public bool Dispose;
	public float PulseWidth;
	public Transform GameObject;
	
	public SensorGhost (float distance, float speedOfSound, float volume, float pulseWidth, Color color, Transform gameObject) {
		Age = 0f;
		Distance = distance;
		Volume = volume;
		Color = color;
		SpeedOfSound = speedOfSound;
		PulseWidth = pulseWidth;
		GameObject = gameObject;
	}

	public void Update (float deltaTime) {
		Age += deltaTime;
	}

	public void DestroyGhost () {

	}
}
