using UnityEngine;

using System.Collections.Generic;

[AddComponentMenu("Gameplay/Tutorial Run Item")]
public class TutorialRunItem : RunItem
{
	public string instructionHeading = string.Empty;
	public string instructionBody = string.Empty;
	public float instructionTime = 2f;
	public string[] instructionFX;
	
	// the spawn point for the first run is any position on the course
	public Transform initialSpawnPoint;
	// the spawn points for subsequent runs are a known position in the course
	// failure to provide one of these can have adverse affects on any time measure
	public Transform [] subsequentSpawnPoints;
	
	private bool awaitingActivation;
	private bool awaitingCountdown;
	private bool awaitingGo;
	private bool awaitingFailure;
	private float timer;
	
	private ScreenEffect countdownEffect;
	
	private Skater skater;
	private ResetFX resetFX;
	private List<ScreenEffect> fx = new List<ScreenEffect>();
	
	/// <summary>
	/// Also called after each failure, so the whole run setup starts again from the instruction
	/// phase.
	/// </summary>
	public override void ItemInitialize()
	{
		Setup();
		
		TutorialItem.ConvertBackSlashNStringsToCharacters( ref instructionHeading );
		TutorialItem.ConvertBackSlashNStringsToCharacters( ref instructionBody );
		
		if ( skater == null )
		{
			skater = MainStage.instance.GetLocalPlayer().GetComponent<Skater>();
			resetFX = skater.resetFX;
		}
		
		if ( ShellManager.instance != null )
		{
			if ( ShellManager.instance.currentPage == null || ShellManager.instance.currentPage.name != "InGameHud" )
			{
				ShellManager.instance.ActivateShellScreen( "InGameHud", string.Empty );
			}
		}
		
		if ( InGameHudPage.instance != null )
		{
			InGameHudPage.instance.ShowHud();
		}
		
		if ( skater.tracker != null )
		{ 	// hmm, tracker uses its own state machine to determine whether or not to punish, this is kind of bad
			skater.tracker.ResetForChallenge();
		}
		
		// overwrite the spawn point objects that the stage provides
		stage.spawnPointObject = initialSpawnPoint;
		stage.spawnPointObjects = subsequentSpawnPoints;
		stage.SortSpawnPoints();
		
		// put the skater in the stage and make sure clients know about this
		skater.Teleport( initialSpawnPoint );
		
		// The skater stays paused and not ready until the countdown ends.
		skater.ready = false;
		skater.lState = Skater.Loco.StartRun;
		skater.paused = true;
		
		for ( int i = 0; i < fx.Count; i++ )
		{
			ScreenEffect.DestroyEffect( fx[i] );
		}
		fx.Clear();
		
		resetFX.Deactivate();
		awaitingActivation = true;
		awaitingCountdown = false;
		awaitingGo = false;
		awaitingFailure = false;
		timer = TutorialItem.ACTIVATION_DELAY;
	}
	
	public override void ItemUpdate()
	{
		// The base update runs every frame, before the active and complete check.
		base.ItemUpdate();
		if ( !IsItemActive() || IsItemComplete() )
		{
			return;
		}
		
		timer -= PersistentData.instance.GetDeltaVisualTime();
		
		// Order: 1s activation delay, instructionTime, countdown effect, then GO and the run
		// itself.
		if ( awaitingActivation )
		{
			if ( timer <= 0f )
			{
				Activate();
			}
		}
		else if ( awaitingCountdown )
		{
			if ( timer <= 0f )
			{
				for ( int i = 0; i < fx.Count; i++ )
				{
					ScreenEffect.DestroyEffect( fx[i] );
				}
				fx.Clear();
				
				countdownEffect = ScreenEffect.CreateEffect( "UI_321" );
				awaitingCountdown = false;
				awaitingGo = true;
			}
		}
		else if ( awaitingGo )
		{
			// The countdown counts as finished once its object is destroyed or deactivated.
			if ( countdownEffect == null || !countdownEffect.gameObject.active )
			{
				countdownEffect = null;
				awaitingGo = false;
				ScreenEffect.CreateEffect( "UI_GO" );
				runStarted = true;
				skater.paused = false;
				skater.ready = true;
				runTimer = runTime;
			}
		}
		else if ( awaitingFailure )
		{
			if ( timer <= 0f )
			{
				resetFX.Deactivate();
				ItemInitialize();
			}
		}
	}
	
	protected override void OverrideMedal()
	{
		// Every tutorial run is awarded gold.
		MainStage.instance.medal = Medal.Gold;
	}
	
	private void Activate()
	{
		awaitingActivation = false;
		awaitingCountdown = true;
		
		for ( int i = 0; i < instructionFX.Length; i++ )
		{
			fx.Add( ScreenEffect.CreateEffect( instructionFX[i] ) );
		}
		
		// Teleports to the restart point nearest the skater, chosen from the points set in
		// ItemInitialize.
		Transform closestSpawn = MainStage.instance.GetBestRestartPoint( skater.myTransform.position );
		skater.Teleport( closestSpawn );
		skater.lState = Skater.Loco.StartRun;
		skater.paused = true;
		skater.ready = false;

		timer = instructionTime;
	}
	
	public override void Failure()
	{
		// Ends the run and waits 1.5s with the failure effect showing, then ItemUpdate
		// re-initialises.
		runStarted = false;
		awaitingFailure = true;
		timer = TutorialItem.FAILURE_MESSAGE_TIME;
		if ( resetFX != null )
		{
			resetFX.Activate( ResetFXTypes.TutorialFailure );
		}
	}
}
