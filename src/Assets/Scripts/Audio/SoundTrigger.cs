/*
 * Plays a random clip on the object's AudioSource when a collider enters its trigger volume, with
 * a cooldown of minTimeBetweenTriggers counted in visual delta time. With triggerAlwaysOnEnter,
 * each entry after the cooldown plays; otherwise only the first entry plays. With
 * triggerContinuouslyWhenInside, Update also replays at each cooldown while something is inside.
 * Volume follows the Player-tagged object's Skater speed or the random range, and an optional
 * low-pass filter gets a random cutoff on each play.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
[RequireComponent(typeof (BoxCollider))]
[AddComponentMenu("Audio/Sound Trigger")]
public class SoundTrigger : MonoBehaviour
{
    public AudioClip[] soundCue;
    public bool triggerAlwaysOnEnter = true;
    public bool triggerContinuouslyWhenInside = false;
    public float minTimeBetweenTriggers = 0.33f;
    private float timer;
    public bool useSkaterVelocity = true;
    public float minPitch = 1f;
    public float maxPitch = 1f;
    public float minVol = 1f;
    public float maxVol = 1f;
    public float minLpf = 5000f;
    public float maxLpf = 22000f;
    public bool useLpf = false;
    private AudioLowPassFilter lpf;
    private GameObject skaterMan;
    private Skater skater;
    private bool init;
    private float speed;
    private bool triggered;
    private bool canPlaySound = true;
    private bool inTrigger;

    void Start()
    {
        // If no Player-tagged object exists yet, Init in Update keeps retrying each frame until
        // one is found.
        skaterMan = GameObject.FindWithTag("Player");
        if (skaterMan != null)
            skater = skaterMan.GetComponent<Skater>();

        if(useLpf)
        {
            // Reuses an existing low-pass filter or adds one, so lpf exists whenever useLpf was on
            // at Start.
            lpf = gameObject.GetComponent<AudioLowPassFilter>();
            
            if (lpf == null)
                lpf = gameObject.AddComponent<AudioLowPassFilter>();
        }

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
        if (!init)
            Init();


        if (PersistentData.instance != null)
        {
            // Without a PersistentData instance an error is logged each frame and the timer does
            // not advance.
            timer += PersistentData.instance.GetDeltaVisualTime();
        }
        else
        {
            Util.DebugLogError("Persistent Data is null.  Abandon hope!  All is fucked!");
        }
        // if timer is high enough
        if (timer >= minTimeBetweenTriggers)
        {
            canPlaySound = true;
        }

        if (timer >= minTimeBetweenTriggers && triggerContinuouslyWhenInside && inTrigger)
        {
            // canPlaySound is forced true here, so only the timer limits continuous replays: at
            // 0.33 seconds, about three plays per second while inside.
            canPlaySound = true;

            if (soundCue != null && soundCue.Length > 0 && canPlaySound)
            {
                canPlaySound = false;
                timer = 0f;
                audio.clip = soundCue[Random.Range(0, soundCue.Length)];

                if (skater != null && useSkaterVelocity)
                {
                    // Continuous plays clamp volume to 0.4 to 0.9: speed 5 gives 0.7, and speed 0
                    // makes 1.5 / 0 infinite, which clamps to 0.4.
                    audio.volume = Mathf.Clamp((1 - (1.5f / skater.speed)), 0.4f, 0.9f);
                }
                else
                {
                    audio.volume = (Random.Range(minVol, maxVol));
                }
                audio.pitch = (Random.Range(minPitch, maxPitch));

                if (useLpf)
                {
                    lpf.cutoffFrequency = Random.Range(minLpf, maxLpf);
                }
                SoundManager.PlayAudioSource(audio);
            }
        }

        if (inTrigger && skaterMan != null)
        {
            // The cached speed is read while inside; this checks skaterMan but reads skater.
            speed = skater.speed;
        }
    }

    void Init()
    {
        skaterMan = GameObject.FindWithTag("Player");
        
        if (skaterMan != null)
        {
            skater = skaterMan.GetComponent<Skater>();
            init = true;
        }
    }

    /// <summary>
    /// Takes no Collider argument, so it responds to any collider entering, not only the player.
    /// </summary>
    void OnTriggerEnter()
    {
        inTrigger = true;
        if (triggerAlwaysOnEnter)
        {
            if (soundCue != null && soundCue.Length > 0 && canPlaySound)
            {
                canPlaySound = false;
                timer = 0f;
                audio.clip = soundCue[Random.Range(0, soundCue.Length)];

                if (skater != null && useSkaterVelocity)
                {
                    // Entry plays clamp volume to 0.6 to 1; for example, speed 5 gives 1 − 0.3 =
                    // 0.7.
                    audio.volume = Mathf.Clamp((1 - (1.5f / skater.speed)), 0.6f, 1f);
                }
                else
                {
                    audio.volume = (Random.Range(minVol, maxVol));
                }
                audio.pitch = (Random.Range(minPitch, maxPitch));
                
                if(useLpf)
                {
                    lpf.cutoffFrequency = Random.Range(minLpf, maxLpf);
                }
                SoundManager.PlayAudioSource(audio);
            }
        }
        else
        {
            if (!triggered)
            {
                // triggered is never cleared, so this one-time sound plays once per component
                // lifetime; its volume clamp is 0.5 to 1.
                triggered = true;

                if (skaterMan != null)
                {
                    speed = skater.speed;
                }

                if (soundCue != null && soundCue.Length > 0)
                {
                    audio.clip = soundCue[Random.Range(0, soundCue.Length)];
                    
                    if (skater != null && useSkaterVelocity)
                    {
                        audio.volume = Mathf.Clamp((1 - (1.5f / speed)), 0.5f, 1f);
                    }
                    else
                    {
                        audio.volume = (Random.Range(minVol, maxVol));
                    }
                    
                    audio.pitch = (Random.Range(minPitch, maxPitch));
                    if (useLpf)
                    {
                        lpf.cutoffFrequency = Random.Range(minLpf, maxLpf);
                    }
                    
                    SoundManager.PlayAudioSource(audio);
                }
            }
        }

    }

    void OnTriggerExit()
    {
        // Leaving only stops continuous replays; the timer and triggered keep their values.
        inTrigger = false;
    }
}
