/*
 * Runs one tutorial step as a timed state machine driven by ItemUpdate. After a one-second
 * activation delay it shows instruction effects for instructionTime, then starts a live run
 * limited to timeLimit and waits for the skater to land before judging. A bail, or running out of
 * time while grounded, marks failure; performing requiredAction and then being grounded marks
 * success. After a short end delay, EndRun plays the reset effect; once its message time passes, a
 * failure teleports the skater and calls ItemInitialize to retry, while a success calls
 * ItemComplete. The static hasGrabsBeenTaught is shared by all instances and decides whether the
 * HUD's grabs element is forced on.
 */
using UnityEngine;

using System.Collections.Generic;

[AddComponentMenu("Gameplay/Tutorial Item")]
public class TutorialItem : StageItem
{
	/// <summary>
	/// Also the retry path, since ItemUpdate calls it again after a failure, so every step here
	/// must be repeatable. The skater, bailing and resetFX references are fetched only the first
	/// time.
	/// </summary>
	public override void ItemInitialize()
	{
		if ( debug )
		{
			Util.DebugLog( name + "=> initializing" );
		}
		
		// Inspector text holds a backslash followed by n, and these pairs become real newlines.
		// Repeating the conversion on retry is harmless because no such pair remains.
		ConvertBackSlashNStringsToCharacters( ref instructionHeading );
		ConvertBackSlashNStringsToCharacters( ref instructionBody );
		ConvertBackSlashNStringsToCharacters( ref runActiveHeading );
		ConvertBackSlashNStringsToCharacters( ref runActiveBody );
		
		if ( skater == null )
		{
			skater = MainStage.instance.GetLocalPlayer().GetComponent<Skater>();
			bailing = skater.bailing;
			resetFX = skater.resetFX;
		}
		
		if ( trigger == null )
		{
			// The BoxCollider is optional. When present it is made a trigger on the SkaterTrigger
			// layer, and CheckAction then refuses success until OnTriggerEnter has set
			// isTriggered.
			trigger = GetComponent<BoxCollider>();
			if ( trigger != null )
			{
				trigger.isTrigger = true;
				gameObject.layer = LayerMask.NameToLayer( "SkaterTrigger" );
			}
		}
		
		if ( ShellManager.instance != null )
		{
			if ( ShellManager.instance.currentPage == null || ShellManager.instance.currentPage.name != "InGameHud" )
			{
				ShellManager.instance.ActivateShellScreen( "InGameHud", string.Empty );
			}
		}
		
		if ( isStartOfTraining )
		{
			skater.Teleport( spawnPoint, true );
		}
		
		// this is a bit of a hack
		// the first action that we teach is the carve,
		// so we always reset here
		if ( requiredAction == TrainingAction.CarveLeft )
		{
			hasGrabsBeenTaught = false;
		}
		if ( InGameHudPage.instance != null )
		{
			InGameHudPage.instance.HideHud();
			if ( !hasGrabsBeenTaught )
			{
				InGameHudPage.instance.ForceGrabsElement( true, false );
			}
		}
		
		// Removes effects left from a previous attempt before Activate adds the instruction
		// effects again.
		for ( int i = 0; i < fx.Count; i++ )
		{
			ScreenEffect.DestroyEffect( fx[i] );
		}
		fx.Clear();
		
		resetFX.Deactivate();
		// Enters the first stage, in which ItemUpdate waits ACTIVATION_DELAY (1 s) before calling
		// Activate.
		awaitingActivation = true;
		timer = ACTIVATION_DELAY;
	}
	
	public override void ItemCleanup()
	{
		// this is punishingly hacky
		if ( requiredAction == TrainingAction.GrabTrick )
		{
			InGameHudPage.instance.ForceGrabsElement( false, false );
		}
	}
	
	/// <summary>
	/// Resets every per-attempt flag, shows the instruction effects and sets the timer to
	/// instructionTime; when that runs out, ItemUpdate's final branch calls StartRun. With the
	/// defaults, the run begins 1 + 2 = 3 s after ItemInitialize.
	/// </summary>
	private void Activate()
	{
		awaitingActivation = false;
		
		hasEndedRun = false;
		isDelayingEndOfRun = false;
		isFailed = false;
		isLive = false;
		hasTouchedGround = false;
		isTriggered = false;
		hasCreatedRunFX = false;
		actionPerformed = false;
		
		for ( int i = 0; i < instructionFX.Length; i++ )
		{
			fx.Add( ScreenEffect.CreateEffect( instructionFX[i] ) );
		}
		
		if ( isStartOfTraining )
		{
			skater.Teleport( spawnPoint, true );
		}
		
		// this is punishingly hacky
		if ( requiredAction == TrainingAction.GrabTrick )
		{
			InGameHudPage.instance.ForceGrabsElement( true, true );
		}
		
		timer = instructionTime;
	}
	
