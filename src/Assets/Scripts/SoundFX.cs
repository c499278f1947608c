/*
 * Returns a random clip from the inspector-filled array, since int Random.Range excludes its upper
 * bound, or null when the array is null or empty.
 */
using UnityEngine;

public class SoundFX : MonoBehaviour {
	public AudioClip[] soundFX;
	
	void Awake() {
	}	
	
	public AudioClip RandomSound {
		get {
			if (soundFX == null || soundFX.Length == 0) return null;
			return soundFX[UnityEngine.Random.Range(0, soundFX.Length)];
		}
	}
}
