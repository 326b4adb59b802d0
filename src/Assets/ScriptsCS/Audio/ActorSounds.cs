/*
 * Holds inspector-assigned clip sets and a pitch for an actor's board, body and wind sounds; it
 * has no behavior of its own.
 */
using UnityEngine;

[AddComponentMenu("Audio/Actor Sounds")]
public class ActorSounds : MonoBehaviour {
	public AudioClip[] grabBoard;
	public AudioClip[] footMovement;
	public AudioClip[] bodyMovement;
	public AudioClip[] bootSqueak;
	
	public AudioClip speedTurbulence;
	public AudioClip verticalWind;
	
	public float characterPitch = 1.0f;
}
