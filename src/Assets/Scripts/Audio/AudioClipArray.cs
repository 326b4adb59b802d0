using UnityEngine;

/// <summary>
/// A set of clips on a sound prefab; callers pick one (often at random).
/// soundCueStrings names clips that are fetched or streamed by name instead.
/// </summary>
public class AudioClipArray : MonoBehaviour
{
	public AudioClip[] soundCue;
	public string[] soundCueStrings;
}
