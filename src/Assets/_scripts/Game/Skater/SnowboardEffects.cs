/*
 * Drives snowboard visual and sound effects from the Skater's locomotion state. Start resolves
 * prefabs by name and pre-spawns pooled instances, parented to the board bone or pelvis and left
 * inactive. Each FixedUpdate compares lState with lastFrameLstate so that riding spray, grind
 * sparks and the dust clouds react only on state changes. Carving sprays cycle through a fixed
 * ring of instances, each with its own lifetime timer. UpdateComboBling then handles motion blur
 * and the grab and landing bling. LandingAndComboEffects runs after it and shows the combo screen
 * effects once per closed combo.
 */
using UnityEngine;

public class SnowboardEffects : MonoBehaviour
{
	private Skater		skater;
	
	public string		grabBlingName;
	private Transform	grabBlingPrefab;
	
	public string		ridingSprayName;
	private Transform	ridingSprayPrefab;
	
	public string		carvingSprayName;
	private Transform	carvingSprayPrefab;

	public string		powerSlideSprayName;
	private Transform	powerSlideSprayPrefab;

	public string		landingGoodCloudName;
	private Transform	landingGoodCloudPrefab;

	public string		landingGoodBlingName;
	private Transform	landingGoodBlingPrefab;

	public string		landingBadCloudName;
	private Transform	landingBadCloudPrefab;

	public string		bailingCloudName;
	private Transform	bailingCloudPrefab;

	public string		jumpingCloudName;
	private Transform	jumpingCloudPrefab;

	public string		grindingSparksName;
	private Transform	grindingSparksPrefab;

	public Transform[]	trailBones;

	private Transform	grabBlingEffect;


	private Transform	landingGoodBlingEffect;
	
	private Transform	ridingSprayEffect;
	/// <summary>
	/// Ring of pooled carve sprays; a slot is reused whenever the index wraps around.
	/// </summary>
	private Transform[]	carvingSprayEffect;		// kill time
	private Transform	powerSlideSprayEffect;

	private Transform	landingGoodCloudEffect;
	private Transform	landingBadCloudEffect;
	private Transform	bailingCloudEffect;
	private Transform	jumpingCloudEffect;

	private Transform	grindingSparksEffect;
	
	//
	//	Spray Parameters
	//

	public float		minCarveEffectSpeed = 10.0f;

	/// <summary>
	/// Also sets the ring size in Start, together with carvingSprayDeltatime.
	/// </summary>
	public float		carvingSprayKillTime = 1.0f;	// activate for this time
	public float		carvingSprayDeltatime = 0.2f;	// activate every this seconds

	public float		carvingMinTime = 0.5f;
	
	public float		minRandomFactor = 0.5f;
	public float		maxRandomFactor = 1.5f;
	public float		speedOfFullSizeRooster = 50;
	public float		carveXOffset = 0.08f;
	public float 		powerSlideMult = 2;
	public float 		skidMult = 4;
	Transform trickCounterObj;
	AudioClipArray trickCounterSound;
	public int minGrabBlingGrabs = 3;
	/// <summary>
	/// Blocks further grab-bling sounds until a bling timer runs out or the skater bails, so each
	/// bling plays at most one sound.
	/// </summary>
	internal bool canPlaySound = true;
	/// <summary>
	/// Counts the grab-bling sounds played; it sets the bling scale, picks the sound cue and sets
	/// the pitch shift.
	/// </summary>
	internal int trickCounter;

	public float landingGoodBlingTime = 0.5f;
	
	private bool		carvingLeftOn;
	private bool		carvingRightOn;

	private float		carveSprayRepeatTimer;
	/// <summary>
	/// Remaining life in seconds for each ring slot; a slot is hidden once its value drops below
	/// zero.
	/// </summary>
	private float[]		carveSprayTimer;				// kill time
	private int			currentCarveSprayIndex;

	private int			carveSprays = 0;
	
	private ScreenEffect motionBlur;

	private float		grabBlingTimer;

	private float		landingGoodBlingTimer;

