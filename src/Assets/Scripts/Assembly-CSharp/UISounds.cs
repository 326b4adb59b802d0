using UnityEngine;

/// <summary>
/// Central entry point for UI sound effects. Each overload either plays through PlayPreviewUISound
/// while UISystem is in preview mode, or through SoundManager otherwise.
/// </summary>
public class UISounds : MonoBehaviour
{
	
	//UI AUDIO
	//Interface/Button Sounds
	public AudioClip uiScroll;
	public AudioClip uiSelect;
	public AudioClip uiStageSelect;
	public AudioClip uiBack;
	public AudioClip uiFail;
	public AudioClip uiBuy;
	
	//IG Failure/Success/etc sounds

	public AudioClip objectiveFail;
	public AudioClip countdown;
	public AudioClip countdownGo;
	public AudioClip timeUp;
	public AudioClip bonusTime;
	public AudioClip bonusMultiplier;
	public AudioClip challengeComplete;
	public AudioClip teleportRespawn;
	public AudioClip perfectLanding;
	public AudioClip sloppyLanding;
	public AudioClip goodCombo;
	public AudioClip greatCombo;
	
	//Results Screen Sounds
	
	public AudioClip resultsItemAppear;
	public AudioClip resultsScreenAppear;
	public AudioClip resultsBarIncrease;
	public AudioClip bronzeMedal;
	public AudioClip silverMedal;
	public AudioClip goldMedal;
	
	
	
	
	
	
	private GameObject UIObj;
	private GameObject uiScrollBunny;
	private float scrollTimer;
	private bool scrollPlayed;
	
	private UISystem uiSystem;
	
	//floats so we can adjust / test distance for surround sound
	internal float uiMinDistance = 499f;
	internal float uiMaxDistance = 500f;
	
	/// <summary>
	/// Registered on UISystem from Update. MouseOver plays nothing, and Click plays uiSelect at 0.9
	/// volume.
	/// </summary>
	public void SoundCallback(UISoundEvent e)
	{
		switch (e)
		{
			case UISoundEvent.MouseOver:
			{
				break;
			}
			case UISoundEvent.Click:
			{
				PlayUISound(uiSelect, 0.9f);
				break;
			}
		}
	}

	/// <summary>
	/// Looked up lazily and then cached. If no UISounds exists, it logs and returns null, and
	/// _instance stays null, so the next access searches again.
	/// </summary>
	public static UISounds instance
	{
		get 
		{
			if (_instance == null) {
				_instance = (UISounds)FindObjectOfType(typeof(UISounds));
				if (_instance == null) {
					Util.DebugLog("Cannot find UISounds");
				}
			}
			return _instance;
		}
	}
	private static UISounds _instance;
	
