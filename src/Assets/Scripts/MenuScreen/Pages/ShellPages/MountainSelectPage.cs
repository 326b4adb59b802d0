/*
 * Drives the shell page where the player scrolls through mountain areas, buys or unlocks them, and
 * then picks a run from a map grid to load. Init builds the scroll list from progression area data
 * and wires its events: UpdateElement draws each card, and ItemSelected records the current area
 * and switches the persistent menu's button between buy and select. Init also builds the map
 * buttons through MapSelect_Init. OnScreenEnable subscribes to the persistent menu's buy and
 * select events and OnScreenDisable removes them, so those handlers act only while the page is
 * shown. Select opens the map grid, which hooks the back button until HideMapSelect. Picking a run
 * copies its level data into PersistentData and loads it, while a full-game purchase goes through
 * a dialog whose OK is handled by MountainSelectCallback.
 */
using UnityEngine;
using System.Collections.Generic;

public class MountainSelectPage : ShellPage
{
	/// <summary>
	/// Product suffix that GetFullGameID appends to build the identifier passed to
	/// PurchaseManager.Purchase.
	/// </summary>
	public const string FULL_GAME_PRODUCT_ID = "full_game_purchase";
	/// <summary>
	/// Snapshot of area data taken in Init; entries may be null, which UpdateElement shows as a
	/// disabled card and OnScreenEnable skips.
	/// </summary>
	private ProgressionAreaData[] theMountains;
	
	UIScrollInterface<ProgressionAreaData> scrollInterface;
	UIElement selectedMountainElement;
	UIElement pageStatusElement;
	/// <summary>
	/// One status dot per scroll page; ItemSelected lights the dot at scrollIndex and greys the
	/// rest, so the dot count is expected to line up with the list pages.
	/// </summary>
	UIElement[] pageStatusElements;
	
	/// <summary>
	/// Static; set when a run is picked and cleared each time the map grid opens, and
	/// MapSelect_Ride does nothing while it is null.
	/// </summary>
	public static ProgressionLevelData selectedLevelData = null;
	/// <summary>
	/// Last area delivered by ItemSelected; SelectButtonClicked checks its unlock state, so a card
	/// must have been selected before Select is pressed.
	/// </summary>
	private ProgressionAreaData selectedArea;

	/// <summary>
	/// Marks the standard dialog on screen as the full-game offer, so MountainSelectCallback starts
	/// a store purchase only for that dialog and not for the info dialog sharing the callback.
	/// </summary>
	bool isPurchaseFullGameDialog;
	/// <summary>
	/// True while the map grid is shown; it decides the buy button state on enable and what the
	/// back button does.
	/// </summary>
	bool isMapSelectActive;

	UIElement mapSelectRoot;
	UIElement mapGridElement;
	UIElement bgOverlay;
	UIMapElement selectedElement;
	
	/// <summary>
	/// Set after a run is chosen and consumed by UpdatePage on the next update.
	/// </summary>
	bool refreshLevelInfo;
	bool isDialogActive;
	
	/// <summary>
	/// Starts at -1 so the first enable never matches LoadingScreenPage.loadingScreenCount; for
	/// example, a count of 0 differs from -1 and the full-game offer check runs.
	/// </summary>
	int lastLoadingScreenCount = -1;
	
	List<UIMapElement> mapButtons = new List<UIMapElement>();
	Dictionary<string, string> selectedParams = new Dictionary<string, string>();
	
	public static MountainSelectPage instance
	{
		get {
			return Singleton<MountainSelectPage>.instance;
		}
	}
	
