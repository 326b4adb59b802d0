/*
 * Plays a looping ambient clip on the attached AudioSource. In the shell scene it fades in; in a
 * stage it plays only while the local skater is within maxDistance on every axis. Awake and Start
 * both call Init: the first pass runs before Start has loaded the clip and filter, and the second
 * applies them. Each Update waits out a short delay, finds the skater and music manager if still
 * missing, and handles playback and fade-in. It then ducks the volume and toggles the attached
 * Animation against the music player, and sweeps a low-pass filter down while the music manager
 * reports in-air effects and back up when they end.
 */
using UnityEngine;

//uses:
//internal ambient sound for stage.
//stage prefab references this object

[RequireComponent( typeof( AudioSource ) )]
[AddComponentMenu("Audio/Amb Loop Manager")]
public class AmbLoopManager : MonoBehaviour
{
	/// <summary>
	/// Loaded in Start from ambientLoop, or from ambientLoop3GS on low-memory devices. While it
	/// stays null, Update does nothing.
	/// </summary>
	internal AudioClip ambientLoopCue;
	public bool isShellScene = false;
	public string ambientLoop;
	public string ambientLoop3GS;
	
	public bool showAttenuation = false;
	public bool allowDynamicDucking = true;
	
	private float fadeInTimer;
	public float minVolume = 1f;
	public float maxVolume = 1f;
	
	private float initialVolume = 1f;
    public float minPitch = 1f;
    public float maxPitch = 1f;
    
    /// <summary>
    /// Replaced by the AudioSource's maxDistance in Init, and used as the half-width of the box
    /// test in Update.
    /// </summary>
    internal float maxDistance = 100f;
	public bool fadeIn = true;
	public float fadeInTime = 0.5f;
	/// <summary>
	/// Update returns early until delayTimer exceeds delayTime; with 0.1 s it skips frames until
	/// more than 0.1 s has accumulated.
	/// </summary>
	internal bool delayComplete = false;
	internal float delayTime = 0.1f;
	internal float delayTimer;
	
	internal bool inAirFX;
	internal bool endAirFX;
    //FX Attributes
    private float airFXTransitionTime = 0.85f;
    private AudioLowPassFilter lpf;
    
    /// <summary>
    /// The filter returns to this cutoff when the air effect ends, while cutoffFreq below is the
    /// lowest cutoff reached during the in-air sweep.
    /// </summary>
    private float originalFreq = 14000f;
    private float resonance = 0.5f;
    private float cutoffFreq = 250f;
    /// <summary>
    /// Remembers the cutoff reached during the in-air sweep, so the ending sweep starts from that
    /// value instead of jumping.
    /// </summary>
    private float curFreq = 20000f;
    
	internal float airFXTimer;
	private Skater skater;
	private GameObject musicPlayerObject;
	private iOSMusicManager musicManager;
	private Animation ambientAnim;
	
	private void Start()
	{
		if( AssetManager.instance != null )
		{
			// Low-memory devices get the alternative clip and never get a low-pass filter, so the
			// filter sweeps in Update are skipped there.
			if (SystemIdentifier.IsLowMemoryDevice())
			{
				if(ambientLoop3GS != string.Empty)
				{
					ambientLoopCue = AssetManager.instance.GetSound(ambientLoop3GS);
				}
			}
			else
			{
				if(ambientLoop != string.Empty)
				{
					ambientLoopCue = AssetManager.instance.GetSound(ambientLoop);
				}
			
				if(this.gameObject.GetComponent<AudioLowPassFilter>() != null)
				{
					lpf = this.gameObject.GetComponent<AudioLowPassFilter>();
				}
				else
				{
					lpf = this.gameObject.AddComponent<AudioLowPassFilter>();
				}
			}
		}
		
		// Without fade-in and with no delay, the animation starts here before any sound plays.
		if(this.gameObject.GetComponent<Animation>() != null && ambientLoopCue != null)
		{
			ambientAnim = this.gameObject.GetComponent<Animation>();
			
			//play anims before sound
			if(!fadeIn)
			{
				if(delayTime <= 0f)
					ambientAnim.Play();
			}
		}
		
		// Chosen once per load; later fades and ducking scale against this value.
		initialVolume = Random.Range(minVolume,maxVolume);
		Init();
	}
	
