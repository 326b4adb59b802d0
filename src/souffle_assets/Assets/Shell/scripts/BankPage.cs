/*
 * Drives the bank screen in the shell. On Init it takes every item with a monetary value from
 * ItemManager, sorts them by cash price and hands them to a scroll list. The list's callbacks fill
 * each row, record the selected item, and turn the buy button off while the list scrolls.
 * OnScreenEnable subscribes to the persistent menu's static buy and select events and
 * OnScreenDisable saves and unsubscribes, so the two must run in pairs. A buy press purchases the
 * last item reported by ItemSelected, using its itunesid.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BankPage : ShellPage
{
    private Item[] theItems;
    private Item selectedItem;

    private UIElement infoFrame;
    private UIScrollInterface<Item> scrollInterface;
    
    public BankPage()
    {
    }

    /// <summary>
    /// Set on every enable and cleared by WasJustActive; being static, it is shared by every
    /// BankPage instance.
    /// </summary>
    static bool wasJustActive = false;

    /// <summary>
    /// Ascending by cashprice, so 0.99 sorts before 4.99. List.Sort is not stable, so items with
    /// equal prices may come out in any order.
    /// </summary>
    public static int SortByCashPrice(Item item1, Item item2)
    {
        return item1.cashprice.CompareTo(item2.cashprice);
    }

    public override void Init()
    {
		ItemManager.instance.Initialize();

        List<Item> itemList = ItemManager.instance.GetAllItemsWithMonetaryValue();

        //sort all items withmonetaryvalue by dollar price
        itemList.Sort(BankPage.SortByCashPrice);

        theItems = itemList.ToArray();
		
		infoFrame = ScreenElement["BankInfoFrame"];
        UIElement backgroundOverlay = ScreenElement["backgroundOverlay"];
        backgroundOverlay.SetTexture(GUIStandards.instance.whiteTexture);
		backgroundOverlay.SetColor(new Color(0,0,0,1));
		backgroundOverlay.SetAlphaRecursively(0.6f);
		
		// Handlers are attached only when the interface is first created, so a repeat call to Init
		// rebuilds the data without stacking duplicate subscriptions.
		if( scrollInterface == null ) {
			scrollInterface = new UIScrollInterface<Item>();
	        scrollInterface.UpdateElement += this.UpdateElement;
	        scrollInterface.ItemSelected += this.ItemSelected;
			scrollInterface.ElementClicked += this.SimulateClick;
			scrollInterface.ScrollStarted += this.ScrollStarted;
			scrollInterface.ScrollStopped += this.ScrollStopped;
		}

        scrollInterface.Initialize( this.gameObject, ScreenElement["InfoBox"], theItems, 1, false );
    }

    public override void OnScreenEnable()
    {
        base.OnScreenEnable();

        wasJustActive = true;

        // These events are static; each += here is matched by a -= in OnScreenDisable, without
        // which a second enable would fire each handler twice.
        UIMobilePersistentMenu.buyButtonClicked += BuyButtonClicked;
        UIMobilePersistentMenu.selectButtonClicked += SelectButtonClicked;

        // Starts the list on the cheapest item; theItems must hold at least one entry or this
        // indexing throws.
        scrollInterface.Activate(theItems[0]);
		
		UIMobilePersistentMenu.instance.SetBuyButtonDisabled(false);
		UIMobilePersistentMenu.instance.SetBuyButtonToBuy();
        UIMobilePersistentMenu.instance.ToggleBuyButton(true);
        UIMobilePersistentMenu.instance.ToggleBackButton(true);
		
		Analytics.Screen("Bank");
    }
    
    protected override void LoadSecondaryAssets()
    {
        //load all item icons

		ItemManager.instance.Initialize();

        List<Item> allItems = ItemManager.instance.GetAllItemsWithMonetaryValue();

        if (allItems == null || AssetManager.instance == null)
            return;

        for (int x = 0; x < allItems.Count; x++)
        {
            if (allItems[x] == null) continue;
			// The returned texture is discarded; the call only requests each icon ahead of
			// UpdateElement, which asks for the same names.
			AssetManager.instance.GetTexture(allItems[x].icon);
        }
    }
    
    void SimulateClick()
    {
        if (UIMobilePersistentMenu.instance != null)
            UIMobilePersistentMenu.instance.SimulateClick();
    }
    
    /// <summary>
    /// The buy button stays disabled from the start of a scroll until ScrollStopped re-enables it,
    /// so it can't be pressed while the list is moving.
    /// </summary>
    void ScrollStarted()
    {
        if (UIMobilePersistentMenu.instance != null)
            UIMobilePersistentMenu.instance.SetBuyButtonDisabled(true);
    }

    void ScrollStopped()
    {
        if (UIMobilePersistentMenu.instance != null)
            UIMobilePersistentMenu.instance.SetBuyButtonDisabled(false);
    }
    
    /// <summary>
    /// Read-and-clear: returns true at most once per OnScreenEnable, then false until the page is
    /// enabled again.
    /// </summary>
    public static bool WasJustActive()
    {
        bool temp = wasJustActive;
        wasJustActive = false;

        return temp;
    }

    public override void OnScreenDisable()
    {
        SaveDataInterface.Save();

        base.OnScreenDisable();

        scrollInterface.Deactivate();

        UIMobilePersistentMenu.buyButtonClicked -= BuyButtonClicked;
        UIMobilePersistentMenu.selectButtonClicked -= SelectButtonClicked;
    }

    public void ItemSelected( UIElement element, Item item ) {
        // A null item leaves the previous selection in place.
        if ( item == null ) {
            Util.DebugLogError("Selected null item");
            return;
        }
        
        // This is the item BuyButtonClicked later purchases.
        selectedItem = item;
		infoFrame.ChangeData( "CashName", item.name );
        // Builds a coloured string from the cold-cash colour code, a "|" marker, the value with
        // group separators (12500 becomes "12,500" under an en-US culture) and then the panel's
        // text colour code.
        infoFrame.ChangeData("Value", GUIStandards.GetUIColorCode(GUIStandardColors.UI_ColdCash) + "|" + item.monetaryValue.ToString("N0") + GUIStandards.GetUIColorCode(GUIStandardColors.UI_ShellInfoPanel_Text));
    }

    //
    // Element Callbacks
    //

    public void UpdateElement( UIElement element, Item item ) {
        // Rows with no item are hidden rather than filled.
        if ( item == null ) {
            element.SetEnabled( false );
        }
        else {
            element.SetEnabled( true );

            element[ "Icon" ].SetTexture( AssetManager.instance.GetTexture( item.icon ) );

            // cashprice is a float, so 4.99 shows as "$4.99" and 5 as "$5".
            element.ChangeData( "Price", "$" + item.cashprice );
            element.ChangeData( "Value", "|" + item.monetaryValue.ToString("N0") );
            element[ "SelectedFrame" ].SetEnabled( false );
        }
    }

    public void BuyButtonClicked()
    {
        Util.DebugLog("Bank: Buy button clicked");
        // Does nothing until ItemSelected has stored an item.
        if ( selectedItem != null )
        {
            PurchaseManager.Purchase( selectedItem.itunesid );    
            UIMobilePersistentMenu.instance.PlayBuySound();
        }
    }

    public void SelectButtonClicked()
    {
        if (scrollInterface != null)
            scrollInterface.Select();
    }

    public void BackButtonClicked()
    {
        // Ignored when this page isn't the active one.
        if (!isActive)
            return;

        Util.DebugLog("Bank: Back button clicked");
        ShellManager.instance.GoBackShellScreenIgnoreStates();
    }
    
}
