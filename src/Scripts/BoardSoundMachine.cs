/*
 * Drives the skater's board, wind, landing and in-air music audio once per physics step. Awake
 * gathers audio sources and loads the wind clip holders for the device class. Start binds the two
 * looping roll sources, the board's low-pass filter and the starting terrain's roll clip.
 * FixedUpdate maps the skater's locomotion state to a SoundState and fires one-shot board events
 * on state changes. It then crossfades between the two roll sources when the terrain changes and
 * runs the block for the chosen state, which sets pitch, volume, wind and filter. Fade flags,
 * timers, lastSoundState and lastTerrain carry over between steps, so most checks compare this
 * step with the previous one.
 */
using System.Diagnostics;
using UnityEngine;
using Debug=UnityEngine.Debug;
using PlayerPrefs = UnityEngine.PlayerPrefs;
using System;

/// <summary>
/// Unity adds a Skater when this component is attached, so the GetComponent&lt;Skater&gt; call in
/// Awake finds one.
/// </summary>
[RequireComponent(typeof(Skater))]
public class BoardSoundMachine: MonoBehaviour {

	/// <summary>
	/// Category chosen for each physics step in FixedUpdate; NumSoundStates sits after the real
	/// values as a count.
	/// </summary>
	public enum SoundState
	{
		None = 0,
		Riding,
		Manual,
		Grinding,
		GrindExit,
		Bailing,
		InAir,
		NumSoundStates
	};
	
	Skater skater;
	/// <summary>
	/// snowBoard's AudioSource is "sound 1" and boardAudioChild is "sound 2"; terrain changes
	/// crossfade between these two looping roll sources.
	/// </summary>
	GameObject snowBoard;
	GameObject snowBoardChild;
	AudioLowPassFilter lpf;
	AudioSource[] audioSources;
	/// <summary>
	/// Holds the vertical wind loop; Awake picks it from the sources on child objects.
	/// </summary>
	AudioSource childAudio;
	AudioSource boardAudioChild;
	Transform verticalWindObj;
	Transform windTurbulenceObj;
	AudioClipArray verticalWindSound;
	AudioClipArray windTurbulenceSound;
	BoardAnimationSoundEvents boardSoundEvents;
	SkaterAnimationSoundEvents skaterSoundEvents;
	SnowboardEffects snowboardEffects;
	
	/// <summary>
	/// Cutoff values in Hz. Riding raises lpfCurrent by lpfStepValue each step up to lpfFull and
	/// then disables the filter; Manual lowers it to lpfManual. For example, going from 6000 to
	/// 22000 takes 8 steps of 2000.
	/// </summary>
	float lpfFull = 22000;
	float lpfManual = 6000;
	float lpfCurrent = 22000;
	float lpfStepValue = 2000;

	/// <summary>
	/// Crossfade state. The fade flags mark which roll source is rising or falling, the two timers
	/// count seconds into the current fade, and curVolume is the volume the fades scale from.
	/// </summary>
	float fadeInTimer = 0.0f;
	float fadeOutTimer = 0.0f;
	float curVolume = 0;
	bool fadeInSound1 = false;
	bool fadeInSound2 = false;
	bool fadeOutSound1 = false;
	bool fadeOutSound2 = false;
	bool sound1Playing = false;
	bool sound2Playing = false;
	
	/// <summary>
	/// Wind targets for skater.audio, recomputed from speed in the Riding block.
	/// </summary>
	float windVolume = 0.0f, windPitch = 1.0f;
	float fadingInVolume = 0.0f;
	float maxVertWindVolume = 1.0f;
	float landingTimer = 0.0f;
	/// <summary>
	/// Cosine between the board's forward axis and its velocity. It is computed on grounded steps
	/// and read when the next landing decides whether to start a power slide.
	/// </summary>
	float boardDotVel = 0.0f;
	/// <summary>
	/// The vertical wind ramp waits vertWindDelayTime seconds after PlayVerticalWind resets
	/// vertWindTimer.
	/// </summary>
	float vertWindTimer = 0.0f, vertWindDelayTime = 0.50f;
	/// <summary>
	/// Seconds spent in the air; once airTimer reaches airTimeFXThreshold, the music manager's
	/// in-air effect is switched on.
	/// </summary>
	float airTimer = 0.0f, airTimeFXThreshold = 1.25f;
	/// <summary>
	/// Crossfade length in seconds. It is 1.5 between rock and powder or unknown terrain, 0.1 on
	/// the hard surfaces listed in FixedUpdate, and otherwise keeps its last value.
	/// </summary>
	float fadeTime = 0.1f;
	/// <summary>
	/// Each landing truck sound plays at most once until ResetLandingVars clears these flags in the
	/// air.
	/// </summary>
	bool landing1Played = false;
	bool landing2Played = false;
	bool windHasFadedIn = false;
	/// <summary>
	/// verticalWind is true while PlayVerticalWind's loop is active; speedTurbulence is set by
	/// TriggerSpeedTurbulence and cleared by ResetWindSound.
	/// </summary>
	bool verticalWind = false;
	bool speedTurbulence = false;
	/// <summary>
	/// Records that a power slide sound was started, so PowerSlide is not repeated and
	/// StopPowerSlide is called only where needed.
	/// </summary>
	internal bool isSliding = false;

	iOSMusicManager musicManager;
	
    internal SoundState soundState;
	/// <summary>
	/// Holds the previous step's soundState so the blocks can detect entering or leaving a state.
	/// </summary>
	internal SoundState lastSoundState;
	/// <summary>
	/// Only the Riding, Grinding and None/Bailing blocks update currentTerrain and lastTerrain, so
	/// a terrain change shows up as a mismatch on the following step. transitioningTerrain holds
	/// the terrain being left until a fade-in completes.
	/// </summary>
	internal TerrainType currentTerrain;
	internal TerrainType lastTerrain;
	internal TerrainType transitioningTerrain;
	
