/*
 * A shell screen that lists the tricks the player can see. For the focused trick it shows the
 * name, description, a tweaked badge and input icons, plays its animation on the shell character,
 * and lets the player buy it. Init caches the layout elements and builds the list.
 * InitializeScrollInterface filters trick items by purchase prerequisite and hands them to
 * UIScrollInterface, whose events call UpdateElement for each row and ItemSelected for the focused
 * item. ItemSelected stores selectedItem, which BuyButtonClicked reads when it charges money,
 * saves and rebuilds the list. The isZooming flag, set when the preview button opens the zoomed
 * screen, makes disable keep the character posed and enable keep the list position.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrickSelectPage : ShellPage
{
    /// <summary>
    /// Tricks currently in the scroll list, rebuilt by each InitializeScrollInterface call in
    /// allTricks order; OnScreenEnable focuses entry 0 on a fresh visit, so it must not be empty
    /// then.
    /// </summary>
    private Item[]  theItems;
    /// <summary>
    /// Last item reported by ItemSelected; BuyButtonClicked reads it without a null check, so a
    /// selection must have happened before the buy button is pressed.
    /// </summary>
    private Item selectedItem;
    private UIElement infoFrame;
    private UIElement tweakedElem;
    private UIElement inputParent;
    private UIElement previewButton;

    private UIElement carveElem;
    private UIElement jumpElem;
    private UIElement spinElem;
    private UIElement flipElem;
    private UIElement rollElem;
    private UIElement airControlElem;
    private UIElement landingElem;
    private UIElement grabBG;
    /// <summary>
    /// Each grab array holds slots 1..3 at indices 0..2, and ClearInputIcons loops exactly 3 times,
    /// so all six arrays must stay length 3.
    /// </summary>
    private UIElement[] rightGrabs = new UIElement[3];
    private UIElement[] rightGrabsTweaked = new UIElement[3];
    private UIElement[] rightDoubleGrabs = new UIElement[3];
    private UIElement[] leftGrabs = new UIElement[3];
    private UIElement[] leftGrabsTweaked = new UIElement[3];
    private UIElement[] leftDoubleGrabs = new UIElement[3];

    /// <summary>
    /// Created once and reused; handlers are attached only on creation, so rebuilding after a
    /// purchase does not add duplicate subscriptions.
    /// </summary>
    private UIScrollInterface<Item> scrollInterface;
    /// <summary>
    /// Every trick item, fetched once; the purchase filter is reapplied to this cached list on
    /// every rebuild.
    /// </summary>
    List<Item> allTricks;

    /// <summary>
    /// Read and cleared in OnScreenEnable and read in OnScreenDisable, so its value spans the trip
    /// to the zoomed screen and back.
    /// </summary>
    private bool isZooming;          //so we can hide shell characters

    public TrickSelectPage()
    {
    }

    public override void Init()
    {
        //need to initilaize item manager, this is probably not the best spot for this
        ItemManager.instance.Initialize();
        //setup variables 
        infoFrame = ScreenElement[ "TrickInfoFrame" ];
        // Child elements are looked up by name under infoFrame and inputParent; every cached
        // element is later used without null checks, so these names must exist in the layout.
        tweakedElem = infoFrame[ "TweakedInfoFrame" ];
        inputParent = infoFrame[ "TrickInput" ];
        previewButton = infoFrame[ "PreviewButton" ];

        carveElem = inputParent[ "Carving" ];
        jumpElem = inputParent[ "Jumping" ];
        spinElem = inputParent[ "Spin" ];
        flipElem = inputParent[ "Flip" ];
        rollElem = inputParent[ "Roll" ];
        airControlElem = inputParent[ "AirControl" ];
        landingElem = inputParent[ "Landing" ];
        grabBG = inputParent[ "GrabsBG" ];

        // Index n holds slot n+1, e.g. rightGrabs[1] is "R2"; SetupGrabIcons depends on this
        // mapping.
        rightGrabs[ 0 ] = inputParent[ "R1" ];
        rightGrabs[ 1 ] = inputParent[ "R2" ];
        rightGrabs[ 2 ] = inputParent[ "R3" ];

        rightGrabsTweaked[ 0 ] = inputParent[ "R1_Tweaked" ];
        rightGrabsTweaked[ 1 ] = inputParent[ "R2_Tweaked" ];
        rightGrabsTweaked[ 2 ] = inputParent[ "R3_Tweaked" ];

        rightDoubleGrabs[ 0 ] = inputParent[ "Double_R1" ];
        rightDoubleGrabs[ 1 ] = inputParent[ "Double_R2" ];
        rightDoubleGrabs[ 2 ] = inputParent[ "Double_R3" ];

        leftGrabs[ 0 ] = inputParent[ "L1" ];
        leftGrabs[ 1 ] = inputParent[ "L2" ];
        leftGrabs[ 2 ] = inputParent[ "L3" ];

        leftGrabsTweaked[ 0 ] = inputParent[ "L1_Tweaked" ];
        leftGrabsTweaked[ 1 ] = inputParent[ "L2_Tweaked" ];
        leftGrabsTweaked[ 2 ] = inputParent[ "L3_Tweaked" ];

        leftDoubleGrabs[ 0 ] = inputParent[ "Double_L1" ];
        leftDoubleGrabs[ 1 ] = inputParent[ "Double_L2" ];
        leftDoubleGrabs[ 2 ] = inputParent[ "Double_L3" ];

        //setup scroll interface
        InitializeScrollInterface();

        // Only preview button presses are handled here; TrickSelectCallback returns false for
        // every other element or event.
        ScreenElement.AddCallback( TrickSelectCallback );
    }

    void InitializeScrollInterface()
    {
        // Only the first call queries ItemManager; later calls, such as the one after a purchase,
        // just re-filter the cached list.
        if (allTricks == null)
        {
            allTricks = ItemManager.instance.GetAllItemsOfType( CharacterSlot.Trick );
        }

        List<Item> purchasedTricks = new List<Item>();

        //need to only show purchased Tricks
        for ( int i = 0; i < allTricks.Count; i ++ )
        {
            // A trick with purchasePreReq above 0 is listed only once that value is in
            // purchasedTricks, the list BuyButtonClicked adds item values to; e.g. a prereq of 5
            // stays hidden until 5 has been bought. A prereq of 0 or less is always listed.
            if ( allTricks[ i ].trick.purchasePreReq > 0 )
            {
                if ( SaveDataInterface.curSaveData.purchasedTricks.Contains( allTricks[ i ].trick.purchasePreReq ) )
                {
                    purchasedTricks.Add( allTricks[ i ] );
                }
            }
            else
            {
                purchasedTricks.Add( allTricks[ i ] );
            }
        }
        theItems = purchasedTricks.ToArray();

        //setup scroll interface
        if ( scrollInterface == null )
        {
            scrollInterface = new UIScrollInterface<Item>();
            scrollInterface.UpdateElement += UpdateElement;
            scrollInterface.ItemSelected += ItemSelected;
            scrollInterface.ElementClicked += SimulateClick;
            scrollInterface.ScrollStarted += ScrollStarted;
        }
        // The freshly filtered array is passed every time, so tricks unlocked by a purchase appear
        // on rebuild.
        scrollInterface.Initialize( gameObject, ScreenElement[ "TrickInfoBox" ], theItems, 1, false );
    }

    override public void OnScreenEnable()
    {
        base.OnScreenEnable();
        // Captured before the reset below, because the focus choice further down needs to know
        // whether we came back from the zoomed preview.
        bool wasZooming = isZooming;

        //need to reset zooming var
        isZooming = false;

        // Added here and removed in OnScreenDisable, so the shared persistent menu buttons reach
        // this page only while it is showing.
        UIMobilePersistentMenu.buyButtonClicked += BuyButtonClicked;
        UIMobilePersistentMenu.selectButtonClicked += SelectButtonClicked;

        UIMobilePersistentMenu.SetState( PersistentMenuState.ShellActive );

        UIMobilePersistentMenu.instance.Update();
        UIMobilePersistentMenu.instance.SetBuyButtonDisabled( false );
        UIMobilePersistentMenu.instance.SetBuyButtonToBuy();
        UIMobilePersistentMenu.instance.ToggleBuyButton( true );
        UIMobilePersistentMenu.instance.ToggleBackButton( true );

        // Coming back from the bank or the zoomed preview keeps the current list focus; any other
        // entry resets focus to the first listed trick.
        if ( BankPage.WasJustActive() || wasZooming )
        {
            scrollInterface.Activate();
        }
        else
        {
            scrollInterface.Activate( theItems[ 0 ] );
        }

        ShellCameraManager.SetCameraPosition( ShellCameraPosition.TrickMenu );
        ShellCharacterManager.instance.SetSpawnPosition( ShellSpawnPosition.TrickSelect );
        // This spawn position and rotation stay in place while zoomed, because OnScreenDisable
        // restores them only when isZooming is false.
        ShellCharacterManager.instance.RotateCharacter( true );

        Analytics.Screen( "TrickSelect" );
    }

    override public void OnScreenDisable()
    {
        // Progress is saved on every exit, before the base disable runs.
        SaveDataInterface.Save();

        base.OnScreenDisable();

        // When leaving for the zoomed preview, the character keeps its trick animation, spawn
        // position and rotation so the preview shows them; otherwise it returns to the idle pose
        // at the default spot.
        if ( !isZooming )
        {
            ShellCharacterManager.instance.animManager.ClearAnims();
            ShellCharacterManager.instance.animManager.SetIdleAnim( "CharacterSelect" );
            ShellCharacterManager.instance.SetSpawnPosition( ShellSpawnPosition.Default );
            ShellCharacterManager.instance.RotateCharacter( false );
        }

        scrollInterface.Deactivate();

        // Matches the subscriptions in OnScreenEnable; skipping these would leave the buy and
        // select buttons calling this page from other screens.
        UIMobilePersistentMenu.buyButtonClicked -= BuyButtonClicked;
        UIMobilePersistentMenu.selectButtonClicked -= SelectButtonClicked;
    }

    protected override void LoadSecondaryAssets()
    {
        // Load secondary card banner textures
        ItemManager.instance.Initialize();
        // Covers every trick, not only the filtered ones, so icons for tricks unlocked later are
        // requested too; the returned textures are discarded.
        List<Item> tricks = ItemManager.instance.GetAllItemsOfType( CharacterSlot.Trick );

        // Nothing is requested if the trick list or the AssetManager is missing; null entries are
        // skipped one by one.
        if ( null == tricks || AssetManager.instance == null )
            return;

        for ( int i = 0; i < tricks.Count; ++i )
        {
            if ( tricks[ i ] == null )
                continue;

            AssetManager.instance.GetTexture( tricks[ i ].icon );
        }
    }
    #region Scroll Interface

    private void ScrollStarted()
    {
        if ( UIMobilePersistentMenu.instance != null )
        {
            // The buy button stays disabled while scrolling; ItemSelected re-enables it only once
            // the list has stopped moving.
            UIMobilePersistentMenu.instance.SetBuyButtonDisabled( true );
        }
    }

    // called when someone clicks menu element under focus
    private void SimulateClick()
    {
        // Hands the click to the persistent menu's own SimulateClick; nothing happens if the menu
        // is absent.
        if ( UIMobilePersistentMenu.instance != null )
        {
            UIMobilePersistentMenu.instance.SimulateClick();
        }
    }

    public void ItemSelected( UIElement element, Item item )
    {
        // Items without trick data are logged and ignored, leaving selectedItem, the text and the
        // icons unchanged.
        if ( null == item || null == item.trick )
        {
            Util.DebugLogError( "Selected null item, or item with null trick" );
            return;
        }
        else
        {
            // Ownership is keyed by item.item, the same value BuyButtonClicked adds to
            // purchasedTricks.
            bool alreadyOwned = SaveDataInterface.curSaveData.purchasedTricks.Contains( item.item );

            // While the list is still moving, the button keeps the disabled state ScrollStarted
            // gave it.
            if ( !scrollInterface.isMoving )
            {
                UIMobilePersistentMenu.instance.SetBuyButtonDisabled( alreadyOwned );
            }

            // set the trick name
            string trickName = item.name;
            // A name with " Tweaked" shows the badge, drops that suffix from the title ("X
            // Tweaked" shows as "X") and plays all its anims; any other trick plays only anims[0],
            // which must exist.
            if ( trickName.Contains( " Tweaked" ) )
            {
                this.tweakedElem.SetEnabled( true );
                trickName = trickName.Replace( " Tweaked", string.Empty );

                ShellCharacterManager.instance.animManager.SetAnims( item.trick.anims );
            }
            else
            {
                this.tweakedElem.SetEnabled( false );
                ShellCharacterManager.instance.animManager.SetAnim( item.trick.anims[ 0 ] );
            }
            infoFrame.ChangeData( "TrickName", trickName );
            infoFrame.ChangeData( "TrickDescription", item.description );

            //set which input icons we want to display
            SetupInputIcons( item.trick.trickSlot );

            // Stored only after the display has been updated, and never for a null item.
            selectedItem = item;
        }
    }

    private bool TrickSelectCallback( UIElement element, UIEvent ev )
    {
        if ( UIEvent.PressDown == ev && element == previewButton )
        {
            // Set before the screen switch so that OnScreenDisable, running as this page gives way
            // to the zoomed screen, sees it and leaves the character posed.
            isZooming = true;
            ShellManager.instance.ActivateShellScreen( "TrickSelectZoomed", string.Empty );

            return true;
        }

        return false;
    }

    public void UpdateElement( UIElement element, Item item )
    {
        if ( item == null )
        {
            // Rows with no item are hidden rather than filled.
            element.SetEnabled( false );
        }
        else
        {
            element.SetEnabled( true );

            bool alreadyOwned = SaveDataInterface.curSaveData.purchasedTricks.Contains( item.item );

            // The badge shows when the name contains "Tweaked" anywhere, with no leading space
            // required.
            element[ "Tweaked" ].SetEnabled( item.name.Contains( "Tweaked" ) );
            // Owned tricks show no price; others show "|" plus the price with group separators,
            // e.g. 12500 becomes "|12,500" under an en-US culture.
            element.ChangeData( "Price", alreadyOwned ? string.Empty : "|" + item.price.ToString( "N0" ) );

            element[ "PricePanelCC" ].SetEnabled( !alreadyOwned );

            element[ "Icon" ].SetTexture( AssetManager.instance.GetTexture( item.icon ) );

            // The selected frame is turned off on every row this method refreshes.
            element[ "SelectedFrame" ].SetEnabled( false );
        }
    }

    #endregion

    #region Persistent Menu Callbacks

    public void BuyButtonClicked()
    {
        Util.DebugLog( "TrickSelect: Buy button clicked" );

        // Buying something already owned only logs; money and the list are left alone.
        if ( SaveDataInterface.curSaveData.purchasedTricks.Contains( selectedItem.item ) )
        {
            Util.DebugLog( "item already purchased" );
            return;
        }

        // Money must be above zero and at least the price: with money 500, price 500 buys and
        // leaves 0, while money 0 fails even for a price of 0.
        if ( SaveDataInterface.curSaveData.money > 0 && SaveDataInterface.curSaveData.money >= selectedItem.price )
        {
            // The trick is recorded, paid for and saved before the list is rebuilt, so the rebuild
            // sees it as purchased.
            SaveDataInterface.curSaveData.purchasedTricks.Add( selectedItem.item );
            SaveDataInterface.curSaveData.money -= selectedItem.price;
            SaveDataInterface.curSaveData.hasPurchasedTrick = true;
            SaveDataInterface.Save();

            UIMobilePersistentMenu.instance.SetBuyButtonDisabled( true );
            //need to check what trick we bought and add them to the list of visisble tricks
            InitializeScrollInterface();
            scrollInterface.Activate( selectedItem );

            UIMobilePersistentMenu.instance.PlayBuySound();

            Analytics.Event( "TrickSelect:ItemPurchased", selectedItem.item.ToString() );
        }
        else
        {
            Analytics.Event( "TrickSelect:CannotAfford", selectedItem.item.ToString() );

            // Nothing is charged or saved on this path; the menu is told the price the player
            // could not afford.
            UIMobilePersistentMenu.instance.CannotAffordItem( selectedItem.price );
        }
    }

    public void SelectButtonClicked()
    {
        if ( scrollInterface != null )
        {
            // Ignored until Init has created the scroll interface.
            scrollInterface.Select();
        }
    }

    public void BackButtonClicked()
    {
        // Workaround for UIMobilePersistentMenu not knowing
        // how to cope with being disabled...
        if ( !isActive )
        {
            // Returns without navigating when this page is not the active screen.
            return;
        }

        Util.DebugLog( "TrickSelect: Back button clicked" );
        ShellManager.instance.GoBackShellScreenIgnoreStates();
    }
    #endregion

    #region Helpers

    //helper function that decides which icons to display
    void SetupInputIcons( TrickSlot slot )
    {
        // Everything is cleared first, so only the icons for the new slot are left showing.
        ClearInputIcons();

        switch ( slot )
        {
            case TrickSlot.AirControl:
                {
                    airControlElem.SetEnabled( true );
                    break;
                }
            case TrickSlot.Carving:
                {
                    carveElem.SetEnabled( true );
                    break;
                }
            case TrickSlot.Flip:
                {
                    flipElem.SetEnabled( true );

                    break;
                }
            case TrickSlot.Jumping:
                {
                    jumpElem.SetEnabled( true );
                    break;
                }
            case TrickSlot.Landing:
                {
                    landingElem.SetEnabled( true );
                    break;
                }
            case TrickSlot.Roll:
                {
                    rollElem.SetEnabled( true );
                    break;
                }
            case TrickSlot.Spin:
                {
                    spinElem.SetEnabled( true );
                    break;
                }
            default:
                {
                    // Every slot not matched above counts as a grab; a slot SetupGrabIcons does
                    // not list shows only the grab background.
                    SetupGrabIcons( slot );
                    break;
                }
        }
    }

    void SetupGrabIcons( TrickSlot slot )
    {
        // The background is shown for every grab slot, before the switch picks the icons.
        grabBG.SetEnabled( true );

        switch ( slot )
        {
            case TrickSlot.R1:
                {
                    rightGrabs[ 0 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.R2:
                {
                    rightGrabs[ 1 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.R3:
                {
                    rightGrabs[ 2 ].SetEnabled( true );
                    break;
                }
            // A tweaked single grab shows the plain icon plus the tweaked overlay at the same
            // index.
            case TrickSlot.R1_Tweaked:
                {
                    rightGrabs[ 0 ].SetEnabled( true );
                    rightGrabsTweaked[ 0 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.R2_Tweaked:
                {
                    rightGrabs[ 1 ].SetEnabled( true );
                    rightGrabsTweaked[ 1 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.R3_Tweaked:
                {
                    rightGrabs[ 2 ].SetEnabled( true );
                    rightGrabsTweaked[ 2 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.L1:
                {
                    leftGrabs[ 0 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.L2:
                {
                    leftGrabs[ 1 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.L3:
                {
                    leftGrabs[ 2 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.L1_Tweaked:
                {
                    leftGrabs[ 0 ].SetEnabled( true );
                    leftGrabsTweaked[ 0 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.L2_Tweaked:
                {
                    leftGrabs[ 1 ].SetEnabled( true );
                    leftGrabsTweaked[ 1 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.L3_Tweaked:
                {
                    leftGrabs[ 2 ].SetEnabled( true );
                    leftGrabsTweaked[ 2 ].SetEnabled( true );
                    break;
                }
            // Double_Lx_Ry turns on leftDoubleGrabs[x-1] and rightDoubleGrabs[y-1]; e.g.
            // Double_L2_R3 turns on left index 1 and right index 2.
            case TrickSlot.Double_L1_R1:
                {
                    rightDoubleGrabs[ 0 ].SetEnabled( true );
                    leftDoubleGrabs[ 0 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L1_R2:
                {
                    rightDoubleGrabs[ 1 ].SetEnabled( true );
                    leftDoubleGrabs[ 0 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L1_R3:
                {
                    rightDoubleGrabs[ 2 ].SetEnabled( true );
                    leftDoubleGrabs[ 0 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L2_R1:
                {
                    rightDoubleGrabs[ 0 ].SetEnabled( true );
                    leftDoubleGrabs[ 1 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L2_R2:
                {
                    rightDoubleGrabs[ 1 ].SetEnabled( true );
                    leftDoubleGrabs[ 1 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L2_R3:
                {
                    rightDoubleGrabs[ 2 ].SetEnabled( true );
                    leftDoubleGrabs[ 1 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L3_R1:
                {
                    rightDoubleGrabs[ 0 ].SetEnabled( true );
                    leftDoubleGrabs[ 2 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L3_R2:
                {
                    rightDoubleGrabs[ 1 ].SetEnabled( true );
                    leftDoubleGrabs[ 2 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L3_R3:
                {
                    rightDoubleGrabs[ 2 ].SetEnabled( true );
                    leftDoubleGrabs[ 2 ].SetEnabled( true );
                    break;
                }
            // Tweaked doubles add the tweaked overlays at the same two indices, but not the plain
            // leftGrabs or rightGrabs icons.
            case TrickSlot.Double_L1_R1_Tweaked:
                {
                    rightDoubleGrabs[ 0 ].SetEnabled( true );
                    leftDoubleGrabs[ 0 ].SetEnabled( true );
                    rightGrabsTweaked[ 0 ].SetEnabled( true );
                    leftGrabsTweaked[ 0 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L1_R2_Tweaked:
                {
                    rightDoubleGrabs[ 1 ].SetEnabled( true );
                    leftDoubleGrabs[ 0 ].SetEnabled( true );
                    rightGrabsTweaked[ 1 ].SetEnabled( true );
                    leftGrabsTweaked[ 0 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L1_R3_Tweaked:
                {
                    rightDoubleGrabs[ 2 ].SetEnabled( true );
                    leftDoubleGrabs[ 0 ].SetEnabled( true );
                    rightGrabsTweaked[ 2 ].SetEnabled( true );
                    leftGrabsTweaked[ 0 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L2_R1_Tweaked:
                {
                    rightDoubleGrabs[ 0 ].SetEnabled( true );
                    leftDoubleGrabs[ 1 ].SetEnabled( true );
                    rightGrabsTweaked[ 0 ].SetEnabled( true );
                    leftGrabsTweaked[ 1 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L2_R2_Tweaked:
                {
                    rightDoubleGrabs[ 1 ].SetEnabled( true );
                    leftDoubleGrabs[ 1 ].SetEnabled( true );
                    rightGrabsTweaked[ 1 ].SetEnabled( true );
                    leftGrabsTweaked[ 1 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L2_R3_Tweaked:
                {
                    rightDoubleGrabs[ 2 ].SetEnabled( true );
                    leftDoubleGrabs[ 1 ].SetEnabled( true );
                    rightGrabsTweaked[ 2 ].SetEnabled( true );
                    leftGrabsTweaked[ 1 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L3_R1_Tweaked:
                {
                    rightDoubleGrabs[ 0 ].SetEnabled( true );
                    leftDoubleGrabs[ 2 ].SetEnabled( true );
                    rightGrabsTweaked[ 0 ].SetEnabled( true );
                    leftGrabsTweaked[ 2 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L3_R2_Tweaked:
                {
                    rightDoubleGrabs[ 1 ].SetEnabled( true );
                    leftDoubleGrabs[ 2 ].SetEnabled( true );
                    rightGrabsTweaked[ 1 ].SetEnabled( true );
                    leftGrabsTweaked[ 2 ].SetEnabled( true );
                    break;
                }
            case TrickSlot.Double_L3_R3_Tweaked:
                {
                    rightDoubleGrabs[ 2 ].SetEnabled( true );
                    leftDoubleGrabs[ 2 ].SetEnabled( true );
                    rightGrabsTweaked[ 2 ].SetEnabled( true );
                    leftGrabsTweaked[ 2 ].SetEnabled( true );
                    break;
                }
        }
    }

    void ClearInputIcons()
    {
        // Hides every cached input element, including the grab background, so SetupInputIcons
        // starts from a blank state.
        airControlElem.SetEnabled( false );
        carveElem.SetEnabled( false );
        grabBG.SetEnabled( false );
        flipElem.SetEnabled( false );
        spinElem.SetEnabled( false );
        rollElem.SetEnabled( false );
        jumpElem.SetEnabled( false );
        landingElem.SetEnabled( false );

        for ( int i = 0; i < 3; i ++ )
        {
            rightGrabs[ i ].SetEnabled( false );
            rightGrabsTweaked[ i ].SetEnabled( false );
            rightDoubleGrabs[ i ].SetEnabled( false );

            leftGrabs[ i ].SetEnabled( false );
            leftGrabsTweaked[ i ].SetEnabled( false );
            leftDoubleGrabs[ i ].SetEnabled( false );
        }
    }

    #endregion
}
