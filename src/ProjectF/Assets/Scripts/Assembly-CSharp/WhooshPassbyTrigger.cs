/*
 * Plays a random clip from soundCue on this object's AudioSource when something enters the
 * trigger, but only while the Player-tagged Skater moves at or above speedThreshold. Volume comes
 * from skater speed or a random range, pitch and the optional low-pass cutoff are randomized, and
 * a bail while inside the trigger stops the sound. The source is registered with
 * AudioSourceCollector only while the component is enabled.
 */
using UnityEngine;

[AddComponentMenu("Audio/Whoosh Passby Trigger")]
[RequireComponent(typeof(AudioSource), typeof(BoxCollider))]
public class WhooshPassbyTrigger : MonoBehaviour {

	public bool useSkaterVelocity = true;
	public float speedThreshold = 12.0f;
	public float minPitch = 1.0f, maxPitch = 1.0f;
	public float minVol = 1.0f, maxVol = 1.0f;
	public float minLpf = 5000.0f, maxLpf = 22000.0f;
	public bool useLpf;
	public AudioClip[] soundCue;
	
	private AudioLowPassFilter lpf;
	private GameObject skaterMan;
	private Rigidbody rb;
	private Skater skater;
	private bool init, inTrigger;
	
	// Use this for initialization
	void Start () {
		skaterMan = GameObject.FindWithTag("Player");
		if(skaterMan != null)
		{
			skater = skaterMan.GetComponent<Skater>();
		}
		
		if(useLpf)
		{
			lpf = gameObject.GetComponent<AudioLowPassFilter>();
			if(lpf == null)
			{
				lpf = gameObject.AddComponent<AudioLowPassFilter>();
			}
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
	
	// Update is called once per frame
	void Update ()
	{		
		// Init repeats the player lookup every frame until a Player-tagged object exists, so a
		// player spawned after Start is still picked up.
		if(!init)
		{
			Init();
		}
		
		if(inTrigger && audio.isPlaying)
		{
			if(skater != null)
			{
				if(skater.lState == Skater.Loco.Bailing)
				{
					audio.Stop();
				}
			}
		}
	}
	
	void Init()
	{
		skaterMan = GameObject.FindWithTag("Player");
		if(skaterMan != null)
		{
			skater = skaterMan.GetComponent<Skater>();
			init = true;
		}
	}
	
	/// <summary>
	/// No Collider parameter is taken, so any object entering fires this; the player's speed check
	/// below is the only filter.
	/// </summary>
	void OnTriggerEnter()
	{		
		inTrigger = true;
		//if there is a sound cue & it's not empty
		if(soundCue != null && soundCue.Length > 0)
		{
			//choose a random sound to play
			audio.clip = soundCue[Random.Range(0, soundCue.Length)];
			
			//if skater is above a certain speed
			if(skater != null && skater.speed >= speedThreshold)
			{
				//calculate/assign our audio variables
				if(useSkaterVelocity)
				{
					// Faster skaters get louder whooshes: speed 12 gives 0.8 - 0.417 = 0.383,
					// speed 25 gives 0.6, and from speed 50 the 0.7 ceiling holds.
					audio.volume = Mathf.Clamp((0.8f - (5.0f / skater.speed)), 0.3f, 0.7f);
				} else {
					audio.volume = Random.Range(minVol, maxVol);
				}
				audio.pitch = Random.Range(minPitch, maxPitch);
				if(useLpf)
				{
					// The filter exists only if useLpf was already set when Start ran.
					lpf.cutoffFrequency = Random.Range(minLpf, maxLpf);
				}
				//play the sound
				SoundManager.PlayAudioSource(audio);
			}
		}
	}
	
	void OnTriggerExit()
	{
		inTrigger = false;
	}
}