	void Awake () {

		skater = GetComponent<Skater>();		
		boardSoundEvents = GetComponentInChildren<BoardAnimationSoundEvents>();
		skaterSoundEvents = GetComponentInChildren<SkaterAnimationSoundEvents>();
		snowboardEffects = GetComponent<SnowboardEffects>();
		audioSources = gameObject.GetComponentsInChildren<AudioSource>();
		
		// Keeps the last source that is not on this object itself. If there is none, childAudio
		// stays null and both vertical wind helpers do nothing.
		for(int i = 0; i < audioSources.Length; i++)
		{
			if(audioSources[i].gameObject != gameObject)
			   childAudio = audioSources[i];				
		}

		if(AssetManager.instance != null)
		{
			// Low-memory devices load the 3GS-suffixed prefab variants of both wind holders.
			if(SystemIdentifier.IsLowMemoryDevice())
			{
				verticalWindObj = AssetManager.instance.GetPrefab("plr_vertical_wind_3GS");
				windTurbulenceObj = AssetManager.instance.GetPrefab("plr_speed_turbulence_3GS");
			}
			else
			{
				verticalWindObj = AssetManager.instance.GetPrefab("plr_vertical_wind");
				windTurbulenceObj = AssetManager.instance.GetPrefab("plr_speed_turbulence");
			}
		}

		// A missing prefab leaves its clip array null. Speed turbulence then never starts, because
		// both the Riding block and TriggerSpeedTurbulence check it.
		if (verticalWindObj!=null)
		{
			verticalWindSound = (AudioClipArray)verticalWindObj.GetComponent(typeof(AudioClipArray));
		}
		else
		{
			Util.DebugLogError ("No verticalWindObj");
		}
		
		if (windTurbulenceObj!=null)
		{
			windTurbulenceSound = (AudioClipArray)windTurbulenceObj.GetComponent(typeof(AudioClipArray));
		}
		else
		{
			Util.DebugLogError ("No windTurbulenceObj");
		}
	}
	
	public void Start() {
		// Logs and pauses the editor when the skater has no board.
		if(skater.board == null)
		{
			Util.DebugLog("no board on skater in sound machine");
			Debug.Break();
		}
		snowBoard = skater.board.gameObject;
		// GameObject.Find searches the whole scene by name; the second roll source lives on the
		// object with this name.
		snowBoardChild = GameObject.Find("SkateBoardRollChild");
		boardAudioChild = snowBoardChild.GetComponent<AudioSource>();
		// Reuses the board's low-pass filter or adds one, then opens it fully so the roll is
		// unfiltered at start.
		lpf = snowBoard.GetComponent(typeof(AudioLowPassFilter)) as AudioLowPassFilter;
		if(lpf == null)
		{
			lpf = snowBoard.AddComponent(typeof(AudioLowPassFilter)) as AudioLowPassFilter;
		}
		lpf.cutoffFrequency = lpfFull;	
		lpfCurrent = lpfFull;
		
		// Setting both fields from one downward raycast means they match, so the first step does
		// not start a crossfade.
		currentTerrain = lastTerrain = GetCurrentTerrainType();
		if(PersistentDataSpawned.instance)  {
			TerrainSounds terrainSounds = PersistentDataSpawned.instance.GetTerrainSounds(currentTerrain);
			if(terrainSounds != null) {
				// Both sources get the same clip so either one can carry the roll loop.
				snowBoard.audio.clip = terrainSounds.roll;
				boardAudioChild.clip = terrainSounds.roll;
			}
		}
		
		else {
			Util.DebugLog("Please add the PersistentData prefab to the hierarchy or puppies will cry.");
		}
		
		if(snowBoard.audio.clip == null || boardAudioChild.clip == null) {
			Util.DebugLog("Error! roll audio is null...");
		}
		
		// Both sources loop and start muted; the Riding block sets volume from speed.
		snowBoard.audio.loop = true;
		boardAudioChild.loop = true;
		snowBoard.audio.volume = 0;
		boardAudioChild.volume = 0;
		// Registers every source this component drives with AudioSourceCollector.
		if (snowBoard != null)
		  AudioSourceCollector.AddSource(snowBoard.audio);
		
		AudioSourceCollector.AddSource(boardAudioChild);
		
		if (skater != null)
		{
			AudioSourceCollector.AddSource(skater.audio);
			AudioSourceCollector.AddSource(childAudio);
		}
		
		if(SoundManager.instance != null)
		{
			// When SoundManager is absent, musicManager stays null and every in-air music effect
			// is skipped, because each caller checks it.
			musicManager = SoundManager.instance.GetComponent(typeof(iOSMusicManager)) as iOSMusicManager;
		}
		else
		{
			Util.DebugLog("BoardSoundMachine: SoundManager was null. Can't initalize music manager!");
		}
	}
	
	/// <summary>
	/// Clears any crossfade in progress and restores the short fade time. Bailing and takeoff call
	/// this so a half-finished fade does not resume on landing.
	/// </summary>
	void ResetRollVars() {
		fadeInTimer = 0;
		fadeOutTimer = 0;
		fadeTime = 0.1f;
		fadeInSound1 = false;
		fadeInSound2 = false;
		fadeOutSound1 = false;
		fadeOutSound2 = false;
		sound1Playing = false;
		sound2Playing = false;
	}
	
