using UnityEngine;

using System.Collections.Generic;


/// <summary>
/// Base stage item. It is begun by its stage, waits for prerequisites and activationDelay, then
/// runs ItemUpdate every frame until it is ended.
/// </summary>
public class StageItem : MonoBehaviour
{
	public float activationDelay = 0; 			// seconds(from start of stage?) before the item is activated
	public bool isRequired = true; 				// whether this item needs to be successfully activated to complete the stage
	public bool isRequiredIfActivated = false; 	// if attached with a previous item, is the other required (after both complete)
	public bool isFailCondition = false; 		// if attached with a previous item, is that item a fail condition that requires respawn
	public Stage deactivateWithStage = null; 	// whether we deactivate with a specific stage, not with the stage we're activated in
    public List<StageItem> prerequisiteItems = new List<StageItem>(); // items that need to be true before we're actually activated

    protected float itemBeginTime = -1;			// time in seconds since game began
    protected float itemEndTime = -1;			// time in seconds since game began
	internal Stage stage;						// reference to the parent stage

	protected SoundInfo startSoundInfo = null;
	protected SoundInfo loopSoundInfo = null;
	protected SoundInfo endSoundInfo = null;
	protected bool autoTriggerSounds = true;
	protected SoundManager soundManager = null;
	
	bool isItemActive = false;						// if item is able to be triggered by player
	private bool isItemComplete = false;			// completed / turned off
	protected float itemTime;						// time since activation
	private bool isActivated = false;				// whether this item has been activated yet
	private bool isItemInitialized = true;
	
	
	// call this when the wrapping stage is starting(), do not call the stage's Start()
	public virtual void ItemBegin(Stage stage, float time)
	{
		itemBeginTime = time;
		this.stage = stage;
		soundManager = SoundManager.instance;

		// Grab any start, loop or end sounds from our object
		SoundInfo[] sounds = GetComponents<SoundInfo>();
		foreach (SoundInfo snd in sounds)
		{
			switch (snd.soundType)
			{
				case SoundInfoTypeEnum.Start:
					startSoundInfo = snd;
					break;
				case SoundInfoTypeEnum.Loop:
					loopSoundInfo = snd;
					break;
				case SoundInfoTypeEnum.End:
					endSoundInfo = snd;
					break;
			}
		}
		isActivated = true;	
	}
	
	public virtual void ItemEnd(float time)
	{
		if (soundManager != null && autoTriggerSounds)
		{
			soundManager.RemoveSound(startSoundInfo);
			soundManager.RemoveSound(loopSoundInfo);
			soundManager.RemoveSound(endSoundInfo);
		}
		itemEndTime = time;		
		ItemCleanup();
		// Clearing both flags stops Update from timing or updating until ItemBegin runs again;
		// isItemComplete stays set.
		isActivated = false;
        isItemActive = false;
	}

    public virtual void ItemInitialize()
    {
    }

	public virtual void ItemCleanup()
	{
		// called from stage when called ItemEnd
	}

	
	public void ItemToggleActivation()
	{
		isItemActive = !isItemActive;
	}
	
	public virtual void Update()
	{
        int completeCount = 0;
        for (int i = 0; i < prerequisiteItems.Count; i++)
        {
            StageItem item = prerequisiteItems[i];
            if (item != null)
            {
                // Implies it's required, but the second is really confusing.
                if (
                    item.IsItemComplete() && item.isRequired                                                                                       // ALWAYS completed
                    || item.IsItemComplete() && item.isRequiredIfActivated && item.IsItemActivated()                                               // Item completed if "isRequired" is true (example: spine quest)
                    || item.isRequiredIfActivated && !item.IsItemActivated()                                                                       // Ensures the "isRequiredIfActivated" is ALWAYS true if not activated (example: Long Shredder Item 013)
                    )
                {
                    
                    completeCount++;
                }
            }
        }
        
        // Every entry must count, and a null entry never does, so a null in the list keeps this
        // item from ever activating.
        if (!isActivated || completeCount < prerequisiteItems.Count)
		{
            return;
        }
		
		// itemTime grows only while prerequisites are met, so the delay runs from then. Example:
		// met 5s after begin with activationDelay 2 gives activation at 7s.
		itemTime += PersistentData.instance.GetDeltaVisualTime();
		
		// This branch runs once. The activating frame skips ItemUpdate, and later frames take the
		// else branch.
		if (itemTime >= activationDelay && !IsItemActive())
		{
			isItemActive = true;
			// Example: itemBeginTime 10 with activationDelay 3 becomes 7.
			itemBeginTime -= activationDelay; // Reset to the absolute time (start of the level).
            isItemInitialized = true;
			// we trigger the start sound when a delay occurs
			if (soundManager != null && autoTriggerSounds)
			{
				// Both sounds are added when either one exists, so AddSound can be passed a null.
				if (startSoundInfo != null || loopSoundInfo)
				{
					soundManager.AddSound(startSoundInfo);	
					soundManager.AddSound(loopSoundInfo);
				}
			}
			Toggler t = GetComponent<Toggler>();
			if (t != null)
			{
				t.ToggleStart();
			}
            // We separated the Initialize into its own function so classes overriding IsActivated can differentiate between the start
            // where we want to do something express, which is Initialize, and the continuous stack which is Start() and OnActivate()
            ItemInitialize();
		}
		else
		{
            if (IsItemActive())
            {
			    ItemUpdate();
            }
		}
	}
	
