/*
 * Plays the logo screens in order before the shell level loads. Init collects Screen1, Screen2 and
 * so on, and OnScreenEnable enables them all and restarts the sequence. UpdatePage first runs a
 * one-time low-memory check that can pause the page for a native alert. After that, a countdown
 * hides the current screen every SCREEN_DISPLAY_TIME seconds. Clicking a screen advances at once,
 * and reaching the last screen loads "Shell" and stops all further updates.
 */
using UnityEngine;
using System.Collections.Generic;

// Page which is displayed before Shell loads that displays the logo screens
public class MarketingScreenPage : ShellPage
{
	public const float SCREEN_DISPLAY_TIME = 4;
	
	List<UIElement> screens = new List<UIElement>();
	int curIdx;
	float timer;
	bool isDone;
	bool isPausedForDialog;
	bool doLoadFailureCheck;
	
	public override void Init() {
		int i = 1;
		screens.Clear();
		// Screen numbers must have no gaps; the first missing index ends the scan.
		while(!ScreenElement["Screen" + i].isDummy) {
			screens.Add(ScreenElement["Screen" + i]);
			screens[screens.Count-1].SetEnabled(false,true);
			i++;
		}
		ScreenElement.AddCallback(ScreenClicked);
	}
	
	public override void OnScreenEnable () {
		base.OnScreenEnable();
		UIMobilePersistentMenu.SetState(PersistentMenuState.Off);
		
		curIdx = 0;
		// Example with three screens: screen 0 is hidden after about 0.05 s and screen 1 four
		// seconds later. About four seconds after that, curIdx is 2, the last index, so the level
		// loads.
		timer = 0.05f;
		isDone = false;
		
		doLoadFailureCheck = true;
		
		for(int i = 0; i < screens.Count; i++) {
			screens[i].SetEnabled(true, true);
		}
	}
	
	public override void OnScreenDisable () {
		isPausedForDialog = false;
		base.OnScreenDisable ();
	}
	
	public override void UpdatePage () {
		if(isDone || isPausedForDialog) return;
		else if (doLoadFailureCheck)
		{
			doLoadFailureCheck = false;
			// All three must hold. Resetting LowMemoryWarning to 0 means the warning is not shown
			// again on later launches unless something sets it back to 1.
			if (PlayerPrefs.GetInt("FailedToLoadOnLastAttempt", 0) == 1 
			 && PlayerPrefs.GetInt("LowMemoryWarning", 0) == 1
			 && SystemIdentifier.IsLowMemoryDevice())
			{
				PlayerPrefs.SetInt ("LowMemoryWarning", 0);			
				isPausedForDialog = true;
				// Subscribed before the alert opens; alertButtonClicked unsubscribes and resumes
				// the countdown. DialogOK and DialogCancel in ScreenClicked also resume it.
				EtceteraReviewManager.alertButtonClicked += alertButtonClicked;
				PersistentData.instance.LowMemoryWarning(string.Empty, true);
			}
		}
		else 
		{
			timer -= Time.deltaTime;
			if(timer <= 0) {
				ShowNextScreen();
				timer = SCREEN_DISPLAY_TIME;
			}
		}
	}
	
	void alertButtonClicked(string text) {
		Util.DebugLog("B) Alert button clicked with text: "+text);
		isPausedForDialog = false;
		EtceteraReviewManager.alertButtonClicked -= alertButtonClicked;
	}
	
	void ShowNextScreen() {
		// With no screens found, this returns every time, so the page never loads the next level.
		if(curIdx < 0 || curIdx >= screens.Count) return;
		
		if(curIdx == screens.Count-1) {
			Pool.Initialize();
			
            // Load Landing Screen
            PersistentData.instance.nextLevel = "Shell";
			PersistentData.instance.LoadNextLevel();
			isDone = true;
		}
		else {
			screens[curIdx].SetEnabled(false);
			curIdx++;
		}
	}
	
	public bool ScreenClicked(UIElement element, UIEvent ev) {
		// After the level load starts, clicks and dialog events are ignored.
		if(isDone) return false;
		
		if (ev == UIEvent.DialogOK)
		{
			isPausedForDialog = false;
		}
		else if (ev == UIEvent.DialogCancel)
		{
			isPausedForDialog = false;
		}
		else if(ev == UIEvent.OnRelease) {
			if(screens.Contains(element)) {
				ShowNextScreen();
				return true;
			}
		}
		return false;
	}
}
