using UnityEngine;
using System.Collections;

public class PurchaseManager : MonoBehaviour
{
	/// <summary>
    /// Singleton
	/// </summary>
	/// <value>The instance.</value>
    internal static PurchaseManager instance
    {
        get
        {
            return Singleton<PurchaseManager>.instance;
        }
    }
    
    /// <summary>
    /// Debuging
    /// </summary>
    static bool debug = true;

    // timer used update loading text during purchases/restores
    const float statusUpdateTime = 0.8f;
    private string itemId = string.Empty;

    // Text used for status dialog messages
    const string GETTING_INFO_TEXT = "Getting item info";
    const string PURCHASING_ITEM_TEXT = "Purchasing item";

    // purchase state
    PurchaseState state;

    // counter to keep track of '.' shown in status dialog text
    int statusUpdateStep = 0;

    // delegate (in event one is called for purchase that was just made)
    public delegate void ItemPurchasedDelegate(string id);
    ItemPurchasedDelegate purchasedCallback = null;


    // countdown timer
    float timer = 0f;

    // dummy UIElement to receieve button callbacks
    private UIElement dummy = null;

    /// <summary>
    /// Run this after our singleton is created to set it up.
    /// </summary>
    private void Start()
    {
        // create a UI element to use as a dummy
        if (dummy == null)
        {
            dummy = UIElement.GetNew();
            dummy.AddCallback(PurchaseManagerCallback);
        }

        // start us out in IBS_IDLE state
        state = PurchaseState.Idle;

        // Handlers are attached before IABAndroid.init, so billing events raised after init reach
        // this object.
        IABAndroidManager.purchaseSucceededEvent += purchaseSuccessful;
        IABAndroidManager.purchaseFailedEvent += purchaseFailed;
        IABAndroidManager.purchaseCancelledEvent += purchaseCanceled;
        IABAndroidManager.purchaseRefundedEvent += purchaseRefunded;
        IABAndroidManager.transactionsRestoredEvent += transactionsRestored;
        IABAndroidManager.transactionRestoreFailedEvent += transactionRestoreFailed;
        IABAndroidManager.purchaseSignatureVerifiedEvent += purchaseSignatureVerifiedEvent;
        IABAndroidManager.billingSupportedEvent += billingSupportedEvent;
        
        // Make sure you get the public key from your profile on http://market.android.com/publish, and make sure you keep it a secret!
        string key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        IABAndroid.init(key);
    }

    // per-frame update function
    public void Update()
    {

		
        // Handle timer for updating the status text for GettingProductInfo and PurchaseItem.
        if (state == PurchaseState.GettingProductInfo || state == PurchaseState.PurchasingItem)
        {
            // The dots cycle through 1, 2, 3 and 0 steps, one change every 0.8 seconds, so a full
            // cycle takes 3.2 seconds.
            timer -= Time.deltaTime;

            if (timer <= 0)
            {
                ++statusUpdateStep;
                if (statusUpdateStep > 3)
                    statusUpdateStep = 0;

                string dots = string.Empty;
                for (int i = 0; i < statusUpdateStep; ++i)
                    dots += ". ";

                if (state == PurchaseState.PurchasingItem)
                    UILoader.instance.UpdateStatusDialog(PURCHASING_ITEM_TEXT + dots);
                else
                    UILoader.instance.UpdateStatusDialog(GETTING_INFO_TEXT + dots);

				
                timer = statusUpdateTime;
            }
        }

        // reportedBillingFailure is static and set here, so the billing warning shows once per
        // session rather than every frame.
        if (checkedBillingSupport && !succeededBillingSupport && !reportedBillingFailure)
        {
            UILoader.instance.SetupInfoDialog("In App Billing Not Available", "Please make sure you have access to the Android Market to fully enjoy this app.");
            dummy.DoDialog(UILoader.instance.infoDialog);
            reportedBillingFailure = true;
        }        
    }
    
