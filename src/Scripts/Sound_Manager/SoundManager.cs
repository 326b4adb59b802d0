/*
 * Caps how many sounds of each category play at once and keeps the player's saved master volume
 * applied. Every play request in the static PlayOneShot family fills in default values and ends in
 * a PlayOneShotBunny or PlayLoopingBunny call on the scene's single SoundManager. Those calls take
 * an object from a pool, set up its AudioSource and record it in three parallel static lists. When
 * a category is full, CanPlayCategory first evicts a lower-priority sound, then the
 * longest-playing one. Update runs each frame: it removes finished sounds, counts down the voice
 * and gate cooldowns, and steps any fade of AudioListener.volume.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manages sounds by allowing configurable limits on how many of any given category of sound can be played at one time
/// </summary>
public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Seconds elapsed in the current fade. It is shared by fade-in and fade-out and is reset to 0
	/// when either one ends.
	/// </summary>
	private float fadeTimer;
	/// <summary>
	/// The volume a fade scales from. Fade-in reads it from the saved SFX Volume; fade-out reads it
	/// from the listener's volume when the fade starts.
	/// </summary>
	private float initialVolume;
	internal float fadeInTime;
	internal float fadeOutTime;
	/// <summary>
	/// Set on the first Update of a fade so the start volume is captured only once. Fade-in and
	/// fade-out share it, so running both at once would mix their state.
	/// </summary>
	private bool fadeBegun;
	/// <summary>
	/// Other code sets fadeIn or fadeOut; Update clears each one when its fade ends.
	/// </summary>
	internal bool fadeIn;
	internal bool fadeOut;
	/// <summary>
	/// Counts up while canPlayVoice is false. Update sets canPlayVoice back to true once voiceTimer
	/// reaches minVoiceTimeBetweenBails, so voice lines get a 1.5 second cooldown by default.
	/// </summary>
	internal float voiceTimer;
	internal bool canPlayVoice = true;
	internal float minVoiceTimeBetweenBails = 1.5f;
	internal float gateTimeThreshold = 3.0f;
	/// <summary>
	/// While gateTriggered is true, Update adds frame time to gateTimer. Once gateTimeThreshold (3
	/// seconds) passes, it clears the trigger, the counter and the timer together.
	/// </summary>
	internal bool gateTriggered;
	internal int gateCounter;
	internal float gateTimer;
	
	/// <summary>
	/// Reusable single-entry payloads for the analytics events sent in Awake.
	/// </summary>
	private Dictionary<string, string> SFXVolume = new Dictionary<string, string>();
	private Dictionary<string, string> MusicVolume = new Dictionary<string, string>();
	
	/// <summary>
	/// The priority used by every PlayOneShot overload that takes no priority argument. Higher
	/// priorities can evict lower ones within a full category.
	/// </summary>
	public const int defaultPriority = 80;		//Make this higher to override all other prioritys
	
	/// <summary>
	/// Indexed by (int)SoundCategories, so the order of entries must match the enum values.
	/// CanPlayCategory only applies limits to the index range 0–3, which matches these four
	/// entries.
	/// </summary>
	public static SoundDetails[] soundDetails = 
	{
		// Specify details per category for sound instance limiting
		new SoundDetails(SoundCategories.Collectibles,  60,  4),   	// default values
		new SoundDetails(SoundCategories.Interface,    90, 8),   	
		new SoundDetails(SoundCategories.Skater,    60, 6),   	
		new SoundDetails(SoundCategories.Board,    80, 8)   	
	};
	
	/// <summary>
	/// These three lists run in parallel: index i in each describes the same tracked sound. Every
	/// add and every RemoveAt must touch all three together, or the indices drift apart.
	/// </summary>
	public static List<SoundCategories> activeSoundCategories = new List<SoundCategories>();
	public static List<GameObject> activeSoundObjects = new List<GameObject>();
	public static List<int> activeSoundPriorities = new List<int>();
	/// <summary>
	/// SoundInfo requests started through AddSound. removeThese collects entries to drop later,
	/// because soundInfos cannot be changed while Update is looping over it.
	/// </summary>
	private List<SoundInfo> soundInfos = new List<SoundInfo>();
	private List<SoundInfo> removeThese = new List<SoundInfo>();
	/// <summary>
	/// Indices into the active lists that are waiting for RemoveSounds. Only RemoveSounds clears
	/// it.
	/// </summary>
	public static List<int> removeActiveSounds = new List<int>();
	
	
	//Cache results of Find() into instance (this is best coding practice)
	private static SoundManager sInstance = null;
	
	/// <summary>
	/// Defaults that the shorter PlayOneShot overloads pass down when the caller gives no bypass
	/// flag or rolloff distances.
	/// </summary>
	internal static bool bypassEffects = false;
	internal static float rolloffMinDistance = 5;
	internal static float rolloffMaxDistance = 50;
	internal static float defaultRolloffMinDistance = 5f;
	internal static float defaultRolloffMaxDistance = 50f;
	
	private static bool soundManagerWarning = false;
	
	/// <summary>
	/// Finds the SoundManager in the scene the first time it is asked for and caches it. If none
	/// exists, it logs once, because soundManagerWarning stops repeat logs, and returns null. Every
	/// static play path checks for that null.
	/// </summary>
	public static SoundManager instance
	{
		get 
		{
			if( null == sInstance )	//If the variable is null, handle it earlier
			{
				sInstance = (SoundManager)FindObjectOfType(typeof(SoundManager));		//Use typeof (class name) to find object where component is...
				if( null == sInstance )				//Echo any errors
				{	
					if(!soundManagerWarning)
					{
						Util.DebugLog("Could not find SoundManager");
						soundManagerWarning = true;
					}
				}
			}
			return sInstance;	//Return the soundmanager...
		}	
	}
	
	/// <summary>
	/// Clears the static cache so a stale reference does not remain after quitting.
	/// </summary>
	void OnApplicationQuit()
	{
		sInstance = null;	//Set it to null now since we're leavin' the game...
	}
	
	/// <summary>
	/// On first launch it writes default volumes (SFX 1, Music 0.8) and sets a flag so later
	/// launches only read the saved SFX value. Either way it then reports both saved volumes to
	/// analytics, bucketed by FiveBucketRange against a maximum of 1.
	/// </summary>
	void Awake()	//Called BEFORE Start...
	{
		//If this is the first time through, initialize volume settings
		if( PlayerPrefs.GetString( "SoundInit" ) != "true" )
		{
			PlayerPrefs.SetString( "SoundInit", "true" );
			PlayerPrefs.SetFloat( "SFX Volume", 1f );
			PlayerPrefs.SetFloat ("Music Volume", 0.8f); 
			
			AudioListener.volume = PlayerPrefs.GetFloat("SFX Volume", 1f);
			
			PlayerPrefs.SetString( "useItunes", "false");
		}
		else
		{
			AudioListener.volume = PlayerPrefs.GetFloat( "SFX Volume", 1f );
		}	
		
		SFXVolume.Clear();
		SFXVolume.Add("SFXVolume", Analytics.FiveBucketRange(PlayerPrefs.GetFloat("SFX Volume"), 1f));
		Analytics.Event("SFX Volume", SFXVolume);
		
		MusicVolume.Clear();
		MusicVolume.Add("MusicVolume", Analytics.FiveBucketRange(PlayerPrefs.GetFloat ("Music Volume"), 1f));
		Analytics.Event("Music Volume", MusicVolume);
	}
	
	void Start ()
	{
		// Only the cached instance does setup. Any other SoundManager returns early and keeps
		// ui_sfx null.
		if( instance != this )	//If there's already an instance...
		{
			return;	//Get outta here!
		}
		
		ui_sfx = GetComponent<UISounds>();
		
		// initialVolume takes the listener volume first. The listener volume is then set from the
		// saved SFX Volume, which falls back to 0 here if the key is missing.
		initialVolume = AudioListener.volume;
		//Set Volume based on player setting
		AudioListener.volume = PlayerPrefs.GetFloat( "SFX Volume", 0 );
		
	}
	
	/// <summary>
	/// Static access to the UISounds component. It returns null when no manager exists or when
	/// Start has not run yet.
	/// </summary>
	public static UISounds GetUISFX()
	{
		if(instance != null)
		{
			return instance.ui_sfx;
		}
		
		return null;
	}
	
	internal UISounds ui_sfx;

	void Update ()
	{
		// A bail voice line can set canPlayVoice false to start the cooldown. The timer advances
		// only while it is false.
		if( !canPlayVoice )
		{
			voiceTimer += Time.deltaTime;
			if( voiceTimer >= minVoiceTimeBetweenBails )
			{
				canPlayVoice = true;
				voiceTimer = 0f;
			}
		}

		if( gateTriggered )
		{
			gateTimer += Time.deltaTime;
			if( gateTimer >= gateTimeThreshold )
			{
				gateTimer = 0f;
				gateCounter = 0;
				gateTriggered = false;
			}
		}
		
		// The first pass marks SoundInfos whose source has stopped. The second pass also handles
		// entries queued by RemoveSound: a looping source that is still playing is stopped before
		// its entry is dropped.
		foreach(SoundInfo info in soundInfos)
		{
			if(info.objectToPlayOn != null && info.objectToPlayOn.audio != null && !info.objectToPlayOn.audio.isPlaying ){
				removeThese.Add(info);
			}
		}
		
		foreach(SoundInfo i in removeThese)
		{
			if(i.objectToPlayOn != null && i.objectToPlayOn.audio != null && i.objectToPlayOn.audio.isPlaying && i.objectToPlayOn.audio.loop)
			{
				i.objectToPlayOn.audio.Stop();	
			}
			soundInfos.Remove(i);
		}
		removeThese.Clear();
		
		
		// Queues any tracked sound whose object is destroyed, inactive or no longer playing.
		// RemoveSounds then frees their category slots in one pass.
		for( int i=0; i<activeSoundObjects.Count; i++)
		{
			if( (activeSoundObjects[i] == null) || (!activeSoundObjects[i].active) || (!activeSoundObjects[i].audio.isPlaying) )
				removeActiveSounds.Add(i);
		}
		RemoveSounds();
		
		//If the volume is set to 0...don't bother having these fade :)
		if(fadeIn && PlayerPrefs.GetFloat("SFX Volume") > 0.0f)
		{
			if(!fadeBegun)
			{
				initialVolume = PlayerPrefs.GetFloat("SFX Volume", initialVolume);
				fadeBegun = true;
			}
			fadeTimer += Time.deltaTime;
			
			if(fadeInTime >= 0)
			{
				float ratio = 1f - (fadeInTime - fadeTimer)/fadeInTime;
				AudioListener.volume = Mathf.Clamp(initialVolume * ratio, 0f, 1f);
			}
			
			// The fade finishes once the volume reaches the saved level. The timer and flags are
			// reset so the next fade starts fresh.
			if(AudioListener.volume >= PlayerPrefs.GetFloat("SFX Volume"))
			{
				AudioListener.volume = initialVolume;
				fadeIn = false;
				fadeBegun = false;
				fadeTimer = 0;
			}
		}
		
		// Fade-out lowers volume linearly to 0 over fadeOutTime. At t = 0 the ratio is 2, giving
		// 2I − I = I; at t = fadeOutTime the ratio is 1, giving 0. For example, with I = 1 and
		// fadeOutTime 2, at t = 1 the volume is 0.5.
		if(fadeOut && PlayerPrefs.GetFloat("SFX Volume") > 0.0f)
		{

			if(!fadeBegun)
			{
				initialVolume = Mathf.Clamp(AudioListener.volume, 0f, 1f);
				fadeBegun = true;
			}
			
			
			fadeTimer += Time.deltaTime;
			
			if(fadeTimer <= fadeOutTime)
			{
				float ratio = 1f - (fadeTimer - fadeOutTime)/fadeOutTime;
				AudioListener.volume = Mathf.Clamp(initialVolume * ratio - initialVolume, 0f, 1f);
			}
			else
			{
				// When the fade-out time has passed, the listener is paused. A later fade has to
				// deal with AudioListener.pause itself.
				fadeOut = false;
				fadeBegun = false;
				AudioListener.pause = true;
				fadeTimer = 0;
			}
		}
	}
	
	/// <summary>
	/// Sorts the pending indices and walks them from highest to lowest, so each RemoveAt leaves the
	/// lower pending indices valid. For example, pending [1, 3] removes 3 first, then 1.
	/// Out-of-range indices are skipped, the category count is floored at 0, and the queue is
	/// always cleared.
	/// </summary>
	static void RemoveSounds()
	{
		removeActiveSounds.Sort();
		for( int i=removeActiveSounds.Count-1; i>=0; i--)
		{
			int who = removeActiveSounds[i];
			
			if( (who >= 0) && (who < activeSoundObjects.Count) )
			{
				int wh = (int)activeSoundCategories[who];
				
	       		soundDetails[wh].curSounds -= 1;	
				if( soundDetails[wh].curSounds < 0 )
				{
					   soundDetails[wh].curSounds = 0;
				}
				activeSoundObjects.RemoveAt( who );
				activeSoundCategories.RemoveAt( who );
				activeSoundPriorities.RemoveAt( who );
			}
		}
		
		 removeActiveSounds.Clear();
	}
	
	/// <summary>
	/// If the target object has no AudioSource, one is added. If that source is already playing,
	/// the clip goes out as an untracked Default-category one-shot at the object's position, and
	/// the object's own source is left alone. Otherwise the source takes the SoundInfo's clip,
	/// loop, rolloff, distance, pitch and volume settings and plays. In both cases the info is
	/// recorded so Update can notice when it finishes.
	/// </summary>
	public void AddSound(SoundInfo info)
	{
		if(info == null) return;
		
		if(info.objectToPlayOn == null)
		{
			Util.DebugLogError("Error: SoundManager " + this.name + ": SoundInfo " + info.transform.name +  " objectToPlayOn is null!");
			return;
		}
		
		if(info.objectToPlayOn.audio == null)
		{
			info.objectToPlayOn.AddComponent<AudioSource>();
		} 
		
		if(info.objectToPlayOn.audio.isPlaying)
		{
			//make a new audio source if we're already playing
			PlayOneShot(info.GetAudioClip(), info.objectToPlayOn.transform.position);
		}
		else
		{
			//Setup for playing SoundInfo
			info.objectToPlayOn.audio.clip = info.GetAudioClip();
			info.objectToPlayOn.audio.loop = info.isLooping;
			switch(info.rolloffType)
			{
				case SoundInfoRolloffMode.Linear:
					info.objectToPlayOn.audio.rolloffMode = AudioRolloffMode.Linear;
					break;
				case SoundInfoRolloffMode.Logarithmic:
					info.objectToPlayOn.audio.rolloffMode = AudioRolloffMode.Logarithmic;
					break;
				case SoundInfoRolloffMode.Custom:
					info.objectToPlayOn.audio.rolloffMode = AudioRolloffMode.Custom;
					break;					
			}
			info.objectToPlayOn.audio.minDistance = info.minDistance;
			info.objectToPlayOn.audio.maxDistance = info.maxDistance;
			info.objectToPlayOn.audio.pitch = info.GetPitch();
			info.objectToPlayOn.audio.volume = info.GetVolume();
			PlayAudioSource(info.objectToPlayOn.audio);
			// Ducks music for the clip's length, using an iOSMusicManager found among the
			// manager's children.
			if(info.duckMusic)
			{
				instance.GetComponentInChildren<iOSMusicManager>().BeginDuckMusic(info.duckPct, info.objectToPlayOn.audio.clip.length);
			}
		}
		soundInfos.Add(info);
	}
	
	/// <summary>
	/// Only queues the entry. Update removes it on the next frame and stops it first if it is a
	/// looping source that is still playing.
	/// </summary>
	public void RemoveSound(SoundInfo info)
	{
		if(info == null) return;
		if(soundInfos.Contains(info))
		{
			removeThese.Add(info);
		}
	}
	
	public Transform OneShotPrefab;												//Naming conflict with gamemanager, so...
	
	/// <summary>
	/// Returns null when the category is full and nothing can be evicted. Otherwise it takes a
	/// pooled object and configures it with linear rolloff, plays it, and sets killTime to the clip
	/// length. Every category except Default is counted against soundDetails and added to the
	/// parallel active lists.
	/// </summary>
	public GameObject PlayOneShotBunny(AudioClip clip, Vector3 pos, float volume, SoundCategories cat, int priority, float minDistance, float maxDistance, bool bypassFx)
	{
		if(!CanPlayCategory(cat, priority))
		{
			return null;			
		}
			
		Transform temp = (Transform)Pool.Instantiate(OneShotPrefab, pos, Quaternion.identity);
		AudioSource source = temp.GetComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.priority = priority;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.bypassEffects = bypassFx;
		source.minDistance = minDistance;
		source.maxDistance = maxDistance;
		
		PlayAudioSource(source);			
		
		PooledAudioOneShot pao = temp.GetComponent<PooledAudioOneShot>();
		pao.killTime = clip.length;
		
		
		//If we're not the default category, add this to the list of active sound objects...
		if(cat != SoundCategories.Default)
		{
			soundDetails[(int)cat].curSounds += 1;
			activeSoundObjects.Add(temp.gameObject);
			activeSoundCategories.Add(cat);
			activeSoundPriorities.Add(priority);
		}		
		
		return temp.gameObject;
	}
	
	//OVERLOAD ALERT -- ADDS PITCH OPTION
	public GameObject PlayOneShotBunny(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat, int priority, float minDistance, float maxDistance, bool bypassFx)
	{
		if(!CanPlayCategory(cat, priority))
		{
			Util.DebugLog("canplaycat failed");
			return null;			
		}
			
			
		Transform temp = (Transform)Pool.Instantiate(OneShotPrefab, pos, Quaternion.identity);
		AudioSource source = temp.GetComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.priority = priority;
		source.bypassEffects = bypassFx;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.minDistance = minDistance;
		source.maxDistance = maxDistance;
		
		PlayAudioSource(source);			
		
		PooledAudioOneShot pao = temp.GetComponent<PooledAudioOneShot>();
		//Add in pitch in terms of this thing for real...
		pao.killTime = clip.length / source.pitch;
		
		
		//If we're not the default category, add this to the list of active sound objects...
		if(cat != SoundCategories.Default)
		{
			soundDetails[(int)cat].curSounds += 1;
			activeSoundObjects.Add(temp.gameObject);
			activeSoundCategories.Add(cat);
			activeSoundPriorities.Add(priority);
		}		
		
		return temp.gameObject;
	}
	
	/// <summary>
	/// Adds a low-pass filter on top of the pitch variant. The filter is enabled and its cutoff set
	/// before Play, so the sound is filtered from its first sample.
	/// </summary>
	public GameObject PlayOneShotBunny(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat, int priority, float minDistance, float maxDistance, float cutoffFreq, bool bypassFx)
	{
		if(!CanPlayCategory(cat, priority))
		{
			Util.DebugLog("canplaycat failed");
			return null;			
		}
			
			
		Transform temp = (Transform)Pool.Instantiate(OneShotPrefab, pos, Quaternion.identity);
		AudioSource source = temp.GetComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.priority = priority;
		source.bypassEffects = bypassFx;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.minDistance = minDistance;
		source.maxDistance = maxDistance;
		
		
		PooledAudioOneShot pao = temp.GetComponent<PooledAudioOneShot>();
		pao.lpf.enabled = true;
		pao.lpf.cutoffFrequency = cutoffFreq;
				
		PlayAudioSource(source);			
		//Add in pitch in terms of this thing for real...
		pao.killTime = clip.length / source.pitch;
		
		
		//If we're not the default category, add this to the list of active sound objects...
		if(cat != SoundCategories.Default)
		{
			soundDetails[(int)cat].curSounds += 1;
			activeSoundObjects.Add(temp.gameObject);
			activeSoundCategories.Add(cat);
			activeSoundPriorities.Add(priority);
		}		
		
		return temp.gameObject;
	}
	
	/// <summary>
	/// Loops the clip and sets no killTime. The caller keeps the returned object and stops it, for
	/// example with KillBunny. Once it stops, Update's prune frees its category slot.
	/// </summary>
	public GameObject PlayLoopingBunny(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat, int priority, float minDistance, float maxDistance)
	{
		if(!CanPlayCategory(cat, priority))
		{
			return null;			
		}
			
			
		Transform temp = (Transform)Pool.Instantiate(OneShotPrefab, pos, Quaternion.identity);
		AudioSource source = temp.GetComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.priority = priority;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.minDistance = minDistance;
		source.maxDistance = maxDistance;
		source.loop = true;
		PlayAudioSource(source);			
		
		
		//If we're not the default category, add this to the list of active sound objects...
		if(cat != SoundCategories.Default)
		{
			soundDetails[(int)cat].curSounds += 1;
			activeSoundObjects.Add(temp.gameObject);
			activeSoundCategories.Add(cat);
			activeSoundPriorities.Add(priority);
		}		
		
		return temp.gameObject;
	}
	
	
	/// <summary>
	/// Uses the main camera's position, so Camera.main must exist.
	/// </summary>
	public static GameObject PlayOneShot (AudioClip clip)
	{
		return PlayOneShot(clip, Camera.main.transform.position, SoundCategories.Default, defaultPriority);
	}
	
	public static GameObject PlayOneShot (AudioClip clip, Vector3 pos)
	{
		return PlayOneShot(clip, pos, SoundCategories.Default, defaultPriority);
	}
	
	public static GameObject PlayOneShot (AudioClip clip, Vector3 pos, int priority)
	{
		return PlayOneShot(clip, pos, SoundCategories.Default, priority);
	}
	
	public static GameObject PlayOneShot (AudioClip clip, Vector3 pos, SoundCategories cat)
	{
		return PlayOneShot(clip, pos, 1.0f, cat, defaultPriority, rolloffMinDistance, rolloffMaxDistance, bypassEffects);
	}
	
	public static GameObject PlayOneShot (AudioClip clip, Vector3 pos, SoundCategories cat, float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, 1.0f, cat, defaultPriority, minDistance, maxDistance, bypassEffects);
	}
	
	public static GameObject PlayOneShot (AudioClip clip, Vector3 pos, SoundCategories cat, float minDistance, float maxDistance, bool bypassFx)
	{
		return PlayOneShot(clip, pos, 1.0f, cat, defaultPriority, minDistance, maxDistance, bypassFx);
	}
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, SoundCategories cat, int priority)
	{
		return PlayOneShot(clip, pos, 1.0f, cat, priority, rolloffMinDistance, rolloffMaxDistance, bypassEffects);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, SoundCategories cat, int priority, float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, 1.0f, cat, priority, minDistance, maxDistance, bypassEffects);
	}	
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, SoundCategories cat, int priority, float minDistance, float maxDistance, bool bypassFx)
	{
		return PlayOneShot (clip, pos, 1.0f, cat, priority, minDistance, maxDistance, bypassFx);
	}
	
	public static GameObject PlayOneShot (AudioClip clip, Vector3 pos, float volume)
	{
		return PlayOneShot(clip, pos, volume, SoundCategories.Default, defaultPriority, rolloffMinDistance, rolloffMaxDistance, bypassEffects);
	}
	
	public static GameObject PlayOneShot (AudioClip clip, Vector3 pos, float volume, int priority)
	{
		return PlayOneShot(clip, pos, volume, SoundCategories.Default, priority, rolloffMinDistance, rolloffMaxDistance, bypassEffects);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, SoundCategories cat)
	{
		return PlayOneShot(clip, pos, volume, cat, defaultPriority, rolloffMinDistance, rolloffMaxDistance, bypassEffects);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, SoundCategories cat, float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, volume, cat, defaultPriority, minDistance, maxDistance, bypassEffects);
	}	
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, SoundCategories cat, float minDistance, float maxDistance, bool bypassFx)
	{
		return PlayOneShot (clip, pos, volume, cat, defaultPriority, minDistance, maxDistance, bypassFx);
	}	

	/// <summary>
	/// Ends the chain for the versions without pitch. Without a manager it falls back to
	/// PlayClipAtPoint, which applies no category limit, priority or distance settings and returns
	/// no object.
	/// </summary>
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, SoundCategories cat, int priority, float minDistance, float maxDistance, bool bypassFx)
	{
		SoundManager sm = instance;
	
		if( sm != null )
		{
			return sm.PlayOneShotBunny(clip, pos, volume, cat, priority, minDistance, maxDistance, bypassFx);
		}

		//Play Clip will NOT give us the GO we need to KILL IT LATER!!!
		AudioSource.PlayClipAtPoint(clip, pos, volume);		//If the manager is NULL, Just play the clip directly...
		
		Util.DebugLog("Sound Manager: PlayClipAtPoint cannot pass Category info, no instance limiting for you, kid");
		return null;
	}	
	
	/// <summary>
	/// Versions that take master parent the spawned object to master so the sound follows it. When
	/// the category refuses the sound, they return null and parent nothing.
	/// </summary>
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master)
	{
		return PlayOneShot(clip, pos, volume, pitch, master, SoundCategories.Default, defaultPriority, bypassEffects);
	}	
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, int priority)
	{
		return PlayOneShot(clip, pos, volume, pitch, master, SoundCategories.Default, priority, bypassEffects);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, SoundCategories cat)
	{
		return PlayOneShot(clip, pos, volume, pitch, master, cat, defaultPriority, bypassEffects);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, SoundCategories cat, bool bypassFx)
	{
		return PlayOneShot(clip, pos, volume, pitch, master, cat, defaultPriority, bypassFx);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, SoundCategories cat, float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, volume, pitch, master, cat, defaultPriority, minDistance, maxDistance);
	}	

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, SoundCategories cat, float minDistance, float maxDistance, float cutoffFreq)
	{
		return PlayOneShot(clip, pos, volume, pitch, master, cat, defaultPriority, minDistance, maxDistance, cutoffFreq, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, SoundCategories cat, float minDistance, float maxDistance, float cutoffFreq, bool bypassFx)
	{
		return PlayOneShot (clip, pos, volume, pitch, master, cat, defaultPriority, minDistance, maxDistance, cutoffFreq, bypassFx);
	}

	/// <summary>
	/// Uses the static default rolloff distances, because this signature takes none.
	/// </summary>
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, SoundCategories cat, int priority, bool bypassFx)
	{
		GameObject newSound = PlayOneShot(clip, pos, volume, pitch, cat, priority, rolloffMinDistance, rolloffMaxDistance, bypassFx);
		if(newSound == null)
		{
			return null;
		}
		
		newSound.transform.parent = master;
		
		return newSound;
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, SoundCategories cat, int priority, float minDistance, float maxDistance)
	{
		GameObject newSound = PlayOneShot(clip, pos, volume, pitch, cat, priority, minDistance, maxDistance);
		if(newSound == null)
		{
			return null;
		}
		
		newSound.transform.parent = master;
		
		return newSound;
	}
	
	/// <summary>
	/// Ends the chain for the versions with cutoff and master. It returns the manager's object
	/// unparented, even though master is in the signature.
	/// </summary>
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, SoundCategories cat, int priority, float minDistance, float maxDistance, float cutoffFreq, bool bypassFx)
	{
		SoundManager sm = instance;
	
		if( sm != null )
		{
			return sm.PlayOneShotBunny(clip, pos, volume, pitch, cat, priority, minDistance, maxDistance, cutoffFreq, bypassFx);
		}

		Util.DebugLog("Sound Manager: PlayClipAtPoint cannot pass pitch or Category information!  What about frequency and attenuation?");
		
		//Play Clip will NOT give us the GO we need to KILL IT LATER!!!
		AudioSource.PlayClipAtPoint(clip, pos, volume);		//If the manager is NULL, Just play the clip directly...
		return null;		
	}	
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch)
	{
		return PlayOneShot(clip, pos, volume, pitch, SoundCategories.Default, defaultPriority, rolloffMinDistance, rolloffMaxDistance);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, volume, pitch, SoundCategories.Default, defaultPriority, minDistance, maxDistance, bypassEffects);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, float minDistance, float maxDistance, bool bypassFx)
	{
		return PlayOneShot (clip, pos, volume, pitch, SoundCategories.Default, defaultPriority, minDistance, maxDistance, bypassFx);
	}
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, int priority)
	{
		return PlayOneShot(clip, pos, volume, pitch, SoundCategories.Default, priority, rolloffMinDistance, rolloffMaxDistance);
	}
	
	public static GameObject PlayOneShot (AudioClip clip, Vector3 pos, float volume, float pitch, int priority, float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, volume, pitch, SoundCategories.Default, priority, minDistance, maxDistance, bypassEffects);
	}
	

	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat)
	{
		return PlayOneShot(clip, pos, volume, pitch, cat, defaultPriority, rolloffMinDistance, rolloffMaxDistance);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat, float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, volume, pitch, cat, defaultPriority, minDistance, maxDistance, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat, int priority, float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, volume, pitch, cat, priority, minDistance, maxDistance, bypassEffects);
	}	

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat, float minDistance, float maxDistance, bool bypassFx)
	{
		return PlayOneShot (clip, pos, volume, pitch, cat, defaultPriority, minDistance, maxDistance, bypassFx);
	}
	/// <summary>
	/// Ends the chain for the versions with pitch. Without a manager the fallback drops pitch,
	/// category and distances.
	/// </summary>
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat, int priority, float minDistance, float maxDistance, bool bypassFx)
	{
		SoundManager sm = instance;
	
		if( sm != null )
		{
			return sm.PlayOneShotBunny(clip, pos, volume, pitch, cat, priority, minDistance, maxDistance, bypassFx);
		}
	
		Util.DebugLog("Sound Manager: PlayClipAtPoint cannot pass pitch or Category information! What about attenuation?");
		
		//If the manager is NULL, Just play the clip directly...
		AudioSource.PlayClipAtPoint(clip, pos, volume);		//Play Clip will NOT give us the GO we need to KILL IT LATER!!!
		return null;
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, float minDistance, float maxDistance, float cutoffFreq)
	{
		return PlayOneShot(clip, pos, volume, pitch, SoundCategories.Default, defaultPriority, minDistance, maxDistance, cutoffFreq, bypassEffects);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, float minDistance, float maxDistance, float cutoffFreq, bool bypassFx)
	{
		return PlayOneShot (clip, pos, volume, pitch, SoundCategories.Default, defaultPriority, minDistance, maxDistance, cutoffFreq, bypassFx);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, int priority, float minDistance, float maxDistance, float cutoffFreq)
	{
		return PlayOneShot(clip, pos, volume, pitch, SoundCategories.Default, priority, minDistance, maxDistance, cutoffFreq, bypassEffects);
	}

	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat, float minDistance, float maxDistance, float cutoffFreq)
	{
		return PlayOneShot(clip, pos, volume, pitch, cat, defaultPriority, minDistance, maxDistance, cutoffFreq, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat, float minDistance, float maxDistance, float cutoffFreq, bool bypassFx)
	{
		return PlayOneShot (clip, pos, volume, pitch, cat, defaultPriority, minDistance, maxDistance, cutoffFreq, bypassFx);
	}

	/// <summary>
	/// Ends the chain for the versions with pitch and cutoff. Only the manager path applies the
	/// low-pass filter.
	/// </summary>
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat, int priority, float minDistance, float maxDistance, float cutoffFreq, bool bypassFx)
	{
		SoundManager sm = instance;
	
		if( sm != null )
		{
			return sm.PlayOneShotBunny(clip, pos, volume, pitch, cat, priority, minDistance, maxDistance, cutoffFreq, bypassFx);
		}

		Util.DebugLog("Sound Manager: PlayClipAtPoint cannot pass pitch or Category information!  What about frequency and attenuation?");
		
		//Play Clip will NOT give us the GO we need to KILL IT LATER!!!
		AudioSource.PlayClipAtPoint(clip, pos, volume);		//If the manager is NULL, Just play the clip directly...
		return null;		
	}
	
	/// <summary>
	/// Acts only when the object still holds the same clip, so a handle to a pooled object that has
	/// since been reused for another clip is left alone. It stops the source, then sets killTime to
	/// 0 and calls Update directly so the pooled object handles its end at once rather than on a
	/// later frame.
	/// </summary>
	public static void KillBunny(GameObject bunny, AudioClip clip)
	{
		if( bunny != null && clip == bunny.audio.clip )
		{
			bunny.audio.Stop();
			
			PooledAudioOneShot pao = bunny.GetComponent<PooledAudioOneShot>();
			pao.killTime = 0f;
			pao.Update();			//Kill immediately
		}
	}

	/// <summary>
	/// If the category is under its limit, the sound may play. If it is full, the method tries to
	/// free a slot, first by evicting a lower-priority sound, then the longest-playing one, and
	/// returns whether a slot opened. A value outside 0–3 is never limited. Eviction removes the
	/// entry right away, so the caller's new sound takes its place in the count.
	/// </summary>
	public static bool CanPlayCategory(SoundCategories cat, int priority)
	{
		if( ((int)cat > -1) && ((int)cat < 4) )	//Is it within the bounds of the enum?
		{
			if( soundDetails[(int)cat].curSounds >= soundDetails[(int)cat].maxSounds )
			{
				if(RemoveLowerPrioritySoundByCategory (cat, priority))	//Successfully removed a lower priority object???
				{
					return true;
				}
				
				//Uh, Oh!  We're at max sounds with a higher priority in the category already.  Check for
				//instance killing			
				else if(RemoveOldestSoundByCategory (cat))
				{
					return true;				
				}
				else
				{
					return false;	
				}
				
			}
			
			return true;
		}
		
		return true;
	}
		
	/// <summary>
	/// Picks the lowest-priority sound in the category whose priority is strictly below the
	/// request. With tracked priorities 50 and 70 and a request of 60, it evicts the 50. A request
	/// of 40 evicts nothing. Among equal lowest priorities, the first one found wins.
	/// </summary>
	private static bool RemoveLowerPrioritySoundByCategory(SoundCategories cat, int priority)
	{
		int who = -1;
		int whichPriority = 9999;
		for( int i=0; i<activeSoundPriorities.Count; i++)
		{
			if( (activeSoundCategories[i] == cat) && (activeSoundPriorities[i] < priority) && (activeSoundPriorities[i] < whichPriority) )
			{
				who = i;
				whichPriority = activeSoundPriorities[i];					
			}
		}
		if( who != -1 )
		{
			activeSoundObjects[who].audio.Stop();
			removeActiveSounds.Add( who );
			RemoveSounds();
			return true;
		}		
		
		return false;
	}
	
	/// <summary>
	/// Chooses the entry whose source has played the most seconds. A destroyed object gets the
	/// sentinel time 1000000, so a dead entry is reclaimed ahead of live sounds. Returns false only
	/// when the category has no tracked entries.
	/// </summary>
	private static bool RemoveOldestSoundByCategory(SoundCategories cat)
	{
		int who = -1;
		float time = -1;
		for( int i=0; i<activeSoundPriorities.Count; i++)
		{
			if(activeSoundCategories[i] == cat)
			{
				if(activeSoundObjects[i] == null)
				{
					who = i;
					time = 1000000;
				}
				else
				{
					float t = activeSoundObjects[i].audio.time;
					if(t > time)
					{
						who = i;
						time = t;
					}
				}
			}
		}
		if(who != -1)
		{
			if(activeSoundObjects[who] != null)
			{
				activeSoundObjects[who].audio.Stop();
			}
			removeActiveSounds.Add( who );
			RemoveSounds();
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The path that every manager-started Play goes through, so the whole system can be changed in
	/// one place.
	/// </summary>
	public static void PlayAudioSource(AudioSource src)
	{
		src.Play();
	}
	
	public static void PlayAudioSourceOneShot(AudioSource src, AudioClip clip)
	{
		src.PlayOneShot(clip);
	}
}