	private void Awake()
	{
		
		// Runs before Start has loaded the clip and filter, and Start calls Init again so that
		// they are applied.
		Init();
		if (SoundManager.instance != null)
		{
			musicManager = SoundManager.instance.GetComponent<iOSMusicManager>();
			musicPlayerObject = musicManager.gameObject;
		}
	}

	private void Init()
	{
		if (audio != null)
		{
			if ( ambientLoopCue != null )
			{
				audio.clip = ambientLoopCue;
			}
			
			// The random pitch is chosen again on each Init call.
			audio.pitch = Random.Range(minPitch,maxPitch);
            
            audio.loop = true;
            
            maxDistance = audio.maxDistance;
            
            if(lpf != null)
            {
            	lpf.enabled = false;
                // The filter starts disabled at its full cutoff and is enabled only by the in-air
                // sweep.
                lpf.cutoffFrequency = originalFreq;
                lpf.lowpassResonaceQ = resonance;
            }
            
			if (skater == null)
			{
				if (MainStage.instance != null && MainStage.instance.myPlayerActor != null)
				{
					skater =  MainStage.instance.myPlayerActor.GetComponent<Skater>();
					
				}
			}
		}
	}
	
	private void OnEnable()
	{
		// Keeps the source registered with AudioSourceCollector only while this component is
		// enabled.
		AudioSourceCollector.AddSource( gameObject.audio );
	}
	
	private void OnDisable()
	{
		AudioSourceCollector.RemoveSource( gameObject.audio );
	}
	