	#region Arsenal Tuning fields
		public float 		grabBlingMinScale = 1.0f;
		public float 		grabBlingScaleIncrement = 0.333f;
		public float 		grabBlingMaxScale = 3.0f;
		public float 		awesomeComboThreshold = 50000.0f;
		public float 		greatComboThreshold = 10000.0f;
		public float 		goodComboThreshold = 6000.0f;
		float 		pitchMod;
		/// <summary>
		/// Last trick type that fired grab bling, so a held trick triggers it only once.
		/// </summary>
		Skater.TrickType lastTrick;
	#endregion
	Vector3 blingScaleVector;
	ScreenEffect			goodComboEffect;
	ScreenEffect			goodComboEffect2;
	ScreenEffect			landingEffect;

	/// <summary>
	/// Leaves prefab unchanged when no name is set, so that effect's instance is never created and
	/// its update code is skipped.
	/// </summary>
	private void HookUpPrefab( string name, ref Transform prefab )
	{
		if( !string.IsNullOrEmpty( name ) ) 
			prefab = AssetManagerLod.instance.GetPrefab( name );
	}
	
	private void	HookUpPrefabs()
	{		
		HookUpPrefab( grabBlingName, ref grabBlingPrefab );
		HookUpPrefab( ridingSprayName, ref ridingSprayPrefab );
		HookUpPrefab( carvingSprayName, ref carvingSprayPrefab );
		HookUpPrefab( powerSlideSprayName, ref powerSlideSprayPrefab );
		HookUpPrefab( landingGoodCloudName, ref landingGoodCloudPrefab );
		HookUpPrefab( landingBadCloudName, ref landingBadCloudPrefab );
		HookUpPrefab( bailingCloudName, ref bailingCloudPrefab );
		HookUpPrefab( jumpingCloudName, ref jumpingCloudPrefab );
		HookUpPrefab( grindingSparksName, ref grindingSparksPrefab );
		HookUpPrefab( landingGoodBlingName, ref landingGoodBlingPrefab );
	}		
	
	void Start()
	{
		HookUpPrefabs();

		carveSprays = 0;
		skater	= GetComponent<Skater>();
		
		if( ridingSprayPrefab != null )
		{
			ridingSprayEffect = Pool.Instantiate( ridingSprayPrefab, transform.position, transform.rotation );
			ridingSprayEffect.parent = skater.boardBone;
			ridingSprayEffect.gameObject.SetActiveRecursively( false );
		}
		
		if( carvingSprayPrefab != null )
		{
			// Sizes the ring so sprays started over one kill time each get their own instance.
			// E.g. 1.0 / 0.2 gives about 5, so the ring has about six slots.
			carveSprays = (int)(carvingSprayKillTime / carvingSprayDeltatime) + 1;
			carvingSprayEffect = new Transform[carveSprays];
			
			for( int i=0; i<carveSprays; i++ )
			{
				carvingSprayEffect[i] = Pool.Instantiate( carvingSprayPrefab, transform.position, transform.rotation );
				carvingSprayEffect[i].parent = skater.boardBone;
				carvingSprayEffect[i].gameObject.SetActiveRecursively( false );
			}
			currentCarveSprayIndex = 0;
			
			carveSprayTimer = new float[carveSprays];
		}

		if( powerSlideSprayPrefab != null )
		{
			powerSlideSprayEffect = Pool.Instantiate( powerSlideSprayPrefab, transform.position, transform.rotation );
			powerSlideSprayEffect.parent = skater.boardBone;
			powerSlideSprayEffect.gameObject.SetActiveRecursively( false );
		}

		if( grindingSparksPrefab != null )
		{
			grindingSparksEffect = Pool.Instantiate( grindingSparksPrefab, transform.position, transform.rotation );
			grindingSparksEffect.parent = skater.boardBone;
			grindingSparksEffect.gameObject.SetActiveRecursively( false );
		}

		if( grabBlingPrefab != null )
		{
			grabBlingEffect = Pool.Instantiate( grabBlingPrefab, skater.pelvis.position, skater.pelvis.rotation );
			grabBlingEffect.parent = skater.pelvis;
			grabBlingEffect.gameObject.SetActiveRecursively( false );
		}

		if( landingGoodBlingPrefab != null )
		{
			landingGoodBlingEffect = Pool.Instantiate( landingGoodBlingPrefab, skater.pelvis.position, skater.pelvis.rotation );
			landingGoodBlingEffect.gameObject.SetActiveRecursively( false );
		}

		grabBlingTimer = 0;
		landingGoodBlingTimer = 0;
		if( AssetManager.instance != null )	
		{
			// Low-memory devices load a separate trick-counter prefab; its AudioClipArray supplies
			// the grab-bling cues.
			if(SystemIdentifier.IsLowMemoryDevice()){
				trickCounterObj = AssetManager.instance.GetPrefab("ui_trick_counter_3GS");
			}
			else
			{
				trickCounterObj = AssetManager.instance.GetPrefab("ui_trick_counter");	
			}
			if( trickCounterObj != null )
				trickCounterSound = (AudioClipArray)trickCounterObj.GetComponent(typeof(AudioClipArray));
		}
		ActorStats.instance.SetMaterialsNormal();
	}
	