    /// <summary>
    /// UI Callback for managing events.
    /// </summary>
    /// <returns><c>true</c>, if manager callback was purchased, <c>false</c> otherwise.</returns>
    /// <param name="element">Element.</param>
    /// <param name="ev">Ev.</param>
    public bool PurchaseManagerCallback(UIElement element,UIEvent ev)
    {
        if (ev == UIEvent.DialogOK)
        {
            if (debug)
                Util.DebugLog("DialogOK (state: "+state+")");
            // handle failure case when we got the item info and talking to iTunes
            if (state == PurchaseState.Failure)
            {
                // put state back to idle and then try again
                state = PurchaseState.Idle;
                PurchaseItem(itemId, purchasedCallback);
                return true;
            }
            // handle success cases
            else if (state == PurchaseState.Success || state == PurchaseState.Canceled)
            {
                state = PurchaseState.Idle;
                return true;
            }
            else if (state == PurchaseState.FullGamePurchased)
            {
                state = PurchaseState.Idle;
                if (Application.loadedLevelName.ToLower() != "preshell")
                {
                    // Move to the preshell level and exit.
                    LoadingScreenPage.currentLevelName = "PreShell";
                    Application.LoadLevel("PreShell");
                }
				
                return true;
            }
        }
        else if (ev == UIEvent.DialogCancel)
        {
            // Cancel leaves the state as it is. A cancelled Failure stays Failure, which
            // PurchaseItem still accepts for the next purchase.
            if (debug)
                Util.DebugLog("DialogCancel (state: " + state + ")");
            return true;
        }

        // Other events, and OK in any other state, are left for other handlers.
        return false;
    }

    //--------------------------------------
    // PUBLIC INTERFACE
    //--------------------------------------
    
	/// <summary>
	/// Purchase the specified itunesID.
	/// </summary>
	/// <param name="itunesID">Itunes I.</param>
    public static void Purchase(string itunesID)
    {
        Purchase(itunesID, null);
    }
    
    /// <summary>
    /// Purchase the specified itunesID and invoke cb once complete.
    /// </summary>
    /// <param name="itunesID">Itunes ID.</param>
    /// <param name="cb">Purchase delegate to execute when done.</param>
    public static void Purchase(string itunesID, ItemPurchasedDelegate cb)
    {
        if (debug)
            Util.DebugLog("Purchase(): " + itunesID + ((cb != null) ? ", cb: valid" : ", cb: null"));
        // With no instance the request is dropped silently.
        if (instance != null)
            instance.PurchaseItem(itunesID, cb);
    }

    /// <summary>
    /// Purchase the item with the matching itemId (according to getProductInfo)
    /// </summary>
    /// <param name="itunesID">iTunes ID.</param>
    /// <param name="cb">Purchase delegate to execute when done.</param>
    void PurchaseItem(string itunesID, ItemPurchasedDelegate cb)
    {

        // These are stored before the busy check, so even a rejected call replaces the id and
        // callback that a later retry or success uses.
        itemId = itunesID;
        purchasedCallback = cb;

        // In the editor the purchase succeeds at once, skipping the busy and billing checks. The
        // state is first set to the one the real flow would be in.
        if (Application.isEditor)
        {
			state = PurchaseState.PurchasingItem;
			purchaseSuccessful(itunesID);
			return; // intended short circuit for in editor testing
        }

        if (debug)
            Util.DebugLog("PurchaseItem(): " + itunesID);
        // if we are already actively purchasing an item or requesting content data, just return.
        if ((state != PurchaseState.Idle) && (state != PurchaseState.Failure))
        {
            Util.DebugLogWarning("Unable to purchase item with itunesId: " + itunesID + " since we are already trying to purchase an item!");
            return;
        }
        
        // Until billingSupportedEvent reports support, the call does nothing: no dialog and no
        // state change.
        if (succeededBillingSupport)
        {
            Analytics.Event("CashPurchase:RequestingProductData", itunesID);

            // set timer and step count
            timer = statusUpdateTime;
            statusUpdateStep = 0;

            // move to purchasing item state
            state = PurchaseState.PurchasingItem;
            IABAndroid.purchaseProduct(itunesID);

            // display purchasing dialog
            UILoader.instance.SetupStatusDialog(PURCHASING_ITEM_TEXT);
            dummy.DoDialog(UILoader.instance.statusDialog);
        }
    }

