/*
 * Plays impact sounds when the rigidbody collides, with a cooldown counted in PersistentData's
 * visual delta time. With triggerAlways, a hit at relative speed 0.1 or more after the cooldown
 * plays a random clip, on the object's own source if it is idle or as a one-shot at the object's
 * position if it is busy. Volume and pitch come from the impact speed or from the inspector
 * ranges. Without triggerAlways, only the first collision makes a sound. The source is registered
 * with AudioSourceCollector while the component is enabled.
 */
using UnityEngine;

[RequireComponent (typeof (Rigidbody))]
[RequireComponent(typeof (AudioSource))]
[AddComponentMenu("Audio/Rigidbody Sound")]

public class RigidBodySound : MonoBehaviour
{
    public AudioClip[] soundCue;
    public bool triggerAlways = true;
    public float minTimeInterval = 0.25f;
    private float timer;
    public bool useObjectVelocity = true;
    public float minPitch = 1f;
    public float maxPitch = 1f;
    public float minVolume = 1f;
    public float maxVolume = 1f;
    private float speed;
    private bool triggered;
    private bool canPlay = true;

    void Start()
    {
        // Any volume range other than 1 to 1 turns off speed-based scaling, so the inspector
        // ranges take over.
        if (minVolume != 1 || maxVolume != 1)
            useObjectVelocity = false;
    }

    void OnEnable()
    {
        AudioSourceCollector.AddSource(gameObject.audio);
    }

    void OnDisable()
    {
        AudioSourceCollector.RemoveSource(gameObject.audio);
    }

    void Update()
    {
        // The timer keeps growing between hits; only a hit that plays resets it.
        timer += PersistentData.instance.GetDeltaVisualTime();

        if (timer >= minTimeInterval)
        {
            canPlay = true;
        }
    }

    void OnCollisionEnter(Collision col)
    {
        speed = col.relativeVelocity.magnitude;

        if (triggerAlways && canPlay && speed >= 0.1f)
        {
            if (soundCue != null && soundCue.Length > 0)
            {
                if (!audio.isPlaying)
                {
                    audio.clip = soundCue[Random.Range(0, soundCue.Length)];

                    if (useObjectVelocity)
                    {
                        // Speed 3 gives 1 − 0.5 = 0.5, clamped to 0.7, and speed 10 gives 0.85.
                        // Pitch is 1.3 − 0.15 × speed: speed 3 gives 0.85, and speed 10 gives
                        // |−0.2| = 0.2, clamped to 0.6.
                        audio.volume = Mathf.Clamp((1 - (1.5f / speed)), 0.7f, 1.2f);
                        float tempPitch = Mathf.Abs(1.3f - speed / 2 * 0.3f);
                        audio.pitch = Mathf.Clamp(tempPitch, 0.6f, 1.3f);
                    }
                    else
                    {
                        audio.volume = Random.Range(minVolume, maxVolume);
                        audio.pitch = (Random.Range(minPitch, maxPitch));
                    }

                    SoundManager.PlayAudioSource(audio);
                }
                else if (audio.isPlaying)
                {

                    // When the source is busy, the hit is layered as a one-shot so overlapping
                    // impacts all sound; its volume clamp tops out at 1, not 1.2.
                    float volume = 1f;
                    float pitch = 1f;

                    if (useObjectVelocity)
                    {
                    
                        volume = Mathf.Clamp((1 - (1.5f / speed)), 0.7f, 1f);
                        float tempPitch = Mathf.Abs(1.3f - speed / 2 * 0.3f);
                        pitch = Mathf.Clamp(tempPitch, 0.6f, 1.3f); 
                    }
                    else
                    {                    
                        volume = (Random.Range(minVolume, maxVolume));
                        pitch = (Random.Range(minPitch, maxPitch));
                    }

                    SoundManager.PlayOneShot(soundCue[Random.Range(0, soundCue.Length)], gameObject.transform.position, volume, pitch);
                }

                canPlay = false;
                timer = 0f;
            }
        }
        else if (!triggerAlways)
        {
            if (!triggered)
            {
                // triggered is only ever set to true, so this plays once for the component's
                // lifetime.
                triggered = true;
                if (soundCue != null && soundCue.Length > 0)
                {
                    audio.clip = soundCue[Random.Range(0, soundCue.Length)];
                    if (useObjectVelocity)
                    {
                        audio.volume = Mathf.Clamp((1 - (1.5f / speed)), 0.6f, 1f);
                    }
                    else
                    {
                        audio.volume = (Random.Range(minVolume, maxVolume));
                    }
                    audio.pitch = (Random.Range(minPitch, maxPitch));
                    SoundManager.PlayAudioSource(audio);
                }
            }
        }
    }
}
