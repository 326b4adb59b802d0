/*
 * A shell page that lets the player browse board skins in a scrolling list, preview them on the
 * character, buy them with save-data money and keep one as the selected skin. Init loads the skin
 * list and wires the scroll interface callbacks. OnScreenEnable subscribes to the persistent
 * menu's buy and select buttons and opens the list on the saved skin. ComparingItems previews the
 * skin being viewed, and ItemSelected records the chosen one. comparisonItem tracks the skin being
 * viewed, which buying acts on, while selectedItem is the skin saved when the page closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinSelectPage : ShellPage {
	
	private Item[] 	theItems;
	private Item 	selectedItem;
	private Item	comparisonItem;
	
	private UIElement infoFrame;
		
	private UIScrollInterface<Item> scrollInterface;

    /// <summary>
    /// Filled on the first InitializeScrollInterface call and reused afterwards, so later rebuilds
    /// show the same skins.
    /// </summary>
    private List<Item> allSkins = null;

    public override void Init() {
		ItemManager.instance.Initialize();

		infoFrame 	= ScreenElement["SkinInfoBox"];
		
		InitializeScrollInterface();
	}
	
	private void InitializeScrollInterface() {
        if (allSkins == null)
            allSkins = ItemManager.instance.GetAllItemsOfType(CharacterSlot.BoardSkin);

        theItems = allSkins.ToArray();
		
		// Handlers are attached only once, so rebuilding the list after a purchase does not
		// subscribe them twice.
		if (scrollInterface == null) {
			scrollInterface = new UIScrollInterface<Item>();
			scrollInterface.UpdateElement 		+= UpdateElement;
			scrollInterface.ItemSelected 		+= ItemSelected;
			scrollInterface.ComparingItems 		+= ComparingItems;
			scrollInterface.ElementClicked		+= SimulateClick;
			scrollInterface.ScrollStarted		+= ScrollStarted;
		}
		scrollInterface.Initialize(gameObject, ScreenElement["SkinElement"], theItems, 2, true);
	}
	
	public override void OnScreenEnable() {
		base.OnScreenEnable();
		
		UIMobilePersistentMenu.buyButtonClicked += BuyButtonClicked;
		UIMobilePersistentMenu.selectButtonClicked += SelectButtonClicked;
		
		ShellCameraManager.SetCameraPosition(ShellCameraPosition.SkinMenu);
		UIMobilePersistentMenu.SetState(PersistentMenuState.ShellActive);
		UIMobilePersistentMenu.instance.Update();
		UIMobilePersistentMenu.instance.SetBuyButtonDisabled(true);
		UIMobilePersistentMenu.instance.SetBuyButtonToSelect();
		UIMobilePersistentMenu.instance.ToggleBuyButton(true, true);
		UIMobilePersistentMenu.instance.ToggleBackButton(true);

		// Coming back from the bank page resumes the list as it was. Otherwise the list opens on
		// the saved skin; if no skin matches, selectedItem keeps its previous value, which is null
		// on first entry.
		if (BankPage.WasJustActive()) {
			scrollInterface.Activate();
		} else {
			for (int i = 0; i < theItems.Length; i++) {
				if (theItems[i].item == SaveDataInterface.curSaveData.selectedSkin) {
					selectedItem = theItems[i];
					comparisonItem = selectedItem;
					break;
				}
			}
			scrollInterface.Activate(selectedItem);
		}

        Analytics.Screen("SkinSelect");
    }
	
	public override void OnScreenDisable() {
		base.OnScreenDisable();
		// Previews in ComparingItems write the viewed skin into save data, so the committed
		// selectedItem is written back here before saving.
		if (selectedItem != null) {
			SaveDataInterface.curSaveData.selectedSkin = selectedItem.item;
			PersistentData.instance.SetBoardSkin(selectedItem.item);
			ShellCharacterManager.instance.RefreshInventory();
		}
		SaveDataInterface.Save();
		
		scrollInterface.Deactivate();
		
		// Matches the subscriptions in OnScreenEnable, so the static menu events stop reaching
		// this page while it is hidden.
		UIMobilePersistentMenu.buyButtonClicked -= BuyButtonClicked;
		UIMobilePersistentMenu.selectButtonClicked -= SelectButtonClicked;
	}

    protected override void LoadSecondaryAssets()
    {
        ItemManager.instance.Initialize();
        List<Item> items = ItemManager.instance.GetAllItemsOfType(CharacterSlot.BoardSkin);
        if (items == null || AssetManager.instance == null)
            return;

        // Preloads icons and materials for every skin and skips null entries.
        for (int i = 0; i < items.Count; ++i) {
            if (items[i] == null) continue;
            AssetManager.instance.GetTexture(items[i].icon);
            AssetManager.instance.GetMaterial(items[i].material);
        }
    }
	
	/// callbacks
	
	private void ScrollStarted() {
		// disable the buy button
		if (UIMobilePersistentMenu.instance != null) {
			UIMobilePersistentMenu.instance.SetBuyButtonDisabled(true);
		}
	}
	
	private void SimulateClick() {
		if (UIMobilePersistentMenu.instance != null) {
			UIMobilePersistentMenu.instance.SimulateClick();
		}
	}
	
	// We're comparing items - nothing is selected
	public void ComparingItems(Item itemA, Item itemB) {
		// Previews only when the list is not moving, so skins passing by during a scroll are not
		// applied.
		if (itemB != null  && !scrollInterface.isMoving) {
			comparisonItem = itemB;
			SaveDataInterface.curSaveData.selectedSkin = itemB.item;
			PersistentData.instance.SetBoardSkin(itemB.item);
			ShellCharacterManager.instance.RefreshInventory();
			
			bool isOwned = SaveDataInterface.curSaveData.purchasedItems.Contains(itemB.item);
			if (isOwned) {
				UIMobilePersistentMenu.instance.SetBuyButtonToSelect();
			} else {
				UIMobilePersistentMenu.instance.SetBuyButtonToBuy();
			}
			// The button stays disabled while the viewed skin is already the list's selection, so
			// it only acts on a different skin.
			UIMobilePersistentMenu.instance.SetBuyButtonDisabled(itemB == scrollInterface.GetSelection());
			
			infoFrame.ChangeData("SkinName", itemB.name);
		}
	}
	
	// We chose an item by stopping on the board, or cancelled by tapping the item again
	public void ItemSelected(UIElement element, Item item) {
		// check - does the player have this item?
		if (item == null) {
			Util.DebugLogError("Selected null item, or item with null skin");
			return;
		}

		bool isOwned = SaveDataInterface.curSaveData.purchasedItems.Contains(item.item);
		
		infoFrame.ChangeData("SkinName", item.name);
		if (isOwned) {
			UIMobilePersistentMenu.instance.SetBuyButtonToSelect();
		} else {
			UIMobilePersistentMenu.instance.SetBuyButtonToBuy();
		}
		
		selectedItem 		= item;
		comparisonItem		= item;
	}
	
	// Update each element list element when required.
	// (Only when it comes into or out of view).
	public void UpdateElement(UIElement element, Item item) {
		if (item == null) {
			element.SetEnabled(false);
			return;
		}
		element.SetEnabled(true);

		bool isOwned = SaveDataInterface.curSaveData.purchasedItems.Contains(item.item);
		// The logo shows for names starting with "automaton" in any letter case.
		element["AutomatonLogo"].SetEnabled(item.name.ToLower().StartsWith("automaton"));
		// Owned skins show no price; a skin with price 500 shows "|500".
		element.ChangeData("SkinPrice", isOwned ? string.Empty : "|" + item.price);
		element["PricePanelSkin"].SetEnabled(!isOwned);

		element["SkinIcon"].SetTexture(AssetManager.instance.GetTexture(item.icon));
		element["SelectedFrame"].SetEnabled(item == scrollInterface.GetSelection());
	}
	
	public void BuyButtonClicked() {
		// Check if we already have item
		if (SaveDataInterface.curSaveData.purchasedItems.Contains(comparisonItem.item)) {
			return;
		}
		
		//  and check if we have enough for this item
		if (SaveDataInterface.curSaveData.money > 0 && SaveDataInterface.curSaveData.money >= comparisonItem.price) {
			
			// give them the item
			SaveDataInterface.curSaveData.purchasedItems.Add(comparisonItem.item);
			SaveDataInterface.curSaveData.money -= comparisonItem.price;
			SaveDataInterface.curSaveData.hasPurchasedSkin = true;
			SaveDataInterface.Save();
			
			// refresh the buy / select buttons
			UIMobilePersistentMenu.instance.SetBuyButtonDisabled(true);
			UIMobilePersistentMenu.instance.SetBuyButtonToSelect();
			
			// refresh the scroll interface to show the title
			InitializeScrollInterface();
			scrollInterface.Activate(comparisonItem);
			
			// Simulate the select button being clicked,
			SelectButtonClicked();
			
			// Play some cash-ca-ching sound!
			UIMobilePersistentMenu.instance.PlayBuySound();

            Analytics.Event("BoardSelect:ItemPurchased", comparisonItem.item.ToString());
			
			selectedItem = comparisonItem;
		} else {
            UIMobilePersistentMenu.instance.CannotAffordItem(comparisonItem.price);

            Analytics.Event("BoardSelect:CannotAfford", comparisonItem.item.ToString());
        }
	}

	public void SelectButtonClicked() {
		if (scrollInterface != null) {
			// Commits the list's own selection first, then persists selectedItem and refreshes the
			// character's inventory.
			scrollInterface.Select();
		}
		if (selectedItem != null) {
			SaveDataInterface.curSaveData.selectedSkin = selectedItem.item;
			PersistentData.instance.SetBoardSkin(selectedItem.item);
			UIMobilePersistentMenu.instance.SetBuyButtonDisabled(true);
			ShellCharacterManager.instance.RefreshInventory();
		}
	}

	public void BackButtonClicked() {
		// Ignored unless this page is the active screen.
		if(!isActive) return;
		SaveDataInterface.Save();
		ShellManager.instance.GoBackShellScreenIgnoreStates();
	}
}