	public override void Init ()
	{
		ProgressionInterface.Initialize();
		theMountains = ProgressionInterface.GetAreaData().ToArray();
		
		// Handlers are attached only once, so a repeated Init reinitializes the list without
		// doubling the event subscriptions.
		if(scrollInterface == null) {
			scrollInterface = new UIScrollInterface<ProgressionAreaData>();
			scrollInterface.UpdateElement += UpdateElement;
			scrollInterface.ItemSelected += ItemSelected;
			scrollInterface.ElementClicked += SimulateClick;
			scrollInterface.ScrollStarted += ScrollStarted;
		}
		scrollInterface.Initialize(gameObject, ScreenElement["InfoBox"], theMountains, 1, false, true );
		
		mapSelectRoot = ScreenElement["MapSelect"];
		pageStatusElement = ScreenElement["PageStatus"];
		
		// get the status elements
		pageStatusElements = new UIElement[pageStatusElement.listInfo.listelems.Length];
		for(int i=0; i < pageStatusElement.listInfo.listelems.Length; i++) {
			pageStatusElements[i] = pageStatusElement.listInfo.listelems[i];
			pageStatusElements[i].SetColor(Color.gray);
			pageStatusElements[i].SetEnabled(false);
		}	
		
		// Routes dialog OK and Cancel events from this page's screen element to
		// MountainSelectCallback.
		ScreenElement.AddCallback(MountainSelectCallback);
		
		// MapSelect_Init reads mapSelectRoot, so it must run after that field is assigned above.
		MapSelect_Init();
	}

	public override void OnScreenEnable() 
	{
		base.OnScreenEnable();
		
		// Paired with the removals in OnScreenDisable; without them, each re-entry would add
		// another handler and one tap would run twice.
		UIMobilePersistentMenu.buyButtonClicked += BuyButtonClicked;
		UIMobilePersistentMenu.selectButtonClicked += SelectButtonClicked;
		ShellCameraManager.SetCameraPosition(ShellCameraPosition.MountainMenu);
		
		// Coming back from the bank page keeps the scroll position; otherwise the list jumps to
		// the area saved as selected, and if no area matches, Activate is not called.
		if( BankPage.WasJustActive() == true ) {
			scrollInterface.Activate();
		} else {
			for(int i=0;i<theMountains.Length;i++) {
				if(theMountains[i]!=null && theMountains[i].area == SaveDataInterface.curSaveData.selectedArea) {
					scrollInterface.Activate(theMountains[i]);
					break;
				}
			}			
		}
		
		UIMobilePersistentMenu.instance.ToggleBackButton(true);
		UIMobilePersistentMenu.instance.SetBuyButtonDisabled(false);
		
		if(!isMapSelectActive) {
			UIMobilePersistentMenu.instance.ToggleBuyButton(true, true);
		} else {
			UIMobilePersistentMenu.instance.ToggleBuyButton(false, false);
		}
		
		// The full-game offer opens only when the loading-screen count has changed since the last
		// enable, not on every visit, and only for free-to-play saves without the full game.
		if(LoadingScreenPage.loadingScreenCount != lastLoadingScreenCount) {
			if(SaveDataInterface.IsFreeToPlay() && !SaveDataInterface.IsFullGameUnlocked()) {
				BuyButtonClicked(true);
			}
		}
		lastLoadingScreenCount = LoadingScreenPage.loadingScreenCount;
		
		// Demo builds open the map grid at once and hide the buy button, so the mountain list is
		// bypassed.
		if(PersistentData.IS_DEMO) {
			ShowMapSelect();
			UIMobilePersistentMenu.instance.ToggleBuyButton(false);
			UIMobilePersistentMenu.instance.ToggleBackButton(true);
			UIMobilePersistentMenu.SetState(PersistentMenuState.ShellActive);
		}
		
		Analytics.Screen("MountainSelect");
	}
	
	public override void OnScreenDisable() 
	{
		// Saves before leaving, which keeps changes such as the selectedArea written by
		// ItemSelected.
		SaveDataInterface.Save();
		base.OnScreenDisable();
		scrollInterface.Deactivate();

		// Undoes the map grid opened by OnScreenEnable in demo builds, which also removes the back
		// button handler.
		if(PersistentData.IS_DEMO) {
			HideMapSelect();
		}
		
		UIMobilePersistentMenu.buyButtonClicked -= BuyButtonClicked;
		UIMobilePersistentMenu.selectButtonClicked -= SelectButtonClicked;
	}
	
