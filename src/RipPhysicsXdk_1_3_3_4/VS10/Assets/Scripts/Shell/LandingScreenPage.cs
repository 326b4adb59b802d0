/*
 * Runs the landing page shown when the game starts. OnScreenEnable uses the elements cached by
 * Init to show or hide the buy button, its background and the watermark. It also sets the
 * persistent menu, the camera and the analytics screen name. LandingScreenCallback handles the buy
 * button: it opens either a purchase dialog or an info dialog, and a flag remembers which one is
 * open so that only the purchase dialog's OK starts a purchase. The hub button is hidden while a
 * dialog is shown and when the page is disabled.
 */
using UnityEngine;

[AddComponentMenu("Frontend/Landing Screen Page")]
// Page which is loaded when you start the game
public class LandingScreenPage : ShellPage
{
	UIElement buyButton;
	UIElement buyButtonBG;
	UIElement liteThingy;

	/// <summary>
	/// Set only while the purchase dialog is open, so a DialogOK from the info dialog buys nothing;
	/// OK and Cancel both clear it.
	/// </summary>
	bool isPurchaseFullGameDialog = false;
	
	public override bool UseConditionalOverride()
	{
		return PersistentData.IS_DEMO;
	}
	
	public override void Init() {
		buyButton = ScreenElement["BuyFullVersionButton"];
		buyButtonBG = ScreenElement["FullGameButtonBG"];
		liteThingy = ScreenElement["LiteWatermark"];
		
		ScreenElement.AddCallback(LandingScreenCallback);
	}
	
	public override void OnScreenEnable () {
		base.OnScreenEnable();
		
		if(PersistentData.instance != null)
		{
			PersistentData.instance.LateInit();
		}
		if (ShellCharacterManager.instance != null)
		{
			ShellCharacterManager.instance.Initialize();
		}
		
		// Example: a free-to-play build where the full game is not unlocked gives true, so the
		// buttons are shown; once unlocked it gives false. With IS_DEMO the result is true
		// whatever the save data says.
		bool eligibleForBuying = (PersistentData.IS_DEMO || (SaveDataInterface.IsFreeToPlay() && !SaveDataInterface.IsFullGameUnlocked()));
		buyButton.SetEnabled(eligibleForBuying);
		buyButtonBG.SetEnabled(eligibleForBuying);
		liteThingy.SetEnabled(PersistentData.IS_DEMO);

		UIMobilePersistentMenu.instance.ToggleBuyButton(false);
		UIMobilePersistentMenu.instance.ToggleBackButton(false);
		UIMobilePersistentMenu.SetState(PersistentMenuState.LandingActive);

		ShellCameraManager.SetCameraPosition(ShellCameraPosition.MainMenu);

		Analytics.Screen("LandingScreen");
		
		ScreenElement["PlayButton"].ChangeData("ButtonText", "PLAY!");
	}
	
	/// <summary>
	/// Returns true for every DialogOK and DialogCancel, even when the purchase flag is false.
	/// Returns true for a release on the buy button, and false for anything else so other handlers
	/// can act.
	/// </summary>
	bool LandingScreenCallback(UIElement element, UIEvent ev)
	{
		if (ev == UIEvent.DialogOK)
		{
			if (isPurchaseFullGameDialog)
			{
				PurchaseManager.Purchase(MountainSelectPage.GetFullGameID());
				isPurchaseFullGameDialog = false;
			}
			return true;
		}
		else if (ev == UIEvent.DialogCancel)
		{
			if (isPurchaseFullGameDialog)
			{
				isPurchaseFullGameDialog = false;
			}
			return true;
		}
		else if (ev == UIEvent.OnRelease)
		{
			if (element == buyButton)
			{
				if (PurchaseManager.CanPurchase())
				{
					isPurchaseFullGameDialog = true;
					HubBinding.showHubButton(false);
					UILoader.instance.SetupStandardDialog("PURCHASE FULL GAME", "Additional content is available to users who purchase the full game.\n\nPurchasing the full game will grant you access to additional mountains, boards, board skins, tricks, and an additional character.\n\nTo purchase the full game now click BUY.", "BUY", "CANCEL");
					ScreenElement.DoDialog (UILoader.instance.standardDialog);	
				}
				else
				{
					UILoader.instance.SetupInfoDialog("PURCHASING DISABLED", "In-App purchases are currently disabled.\n\nPlease check your settings to make sure In-App purchases are enabled, and try again.");
					ScreenElement.DoDialog (UILoader.instance.infoDialog);
				}
				return true;
			}
		}
		return false;
	}
	
	public override void OnScreenDisable()
	{
		base.OnScreenDisable();
		
		HubBinding.showHubButton (false);
	}
	
	/// <summary>
	/// Acts only when IS_DEMO is set: it hides the hub button while paused and shows it again on
	/// resume.
	/// </summary>
	void OnApplicationPause(bool paused) 
	{
		if (!PersistentData.IS_DEMO)
		{
			return;
		}
		
		if(paused)
		{
			HubBinding.showHubButton(false);
		}
		else
		{
			HubBinding.showHubButton(true);
		}
	}
}
