/*
 * Plays a random clip from soundCue on its AudioSource after initialDelay, then again each time
 * triggerTime passes, counted in PersistentData's visual delta time. InitAudio resets the timer
 * before each play, so with triggerTime 5 a clip starts every 5 seconds whatever the clip's
 * length.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
[AddComponentMenu("Audio/Timed Audio Sequence")]

public class TimedSequence : MonoBehaviour 
{
    public AudioClip[] soundCue;
    public float triggerTime = 5f;
    public float initialDelay = 1f;
    private float timer;
    private bool delayFinished;
    
    void Start()
    {
        // A zero delay plays at Start; otherwise Update counts up to initialDelay first.
        if (initialDelay == 0)
        {
            InitAudio();
            delayFinished = true;
        }
    }

    void Update()
    {
        if (!delayFinished)
        {
            timer += PersistentData.instance.GetDeltaVisualTime();
            if (timer >= initialDelay)
            {
                InitAudio();
                delayFinished = true;
            }
        }
        else
        {
            timer += PersistentData.instance.GetDeltaVisualTime();
            if (timer >= triggerTime)
            {
                InitAudio();
            }
        }
    }

    void InitAudio()
    {
        timer = 0f;
        // A null or empty soundCue still resets the timer but plays nothing.
        if (soundCue != null && soundCue.Length > 0)
        {
            audio.clip = soundCue[Random.Range(0, soundCue.Length)];
            SoundManager.PlayAudioSource(audio);
        }
    }
}
