/*
 * Plays out the end of a run once MainStage already holds its result. ItemInitialize turns off the
 * shell screen and persistent menu, raises one outcome flag on the skater the main camera follows,
 * sends a Victory or Failure analytics event and plays a completion sound. ItemUpdate then steps a
 * two-state sequence: after half a second of visual time it spawns an outcome banner, and once
 * that banner is gone it pauses the game for the end of run and completes the item.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu ("Gameplay/Run End Item")]
public class RunEndItem : StageItem
{
	private ScreenEffect screenEffect;
	private float stateTimer;
	private RunEndState state;
	private RunEndState nextState;
	
	/// <summary>
	/// Reused by both events and cleared before each fill, since Dictionary.Add throws on a key
	/// that is already present.
	/// </summary>
	Dictionary<string, string> completionData = new Dictionary<string, string>();

	public override void ItemInitialize()
	{
		ShellManager.instance.DeactivateShellScreen();
		UIMobilePersistentMenu.SetState(PersistentMenuState.Off);
		
		// The skater is reached through the camera's follow target, so the main camera needs a
		// SkaterCam whose target carries a Skater.
		SkaterCam skcam = (SkaterCam)Camera.main.GetComponent(typeof(SkaterCam));
		Skater sk = (Skater)skcam.target.GetComponent(typeof(Skater));
		if (sk.resetFX !=null) sk.resetFX.ClearFX();
		
		/// hacky place to put this, but putting here is good becaues we have the right skater etc.
		Util.DebugLog("completion status: " + MainStage.instance.completionStatus );
		// Any other status matches neither branch, so no flag or event is sent, but the state
		// sequence below still starts.
		if(MainStage.instance.completionStatus == LevelCompletionStatus.Victory)	{
			// get the result
			switch (MainStage.instance.medal){
			case Medal.Gold:sk.iGold = true;
				break;
			case Medal.Silver:sk.iSilver = true;
				break;
			case Medal.Bronze:sk.iBronze = true;
				break;
			}

			// Analytics
			completionData.Clear();
			
			if(MountainSelectPage.selectedLevelData != null && MountainSelectPage.selectedLevelData.name != null)
				completionData.Add("Run", MountainSelectPage.selectedLevelData.name);
			else
				completionData.Add("Run", "null");
				
			completionData.Add("Medal",MainStage.instance.medal.ToString());
			completionData.Add("Score", Analytics.FiveBucketRange(sk.tracker.GetTotalScore(), 500000));
			completionData.Add("TimeRemaining", Analytics.FiveBucketRange(ResultsScreenPage.timeLeft, 120.0f));
			
			Analytics.Event("Victory", completionData);
			
		}
		else if(MainStage.instance.completionStatus == LevelCompletionStatus.Failure)	{
			// get the reason
			switch (MainStage.instance.failureReason){
			// OutOfTime falls through to Sucking, so both set iFail; OutOfBounds sets iBail
			// instead.
			case FailureReason.OutOfTime:
			case FailureReason.Sucking:sk.iFail = true;
				break;
			case FailureReason.OutOfBounds:sk.iBail = true;
				break;
			}
			
			// Analytics
			completionData.Clear();
		
			if (MountainSelectPage.selectedLevelData != null && MountainSelectPage.selectedLevelData.name != null)
				completionData.Add("Run", MountainSelectPage.selectedLevelData.name);
			else
				completionData.Add("Run", "null");
				
			completionData.Add("FailReason",MainStage.instance.failureReason.ToString());
			completionData.Add("Score", Analytics.FiveBucketRange(sk.tracker.GetTotalScore(), 500000));
			completionData.Add("TimeRemaining", Analytics.FiveBucketRange(ResultsScreenPage.timeLeft, 120.0f));
			
			Analytics.Event("Failure", completionData);
		}
		
		
		// sound
		if (SoundManager.instance != null && UISounds.instance != null)
		{
			UISounds.instance.PlayUISound(UISounds.instance.challengeComplete);
		}
		
		
		nextState = RunEndState.DelayResultsFX;


	}
	
	public override void ItemUpdate()
	{
		if (IsItemActive() == false || IsItemComplete() == true)
		{
			return ;
		}
		
		// A queued state takes effect at the top of the next update and resets stateTimer, so each
		// state measures its delay from zero.
		if (state != nextState)
		{
			stateTimer = 0.0f;
			state = nextState;
		}
		
		stateTimer += PersistentData.instance.GetDeltaVisualTime();
		
		switch (state)
		{
			case RunEndState.DelayResultsFX:
			{
				if (stateTimer > 0.5f)
				{
					// An OutOfBounds failure matches no branch and leaves screenEffect null, so
					// DelayResultsScreen ends the run on its first update.
					if (MainStage.instance.completionStatus == LevelCompletionStatus.Victory)	
					{
						
						screenEffect = ScreenEffect.CreateEffect("UI_RunComplete");
					}
					else if (MainStage.instance.failureReason==FailureReason.OutOfTime)
					{
						screenEffect = ScreenEffect.CreateEffect("UI_TimeExpired");
					}
					else if (MainStage.instance.failureReason==FailureReason.Sucking)
					{
						screenEffect = ScreenEffect.CreateEffect("UI_RunComplete");
					}
					
					
					nextState = RunEndState.DelayResultsScreen;
				}
				
				break;
			}
			case RunEndState.DelayResultsScreen:
			{
				// A null effect, or one whose object has gone inactive, counts as finished.
				if (screenEffect == null || screenEffect.gameObject.active == false)
				{
					PersistentData.ChangeGameState(GameState.PausedEndOfRun);
					ItemComplete();
					
				}
				
				break;
			}
		}
	}
}
