/*
 * Shows a full-screen splash texture, then either downloads content bundles or loads the Shell
 * level. Start first records in PlayerPrefs whether the previous run left its load-attempt flag
 * set. It also initializes the persistent data and the UI loader. Update waits three frames, then
 * checks once whether a download is needed. If so, it starts bundle requests and keeps a progress
 * dialog updated until progress reaches 100% or the load fails. The dialog callback resets state
 * after a failure so the download can retry. OnGUI stops drawing the splash once a download
 * begins.
 */
using UnityEngine;
using System;

public class ThirdSplashScreen : MonoBehaviour 
{
	private const string DOWNLOAD_TEXT_PREFIX = "Download Progress";
	/// <summary>
	/// Seconds between changes to the animated dots after the dialog text.
	/// </summary>
	private const float STATUS_UPDATE_TIME = 0.8f;
    private bool isActive = true;
	
	private GUIStandardColors color = GUIStandardColors.White;
	
	private Texture2D texture1;
	public Texture2D ipadTexture1;
	public Texture2D iphoneTexture1;
	
	/// <summary>
	/// Resized to the screen size on each OnGUI call.
	/// </summary>
	Rect fullScreenRect = new Rect(0f,0f, 640f, 480f);
	
	private bool isInitialized = false;
	private bool loadLevel = false;
	/// <summary>
	/// Starts true, so when no download is needed Update goes straight to loading the level.
	/// </summary>
	private bool doneDownloading = true;
	private bool isFailed = false;
	private bool bundleLoadStarted = false;
	
	private int framesDelayed = 0;
	
	private UIElement dummy;
	
	private float timer = 0f;
	private int statusUpdateStep = 0;
	
	void Awake() {
		if(SystemIdentifier.IsIpadResolution()) {
			texture1 = ipadTexture1;
		}
		else{
			texture1 = iphoneTexture1;
		}
	}
	
    void Start()
	{
		// Reads the flag left by the previous run before setting it again.
		// FailedToLoadOnLastAttempt becomes 1 only if that earlier value was still 1.
		PlayerPrefs.SetInt("FailedToLoadOnLastAttempt", PlayerPrefs.GetInt("AttemptingToLoadGame", 0) == 1 ? 1 : 0);
		PlayerPrefs.SetInt("AttemptingToLoadGame", 1);
		
		if (PersistentData.instance != null) {
			//Initialize PersistantData ASAP so that anything trying to access this object doesn't encounter a null reference
			PersistentData.instance.Initialize();
		}
		
		if (UILoader.instance != null) {
			UILoader.instance.Initialize();
		}
	}
	
	/// <summary>
	/// Reacts only to DialogOK. After a failure it resets the state so the next Update runs
	/// initialization again and restarts the download.
	/// </summary>
	private bool DummyCallback(UIElement element, UIEvent ev)
	{
		if (ev == UIEvent.DialogOK)
		{
			if(isFailed) {
				isInitialized = false;
				isFailed = false;
				doneDownloading = true;
				bundleLoadStarted = false;
				framesDelayed = 0;
			}
			return true;
		}
		return false;
	}
	
