/*
 * Plays skateboard sound effects through public handlers on an object whose parent carries a
 * Skater. Most handlers first call GetMySounds to resolve the Skater, its board and its
 * BoardSoundMachine. They then fetch the terrain-specific sound set for the surface under the
 * wheels, deck or body, pick a random clip, and derive volume and pitch from board velocity or
 * skater speed. The result plays as a positioned one-shot through SoundManager, parented to the
 * board. Awake loads the landing-sweetener and boot-squeak clip arrays from AssetManager prefabs,
 * using separate variants on low-memory devices. Update runs the bail cooldown, drops power-slide
 * pitch as the skater speeds up, and ramps board pitch after a grind exit before swapping back to
 * the roll clip.
 */
using UnityEngine;
using Prime31;

[AddComponentMenu("Audio/Board Animation Events")]
[RequireComponent(typeof(AudioSource))]
public class BoardAnimationSoundEvents : MonoBehaviour
{
	/// <summary>
	/// Last terrain sound set looked up by a handler; Update reads its roll clip when a grind exit
	/// finishes.
	/// </summary>
	TerrainSounds boardSounds = null;
	BoardSoundMachine boardSoundMachine;
	SkateBoard snowBoard;
	Skater skater;
	TerrainType terrain_type;
	internal float landPitch2 = 1f;
	/// <summary>
	/// Grind-exit ramp progress (0 to 1) and the elapsed time that drives it.
	/// </summary>
	float curPct = 0f;
	float curTime = 0f;
	/// <summary>
	/// Skater speed when the current power slide started; Update compares against it.
	/// </summary>
	float curSpeed = 0f;
	/// <summary>
	/// Seconds since the last bail, bounce or grind exit; reopens canPlayBail once it reaches
	/// timeBetweenBails.
	/// </summary>
	float timer = 0f;
	internal bool exitingGrind = false;
	/// <summary>
	/// Object returned by SoundManager.PlayOneShot for the running power slide; Update and
	/// StopPowerSlide act on its audio.
	/// </summary>
	internal GameObject powerSlideBunny = null;
	public AudioClip landingSweetener = null;
	private Transform landingSweetenerObj;
	private Transform bootSqueakObj;

	//Deck scrape
	private AudioClipArray landingSweetenerSound = null;
	private AudioClipArray bootSqueakSound = null;

	//Power slide variables
	private AudioClip powerSlideClip = null;
	private AudioClip bailSlideClip = null;
	private GameObject bailSlideBunny = null;

	//Sweeteners
	internal GameObject kickSweetenerBunny = null;
	internal AudioClip kickSweetenerClip = null;

	/// <summary>
	/// Shared by several handlers: seeded from the AudioSource volume in Start, then overwritten by
	/// landing and bail sounds.
	/// </summary>
	public float vol = 1f;
	/// <summary>
	/// Rolloff distances passed to every one-shot; bail-deck sounds add 5 to the maximum.
	/// </summary>
	public float minSnowboardRolloff = 5f;
	public float maxSnowboardRolloff = 40f;

	protected float pitch = 1;
	protected float landingPitch = 1;
	float curPitch = 1;

	/// <summary>
	/// Minimum gap between BoardBailDeck(float) sounds, measured by timer.
	/// </summary>
	public float timeBetweenBails = .4f;

	bool canPlayBail = true;

	SoundCategories soundDetails = SoundCategories.Board;

	/// <summary>
	/// Priority values passed to SoundManager: bails use higherPriority, slides highPriority, the
	/// landing sweetener defaultPriority, squeaks lowPriority.
	/// </summary>
	int higherPriority = 30;
	int highPriority = 50;
	int defaultPriority = 128;
	int lowPriority = 160;

	/// <summary>
	/// GetMySounds may fail here if the parent is not yet attached; Start and every handler retry
	/// it.
	/// </summary>
	void Awake()
	{
		//Grab our instance of the asset manager to get the audio clips.
		GetMySounds();

		if(AssetManager.instance != null)
		{
			if(SystemIdentifier.IsLowMemoryDevice() == true)
			{
				landingSweetenerObj = AssetManager.instance.GetPrefab("brd_landing_sweetener_3GS");
				bootSqueakObj = AssetManager.instance.GetPrefab("brd_binding_squeak_3GS");
			}
			else
			{
				landingSweetenerObj = AssetManager.instance.GetPrefab("brd_landing_sweetener");
				bootSqueakObj = AssetManager.instance.GetPrefab("brd_binding_squeak");
			}
		}

		if (landingSweetenerObj != null)
		{
			landingSweetenerSound = (AudioClipArray)landingSweetenerObj.GetComponent(typeof(AudioClipArray));
		}

		if (bootSqueakObj != null)
		{
			bootSqueakSound = (AudioClipArray)bootSqueakObj.GetComponent(typeof(AudioClipArray));
		}

	}

