/*
 * A singleton component that builds the UI at startup. Start prepares runtime template managers
 * and calls Initialize, which starts the ShellManager, sets up shared statics once while the UI is
 * persistent, and loads each path in elementsToLoad from a matching "UI/" bundle. The debug and
 * persistent menus are handed to their singletons and collected in uiElements. The dialogs layout
 * yields the status, progress, info and standard dialogs and a screen blackout. The dialog helpers
 * write text into those cached elements, and SetPlayer passes the player's Skater to every
 * collected UIBase.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Frontend/UI Loader")]
public class UILoader : MonoBehaviour
{
    public static UILoader instance { get { return Singleton<UILoader>.instance; } }

    public string[] elementsToLoad;
    public string[] pvpElementsToLoad;
    public bool useUIEffects = true;
    /// <summary>
    /// Per instance guard, so repeated Initialize calls on the same loader do nothing.
    /// </summary>
    private bool isInitialized = false;
    /// <summary>
    /// Static, so it survives across loader instances; it is checked only when the UISystem is
    /// persistent.
    /// </summary>
    private static bool persistentInit = false;
    /// <summary>
    /// The UIBase systems that SetPlayer forwards the Skater to, filled in load order by
    /// Initialize.
    /// </summary>
    private List<UIBase> uiElements = new List<UIBase>();

    // creation of player
    internal GameObject player;
    internal ActorBase actorBase;
    internal ActorStats actorStats;

    internal UIElement statusDialog;
    internal UIElement progressDialog;
    internal UIElement infoDialog;
    internal UIElement standardDialog;

    internal UIElement screenBlackout;

    public void Start()
    {
        // If we're loading the UI from script rather than from an XML file,
        // we need to initialize all the runtime template managers...
        UIInstanceManager.InitRuntimeTemplateManager( UILayers.HUD, null );
        UIInstanceManager.InitRuntimeTemplateManager( UILayers.MenuScreen, null );

        if ( !UICustomSounds.instance )
        {
            Util.DebugLogError( "No custom sounds!" );
        }

        Initialize();
    }

    public void Initialize()
    {
        if ( isInitialized ) return;
        isInitialized = true;

        // need to init shell manager here since it has a update loop for the loading dialog
        if ( ShellManager.instance != null )
        {
            ShellManager.instance.Start();
        }

        // A later loader on a persistent UI stops here, after starting the ShellManager but before
        // any statics or elements load; persistentInit is set either way.
        if ( UISystem.instance && UISystem.instance.isPersistent )
        {
            // persistent UI has already be initialized
            if ( persistentInit )
                return;
        }
        persistentInit = true;

        // Initialize statics
        if ( AssetManager.instance != null )
            AssetManager.instance.Initialize();

        UISpriteMesh.Initialize();

        // default UI
        if ( useUIEffects && UIEffects.instance != null )
        {
            UIEffects.instance.Initialize( null );
            uiElements.Add( UIEffects.instance );
        }

        Util.DebugLog( "UILoader loading: " + Time.frameCount );
        foreach ( string elementToLoad in elementsToLoad )
        {
            AssetBundle bundle = null;

            // The bundle name is "UI/" plus the last path segment, e.g.
            // "UI/PersistentMenus/Dialogs" gives "UI/Dialogs"; bundle stays null when there is no
            // BundleManager.
            string bundleName = "UI/" + elementToLoad.Substring( elementToLoad.LastIndexOf( '/' ) + 1 );
            if ( BundleManager.instance != null && bundleName != null )
            {
                bundle = BundleManager.instance.LoadBundle( bundleName );
            }

            UIElement element = null;
            // Only the debug menu path is conditional: it loads just when a debug menu singleton
            // exists and is not disabled.
            if ( elementToLoad != "UI/PersistentMenus/DebugMenu" ||
                  ( UIMobileDebugMenu.instance != null && !UIMobileDebugMenu.instance.disabled ) )
            {
                element = UISystem.instance.Load( elementToLoad, bundle );
            }

            // Paths that were skipped or failed to load are ignored.
            if ( element == null )
                continue;

            // The element name is compared to the full load path, so these branches only match
            // when the name equals the path that loaded it.
            if ( element.name == "UI/PersistentMenus/DebugMenu" )
            {
                if ( UIMobileDebugMenu.instance != null )
                {
                    UIMobileDebugMenu.instance.Initialize( element );
                    uiElements.Add( UIMobileDebugMenu.instance );
                }
            }
            else if ( element.name == "UI/PersistentMenus/PersistentMenu" )
            {
                if ( UIMobilePersistentMenu.instance != null )
                {
                    UIMobilePersistentMenu.instance.Initialize( element );
                    uiElements.Add( UIMobilePersistentMenu.instance );
                }
            }
            else if ( element.name == "UI/PersistentMenus/Dialogs" )
            {
                statusDialog = element[ "StatusDialogBox" ];
                if ( statusDialog != null )
                {
                    statusDialog.SetEnabled( false );
                }

                progressDialog = element[ "ProgressDialogBox" ];
                if ( progressDialog != null )
                {
                    progressDialog.SetEnabled( false );
                }

                infoDialog = element[ "InfoDialogBox" ];
                if ( infoDialog != null )
                {
                    infoDialog.SetEnabled( false );
                }

                standardDialog = element[ "StandardDialogBox" ];
                if ( standardDialog != null )
                {
                    standardDialog.SetEnabled( false );
                }

                // Unlike the four dialogs above, screenBlackout is used without a null check, so
                // the Dialogs layout must contain it.
                screenBlackout = element[ "screenBlackout" ];
                screenBlackout.SetTexture( GUIStandards.instance.whiteTexture );
                screenBlackout.SetColor( Color.black );
                screenBlackout.SetAlphaRecursively( 0.7f );
                screenBlackout.SetEnabled( false );
                screenBlackout.SetAnchor( AnchorMode.TopLeft );

                // call this to initialize and layout resize to blackout
                instance_OnResolutionChanged( Screen.width, Screen.height );

                // Keeps the blackout scaled to the screen after resolution changes; the call just
                // above sizes it for the current resolution.
                UISystem.instance.OnResolutionChanged += new UISystem.ResolutionChangedHandler( instance_OnResolutionChanged );
            }
        }
    }

    bool TestCallback( UIElement element, UIEvent ev )
    {
        Util.DebugLog( element.name + ": " + ev + "(" + element.layerFlags + ")" );
        return false;
    }

    void instance_OnResolutionChanged( int newWidth, int newHeight )
    {
        // Scale is screen size over parent size, e.g. a 1024x768 parent on a 2048x1536 screen
        // gives 2 by 2.
        float xScale = (float)newWidth / (float)screenBlackout.parent.w;
        float yScale = (float)newHeight / (float)screenBlackout.parent.h;

        screenBlackout.SetScale( xScale, yScale );
    }

    /// <summary>
    /// These helpers need the Dialogs layout loaded by Initialize, since the cached dialog fields
    /// stay null otherwise.
    /// </summary>
    public void SetupProgressDialog( string leftText, string rightText )
    {
        UpdateProgressDialogLeftText( leftText );
        UpdateProgressDialogRightText( rightText );
    }

    public void UpdateProgressDialogLeftText( string text )
    {
        progressDialog.ChangeData( "DialogBodyLeft", text );
    }

    public void UpdateProgressDialogRightText( string text )
    {
        progressDialog.ChangeData( "DialogBodyRight", text );
    }

    public void SetupStatusDialog( string text )
    {
        UpdateStatusDialog( text );
    }

    public void UpdateStatusDialog( string newBody )
    {
        statusDialog.ChangeData( "DialogBody", newBody );
    }

    public void SetupStandardDialog( string title, string body )
    {
        // Uses "OK" and "CANCEL" as the default button labels.
        SetupStandardDialog( title, body, "OK", "CANCEL" );
    }

    public void SetupStandardDialog( string title, string body, string button1, string button2 )
    {
        standardDialog.ChangeData( "DialogHeading", title );
        standardDialog.ChangeData( "DialogBody", body );
        standardDialog.ChangeData( "ConfirmText", button1 );
        standardDialog.ChangeData( "CancelText", button2 );
        // Both buttons are re-enabled on every setup, undoing any earlier SetDisabled(true).
        standardDialog[ "ConfirmButton" ].SetDisabled( false );
        standardDialog[ "CancelButton" ].SetDisabled( false );
    }

    public void SetupInfoDialog( string title, string body )
    {
        infoDialog.ChangeData( "DialogHeading", title );
        infoDialog.ChangeData( "DialogBody", body );
    }

    public void UpdateInfoDialog( string newBody )
    {
        infoDialog.ChangeData( "DialogBody", newBody );
    }

    public UIElement GetStandardDialogElement()
    {
        return standardDialog;
    }

    public UIElement GetInfoDialogElement()
    {
        return infoDialog;
    }

    public UIElement GetStatusDialogElement()
    {
        return statusDialog;
    }
    
    public void SetPlayer( GameObject p )
    {
        // A null object or one without a Skater component changes nothing.
        if ( p == null ) return;

        Skater sk = p.GetComponent<Skater>();
        if ( sk != null )
        {
            foreach ( UIBase b in uiElements )
            {
                b.SetPlayer( sk );
            }
        }
    }
}