	//Use this function to play UI SFX.
	public void PlayUISound(AudioClip clip)
	{
		if (clip)
		{
			// Only one scroll sound plays at a time. While uiScrollBunny is set, further scroll
			// requests are dropped until Update clears it after uiScroll.length has elapsed.
			if(clip == uiScroll) //if it's a scroll sound...
			{
				if (uiScrollBunny == null)
				{
					//if the system exists & we're in preview mode, play at listenerPos
					if(UISystem.instance && UISystem.instance.isInPreviewMode)
					{
						AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position);
					} else {
						uiScrollBunny = SoundManager.PlayOneShot(clip, Camera.main.transform.position, SoundCategories.Interface,
																	uiMinDistance, uiMaxDistance, true);
					}
					// Starts the timer in Update that later reopens the scroll gate.
					scrollPlayed = true;
				}
			} else { 
				//if the system exists & we're in preview mode, play at listenerPos
				if(UISystem.instance && UISystem.instance.isInPreviewMode)
				{
					// Preview playback uses a default priority of 80 here and in the overloads
					// below.
					PlayPreviewUISound(clip, Camera.main.transform.position, 1f, 1f, 80);
				} else {
					SoundManager.PlayOneShot(clip, Camera.main.transform.position, SoundCategories.Interface,
														uiMinDistance, uiMaxDistance, true);
				}
			}
		}
	}
	
	public void PlayUISound(AudioClip clip, Vector3 pos)
	{
		if (clip)
		{
			//if the system exists & we're in preview mode, play at listenerPos
			if(UISystem.instance && UISystem.instance.isInPreviewMode)
			{
				PlayPreviewUISound(clip, pos, 1f, 1f, 80);
			} else {
				SoundManager.PlayOneShot(clip, pos, SoundCategories.Interface,
													uiMinDistance, uiMaxDistance, true);
			}
		}
	}
	public void PlayUISound(AudioClip clip, SoundCategories cat)
	{
		if (clip)
		{
			//if the system exists & we're in preview mode, play at listenerPos
			if(UISystem.instance && UISystem.instance.isInPreviewMode)
			{
				PlayPreviewUISound(clip, Camera.main.transform.position, 1f, 1f, 80);
			} else {
				SoundManager.PlayOneShot(clip, Camera.main.transform.position, cat,
													uiMinDistance, uiMaxDistance, true);
			}
		}
	}
	public void PlayUISound(AudioClip clip, float volume)
	{
		if (clip)
		{
			//if the system exists & we're in preview mode, play at listenerPos
			if(UISystem.instance && UISystem.instance.isInPreviewMode)
			{
				PlayPreviewUISound(clip, Camera.main.transform.position, volume, 1f, 80);
			} else {
				SoundManager.PlayOneShot(clip, Camera.main.transform.position, volume, SoundCategories.Interface,
													uiMinDistance, uiMaxDistance, true);
			}
		}
	}
	public void PlayUISound(AudioClip clip, float volume, float pitch)
	{
		if (clip)
		{
			//if the system exists & we're in preview mode, play at listenerPos
			if(UISystem.instance && UISystem.instance.isInPreviewMode)
			{
				PlayPreviewUISound(clip, Camera.main.transform.position, volume, pitch, 80);
			} else {
				SoundManager.PlayOneShot(clip, Camera.main.transform.position, volume, pitch, SoundCategories.Interface,
										uiMinDistance, uiMaxDistance, true);
			}
		}
	}
	public void PlayUISound(AudioClip clip, SoundCategories cat, int priority)
	{
		if (clip)
		{
			//if the system exists & we're in preview mode, play at listenerPos
			if(UISystem.instance && UISystem.instance.isInPreviewMode)
			{
				PlayPreviewUISound(clip, Camera.main.transform.position, 1f, 1f, priority);
			} else {
				SoundManager.PlayOneShot(clip, Camera.main.transform.position, cat, priority,
												uiMinDistance, uiMaxDistance, true);
			}
		}
	}
	public void PlayUISound(AudioClip clip, float volume, SoundCategories cat)
	{
		if (clip)
		{
			//if the system exists & we're in preview mode, play at listenerPos
			if(UISystem.instance && UISystem.instance.isInPreviewMode)
			{
				PlayPreviewUISound(clip, Camera.main.transform.position, volume, 1f, 80);
			} else {
				SoundManager.PlayOneShot(clip, Camera.main.transform.position, volume, cat,
													uiMinDistance, uiMaxDistance, true);
			}
		}
	}
	public void PlayUISound(AudioClip clip, float volume, SoundCategories cat, int priority)
	{
		if (clip)
		{
			//if the system exists & we're in preview mode, play at listenerPos
			if(UISystem.instance && UISystem.instance.isInPreviewMode)
			{
				PlayPreviewUISound(clip, Camera.main.transform.position, volume, 1f, priority);
			} else {
				SoundManager.PlayOneShot(clip, Camera.main.transform.position, volume, cat,
													priority, uiMinDistance, uiMaxDistance, true);
			}
		}
	}
	public void PlayUISound(AudioClip clip, float volume, float pitch, SoundCategories cat)
	{
		// Unlike its neighbours, this overload also plays nothing when there is no main camera.
		if (clip != null && Camera.main != null)
		{
			//if the system exists & we're in preview mode, play at listenerPos
			if(UISystem.instance && UISystem.instance.isInPreviewMode)
			{
				PlayPreviewUISound(clip, Camera.main.transform.position, volume, pitch, 80);
			} else {
				SoundManager.PlayOneShot(clip, Camera.main.transform.position, volume, pitch, cat,
												uiMinDistance, uiMaxDistance, true);
			}
		}
	}
	public void PlayUISound(AudioClip clip, float volume, float pitch, SoundCategories cat, int priority)
	{
		if (clip)
		{
			//if the system exists & we're in preview mode, play at listenerPos
			if(UISystem.instance && UISystem.instance.isInPreviewMode)
			{
				PlayPreviewUISound(clip, Camera.main.transform.position, volume, pitch, priority);
			} else {
				SoundManager.PlayOneShot(clip, Camera.main.transform.position, volume, pitch,
														cat, priority, uiMinDistance, uiMaxDistance, true);
			}
		}
	}
	
	//used primarily for scroll
	public void PlayUISound(AudioClip clip, float volume, float pitch, Transform master)
	{
		if (clip)
		{
			//if the system exists & we're in preview mode, play at listenerPos
			if(UISystem.instance && UISystem.instance.isInPreviewMode)
			{
				PlayPreviewUISound(clip, Camera.main.transform.position, volume, pitch, 80);
			} else {
				SoundManager.PlayOneShot(clip, Camera.main.transform.position, volume, pitch,
																		master, SoundCategories.Interface,true);
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Tried every frame until UISystem exists, because its instance may not be available on
		// the first frames.
		if(uiSystem == null)
		{
			//Grab a reference to the UISystem script and register a callback
			uiSystem = UISystem.instance;
			if (uiSystem != null)
			{
				uiSystem.soundCallback = new UISoundCallback(SoundCallback);
			}
		}
		
		if(scrollPlayed)
		{
			//if in preview, use deltaTime to fix fade out time
			if(UISystem.instance.isInPreviewMode)
			{
				scrollTimer += Time.deltaTime;
			} else {
				scrollTimer += PersistentData.instance.GetDeltaVisualTime();
			}
			
			if(scrollTimer >= uiScroll.length)
			{
				scrollPlayed = false;
				scrollTimer = 0;
				uiScrollBunny = null;
			}
		}
		
	}

	
	/// <summary>
	/// Reuses one GameObject while it exists. Only non-Default categories are added to
	/// SoundManager's active lists.
	/// </summary>
	public void PlayUISoundCustom(AudioClip clip, Vector3 pos, float vol, float pitch, SoundCategories cat)
	{
		//Least optimized method, but has more control over the audio
		//should only be used for headache-AVOIDING sounds
		if (UIObj == null)
		{
			UIObj = new GameObject("Custom UI sound");
			UIObj.AddComponent<AudioSource>();
		}
		if (cat != SoundCategories.Default)
		{
			SoundManager.activeSoundObjects.Add(UIObj);
			SoundManager.activeSoundCategories.Add(cat);
		}
		UIObj.transform.position = pos;
		UIObj.audio.clip = clip;
		UIObj.audio.volume = vol;
		UIObj.audio.pitch = pitch;
		UIObj.audio.bypassEffects = true;
		UIObj.audio.minDistance = uiMinDistance;
		UIObj.audio.maxDistance = uiMaxDistance;
		SoundManager.PlayAudioSource(UIObj.audio);
		// Once the object is destroyed after the clip's length, Unity's overloaded == reports
		// UIObj as null, so the next call builds a new one. clip must not be null here.
		Destroy(UIObj, clip.length);
	}
	
	/// <summary>
	/// Builds a new object for each call and destroys it after clip.length. clip must be non-null,
	/// which the callers check before calling.
	/// </summary>
	public void PlayPreviewUISound(AudioClip clip, Vector3 pos, float vol, float pitch, int priority)
	{
		//Create a new world object so we can manually set important audio attributes
		GameObject tempAudio = new GameObject ("PreviewOneShotAudio");
		AudioSource oneShot = (AudioSource)tempAudio.AddComponent ("AudioSource");
		
		oneShot.clip = clip;
		oneShot.volume = vol;
		oneShot.pitch = pitch;
		oneShot.priority = priority;
		oneShot.bypassEffects = true;
		oneShot.minDistance = uiMinDistance;
		oneShot.maxDistance = uiMaxDistance;
		
		SoundManager.PlayAudioSource(oneShot);
		Destroy (tempAudio, clip.length);
	}
}
