/*
 * Drives one music AudioSource on mobile, with volume fades, ducking, a low-pass and echo sweep
 * for airborne moments, and a now-playing pop-up. Callers start tracks through LoadNewCue,
 * PlayMusicCue, PlayMenuMusic or the ChangeMusic coroutines. These set flags such as fadeIn,
 * fadeOut, duckMusic, beginCueTimer and the air-FX flags, and Update advances each flagged effect
 * every frame and clears the flag when the effect is done. Update also hands playback to the
 * device's media library once the static player flags report it playing. Otherwise, when nothing
 * is playing, Update asks the MusicPlaylist under Audio/Music for the next cue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



/// <summary>
/// Every method works on gameObject.audio, the AudioSource this attribute makes sure is present;
/// Awake adds the filters to the same object.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class iOSMusicManager : MonoBehaviour
{
	private const float IPOD_UPDATE_TIME = 3.0f;
	
	public List<string> playedTracks = new List<string>();
	public bool cueLoop;
    public float fadeInTime;
	public float waitTime;
	
	
	/// <summary>
	/// Working level for ducking: BeginDuckMusic sets where recovery starts, and Update raises it
	/// by 0.02 per frame once the dip has held for duckTime.
	/// </summary>
	private float curVolume;
	/// <summary>
	/// Target for fade-ins and the ceiling a duck recovers to; fade-outs also start from it.
	/// </summary>
	public float initialVolume = 0.75f;

	private AudioClip curCue;
	private string curCueString;
	internal AudioClip lastCue;
	/// <summary>
	/// Track that PlayPrevCue goes back to; LoadNewCue keeps it in step with lastCue.
	/// </summary>
	private AudioClip prevCue;
	
	internal bool fadeIn;
	internal bool fadeOut;
	private bool duckMusic;
	internal bool beginCueTimer;
	/// <summary>
	/// Set by SkipTrack and cleared by Update after minSkipTime, so further skips within that
	/// second are ignored.
	/// </summary>
	private bool isSkippingTrack;
	internal bool inAirMusicFX;
	internal bool endAirMusicFx;
	internal bool useMusicPlaylist;
	public bool useiTunes;
	internal bool iTunesSongChanged;

	private float fadeTimer;
	internal float fadeOutTime;
	/// <summary>
	/// Fraction removed from the volume on the first ducked frame; BeginDuckMusic overwrites this
	/// default.
	/// </summary>
	private float duckPct = .6f;
	private float duckTimer;
	private float duckTime;
	internal float cueTimer;
	private float minSkipTime = 1.0f;
	private float skipTimer;
	private float airMusicTransitionTime = 0.85f;
	internal float airFXTimer;
	internal string curSong = string.Empty;
	internal string curArtist = string.Empty;
	internal string lastSong = string.Empty;
	internal string lastArtist = string.Empty;
	private Dictionary<string, string> song = new Dictionary<string, string>();
	private Dictionary<string, string> iTunesSong = new Dictionary<string, string>();

	internal float cueLength;
	internal float curCueTime;
	
	/// <summary>
	/// While this is set, Update counts musicPopUpTimer up and hides the pop-up after
	/// musicPopUpTime seconds.
	/// </summary>
	private bool beginMusicPopUpTimer;
	internal float musicPopUpTimer;
	private float musicPopUpTime = 5.0f;

	
	/// <summary>
	/// The in-air sweep lowers the low-pass cutoff from originalFreq toward cutoffFreq; curFreq
	/// keeps where it stopped so the release sweep starts from there.
	/// </summary>
	private float originalFreq = 20000.0f;
	private float cutoffFreq = 250.0f;
	private float curFreq = 22000.0f;
	
	private AudioLowPassFilter lpf;
	private AudioEchoFilter delay;
	private GameObject PlaylistObj;
	private MusicPlaylist playlist;
	private bool musicPaused;
	internal float timeLastFrame;
	
	private float iPodUpdateTimer;

	
	public static iOSMusicManager instance
	{
		get
		{
			return Singleton<iOSMusicManager>.instance;
		}
	}
	/// <summary>
	/// iPodUpdate caches these and Update reads them each frame; if either is true, playback
	/// switches to the device library.
	/// </summary>
	public static bool iPodIsMusicPlaying = false;
	
	public static bool mediaPlayerIsPlaying = false;
	

	#region Initalizers
	
	/// <summary>
	/// Loads the echo settings used while airborne; Update calls it again before each re-enable
	/// because ZeroOutDelay clears them.
	/// </summary>
	void InitDelay()
	{
		if(delay != null)
		{
			delay.delay = 333.0f;
			delay.decayRatio = 0.7f;
			delay.wetMix = 0.6f;
		}
		else
		{
			Util.DebugLog("delay is null!");
		}
	}
	
	void ZeroOutDelay()
	{
		if(delay != null)
		{
			delay.delay = 0.0f;
			delay.decayRatio = 0.0f;
			delay.wetMix = 0.0f;
		}
		else
		{
			Util.DebugLog("delay is null!");
		}
	}
	
	#endregion
	

	#region Unity Methods
	
	/// <summary>
	/// Reuses filters already on the object or adds new ones, then leaves both disabled so music
	/// plays unfiltered until the in-air effect turns them on.
	/// </summary>
	void Awake()
	{	
		if (gameObject.GetComponent<AudioLowPassFilter>() == null)
		{
			lpf = gameObject.AddComponent<AudioLowPassFilter>();
		}
		else
		{
			lpf = gameObject.GetComponent<AudioLowPassFilter>();
		}
		
		lpf.enabled = false;
	
		
		if (gameObject.GetComponent<AudioEchoFilter>() == null)
		{
			delay = gameObject.AddComponent<AudioEchoFilter>();
		}
		else
		{
			delay = gameObject.GetComponent<AudioEchoFilter>();
		}
		
		delay.enabled = false;
		
		InitDelay();
	}
	
	/// <summary>
	/// Records history before switching: the cue being replaced becomes lastCue, unless the current
	/// one is MainMenuLoop, so the menu loop never becomes the track to go back to.
	/// </summary>
	internal void LoadNewCue( AudioClip cue, string cueName )
	{		 
		beginCueTimer = false;	
		if (curCueString != "MainMenuLoop") lastCue = curCue;
		curCue = cue;
		curCueString = cueName;
		
		// prevCue follows lastCue only when there is one, so after the first load it keeps its old
		// value.
		if (lastCue != null && prevCue != lastCue)																 
			prevCue = lastCue;	
		
		if (cue != null)
		{	
			PlayMusicCue(cue, waitTime);
			cueLength = cue.length;
		}
		else
		{
			Util.DebugLogWarning("cue is null");
		}
	}	

	/// <summary>
	/// Plays the prev cue.
	/// </summary>
	void PlayPrevCue()
	{
		if (prevCue == null) prevCue = curCue;   // no track before the first: it restarts
		// curCueString feeds DisplayTrackName inside PlayMusicCue, so it must be set before that
		// call.
		if (prevCue != null) curCueString = prevCue.name;
		PlayMusicCue(prevCue, waitTime);
		// curCue is not changed, so a second call plays the track that was current before the
		// first call.
		prevCue = curCue;
	}
	
	/// <summary>
	/// Does nothing while a skip is already in progress; Update clears the flag after minSkipTime
	/// seconds.
	/// </summary>
	void SkipTrack()
	{
		if (!isSkippingTrack)
		{
			isSkippingTrack = true;
			prevCue = lastCue;
			
			beginCueTimer = false;
			
			cueTimer = 0.0f;
			
			song.Clear();
			
			// The analytics event takes the clip name from SoundManager's AudioSource, not from
			// this object's.
			song.Add("SongName", SoundManager.instance.audio.clip.name);
			
			Analytics.Event("SkipTrack", song);
			
			if (useMusicPlaylist)
			{
				PlaylistObj = GameObject.Find("Audio/Music");
				
				if (PlaylistObj != null)
				{	
					playlist = (MusicPlaylist)PlaylistObj.GetComponentInChildren(typeof(MusicPlaylist));
				
					if (playlist != null)
					{
						// The playlist component is looked up anew on each skip and picks the next
						// cue itself.
						playlist.PlayNewCue();
					}
					else
					{
						Util.DebugLogError("couldn't find MusicPlaylist");
					}
				}
				else
				{
					Util.DebugLogError("couldn't find " + PlaylistObj);
				}
			}
			else
			{
				Util.DebugLogWarning("only useMusicPlaylist is supported");
			}			
		}	
	}
	
	/// <summary>
	/// Sets the cue timer to zero and stops it, then asks SoundManager to play this object's source
	/// unless the player has paused music.
	/// </summary>
	internal void RestartTrack()
	{
		beginCueTimer = false;
		
		cueTimer = 0.0f;
		
		if (!musicPaused)
			SoundManager.PlayAudioSource(gameObject.audio);
	}
	
	/// <summary>
	/// Toggles pause on this object's source and does nothing while the device library is in use.
	/// If the source is only stopped, this starts it and clears musicPaused.
	/// </summary>
	void PauseMusic()
	{
		if (!useiTunes)
		{
			if (gameObject.audio.isPlaying)
			{
				gameObject.audio.Pause();
				musicPaused = true;
				
				beginCueTimer = false;
			}
			else
			{
				SoundManager.PlayAudioSource(gameObject.audio);
				musicPaused = false;
				
				beginCueTimer = true;
			}
		}
	}
	
	/// <summary>
	/// Polls MediaPlayerBinding for both playback states; Update reads only the cached statics, so
	/// it sees changes only after this runs.
	/// </summary>
	public void iPodUpdate()
	{
		iPodUpdateTimer = IPOD_UPDATE_TIME;
		iPodIsMusicPlaying = MediaPlayerBinding.isiPodMusicPlaying();
		mediaPlayerIsPlaying = MediaPlayerBinding.isPlaying();
	}
	
	void Update()
	{
		#region Music Volume Fades
		// Volume ramps as initialVolume × fadeTimer/fadeInTime. With fadeInTime 2 and
		// initialVolume 0.75, the volume after 0.5 s is 0.1875. The fade ends once the volume
		// reaches initialVolume.
		if (fadeIn)
		{
			fadeTimer += Time.deltaTime;
			
			if (fadeInTime >= 0.0f)							
			{
				float percentage = 1.0f - ((fadeInTime - fadeTimer)/ fadeInTime);
				
				gameObject.audio.volume = initialVolume * percentage;
			}
			
			if (gameObject.audio.volume >= initialVolume)
			{
				fadeIn = false;
				fadeTimer = 0.0f;
			}
		}
		
		// The formula reduces to initialVolume × (1 − fadeTimer/fadeOutTime): with fadeOutTime 2
		// and initialVolume 0.75, the volume at 1 s is 0.375. The ChangeMusic coroutines wait on
		// this flag, so clearing it lets them continue.
		if (fadeOut)
		{
			fadeTimer += Time.deltaTime;

			if (fadeTimer <= fadeOutTime)
			{
				float percentage = 1.0f - ((fadeTimer - fadeOutTime)/ fadeOutTime);
				
				gameObject.audio.volume = initialVolume * percentage - initialVolume;
				
				// Stopping at 0.05 ends the fade a little early instead of waiting for exact
				// silence.
				if (gameObject.audio.volume <= 0.05f)
				{
					gameObject.audio.Stop();
					fadeOut = false;
					fadeTimer = 0.0f;
				}
			}
			else
			{
				// Once fadeOutTime has elapsed, the source is stopped even if the volume is still
				// above 0.05.
				fadeOut = false;
				gameObject.audio.Stop();
				fadeTimer = 0.0f;
			}
		}
				
		// The first ducked frame removes duckPct of the current volume; after duckTime, the volume
		// steps up 0.02 per frame from curVolume. With initialVolume 0.75 and duckAmount 0.6, it
		// restarts at 0.3 and reaches 0.75 after 23 steps. While the Music Volume preference is 0,
		// the flag stays set and nothing changes.
		if (duckMusic)
		{
            if(PlayerPrefs.GetFloat( "Music Volume" ) > 0.0f)
            {
                if (duckTimer == 0.0f)
                {
                    gameObject.audio.volume -= gameObject.audio.volume * duckPct;
                }
    			
                duckTimer += PersistentData.instance.GetDeltaVisualTime();
			
                if (duckTimer >= duckTime)
                {
                    curVolume = curVolume + .02f;
				
                    gameObject.audio.volume = curVolume;

                    if (gameObject.audio.volume >= initialVolume)
                    {
                        gameObject.audio.volume = initialVolume;
                        duckMusic = false;
                        duckTimer = 0.0f;
                    }
                }
            }
		}
		
		#endregion
		
		
		if (isSkippingTrack)
		{
			skipTimer += PersistentData.instance.GetDeltaVisualTime();
			
			if (skipTimer >= minSkipTime)
			{
				isSkippingTrack = false;
				skipTimer = 0.0f;
			}
		}
		
		// timeLastFrame keeps the value from before this frame's increment, so the playlist check
		// below can tell whether the cue timer is running.
		timeLastFrame = cueTimer;
	
		if (beginCueTimer)
			cueTimer += Time.deltaTime;
		
		#region Misc
		
		if (beginMusicPopUpTimer )
		{
			musicPopUpTimer += Time.deltaTime;
			
			if (musicPopUpTimer >= musicPopUpTime || PlayerPrefs.GetFloat( "Music Volume" ) <= 0.0f || useiTunes) 
			{
				UIMobilePersistentMenu.HideMusicPlayer();
		
				beginMusicPopUpTimer = false;
				musicPopUpTimer = 0.0f;
			}
		}
		
		// Sweeps the cutoff down as originalFreq × (1 − airFXTimer/airMusicTransitionTime),
		// clamped to at least cutoffFreq. With the 0.85 s transition, the cutoff is 10000 Hz at
		// 0.425 s, and it settles at 250 Hz.
		if ( inAirMusicFX && lpf != null)
		{
			// The echo is reloaded before enabling because ZeroOutDelay clears it when a release
			// finishes.
			if (!delay.enabled)
			{	
				InitDelay();
				delay.enabled = true;
			}
	
			// The filter starts fully open so the sweep begins without a jump.
			if (!lpf.enabled )
			{
				lpf.cutoffFrequency = originalFreq;
				lpf.enabled = true;
			}
			
			airFXTimer += PersistentData.instance.GetDeltaVisualTime();
			
			if (airFXTimer <= airMusicTransitionTime)
			{
				float percentage =  1.0f - ((airFXTimer - airMusicTransitionTime) / airMusicTransitionTime);
				
				lpf.cutoffFrequency = Mathf.Clamp( (originalFreq * percentage) - originalFreq, cutoffFreq , originalFreq);
				
			}
			
			if (lpf.cutoffFrequency <= cutoffFreq)
			{
				lpf.cutoffFrequency = cutoffFreq;
				
			}
			
			// curFreq records how far the sweep got and serves as the lower bound for the release.
			curFreq = lpf.cutoffFrequency;
		}
		
		// Releases the filter: the cutoff rises as originalFreq ×
		// airFXTimer/airMusicTransitionTime, never below curFreq. This branch shares airFXTimer
		// with the in-air branch and is the only place in this class that resets it, once the
		// transition time has passed. At that point the echo is cleared and both filters are
		// disabled.
		if (endAirMusicFx && lpf != null && lpf.enabled)
		{
			airFXTimer += PersistentData.instance.GetDeltaVisualTime();

			if (airFXTimer <= airMusicTransitionTime)
			{
				float percentage =  1.0f - ((airMusicTransitionTime - airFXTimer) / airMusicTransitionTime);

				lpf.cutoffFrequency = (originalFreq * percentage);
				
				lpf.cutoffFrequency = Mathf.Clamp(lpf.cutoffFrequency, curFreq, originalFreq);
			}
			else
			{	
				if (delay.enabled)
				{
					delay.enabled = false;
					ZeroOutDelay();
				}
									
				lpf.cutoffFrequency = originalFreq;
				
				endAirMusicFx = false;
				
				airFXTimer = 0.0f;
				
				lpf.enabled = false;	
			}
		}
		
		// Once the device library reports playback, useiTunes is switched on and saved to the
		// useItunes preference; nothing in this class switches it back off.
		if (iPodIsMusicPlaying || mediaPlayerIsPlaying)
		{
			if (!useiTunes)
			{
				useiTunes = true;
				PlayerPrefs.SetString("useItunes", "true");
			}
		}
		
		// While the library is in use, this source is stopped every frame so the two never play
		// together.
		if (useiTunes && gameObject.audio.isPlaying)
		{
			gameObject.audio.Stop();	
		}
		
		
		// A new cue is requested only when all of these hold: neither source is playing, music
		// volume is above 0, nothing is paused, and the playlist is in use. The playlist must also
		// have no cue playing and be able to start, and the cue timer must have advanced this
		// frame.
		if (!useiTunes && !iPodIsMusicPlaying && !mediaPlayerIsPlaying && !SoundManager.instance.audio.isPlaying
			&& PlayerPrefs.GetFloat( "Music Volume" ) > 0.0f && !musicPaused && !PersistentData.IsGameStatePaused() && useMusicPlaylist)
		{
			PlaylistObj = GameObject.Find("Audio/Music");
		
			if (PlaylistObj != null)
			{	
				playlist = (MusicPlaylist)PlaylistObj.GetComponentInChildren(typeof(MusicPlaylist));
			
				if (playlist != null)
				{
					if (!playlist.cuePlaying)
					{
						if (timeLastFrame != cueTimer)
						{	
							if (playlist.canStart)
								playlist.PlayNewCue();
						}					
					}
				}
			}
		}
		
		#endregion
	}
	
	void iTunesSongChangedCallback()
	{
		iTunesSongChanged = true;
	}

	#endregion
	
	#region Music Cues
	
	/// <summary>
	/// Assigns the clip and stops the source first, so the following isPlaying check always passes
	/// and only isReadyToPlay can hold playback back. A clip that is not ready stays assigned but
	/// silent.
	/// </summary>
	public void PlayMusicCue( AudioClip stream, float delayTime )
	{
		gameObject.audio.clip = stream;
		
		if (gameObject.audio.isPlaying)
			gameObject.audio.Stop();
		
		if (!gameObject.audio.isPlaying && gameObject.audio.clip.isReadyToPlay)
		{                                                                            		
			gameObject.audio.ignoreListenerVolume = true;
		
			if (cueLoop)
			{
				gameObject.audio.loop = true;
			}
			else
			{
				gameObject.audio.loop = false;
			}
			
			// With a fade-in and music volume above 0, the source starts silent and Update raises
			// it to initialVolume. Otherwise it starts at the Music Volume preference, or 0.75
			// when that is unset.
			if (fadeInTime > 0.0f && PlayerPrefs.GetFloat( "Music Volume" ) > 0.0f)
			{
				gameObject.audio.volume = 0.0f;
				fadeIn = true;

				DisplayTrackName();

				if (!musicPaused)
				{	
					SoundManager.PlayAudioSource(gameObject.audio);
	
					cueTimer = 0.0f;
					beginCueTimer  = true;
				}
			}
			else
			{
				gameObject.audio.volume = PlayerPrefs.GetFloat( "Music Volume", 0.75f );

				if (gameObject.audio.clip.name == "MainMenuLoop")
					gameObject.audio.clip = null;
				
				DisplayTrackName();

				// This branch also waits while the game state is paused; the fade branch above
				// checks only musicPaused.
				if (!musicPaused && !PersistentData.IsGameStatePaused())
				{	
					SoundManager.PlayAudioSource(gameObject.audio);
		
					cueTimer = 0.0f;
					beginCueTimer = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Starts a looping menu track at once, without the isReadyToPlay, pause or fade checks and
	/// without resetting cueTimer; the volume stays wherever it was.
	/// </summary>
	public void PlayMenuMusic( AudioClip cue )
	{
		curCueString = cue.name;
		
		gameObject.audio.clip = cue;
		curCue = cue;
	
		if (gameObject.audio.isPlaying)
			gameObject.audio.Stop();
		
		gameObject.audio.loop = true;
		gameObject.audio.ignoreListenerVolume = true;
			
		DisplayTrackName();
		
		
		SoundManager.PlayAudioSource(gameObject.audio);
		beginCueTimer = true;
	}
	
	/// <summary>
	/// Both Trigger methods run their coroutine on this component, so a caller needs no coroutine
	/// host of its own.
	/// </summary>
	public void TriggerChange( AudioClip cue, float fadeOut, float fadeIn, float newVol, bool isLoop )
	{
		StartCoroutine(ChangeMusic(cue, fadeOut, fadeIn, newVol, isLoop));
	}
	
	public void TriggerChangeNoStream(AudioClip _cue, float _FadeOut, float _FadeIn, float newVol, bool isLoop )
	{
		StartCoroutine(ChangeMusicNoStream(_cue, _FadeOut, _FadeIn, newVol, isLoop));
	}
	
	/// <summary>
	/// Fades out the playing track by setting fadeOut and yielding one frame at a time until Update
	/// clears it, then swaps in the new clip. With a fade-in the volume climbs to initialVolume,
	/// not newVol; newVol applies only when there is no fade-in.
	/// </summary>
	public IEnumerator ChangeMusic(AudioClip stream, float newFadeOut, float _fadeInTime, float newVol, bool loop)
	{
		fadeInTime = _fadeInTime;
		
		fadeOutTime = newFadeOut;
		
		if (gameObject.audio.isPlaying) //only fade if there's a track playing
		{
			curVolume = initialVolume;
			
			if (fadeOutTime > 0.0f)
			{
				fadeOut = true;
				
				while (fadeOut)
				{
					yield return 0;
				}
			}
			else
			{
				gameObject.audio.Stop();
			}
		}
		
		gameObject.audio.clip = stream;
		
		// A clip that is not ready to play is assigned but not started.
		if (!gameObject.audio.isPlaying && gameObject.audio.clip.isReadyToPlay)
		{                                                                            		
			gameObject.audio.ignoreListenerVolume = true;
		
			if (loop)
			{
				gameObject.audio.loop = true;
			}
			else
			{
				gameObject.audio.loop = false;
			}
			
			if (fadeInTime > 0.0f)
			{	
				gameObject.audio.volume = 0.0f;
				fadeIn = true;
				SoundManager.PlayAudioSource(gameObject.audio);
			}
			else
			{
				gameObject.audio.volume = newVol;
				SoundManager.PlayAudioSource(gameObject.audio);
			
			}
		}
	}
	
	
	/// <summary>
	/// Follows the same sequence as ChangeMusic, but the clip null check lets a null cue just fade
	/// out or stop the current track. The parameters shadow the fields, hence the this. prefixes.
	/// </summary>
	public IEnumerator ChangeMusicNoStream(AudioClip newCue, float fadeOutTime, float fadeInTime, float newVol, bool loop)
	{
		this.fadeInTime = fadeInTime;
		this.fadeOutTime = fadeOutTime;
		
		if (gameObject.audio.isPlaying)
		{
			curVolume = initialVolume;
			
			if (fadeOutTime > 0.0f)
			{
				fadeOut = true;
				
				while (fadeOut)
				{
					yield return 0;
				}
			}
			else
			{
				gameObject.audio.Stop();
			}
		}
			
		gameObject.audio.clip = newCue;
		
		if (!gameObject.audio.isPlaying && gameObject.audio.clip && gameObject.audio.clip.isReadyToPlay)
		{                                                                            		
			gameObject.audio.ignoreListenerVolume = true;
		
			if (loop)
			{
				gameObject.audio.loop = true;
			}
			else
			{
				gameObject.audio.loop = false;
			}
			
			if (fadeInTime > 0.0f)
			{	
				gameObject.audio.volume = 0.0f;
				fadeIn = true;
				SoundManager.PlayAudioSource(gameObject.audio);
			}
			else
			{
				gameObject.audio.volume = newVol;
				SoundManager.PlayAudioSource(gameObject.audio);
			}
		}
	}	
	
	/// <summary>
	/// duckAmount is the fraction of volume to remove, and time is how long the dip holds, in
	/// visual time, before recovery starts from curVolume. For example, initialVolume 0.75 and
	/// duckAmount 0.6 give curVolume 0.3.
	/// </summary>
	public void BeginDuckMusic(float duckAmount, float time)
	{
		duckPct = duckAmount;
		curVolume = initialVolume - (initialVolume * duckAmount);
		duckTime = time;
		duckTimer = 0.0f;
		duckMusic = true;
	}

	
	/// <summary>
	/// Moves the current title and artist into the last ones, then maps curCueString to a display
	/// title and artist. A name with no case keeps the previous artist while the title becomes the
	/// raw cue name; a few cases replace the title as well.
	/// </summary>
	void DisplayTrackName()
	{
		lastArtist = curArtist;
		lastSong = curSong;
		
		curSong = curCueString;

		switch (curCueString)
		{
			case("Tony Cocas Revenge"):
				curArtist = "Stay Gold Pony Boy";
		
				break;
			case("Amish Rakefight"):
				curArtist = "USS Horsewhip";
				
				break;
			case("Halo King"):
				curArtist = "ESWS";
				
				break;	
			case("Help Computer"):
				curArtist = "Long Thaw";
				
				break;		
			case("Thousand Yard Stare"):
				curArtist = "Generalissimo";
				
				break;	
			case("The Weeping Quiver"):
				curArtist = "Pegataur";
				
				break;	
			case("Uneasy On The Eyes"):
				curArtist = "Cartographer";
				
				break;	
			case("City of the Future"):
				curArtist = "Guitar vs. Gravity";
				
				break;	
			case("The Fear Of Fear Of Fear"):
				curArtist = "Cold Lake";
				
				break;	
			case("Death is for Heroes"):
				curArtist = "The Bismarck";
				
				break;	
			case("Black Charity"):
				curArtist = "Have Special Power";
				
				break;	
			case("Taking A Sh On Company Time"):
				curSong = "Taking a **** on Company Time";
				curArtist = "Police Teeth";
				
				break;	
			case("Somebody Called"):
				curArtist = "Hurry Up Shotgun";
				
				break;	
			case("Take Take Take"):
				curArtist = "Moggs";
				
				break;	
			case("Princess of the Brodeo"):
				curArtist = "Mount Vicious";
				
				break;	
			case("Epoch"):
				curArtist = "Replicator";
				
				break;	
			case("Stave"):
				curArtist = "Ex Wives";
				
				break;		
			case("Song for the Dead Millionaire"):
				curArtist = "IfIHadAHiFi";
				
				break;	
			case("I Am A Warlord"):
				curArtist = "Snailface";
				
				break;	
			case("In the Cool of the Night"):
				curArtist = "Repeat After Me";
				
				break;	
			case("Funundrum"):
				curArtist = "Victory and Associates";
				
				break;	
			case("Crossroad"):
				curArtist = "Cripple and Casino";
				
				break;	
			case("MainMenuLoop"):
				curSong = "The Weeping Quiver";
				curArtist = "Pegataur";
				
				break;	
			case("No I Dont"):
				curSong = "No I Don't (w/Count Bassy)";
				curArtist = "Will Witt";
				
				break;	

		}
		
		musicPopUpTimer = 0.0f;
		
		UpdateMusicPlayer(curArtist, curSong);
	}
	
	/// <summary>
	/// Always passes the text to the persistent menu, but shows the pop-up only when music volume
	/// is above 0, the artist is set, the library is not in use and the loaded level is not Shell.
	/// It hides the pop-up when the volume is 0, the artist is empty or null, or the library is in
	/// use.
	/// </summary>
	internal void UpdateMusicPlayer(string curArtist, string curSong)
	{
		UIMobilePersistentMenu.SetMusicPlayerData(curArtist, curSong);
		
		if (PlayerPrefs.GetFloat( "Music Volume" ) > 0.0f && curArtist != string.Empty && !useiTunes)
		{
			if (beginMusicPopUpTimer)
				musicPopUpTimer = 0.0f;
			
			beginMusicPopUpTimer = true;								           
			
			if (curArtist != null)
			{
				musicPopUpTimer = 0.0f;
				
				if (Application.loadedLevelName != "Shell" && !useiTunes)
					UIMobilePersistentMenu.ShowMusicPlayer();
			}
			else
			{
				UIMobilePersistentMenu.HideMusicPlayer();
			}
		}
		else
		{
			UIMobilePersistentMenu.HideMusicPlayer();
		}
	}
	#endregion
}
