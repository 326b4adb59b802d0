/*
 * Shows the main menu: it sets the button labels, the camera position and the persistent menu
 * state each time it is enabled. It may also raise a review request left in PlayerPrefs and a
 * one-time prompt to visit the shops. The callback claims dialog OK and cancel events and leaves
 * the rest unhandled.
 */
using UnityEngine;

[AddComponentMenu("Frontend/Start Screen Page")]
public class StartScreenPage : ShellPage {

	/// <summary>
	/// Starts at -1 so the shop prompt check runs on the first enable. It then runs again only
	/// after the loading-screen count changes.
	/// </summary>
	private int lastLoadingScreenCount = -1;

	public void BackButtonClicked() {
		if(!isActive) return;
		Util.DebugLog("StartScreen: Back button clicked");
		ShellManager.instance.GoBackShellScreenIgnoreStates();
	}
	
	public override void Init() {
		ScreenElement.AddCallback(new UICallback(StartScreenCallback));
	}
	
	public override void OnScreenEnable() {
		base.OnScreenEnable();

        // The flag is cleared before asking, so each stored request produces one review prompt.
        if (PlayerPrefs.GetInt("AskForReviewViaGolds", 0) == 1) {
            PlayerPrefs.SetInt("AskForReviewViaGolds", 0);
            UIMobilePersistentMenu.AskForReview(true);
        }
		
		if (SaveDataInterface.IsFullGameUnlocked() && 
			LoadingScreenPage.loadingScreenCount != lastLoadingScreenCount) {
			// Only check once per loading screen
			if (SaveDataInterface.curSaveData.medals > 0 && 
				!SaveDataInterface.curSaveData.hasPurchasedTrick && 
				!SaveDataInterface.curSaveData.hasPurchasedSkin && 
				!SaveDataInterface.curSaveData.hasPurchasedBoard) {
				
				UILoader.instance.SetupInfoDialog(
					"PURCHASE ITEMS",
					GUIStandards.GetUIColorCode(GUIStandardColors.UI_DialogBody_Text) +
					"You have accrued " +
					GUIStandards.GetUIColorCode(GUIStandardColors.UI_ColdCash) +
					"|" + SaveDataInterface.curSaveData.money.ToString("N0") +
					GUIStandards.GetUIColorCode(GUIStandardColors.UI_DialogBody_Text) +
					"!\n\n" +
					"Check out the Board or Trick Shop to spend your hard earned money, right now!");
				ScreenElement.DoDialog(UILoader.instance.infoDialog);
			}
		}

		BankPage.WasJustActive();
		
		lastLoadingScreenCount = LoadingScreenPage.loadingScreenCount;
		
		// Make sure we have an up to date ShellCharacterManager
		if (ShellCharacterManager.instance != null && ShellCharacterManager.instance.animManager == null) {
			ShellCharacterManager.instance.Initialize();
		}

        Analytics.Screen("StartScreen");

        ScreenElement["BoardSelectButton"].ChangeData("ButtonText", "Board Shop");
		ScreenElement["CharacterSelectButton"].ChangeData("ButtonText", "Select Character");
		ScreenElement["TrickSelectButton"].ChangeData("ButtonText", "Trick Shop");
		ScreenElement["MapSelectButton"].ChangeData("ButtonText", "PLAY!");

		// In free-to-play, the shop and character buttons stay disabled until the full game is
		// unlocked.
		if (SaveDataInterface.IsFreeToPlay()) {
			bool fullGame = SaveDataInterface.IsFullGameUnlocked();
			ScreenElement["BoardSelectButton"].SetDisabled(!fullGame);
			ScreenElement["CharacterSelectButton"].SetDisabled(!fullGame);
			ScreenElement["TrickSelectButton"].SetDisabled(!fullGame);
		}
		
		UIMobilePersistentMenu.instance.ToggleBuyButton(false);
		UIMobilePersistentMenu.instance.ToggleBackButton(true);
		UIMobilePersistentMenu.SetState(PersistentMenuState.ShellActive);
		ShellCameraManager.SetCameraPosition(ShellCameraPosition.MainMenu);
	}
	
	public override void OnScreenDisable() {
		base.OnScreenDisable();
	}
	
	/// <summary>
	/// Callback function for the StartScreenPage
	/// </summary>
	private bool StartScreenCallback(UIElement element, UIEvent ev) {
		// Dialog OK and cancel are both consumed with no further action.
		if (ev == UIEvent.DialogOK)
		{
			return true;
		}
		if (ev == UIEvent.DialogCancel)
		{
			return true;
		}
		return false;
	}

}