	/// <summary>
	/// Requests each area's icon texture ahead of time, skipping null entries, so UpdateElement
	/// finds them; it does nothing when the area list or the asset manager is missing.
	/// </summary>
	protected override void LoadSecondaryAssets()
	{
		List<ProgressionAreaData> areaData = ProgressionInterface.GetAreaData();
		if(areaData == null || AssetManager.instance == null) {
			return;
		}
		for(int i = 0; i < areaData.Count; i++) {
			if(areaData[i] == null) {
				continue;
			}
			AssetManager.instance.GetTexture(areaData[i].icon);
		}
	}
	
	/// <summary>
	/// Forwarded from the scroll list's click event, so clicking a card acts like pressing the
	/// persistent menu's button.
	/// </summary>
	private void SimulateClick()
	{
		if(UIMobilePersistentMenu.instance != null) {
			UIMobilePersistentMenu.instance.SimulateClick();
		}
	}
	
	/// <summary>
	/// Disables buying while the list scrolls; ItemSelected re-enables it only once isMoving is
	/// false.
	/// </summary>
	private void ScrollStarted()
	{
		if(UIMobilePersistentMenu.instance != null) {
			UIMobilePersistentMenu.instance.SetBuyButtonDisabled(true);
		}
	}
	
	public void ItemClicked( UIElement element, ProgressionAreaData area )
	{
		if( element == selectedMountainElement ) {
		}
	}
	
	public void ItemSelected( UIElement element, ProgressionAreaData area ) 
	{
		if(area == null) {
			Util.DebugLogError("Selected null area");
			return;
		}
		selectedArea = area;
	
		// For example, with three dots and scrollIndex 1, dot 1 turns white and dots 0 and 2 turn
		// grey.
		for(int i=0; i<pageStatusElements.Length; i++) {
			if(i == scrollInterface.scrollIndex) {
				pageStatusElements[i].SetColor(Color.white);
			} else {
				pageStatusElements[i].SetColor(Color.gray);
			}
		}
		
		// Areas that need the full game always show Buy, which BuyButtonClicked routes to the
		// full-game offer.
		if( !SaveDataInterface.IsFullGameUnlocked() && area.requiresFullGamePurchase ) {
			if( !scrollInterface.isMoving ) {
				UIMobilePersistentMenu.instance.SetBuyButtonDisabled(false);
			}
			UIMobilePersistentMenu.instance.SetBuyButtonToBuy();
		} else {
			
			bool isMountainPurchased = SaveDataInterface.curSaveData.purchasedMountains.Contains( area.area );

			if( !scrollInterface.isMoving ) {
				// The button is left as it was only when the area is bought but still locked by
				// medal points.
				if(ProgressionInterface.IsAreaUnlocked(area) || !isMountainPurchased) {
					UIMobilePersistentMenu.instance.SetBuyButtonDisabled(false);
				}
			}
				
				
			// Only a bought and unlocked area becomes the saved selectedArea; a bought but locked
			// one shows Select yet keeps the previous saved area.
			if( isMountainPurchased ) {
				
				if(ProgressionInterface.IsAreaUnlocked(area)) {
					SaveDataInterface.curSaveData.selectedArea = area.area;
				} 
				UIMobilePersistentMenu.instance.SetBuyButtonToSelect();
				
			} else {
				UIMobilePersistentMenu.instance.SetBuyButtonToBuy();
			}
		}
		
		selectedMountainElement = element;
		
	}

