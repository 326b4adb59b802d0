/*
 * Zoomed trick preview screen: on enable it turns the persistent menu off and moves the camera to
 * the zoomed trick position, and a press on its PreviewButton element returns to the previous
 * shell screen.
 */
using UnityEngine;

public class TrickSelectZoomedPage : ShellPage
{
    private UIElement backButton;

    public TrickSelectZoomedPage()
    {
    }

    public override void Init()
    {
        backButton = ScreenElement[ "PreviewButton" ];
        backButton.AddCallback( ButtonClicked );
    }

    override public void OnScreenEnable()
    {
        base.OnScreenEnable();

        UIMobilePersistentMenu.SetState( PersistentMenuState.Off );

        ShellCameraManager.SetCameraPosition( ShellCameraPosition.TrickMenuZoomed );

        Analytics.Screen( "TrickSelectZoomed" );
    }

    override public void OnScreenDisable()
    {
        base.OnScreenDisable();
    }

    bool ButtonClicked( UIElement element, UIEvent ev )
    {
        if ( UIEvent.PressDown == ev && element == backButton )
        {
            ShellManager.instance.GoBackShellScreenIgnoreStates();
            return true;
        }

        return false;
    }
}