	void Rooster( bool left )
	{
		if( carvingSprayEffect == null )
			return;
		
		carvingSprayEffect[currentCarveSprayIndex].gameObject.SetActiveRecursively( true );
		carvingSprayEffect[currentCarveSprayIndex].transform.parent = skater.boardBone;
		carvingSprayEffect[currentCarveSprayIndex].transform.localPosition = Vector3.zero;
		carvingSprayEffect[currentCarveSprayIndex].transform.localRotation = Quaternion.identity;
		
		Vector3 scale = carvingSprayEffect[currentCarveSprayIndex].gameObject.transform.localScale;
		
		Vector3 pos = carvingSprayEffect[currentCarveSprayIndex].gameObject.transform.localPosition;

		// Size scales with speed and a random factor in [minRandomFactor, maxRandomFactor). E.g. a
		// factor of 1.0 at speed 25 with full size at 50 gives 0.5; a power slide doubles that
		// with default settings, and skids multiply it by 4.
		float ratio = (minRandomFactor + UnityEngine.Random.Range(0.0f, maxRandomFactor - minRandomFactor)) * skater.speed / speedOfFullSizeRooster;
		if( skater.IsPowerSliding(skater.lState) ) ratio *= powerSlideMult;
		else if( skater.lState == Skater.Loco.SkidRight || skater.lState == Skater.Loco.SkidLeft ) ratio *= 4.0f;
		
		if( left )
		{
			// A left spray is mirrored by a negative x scale and placed on the other side of the
			// board.
			scale.x = -1 * ratio;
			pos.x = -carveXOffset;
		}
		else
		{
			scale.x = 1 * ratio;
			pos.x = carveXOffset;
		}
		scale.y = ratio;
		
		scale.z = minRandomFactor + UnityEngine.Random.Range(0.0f, maxRandomFactor - minRandomFactor);
		
		carvingSprayEffect[currentCarveSprayIndex].gameObject.transform.localScale = scale;
		
		// The random backward offset, up to half a unit, keeps successive sprays from stacking on
		// one spot.
		pos.z = -0.5f * UnityEngine.Random.Range(0.0f, 1.0f );
		carvingSprayEffect[currentCarveSprayIndex].gameObject.transform.localPosition = pos;
		
		carveSprayTimer[currentCarveSprayIndex] = carvingSprayKillTime;
		// Both sides share this repeat timer, so alternating sides restart one countdown.
		carveSprayRepeatTimer = 0.2f;

		// Advances round the ring, overwriting the oldest slot on wrap.
		currentCarveSprayIndex = ( currentCarveSprayIndex + 1 ) % carveSprays;
	}
	