    /// <summary>
    /// Determines whether this instance can purchase.
    /// </summary>
    /// <returns><c>true</c> if this instance can purchase; otherwise, <c>false</c>.</returns>
    public static bool CanPurchase()
    {
		// Always true; nothing is checked.
		return true;
    }

    private void purchaseSuccessful(string productIdentifier)
    {
        if (debug)
            Util.DebugLog("purchased product: "  + productIdentifier);

        // This runs while the state is still PurchasingItem, which PurchaseManagerCallback
        // ignores, so this OK cannot trigger a retry or reset.
        UISystem.instance.DialogOK();

        state = PurchaseState.Success;
		if(ItemManager.instance != null)
		{
        	var items = ItemManager.instance.GetAllItemsWithMonetaryValue();
        	// Only the first item with a matching itunesid is credited, and saved at once. Without
        	// save data nothing is credited and no dialog appears.
        	for (int i = 0; i < items.Count; ++i)
        	{
	            if (items[i] != null && items[i].itunesid == productIdentifier && SaveDataInterface.curSaveData != null)
	            {
	                SaveDataInterface.curSaveData.money += items[i].monetaryValue;
	                SaveDataInterface.Save();
					
			        if (debug)
                   		Util.DebugLog("adding |" + items[i].monetaryValue + " to wallet!");
					
	                Analytics.Event("CashPurchase:Successful", productIdentifier);
					
					
					// "N0" adds digit grouping for the current culture, e.g. 25000 shows as
					// "25,000" in en-US.
					UILoader.instance.SetupInfoDialog("Item Purchased", GUIStandards.GetUIColorCode(GUIStandardColors.UI_DialogBody_Text) + "You have successfully purchased " + GUIStandards.GetUIColorCode(GUIStandardColors.UI_ColdCash) + items[i].name + GUIStandards.GetUIColorCode(GUIStandardColors.UI_DialogBody_Text) + ".\n\n" + GUIStandards.GetUIColorCode(GUIStandardColors.UI_ColdCash) + "|" + items[i].monetaryValue.ToString("N0") + GUIStandards.GetUIColorCode(GUIStandardColors.UI_DialogBody_Text) + " has been added to your Wallet!");
                    dummy.DoDialog(UILoader.instance.infoDialog);

                    // found a monetary item, user bought it, perform actions and break here.
                    break; 
	            }
        	}
		}
		else
		{
			Util.DebugLogError("no itemManager");
		}
		
		
        // The full-game branch runs after any cash credit and sets FullGamePurchased, so OK on its
        // dialog moves to PreShell. It also adds a fixed 1000 bonus.
        if ((SaveDataInterface.IsFreeToPlay()) && (productIdentifier == MountainSelectPage.GetFullGameID()) && (SaveDataInterface.IsFreeToPlay()))
        {
            SaveDataInterface.curSaveData.hasPurchasedFullGame = true; // auto-unlock level
            SaveDataInterface.curSaveData.money += 1000; //award bonus money
            SaveDataInterface.Save();
			
            Analytics.Event("FullGamePurchase:Successful", "full_game_purchase");

            UILoader.instance.SetupInfoDialog("Full Game Purchased", "You have successfully purchased the whole game!\n\nClick OK to begin downloading the additional content now.");
            dummy.DoDialog(UILoader.instance.infoDialog);
            state = PurchaseState.FullGamePurchased;
        }
        // The callback runs on every success, including the editor shortcut, and is not cleared
        // afterwards.
        if (purchasedCallback != null)
        {
            purchasedCallback(productIdentifier);
        }
    }
    private void purchaseFailed(string error)
    {
        if (debug)
            Util.DebugLog("purchase failed with error: " + error);

        // handle cancel message when UIBS_PURCHASING_ITEM state
        if (state == PurchaseState.PurchasingItem)
        {
            UISystem.instance.DialogOK();

            state = PurchaseState.Failure;
            Analytics.Event("CashPurchase:FailedToPurchaseItem", error);

            UILoader.instance.SetupStandardDialog("FAILED TO PURCHASE", "We're sorry, but we are having trouble connecting to store.\n\nClick RETRY to try your purchase again.", "RETRY", "CANCEL");
            dummy.DoDialog(UILoader.instance.standardDialog);
        }
    }