	/// <summary>
	/// Draws one card in one of four states: hidden cost info while the full game is needed, lock
	/// and price when not bought, lock and points needed when bought but locked, and earned over
	/// total medal points when unlocked.
	/// </summary>
	public void UpdateElement( UIElement element, ProgressionAreaData area )
	{
		if(area == null) {
			element.SetEnabled(false);
			return;
		} else {
			element.SetEnabled(true);
		}
		element["Icon"].SetTexture(AssetManager.instance.GetTexture(area.icon));
		
		bool isMountainIncomplete = ProgressionInterface.HasIncompleteLevel(area);
		bool isMountainPurchased = SaveDataInterface.curSaveData.purchasedMountains.Contains( area.area );
	
		UIElement lockImage = element["LockImage"];
		UIElement priceImage = element["CostImage"]; 
		UIElement medalPoints = element["MedalPoints"];
		UIElement newIndicator = element["NewIndicator"];
		
		if(SaveDataInterface.IsFullGameUnlocked() || !area.requiresFullGamePurchase) {
			// The new marker appears only on a bought area that still has an incomplete level,
			// outside demo builds.
			if(isMountainPurchased && isMountainIncomplete && !PersistentData.IS_DEMO) {
				newIndicator.SetEnabled(true);
			} else {
				newIndicator.SetEnabled(false);
			}
			if( isMountainPurchased ) {	
				if(ProgressionInterface.IsAreaUnlocked(area) ) {
					medalPoints.SetEnabled(true);
					
					lockImage.SetEnabled(false);
					priceImage.SetEnabled(false);
	
					// For example, 12 points earned out of 30 available shows "12/30".
					element.ChangeData("MedalPoints", ProgressionInterface.GetAreaMedalPoints(area) + "/" + ProgressionInterface.GetTotalAreaMedalPoints(area));
					element.ChangeData("UnlockCost", string.Empty);
					element.ChangeData("Price", string.Empty);
				} else {
					medalPoints.SetEnabled(false);
					lockImage.SetEnabled(true);
					priceImage.SetEnabled(false);
					
					element.ChangeData("MedalPoints", string.Empty);
					element.ChangeData("UnlockCost", ProgressionInterface.GetMedalPointsToUnlockArea(area));
					element.ChangeData("Price", string.Empty);
				}
				
			} else {
				medalPoints.SetEnabled(false);
				lockImage.SetEnabled(true);
				priceImage.SetEnabled(true);
				
				element.ChangeData("MedalPoints", string.Empty);
				element.ChangeData("UnlockCost", string.Empty);
				// The price is formatted with group separators and no decimals after a leading
				// "|"; for example, 2500 becomes "2,500" under an English culture.
				element.ChangeData("Price", "|" + area.price.ToString("N0"));
			}
		} else {
			medalPoints.SetEnabled(false);
			lockImage.SetEnabled(false);
			priceImage.SetEnabled(false);
			
			element.ChangeData("MedalPoints", string.Empty);
			element.ChangeData("UnlockCost", string.Empty);
			element.ChangeData("Price", string.Empty);
		}
		
		// The selection frame is cleared on every redraw.
		element["SelectedFrame"].SetEnabled(false);
	}
	
	/// <summary>
	/// Overload matching the persistent menu's buy event, so a real tap is never forced.
	/// </summary>
	public void BuyButtonClicked()
	{
		BuyButtonClicked(false);
	}
	