	/// <summary>
	/// Registers the AudioSource while enabled; OnDisable removes it, keeping the collector's list
	/// in step with the component's state.
	/// </summary>
	void OnEnable()
	{
		AudioSourceCollector.AddSource(gameObject.audio);
	}
	
	void OnDisable()
	{
		AudioSourceCollector.RemoveSource(gameObject.audio);
	}

	/// <summary>
	/// Retries the lookup and seeds vol from the attached AudioSource's volume.
	/// </summary>
	public void Start()
	{
		GetMySounds();

		if (gameObject.audio != null)
		{
			vol = gameObject.audio.volume;
		}
	}

	/// <summary>
	/// Caches the Skater from the parent once and fetches the BoardSoundMachine once, but re-reads
	/// the board on every call so a swapped board is picked up. Returns false when no Skater is
	/// found, and each handler then plays nothing.
	/// </summary>
	public bool GetMySounds()
	{
		if (transform.parent != null && skater == null)
		{
			skater = transform.parent.GetComponent<Skater>();
		}

		if (skater == null)
		{ 
			return false;
		}
		else
		{
			snowBoard = skater.board;
		}

		if(boardSoundMachine == null)
		{
			boardSoundMachine = skater.GetComponent<BoardSoundMachine>();
		}

		
		return true;
	}

	public void Update()
	{
		timer += PersistentData.instance.GetDeltaVisualTime();

		if(timer >= timeBetweenBails )
		{
			canPlayBail = true;
		}

		if(snowBoard == null)
		{
			snowBoard = skater.board;
		}
		// Each frame while the machine is sliding and the skater is faster than when the slide
		// began, pitch drops by 0.003, about 0.18 per second at 60 fps.
		if (boardSoundMachine.isSliding && powerSlideBunny != null && curSpeed < skater.speed)
		{
			powerSlideBunny.audio.pitch = powerSlideBunny.audio.pitch - .003f;
		}

		//grind Exit stuff
		if(exitingGrind)
		{
			// curPct reaches 1 after 0.01 s and Mathf.Lerp clamps beyond that. E.g. with curPitch
			// 1, terrainPitch 1 and a fast board, pitch ramps to 1.02, clamped to between curPitch
			// and 1.2.
			curPct = curTime/.01f;

			if (snowBoard.boardVel.magnitude <= 3f)
			{
				snowBoard.audio.pitch = Mathf.Clamp(snowBoard.terrainPitch*Mathf.Lerp(curPitch, curPitch+.01f, curPct), curPitch, 1.2f);
			}
            else
			{
                snowBoard.audio.pitch = Mathf.Clamp(snowBoard.terrainPitch*Mathf.Lerp(curPitch, curPitch+.02f, curPct), curPitch, 1.2f);
			}

            curTime += PersistentData.instance.GetDeltaVisualTime();

			// After 0.05 s, and only once the machine has left GrindExit, board audio is stopped
			// and the roll clip assigned (not played), ending the ramp.
			if(curTime >= .05f && boardSoundMachine.soundState != BoardSoundMachine.SoundState.GrindExit)
			{
				snowBoard.audio.Stop();
				snowBoard.audio.clip = boardSounds.roll;
				exitingGrind = false;
			}
		}
	}

	public void ManualStart()
	{
		boardSoundMachine.soundState = BoardSoundMachine.SoundState.Manual;
	}

	public void ManualEnd()
	{
		boardSoundMachine.soundState = BoardSoundMachine.SoundState.Riding;
	}

	//**** ROLLS ****//
	public void Ollie()
	{
	}
	
	public void Boneless()
	{
	}

	public void BonelessVol(float volume)
	{
	}