    private void purchaseCanceled(string error)
    {
        if (debug)
            Util.DebugLog("purchase canceled with error: " + error);
        // handle cancel message when UIBS_PURCHASING_ITEM state
        if (state == PurchaseState.PurchasingItem)
        {
            // The Canceled state makes the next OK return to Idle.
            UISystem.instance.DialogOK();

            state = PurchaseState.Canceled;
            Analytics.Event("CashPurchase:Canceled", error);

            UILoader.instance.SetupInfoDialog("PURCHASE CANCELED", "Your purchase has been canceled.");
            dummy.DoDialog(UILoader.instance.infoDialog);
        }
    }

    /// <summary>
    /// Callback when the user has been refunded for a purchase
    /// </summary>
    /// <param name="productId">Product ID.</param>
    public void purchaseRefunded(string productId)
    {
        if (debug)
            Util.DebugLog("purchaseRefunded: " + productId);
        // Every refund deletes the whole save and reloads PreShell, whatever the product or
        // current state.
        SaveDataInterface.Delete();
        LoadingScreenPage.currentLevelName = "PreShell";
        Application.LoadLevel("PreShell");
    }

    /// <summary>
    /// Callback when transactions for the user have been restored
    /// </summary>
    public void transactionsRestored()
    {
        if (debug)
            Util.DebugLog("transactionsRestored: ");
    }

    /// <summary>
    /// Restore transactions failed
    /// </summary>
    public void transactionRestoreFailed(string error)
    {
        if (debug)
            Util.DebugLog("transactionsRestored: " + error);
    }

    /// <summary>
    /// Callback for the signature that was verified.
    /// </summary>
    public void purchaseSignatureVerifiedEvent(string signedData, string signature)
    {
        if (debug)
            Util.DebugLog("purchaseSignatureVerifiedEvent. signedData: " + signedData + ", signature: " + signature);
    }

    /// <summary>
    /// These flags are static and set only by billingSupportedEvent. Until it fires, purchases do
    /// nothing and restores wait.
    /// </summary>
    public static bool checkedBillingSupport = false;
    public static bool succeededBillingSupport = false;
    public static bool reportedBillingFailure = false;

    public void billingSupportedEvent(bool isSupported)
    {
        if (debug)
            Util.DebugLog("billingSupportedEvent: " + isSupported);
        checkedBillingSupport = true;
        succeededBillingSupport = isSupported;
    }

    public void RestorePurchases()
    {
        StartCoroutine(RestorePurchasesCoroutine());
    }

    /// <summary>
    /// Tell the Google in-app billing service to restore past purchases on this device.
    /// Can be called once per application session. We stop it by having the application unlock
    /// the game state after restore occurs.
    /// </summary>
    IEnumerator RestorePurchasesCoroutine()
    {
        // Polls once per frame until billing support has been reported. It restores only when
        // billing is supported and the full game is still locked.
        while (!checkedBillingSupport)
        {
            yield return 0;
        }

        if (succeededBillingSupport && !SaveDataInterface.IsFullGameUnlocked())
            IABAndroid.restoreTransactions();
    }
}
