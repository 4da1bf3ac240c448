/*
 * Mutable record of one sound pulse arriving at a SoundFlasher; Age grows each frame and is
 * compared with travel distance to decide visibility.
 */
using UnityEngine;

public class SoundHit {
	public float Distance;
	public float Age;
	public float Volume;
	public Color Color;
	public float SpeedOfSound;
	public bool Dispose;
	public float PulseWidth;
	
	public SoundHit (float distance, float speedOfSound, float volume, float pulseWidth, Color color) {
		Age = 0f;
		Distance = distance;
		Volume = volume;
		Color = color;
		SpeedOfSound = speedOfSound;
		PulseWidth = pulseWidth;
	}

	public void Update (float deltaTime) {
		Age += deltaTime;
	}
}