	public static void ConvertBackSlashNStringsToCharacters( ref string s )
	{
		s = s.Replace( "\\n", "\n" );
	}
	
	public override void ItemUpdate()
	{
		if ( !IsItemActive() || IsItemComplete() )
		{
			return;
		}
		
		// One shared timer serves every stage, and its meaning changes with the stage: activation
		// delay, instruction time, run time limit, end delay or message time.
		timer -= PersistentData.instance.GetDeltaVisualTime();
		
		if ( awaitingActivation )
		{
			if ( timer <= 0f )
			{
				Activate();
			}
		}
		else if ( hasEndedRun )
		{
			// This branch is tested before isDelayingEndOfRun because EndRun leaves that flag and
			// isLive set. Reversing the order would keep calling EndRun, which returns early, and
			// would never reach completion or retry.
			if ( timer <= 0f )
			{
				if ( isFailed )
				{
					skater.Teleport( spawnPoint, true );
					if ( isStartOfTraining )
					{
						skater.paused = false;
					}
					ItemInitialize();
				}
				else
				{
					ItemComplete();
				}
			}	
		}
		else if ( isDelayingEndOfRun )
		{
			if ( timer <= 0f )
			{
				EndRun();
			}
		}
		else if ( isLive )
		{
			// Run-active effects wait until UI_TryItNow, created only on the first tutorial step,
			// is gone or inactive; hasCreatedRunFX makes sure they are added only once.
			if ( tryItNowEffect == null || !tryItNowEffect.gameObject.active )
			{
				if ( !hasCreatedRunFX )
				{
					for ( int i = 0; i < runActiveFX.Length; i++ )
					{
						fx.Add( ScreenEffect.CreateEffect( runActiveFX[i] ) );
					}
					hasCreatedRunFX = true;
				}
			}
			
			// Judging starts only after the skater has touched ground during this run. A timeout
			// counts as failure only while grounded, so an airborne skater outlasts the limit
			// until landing.
			if ( hasTouchedGround )
			{
				// process failure
				if ( bailing.inBail || ( timer <= 0f && skater.InGroundContact() ) )
				{
					if ( debug )
					{
						Util.DebugLog( name + "=> failed due to bailing: " + bailing.inRagdoll + ", or timer: " + ( timer <= 0f ) );
					}
					isDelayingEndOfRun = true;
					ClearFX();
					timer = FAILURE_DELAY;
					isFailed = true;
				}
				
				// check action
				if ( !actionPerformed )
				{
					// Once the action is seen it stays recorded, so it can be done in the air and
					// success follows on the next grounded frame.
					actionPerformed = CheckAction();
				}
				
				// process success
				if ( !isFailed && actionPerformed && skater.InGroundContact() )
				{
					// A failure in the same frame wins, because this branch requires !isFailed. A
					// step that is not the end of training completes here at once; the last step
					// instead goes through EndRun after SUCCESS_DELAY (0 s) and shows the success
					// effect for SUCCESS_MESSAGE_TIME.
					isDelayingEndOfRun = true;
					ClearFX();
					if ( !isEndOfTraining )
					{
						timer = SUCCESS_DELAY;
						ItemComplete();
					}
					else
					{
						isFailed = false;
						timer = SUCCESS_DELAY;
					}
				}
			}
			else
			{
				if ( skater.InGroundContact() )
				{
					hasTouchedGround = true;
				}
			}
		}
		else
		{
			if ( timer <= 0f )
			{
				StartRun();
			}
		}
	}
	
	private bool CheckAction()
	{
		bool ret = false;
		
		// When a trigger volume exists, the action counts only after the skater has entered it.
		if ( trigger != null && !isTriggered )
		{
			return ret;
		}
		
		switch( requiredAction )
		{
			case TrainingAction.CarveLeft:
				ret = skater.lState == Skater.Loco.CarvingLeft || skater.lState == Skater.Loco.PowerCarvingLeft || skater.lState == Skater.Loco.TurningLeft;
				break;
			case TrainingAction.CarveRight:
				ret = skater.lState == Skater.Loco.CarvingRight || skater.lState == Skater.Loco.PowerCarvingRight || skater.lState == Skater.Loco.TurningRight;
				break;
			case TrainingAction.CrouchJump:
				// The ollie state must have lasted longer than the skater's locoMinTime; simply
				// entering it is not enough.
				ret = skater.lState == Skater.Loco.Ollie && skater.locoTimer > skater.locoMinTime;
				break;
			case TrainingAction.GrabTrick:
				ret = skater.GrabTrick( skater.trickType );
				break;
			case TrainingAction.SpinTrick:
				ret = skater.tracker.WasMyLastJumpASpin();
				break;
		}
		
		return ret;
	}
	