	private void UpdateCarvingEffects()
	{
		
		for( int i=0; i<carveSprays; i++ ) 
		{
			if( carveSprayTimer[i] > 0 )
			{
				// Lifetimes count down by the fixed step because this runs from FixedUpdate.
				carveSprayTimer[i] -= Time.fixedDeltaTime;
				
				if( carveSprayTimer[i] < 0 ) 
				{
					carvingSprayEffect[i].gameObject.SetActiveRecursively( false );
				}
				else
				{
					// While a spray is alive and the skater should not draw a trail, it is
					// unparented so it stays behind in the world.
					if( !skater.ShouldDrawTrail() )
						carvingSprayEffect[i].transform.parent = null;
				}
			}
		}
		
		// A right spray fires on sustained right carves or turns above minCarveEffectSpeed held
		// past carvingMinTime, and at once on a right power carve or a left skid.
		if( ( skater.lState == Skater.Loco.CarvingRight && 
		      skater.speed > minCarveEffectSpeed && 
		      skater.locoTimer > carvingMinTime ) ||
			  ( skater.lState == Skater.Loco.TurningRight &&
		      skater.speed > minCarveEffectSpeed && 
		      skater.locoTimer > carvingMinTime ) ||
			  ( skater.lState == Skater.Loco.PowerCarvingRight ||
				skater.lState == Skater.Loco.SkidLeft) )
		{
			
			// The first frame in a qualifying state fires at once; after that a spray fires each
			// time the repeat timer reaches zero.
			if( !carvingRightOn ) 
			{
				carvingRightOn = true;
				
				Rooster( false );
			}
			else { 
				// The repeat countdown uses visual delta time, not the fixed step used for the
				// lifetimes.
				carveSprayRepeatTimer -= PersistentData.instance.GetDeltaVisualTime(); 
				if( carveSprayRepeatTimer <= 0 ) 
				{
					Rooster( false );
				}
			}
		}
		else
		{
			carvingRightOn = false;
		}
		
		// Mirror of the right-side test: left carves and turns, a left power carve, or a right
		// skid.
		if( ( skater.lState == Skater.Loco.CarvingLeft && 
		      skater.speed > minCarveEffectSpeed && 
		      skater.locoTimer > carvingMinTime ) ||
			( skater.lState == Skater.Loco.TurningLeft &&
		      skater.speed > minCarveEffectSpeed && 
		      skater.locoTimer > carvingMinTime ) ||
			  ( skater.lState == Skater.Loco.PowerCarvingLeft ||
				skater.lState == Skater.Loco.SkidRight )  )
		{
			if( !carvingLeftOn )
			{
				carvingLeftOn = true;
				Rooster( true );
			}
			else { 
				carveSprayRepeatTimer -= PersistentData.instance.GetDeltaVisualTime();
				if( carveSprayRepeatTimer <= 0 ) 
				{
					Rooster( true );
				}
			}
		}
		else
		{
			carvingLeftOn = false;
		}
	}