	void FixedUpdate () {
		
		// While paused, this pauses the wind and roll sources and flags the roll sources to fade
		// out. It returns before any state is recorded, so lastSoundState and lastSpeed keep their
		// pre-pause values.
		if (PersistentData.IsGameStatePaused() || PersistentData.gameState == GameState.PausedPlayback)
		{
			if(skater.audio.isPlaying) skater.audio.Pause();
			if(snowBoard.audio.isPlaying) {
				fadeOutSound1 = true;
				snowBoard.audio.Pause();
			}
			if(boardAudioChild.isPlaying) {
				fadeOutSound2 = true;
				boardAudioChild.Pause();
			}
			return;
		}
		else
		{
			 
			// Any locomotion state not listed in the switch leaves None, and the None/Bailing
			// block then pauses the roll audio.
			soundState = SoundState.None;
			
			// Remembers the terrain being left.
			if(lastTerrain != currentTerrain) {
				transitioningTerrain = lastTerrain;
			}
			switch(skater.lState)
			{
				case Skater.Loco.Braking:
				{
					if(skater.lastState == Skater.Loco.PowerCarvingLeft || skater.lastState == Skater.Loco.PowerCarvingRight && skater.speed >= 14)
					{
						boardSoundEvents.StopPowerSlide();
					}	
					soundState = SoundState.Riding;
				}
				break;
				
				// The first step of a run gives None and later steps give Riding, so the roll
				// starts one step after the run begins.
				case Skater.Loco.StartRun:
				{
					if(skater.lastFrameLstate == Skater.Loco.StartRun)
					{
						soundState = SoundState.Riding;
					}
					else
					{
						soundState = SoundState.None;
					}
				}
				break;
			
				case Skater.Loco.TurningLeft:
				case Skater.Loco.CarvingLeft:
				{
					// Plays the second-truck landing once after a good landing. The turn sweetener
					// sounds only on entering a turn from a different state at speed 4 or more.
					if(skater.lastState == Skater.Loco.LandingGood && !landing2Played)
					{
						boardSoundEvents.Landing2ndTruck();
						landing2Played = true;
					}	
					soundState = SoundState.Riding;
					if(skater.lastFrameLstate != Skater.Loco.CarvingLeft && skater.lastFrameLstate != Skater.Loco.TurningLeft && skater.speed >= 4)
					{
						boardSoundEvents.TurnSweetener();
					}	
					if(skater.lastState == Skater.Loco.PowerCarvingLeft || skater.lastState == Skater.Loco.PowerCarvingRight )
					{
						boardSoundEvents.StopPowerSlide();
					}		
					isSliding = false;
				}
				break;
				
				case Skater.Loco.TurningRight:
				case Skater.Loco.CarvingRight:
				{
					if(skater.lastState == Skater.Loco.LandingGood && !landing2Played)
					{
						boardSoundEvents.Landing2ndTruck();
						landing2Played = true;
					}	
					soundState = SoundState.Riding;
					if(skater.lastFrameLstate != Skater.Loco.CarvingRight && skater.lastFrameLstate != Skater.Loco.TurningRight && skater.speed >= 4)
					{
						boardSoundEvents.TurnSweetener();
					}	
				    if(skater.lastState == Skater.Loco.PowerCarvingLeft || skater.lastState == Skater.Loco.PowerCarvingRight )
					{
						boardSoundEvents.StopPowerSlide();
					}
					isSliding = false;
				}
				break;
				
				// Leaving a power carve ends the slide sound and returns to the rolling sound.
				case Skater.Loco.PowerCarvingLeftPost:
				case Skater.Loco.PowerCarvingRightPost:
				{
                    boardSoundEvents.StopPowerSlide();
					soundState = SoundState.Riding;
				}
				break;
				
				case Skater.Loco.Kicking:
				case Skater.Loco.Coasting:
				case Skater.Loco.Gliding:
				case Skater.Loco.StandTurningLeft:
				case Skater.Loco.StandTurningRight:
				case Skater.Loco.SkidLeft:
				case Skater.Loco.SkidRight:
				case Skater.Loco.FSGrabCrouch:
				case Skater.Loco.BSGrabCrouch:
				case Skater.Loco.DoubleGrabCrouch:
				case Skater.Loco.OllieCrouch:
				case Skater.Loco.NollieCrouch:
				case Skater.Loco.ToeBouncing:
				case Skater.Loco.ChestBouncing:
				case Skater.Loco.ReflectFS:
				case Skater.Loco.ReflectBS:
				case Skater.Loco.SwitchFeet:
				case Skater.Loco.ManualOutro:
				{
					// The bounce sound starts only on the step that enters bouncing from a
					// non-bouncing state.
					if(skater.lState == Skater.Loco.ChestBouncing || skater.lState == Skater.Loco.ToeBouncing)
					{
						if(skater.lastFrameLstate != Skater.Loco.ChestBouncing && skater.lastFrameLstate != Skater.Loco.ToeBouncing)
						{
							boardSoundEvents.BoardBounceConstant();
						}	
					}
					
					
					if(skater.lastState == Skater.Loco.PowerCarvingLeft || skater.lastState == Skater.Loco.PowerCarvingRight || skater.lastState == Skater.Loco.Braking)
					{
						if(isSliding)
						{
							boardSoundEvents.StopPowerSlide();
						}
					}	
					isSliding = false;
					
					
					// Coming down from the air plays the deck landing. A power slide also starts
					// when the previous grounded boardDotVel was between 0 and 0.3, meaning the
					// board was more than about 72.5 degrees off its direction of travel. It is
					// skipped during playback.
					if(skater.lastFrameLstate == Skater.Loco.Prelanding 
					   || skater.lastFrameLstate == Skater.Loco.PreFalling 
					   || skater.lastFrameLstate == Skater.Loco.AirSwitchFeet 
					   || skater.lastFrameLstate == Skater.Loco.Ollie 
					   || skater.lastFrameLstate == Skater.Loco.Falling)
					{
						boardSoundEvents.DeckLanding();
						if(boardDotVel <= 0.3f && boardDotVel > 0.0f && !isSliding && PersistentData.gameState != GameState.Playback) {
							boardSoundEvents.PowerSlide();
							isSliding = true;
						}
					}
					
					if(skater.lastState == Skater.Loco.VertLipDismount && !landing1Played)
					{
						boardSoundEvents.Landing1stTruck();
						landing1Played = true;
					}
					
					// When travelling against transform.forward, the board axis is flipped so the
					// dot measures alignment either way. Travelling straight gives 1 and sideways
					// gives 0.
					bool going_backwards = (Vector3.Dot(skater.velocity, transform.forward) < 0);
					Vector3 vel_dir = skater.riding.BoardForward();
					if(going_backwards) {
						vel_dir *= -1.0f;
					}
					
					boardDotVel = Vector3.Dot(vel_dir, skater.velocity.normalized);
					soundState = SoundState.Riding;
				}
				break;
				case Skater.Loco.PowerCarvingLeft:
				case Skater.Loco.PowerCarvingRight:
				{
					// The long slide starts once, on entering a power carve from carving,
					// coasting, braking, kicking, turning or a manual outro.
					if(skater.lastState == Skater.Loco.CarvingLeft || skater.lastState == Skater.Loco.CarvingRight
					   || skater.lastState == Skater.Loco.Coasting || skater.lastState == Skater.Loco.Braking
					   || skater.lastState == Skater.Loco.Kicking || skater.lastState == Skater.Loco.TurningLeft
					   || skater.lastState == Skater.Loco.TurningRight || skater.lastState == Skater.Loco.ManualOutro)
					{
						if(!isSliding)
						{
							boardSoundEvents.PowerSlideLong();
							isSliding = true;
						}
					}	
					
					soundState = SoundState.Riding;
				}	
				break;
				
				case Skater.Loco.Idling:
				case Skater.Loco.Chatting:
				case Skater.Loco.FailRun:
				case Skater.Loco.GoldRun:
				case Skater.Loco.SilverRun:
				case Skater.Loco.BronzeRun:
				{
					// powerSlideBunny is non-null only while a slide sound exists, so
					// StopPowerSlide runs only then.
					if(boardSoundEvents.powerSlideBunny != null)
					{
						boardSoundEvents.StopPowerSlide();
					}
					isSliding = false;
					soundState = SoundState.Riding;
				}
				break;
				
				case Skater.Loco.Grinding:
				{
					// Logs an error and leaves soundState at None, so the None/Bailing block runs
					// this step.
					Util.DebugLogError("Grinding is disabled");
				}
				break;
				
				case Skater.Loco.Dismounting:
				{
					// A dismount plays the grind exit event through the GrindExit block.
					soundState = SoundState.GrindExit;
					isSliding = false;
				}
				break;
				
				case Skater.Loco.Bailing:
				{
					if(boardSoundEvents.powerSlideBunny != null)
					{
						boardSoundEvents.StopPowerSlide();
					}
					// A bail silences the wind and drops any roll crossfade before the body-fall
					// sound in the None/Bailing block.
					ResetWindSound();
					ResetRollVars();
					soundState = SoundState.Bailing;
					isSliding = false;
				}
				break;
				
				case Skater.Loco.PreFalling:
				case Skater.Loco.Falling:
				case Skater.Loco.Prelanding:
				case Skater.Loco.VertAir:
				case Skater.Loco.VertPrelanding:
				case Skater.Loco.AirSwitchFeet:
				case Skater.Loco.VertSwitchFeet:
				{
					soundState = SoundState.InAir;
					if(boardSoundEvents.powerSlideBunny != null)
					{
						boardSoundEvents.StopPowerSlide();
					}
					// Clearing the landing flags in the air lets the next landing play its truck
					// sounds again.
					ResetLandingVars();
					isSliding = false;
				}
				break;
				
				case Skater.Loco.Ollie:
				case Skater.Loco.Nollie:
				{
					soundState = SoundState.InAir;
					
					// The ollie pop plays only on the step that leaves OllieCrouch when the trick
					// type is Ollie.
					if(skater.lastFrameLstate == Skater.Loco.OllieCrouch && skater.trickType == Skater.TrickType.Ollie)
					{
						boardSoundEvents.Ollie();	
					}
					
					if(boardSoundEvents.powerSlideBunny != null)
					{
						boardSoundEvents.StopPowerSlide();
					}
					isSliding = false;
					ResetRollVars();
					
					if(landingTimer > 0.25f || skater.lastState == Skater.Loco.OllieCrouch || skater.lastState == Skater.Loco.NollieCrouch)
					{
						ResetLandingVars();
					}
				}
				break;
				
				case Skater.Loco.LandingGood:
				{
					// The deck landing plays on the first LandingGood step after an air state or
					// dismount. The sweetener is added at speed 7 or more.
					if(skater.lastFrameLstate == Skater.Loco.VertAir || skater.lastFrameLstate == Skater.Loco.Prelanding || skater.lastFrameLstate == Skater.Loco.Ollie || skater.lastFrameLstate == Skater.Loco.VertPrelanding
					   || skater.lastFrameLstate == Skater.Loco.Dismounting || skater.lastFrameLstate == Skater.Loco.Falling || ( skater.lastFrameLstate == Skater.Loco.AirSwitchFeet && skater.lastFrameLstate != Skater.Loco.LandingGood && !landing1Played) )
					{
						boardSoundEvents.DeckLanding();
						landing1Played = true;
						
						if(skater.speed >= 7)
						{
							boardSoundEvents.LandingSweetener();
						}	
					}

					isSliding = false;
					soundState = SoundState.Riding;
				}
				break;
				
		}
		
		// When the terrain changed while grounded, both sources get the new terrain's roll clip.
		// The source that is playing fades out while the other fades in. The fadeInTimer == 0 test
		// stops a new crossfade from starting while a fade-in is running.
		if(soundState == SoundState.Riding || soundState == SoundState.Manual) {
			if(currentTerrain != lastTerrain) {
				if(PersistentDataSpawned.instance != null) {
					if(PersistentDataSpawned.instance.GetTerrainSounds(currentTerrain) != null) {
						snowBoard.audio.clip = PersistentDataSpawned.instance.GetTerrainSounds(currentTerrain).roll;
						boardAudioChild.clip = PersistentDataSpawned.instance.GetTerrainSounds(currentTerrain).roll;
					}
					else {
						// Falls back to the raycast terrain when the tracked terrain has no
						// sounds.
						snowBoard.audio.clip = PersistentDataSpawned.instance.GetTerrainSounds(GetCurrentTerrainType()).roll;
						boardAudioChild.clip = PersistentDataSpawned.instance.GetTerrainSounds(GetCurrentTerrainType()).roll;
					}
				}
				if(sound1Playing && !fadeInSound2 && fadeInTimer == 0 && currentTerrain != lastTerrain) {
					fadeInTimer = 0;
					fadeOutTimer = 0;
					fadeOutSound1 = true;
					fadeInSound2 = true;
					curVolume = snowBoard.audio.volume;
				}
				else if(sound2Playing && !fadeInSound1 && fadeInTimer == 0 && currentTerrain != lastTerrain) {
					fadeInTimer = 0;
					fadeOutTimer = 0;
					fadeOutSound2 = true;
					fadeInSound1 = true;
					curVolume = boardAudioChild.audio.volume;
				}
			}
		}
	
		// Chooses the crossfade length. Rock to or from powder or unknown fades over 1.5 s, and
		// banner, pipe, plywood or tree snaps in 0.1 s.
		if( (currentTerrain == TerrainType.Rock && (lastTerrain == TerrainType.Powder || lastTerrain == TerrainType.Unknown)) ||
	       ((currentTerrain == TerrainType.Powder || currentTerrain == TerrainType.Unknown) && lastTerrain == TerrainType.Rock) ) {
			fadeTime = 1.5f;
		}
		else if(currentTerrain == TerrainType.Banner || currentTerrain == TerrainType.MetalPipe ||
			    currentTerrain == TerrainType.Plywood || currentTerrain == TerrainType.Tree)
			fadeTime = 0.1f;
		
		// timePct works out to fadeInTimer / fadeTime. For example, with fadeTime 1.5 and 0.75 s
		// elapsed, the volume is curVolume * 0.5. Both fade-ins share fadeInTimer, and the fade
		// ends once the timer reaches fadeTime.
		if(fadeInSound1) {
			fadeInTimer += PersistentData.instance.GetDeltaPhysicsTime();
			float timePct = 1 - ((fadeTime - fadeInTimer) / fadeTime);
			snowBoard.audio.volume = Mathf.Clamp(curVolume * timePct, 0, 1);
			if(!snowBoard.audio.isPlaying) {
				SoundManager.PlayAudioSource(snowBoard.audio);
				sound1Playing = true;
			}
			if(fadeInTimer >= fadeTime) {
				fadeInSound1 = false;
				fadeInTimer = 0;
				transitioningTerrain = currentTerrain;
			}
		}
		if(fadeInSound2) {
			fadeInTimer += PersistentData.instance.GetDeltaPhysicsTime();
			float timePct = 1 - ((fadeTime - fadeInTimer) / fadeTime);
			boardAudioChild.volume = Mathf.Clamp(curVolume * timePct, 0, 1);
			if(!boardAudioChild.isPlaying) {
				SoundManager.PlayAudioSource(boardAudioChild);
				sound2Playing = true;
			}
			if(fadeInTimer >= fadeTime) {
				fadeInSound2 = false;
				fadeInTimer = 0;
				transitioningTerrain = currentTerrain;
			}
		}
		// timePct is 2 - t/fadeTime, so the volume is curVolume * (1 - t/fadeTime). For example,
		// curVolume 0.4 at t 0.05 with fadeTime 0.1 gives 0.2. Once t passes fadeTime, the source
		// stops and is marked not playing.
		if(fadeOutSound1) {
			fadeOutTimer += PersistentData.instance.GetDeltaPhysicsTime();
			if(fadeOutTimer <= fadeTime) {
				float timePct = 1 - ((fadeOutTimer - fadeTime) / fadeTime);
				snowBoard.audio.volume = Mathf.Clamp((curVolume * timePct) - curVolume, 0, 1);
			}
			else {
				fadeOutSound1 = false;
				snowBoard.audio.Stop();
				sound1Playing = false;
				fadeOutTimer = 0;
			}
		}
		if(fadeOutSound2) {
			fadeOutTimer += PersistentData.instance.GetDeltaPhysicsTime();
			if(fadeOutTimer <= fadeTime) {
				float timePct = 1 - ((fadeOutTimer - fadeTime) / fadeTime);
				boardAudioChild.volume = Mathf.Clamp((curVolume * timePct) - curVolume, 0, 1);
			}
			else {
				fadeOutSound2 = false;
				boardAudioChild.Stop();
				sound2Playing = false;
				fadeOutTimer = 0;
			}
		}

		if(soundState == SoundState.Riding)
		{
			// Samples the wheel terrain after the crossfade logic has run, so a change found here
			// triggers the crossfade on the next step.
			lastTerrain = currentTerrain;
			currentTerrain = skater.board.wheelTerrain;
			  
			if(snowboardEffects != null)
			{
				// Being back on the ground clears the effects trick counter.
				if(snowboardEffects.trickCounter > 0)
				{
					snowboardEffects.trickCounter = 0;
				}
			}
			
			if(verticalWind)
			{
				StopVerticalWind();
			}
			
			// If neither roll source is playing, sound 1 takes over the roll.
			if(!snowBoard.audio.isPlaying && !boardAudioChild.isPlaying) {
				SoundManager.PlayAudioSource(snowBoard.audio);
				sound1Playing = true;
			}
			// Opens the filter by 2000 Hz per step. Once the cutoff reaches full it disables the
			// filter instead of leaving it at 22000.
			if(lpfCurrent < lpfFull && lpf.enabled)
			{
				lpfCurrent += lpfStepValue;
			}
			if(lpfCurrent >= lpfFull && lpf.enabled)
			{
				lpfCurrent = lpfFull;
				lpf.enabled = false;
			}
			
			if(lpf.enabled)
				lpf.cutoffFrequency = lpfCurrent;
			
			// On entering Riding from a non-grounded state, reloads sound 1 with the current
			// terrain's roll clip.
			if(lastSoundState != SoundState.Riding && lastSoundState != SoundState.Manual) {
				
				if(PersistentDataSpawned.instance && PersistentDataSpawned.instance.GetTerrainSounds(currentTerrain)) {
					 snowBoard.audio.clip = PersistentDataSpawned.instance.GetTerrainSounds(currentTerrain).roll;
					if(!snowBoard.audio.isPlaying && !boardAudioChild.isPlaying) {
						SoundManager.PlayAudioSource(snowBoard.audio);
						sound1Playing = true;
					}
				}
			}
			 
			// Pitch is terrainPitch - 0.35 + 0.3*speed/30, clamped to 0.6..1.5; terrainPitch 1 at
			// speed 15 gives 0.8. Volume is speed*0.025, so speed 20 gives 0.5. Volume is set only
			// when that source isn't fading, and curVolume tracks it so the next crossfade starts
			// from it.
			if(skater.speed > 0) {
				if(snowBoard.audio.isPlaying) {
					snowBoard.audio.pitch = Mathf.Clamp(skater.board.terrainPitch - 0.35f + (0.3f * (skater.speed / 30)), 0.6f, 1.5f);
					if(!fadeOutSound1 && !fadeInSound1) {
						snowBoard.audio.volume = Mathf.Clamp(skater.speed * 0.025f, 0, 1);
						curVolume = snowBoard.audio.volume;
					}
				}
				else if(boardAudioChild.isPlaying) {
					boardAudioChild.pitch = Mathf.Clamp(skater.board.terrainPitch - 0.35f + (0.3f * (skater.speed / 30)), 0.6f, 1.5f);
					if(!fadeOutSound2 && !fadeInSound2) {
						boardAudioChild.volume = Mathf.Clamp(skater.speed * 0.025f, 0, 1);
						curVolume = boardAudioChild.volume;
					}
				}
			}
			else {
				// At zero or negative speed, both roll sources stop.
				if(snowBoard.audio.isPlaying) {
					snowBoard.audio.Stop();
				}
				if(boardAudioChild.isPlaying) {
					boardAudioChild.Stop();
				}
			}
			

			// Saved so the 14-18 speed band can step distortion down from the current level.
			float oldDist = skater.distortion.distortionLevel;
			
			// At speed 18 or more, the turbulence loop fades in by +0.02 volume and +0.005 pitch
			// per step toward the speed targets. For example, at speed 24 the volume reaches 0.48
			// after 24 steps, but pitch needs 120 steps to climb from 0.5 to 1.1. windHasFadedIn
			// waits for both targets.
			if(skater.speed >= 18.0f && windTurbulenceSound != null)
			{
				if (!speedTurbulence)
				{
					TriggerSpeedTurbulence();
				}	
				if(!windHasFadedIn)			
				{	
					fadingInVolume += 0.02f;
					skater.audio.volume = fadingInVolume;
					skater.audio.pitch += 0.005f;
				
			   		windPitch = 0.7f + 0.5f * (skater.speed / 30);
			   		windVolume = 0.6f * (skater.speed / 30);
				
					if(skater.audio.volume >= windVolume)
					{
						skater.audio.volume = windVolume;
					}
					if(skater.audio.pitch >= windPitch)
					{
						skater.audio.pitch = windPitch;
					}
					if(skater.audio.volume >= windVolume  && skater.audio.pitch >= windPitch)
					{
						windHasFadedIn = true;
					}
				}
				else
				{
			   		// After the fade-in, wind follows speed within fixed ranges. At speed 24,
			   		// volume is 0.48 and pitch is 1.15.
			   		windPitch = 0.75f + 0.5f * (skater.speed / 30);
			   		windVolume = 0.6f * (skater.speed / 30);
					skater.audio.volume = Mathf.Clamp(windVolume, 0.3f, 0.65f);
					skater.audio.pitch = Mathf.Clamp(windPitch, 0.9f, 1.25f);
				}			
				// Filter distortion for speed
				if(skater.speed > 22) {
					if(!skater.distortion.enabled) {
						skater.distortion.enabled = true; 
					}
					if(skater.distortion.enabled) {
						skater.distortion.distortionLevel = Mathf.Clamp((1/(30-skater.speed)) + 0.15f, 0.0f, 0.7f);
					}
				}
			}
			
			// Winds the turbulence down by speed band. Below 5 or when running out it resets at
			// once. From 5 to 10 it drops 0.1 volume per step until it reaches 0.1. From 10 up to
			// 10.5 after a step at 16 or more, and below 14, it resets. From 14 to 18 it is
			// clamped quieter.
			if(skater.speed < 5 || skater.lState == Skater.Loco.RunningOut)
			{
				ResetWindSound();
			}
			else if(skater.speed < 10)
			{
				skater.audio.volume -=0.1f;
				if(skater.audio.volume <= 0.1f)
				{
					ResetWindSound();
				}
			}	
			else if(skater.lastSpeed >= 16 && skater.speed <= 10.5f)
			{
				ResetWindSound();
			}	
			else if(skater.speed < 14)
			{
				ResetWindSound();
			}	
			else if(skater.speed < 18 && skater.audio.isPlaying)
			{
				// These clamps use the targets left from earlier steps; the new targets computed
				// below apply on the next step.
				skater.audio.volume = Mathf.Clamp(windVolume, 0.1f, 0.25f);
				skater.audio.pitch = Mathf.Clamp(windPitch, 0.8f, 1.1f);
				
				windVolume = (0.55f * (skater.speed / 18)) - 0.1f;
				windPitch = 0.8f + 0.5f * (skater.speed / 18);
				
				if(skater.audio.volume <= 0.25f) 
				{
					windHasFadedIn = false;
				}
				if(skater.distortion.enabled)
				{
					// Distortion steps down 0.1 per step from the saved level and switches off at
					// 0.1 or below.
					skater.distortion.distortionLevel = oldDist - 0.1f;
					if(skater.distortion.distortionLevel <= 0.1f) {
						skater.distortion.distortionLevel = 0.0f;
						skater.distortion.enabled = false;
					}
				}
			}
			// Landing after an in-air music effect ends it, but only when music volume is above
			// zero.
			if(musicManager != null && lastSoundState == SoundState.InAir && musicManager.inAirMusicFX && PlayerPrefs.GetFloat("Music Volume") > 0)
			{
				EndMusicFX();
			}
		}
		else if(soundState == SoundState.Manual)
		{
			if(lastSoundState != SoundState.Manual)
			{	
				// Foot movement plays once on entering Manual.
				skaterSoundEvents.PlayFootMovement();
			}
			
			if(verticalWind)
			{
				StopVerticalWind();
			}
			
			// Re-enables the filter and narrows the cutoff by 2000 Hz per step down to 6000,
			// muffling the roll.
			if(lpf != null && !lpf.enabled) lpf.enabled = true;
			if(lpfCurrent >= lpfManual)
			{
				lpfCurrent -= lpfStepValue;
			}
			if(lpfCurrent <= lpfManual)
			{
				lpfCurrent = lpfManual;
			}
			if(lpf.enabled)
				lpf.cutoffFrequency = lpfCurrent;
			
			snowBoard.audio.clip = PersistentDataSpawned.instance.GetTerrainSounds(currentTerrain).roll;
			// Pitch uses a 12-speed scale. Volume is speed*0.1 + 0.1, so speed 5 gives 0.6.
			// Playback is not restarted when the previous frame was Chatting.
			snowBoard.audio.pitch = Mathf.Clamp(skater.board.terrainPitch - 0.2f + (0.3f * (skater.speed / 12)), 0.6f, 1.5f);
			snowBoard.audio.volume = Mathf.Clamp(skater.speed * 0.1f + 0.1f, 0, 1);
			if(!snowBoard.audio.isPlaying && !boardAudioChild.isPlaying && skater.lastFrameLstate != Skater.Loco.Chatting) {
				snowBoard.audio.clip = PersistentDataSpawned.instance.GetTerrainSounds(currentTerrain).roll;
				SoundManager.PlayAudioSource(snowBoard.audio);
				sound1Playing = true;
			}
			
			if(musicManager != null && lastSoundState == SoundState.InAir && musicManager.inAirMusicFX && PlayerPrefs.GetFloat("Music Volume") > 0)
			{
				EndMusicFX();
			}
		}
		else if(soundState == SoundState.Grinding)
		{
			lastTerrain = currentTerrain;
			currentTerrain = skater.board.wheelTerrain;

			if(verticalWind)
			{
				StopVerticalWind();
			}
		
			// The grind clip restarts on entering Grinding or when the wheel terrain changes.
			// Volume is 0.7 + 0.3*speed/10, so speed 10 gives 1.0.
			if(lastSoundState != SoundState.Grinding || currentTerrain != lastTerrain) 
			{
				snowBoard.audio.clip = PersistentDataSpawned.instance.GetTerrainSounds(skater.board.wheelTerrain).boardGrind;
				SoundManager.PlayAudioSource(snowBoard.audio);
			}
			
			snowBoard.audio.pitch = Mathf.Clamp(skater.board.terrainPitch - 0.1f + (0.2f * (skater.speed / 15)), 0.5f, 1.4f);
			snowBoard.audio.volume = 0.7f + (0.3f * (skater.speed / 10));
			
			if(musicManager != null && lastSoundState == SoundState.InAir && musicManager.inAirMusicFX && PlayerPrefs.GetFloat("Music Volume") > 0)
			{
				EndMusicFX();
			}
		}
		else if(soundState == SoundState.GrindExit)
		{
			if(verticalWind)
			{
				StopVerticalWind();
			}
			
			// GrindExit is called on every step spent in this state.
			boardSoundEvents.GrindExit();
			if(landingTimer > 0.25f)
			{
				ResetLandingVars();
			}
		}
		else if(soundState == SoundState.None || soundState == SoundState.Bailing)
		{
			lastTerrain = currentTerrain;
			// With the board off its wheels, the body terrain is used instead of the wheel
			// terrain.
			currentTerrain = skater.board.bodyTerrain;
			 
			
			if(snowboardEffects != null)
			{
				if(snowboardEffects.trickCounter > 0)
				{
					snowboardEffects.trickCounter = 0;
				}
			}
			
			if(verticalWind)
			{
				StopVerticalWind();
			}
			
			// Pauses only one roll source, checking sound 1 first, then reloads sound 1's clip for
			// the terrain.
			if(snowBoard.audio.isPlaying) snowBoard.audio.Pause();
			else if(boardAudioChild.isPlaying) boardAudioChild.Pause();
			
			if(PersistentDataSpawned.instance.GetTerrainSounds(currentTerrain) != null) {
				snowBoard.audio.clip = PersistentDataSpawned.instance.GetTerrainSounds(currentTerrain).roll;    
			}
			else {
				snowBoard.audio.clip = PersistentDataSpawned.instance.GetTerrainSounds(GetCurrentTerrainType()).roll;    
			}
			
			if(landingTimer > 0.25f)
			{
				ResetLandingVars();
			}
			
			// On the first bailing step, plays a random heavy body-fall clip at pitch 0.8 to 1.1.
			// Random.Range with ints excludes its maximum, so the index stays inside the array.
			if(skater.lState == Skater.Loco.Bailing && skater.lastFrameLstate != Skater.Loco.Bailing)
			{
				AudioClip bodyFallClip = null;

                bodyFallClip = PersistentDataSpawned.instance.GetTerrainSounds(currentTerrain).bodyfallHeavy[UnityEngine.Random.Range(0, PersistentDataSpawned.instance.GetTerrainSounds(currentTerrain).bodyfallHeavy.Length)];
				SoundManager.PlayOneShot(
	                    bodyFallClip,
	                    skater.transform.position,
	                    1,
	                    UnityEngine.Random.Range(0.8f, 1.1f),
	                    SoundCategories.Skater,
	                    skaterSoundEvents.minSkaterRolloff,
	                    skaterSoundEvents.maxSkaterRolloff);
			}
			
			// Because of the soundState != None test, only a bail ends the in-air music effect
			// here.
			if(musicManager != null && lastSoundState == SoundState.InAir && musicManager.inAirMusicFX && PlayerPrefs.GetFloat("Music Volume") > 0 && soundState != SoundState.None)
			{
				EndMusicFX();
			}
		}
		else if(soundState == SoundState.InAir)
		{ 
			// Feeds the vertical wind ramp's delay.
			vertWindTimer += PersistentData.instance.GetDeltaPhysicsTime();
			
			if(snowBoard.audio.isPlaying) 
			{
				// Roll volume drops to zero in the air, so on landing the Riding block raises it
				// from speed rather than resuming at the old level.
				snowBoard.audio.Pause();
				snowBoard.audio.volume = 0.0f;
			}
			if(boardAudioChild.isPlaying)
			{
				boardAudioChild.Pause();
				boardAudioChild.volume = 0.0f;
			}
			
			if(PersistentDataSpawned.instance.GetTerrainSounds(currentTerrain) != null)
			{
				snowBoard.audio.clip = PersistentDataSpawned.instance.GetTerrainSounds(currentTerrain).roll;
			}
			else
			{
				snowBoard.audio.clip = PersistentDataSpawned.instance.GetTerrainSounds(GetCurrentTerrainType()).roll;    
			}
							
			if(!verticalWind)
			{
				PlayVerticalWind();
			}

			// Cuts off a kick sweetener still playing at takeoff.
			if(boardSoundEvents.kickSweetenerBunny != null)
			{
				if(boardSoundEvents.kickSweetenerBunny.audio.isPlaying)
				{
					SoundManager.KillBunny(boardSoundEvents.kickSweetenerBunny, boardSoundEvents.kickSweetenerClip);
				}
			}				
						
			if(landingTimer > 0.25f)
			{
				ResetLandingVars();
			}
			
			// Music Manager FX //
			if(lastSoundState != SoundState.InAir && PlayerPrefs.GetFloat("Music Volume") > 0)
			{
				airTimer = 0f;
			}
			
			if(PlayerPrefs.GetFloat("Music Volume") > 0)
			{
				airTimer += PersistentData.instance.GetDeltaVisualTime();
				// After 1.25 s of air, the in-air music effect turns on unless the music manager
				// is set to use iTunes.
				if(musicManager != null && !musicManager.useiTunes && airTimer >= airTimeFXThreshold)
				{
					musicManager.inAirMusicFX = true;
					if(!verticalWind)
					{
						PlayVerticalWind();
					}
				}
			}	
		}
		
		// Saves this step's state and speed; the next step's transition checks and wind bands read
		// them.
		lastSoundState = soundState;
		skater.lastSpeed = skater.speed;
	}
		
		// After the delay, vertical wind rises by 0.004 volume per step, capped at speed*0.1.
		// Pitch rises by 0.005 per step up to 1.2. At speed 6 the volume cap is 0.6, reached in
		// 150 steps from silence, and pitch goes from 0.8 to 1.2 in 80 steps.
		if(verticalWind && vertWindTimer >= vertWindDelayTime) {
			maxVertWindVolume = Mathf.Clamp(skater.speed * 0.1f, 0, 1);
			childAudio.volume = Mathf.Clamp(childAudio.volume + 0.004f, 0, maxVertWindVolume);
			childAudio.pitch = Mathf.Clamp(childAudio.pitch + 0.005f, 0.7f, 1.2f);
		}
	}
	