	private void ClearFX()
	{
		for ( int i = 0; i < fx.Count; i++ )
		{
			ScreenEffect.DestroyEffect( fx[i] );
		}
		fx.Clear();
	}
	
	private void EndRun()
	{
		// The guard makes this act once per live run. It sets the message timer that ItemUpdate's
		// hasEndedRun branch then waits on.
		if ( !isLive || hasEndedRun )
		{
			return;
		}
		
		if ( debug )
		{
			Util.DebugLog( name + "=> ending run: " + ( isFailed ? "failure" : "success" ) );
		}

		ClearFX();
		
		if ( isFailed )
		{
			if ( resetFX != null )
			{
				resetFX.Activate( ResetFXTypes.TutorialFailure );
			}
			// this is an emotional touch
			// we wait for a while after the failure message
			timer = FAILURE_MESSAGE_TIME;
		}
		else
		{
		    if ( requiredAction == TrainingAction.GrabTrick )
		    {
		        // This is the only place the shared flag is set, so later ItemInitialize calls
		        // stop forcing the grabs element on until a CarveLeft step clears it again.
		        hasGrabsBeenTaught = true;
		    }
			if ( resetFX != null )
			{
				resetFX.Activate( ResetFXTypes.TutorialSuccess );
			}
			timer = SUCCESS_MESSAGE_TIME;
		}
		hasEndedRun = true;
	}
	
	private void StartRun()
	{
		if ( debug )
		{
			Util.DebugLog( name + "=> starting run!" );
		}
		isLive = true;
		timer = timeLimit;
		skater.ready = true;
		skater.paused = false;
		PersistentData.ChangeGameState( GameState.Active );
		
		for ( int i = 0; i < fx.Count; i++ )
		{
			ScreenEffect.DestroyEffect( fx[i] );
		}
		fx.Clear();
		
		if ( isStartOfTraining )
		{
			tryItNowEffect = ScreenEffect.CreateEffect( "UI_TryItNow" );
		}
		
		// this is punishingly hacky
		if ( requiredAction == TrainingAction.GrabTrick )
		{
			InGameHudPage.instance.ForceGrabsElement( false, false );
		}
	}
	
	public void OnTriggerEnter()
	{
		// Entries before the run is live, or after completion, are ignored, so touching the volume
		// during the instructions does not count.
		if ( !isLive || !IsItemActive() || IsItemComplete() )
		{
			return;
		}
		
		isTriggered = true;
	}
	
	public const float ACTIVATION_DELAY = 1f; // how long should we wait before we start processing a run?
	public const float FAILURE_DELAY = 1.2f; // how long should we wait after failure before ending?
	public const float SUCCESS_DELAY = 0f; // how long should we wait after success before ending?
	
	public const float FAILURE_MESSAGE_TIME = 1.5f; // how long do we wait after a failure?
	public const float SUCCESS_MESSAGE_TIME = 2.25f; // how long do we wait after a success?
	
	/// <summary>
	/// Because the field is static, its value carries across every TutorialItem instance.
	/// </summary>
	public static bool hasGrabsBeenTaught = false;
	
	public bool debug = false;
	public bool isStartOfTraining = true; // is this the first tutorial item we see?
	public bool isEndOfTraining = true; // is this the last tutorial item available to the player?
	public TrainingAction requiredAction = TrainingAction.CarveLeft;
	
	public string instructionHeading = string.Empty;
	public string instructionBody = string.Empty;
	public float instructionTime = 2f;
	public string[] instructionFX;
	
	public string runActiveHeading = string.Empty;
	public string runActiveBody = string.Empty;
	public float timeLimit = 10f;
	public string[] runActiveFX;
	
	public Transform spawnPoint; // where do we reset the player when they fail/succeed?
	
	private Skater skater;
	private Bailing bailing;
	private ResetFX resetFX;
	private List<ScreenEffect> fx = new List<ScreenEffect>();
	
	private float timer;

	private bool hasEndedRun = false;
	private bool isDelayingEndOfRun = false;
	private bool isFailed = false;
	private bool isLive = false;
	private bool hasTouchedGround = false;
	private bool isTriggered = false;
	private bool hasCreatedRunFX = false;
	private bool awaitingActivation = false;
	private bool actionPerformed = false;
	
	private BoxCollider trigger;
	private ScreenEffect tryItNowEffect;
}
