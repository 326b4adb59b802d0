/*
 * Holds the inspector settings for one sound: its clips, type, rolloff, looping, volume, pitch,
 * distance and music ducking. Each request returns a randomly chosen clip, volume or pitch, and
 * callers can set and poll a completion flag.
 */
using UnityEngine;

/// <summary>
/// Sound Info class
/// </summary>
[AddComponentMenu("Audio/Sound Info")]
public class SoundInfo :  MonoBehaviour
{
    [Header("Setup")]
    public GameObject objectToPlayOn;
    public SoundInfoTypeEnum soundType;
    public SoundInfoRolloffMode rolloffType;
    public AudioClip[] audioClips;
    public bool isLooping;

    [Header("Volume")]
    public float minVolume = 1f; 
    public float maxVolume = 1f;

    [Header("Pitch")]
    public float minPitch = 1f;
    public float maxPitch = 1f;

    [Header("Distance")]
    public float minDistance = 5f;
    public float maxDistance = 100f;

    [Header("Other")]
    public bool duckMusic;
    public float duckPct = 0.6f;


    bool isComplete = false;

    public AudioClip GetAudioClip()
    {
        // The int overload of Random.Range excludes its upper bound, so with 3 clips the index is
        // 0, 1 or 2.
        return audioClips[Random.Range(0, audioClips.Length)];
    }

    public float GetVolume()
    {
        // With the defaults of 1 for both bounds, the volume is always 1.
        return Random.Range(minVolume, maxVolume);
    }

    public float GetPitch()
    {
        return Random.Range(minPitch, maxPitch);
    }

    public void Complete()
    {
        // Once set, the flag is not cleared anywhere in this class.
        isComplete = true;
    }

    public bool IsComplete()
    {
        return isComplete;
    }
}
