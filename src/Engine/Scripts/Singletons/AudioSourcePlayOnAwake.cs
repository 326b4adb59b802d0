/*
 * Plays the required AudioSource through SoundManager when the component wakes, rather than
 * relying on the AudioSource's own play-on-awake.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioSourcePlayOnAwake : MonoBehaviour {
	void Awake() {
		SoundManager.PlayAudioSource(audio);
	}
}
