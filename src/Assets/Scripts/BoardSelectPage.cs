/*
 * Drives a board-picking screen. Init loads every board item, sorts them, finds the stat meters
 * inside the info frame and hands the array to a UIScrollInterface whose events call back into
 * this page. While the screen is shown, scrolling fires CompareBoards to draw stat differences and
 * relabel the shared Buy/Select button. BoardSelected commits a board to PersistentData and the
 * save data, and BuyButtonClicked spends money from the save data. OnScreenEnable subscribes to
 * the persistent menu's static button events and OnScreenDisable removes them, so the two must
 * stay paired.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardSelectPage : ShellPage{

	#region Variables

	/// <summary>
	/// Boards in display order; the same array goes to the scroll interface and is searched in
	/// OnScreenEnable for the saved board.
	/// </summary>
	private Item[] theBoardItems;

	private UIElement boardInfoFrame;
	private UIElement skinButton;
	private UIElement skinIcon;
	private UIElement airTimeBar;
	private UIElement airControlBar;
	private UIElement acrobaticsBar;
	private UIElement speedBar;
	private UIElement toughnessBar;
	/// <summary>
	/// Each Delta element overlays its meter and shows the gain (green) or loss (red) against the
	/// compared board, as drawn by SetupStatBar.
	/// </summary>
	private UIElement airTimeBarDelta;
	private UIElement airControlBarDelta;
	private UIElement acrobaticsBarDelta;
	private UIElement speedBarDelta;
	private UIElement toughnessBarDelta;

	private UIScrollInterface<Item> scrollInterface;
	/// <summary>
	/// Set by BoardSelectCallback when leaving for the skin screen so OnScreenDisable skips the
	/// transition back to the character idle; cleared again in OnScreenEnable.
	/// </summary>
	private bool isSelectingSkin;
	/// <summary>
	/// False as initialized, so Init keeps the plain sorted order unless this value is changed.
	/// </summary>
	private bool putLockedBoardsAtBottomOfList = false;

	#endregion

	/// <summary>
	/// Comparison for List.Sort that orders ascending by the item field's CompareTo, so the list
	/// follows that value rather than name or price.
	/// </summary>
	public static int BoardSortByItem(Item item1, Item item2) {
		return item1.item.CompareTo(item2.item);
	}

	public override void Init () {
		// Initialize is also called in LoadSecondaryAssets, so either method can run first.
		ItemManager.instance.Initialize();

		List<Item> items = ItemManager.instance.GetAllItemsOfType(CharacterSlot.Board);
		items.Sort(new System.Comparison<Item>(BoardSortByItem));
		
		boardInfoFrame = ScreenElement["BoardInfoFrame"];
		skinButton = boardInfoFrame["SelectSkinButton"];
		skinIcon = boardInfoFrame["SelectedSkin"];
		airTimeBar = boardInfoFrame["AirTimeMeter"];
		airControlBar = boardInfoFrame["AirControlMeter"];
		acrobaticsBar = boardInfoFrame["AcrobaticsMeter"];
		speedBar = boardInfoFrame["SpeedMeter"];
		toughnessBar = boardInfoFrame["ToughnessMeter"];
		airTimeBarDelta = boardInfoFrame["AirTimeMeterDelta"];
		airControlBarDelta = boardInfoFrame["AirControlMeterDelta"];
		acrobaticsBarDelta = boardInfoFrame["AcrobaticsMeterDelta"];
		speedBarDelta = boardInfoFrame["SpeedMeterDelta"];
		toughnessBarDelta = boardInfoFrame["ToughnessMeterDelta"];
		
		ScreenElement.AddCallback(BoardSelectCallback);

		// is this crappy?  a little, but it gets the job done to preserve the sort order we want
		if (SaveDataInterface.curSaveData != null && SaveDataInterface.curSaveData.purchasedItems != null && putLockedBoardsAtBottomOfList)
		{
			List<Item> purchasedItems = new List<Item>();
			List<Item> notPurchasedItems = new List<Item>();

			// Stable partition of the sorted list: purchased boards first, then the rest, each
			// group keeping its sort order. For sorted A, B, C, D with B and D purchased, the
			// result is B, D, A, C.
			for(int i = 0; i < items.Count; ++i)
			{
				bool hasPurchasedThisItem = false;
				for(int j = 0; j < SaveDataInterface.curSaveData.purchasedItems.Count; ++j)
				{
					if(items[i].item == SaveDataInterface.curSaveData.purchasedItems[j])
					{
						purchasedItems.Add(items[i]);
						hasPurchasedThisItem = true;
						break;
					}
				}

				if( ! hasPurchasedThisItem)
				{
					notPurchasedItems.Add(items[i]);
				}

			}
			items.Clear();
			items.AddRange(purchasedItems);
			items.AddRange(notPurchasedItems);
		}


		theBoardItems = items.ToArray();
		
		// Handlers are attached only on the first Init, so calling Init again does not subscribe
		// them twice.
		if(scrollInterface == null){
			scrollInterface = new UIScrollInterface<Item>();
			scrollInterface.UpdateElement += BoardUpdateElement;
			scrollInterface.ItemSelected += BoardSelected;
			scrollInterface.ComparingItems += CompareBoards;
			scrollInterface.ElementClicked += SimulateClick;
			scrollInterface.ScrollStarted += ScrollStarted;
		}
		
		scrollInterface.Initialize(gameObject, ScreenElement["BoardInfoBox"], theBoardItems, 2, true);
	}
	
	// Called whenever the state changes to enable and show the elements of our screen
	public override void OnScreenEnable () {
		base.OnScreenEnable ();
		
		// These are static events that outlive the page, so each subscription here is removed in
		// OnScreenDisable; without that, a hidden page would still react to the shared buttons and
		// handlers would pile up on each visit.
		UIMobilePersistentMenu.buyButtonClicked += BuyButtonClicked;
		UIMobilePersistentMenu.selectButtonClicked += SelectButtonClicked;
		
		// don't collapse when coming from the bank
		if (BankPage.WasJustActive())
		{
			// Activating with no item leaves the scroll where it was, so returning from the bank
			// keeps the board the player was viewing and leaves the menu buttons untouched.
			scrollInterface.Activate();
		}
		else
		{
			// find our item in our list of presented items
			for(int t = 0; t < theBoardItems.Length; t++){
				// If the saved board is not in the list, no Activate call is made on this path.
				if(theBoardItems[t].item == SaveDataInterface.curSaveData.selectedBoard){
					Util.DebugLog("activating BOARD scroll interface with selected item: " + theBoardItems[t].item);
					scrollInterface.Activate(theBoardItems[t]);
					break;
				}
			}

			// The board scrolled to is the saved one, which is already current, so the button
			// starts as a disabled Select.
			UIMobilePersistentMenu.instance.SetBuyButtonDisabled(true);
			UIMobilePersistentMenu.instance.SetBuyButtonToSelect();
			UIMobilePersistentMenu.instance.ToggleBuyButton(true);
			UIMobilePersistentMenu.instance.ToggleBackButton(true);
		}
		
		ShellCameraManager.SetCameraPosition(ShellCameraPosition.BoardMenu);
		
		Item skin = ItemManager.instance.GetItem(SaveDataInterface.curSaveData.selectedSkin);
		// Skipped when the saved skin matches no item, leaving the previous icon.
		if(skin != null) skinIcon.SetTexture(AssetManager.instance.GetTexture(skin.icon));
		// make sure nothing is different from the idle
		
		ShellCharacterManager.instance.animManager.TrainsitionToNewIdle("CharSelect2BoardSelect", "BoardSelect");
		
		isSelectingSkin = false;

		Analytics.Screen("CharacterSelect");
	}

	public override void OnScreenDisable () {
		// auto saves your selections
		SaveDataInterface.Save();
		
		// Saving first writes the board set by BoardSelected and any purchases each time the
		// screen closes.
		base.OnScreenDisable();
		
		UIMobilePersistentMenu.buyButtonClicked -= BuyButtonClicked;
		UIMobilePersistentMenu.selectButtonClicked -= SelectButtonClicked;
		scrollInterface.Deactivate();
		
		// make sure nothing is different from the idle
		if(!isSelectingSkin) ShellCharacterManager.instance.animManager.TrainsitionToNewIdle("BoardSelect2CharSelect", "CharacterSelect");
	}

	protected override void LoadSecondaryAssets () {
		ItemManager.instance.Initialize();
		
		List<Item> items = ItemManager.instance.GetAllItemsOfType(CharacterSlot.Board);
		
		// Nothing is loaded when either the board list or the asset manager is missing; null
		// entries are skipped.
		if(items == null || AssetManager.instance == null) return;
		
		for(int i = 0; i < items.Count; i++){
			if(items[i] == null) continue;
			
			Texture texture = AssetManager.instance.GetTexture(items[i].icon);
		}
	}
	
	/// <summary>
	/// Commits a board. It redraws all five meters with a zero comparison value, which leaves each
	/// delta bar empty. It then writes the board to PersistentData and curSaveData so
	/// RefreshInventory shows it, and returns the button to a disabled Select. Null items or items
	/// without board data are logged and ignored.
	/// </summary>
	public void BoardSelected(UIElement element, Item item){
		if(item == null || item.board == null) { Util.DebugLogError("Selected null item or an item with a null board"); return; }
		
		SetupStatBar(airTimeBar, airTimeBarDelta, item.board.airTime, 0, true);
		SetupStatBar(airControlBar, airControlBarDelta, item.board.airControl, 0, true);
		SetupStatBar(acrobaticsBar, acrobaticsBarDelta, item.board.acrobatics, 0, true);
		SetupStatBar(speedBar, speedBarDelta, item.board.speed, 0, true);
		SetupStatBar(toughnessBar, toughnessBarDelta, item.board.toughness, 0, true);

		ScreenElement.ChangeData("BoardName", item.name);
		
		PersistentData.instance.SetBoard(item.item);
		SaveDataInterface.curSaveData.selectedBoard = item.item;
		
		ShellCharacterManager.instance.RefreshInventory();
		
		UIMobilePersistentMenu.instance.SetBuyButtonDisabled(true);
		UIMobilePersistentMenu.instance.SetBuyButtonToSelect();
	}
	
	/// <summary>
	/// Draws each stat as itemA's value plus the change toward itemB. The button label follows
	/// whether itemB is in purchasedItems. The button is enabled only when the two are different
	/// objects and the scroll has stopped, because ScrollStarted disabled it.
	/// </summary>
	public void CompareBoards (Item itemA, Item itemB) {
		if(itemA != null && itemB != null){
			CompareStats(airTimeBar, airTimeBarDelta, itemA.board.airTime, itemB.board.airTime);
			CompareStats(airControlBar, airControlBarDelta, itemA.board.airControl, itemB.board.airControl);
			CompareStats(acrobaticsBar, acrobaticsBarDelta, itemA.board.acrobatics, itemB.board.acrobatics);
			CompareStats(speedBar, speedBarDelta, itemA.board.speed, itemB.board.speed);
			CompareStats(toughnessBar, toughnessBarDelta, itemA.board.toughness, itemB.board.toughness);
		}
		
		bool isComparedBoardPurchased = false;
		for(int i = 0; i < SaveDataInterface.curSaveData.purchasedItems.Count; i++){
			if(SaveDataInterface.curSaveData.purchasedItems[i] == itemB.item) {
				isComparedBoardPurchased = true;
				break;
			}
		}
		
		if(!scrollInterface.isMoving){
			UIMobilePersistentMenu.instance.SetBuyButtonDisabled(itemA == itemB);
		}
		
		if(isComparedBoardPurchased){
			UIMobilePersistentMenu.instance.SetBuyButtonToSelect();
		}else{
			UIMobilePersistentMenu.instance.SetBuyButtonToBuy();
		}
		
		if(itemB != null) ScreenElement.ChangeData("BoardName", itemB.name);
	}
	
	/// <summary>
	/// Fills one scroll slot. A null item hides it; otherwise the icon is set and the new-item
	/// marker is always hidden. Owned boards hide the price panel and unowned ones show their
	/// price. The selected frame appears only for an owned board equal to selectedBoard.
	/// </summary>
	public void BoardUpdateElement(UIElement element, Item item){
		if(item == null){
			element.SetEnabled(false);
		}else{
			element.SetEnabled(true);
			
			UIElement moneyElement = element["PricePanelCC"];
			
			bool isItemPurchased = false;
			bool isItemSelected = false;
			
			for(int i = 0; i < SaveDataInterface.curSaveData.purchasedItems.Count; i++){
				if(SaveDataInterface.curSaveData.purchasedItems[i] == item.item) {
					isItemPurchased = true;
					break;
				}
			}

			element.SetEnabled(true);
			element["BoardIcon"].SetTexture(AssetManager.instance.GetTexture(item.icon));
			element["NewIndicator"].SetEnabled(false);
			
			if(isItemPurchased){
				element.ChangeData("BoardPrice", "");
				moneyElement.SetEnabled(false);
				
				if(item.item == SaveDataInterface.curSaveData.selectedBoard){
					isItemSelected = true;
				}
			}else{
				// N0 gives group separators and no decimals, so 1500 becomes 1,500 under a culture
				// that uses commas.
				element.ChangeData("BoardPrice", "|" + item.price.ToString("N0"));
				moneyElement.SetEnabled(true);
			}
			
			element["SelectedFrame"].SetEnabled(isItemSelected);
		}
	}
	
	/// <summary>
	/// Stats are divided by 10 to become bar fractions. The delta bar spans from valueA to valueB
	/// only when valueB is larger; otherwise it collapses to 0..0. Example: valueA 6 and valueB 8
	/// give a main bar of 0 to 0.6 and a delta bar of 0.6 to 0.8.
	/// </summary>
	private void SetupStatBar(UIElement bar, UIElement deltaBar, int valueA, int valueB, bool isPositive){
		float a = valueA/10f;
		float b = valueB/10f;
		
		// setup for when we're not comparing anything
		bar.SetBarValue(0f, a);
		
		if(b > a){
			deltaBar.SetBarValue(a, b);
		} else{
			deltaBar.SetBarValue(0f, 0f);
		}
		
		if(isPositive){
			deltaBar.SetColor(Color.green);
		}else{
			deltaBar.SetColor(Color.red);
		}
	}
	
	/// <summary>
	/// Orders the two stats so the main bar shows the smaller one and the delta bar covers the gap.
	/// Example: statA 7 and statB 4 give a bar of 0 to 0.4 with a red delta from 0.4 to 0.7;
	/// swapped, the delta is green. Equal stats count as positive but leave the delta empty.
	/// </summary>
	private void CompareStats(UIElement bar, UIElement deltaBar, int statA, int statB){
		int delta = statB - statA;
		bool isPositive = false;
		int barVal = 0;
		int deltaBarVal = 0;
		
		if(delta < 0){
			barVal = statB;
			deltaBarVal = statA;
		}else{
			isPositive = true;
			barVal = statA;
			deltaBarVal = statB;
		}
		
		SetupStatBar(bar, deltaBar, barVal, deltaBarVal, isPositive);
	}
	
	private void SimulateClick(){
		if(UIMobilePersistentMenu.instance != null) UIMobilePersistentMenu.instance.SimulateClick();
	}
	
	/// <summary>
	/// Disabled while moving; CompareBoards re-enables the button once isMoving is false.
	/// </summary>
	private void ScrollStarted(){
		if(UIMobilePersistentMenu.instance != null) UIMobilePersistentMenu.instance.SetBuyButtonDisabled(true);
	}
	
	/// <summary>
	/// Buys the board the scroll interface is comparing, and ignores boards already owned. A
	/// purchase needs money above zero and at least the price, so 1000 with a price of 750 leaves
	/// 250. The save is written before Select commits the board; otherwise the menu shows the
	/// cannot-afford notice with the price.
	/// </summary>
	public void BuyButtonClicked() {
		Util.DebugLog("BoardSelect: Buy button clicked");
		
		if(scrollInterface != null){
			Item selectedItem = scrollInterface.GetComparison();
			if(selectedItem == null) return;
			if(!SaveDataInterface.curSaveData.purchasedItems.Contains(selectedItem.item)){
				if(SaveDataInterface.curSaveData.money > 0 && SaveDataInterface.curSaveData.money >= selectedItem.price){
					SaveDataInterface.curSaveData.purchasedItems.Add(selectedItem.item);
					SaveDataInterface.curSaveData.money -= selectedItem.price;
					SaveDataInterface.curSaveData.hasPurchasedBoard = true;
					SaveDataInterface.Save();
					
					scrollInterface.Select();
					UIMobilePersistentMenu.instance.SetBuyButtonDisabled(true);
					UIMobilePersistentMenu.instance.SetBuyButtonToSelect();
					UIMobilePersistentMenu.instance.PlayBuySound();
					
					Analytics.Event("BoardSelect:ItemPurchased", selectedItem.item.ToString());
				}else{
					UIMobilePersistentMenu.instance.CannotAffordItem(selectedItem.price);
					Analytics.Event("BoardSelect:CannotAfford", selectedItem.item.ToString());
				}
			}
		}
	}
	
	public void SelectButtonClicked() {
		if(scrollInterface != null){
			scrollInterface.Select();
		}
	}

	public void BackButtonClicked()
	{
		// Back presses are ignored unless this page is the active one.
		if (!isActive)
			return;
		
		Util.DebugLog("BoardSelect: Back button clicked");
		ShellManager.instance.GoBackShellScreenIgnoreStates();
	}
	
	/// <summary>
	/// Returns true only for a click on the skin button, marking the event handled; isSelectingSkin
	/// is set first so OnScreenDisable skips its idle transition.
	/// </summary>
	public bool BoardSelectCallback( UIElement element, UIEvent ev ) {
		if( ev == UIEvent.ButtonClicked && element == skinButton){
			isSelectingSkin = true;
			ShellManager.instance.ActivateShellScreen("SkinSelect", string.Empty);
			return true;
		}
		return false;
	}
}