	/// <summary>
	/// Callers check musicManager for null first. This resets both air timers, flags the end of the
	/// in-air effect unless iTunes is in use, and stops the vertical wind.
	/// </summary>
	void EndMusicFX()
	{
		airTimer = 0f;
		musicManager.airFXTimer = 0f;
		
		if(musicManager != null && !musicManager.useiTunes)
		{
			musicManager.inAirMusicFX = false;
			musicManager.endAirMusicFx = true;
		}
		StopVerticalWind();
	}
	
	/// <summary>
	/// Starts the first cue clip silent at pitch 0.8, but only when childAudio is idle; the
	/// vertical wind ramp then raises it.
	/// </summary>
	void PlayVerticalWind()
	{
		if(childAudio != null && !childAudio.isPlaying && verticalWindSound != null && verticalWindSound.soundCue != null)
		{
			vertWindTimer = 0.0f;	
			childAudio.clip = verticalWindSound.soundCue[0];
			childAudio.volume = 0.0f;
			childAudio.pitch = 0.8f;
			childAudio.loop = true;
			if(childAudio.clip != null) SoundManager.PlayAudioSource(childAudio);
			verticalWind = true;
		}
	}
	
	/// <summary>
	/// Does nothing unless childAudio is playing. It restores the same silent, 0.8-pitch settings
	/// that PlayVerticalWind starts from.
	/// </summary>
	void StopVerticalWind()
	{
		if(childAudio != null && childAudio.isPlaying)
		{
			vertWindTimer = 0.0f;
			childAudio.Stop();
			childAudio.volume = 0.0f;
			childAudio.pitch = 0.8f;
			childAudio.loop = false;
		    verticalWind = false;
		}
	}
	