	private void UpdateComboBling()
	{
		// Motion blur is created at most once per airborne combo, because the null check blocks it
		// after the first time.
		if( skater.tracker.IsTrickActive() && skater.AirState() && motionBlur == null )
		{
			if( skater.tracker.GetTotalTrickScore() > awesomeComboThreshold )
				motionBlur = ScreenEffect.CreateEffect("UI_Screen_MotionBlur");
		}
		else if( !skater.AirState() && skater.AirState( skater.lastFrameLstate ) )
		{
			if( skater.tracker.GetNumFullTricksInThisCombo() >= minGrabBlingGrabs && landingGoodBlingEffect != null )
			{
				landingGoodBlingEffect.gameObject.SetActiveRecursively( true );
				landingGoodBlingTimer = landingGoodBlingTime;
				Util.DebugLog("llandingGoodBlingEffect");

			}
			if( !skater.AirState() && motionBlur != null )
			{
				ScreenEffect.DestroyEffect( motionBlur );
				motionBlur = null;
			}
		}
		if(landingGoodBlingEffect != null && skater.cam != null){
			landingGoodBlingEffect.transform.position = skater.pelvis.position;
			// The landing bling follows the pelvis and turns only by the camera's yaw.
			landingGoodBlingEffect.transform.rotation = Quaternion.Euler (0, skater.cam.transform.rotation.eulerAngles.y, 0);
		}
		int numTricks = skater.tracker.GetNumFullTricksInThisCombo();

		if( skater.trickType != Skater.TrickType.NumTricks &&
		    skater.trickType != lastTrick && 
		    skater.tracker.FullGrab() &&
		    grabBlingEffect != null &&
		    numTricks >= minGrabBlingGrabs )
		{
			// E.g. with the defaults, a counter of 3 gives 1.0 + 0.999 = 1.999; a counter of 7
			// gives 3.331, capped to 3.0. Only x and y grow, z stays 1.
			float newScale = grabBlingMinScale + grabBlingScaleIncrement * (float)trickCounter;
			newScale = Mathf.Min(newScale, grabBlingMaxScale);
			blingScaleVector.x = newScale;
			blingScaleVector.y = newScale;
			blingScaleVector.z = 1.0f;
			grabBlingEffect.localScale = blingScaleVector;
			grabBlingTimer = skater.tracker.optGrabHoldTime;
			grabBlingEffect.gameObject.SetActiveRecursively( true );
			if(canPlaySound && SoundManager.instance != null && UISounds.instance != null && trickCounterSound != null){	
				// Low-memory devices always use cue 0 with pitch 1 + pitchMod. Others step through
				// cues 0 to 4, then repeat cue 4 with pitch 1 + pitchMod - 0.3, e.g. 1.2 at
				// counter 5.
				if(AssetManager.instance != null && SystemIdentifier.IsLowMemoryDevice()){
					UISounds.instance.PlayUISound(trickCounterSound.soundCue[0], 1f, 1f + pitchMod);
				}
				else
				{
					if(trickCounter <= 4){
						UISounds.instance.PlayUISound(trickCounterSound.soundCue[trickCounter]);
					} else {
						UISounds.instance.PlayUISound(trickCounterSound.soundCue[4], 1f, 1f + pitchMod - 0.3f);
					}
				}
				canPlaySound = false;
				// The counter and pitch step up only when a sound actually plays, so the scale
				// rises only with sounded blings.
				trickCounter ++;
				pitchMod = trickCounter * 0.1f;
			}
			lastTrick = skater.trickType;
		}
		if( grabBlingTimer > 0 )
		{
			grabBlingTimer -= UnityEngine.Time.fixedDeltaTime;
			// Bailing hides the bling at once and allows the next sound.
			if( grabBlingTimer < 0 || skater.lState == Skater.Loco.Bailing )
			{
				grabBlingTimer = 0;
				grabBlingEffect.gameObject.SetActiveRecursively( false );
				canPlaySound = true;
			}
		}
		if( landingGoodBlingTimer > 0 )
		{
			landingGoodBlingTimer -= UnityEngine.Time.fixedDeltaTime;
			if( landingGoodBlingTimer < 0 || skater.lState == Skater.Loco.Bailing )
			{
				landingGoodBlingTimer = 0;
				landingGoodBlingEffect.gameObject.SetActiveRecursively( false );
				canPlaySound = true;
			}
		}
		// Restores normal materials on each landing frame.
		if( !skater.AirState() && skater.AirState(skater.lastFrameLstate) )
		{
			ActorStats.instance.SetMaterialsNormal();
		}
	}
	
