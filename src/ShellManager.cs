/*
 * Runs a page-based menu shell. It collects ShellPage children and loads each page's UI root
 * through UISystem, keeping a use count per element path so that pages sharing a path share one
 * root. It switches the current page while keeping a back stack and a separate stack of overlays.
 * InGameOnly pages are loaded on activation and unloaded when left, while other pages are loaded
 * by type. Static factory methods turn screen changes into UICallbacks that act on MouseDown
 * through the singleton instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shared UI root for one element path; useCount starts at 1 for the page that loaded it.
/// </summary>
public class LoadedElementData {
	public UIElement root;	
	public int useCount = 1;

	public LoadedElementData(UIElement r) { root = r;}
}

[AddComponentMenu("Frontend/Shell Manager")]
public class ShellManager : MonoBehaviour 
{
	public static ShellManager instance
	{
		get
		{
		    return Singleton<ShellManager>.instance;
		}
	}						   
	
	internal ShellPage[] shellPages;
	internal Stack<ShellPage> lastPages = new Stack<ShellPage>();
	internal Stack<ShellPage> currentOverlays = new Stack<ShellPage>();

	/// <summary>
	/// Keyed by element path; entries exist only for roots that loaded successfully.
	/// </summary>
	internal Dictionary<string, LoadedElementData> PathsToElements = new Dictionary<string, LoadedElementData>();
	/// <summary>
	/// Keyed by exact page name, so ActivateShellScreen lookups are case-sensitive while
	/// NameOfFirstPage and LoadPages match case-insensitively; two pages with the same name make
	/// Start throw.
	/// </summary>
	internal Dictionary<string, ShellPage> NamesToPages = new Dictionary<string, ShellPage>();

	internal ShellPage currentPage;
	public bool persistent = false;
	private bool isInitialized = false;
	private bool loadUIAsNeeded = true;
	
	public string NameOfFirstPage = string.Empty;
	public void Start() 
	{
		// Runs only once, even if Start is invoked again.
		if(isInitialized)
			return;

		isInitialized = true;
		if (persistent) {
			DontDestroyOnLoad(this);
		}
		
		Util.DebugLog("ShellManager loading: " + Time.frameCount);
		currentPage = null;
		shellPages = GetComponentsInChildren<ShellPage>();
		
		for(int i = 0; i < shellPages.Length; i++)
		{
			ShellPage curPage = shellPages[i];
			// The last page whose name matches wins.
			if(!string.IsNullOrEmpty(NameOfFirstPage) && curPage.name.ToLower() == NameOfFirstPage.ToLower())
			{
				currentPage = curPage;
			}
			NamesToPages.Add(curPage.name, curPage);
		}
		
		if(loadUIAsNeeded && currentPage != null)
		{
			// An in-game-only first page is loaded alone; otherwise every page of its type is
			// loaded.
			if(currentPage.shellPageType == ShellPageType.InGameOnly)
			{
				LoadPage(currentPage);
			}
			else
			{
				LoadPages(currentPage.shellPageType);
			}
		}
		else if(!loadUIAsNeeded)
		{
			// Load all our widgets.
			for(int i = 0; i < shellPages.Length; i++)
			{
				LoadPage(shellPages[i]);
			}
		}
 
		lastPages.Clear();
		
		for(int i = 0; i < shellPages.Length; i++)
		{
			ShellPage curPage = shellPages[i];
			// The first page and every overlay page are activated with no override state; other
			// pages are hidden.
			if(curPage == currentPage || curPage.isOverlay())
			{
				curPage.Activate(null);
			}
			else if(curPage != null && curPage.ScreenElement != null)
			{
				curPage.ScreenElement.SetEnabled(false);
			}
		}
	}

	public void UnloadPages(ShellPageType t) {
		for(int i = 0; i < shellPages.Length; i++)
		{
			ShellPage curPage = shellPages[i];
			if(curPage.shellPageType == t) {
				UnloadPage(curPage);
			}
		}
	}
	/// <summary>
	/// Drops one use of the page's root. The root is unloaded from UISystem only when the count
	/// reaches zero, but the page is marked uninitialized either way.
	/// </summary>
	void UnloadPage(ShellPage page) {
		if(!loadUIAsNeeded) return;
		
		if(PathsToElements.ContainsKey(page.ElementPath))
		{
			LoadedElementData p = PathsToElements[page.ElementPath];
			p.useCount--;
			if(p.useCount <= 0)
			{
				Util.DebugLog("Unloading UI asset: " + page.ElementPath);
				PathsToElements.Remove(page.ElementPath);
				UISystem.instance.Unload(page.ElementPath);
				if(SystemIdentifier.IsLowMemoryDevice()) {
					page.UnloadSecondaryAssetsNow();
				}
			}
		}
		page.isInitialized = false;
	}

	public void LoadPages(ShellPageType t) {
		LoadPages(t, string.Empty);
	}
	/// <summary>
	/// With a name, only pages matching it case-insensitively are loaded, whatever their type; with
	/// no name, all pages of type t are loaded.
	/// </summary>
	private void LoadPages(ShellPageType t, string pageToLoad) {
		bool hasSpecificPageToLoad = !string.IsNullOrEmpty(pageToLoad);
				
		for(int i = 0; i < shellPages.Length; i++)
		{
			ShellPage curPage = shellPages[i];
			if(!hasSpecificPageToLoad && curPage.shellPageType != t)
				continue;
			
			if(hasSpecificPageToLoad && pageToLoad.ToLower() != curPage.name.ToLower())
				continue;
			
			LoadPage(curPage);
		}
	}


	/// <summary>
	/// Pages without an element path are skipped. The first page to use a path loads it and gets
	/// Init; later pages sharing that path only take the root and raise the count, without Init.
	/// </summary>
	void LoadPage(ShellPage page) {
		if(string.IsNullOrEmpty(page.ElementPath)) {
			return;
		}
		
		if(PathsToElements.ContainsKey(page.ElementPath) == false)
		{
			if(SystemIdentifier.IsLowMemoryDevice()) {
				page.LoadSecondaryAssetsNow();

			}
			UIElement root = UISystem.instance.Load(page.ElementPath);
			Util.DebugLog("Loading UI asset: " + page.ElementPath);
			
			// A null or dummy root is not recorded and leaves the page's ScreenElement unset.
			if(root != null && root != UIElement.dummy)
			{
				PathsToElements.Add(page.ElementPath, new LoadedElementData(root));
				
				page.ScreenElement = root;
				page.Init();
			}
		}
		else
		{
			UIElement root = PathsToElements[page.ElementPath].root;
			PathsToElements[page.ElementPath].useCount++; 
			
			page.ScreenElement = root;
		}
	}
	
	void Update() 
	{
	}
	
	/// <summary>
	/// Requires a current page.
	/// </summary>
	public void HideScreen()
	{
		currentPage.ScreenElement.SetEnabled(false);
	}
	
	public void ClearBackStack() {
		lastPages.Clear();
	}

	/// <summary>
	/// Leaves the named page, matched case-insensitively, activated and then disabled as the only
	/// back-stack entry; a name with no match just empties the stack.
	/// </summary>
	public void Hacky_ReplaceBackStack(string lastPage) {
		lastPages.Clear();
		for(int i = 0 ; i < this.shellPages.Length ; ++i){
			if(shellPages[i].name.ToLower() == lastPage.ToLower()){
				shellPages[i].Activate(string.Empty);
				shellPages[i].OnScreenDisable();
				lastPages.Push(shellPages[i]);
				break;
			}
		}
	}

	/// <summary>
	/// Pops the back stack without first letting the page step back through its own screen states.
	/// </summary>
	public void GoBackShellScreenIgnoreStates() {
		if(currentPage != null && lastPages.Count > 0) {
			currentPage.OnScreenDisable();
			currentPage = lastPages.Pop();
			currentPage.OnScreenEnable();
		}
	}
 
	public void GoBackShellScreen()
	{
		// A page's internal states are unwound before the page itself is left.
		if(currentPage != null && currentPage.CanGoBackScreenState())
		{
			currentPage.GoBackScreenState();
			return;
		}
		else if(currentPage != null && lastPages.Count > 0)
		{
			currentPage.OnScreenDisable();
			currentPage = lastPages.Pop();
			currentPage.OnScreenEnable();
		}
	}

	public void ActivateShellScreen(string name, string override_start_state, string name_alt, string override_start_state_alt)
	{
		if(currentPage == null)
		{
			Util.DebugLogError("Attempting to activate shell screen conditionally but we don't have an active screen yet!");
			return;
		}

		// The current page chooses between the two targets, taking the alternate when
		// UseConditionalOverride is true.
		if(currentPage.UseConditionalOverride())
		{
			ActivateShellScreen(name_alt, override_start_state_alt);
		}
		else
		{
			ActivateShellScreen(name, override_start_state);
		}
	}
	
	public void DeactivateShellScreen() {
		if(currentPage != null) {
			currentPage.OnScreenDisable();
		}
	}

	/// <summary>
	/// The condition-false target comes first and the condition-true target second; the true pair
	/// becomes the alternate, used when the current page's UseConditionalOverride returns true.
	/// </summary>
	[UiEditorCallback]
	public static UICallback ActivateScreenConditionally(string ifFalseScreen, string ifFalseOverrideState, string ifTrueScreen, string ifTrueOverrideState)
	{
		return new ActivateScreenObject(ifFalseScreen, ifFalseOverrideState, ifTrueScreen, ifTrueOverrideState).Callback;
	}

	[UiEditorCallback]
	public static UICallback ActivateScreen(string name, string override_start_state)
	{
		return new ActivateScreenObject(name, override_start_state).Callback;
	}
	public void ActivateShellScreen(string name, string override_start_state)
	{
		if(!NamesToPages.ContainsKey(name))
		{
			Util.DebugLogError("Could not find screen named " + name);
			foreach(KeyValuePair<string, ShellPage> keyValue in NamesToPages)
			{
				Util.DebugLog("Found Page: " + keyValue.Key + ", Status: " + (keyValue.Value == null ? "null" : "valid"));
			}
			return;
		}
		
		ShellPage nextPage = NamesToPages[name];
		// Activating the current page again does nothing, so its override state is ignored.
		if(nextPage == currentPage) {
			return;
		}
		
		// The next page is loaded before the current one is unloaded, so a root shared by both
		// keeps a positive count.
		if(nextPage.shellPageType == ShellPageType.InGameOnly) {
			LoadPage(nextPage);
		}
		if(currentPage != null) {
			// If the current page is in-game only, we need to unload it!
			Util.DebugLog("deactivating screen: \"" + currentPage.name + "\", frameCount: " + Time.frameCount);
			currentPage.OnScreenDisable();
			if(currentPage.shellPageType == ShellPageType.InGameOnly) {
				UnloadPage(currentPage);
			}
			// Every page that is left goes on the back stack, including in-game-only pages that
			// were just unloaded.
			lastPages.Push(currentPage);
		}

		currentPage = nextPage;
		currentPage.Activate(override_start_state);
		Util.DebugLog("activating screen: \"" + currentPage.name + "\", override: \"" + override_start_state + "\", frameCount: " + Time.frameCount);
	}

	// Overlay screens
	public void DeactivateOverlayScreen() {
		// Pops the top overlay and re-enables whatever is now on top: the next overlay or the base
		// page.
		if(currentPage != null && currentOverlays.Count > 0) {
			ShellPage overlayPage = currentOverlays.Pop();
			overlayPage.OnScreenDisable();

			if(currentOverlays.Count > 0) {
				currentOverlays.Peek().ScreenElement.SetDisabled(false);
			} else {
				currentPage.ScreenElement.SetDisabled(false);
			}
		}
	}

	public void ActivateOverlayScreen(string name, string override_start_state) {
		if(!NamesToPages.ContainsKey(name))
		{
			Util.DebugLogError("Could not find screen named " + name);
			foreach(KeyValuePair<string, ShellPage> keyValue in NamesToPages)
			{
				Util.DebugLog("Found Page: " + keyValue.Key + ", Status: " + (keyValue.Value == null ? "null" : "valid"));
			}
			return;
		}

		ShellPage nextPage = NamesToPages[name];
		if(nextPage == currentPage) {
			return;
		}
		
		if(nextPage.shellPageType == ShellPageType.InGameOnly) {
			LoadPage(nextPage);
		}
		// Overlays leave currentPage and the back stack unchanged. Everything below the new
		// overlay is disabled, and the overlay's depth is set 5 below the top layer; e.g. a base
		// at depth 0 gives overlays at -5 and then -10.
		float depth = 0;
		if(currentPage != null) {
			Util.DebugLog("deactivating screen: \"" + currentPage.name + "\", frameCount: " + Time.frameCount);
			currentPage.ScreenElement.SetDisabled(true);
			depth = currentPage.ScreenElement.depth;
			foreach(ShellPage shellPage in currentOverlays) {
				shellPage.ScreenElement.SetDisabled(true);
				// Peek returns the newest overlay from before the push, so depth ends at the
				// topmost layer.
				if(shellPage == currentOverlays.Peek()) depth = shellPage.ScreenElement.depth;
			}
		}

		currentOverlays.Push(nextPage);

		nextPage.Activate(override_start_state);
		// Ensure proper zOrder on newly overlay screen.
		nextPage.ScreenElement.SetDepthRecursively(depth - 5);

		Util.DebugLog("activating overlay: \"" + nextPage.name + "\", override: \"" + override_start_state + "\", frameCount: " + Time.frameCount);
	}
	
	public void ActivateShellScreenState(string state_name)
	{
		if(currentPage != null)
		{
			currentPage.OnScreenStateEnable(state_name);
		}
	}

	[UiEditorCallback]
	public static UICallback ActivateScreenState(string state_name)
	{
		return new ActivateScreenStateObject(state_name).Callback;
	}

	[UiEditorCallback]
	public static UICallback GoBackScreen()
	{
		return new GoBackScreenObject().Callback;
	}

	/// <summary>
	/// Applies to every page, whether loaded or not.
	/// </summary>
	public void UnloadAllSecondaryAssets()
	{
		for(int i = 0; i < shellPages.Length; i++)
		{
			shellPages[i].UnloadSecondaryAssetsNow();
		}
	}
	
	public void LoadAllSecondaryAssets()
	{
		for(int i = 0; i < shellPages.Length; i++)
		{
			shellPages[i].LoadSecondaryAssetsNow();
		}
	}

	/// <summary>
	/// Each callback object captures its arguments and reacts only to MouseDown; the false it
	/// returns is passed back to the UI system.
	/// </summary>
	private class ActivateScreenObject
	{
		string theButton;
		string screen_name = string.Empty;
		string override_start_state = string.Empty;
		
		string screen_name_alt = string.Empty;
		string override_start_state_alt = string.Empty;
		
		public ActivateScreenObject(string name, string override_state, string name_alt, string override_state_alt)
		{
			screen_name = name;
			override_start_state = override_state;
			screen_name_alt = name_alt;
			override_start_state_alt = override_state_alt;
		}
		
		public ActivateScreenObject(string name, string override_state)
		{
			screen_name = name;
			override_start_state = override_state;
		}
		
		public bool Callback(UIElement element, UIEvent ev) {
			if(ev == UIEvent.MouseDown) {
				// A non-empty alternate name selects the conditional activation.
				if(!string.IsNullOrEmpty(screen_name_alt))
				{
					ShellManager.instance.ActivateShellScreen(screen_name, override_start_state, screen_name_alt, override_start_state_alt);
				}
				else
				{
					ShellManager.instance.ActivateShellScreen(screen_name, override_start_state);
				}
			} else if (ev == UIEvent.MouseOver) {

			}

			return false;
		}
	}
	
	private class ActivateScreenStateObject
	{
		string theButton;
		string state_name = string.Empty;
		
		public ActivateScreenStateObject(string name)
		{
			state_name = name;
		}
		
		public bool Callback(UIElement element, UIEvent ev) {
			if(ev == UIEvent.MouseDown) {
				Util.DebugLog("state_name is " + state_name);
				ShellManager.instance.ActivateShellScreenState(state_name);
			}

			return false;
		}
	}

	private class GoBackScreenObject
	{
		public GoBackScreenObject()
		{
		}
		
		public bool Callback(UIElement element, UIEvent ev) {
			if(ev == UIEvent.MouseDown) 
			{
				ShellManager.instance.GoBackShellScreen();
			}
			
			return false;
		}
	}
}