	/// <summary>
	/// Needs PersistentData for its time source and a resolved Skater before playing the deck
	/// landing.
	/// </summary>
	public void Landing1stTruck()
	{
		if(!PersistentData.instance)
		{
			return;
		}

		if(!GetMySounds())
		{
			return;
		}

		DeckLanding();
	}
	
	public void Landing2ndTruck()
	{
	}
	
	public void LandingBothTrucks()
	{
		if(!PersistentData.instance)
		{
			return;
		}
		
		if(!GetMySounds())
		{
			return;
		}

		DeckLanding();
	}
	
	public void LandingTrucksOnly()
	{
	}

	public void LandingSweetener()
	{
		if(!PersistentData.instance)
		{
			return;
		}
		
		if(!GetMySounds())
		{
			return;
		}

		// Always uses the first clip. Volume is 0.08 per unit of board speed clamped to 0.6–1,
		// e.g. speed 10 gives 0.8 and speed 5 rises to the 0.6 floor.
		if(landingSweetenerSound != null && landingSweetenerSound.soundCue != null && landingSweetenerSound.soundCue.Length > 0)
		{
			float landingSweetenerPitch = Random.Range(0.7f, 1.15f);
			float landingSweetenerSweetenerVol = Mathf.Clamp(snowBoard.boardVel.magnitude * 0.08f, 0.6f, 1.0f); 

			AudioClip clip = landingSweetenerSound.soundCue[0];

			SoundManager.PlayOneShot(clip, snowBoard.myTransform.position, landingSweetenerSweetenerVol, landingSweetenerPitch, snowBoard.transform, SoundCategories.Board, defaultPriority, minSnowboardRolloff, maxSnowboardRolloff);
		}
	}
	
	/// <summary>
	/// Captures the current board pitch as the ramp base for Update and resets the bail timer.
	/// </summary>
	public void GrindExit()
	{
		curPitch = snowBoard.audio.pitch;
		timer = 0;
		exitingGrind = true;
	}

	/// <summary>
	/// Picks a speed band: faster landings are lower-pitched and louder. E.g. a board velocity of 7
	/// falls in the third band, giving terrainPitch×1–1.2 and volume 0.7–0.8. Results are stored in
	/// the vol and landingPitch fields.
	/// </summary>
	public void DeckLanding()
	{
		if(!GetMySounds())
		{
			return;
		}

		boardSounds = PersistentDataSpawned.instance.GetTerrainSounds(snowBoard.wheelTerrain);

		if(boardSounds.deckLand != null && boardSounds.deckLand.Length > 0)
		{
			if(snowBoard.boardVel.magnitude <= 2.5f)
			{	
				landingPitch = snowBoard.terrainPitch * Random.Range(1.25f, 1.5f);
				vol = Random.Range(.25f, .3f);
			}
			else if(snowBoard.boardVel.magnitude <= 5.0f)
			{
				landingPitch = snowBoard.terrainPitch * Random.Range(1.2f, 1.4f);
				vol = Random.Range(.55f, .7f);
			}
			else if(snowBoard.boardVel.magnitude <= 10.0f)
			{
				landingPitch = snowBoard.terrainPitch * Random.Range(1f, 1.2f);
				vol = Random.Range(.7f, .8f);
			}
			else if(snowBoard.boardVel.magnitude < 20f)
			{
				landingPitch = snowBoard.terrainPitch * Random.Range(.8f, 1f);
				vol = Random.Range(.85f, 1f);
			}
			else if(snowBoard.boardVel.magnitude >= 20f)
			{
				landingPitch = snowBoard.terrainPitch * Random.Range(.6f, .8f);	
				vol = 1f;
			}
			
			// This PlayOneShot overload takes no priority argument.
			SoundManager.PlayOneShot(boardSounds.deckLand[Random.Range(0, boardSounds.deckLand.Length)], snowBoard.myTransform.position, vol, landingPitch, snowBoard.transform, soundDetails, minSnowboardRolloff, maxSnowboardRolloff);
		}
	}
	
	public void WheelTap()
	{
	}

	public void WheelTap(float volume)
	{
	}

	public void StopBoardSlide()
	{
		boardSoundMachine.soundState = BoardSoundMachine.SoundState.None;
	}
	
	//**** WHEEL SLIDE ****//
	public void BailWheelSlide()
	{
		PowerSlide();
	}

	public void WheelSlide()
	{
		PowerSlide();
	}

