/*
 * Holds inspector-assigned voice clips for effort, light pain, heavy pain and tiredness, with
 * separate female sets, plus a voice pitch; it has no behavior.
 */
using UnityEngine;

[AddComponentMenu("Audio/Actor Voice")]
public class ActorVoice : MonoBehaviour {
	public AudioClip[] effort;
	public AudioClip[] painLight;
	public AudioClip[] painHeavy;
	public AudioClip[] tired;
	public AudioClip[] effortFemale;
	public AudioClip[] painLightFemale;
	public AudioClip[] painHeavyFemale;
	public AudioClip[] tiredFemale;
	public float voicePitch = 1f;
}
