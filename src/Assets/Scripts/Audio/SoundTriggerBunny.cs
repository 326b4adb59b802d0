/*
 * Bunny variant of the trigger sound: instead of its own AudioSource, it plays one-shots through
 * SoundManager at the main camera's position, passing minDistance and maxDistance. The cooldown,
 * entry and continuous-replay logic match SoundTrigger, with volume and pitch from the random
 * ranges. It still registers gameObject.audio with AudioSourceCollector while enabled, even though
 * no AudioSource is required.
 */
using UnityEngine;

[RequireComponent (typeof (BoxCollider))]
[AddComponentMenu("Audio/Sound Trigger - Bunny")]

public class SoundTriggerBunny : MonoBehaviour
{
    public AudioClip[] soundCue;
    public bool triggerAlwaysOnEnter = true;
    public bool triggerContinuouslyWhenInside = false;
    public float minTimeBetweenTriggers = 0.33f;
    private float timer;
    public float minPitch = 1f;
    public float maxPitch = 1f;
    public float minVol = 1f;
    public float maxVol = 1f;
    public float minDistance = 5f;
    public float maxDistance = 80f;
    private bool canPlaySound = true;
    private bool triggered;
    private bool inTrigger;

    void Start()
    {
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
        // Unlike SoundTrigger, this needs PersistentData.instance to exist on every frame.
        timer += PersistentData.instance.GetDeltaVisualTime();
        // if timer is high enough
        if (timer >= minTimeBetweenTriggers)
        {
            canPlaySound = true;
        }

        if (timer >= minTimeBetweenTriggers && triggerContinuouslyWhenInside && inTrigger)
        {
            // Forcing canPlaySound here leaves the timer as the only limit on continuous replays
            // while inside.
            canPlaySound = true;

            if (soundCue != null && soundCue.Length > 0 && canPlaySound)
            {
                canPlaySound = false;
                timer = 0f;
                SoundManager.PlayOneShot(soundCue[Random.Range(0, soundCue.Length)], Camera.main.transform.position, (Random.Range(minVol, maxVol)), (Random.Range(minPitch, maxPitch)), minDistance, maxDistance);
            }
        }
    }

    void OnTriggerEnter()
    {
        inTrigger = true;
        if (triggerAlwaysOnEnter)
        {
            if (soundCue != null && soundCue.Length > 0 && canPlaySound)
            {
                canPlaySound = false;
                timer = 0f;
                SoundManager.PlayOneShot(soundCue[Random.Range(0, soundCue.Length)], Camera.main.transform.position, (Random.Range(minVol, maxVol)), (Random.Range(minPitch, maxPitch)), minDistance, maxDistance);
            }
        }
        else
        {
            if (!triggered)
            {
                triggered = true;

                if (soundCue != null && soundCue.Length > 0)
                {
                    // The once-only path uses the overload that also passes the camera transform
                    // and SoundCategories.Skater.
                    SoundManager.PlayOneShot(soundCue[Random.Range(0, soundCue.Length)], Camera.main.transform.position, (Random.Range(minVol, maxVol)), (Random.Range(minPitch, maxPitch)), Camera.main.transform, SoundCategories.Skater, minDistance, maxDistance);
                }
            }
        }

    }

    void OnTriggerExit()
    {
        // Exit only clears inTrigger; triggered stays set, so the once-only sound does not return.
        inTrigger = false;
    }
}
