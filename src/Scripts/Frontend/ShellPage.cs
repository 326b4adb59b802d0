using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This is the primary Page that houses all content for any page that
/// wants to take a full screen.    Object must be a sibling of a PageManager.
/// Derived from the old Window
/// </summary>
[AddComponentMenu("Frontend/Shell Page")]

public class ShellPage : MonoBehaviour
{
    internal UIElement ScreenElement = null;       // the element shown for this screen
    internal bool isInitialized = false;            // if this screen has been initialized
    protected bool isActive = false;                // if this screen has been enabled
    
    public ShellPageType shellPageType = ShellPageType.ShellPage;

    //This is our primary UI element aka --- a prefab that has teh uielement script attached
    public string UIElementPath = string.Empty;
    public string ScreenStartState = string.Empty;

    public string iPhone4UIElementPath = string.Empty;  //special ui that is used when pulled into phone settings (mostly shrunken for iphone4);
    internal bool debugExamineIPhoneUIInEditor = false;
    /// <summary>
    /// Outside the editor, the phone layout is used on screens under 500 px high or on retina
    /// iPhones, but only when iPhone4UIElementPath is set.
    /// </summary>
    public string ElementPath
    {
	    get 
        {
            string path = UIElementPath;
            if ( debugExamineIPhoneUIInEditor && Application.isEditor && !string.IsNullOrEmpty(iPhone4UIElementPath) )
            {
                path = iPhone4UIElementPath;
            }
            // In the editor the screen check is skipped, so the phone layout appears only through
            // debugExamineIPhoneUIInEditor.
            if ( Application.isEditor )
            {
                return path;
            }
            
            // if we're on an iPhone 4 or 4S then use the iPhone 4 menu display.
            if ( Screen.height < 500 || ( Application.platform == RuntimePlatform.IPhonePlayer && SystemIdentifier.IsRetinaResolution() ) )
            {
                if ( !string.IsNullOrEmpty(iPhone4UIElementPath) )
                {
                    path = iPhone4UIElementPath;
                    Util.DebugLog("USING PHONE4 element path! " + iPhone4UIElementPath);
                }
            }

            return path;
        }
    }

    /// <summary>
    /// Returns whether this page is an overlay. It is generally more convenient
    /// to use the "type" member of FEPager.Page class rather than query the
    /// script directly.
    /// 
    /// </summary>
    public virtual bool isOverlay()
    {
        return false;
    }

    internal string currentState = string.Empty;
    /// <summary>
    /// History for GoBackScreenState. Each forward state change pushes the state being left,
    /// including repeats of the same state.
    /// </summary>
    internal Stack<string> lastStates = new Stack<string>();
    
    #region MonoBehaviour
    void Awake()
    {
        // whether this page is active or not
        // only active pages get updates
        isActive = false;
    }
    #endregion

    /// <summary>
    /// Guards Init so it runs once however often the page is activated.
    /// </summary>
    protected void Initialize()
    {
        if ( isInitialized )
            return;

        Init();

        isInitialized = true;
    }

	public virtual void Init()
	{
		// placeholder for any page post-init creating it's own special item
	}

    public virtual void Activate(string override_start_state)
    {
        Initialize();

        OnScreenEnable();
        // An empty override falls back to ScreenStartState.
        if (string.IsNullOrEmpty(override_start_state))
        {
            OnScreenStateEnable(ScreenStartState);
        }
        else
        {
            OnScreenStateEnable(override_start_state);
        }
    }

    public virtual void OnScreenEnable()
    {
        isActive = true;

        if ( ScreenElement != null )
        {
            ScreenElement.SetEnabled(true);
        }
    }

    public virtual void OnScreenDisable()
    {
        isActive = false;

        if (ScreenElement != null)
        {
            ScreenElement.SetEnabled(false);
        }
    }		

	#region Update and ProcessInput
    /// <summary>
    /// Updates a screen.  This allows things like queuing up items and actions
    /// </summary>
    public virtual void UpdatePage()
    {

    }
		
	/// <summary>
	/// Pages get UpdatePage calls only after Activate has initialized them and while they are
	/// enabled.
	/// </summary>
	public void Update()
    {
        if (isActive && isInitialized)
        {
            UpdatePage();
        }
    }
	#endregion

	#region UI State
	public virtual void OnScreenStateEnable(string state)
    {
        // The empty initial state is not pushed, so the first state entered has nothing to go back
        // to.
        if (currentState != string.Empty)
			{
            OnScreenStateDisable();
            lastStates.Push(currentState);
			}

        currentState = state;
			

        if ( ScreenElement != null )
        {
            ScreenElement.SetEnabledTreeFromState(currentState, true, false);
            // Only forward state changes call PreDrawSprite. Going back does not.
            ScreenElement.PreDrawSprite();
        }
    }

    public virtual void OnScreenStateDisable()
    {
        if ( ScreenElement != null )
        {
            ScreenElement.SetEnabledTreeFromState( currentState, false, false);
        }
    }

    public virtual bool UseConditionalOverride()
    {
        return false;
    }

    /// <summary>
    /// Pops without pushing the current state, so repeated calls walk back through the history.
    /// Does nothing when the stack is empty.
    /// </summary>
    public virtual void GoBackScreenState()
    {
        if (lastStates.Count > 0)
        {
            Util.DebugLog("about to disable " + currentState);
            OnScreenStateDisable();
            currentState = lastStates.Pop();
            ScreenElement.SetEnabledTreeFromState( currentState, true, false);
        }
    }

    public bool CanGoBackScreenState()
    {
        if(lastStates.Count > 0)
            return true;
        return false;
	}
    #endregion

    /// <summary>
    /// Public entry points for the protected hooks that subclasses override.
    /// </summary>
    public void LoadSecondaryAssetsNow() { LoadSecondaryAssets(); }
    public void UnloadSecondaryAssetsNow() { UnloadSecondaryAssets(); }

    protected virtual void LoadSecondaryAssets() { }
    protected virtual void UnloadSecondaryAssets() { }
}