	private void Update()
	{
		if (ambientLoopCue != null)
		{
	//Temp fix for sound trigger directly on top of skater start happening too early. After level load, ignored for delayTime seconds.
			if (!delayComplete)
			{
				if (delayTime >= delayTimer)
				{
					delayTimer = delayTimer + Time.deltaTime;
					return;
				}
				else
				{
					delayComplete = true;
				}
			}

			// Looked up every frame until found, since the player or shell character may appear
			// after this object starts.
			if (skater == null)
			{
				if(isShellScene)
				{
					if (ShellCharacterManager.instance != null)
					{
						skater = ShellCharacterManager.instance.skater;
					}
				}
				else if(!isShellScene)
				{
					if(MainStage.instance != null && MainStage.instance.myPlayerActor != null)
					{
						skater = MainStage.instance.myPlayerActor.GetComponent<Skater>();
					}
				}
			}
			
			if(musicManager == null)
			{
				if (SoundManager.instance != null)
				{
					musicManager = SoundManager.instance.GetComponent<iOSMusicManager>();
					musicPlayerObject = musicManager.gameObject;
				}
			}
			
			if(isShellScene)
			{
				if(fadeIn && !allowDynamicDucking)
				{
					if(ambientAnim != null && ambientAnim.enabled)
						ambientAnim.enabled = false;
					
					if(audio.clip == null)
						audio.clip = ambientLoopCue;
					
					// When the SFX volume setting is zero, the fade is skipped and the clip simply
					// starts.
					if(PlayerPrefs.GetFloat("SFX Volume") > 0)
					{
						fadeInTimer += Time.deltaTime;
						float fadeInAmount;
						if(fadeInTime > 0)
						{
							// The fade fraction equals fadeInTimer / fadeInTime. With fadeInTime
							// 0.5 and 0.25 s elapsed, the volume is half of initialVolume; the
							// fade ends once the volume reaches initialVolume.
							fadeInAmount = 1 - ((fadeInTime-fadeInTimer)/fadeInTime);
							audio.volume = initialVolume * fadeInAmount;

							if(audio.clip != null && !audio.isPlaying)
								SoundManager.PlayAudioSource(audio);
						}
						if(audio.volume >= initialVolume)
						{
							fadeIn = false;
							fadeInTimer = 0f;
							audio.volume = initialVolume;
							if(ambientAnim != null)
								ambientAnim.enabled = true;
						}
					}
					else
					{
						fadeIn = false;
						audio.clip = ambientLoopCue;
						if(audio.clip != null)
						{
							if(ambientAnim != null)
								ambientAnim.enabled = true;
							
							if(!audio.isPlaying)
								SoundManager.PlayAudioSource(audio);
						}
					}
				}
			}
			else if(skater != null && ambientLoopCue != null)
			{
				// Axis-aligned box test: on each axis, the skater's offset from this object must
				// lie within maxDistance on either side. An offset of exactly zero on any axis
				// counts as outside.
				if((((skater.transform.position.x)-(this.gameObject.transform.position.x) <= maxDistance && (skater.transform.position.x)-this.gameObject.transform.position.x > 0) || ((skater.transform.position.x)-(this.gameObject.transform.position.x) >= -maxDistance && (skater.transform.position.x)-this.gameObject.transform.position.x < 0)) && 
				    (((skater.transform.position.y)-(this.gameObject.transform.position.y) <= maxDistance && (skater.transform.position.y)-this.gameObject.transform.position.y > 0) || ((skater.transform.position.y)-(this.gameObject.transform.position.y) >= -maxDistance && (skater.transform.position.y)-this.gameObject.transform.position.y < 0)) &&
				    (((skater.transform.position.z)-(this.gameObject.transform.position.z) <= maxDistance && (skater.transform.position.z)-this.gameObject.transform.position.z > 0) || ((skater.transform.position.z)-(this.gameObject.transform.position.z) >= -maxDistance && (skater.transform.position.z)-this.gameObject.transform.position.z < 0)))
				{
					// Playback starts or fades only while the source is stopped or still fading,
					// and never while the game state is paused.
					if((!audio.isPlaying || fadeIn) && !PersistentData.IsGameStatePaused())
					{
							if(fadeIn && PlayerPrefs.GetFloat("SFX Volume") > 0)
							{
								fadeInTimer += Time.deltaTime;
								float fadeInAmount;
								if(fadeInTime > 0)
								{
									fadeInAmount = 1 - ((fadeInTime-fadeInTimer)/fadeInTime);
									audio.volume = initialVolume * fadeInAmount;
									audio.clip = ambientLoopCue;
									
									if(audio.clip != null && !audio.isPlaying)
										SoundManager.PlayAudioSource(audio);
								}
								if(audio.volume >= initialVolume)
								{
									fadeIn = false;
									if(ambientAnim != null)
										ambientAnim.Play();
								}
							}
							else	// fadeIn is false
							{
								fadeIn = false;
								audio.clip = ambientLoopCue;
								if(audio.clip != null)
								{
									if(!audio.isPlaying)
										SoundManager.PlayAudioSource(audio);
									if(ambientAnim != null)
										ambientAnim.Play();
								}
							}
					}
				}
				else
				{
					// Leaving the box stops the loop, and re-entering it restarts playback through
					// the branch above.
					if(audio.isPlaying)
						audio.Stop();
				}
			}
				
				
			if(allowDynamicDucking)
			{
				//turn volume down subtly when playing
				if(fadeIn == false)
				{
					if((ambientAnim != null && !ambientAnim.enabled) || ambientAnim == null)
					{
							if(musicPlayerObject != null && musicPlayerObject.audio.isPlaying)
							{
								// While music plays, the Music Volume setting is subtracted from
								// the volume. For example, initialVolume 0.9 with music at 0.4
								// gives 0.5, while sources at or below 0.6 use 1 minus the setting
								// instead.
								if(initialVolume <= 0.6f)
								{
									audio.volume = (1f - PlayerPrefs.GetFloat("Music Volume"));
								}
								else
								{
									audio.volume = (initialVolume - PlayerPrefs.GetFloat("Music Volume"));
								}
							}
							else if((ambientAnim != null && !ambientAnim.enabled) || ambientAnim == null)
							{
								audio.volume = (initialVolume);
							}
					}
				}
				
				//dim ambient volume based on outer music volume
					if(musicPlayerObject != null && musicPlayerObject.audio.isPlaying && PlayerPrefs.GetFloat("Music Volume") > 0)
					{
						// The ambient animation is switched off while music is audible, and back
						// on when the music manager is fading out or the music stops.
						if(ambientAnim != null)
						{
							if(ambientAnim.enabled)
							{
								ambientAnim.enabled = false;
							}
						}
						
						if (SoundManager.instance.GetComponentInChildren<iOSMusicManager>().fadeOut)
						{
							if(ambientAnim != null)
							{
								if(ambientAnim.enabled == false)
								{
									ambientAnim.enabled = true;
								}
							}
						}
					}
					else
					{
						if(ambientAnim != null)
							ambientAnim.enabled = true;
					}
			}
            
	            if(musicManager != null && lpf != null)
	            {
	            	//if we would do this elsewhere, the ambient filter would sync before the music manager had a chance to sync music player states & ambience.
	            	if(musicManager.inAirMusicFX)
	            	{
	        			inAirFX = true;
	            	}
	          
	     			if(inAirFX)
	     			{
	     				if(!lpf.enabled)
	     				{
	      					// Enabling resets the cutoff to originalFreq, so each in-air sweep
	      					// starts from full bandwidth.
	      					lpf.cutoffFrequency = originalFreq;
	     					lpf.enabled = true;
	     				}
	     				
	     				airFXTimer += PersistentData.instance.GetDeltaVisualTime();
	     				
	    				if(airFXTimer <= airFXTransitionTime)
	    				{
	    					float fadeInAmount;
	     					// As airFXTimer rises from 0 to airFXTransitionTime (0.85 s), this
	     					// factor falls from 2 to 1. The cutoff 14000 × factor − 14000 then
	     					// sweeps from 14000 Hz down to the 250 Hz floor, passing 7000 Hz
	     					// halfway.
	     					fadeInAmount = 1 - ((airFXTimer-airFXTransitionTime)/airFXTransitionTime);
	    					lpf.cutoffFrequency = (originalFreq*fadeInAmount)-originalFreq;
	    					lpf.cutoffFrequency = Mathf.Clamp(lpf.cutoffFrequency, cutoffFreq, originalFreq);
	    				}
	    				
	    				if(lpf.cutoffFrequency <= cutoffFreq)
	    				{
	    					lpf.cutoffFrequency = cutoffFreq;
	    				}
	    				
	    				curFreq = lpf.cutoffFrequency;
	    				
	    				if(!musicManager.inAirMusicFX || musicManager.endAirMusicFx)
	    				{
	     					// Resetting airFXTimer here lets the ending sweep start from zero.
	     					inAirFX = false;
	    					airFXTimer = 0f;
	    				}
	    			}
	    				
	     			//if music player fx is disabled, or music player is paused
	       			if(musicManager.endAirMusicFx && lpf != null && endAirFX == false)
	      			{
	       				endAirFX = true;
	      			}
	       			
	       			if(endAirFX && lpf.enabled)
	       			{
	   					airFXTimer += PersistentData.instance.GetDeltaVisualTime();
	   					if(airFXTimer <= airFXTransitionTime)
	   					{
	       					float fadeInAmount;
	       					// For the ending sweep, the cutoff is 14000 × t / 0.85, clamped to no
	       					// lower than curFreq, so it rises from the in-air cutoff back to 14000
	       					// Hz. After 0.85 s, the filter is disabled and the flags reset.
	       					fadeInAmount = 1 - ((airFXTransitionTime-airFXTimer)/airFXTransitionTime);
	   						lpf.cutoffFrequency = originalFreq*fadeInAmount;
	     					lpf.cutoffFrequency = Mathf.Clamp(lpf.cutoffFrequency, curFreq, originalFreq);
	      				}
		  				else
						{
		  					lpf.cutoffFrequency = originalFreq;
							airFXTimer = 0f;
							lpf.enabled = false;
							endAirFX = false;
						}
	      			}
	            }
		}
	}
	
	private void OnDrawGizmos()
	{
		// draw the sound icon
		Gizmos.DrawIcon( gameObject.transform.position, "AmbLoop.tif" );
		
		// draw the attenuation, if requested
		if ( showAttenuation )
		{
			Gizmos.color = Color.gray;
			// The gray sphere shows the source's min distance; the yellow sphere shows the max
			// distance that the box test uses.
			Gizmos.DrawWireSphere( gameObject.transform.position, audio.minDistance );
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere( gameObject.transform.position, audio.maxDistance );
		}
	}
}