	public void WheelSlideLong()
	{
		PowerSlideLong();
	}

	public void StopBailWheelSlide()
	{
		StopPowerSlide();
	}

	public void StopWheelSlide()
	{
		StopPowerSlide();
	}

	/// <summary>
	/// Volume is skater speed / 15 clamped to 0.5–0.95, e.g. speed 12 gives 0.8. The bunny and
	/// starting speed are stored for Update's pitch drop and for StopPowerSlide.
	/// </summary>
	public void PowerSlide()
	{
		if(!GetMySounds())
		{
			return;
		}

		boardSounds = PersistentDataSpawned.instance.GetTerrainSounds(snowBoard.wheelTerrain);

		if(boardSounds.powerSlide != null && boardSounds.powerSlide.Length > 0)
		{
			powerSlideClip = boardSounds.powerSlide[Random.Range(0, boardSounds.powerSlide.Length)];
			float powerSlideVol = Mathf.Clamp(skater.speed/15f, .5f, .95f); 
			float powerSlidePitch = Random.Range(.8f, 1.2f); 

			powerSlideBunny = SoundManager.PlayOneShot(powerSlideClip, snowBoard.myTransform.position, powerSlideVol, powerSlidePitch, snowBoard.transform, SoundCategories.Board, highPriority, minSnowboardRolloff, maxSnowboardRolloff);
			curSpeed = skater.speed;
		}
	}

	/// <summary>
	/// Prefers the long slide clips, falls back to the normal slide clips when the long set is null
	/// or empty, and plays nothing if both are empty.
	/// </summary>
	public void PowerSlideLong()
	{
		if(!GetMySounds())
		{
			return;
		}

		boardSounds = PersistentDataSpawned.instance.GetTerrainSounds(snowBoard.wheelTerrain);

		if(boardSounds.powerSlideLong != null && boardSounds.powerSlideLong.Length > 0)
		{
			powerSlideClip = boardSounds.powerSlideLong[Random.Range(0, boardSounds.powerSlideLong.Length)];

			powerSlideBunny = SoundManager.PlayOneShot(powerSlideClip, snowBoard.myTransform.position, Random.Range(.8f, .95f), Random.Range(.8f, 1.2f), snowBoard.transform, SoundCategories.Board, highPriority, minSnowboardRolloff, maxSnowboardRolloff);
			curSpeed = skater.speed;
		}
		else if((boardSounds.powerSlideLong == null || boardSounds.powerSlideLong.Length == 0) && boardSounds.powerSlide != null && boardSounds.powerSlide.Length > 0)
		{
			powerSlideClip = boardSounds.powerSlide[Random.Range(0, boardSounds.powerSlide.Length)];

			powerSlideBunny = SoundManager.PlayOneShot(powerSlideClip, snowBoard.myTransform.position, Random.Range(.8f, .95f), Random.Range(.8f, 1.2f), snowBoard.transform, SoundCategories.Board, highPriority, minSnowboardRolloff, maxSnowboardRolloff);
			curSpeed = skater.speed;
		}
	}

	/// <summary>
	/// Stops and releases the slide sound only while it is still playing and the machine still
	/// reports sliding.
	/// </summary>
	public void StopPowerSlide()
	{
		if(powerSlideBunny != null && powerSlideBunny.audio.isPlaying && boardSoundMachine.isSliding)
		{
			powerSlideBunny.audio.Stop();
			SoundManager.KillBunny(powerSlideBunny, powerSlideClip);
		}
	}

	/// <summary>
	/// Plays only when the machine is not sliding, and keeps its own bunny and clip apart from the
	/// power slide's.
	/// </summary>
	public void BailPowerSlide()
	{
		if(!GetMySounds())
		{
			return;
		}
		
		boardSounds = PersistentDataSpawned.instance.GetTerrainSounds(snowBoard.wheelTerrain);
		
		if(!boardSoundMachine.isSliding && boardSounds.powerSlide != null && boardSounds.powerSlide.Length > 0)
		{
			bailSlideClip = boardSounds.powerSlide[Random.Range(0, boardSounds.powerSlide.Length)];
			
			bailSlideBunny = SoundManager.PlayOneShot(
				/* Audio Clip */ 
				bailSlideClip, 
				/* Position */
				snowBoard.myTransform.position, 
				/* Volume */
				Random.Range(.6f, .85f), 
				/* Pitch*/
				Random.Range(1f, 1.4f),
				/* Parent */
				snowBoard.transform,
				/* Category */
				soundDetails,
				/* Min Rolloff */
				minSnowboardRolloff,
				/* Max Rolloff */
				maxSnowboardRolloff);
		}
	}
	
