/*
 * Holds game-wide state that outlives scene loads: the static game and HUD states with their
 * previous values, the selected build, board, board skin and tricks, and the next level to load.
 * Start destroys any copy that is not the singleton instance. Initialize then loads save data,
 * builds the inventory through ItemManager, starts analytics and spawns the shell and
 * PersistentDataSpawned prefabs. The Set methods run before SetInventoryFromBuild, because that
 * call merges the board and trick entries into the final inventory. GetDeltaPhysicsTime and
 * GetDeltaVisualTime give other components a time step that stops while paused and scales with
 * magicSlowDownTimeMult.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public enum GameState
{
	Normal,
	Frozen,
	Playback,
	EndOfRun,
	Paused,
	PausedEndOfRun,
	PhotoMode,
	Active,
	PausedPlayback,
	Profile,
	/// <summary>
	/// Race and Goals share Active's value, so they compare equal to Active and cannot be told
	/// apart at runtime.
	/// </summary>
	Race = Active,
	Goals = Active
}

public enum HudState 
{
	Normal,
	Off,
	InGameMenu,
	EndOfRunTransition, 
	EndOfRun,
	Results,
	MedalEarned
}

internal class PersistentData : MonoBehaviour
{
	public const string APP_PACKAGE_NAME = "com.galrarex.summitxsnowboard.normal.tryandbuy.google.global.android.common";
	/// <summary>
	/// Compared against nextLevel to tell a return to the menu scene apart from a gameplay level.
	/// </summary>
	public const string SHELL_LEVEL_NAME = "Shell";
	
	internal int listenPort = 25022;
	
	internal static bool IS_DEMO = false;
	
	/// <summary>
	/// CHEAT
	/// </summary>
	public bool showCreditsScreen = false;
	
	public bool directCameraOverride = false;
	
	public static GameState gameState;
	public static GameState lastGameState;

	public static HudState hudState;
	public static HudState lastHudState;
	
	public bool skipTutorial = false;
	
	public static bool loadingReplay;
	
	// debug //
	internal Item upsellItem = null;
	
	internal bool ProfilePageViewed;
	
	internal double GameStartTime = 0;
		
	//usually on shell
	public bool resetInventoryToDefault = false;
	public bool tutorialComplete = false;
	internal int lastLevelPrefix = 0;

	/// <summary>
	/// Built by SetInventoryFromBuild. UpdateVisibleInventory loops over it and throws if it is
	/// still null.
	/// </summary>
	public Inventory[] inventory;
	
	/// <summary>
	/// Filtered subset of inventory, rebuilt by UpdateVisibleInventory.
	/// </summary>
	public List<Inventory> vis_inventory = new List<Inventory>();
	
	internal RunItem currentRunItem = null;
	
	public string debugLevel = string.Empty;
	public string debugProgression = string.Empty;
	public int debugArtIndex = -1;
	
	internal int nextArtIndex = -1;
	internal string nextProgression = string.Empty;
	internal string nextLevel = string.Empty;
	internal string nextLoadingScreen = string.Empty;
	
	public bool deleteSaveData;

	public bool loadStraightIntoLevel;
	public bool useDebugLevel;
	
	
	internal bool isFirstTimePlaying;
	
	public static void ChangeGameState(GameState game_state)
	{
		// The previous state is kept in lastGameState. Calling twice with the same value leaves
		// both fields equal to that value.
		lastGameState = gameState;
		gameState = game_state;
	}
	
	public static void ChangeHudState(HudState hud_state)
	{
		lastHudState = hudState;
		hudState = hud_state;
	}
	
	public static bool IsGameStatePaused()
	{
		// Only Paused and PausedEndOfRun count. PausedPlayback, PhotoMode and every other state
		// return false.
		return (gameState == GameState.Paused || gameState == GameState.PausedEndOfRun);
	}
	
	internal static PersistentData instance
	{
		get
		{
			return Singleton<PersistentData>.instance;
		}
	}
	
	private bool isInitialized;
	private bool isLateInitialized;
	
	private int demoLoadingScreenIndex = 0;
	/// <summary>
	/// Scales both delta-time methods below, where 1 is normal speed.
	/// </summary>
	public float magicSlowDownTimeMult = 1;
	
	public void LateInit()
	{
		// The flag makes repeated calls do the platform setup only once.
		if (isLateInitialized)
		{
			return;
		}
		isLateInitialized = true;
		
		HubBinding.initializeHub(1);
		HubBinding.downloadCheck(false);
		
		//you only get asked through the menu
		UIMobilePersistentMenu.askForReview = true;
		
		if (IS_DEMO == false)
		{
			// game center initialization
			if (GameCenterBinding.isGameCenterAvailable())
			{
				GameCenterBinding.authenticateLocalPlayer();
			}
		}
	}
	
	public void Initialize()
	{
		if (isInitialized)
		{
			return;
		}
		isInitialized = true;
		
		SystemIdentifier.LogSystemInfo();
		SystemIdentifier.SetupShaderLOD();

		// virgin launch //
		if (deleteSaveData && Debug.isDebugBuild == true)
		{
			SaveDataInterface.Delete();
			deleteSaveData = false;
		}
		
		Util.DebugLog("iCloud isAvailable: " + iCloudBinding.isiCloudAvailable());
		
		if (iCloudBinding.isiCloudAvailable())
		{
			Util.DebugLog("synchronizing: " + iCloudBinding.synchronize());
		}

		SaveDataInterface.Load();
		
		// Make sure we've run the migration for everything necessary to get up to date
		ProgressionInterface.Initialize();
		// Migration runs after the save load and before anything below reads curSaveData.
		ProgressionInterface.UpgradeSaveDataToCurrentVersion();
		
		// set tricks
		List<Item> tricks = ItemManager.instance.GetAllItemsOfType(CharacterSlot.Trick);
		int[] tricknums = new int[tricks.Count];
		for(int i=0; i<tricks.Count; i++)
		{
			tricknums[i] = tricks[i].item;
		}

		// Tricks and board are set before SetInventoryFromBuild because that call copies
		// theBoardInv and theTrickInvs into the inventory. The board skin is kept separately and
		// is not merged.
		SetTricks(tricknums);

		// set board skin here
		SetBoardSkin(SaveDataInterface.curSaveData.selectedSkin);
		SetBoard(SaveDataInterface.curSaveData.selectedBoard);
		
		SetInventoryFromBuild(SaveDataInterface.curSaveData.selectedCharacter);
		
		// Keeps this object and its children across scene loads.
		DontDestroyOnLoad(this);
		
		Application.targetFrameRate = 60;
		
		PersistentData.gameState = GameState.Normal;
		PersistentData.lastGameState = GameState.Normal;
		
		PersistentData.hudState = HudState.Normal;
		PersistentData.lastHudState = HudState.Normal;

		// if shell doesn't exist, spawn
		if(ShellManager.instance == null
			&& AssetManager.instance != null)
		{
			AssetManager.instance.Initialize();
			
			Transform instance = AssetManager.instance.GetPrefab("Shell Manager");
			if (instance != null)
			{
				Transform t = (Transform)Instantiate(instance, Vector3.zero, Quaternion.identity);
				// Parented under this object so the shell survives scene changes along with it.
				t.parent = this.transform;
			}
		}
		
		if (IS_DEMO)
		{
			Analytics.StartLocalyticsSession("YOUR_LOCALYTICS_DEMO_APP_KEY");
		}
		else
		{
			Analytics.StartLocalyticsSession("YOUR_LOCALYTICS_APP_KEY");
		}
		Analytics.StartFlurrySession("YOUR_FLURRY_API_KEY");
		
		if (Debug.isDebugBuild == true)
		{
			Application.RegisterLogCallback(new Application.LogCallback(Analytics.HandleLog));
		}
		
		// A missing key reads as 1, so the first launch logs the event and stores 0 for every
		// later launch.
		int isFirstTime = PlayerPrefs.GetInt("FIRST_TIME_PLAY", 1);
		
		if (isFirstTime == 1)
		{
			Analytics.Event("FIRST_TIME_PLAY");	// will log only once per installation
			PlayerPrefs.SetInt("FIRST_TIME_PLAY", 0);
		}
		
		// this will log EVERY time the game opens
		Dictionary<string, string> deviceEventParams = new Dictionary<string, string>();
		deviceEventParams.Add("iPhoneType", iPhoneSettings.generation.ToString());
		Analytics.Event("Device", deviceEventParams);
		
		if (useDebugLevel)
		{
			// The debug overrides replace any next level set before this point.
			nextArtIndex = debugArtIndex;
			nextProgression = debugProgression;
			nextLevel = debugLevel;
		}
		
		if (skipTutorial && Debug.isDebugBuild)
		{
			// Marking the starting level complete with gold in debug builds makes
			// isFirstTimePlaying false below.
			ProgressionInterface.SetLevelComplete(ProgressionInterface.GetStartingLevelData(), Medal.Gold, 12345);
		}
		
		ProgressionLevelData starting_level_data = ProgressionInterface.GetStartingLevelData();
		isFirstTimePlaying = !ProgressionInterface.IsLevelComplete(starting_level_data);
		if (isFirstTimePlaying)
		{
			// A new player is sent to the starting level.
			MountainSelectPage.selectedLevelData = starting_level_data;
		}
		
		AssetManager.instance.Initialize();
		// Spawns only when none exists yet, picking the separate low-memory prefab on low-memory
		// devices.
		if (FindObjectOfType(typeof(PersistentDataSpawned)) == false)
		{
			Transform t = null;
			if (SystemIdentifier.IsLowMemoryDevice())
			{
				t = AssetManager.instance.GetPrefab("PersistentDataSpawned3GS");
			}
			else
			{
				t = AssetManager.instance.GetPrefab("PersistentDataSpawned");
			}
			
			if (t == null)
			{
				Util.DebugLogError("couldn't spawn PersistentDataSpawned");
			}
			else
			{
				Instantiate(t, Vector3.zero, Quaternion.identity);
			}
		}
		
		if (ShellManager.instance == null)
		{
			// Unlike the shell spawned earlier, this copy is not parented under this object.
			Transform t = AssetManager.instance.GetPrefab("Shell Manager");
			if (t == null)
			{
				Util.DebugLogError("couldn't spawn Shell Manager");
			}
			else
			{
				Instantiate(t, Vector3.zero, Quaternion.identity);
			}
		}
		
		useGUILayout = false;
	}
	
	public void LoadNextLevel()
	{
		string loading_screen_page_name = "LoadingScreen";
		// Demo builds, and free-to-play saves without the full unlock, get the lite loading
		// screen.
		if (IS_DEMO || (SaveDataInterface.IsFreeToPlay() && SaveDataInterface.IsFullGameUnlocked() == false))
		{
			loading_screen_page_name = "LoadingScreen_LiteVersion";
		}
		else if (IS_DEMO && nextLevel != PersistentData.SHELL_LEVEL_NAME)
		{
			// Rotates through the three tutorial screens: index 0, 1, 2, then back to 0.
			switch (demoLoadingScreenIndex)
			{
			case 0:
				loading_screen_page_name = "LoadingScreen_TutorialTurning";
				break;
			case 1:
				loading_screen_page_name = "LoadingScreen_TutorialJumping";
				break;
			case 2:
				loading_screen_page_name = "LoadingScreen_TutorialTricks";
				break;
			}
			
			demoLoadingScreenIndex++;
			
			if(demoLoadingScreenIndex > 2)
			{
				demoLoadingScreenIndex = 0;
			}
		}
		else if (nextLevel != PersistentData.SHELL_LEVEL_NAME && string.IsNullOrEmpty(nextLoadingScreen) == false)
		{
			// A requested loading screen is used only for gameplay levels. The shell always gets
			// the default one.
			loading_screen_page_name = nextLoadingScreen;
		}
		ShellManager.instance.ActivateShellScreen(loading_screen_page_name, string.Empty);
	}
	

	private void Start()
	{
		// Only the singleton instance initializes. A duplicate destroys its whole GameObject.
		if (instance != this)
		{
			Destroy(gameObject);
			return;
		}
		
		Initialize();
		
	}
	
	public Inventory[] GetInventory ()
	{
		return inventory;
	}
	
	internal bool downloadChecked = false;
	internal bool crackChecked = false;
	internal bool cracked = false;
	
	public void Update()
	{
		// The HubBinding.isCracked result is read once and kept in cracked.
		if(!crackChecked)
		{
			if(HubBinding.isCracked())
			{
				Util.DebugLog("cracked!");
				cracked = true;
			}
			else
			{
				Util.DebugLog("not cracked!!!");
				cracked = false;
			}
			
			crackChecked = true;
		}
		
		if(!downloadChecked)
		{
			// Polled every frame, logging progress each time, until the check completes.
			// downloadChecked is then set whatever the result was.
			if(HubBinding.downloadCheckStarted())
			{
				if(HubBinding.downloadCheckComplete())
				{
					if(HubBinding.downloadCheckSuccess())
					{
						Util.DebugLog("download check succeeded!");
					}
					else
					{
						Util.DebugLog("download check failed with result: " + HubBinding.downloadCheckResult());
					}
					
					downloadChecked = true;
				}
				else
				{
					Util.DebugLog("download check still in progress");
				}
			}
			else
			{
				Util.DebugLog("download check not started yet");
			}
		}
		
		// CHEAT
		if(showCreditsScreen)
		{
			if(ShellManager.instance != null)
			{
				ShellManager.instance.ActivateShellScreen("CreditsScreen", string.Empty);
			}
			showCreditsScreen = false;
		}
	}
	
	/// <summary>
	/// Static, and overwritten from the chosen build by SetInventoryFromBuild.
	/// </summary>
	public static bool isMale = true;
	
	internal Inventory[] theTrickInvs;
	internal Item[] theTrickItems;
	internal Inventory theBoardInv;
	internal Item theBoardItem;
	internal Inventory theBoardSkinInv;
	internal Item theBoardSkinItem;
	
	internal Build selectedBuild;
	
	public Inventory[] GetVisibleInventory()
	{
		return vis_inventory.ToArray();
	}	
	
	public void UpdateVisibleInventory()
	{
		vis_inventory.Clear();
		
		foreach(Inventory inv in inventory)
		{
			// Keeps only the entries whose location is 9, 0 or 18, in their original order.
			if(inv.location == 9 ||
				inv.location == 0 ||
				inv.location == 18)
			{
				vis_inventory.Add(inv);
			}
		}
	}
	
	public void SetTricks(int[] tricks)
	{
		theTrickInvs = new Inventory[tricks.Length];
		theTrickItems = new Item[tricks.Length];
		
		for(int i=0; i<theTrickInvs.Length; i++)
		{
			// Each trick gets its own new entry with slot 29 and location 0. The matching
			// theTrickItems element stays null when ItemManager is absent, and is null when
			// GetItem finds no such number.
			theTrickInvs[i] = new Inventory();
			theTrickInvs[i].item = tricks[i];
			theTrickInvs[i].slot = 29;
			theTrickInvs[i].location = 0;
			
			if(ItemManager.instance != null) 
			{
				ItemManager.instance.Initialize();
				theTrickItems[i] = ItemManager.instance.GetItem(tricks[i]);
			}
		}
	}
	
	public void SetBoardSkin(int skinItemNum)
	{
		if(theBoardSkinInv == null)
		{
			// Created once and reused, so later calls only change the item number.
			theBoardSkinInv = new Inventory();
			theBoardSkinInv.slot = 30;
			theBoardSkinInv.location = 0;
		}
		
		theBoardSkinInv.item = skinItemNum;
		
		if(ItemManager.instance != null) 
		{
			ItemManager.instance.Initialize();
			theBoardSkinItem = ItemManager.instance.GetItem(skinItemNum);
		}
	}
	
	public void SetBoard(int boardItemNum)
	{
		if(theBoardInv == null)
		{
			// Created once with slot 7, and SetInventoryFromBuild matches the build's entries
			// against this slot.
			theBoardInv = new Inventory();
			theBoardInv.slot = 7;
			theBoardInv.location = 0;
		}
		
		theBoardInv.item = boardItemNum;
		
		if(ItemManager.instance != null) 
		{
			ItemManager.instance.Initialize();
			theBoardItem = ItemManager.instance.GetItem(boardItemNum);
		}
	}
	
	public void SetInventoryFromBuild(int buildIdx)
	{
		if(ItemManager.instance == null) return;
		ItemManager.instance.Initialize();
		
		// An out-of-range index logs an error and leaves inventory unchanged.
		if(buildIdx < 0 || buildIdx >= ItemManager.instance.builds.Length)
		{
			Util.DebugLogError("Attempting to set inventory from build " + buildIdx + " which does not exist!");
			return;
		}
		
		List<Inventory> inv = new List<Inventory>();
		
		// The list is a new container, so the build's own array is not altered, but it holds the
		// same Inventory objects.
		inv.AddRange(ItemManager.instance.builds[buildIdx].items);
		selectedBuild = ItemManager.instance.builds[buildIdx];
		isMale = ItemManager.instance.builds[buildIdx].isMale; // export from json file
		
		if(theBoardInv != null)
		{
			bool done = false;
			
			for(int i=0; i<inv.Count; i++)
			{
				// The board replaces the first build entry with the same slot, or is appended if
				// none matches.
				if(inv[i].slot == theBoardInv.slot)
				{
					inv[i] = theBoardInv;
					done = true;
					break;
				}
			}
			
			if(!done)
			{
				inv.Add(theBoardInv);
			}
		}
		
		if(theTrickInvs != null && theTrickInvs.Length > 0)
		{
			for(int i=0; i<theTrickInvs.Length; i++)
			{
				// Trick entries are appended after the build and board entries, and null entries
				// are skipped.
				if(theTrickInvs[i] == null) continue;
				inv.Add(theTrickInvs[i]);
			}
		}
		
		inventory = inv.ToArray();
		// Rebuilds vis_inventory so it matches the new inventory.
		UpdateVisibleInventory();
	}
	
	public float GetDeltaPhysicsTime()
	{
		if(IsGameStatePaused())
		{
			return 0;
		}
		// Example: a fixedDeltaTime of 0.02 with a multiplier of 0.5 gives 0.01 per step.
		return Time.fixedDeltaTime * magicSlowDownTimeMult;
	}
	
	public float GetDeltaVisualTime()
	{
		// Playback is checked before the pause test and always returns a scaled step.
		if (PersistentData.gameState == GameState.Playback)
		{
			return Time.deltaTime * magicSlowDownTimeMult;
		}
		
		if(IsGameStatePaused())
		{
			return 0;
		}
		return Time.deltaTime * magicSlowDownTimeMult;
	}
	
	private bool isDialogActive = false;
	public static bool hasDisplayedMemoryWarning = false;
	
	public void LowMemoryWarning(string error)
	{
		LowMemoryWarning(error, false);
	}
	
	public void LowMemoryWarning(string error, bool isBootUpWarning)
	{
		if (isDialogActive == false && hasDisplayedMemoryWarning == false &&
			SystemIdentifier.IsLowMemoryDevice())
		{
		}
		
		// Boot-up warnings skip all of this. Other warnings store a flag in PlayerPrefs, send two
		// analytics events and then free memory.
		if (isBootUpWarning == false)
		{
			PlayerPrefs.SetInt("LowMemoryWarning", 1);
			Analytics.Event("LowMemoryWarning", error);
			Analytics.Event("LowMemoryWarningDevice", iPhoneSettings.generation.ToString());
			
			Resources.UnloadUnusedAssets();
			
			System.GC.Collect();
		}
		
	}
	
	private void alertButtonClicked(string text) // clicked alerts
	{
		Util.DebugLog("A) Alert button clicked with text: " + text);
		// The button text is compared case-insensitively. Any button clears the dialog flag.
		if(text.ToLower() == "help")
		{
			EtceteraBinding.showWebPage("http://studio.example/games/summitx-snowboarding/faq/");
		}
		isDialogActive = false;
		// The handler removes itself, so it runs once for each subscription.
		EtceteraReviewManager.alertButtonClicked -= alertButtonClicked;
	}
}
