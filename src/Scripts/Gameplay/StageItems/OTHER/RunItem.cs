using UnityEngine;

[AddComponentMenu ("Gameplay/Run Item")]
[RequireComponent (typeof(BoxCollider))]

public class RunItem : StageItem
{	 
	/// <summary>
	/// Seconds on the clock at run start. Setup copies this into runTimer, so a change only takes
	/// effect on the next Setup.
	/// </summary>
	public float runTime = 30.0f;
	/// <summary>
	/// Thresholds are tested against finalScore gold first, so they should rise from bronze to
	/// gold. A score below bronzeMedalThreshold earns no medal and fails the run.
	/// </summary>
	public int bronzeMedalThreshold = 0;
	public int silverMedalThreshold = 100;
	public int goldMedalThreshold = 200;
	
	protected bool runStarted = false;
	protected BoxCollider trigger = null;
	protected float runTimer = 0.0f;
	
	// defaulting to all trick multiplied. I think points/second scales best with the game (based on score as a value)
	protected float timeLeftScoreBonusMultiplier = 112.0f;	//	points per second

	/// <summary>
	/// Setup resets the timer, and clearing triggered lets OnTriggerUpdate end the run again.
	/// </summary>
	public override void ItemInitialize()
	{
		Setup();

		runStarted = true;	// runs always start when the skater does
		triggered = false;
	}

	public virtual void Setup()
	{
		runTimer = runTime;
		if (trigger == null)
		{
			trigger = GetComponent<BoxCollider>();
		}
		
		trigger.isTrigger = true;
		gameObject.layer = LayerMask.NameToLayer("SkaterTrigger");
		
		// Set the current run item on the persisten data so in game powerup buttons trigger the correct animations
		if (PersistentData.instance != null) PersistentData.instance.currentRunItem = this;
	}

	bool triggered;
	
	/// <summary>
	/// Polled each frame. It keeps retrying OnTriggerEnter until one call gets past the guards and
	/// sets triggered.
	/// </summary>
	public void OnTriggerUpdate()
	{
		if (!triggered)
		{
			OnTriggerEnter();
		}
	}
	
	public void OnTriggerEnter()
	{
		if (IsItemActive() == false || IsItemComplete() == true || runStarted == false)
		{
			return ;
		}
		
		GameObject skaterGo = MainStage.instance.GetLocalPlayer();
		if (skaterGo == null)
		{
			Util.DebugLogError("catastrophic issue");
			return ;
		}
		
		Skater skater = skaterGo.GetComponent<Skater>();
		// Any open combo is closed before the total is read below.
		if (skater.tracker.comboState == TrickTracker.ComboState.Active)
		{
			skater.tracker.CloseCombo();
		}
		
		triggered = true;
		
		// Scoring only happens with time left. At zero the outcome is left to ItemUpdate.
		if (runTimer > 0.0f)
		{
			int gotScore = 0;
			if (skaterGo != null && skater.tracker != null)
			{
				gotScore = skater.tracker.GetTotalScore();
			}		
			
			// force a score display update before we capture the score (something occasionally messes up otherwise)
			if (InGameHudPage.instance != null)
			{
				InGameHudPage.instance.EndRunForceScoreUpdate();
			}
			
			ResultsScreenPage.score = gotScore;
			ResultsScreenPage.timeLeft = runTimer;
			// Example: 12.5 s left at 112 points per second gives a 1400 bonus, and with 500 trick
			// points finalScore is 1900.
			ResultsScreenPage.timeBonus = runTimer * timeLeftScoreBonusMultiplier;
			ResultsScreenPage.finalScore = gotScore + ResultsScreenPage.timeBonus;
			
			// invalidate the potential results as yet
			MainStage.instance.medal = Medal.None;
			ResultsScreenPage.coldCashReward = 0;
			

			Util.DebugLog("final score : "+ResultsScreenPage.finalScore+" bronze "+bronzeMedalThreshold);
			// gold first as it's the highest target
			if (ResultsScreenPage.finalScore >= goldMedalThreshold)
			{
				MainStage.instance.medal = Medal.Gold;
				if (MountainSelectPage.selectedLevelData != null) 
				{
					ResultsScreenPage.coldCashReward = MountainSelectPage.selectedLevelData.goldCashReward;
				}
			}
			else if (ResultsScreenPage.finalScore >= silverMedalThreshold)
			{
				MainStage.instance.medal = Medal.Silver;
				if (MountainSelectPage.selectedLevelData != null) 
				{
					ResultsScreenPage.coldCashReward = MountainSelectPage.selectedLevelData.silverCashReward;
				}
			}
			else if (ResultsScreenPage.finalScore >= bronzeMedalThreshold)
			{
				MainStage.instance.medal = Medal.Bronze;
				if (MountainSelectPage.selectedLevelData != null) 
				{
					ResultsScreenPage.coldCashReward = MountainSelectPage.selectedLevelData.bronzeCashReward;
				}
			}
			
			// Cash is credited before OverrideMedal runs, so a medal changed there does not alter
			// the money already added.
			SaveDataInterface.curSaveData.money += ResultsScreenPage.coldCashReward;
			OverrideMedal();
			
			if (MainStage.instance.medal != Medal.None)
			{
				MainStage.instance.completionStatus = LevelCompletionStatus.Victory;
			}
			else
			{
				MainStage.instance.completionStatus = LevelCompletionStatus.Failure;
				MainStage.instance.failureReason = FailureReason.Sucking;
			}
			
			ItemComplete();
		}
	}
	
	protected virtual void OverrideMedal()
	{
		// subclasses may override
	}
	

	public void AddTimeBonus(float bonus)
	{
		runTimer += bonus;
	}
	
	public int GetRunTimer()
	{
		// Rounds up, so 0.2 s left reads as 1.
		return Mathf.CeilToInt(runTimer);
	}
	
	public override void ItemUpdate()
	{
		if (IsItemActive() == false || IsItemComplete() == true || runStarted == false)
		{
			return ;
		}
		
		runTimer -= PersistentData.instance.GetDeltaVisualTime();
		
		// At zero during any combo state other than Inactive, the clock is held at 0 and failure
		// is retried every frame until the combo ends.
		if (runTimer <= 0.0f)
		{
			if( MainStage.instance.myPlayerActor != null ) {
				Skater skaterComponentVariable = (Skater)MainStage.instance.myPlayerActor.GetComponent(typeof(Skater));
				if(skaterComponentVariable.tracker.comboState != TrickTracker.ComboState.Inactive ){
					runTimer = 0.0f;	// don't allow fail to occur if in the middle of a combo.
					Util.DebugLog("Can't fail because we are in combo!");
					return;
				}
			}
			Failure();
		}
	}
	
	public virtual void Failure()
	{
		MainStage.instance.completionStatus = LevelCompletionStatus.Failure;
		MainStage.instance.failureReason = FailureReason.OutOfTime;
		
		ItemComplete();
	}
}