	/// <summary>
	/// Stops and releases the bail slide sound if it is still playing.
	/// </summary>
	public void StopBailPowerSlide()
	{
		if(bailSlideClip != null && bailSlideBunny.audio.isPlaying)
		{
			bailSlideBunny.audio.Stop();
			SoundManager.KillBunny(bailSlideBunny, bailSlideClip);
		}
	}

	//**** FLIPWHOOSH ****//
	public void FlipWhoosh()
	{	
	}
	
	public void FlipWhooshDouble()
	{
	}
	/// <summary>
	/// Same banding idea as DeckLanding, but vol and pitch here are locals that shadow the fields,
	/// so the fields keep their values. E.g. velocity 12 gives terrainPitch×0.9–1.1 and volume
	/// 0.55–0.6.
	/// </summary>
	public void TurnSweetener()
	{
		if(!GetMySounds())
		{
			return;
		}
		
		boardSounds = PersistentDataSpawned.instance.GetTerrainSounds(snowBoard.wheelTerrain);

		if(boardSounds.turnSweetener != null && boardSounds.turnSweetener.Length > 0)
		{
			float vol = 1;
			float pitch = 1;

			if(snowBoard.boardVel.magnitude <= 5f)
			{
				pitch = snowBoard.terrainPitch * Random.Range(1.2f, 1.3f);
				vol = Random.Range(.3f, .4f);
			}
			else if(snowBoard.boardVel.magnitude <= 10f)
			{
				pitch = snowBoard.terrainPitch * Random.Range(1.05f, 1.2f);
				vol = Random.Range(.4f, .5f);
			}
			else if(snowBoard.boardVel.magnitude < 20f)
			{
				pitch = snowBoard.terrainPitch * Random.Range(.9f, 1.1f);
				vol = Random.Range(.55f, .6f);
			}
			else if(snowBoard.boardVel.magnitude >= 20f)
			{
				pitch = snowBoard.terrainPitch * Random.Range(.75f, .9f);	
				vol = .7f;
			}

			AudioClip clip = boardSounds.turnSweetener[Random.Range(0, boardSounds.turnSweetener.Length)];

			SoundManager.PlayOneShot(clip, snowBoard.myTransform.position, vol, pitch, snowBoard.transform, soundDetails, minSnowboardRolloff, maxSnowboardRolloff);
		}
	}

	/// <summary>
	/// Reuses the turn-sweetener clips. With terrainPitch 1 and speed 12, pitch is 1 − 0.35 + 0.3 =
	/// 0.95, within the 0.75–1.2 clamp. Volume is unclamped: speed 15 gives 1.1.
	/// </summary>
	public void KickSweetener()
	{
		if(!GetMySounds())
		{
			return;
		}

		boardSounds = PersistentDataSpawned.instance.GetTerrainSounds(snowBoard.wheelTerrain);

		if(boardSounds.turnSweetener != null && boardSounds.turnSweetener.Length > 0)
		{
			float pitch = Mathf.Clamp(skater.board.terrainPitch - .35f + (.3f * (skater.speed/12f)), .75f, 1.2f);
			float vol = 0.4f + (.7f * (skater.speed/15f));
			kickSweetenerClip = boardSounds.turnSweetener[Random.Range(0, boardSounds.turnSweetener.Length)];
			kickSweetenerBunny = SoundManager.PlayOneShot(kickSweetenerClip, snowBoard.myTransform.position, vol, pitch, snowBoard.transform, soundDetails, minSnowboardRolloff, maxSnowboardRolloff);
		}
	}

	/// <summary>
	/// Forwards to BootSqueak; TruckSqueakOccasional likewise forwards below.
	/// </summary>
	public void TruckSqueak()
	{
		BootSqueak();
	}