	private void LandingAndComboEffects()
	{
		// Runs only on the frame the tracker closes a combo, and clears the flag so the effects
		// play once.
		if( !skater.tracker.comboClosedThisFrame )
			return;
		
		skater.tracker.comboClosedThisFrame = false;
		
		if( motionBlur != null )
		{
			ScreenEffect.DestroyEffect( motionBlur );
			motionBlur = null;
		}
		
		// A bail closes the combo without showing the good or great effects.
		if( skater.lState == Skater.Loco.Bailing )
		{
			if( goodComboEffect != null ) 	ScreenEffect.DestroyEffect( goodComboEffect );
			if( goodComboEffect2 != null ) 	ScreenEffect.DestroyEffect( goodComboEffect2 );
			return;
		}

		if(PersistentData.instance != null && PersistentData.instance.currentRunItem != null){
			System.Type itemType = PersistentData.instance.currentRunItem.GetType();
			if(itemType != typeof(TutorialItem)){
				
				ScreenEffect comboEffect = null;
				ScreenEffect comboEffect2 = null;

				// The great threshold is checked first, so a score that passes both shows only the
				// great effects.
				if( skater.tracker.GetTotalTrickScore() >= greatComboThreshold )
				{
					comboEffect = ScreenEffect.CreateEffect("UI_GreatCombo");
					comboEffect2 = ScreenEffect.CreateEffect("UI_GreatComboCloud");
				}
				else if( skater.tracker.GetTotalTrickScore() >= goodComboThreshold )
				{
					comboEffect = ScreenEffect.CreateEffect("UI_GoodCombo");
					comboEffect2 = ScreenEffect.CreateEffect("UI_GoodComboCloud");
				}
				// A new effect replaces the stored one, destroying the previous effect first.
				if( comboEffect != null && goodComboEffect != comboEffect )
				{
					ScreenEffect.DestroyEffect( goodComboEffect );
					goodComboEffect = comboEffect;
				}
				if( comboEffect2 != null && goodComboEffect2 != comboEffect2 )
				{
					ScreenEffect.DestroyEffect( goodComboEffect2 );
					goodComboEffect2 = comboEffect2;
				}

				ScreenEffect landing = null;
				switch( skater.tracker.landingStyle ) 
				{
				case LandingStyle.Perfect:
					break;
				case LandingStyle.Sloppy:
					break;
				}
				if( landing != null && landingEffect != landing )
				{
					ScreenEffect.DestroyEffect( landingEffect );
					landingEffect = landing;
				}
			} 
			else
			{
				Util.DebugLog("tutorial item doesn't display landing effect");
			}
		}
		
	}

	void FixedUpdate()
	{
		// riding
		if( ridingSprayEffect != null )
		{
			// Riding spray toggles only on entering or leaving a riding state, not every step.
			if( skater.IsRiding(skater.lState) && !skater.IsRiding(skater.lastFrameLstate) )
				ridingSprayEffect.gameObject.SetActiveRecursively( true );
			
			if( !skater.IsRiding(skater.lState) && skater.IsRiding(skater.lastFrameLstate) )
				ridingSprayEffect.gameObject.SetActiveRecursively( false );
		}
		
		// carving
		UpdateCarvingEffects();
		
		// grinding
		if( grindingSparksEffect != null )
		{
			if( skater.IsGrinding(skater.lState) && !skater.IsGrinding(skater.lastFrameLstate) )
				grindingSparksEffect.gameObject.SetActiveRecursively( true );
			
			if( !skater.IsGrinding(skater.lState) && skater.IsGrinding(skater.lastFrameLstate) )
				grindingSparksEffect.gameObject.SetActiveRecursively( false );
		}
		
		if( landingGoodCloudPrefab != null )
		{
			if( skater.lState == Skater.Loco.LandingGood && skater.lastFrameLstate != Skater.Loco.LandingGood )
				Pool.Instantiate( landingGoodCloudPrefab, skater.boardBone.position, skater.boardBone.rotation );
		}
		
		if( landingBadCloudPrefab != null )
		{
			if( skater.lState == Skater.Loco.LandingBad && skater.lastFrameLstate != Skater.Loco.LandingBad )
				Pool.Instantiate( landingBadCloudPrefab, skater.boardBone.position, skater.boardBone.rotation );
		}
		
		if( bailingCloudPrefab != null )
		{
			// No bail cloud on rock. The cloud sits at the ground point, faces along the bail
			// velocity and keeps the ground normal as up.
			if( skater.lState == Skater.Loco.Bailing && skater.lastFrameLstate != Skater.Loco.Bailing && 
				skater.board.GetGroundTerrain() != TerrainType.Rock ) {
				Pool.Instantiate( bailingCloudPrefab, skater.board.GetGroundPoint(), Quaternion.LookRotation(skater.bailing.velocity.normalized, skater.board.GetGroundNormal()) );
			}
		}
		
		if( jumpingCloudPrefab != null )
		{
			if( skater.lState == Skater.Loco.Ollie && skater.lastFrameLstate != Skater.Loco.Ollie )
				Pool.Instantiate( jumpingCloudPrefab, skater.boardBone.position, skater.boardBone.rotation );
		}

		// UpdateComboBling must run before LandingAndComboEffects, which clears
		// comboClosedThisFrame.
		UpdateComboBling();
		LandingAndComboEffects();
	}
}