	public virtual void ItemUpdate()
	{
		// default item has no behavior
	}
	
	public void ItemComplete()
	{
		ItemCompleteRPC();
	}

    [RPC]
    void ItemCompleteRPC()
    {

        // The guard makes child queuing, ToggleEnd and the end sound happen only once.
        if (!IsItemComplete())
        {
            // we add the sub items into the list so they become part of this... do nothing if there are no items
            foreach (Transform t in transform)
            {
                StageItem item = t.GetComponent<StageItem>();
                if (item != null)
                {
                    // Only direct children are queued. stage is set by ItemBegin, so completing
                    // before that throws here.
                    stage.DelayedAddItem(item);
                }
            }

            Toggler tog = GetComponent<Toggler>();
            if (tog != null)
            {
                tog.ToggleEnd();
            }

            if (soundManager != null && autoTriggerSounds)
            {
                soundManager.RemoveSound(loopSoundInfo);
                soundManager.AddSound(endSoundInfo);
            }
            isItemComplete = true;
        }
    }

    public void DebugLog(string str)
	{
		DebugLog(string.Empty, str);
	}
	
	public void DebugLog(string objName, string str)
	{
		// An empty objName logs for every item; otherwise only the item with that name logs.
		if (objName == string.Empty || this.name == objName)
		{
			string stageName = stage != null ? stage.name + " -> " : string.Empty;
			string myName = stageName + name + ": ";
			Util.DebugLog(myName + str);
		}
	}

    public void DebugError(string error)
    {
        DebugError(this, error);
    }

    public static void DebugError(MonoBehaviour it, string error)
    {
        Util.DebugLogError("Error: " + it.GetType() + " (" + GetHeirarchyString(it.transform) + ") " + error);
    }

    static string GetHeirarchyString(Transform t)
    {
        return GetHeirarchyString(t, t.name);
    }
    /// <summary>
    /// Walks up the parents to build "Root-&gt;Parent-&gt;Item". With no MainStage instance, only
    /// the item's own name is returned.
    /// </summary>
    static string GetHeirarchyString(Transform t, string str)
    {
        if (t == null)
        {
            return str;
        }
        if (MainStage.instance == null || t.parent == null)
        {
            return str;
        }
        return GetHeirarchyString(t.parent, t.parent.name + "->" + str);
    }
	
	public bool IsItemActivated()
	{
		return isActivated;	
	}
	
	public bool IsItemActive()
	{
		return isItemActive;	
	}

    public bool IsItemInitialized()
    {
        return isItemInitialized;
    }

	public bool IsItemComplete()
	{
		return isItemComplete;	
	}
	
	public void SetItemTime(float time)
	{
		itemTime = time;
	}
	
	public MainStage GetMainStage()
	{
		return stage.GetMainStage();	
	}

    public SoundInfo[] GetSoundInfosByType(SoundInfoTypeEnum type)
    {
        return GetSoundInfosByType(transform, type);
    }

    /// <summary>
    /// Unlike ItemBegin, this returns every SoundInfo of the type, and an empty array when there
    /// are none.
    /// </summary>
    public static SoundInfo[] GetSoundInfosByType(Transform t, SoundInfoTypeEnum type)
    {
        SoundInfo[] sounds = t.GetComponents<SoundInfo>();
        List<SoundInfo> output = new List<SoundInfo>();

        foreach (SoundInfo snd in sounds)
        {
            if (snd.soundType == type)
            {
                output.Add(snd);
            }
        }
        return output.ToArray();
    }
}