	/// <summary>
	/// When forcePurchase is true, the in-game money path is skipped and the full-game offer opens,
	/// and if the store cannot purchase, no disabled-purchases dialog is shown.
	/// </summary>
	public void BuyButtonClicked(bool forcePurchase)
	{
		if(PersistentData.IS_DEMO) {
			return;
		}
		
		Util.DebugLog("MountainSelect: Buy button clicked");
		if(scrollInterface != null) {
			// Acts on the card currently in the scroll list rather than on selectedArea.
			ProgressionAreaData area = scrollInterface.GetComparison();	
			
			if(area == null) {
				return;
			}
				
			if( SaveDataInterface.IsFullGameUnlocked() || !area.requiresFullGamePurchase ) {
				if(!forcePurchase) {
					// An area that is already bought falls through to the return with nothing
					// done.
					if( !SaveDataInterface.curSaveData.purchasedMountains.Contains( area.area ) ) {
						// Money must be above zero and cover the price; for example, 1000 against
						// a price of 1500 calls CannotAffordItem(1500), and even a zero price
						// needs positive money.
						if( SaveDataInterface.curSaveData.money > 0 && SaveDataInterface.curSaveData.money >= area.price ) {
							SaveDataInterface.curSaveData.purchasedMountains.Add( area.area );
							SaveDataInterface.curSaveData.money -= area.price;
							// Saves right after deducting, so the purchase and the new balance
							// persist together.
							SaveDataInterface.Save();
							scrollInterface.Select();
							Analytics.Event("MountainSelect:ItemPurchased", area.area.ToString());
							
							UIMobilePersistentMenu.instance.SetBuyButtonToSelect();
							UIMobilePersistentMenu.instance.PlayBuySound();
						} else {
							UIMobilePersistentMenu.instance.CannotAffordItem(area.price);
							Analytics.Event("MountainSelect:CannotAfford", area.area.ToString());
						}
					}
					
					return;
				}
			}

			// Reached for full-game areas, or when forced; the flag set here lets
			// MountainSelectCallback tell this dialog apart.
			if(PurchaseManager.CanPurchase()) {
				isPurchaseFullGameDialog = true;
				UILoader.instance.SetupStandardDialog("PURCHASE FULL GAME", 
				                                  "Additional content is available to users who purchase the full game." +
					                              "\n\n" + 
				                                  "Purchasing the full game will grant you access to additional mountains, boards, board skins, tricks, and an additional character." + 
				                                  "\n\n" +
				                                  "To purchase the full game now click BUY.", 
				                                  "BUY", "CANCEL");
				ScreenElement.DoDialog(UILoader.instance.standardDialog);
			} else if(!forcePurchase) {
				UILoader.instance.SetupInfoDialog("PURCHASING DISABLED", "In-App purchases are currently disabled.\n\nPlease check your settings to make sure In-App purchases are enabled, and try again.");
				ScreenElement.DoDialog(UILoader.instance.infoDialog);
			}
		}
	}
	