	private void Update()
    {
		// Update stays idle after a failure until DialogOK resets isFailed.
		if (isFailed) {
			return;
		}
		
		// The first three frames are skipped.
		if (framesDelayed < 3) {
			framesDelayed++;
			return;	
		}
		
		if(!isInitialized) {
			Util.DebugLog("IsFreeToPlay: "+SaveDataInterface.IsFreeToPlay() + ", IsFullGameUnlocked: "+SaveDataInterface.IsFullGameUnlocked() + ", LoadProgress: "+(BundleManager.instance == null ? "null" : BundleManager.instance.GetLoadProgress().ToString("N2")));
			
			if (SaveDataInterface.IsFreeToPlay() && SaveDataInterface.IsFullGameUnlocked() && !bundleLoadStarted) 
			{
				if (dummy == null)
				{
					// Created once and reused as the owner of both dialogs, with DummyCallback
					// attached.
					dummy = UIElement.GetNew();
					dummy.AddCallback(DummyCallback);
				}
				doneDownloading = false;
				isActive = false;
				
				StartBundleLoad();
				
				UILoader.instance.SetupProgressDialog(DOWNLOAD_TEXT_PREFIX, "0.0%");
				dummy.DoDialog(UILoader.instance.progressDialog);
			}
			
			// Set even when no download starts. In that case the next frames fall through to the
			// level load.
			isInitialized = true;
		}
		else if (!doneDownloading)
		{
			// Every 0.8 s the dot count steps 1, 2, 3, then back to 1.
			timer -= Time.deltaTime;
			if(timer <= 0f) {
				statusUpdateStep++;
				
				if(statusUpdateStep > 3){
					statusUpdateStep = 1;	
				}
				
				string dots = string.Empty;
				for(int i = 0; i < statusUpdateStep; i++) {
					dots += ".";	
				}
				
				timer = STATUS_UPDATE_TIME;
				
				UILoader.instance.UpdateProgressDialogLeftText(DOWNLOAD_TEXT_PREFIX + dots);
			}
			
			// GetLoadProgress is scaled to a percentage. For example, 0.456 is shown as "45.6%".
			float progress = BundleManager.instance.GetLoadProgress()*100f;
			UILoader.instance.UpdateProgressDialogRightText(progress.ToString("N1")+"%");
			
			// Success closes the dialog. Failure closes it and opens an info dialog whose OK goes
			// through DummyCallback.
			if (progress >= 100f) {
				UISystem.instance.DialogOK();
				doneDownloading = true;
			} else if(BundleManager.instance.loadFailed){
				UISystem.instance.DialogOK();
				isFailed = true;
				
				UILoader.instance.SetupInfoDialog("DOWNLOAD FAILED", "We are experiencing difficulty downloading the full game's content from our servers.\n\nPlease check your internet connection and try again.");
				dummy.DoDialog(UILoader.instance.infoDialog);
			}
		}
		else if(!loadLevel)
		{
			// Set first so the level load is requested only once.
			loadLevel = true;
			
			Util.DebugLog("Load Shell");
			//Do not change this level to a device dependent level.  It is device dependent internally
			PersistentData.instance.nextLevel = "Shell";
			PersistentData.instance.LoadNextLevel();
		}
    }
	
	private void StartBundleLoad() 
	{
		if(!bundleLoadStarted) {
			// Clears error and loading state on every bundle so earlier failures are retried.
			// Bundles marked LOAD_IMMEDIATE are requested again.
			BundleManager.instance.loadFailed = false;
			
			//Reset errors and loading to redownload
			foreach(BundleDescription bdCache in BundleManager.instance.dir.bundles.Values) {
				bdCache.loadError = false;
				bdCache.loading = false;
				bdCache.streamer = null;
				
				if(bdCache.type == BundleDescription.LOAD_IMMEDIATE) {
					BundleManager.instance.RequestCacheAssets(bdCache.name);
				}
			}
			
			string[] cache = new string[] {"Amish Rakefight", "Black Charity", "City of the Future", "Crossroad", "Death is for Heroes", "Epoch", "Funundrum", "Halo King", "Help Computer", "I Am A Warlord", "In the Cool of the Night", "No I Dont", "Princess of the Brodeo", "Somebody Called", "Song for the Dead Millionaire", "Stave", "Take Take Take", "Taking A Sh On Company Time", "The Weeping Quiver", "Thousand Yard Stare", "Tony Cocas Revenge", "Uneasy On The Eyes"};
			// These named assets are always requested as well, in list order.
			foreach(string assetName in cache) {
				BundleManager.instance.RequestCacheAssets(assetName);	
			}

			bundleLoadStarted = true;
			//Manual update to start bundle downloading and prevent a frame of delay from the BundleManager's coroutine
			BundleManager.instance.Update();
		}
	}
	
	void OnGUI() 
    {
		if (isActive)
        {
            // Within OnGUI, higher GUI.depth values draw behind lower ones.
            GUI.depth = 65;
			fullScreenRect.width = Screen.width;
			fullScreenRect.height = Screen.height;
			
			GUIStandards.SetGUIColor(color);
			GUI.DrawTexture(fullScreenRect, texture1, ScaleMode.ScaleAndCrop);
		}
	}
}