	/// <summary>
	/// Clears both landing flags and the timer, but only when a first landing has played or the
	/// timer is positive.
	/// </summary>
	void ResetLandingVars()
	{	
		if(landing1Played || landingTimer > 0)
		{
			landing1Played = false;
		    landing2Played = false;
			landingTimer = 0.0f;
		}
	}
	
	/// <summary>
	/// Sets speedTurbulence even if the loop can't start, so the next call waits for
	/// ResetWindSound. The loop starts silent at pitch 0.5 for the Riding fade-in.
	/// </summary>
	void TriggerSpeedTurbulence()
	{
		speedTurbulence = true;
			
		if(skater.audio != null && !skater.audio.isPlaying  && windTurbulenceSound != null && windTurbulenceSound.soundCue != null)
		{
			skater.audio.clip = windTurbulenceSound.soundCue[0];
			skater.audio.loop = true;
			skater.audio.volume = 0.0f;
			skater.audio.pitch = 0.5f;
			SoundManager.PlayAudioSource(skater.audio);
		}
	}
	
	/// <summary>
	/// Clears speedTurbulence every time. Volume, pitch, fade-in state and distortion are reset
	/// only if the wind is playing.
	/// </summary>
	void ResetWindSound()
	{
		speedTurbulence = false;
		if(skater.audio.isPlaying)
		{
			skater.audio.volume = 0.0f;
			skater.audio.pitch = 0.5f;
			skater.audio.Stop();
			fadingInVolume = 0.0f;
			windHasFadedIn = false;
			skater.distortion.distortionLevel = 0.1f;
	        skater.distortion.enabled = false;
		}
	}
	
	
	public TerrainType GetCurrentTerrainType() {
		
		// Casts a 0.5-unit ray from 0.25 above the skater down to 0.25 below.
		Vector3 start = skater.myTransform.position + new Vector3(0, 0.25f, 0);
		Vector3 end = start - new Vector3(0, 0.50f, 0);
		
		// Skips layers 2 and 8; layer 2 is Unity's built-in Ignore Raycast layer.
		int layerMask = ~((1 << 2) | (1 << 8));
		
		RaycastHit[] hits = Physics.RaycastAll(start, (end - start).normalized, (end - start).magnitude, layerMask);

		// RaycastAll does not order its hits by distance. The first hit with a TerrainTypeCollider
		// on it or its children decides the result, and Default is returned when none has one.
		foreach(RaycastHit hit in hits) {
			TerrainTypeCollider terrainCollider = hit.collider.gameObject.GetComponentInChildren<TerrainTypeCollider>();
			if(terrainCollider != null) {
				return terrainCollider.terrainType;
			}
		}
		
		return TerrainType.Default;
	}
	
	
	public void OnDrawGizmos() {
	}
}