	/// <summary>
	/// Handles only dialog OK and Cancel, returning true to mark them handled. OK from the info
	/// dialog also arrives here, but with the flag false it only closes.
	/// </summary>
	bool MountainSelectCallback(UIElement element, UIEvent ev)
	{
		if( ev == UIEvent.DialogOK ) {
			if(isPurchaseFullGameDialog) {
				PurchaseManager.Purchase(GetFullGameID());
				isPurchaseFullGameDialog = false;
			} 
			return true;
		}
		
		if( ev == UIEvent.DialogCancel ) {
			if(isPurchaseFullGameDialog) {
				isPurchaseFullGameDialog = false;
			}
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Joins a fixed store prefix to FULL_GAME_PRODUCT_ID.
	/// </summary>
	public static string GetFullGameID()
	{
		return "com.galrarex.summitxsnowboard.normal.tryandbuy.google.global.android.common." + FULL_GAME_PRODUCT_ID;
	}
	
	/// <summary>
	/// Ignored while the grid is open; a medal-locked area shows the points still needed and plays
	/// the fail sound instead of opening the grid.
	/// </summary>
	public void SelectButtonClicked()
	{
		if(!isMapSelectActive) {
			if(ProgressionInterface.IsAreaUnlocked(selectedArea)) {
				ShowMapSelect();
			} else {
				UIMobilePersistentMenu.instance.NotEnoughMedals(ProgressionInterface.GetMedalPointsToUnlockArea(selectedArea));
				UIMobilePersistentMenu.instance.PlayFailSound();
			}
		}
	}

	/// <summary>
	/// ShowMapSelect and HideMapSelect pair the back button subscription, so BackButtonClicked is
	/// hooked only while the grid is open.
	/// </summary>
	void ShowMapSelect()
	{
		isMapSelectActive = true;
		MapSelect_OnScreenEnable();
		UIMobilePersistentMenu.backButtonClicked += BackButtonClicked;
	}
	
	void HideMapSelect()
	{
		isMapSelectActive = false;
		MapSelect_OnScreenDisable();
		UIMobilePersistentMenu.backButtonClicked -= BackButtonClicked;
	}
	
	/// <summary>
	/// In non-demo builds with the grid open, back closes the grid and stays on this page, but only
	/// while the screen element is enabled; otherwise it returns false and leaves the event
	/// unhandled. Any other case goes to the previous shell screen.
	/// </summary>
	public bool BackButtonClicked()
	{
		if(!PersistentData.IS_DEMO && isMapSelectActive) {
			if(ScreenElement.enabled) {
				HideMapSelect();
				return true;
			}
		} else {
			ShellManager.instance.GoBackShellScreenIgnoreStates();
			return true;
		}
		return false;
	}

	#region Map Select Stuff
	
	/// <summary>
	/// Builds one UIMapElement per MapGrid list element in list order, so button i later shows
	/// level i of the area; clearing first keeps a second Init from duplicating buttons.
	/// </summary>
	public void MapSelect_Init()
	{
		mapButtons.Clear();
		
		mapGridElement = mapSelectRoot["MapGrid"];
		bgOverlay = mapSelectRoot["BlackoutOverlay"];
		
		bgOverlay.SetTexture(GUIStandards.instance.whiteTexture);
		// The white texture tinted black at 0.8 alpha gives a translucent blackout behind the
		// grid.
		bgOverlay.SetColor(new Color(0.0f,0.0f,0.0f,1.0f));
		bgOverlay.SetAlphaRecursively(0.8f);
		bgOverlay.isInteractive = true;
		if(mapGridElement.listInfo != null && mapGridElement.listInfo.listelems != null) {
			Util.DebugLog("Initializing Map Select, found " + mapGridElement.listInfo.listelems.Length + " list elems!");
			for(int i = 0; i < mapGridElement.listInfo.listelems.Length; i++) {
				UIMapElement mapElement = new UIMapElement();
				
				mapElement.baseElement = mapGridElement.listInfo.listelems[i];
				mapElement.baseElement.SetEnabled(false, true);
	
				mapElement.lockedButton = mapElement.baseElement["LockedButton"];
				mapElement.incompleteButton = mapElement.baseElement["IncompleteButton"];
				mapElement.namePlate = mapElement.baseElement["NamePlate"];
				
				for(int j = 0; j < mapElement.medalIcons.Length; j++) {
					// Each medal icon child is looked up by enum name plus "Icon", so index j
					// matches (int)Medal, and RefreshMap relies on this when comparing with
					// save.medal.
					mapElement.medalIcons[j] = mapElement.baseElement[((Medal)j).ToString() + "Icon"];
				}	
				
				// Normal taps go to UnselectOtherButtons and taps on locked runs go to
				// LockedButtonCallback.
				mapElement.Init(UnselectOtherButtons, LockedButtonCallback);
				mapButtons.Add(mapElement);
				
			}
		} else {
			Util.DebugLogError("UIMobileMap: Could not initialize MapGrid! Blame the artist!");
		}
		
		MapSelect_Reset();
	}
	
	/// <summary>
	/// Copies the chosen level's load settings into PersistentData before LoadNextLevel, then
	/// closes the grid and stops any playing music, clearing the music player's track info.
	/// </summary>
	void MapSelect_Ride()
	{
		if(selectedLevelData == null) {
			return;
		}
		
		PersistentData.instance.nextLevel = selectedLevelData.levelToLoad;
		PersistentData.instance.nextProgression = selectedLevelData.progressionToLoad;
		PersistentData.instance.nextArtIndex = selectedLevelData.levelArtIndex;
		PersistentData.instance.nextLoadingScreen = selectedLevelData.loadingScreen;

		PersistentData.instance.LoadNextLevel();
		
		HideMapSelect();

		// stop music
		if(SoundManager.instance != null && SoundManager.instance.audio.isPlaying) {
			SoundManager.instance.audio.Stop();
			SoundManager.instance.audio.clip = null;
			
			UIMobilePersistentMenu.SetMusicPlayerData(string.Empty,string.Empty);
		}
	}

	public void MapSelect_OnScreenEnable()
	{
    	mapSelectRoot.SetEnabled(true);
    	mapGridElement.SetEnabled(true);
		// Cleared so a run chosen during an earlier visit cannot be ridden.
		selectedLevelData = null;
		UIMobilePersistentMenu.instance.ToggleBuyButton(false);
		MapSelect_Reset();
    	MapSelect_RefreshMap();
		Analytics.Screen("MapSelect");
	}

	public void MapSelect_OnScreenDisable()
	{
    	mapSelectRoot.SetEnabled(false);
    	mapGridElement.SetEnabled(false);
		UIMobilePersistentMenu.instance.SetBuyButtonDisabled(false);
		UIMobilePersistentMenu.instance.ToggleBuyButton(true,true);
	}

	public void MapSelect_Reset()
	{
		selectedElement = null;
		for(int i = 0; i < mapButtons.Count; i++) {
			mapButtons[i].Reset(mapGridElement.enabled);
		}
	}
	
	/// <summary>
	/// Static entry point for callers without a page reference; it does nothing until the page
	/// exists and is initialized.
	/// </summary>
	public static void MapSelect_RefreshMapStatic()
	{
		if(instance == null) {
			return;
		}
		
		if(instance.isInitialized) {
			instance.MapSelect_RefreshMap();
		}
	}
	
	/// <summary>
	/// Resets every button, then fills the first areaData.levels.Count buttons with the selected
	/// area's levels, leaving the rest in their reset state.
	/// </summary>
	public void MapSelect_RefreshMap()
	{
		RefreshLevelInfo();
		
		ProgressionAreaData areaData = ProgressionInterface.GetSelectedAreaData();
		
		for(int i = 0; i < mapButtons.Count; i++) {
			mapButtons[i].Reset(mapGridElement.enabled);
			ProgressionLevelData levelData = ProgressionInterface.GetLevelData(areaData.area, i);
			// The level id is shown only in debug builds, for example "[42]".
			if(levelData != null && FREEFALL.DEBUG) {
				mapButtons[i].baseElement.ChangeData("ID", "[" + levelData.id + "]");
			} else {
				mapButtons[i].baseElement.ChangeData("ID", string.Empty);
			}
		}
		
		for(int i = 0; i < areaData.levels.Count; i++) {
			if(areaData.levels[i] == null) {
				continue;
			}
			mapButtons[i].StoreMapElement(mapButtons[i]);
			mapButtons[i].StoreLevelData(areaData.levels[i]);
			
			if(ProgressionInterface.IsLevelUnlocked(areaData.levels[i])) {
				
				if(PersistentData.IS_DEMO && !mapButtons[i].baseElement.enabled) {
					mapButtons[i].baseElement.SetEnabled(true);
				}
				mapButtons[i].baseElement.ChangeData("MC", string.Empty);
			
				ProgressionLevelSaveData save = ProgressionInterface.GetLevelSaveDataById(areaData.levels[i].id);
				if(!PersistentData.IS_DEMO && save != null && save.IsComplete()) {
					for(int j = 0; j < mapButtons[i].medalIcons.Length; j++) {
						// Only the icon whose index equals the earned medal is enabled.
						if(j == (int)save.medal) {
							mapButtons[i].medalIcons[j].SetEnabled(true);
						}
					}
				}
				
				mapButtons[i].namePlate.ChangeData("LevelName", areaData.levels[i].name);
				mapButtons[i].namePlate.SetEnabled(true);
				
				if(mapButtons[i].incompleteButton != null) {
					mapButtons[i].incompleteButton.SetEnabled(true);
					// Unlocked but unfinished runs get the new marker, with their save data
					// attached as userdata.
					if(!PersistentData.IS_DEMO && !ProgressionInterface.IsLevelComplete(areaData.levels[i])) {
						mapButtons[i].newIndicator.SetEnabled(true);
						mapButtons[i].newIndicator.userdata = save;
					} 
				}
			} else {
				if(mapButtons[i].lockedButton != null) {
					mapButtons[i].lockedButton.SetEnabled(true);
				}
				// MC shows the required medals on locked runs and is blanked on unlocked ones.
				mapButtons[i].baseElement.ChangeData("MC", areaData.levels[i].requiredMedals );
			}
		}
	}
	
	/// <summary>
	/// Takes the area name from the saved selectedArea and shows it in upper case.
	/// </summary>
	private void RefreshLevelInfo()
	{
		if(mapGridElement != null) {
			ProgressionAreaData areaData = ProgressionInterface.GetAreaData(SaveDataInterface.curSaveData.selectedArea);
			mapGridElement.ChangeData("AreaName", areaData.name.ToUpper());
		}
	}
	
	public override void UpdatePage ()
	{
		// The refresh runs here on the next update, not inside the click handler.
		if(refreshLevelInfo) {
			RefreshLevelInfo();
			refreshLevelInfo = false;
		}
	}
	
	/// <summary>
	/// On a change or double click, opens an info dialog listing the medal point values: gold 3,
	/// silver 2 and bronze 1.
	/// </summary>
	public bool LockedButtonCallback(UIElement element, UIEvent ev) 
	{
		if(ev == UIEvent.ButtonOnChanged || ev == UIEvent.DoubleClick) {
			UILoader.instance.SetupInfoDialog("RUN LOCKED", GUIStandards.GetUIColorCode(GUIStandardColors.UI_DialogBody_Text) + "This run is currently locked. You must get more " + GUIStandards.GetUIColorCode(GUIStandardColors.UI_MedalPoints) + "Medal Points" + GUIStandards.GetUIColorCode(GUIStandardColors.UI_DialogBody_Text) + " to play this run.\n\n" + 
				GUIStandards.GetUIColorCode(GUIStandardColors.UI_GoldMedal_Text) + "Gold Medal: 3 Medal Points\n" +
				GUIStandards.GetUIColorCode(GUIStandardColors.UI_SilverMedal_Text) + "Silver Medal: 2 Medal Points\n" +
				GUIStandards.GetUIColorCode(GUIStandardColors.UI_BronzeMedal_Text) + "Bronze Medal: 1 Medal Point");
			ScreenElement.DoDialog(UILoader.instance.infoDialog);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Starts a run: it reads the UIMapElement stored in the parent's userdata, logs the level to
	/// analytics, records the selection and calls MapSelect_Ride. It returns false when there is no
	/// parent or userdata, leaving the event unhandled.
	/// </summary>
	public bool UnselectOtherButtons(UIElement element, UIEvent ev)
	{
		if(ev == UIEvent.ButtonOnChanged || ev == UIEvent.DoubleClick) {
			if(element.parent == null || element.parent.userdata == null) {
				return false;
			}
				
			UIMapElement mapElement = (UIMapElement)element.parent.userdata;
			ProgressionLevelData levelData = null;
			
			if(mapElement != null) {
				levelData = mapElement.levelData;
			}	
				
			selectedParams.Clear();
			selectedParams.Add("levelName", levelData.name);
			selectedParams.Add("id", levelData.id.ToString());
			selectedParams.Add("levelArea", levelData.area.ToString());
			Analytics.Event("SelectedMap:DoubleClick", selectedParams);
				
			selectedElement = mapElement;
			selectedLevelData = levelData;
			
			MapSelect_Ride();
			
			// The area name is rewritten on the next UpdatePage.
			refreshLevelInfo = true;
			
			return true;
		}
		return false;
	}
	
	#endregion
}