	/// <summary>
	/// Volume rises with skater speed in five bands, e.g. speed 12 gives 0.6–0.7; pitch is random
	/// between 0.85 and 1.4.
	/// </summary>
	public void BootSqueak()
	{		
		if(!GetMySounds())
		{
			return;
		}

		if(bootSqueakSound != null && bootSqueakSound.soundCue != null && bootSqueakSound.soundCue.Length > 0 )
		{
			float bootSqueakVol = 0.4f;
			
			if (skater.speed < 5f) 
			{
				bootSqueakVol = Random.Range(.3f, .4f);
			} 
			else if (skater.speed < 10f) 
			{
				bootSqueakVol = Random.Range(.5f, .55f);			
			}
			else if (skater.speed < 20f) 
			{
				bootSqueakVol = Random.Range(.6f, .7f);				
			}
			else if (skater.speed <= 25f) 
			{
				bootSqueakVol = Random.Range(.75f, .85f);				
			}
			else
			{
				bootSqueakVol = Random.Range(.9f, 1f);
			}
			
			AudioClip clip = bootSqueakSound.soundCue[Random.Range(0, bootSqueakSound.soundCue.Length)];
			
			SoundManager.PlayOneShot(clip, snowBoard.myTransform.position, bootSqueakVol, Random.Range(.85f, 1.4f), snowBoard.transform, SoundCategories.Board, lowPriority, minSnowboardRolloff, maxSnowboardRolloff);
		}
	}

	public void TruckSqueakOccasional(float playPct)
	{
		BootSqueakOccasional(playPct);
	}
	
	/// <summary>
	/// Random.Range with ints excludes the max, so randomProb is 0–9, and the squeak plays when
	/// 10×playPct ≥ randomProb. E.g. playPct 0.3 covers 0–3 for a 40% chance, 0 still gives 10%,
	/// and 0.9 gives 100%.
	/// </summary>
	public void BootSqueakOccasional(float playPct)
	{		
		if(!GetMySounds())
		{
			return;
		}

		float randomProb = (float)Random.Range(0, 10);
		float variableProb = 10 * playPct;	// playPct is assumed to be between 0.0f and 1.0f
		float boardVol = 0.5f;

		if(bootSqueakSound != null && bootSqueakSound.soundCue != null && bootSqueakSound.soundCue.Length > 0 && variableProb >= randomProb )
		{
			if (skater.speed < 5f)
			{
				boardVol = Random.Range(.3f, .4f);
			}
			else if (skater.speed < 10f)
			{
				boardVol = Random.Range(.5f, .55f);			
			}
			else if (skater.speed < 20f)
			{			
				boardVol = Random.Range(.6f, .65f);				
			}
			else if (skater.speed <= 25f)
			{
				boardVol = Random.Range(.7f, .75f);				
			}
			else
			{
				boardVol = Random.Range(.8f, .9f);
			}
			
			AudioClip clip = bootSqueakSound.soundCue[Random.Range(0, bootSqueakSound.soundCue.Length)];

			// ISSUE: The sound of boot squeaking is sometimes audible after
			// the Skater has stopped moving. The snowBoard.myTransform is currently
			// getting stopped/null - preventing the sound from Stopping even though it finished playing.
			// To get around this the else clause plays it on this object instead.

			if (snowBoard != null)
			{
				SoundManager.PlayOneShot(clip, snowBoard.transform.position, boardVol, Random.Range(.85f, 1.4f), snowBoard.transform, SoundCategories.Board, lowPriority, minSnowboardRolloff, maxSnowboardRolloff);
			}
			else
			{
				SoundManager.PlayOneShot(clip, gameObject.transform.position, boardVol, Random.Range(.85f, 1.4f), gameObject.transform, SoundCategories.Board, lowPriority, minSnowboardRolloff, maxSnowboardRolloff);
			}
		}
	}

	//**** BOARD BAIL ****//
	public void BoardBailWheels()
	{
	}
	
