/*
 * Runs a level as a sequence of sub-stages, plus stage items that must be completed. Start
 * activates once, begins the first sub-stage and spawns the player. Update waits five frames
 * before hiding the loading screen, then advances stage time. On the first active frame it begins
 * every item. Once the sub-stages are finished and the required level-wide items are complete, it
 * ends them and shows the results screen. Sub-stages advance through StartNextStageRPC, which ends
 * the previous sub-stage and its linked items before beginning the next.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Gameplay/Main Stage")]
public class MainStage : Stage
{
    public static MainStage instance { get { return Singleton<MainStage>.instance; } }

	/// <summary>
	/// -1 before the first sub-stage; equals stages.Count once all sub-stages have run.
	/// </summary>
	internal int currentStage = -1;
	public bool isProfiling = false;

	public bool addPreStages = true;
	public bool addPostStages = true;

	public AudioClip LevelCompleteMusic;
	public AudioClip LevelCompleteVoice;

    internal LevelCompletionStatus completionStatus = LevelCompletionStatus.Unknown;
	internal Medal medal = Medal.None;
	internal FailureReason failureReason = FailureReason.None;


    private bool hideLoadingScreen = true;

    private GameObject MasterSoundController;

    private GameObject myPlayer;
    internal ActorBase myPlayerActor;
    internal TrickTracker myTracker;

    public bool useMainStageSpawn = false;
    private bool hasSpawned = false;

    private bool areStagesComplete = false;

    private float stageDeltaTime = 0f;
    private float stageStartTime = 0f;

    public string[] extraFlags;

    internal Dictionary<string, Transform> spawnPointList;

    private float initialLoadProgress = 0;
    private int loadingScreenHideDelayFrames = 0;
    
    public override void Start()
    {
        base.Start();

        if (PersistentData.instance != null)
        {
            StartStage(this);
        }

        // Audio and preference setup runs on every Start call, before the activation guard.
        AudioListener.volume = PlayerPrefs.GetFloat("SFX Volume", 1.0f);
        AudioListener.pause = false;

        PlayerPrefs.SetInt("AttemptingToLoadGame", 0);

        if (isActivated)
        {
            return;
        }

        isActivated = true;

        StartNextStage();

        Transform spawn_point = GetInitialSpawnPoint();

	    // The offset index starts at 0, and offset 0 is zero, so the player lands exactly on the
	    // spawn point.
	    int i = 0;

	    SpawnPlayer (
		    spawn_point.position + GetSpawnOffset(i++), 
		    spawn_point.rotation, 
		    false);
    }

    void Update()
    {
        if (!isActivated || IsStageComplete())
        {
            return;
        }

        // The early return also keeps stage time from advancing during the five delay frames.
        if (hideLoadingScreen)
        {
            loadingScreenHideDelayFrames++;
            if (loadingScreenHideDelayFrames >= 5)
            {
                hideLoadingScreen = false;
                if (ShellManager.instance.currentPage != InGameHudPage.instance)
                {
                    ShellManager.instance.DeactivateShellScreen();
                }
            }
            else
            {
                return;
            }
        }

        // Stage time uses the visual delta from PersistentData rather than the engine delta, so it
        // follows that class's time scaling.
        stageTime += PersistentData.instance.GetDeltaVisualTime();

        float stageActiveTime = stageTime + stageDeltaTime;

        if (isActive)
        {
            // Only required items not tied to a sub-stage are counted here. With none, 0 equals 0
            // and the level completes as soon as the sub-stages are done.
            int reqd_stageItems = 0;
            int comp_stageItems = 0;

            for (int stage_item_index = 0; stage_item_index < stageItems.Count; stage_item_index++)
            {
                StageItem item = stageItems[stage_item_index];
                
                if (item.isRequired && item.deactivateWithStage == null)
                {
                    reqd_stageItems++;

                    if (item.IsItemComplete())
                    {
                        comp_stageItems++;
                    }
                }
            }

            if (areStagesComplete || !hasStages)
            {
                if (reqd_stageItems == comp_stageItems)
                {
                    for (int i = 0; i < stageItems.Count; i++)
                    {
                        StageItem item = stageItems[i];
                        item.ItemEnd(stageActiveTime);
                    }

                    // A status set elsewhere, such as a failure, is kept; Victory is only the
                    // default.
                    if (completionStatus == LevelCompletionStatus.Unknown)
                    {
                        completionStatus = LevelCompletionStatus.Victory;
                    }

                    LevelComplete();
                }
            }
        }
        else
        {
            // Items are begun on the first active frame, so completion is first checked on the
            // next frame.
            isActive = true;

            for (int stage_item_index = 0; stage_item_index < stageItems.Count; stage_item_index++)
            {
                StageItem item = stageItems[stage_item_index];
                item.ItemBegin(this, stageActiveTime);
            }
        }

        // Advancing the sub-stage is checked every frame, after the item logic.
        if (currentStage >= 0 && currentStage < stages.Count && stages[currentStage].IsStageComplete())
        {
            StartNextStage();
        }
    }

    private void StartNextStage()
    {
        // stageDeltaTime is subtracted so any carried-over time counts as already elapsed.
        stageStartTime = Time.time - stageDeltaTime;

	    if (!hasStages)
		    return;

	    int last_stage = currentStage;

	    StartNextStageRPC(
		    currentStage + 1,
		    last_stage);
    }

    [RPC]
    void StartNextStageRPC(int nextStage, int lastStage)
    {
        // Items linked to the finishing sub-stage are ended with it; level-wide items keep
        // running.
        if (lastStage >= 0)
        {
             stages[lastStage].StageEnd(0);

            foreach (StageItem stageItem in stageItems)
            {
			     if (stageItem.deactivateWithStage != null && stageItem.deactivateWithStage == stages[lastStage])
			     {
			         stageItem.ItemEnd(0);
			     }
            }
        }

	    // Level geometry is hidden only when a next sub-stage exists to show its own.
	    if (nextStage < stages.Count)
	    {
            HideGeometry();
	    }

        // The level's own StageBegin runs only when starting from before the first sub-stage.
        if (lastStage == -1)
        {
            StageBegin(stageDeltaTime);
        }

        currentStage = nextStage;

        if (currentStage < stages.Count)
        {
            stages[currentStage].StageBegin(stageDeltaTime);
            stages[currentStage].ShowGeometry();
        }
        else
        {
            // Running past the last sub-stage sets the flag that lets Update finish the level.
            // SkipToStage with an index at or past the count does the same.
            areStagesComplete = true;
        }

        // The carried-over time is used once, then cleared.
        if (stageDeltaTime > 0f)
        {
            stageDeltaTime = 0f;
        }
    }

    private void LevelComplete()
    {
        Util.DebugLog("level complete (" + completionStatus + ":" + medal + ")");

        isComplete = true;
	    
        // HUD pages are unloaded before the results screen opens, in its success or failed state.
        ShellManager.instance.UnloadPages(ShellPageType.HudPage);

        if (completionStatus == LevelCompletionStatus.Victory)
        {
            ShellManager.instance.ActivateShellScreen("ResultsScreen", "SuccessState");
        }
        else
        {
            ShellManager.instance.ActivateShellScreen("ResultsScreen", "FailedState");
        }
    }

    [RPC]
    void SpawnPlayer(Vector3 location, Quaternion rotation, bool inputDisabled)
    {
        // Any existing player is destroyed, so only one spawned player exists at a time.
        hasSpawned = true;

        if (myPlayer != null)
        {
		    Util.DebugLog ("destroy old player");

            Destroy(myPlayer);
        }

        Transform prefab = AssetManager.instance.GetPrefab("skaterman");

        object obj = Instantiate(prefab, location, rotation);

        Transform newPlayerTransform = (Transform)obj;
        Skater skater = (Skater)newPlayerTransform.GetComponent(typeof(Skater));

        // The skater is teleported to the initial spawn point of the current sub-stage, whatever
        // location was passed in.
        skater.Teleport(GetInitialSpawnPoint());

        // DirectCameraControl receives this through its SetTarget method.
        Camera.main.SendMessage("SetTarget", newPlayerTransform);

        myPlayer = newPlayerTransform.gameObject;

        myPlayerActor = myPlayer.GetComponent<ActorBase>();

        myTracker = myPlayer.GetComponent<TrickTracker>();

        if (PersistentData.instance == null)
        {
            Util.DebugLog("PersistentData.instance is null");
        }

        if (UILoader.instance != null)
        {
            UILoader.instance.SetPlayer(myPlayer);
        }

        ActorStats myStats = myPlayer.GetComponent<ActorStats>();

        // Tricks, board and character from the current save data go into PersistentData before the
        // stats are built from its inventory.
        if (myStats != null && PersistentData.instance != null)
        {
		    PersistentData.instance.SetTricks(SaveDataInterface.curSaveData.purchasedTricks.ToArray ());
		    PersistentData.instance.SetBoard(SaveDataInterface.curSaveData.selectedBoard);
		    PersistentData.instance.SetInventoryFromBuild(SaveDataInterface.curSaveData.selectedCharacter);

            Inventory[] loadout = PersistentData.instance.GetInventory();

            myStats.SetupFromInventory(0, loadout, false);
        }
        else if (myStats != null)
        {
            Util.DebugLogError("PersistentData instance not found");
        }
        else
        {
            Util.DebugLogError("myStats is null");
	    }


	    // Lowers the player's input enable count instead of changing a flag.
	    if (inputDisabled)
	    {
	        PlayerInput playerInput = myPlayerActor.GetComponent<PlayerInput>();
		    playerInput.DecreaseInputEnable();
	    }

	    TrainingManager.EnterGameplay ();
    }

	public static Vector3 GetSpawnOffset(int i)
	{
		return GetSpawnOffset(1.5f, i);
	}
	
	/// <summary>
	/// Slot 0 is the centre. Later slots sit on rings of five, and each ring is one radius further
	/// out.
	/// </summary>
	public static Vector3 GetSpawnOffset(float radius, int i)
	{
		if (i == 0)
		{
			return new Vector3(0.0f, 0.0f, 0.0f);
		}

		// because the first slot goes to where spawn is
		i--;

		// 5 per ring
		int j = 5;

		// Example: i = 7 becomes 6, which gives ring 1 at radius 3 and an angle of 432 degrees,
		// the same as 72. The result is about (2.85, 0, 0.93).
		return (radius * (((i / j) + 1)) * new Vector3(Mathf.Sin((i * (360f / (float)j)) * Mathf.Deg2Rad), 0.0f, Mathf.Cos((i * (360f / (float)j)) * Mathf.Deg2Rad)));
	}

	public Transform GetInitialSpawnPoint()
	{
		if (hasStages && currentStage > -1 && currentStage < stages.Count)
		{
			return stages[currentStage].spawnPointObject;
		}

        return spawnPointObject;
    }

    public override Transform GetBestRestartPoint(Vector3 skater_pos)
    {
        if (currentStage < 0 || currentStage >= stages.Count)
        {
            return GetCurrentSpawnPoint();
        }

        return stages[currentStage].GetBestRestartPoint(skater_pos);
    }

    public Transform GetCurrentSpawnPoint()
	{
		Transform spawn = 
			GetInitialSpawnPoint();

		// A valid current sub-stage overrides the initial point with its contextual spawn point.
		if (hasStages && currentStage > -1 && currentStage < stages.Count)
		{		
			spawn = stages[currentStage].GetContextualSpawnPoint();
		}
		
		return spawn;
	}

	public Transform GetSpawnPoint(int stageIdx)
	{
		if (stages.Count > 0 && stageIdx < stages.Count && stageIdx >= 0)
		{
			return stages[stageIdx].GetSpawnPoint();
		}

		// Out-of-range indices fall back to the parameterless overload.
		return GetSpawnPoint();
	}
	
	public int GetCurrentStageIdx()
	{
		return IsStageComplete() ? -1 : currentStage;
	}
	
	public string GetStageName(int idx)
	{
		if (idx < stages.Count)
		{
			return stages[idx].name;
		}	
		return string.Empty;
    }

    public void RestartMission()
    {
        RestartStage();
    }

    public void RestartStage()
    {
        // The existing player is teleported rather than respawned, and stage items are not reset.
        Transform initial_spawn = GetCurrentSpawnPoint();

        if (myPlayer != null)
        {
            Skater s = myPlayer.GetComponent<Skater>();
            if (s != null)
            {
                s.Teleport(initial_spawn);
            }
        }

        //reset gate triggers
        BonusGate[] gates = (BonusGate[])FindObjectsOfType(typeof(BonusGate));
        for (int i = 0; i < gates.Length; i++)
        {
            // Clearing the flag lets every gate pay out again after the restart.
            gates[i].triggered = false;
        }
    }

    public void SkipToStage(int stageIdx)
    {
        SkipToStage(stageIdx, true);
    }
    
    public void SkipToStage(int stageIdx, bool doRespawn)
    {
		// The current sub-stage is ended and the chosen one begun directly, skipping any in
		// between.
		StartNextStageRPC(stageIdx, currentStage);

		if (doRespawn)
		{
			Transform spawn_point = GetSpawnPoint(stageIdx);
			RespawnAll(spawn_point);
		}
    }
    
    public void RespawnAll(Transform loc)
    {
	    int i = 0;
	    SpawnPlayer(loc.position + GetSpawnOffset(i++), loc.rotation, false);
    }

    public bool IsLevelComplete()
    {
        return IsStageComplete();
    }

    public int GetNumRequiredItems(Stage stage)
    {
        int count = 0;

        // Passing null counts the level-wide required items.
        foreach (StageItem stageItem in stageItems)
        {
            if (stageItem.deactivateWithStage == stage && stageItem.isRequired)
            {
                count++;
            }
        }

        return count;
    }

    public int GetNumRequiredItemsComplete(Stage stage)
    {
        int count = 0;

        for (int i = 0; i < stageItems.Count; i++)
        {
            StageItem item = stageItems[i];

            if (item.deactivateWithStage == stage && item.isRequired && item.IsItemComplete())
            {
                count++;
            }
        }

        return count;
    }

    public GameObject GetLocalPlayer()
    {
        return myPlayer;
    }

    internal float GetStageProgress(int stage)
    {
        return 0.5f;
    }
}