	/// <summary>
	/// Uses the deck's terrain. Above 0.2 speed, pitch is terrainPitch × clamp(1.5 − v/10, 0.75,
	/// 1.25) and volume 0.5 + 0.07v, e.g. v = 5 gives factor 1.0 and volume 0.85. It neither checks
	/// nor closes canPlayBail.
	/// </summary>
	public void BoardBailDeck()
	{
		if(!GetMySounds())
		{
			return;
		}

		boardSounds = PersistentDataSpawned.instance.GetTerrainSounds(snowBoard.boardTerrain);

		if(boardSounds.boardBailDeck != null && boardSounds.boardBailDeck.Length > 0)
		{

			if(snowBoard.boardVel.magnitude > .2f)
			{
				pitch = snowBoard.terrainPitch * Mathf.Clamp((1.5f-(snowBoard.boardVel.magnitude/10f)), .75f, 1.25f);
				vol = .5f + (.7f * (snowBoard.boardVel.magnitude/10f));
			}
			else
			{
				pitch = snowBoard.terrainPitch * 1.25f;
				vol = .6f;
			}

			AudioClip clip = boardSounds.boardBailDeck[Random.Range(0, boardSounds.boardBailDeck.Length)];

			SoundManager.PlayOneShot(clip, snowBoard.myTransform.position, vol, pitch, snowBoard.myTransform, SoundCategories.Board, higherPriority, minSnowboardRolloff, maxSnowboardRolloff + 5f);
		}
	}

	/// <summary>
	/// Gated by the bail cooldown. With terrainPitch 1 and force 0.5, pitch is 2 − 0.8 = 1.2 and
	/// volume 0.6; force 1 gives pitch 0.2, raised to 0.4, and volume 1.0. Force 0 divides to
	/// infinity and clamps to 1.4. Playing closes canPlayBail and restarts the timer.
	/// </summary>
	public void BoardBailDeck(float force)
	{
		if(!GetMySounds())
		{
			return;
		}

		boardSounds = PersistentDataSpawned.instance.GetTerrainSounds(snowBoard.boardTerrain);

		if(boardSounds.boardBailDeck != null && boardSounds.boardBailDeck.Length > 0 && canPlayBail)
		{
			pitch = (1f / (snowBoard.terrainPitch * force)) - .8f;
			pitch = Mathf.Clamp(pitch, .4f, 1.4f);
			vol = .1f + force;
			vol = Mathf.Clamp(vol, .3f, 1.0f);

			canPlayBail = false;
			timer = 0;
			SoundManager.PlayOneShot(boardSounds.boardBailDeck[Random.Range(0, boardSounds.boardBailDeck.Length)], snowBoard.myTransform.position, vol, pitch, snowBoard.myTransform, SoundCategories.Board, higherPriority, minSnowboardRolloff, maxSnowboardRolloff + 5f);
		}
	}

	/// <summary>
	/// Uses the body's terrain and the same force formulas. It is not gated by canPlayBail but does
	/// close it, so a bounce silences deck bails for the next timeBetweenBails.
	/// </summary>
	public void BoardBounce(float force)
	{
		if(!GetMySounds())
		{
			return;
		}

		boardSounds = PersistentDataSpawned.instance.GetTerrainSounds(snowBoard.bodyTerrain);

		if(boardSounds.boardBounce != null && boardSounds.boardBounce.Length > 0)
		{
			pitch = (1f / (snowBoard.terrainPitch * force)) - .8f;
			pitch = Mathf.Clamp(pitch, .4f, 1.4f);
			vol = .1f + force;
			vol = Mathf.Clamp(vol, .3f, 1.0f);

			canPlayBail = false;
			timer = 0;
			SoundManager.PlayOneShot(boardSounds.boardBounce[Random.Range(0, boardSounds.boardBounce.Length)], snowBoard.myTransform.position, vol, pitch, snowBoard.myTransform, soundDetails, minSnowboardRolloff, maxSnowboardRolloff);
		}
	}

	/// <summary>
	/// Random pitch and volume instead of force-based ones; it closes the bail cooldown the same
	/// way.
	/// </summary>
	public void BoardBounceConstant()
	{
		if(!GetMySounds())
		{
			return;
		}
		
		boardSounds = PersistentDataSpawned.instance.GetTerrainSounds(snowBoard.bodyTerrain);
		
		if(boardSounds.boardBounce != null && boardSounds.boardBounce.Length > 0)
		{
			pitch = Random.Range(.75f, 1.2f);
			vol = Random.Range(.6f, .8f);
			
			canPlayBail = false;
			timer = 0;
			SoundManager.PlayOneShot(boardSounds.boardBounce[Random.Range(0, boardSounds.boardBounce.Length)], snowBoard.myTransform.position, vol, pitch, snowBoard.myTransform, soundDetails, minSnowboardRolloff, maxSnowboardRolloff);
		}
	}
}
