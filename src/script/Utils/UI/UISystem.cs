/*
 * Keeps a single UISystem per scene hierarchy that loads UI trees with their texture atlases,
 * layers them by depth and tracks a virtual GUI resolution, re-anchoring roots and moving the UI
 * camera whenever the screen size changes. Update runs once per frame in a fixed order: cursor
 * blink, resize handling, input refresh, element animation and sprite pre-draw. CheckInput is a
 * separate entry point, called per pointer index, that turns pointer state into element events. It
 * also maintains a modal dialog stack. The lists elements, loadedUINames and uiDepths are
 * index-aligned, as are atlasData and loadedAtlasesUINames, so any insert or removal must touch
 * both lists of a pair at the same index.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Linq;

[AddComponentMenu("Frontend/UI System")]
public class UISystem : MonoBehaviour
{
    /// <summary>
    /// Per-pointer state carried from one CheckInput call to the next: the element under the
    /// pointer, the element pressed and where and at what scroll value it was pressed, plus the
    /// last clicked element and click time used to detect double clicks.
    /// </summary>
    public class UIMouseInfo
    {
        public UIElement mouseOverElem = null;
        public UIElement mouseDownElem = null;
        public bool mouseDown = false;
        public Vector3 mouseDownLoc = Vector3.zero;
        public float mouseDownScroll;
        public UIElement lastMouseDownElem = null;
        public float lastClickTime = 0;
    }

    /// <summary>
    /// Raised by DoOnResolutionChanged with guiWidth and guiHeight truncated to int, not with the
    /// raw screen size.
    /// </summary>
    public delegate void ResolutionChangedHandler(int newWidth, int newHeight);
    /// <summary>
    /// Unload removes handlers whose target is a UIElement under the unloaded root, so handlers on
    /// elements need no manual removal when their UI is unloaded.
    /// </summary>
    public event ResolutionChangedHandler OnResolutionChanged;

    /// <summary>
    /// Fallback key/value store for keys that no element substring is bound to; ChangeData writes
    /// here and GetData reads here only when subToElem has no entry for the key.
    /// </summary>
    internal Dictionary<string, object> data = new Dictionary<string, object>();
    /// <summary>
    /// Each value is a List&lt;KeyValuePair&lt;UIElement,int&gt;&gt; stored as object, pairing an
    /// element with an index into its subString.subobjects. It is handed to UIElement.Load together
    /// with data.
    /// </summary>
    internal Dictionary<string, object> subToElem = new Dictionary<string, object>();

    /// <summary>
    /// Maximum seconds between two completed clicks on the same element for the second to raise
    /// DoubleClick instead of Click.
    /// </summary>
    const float doubleClickTime = 0.3f;
    
    /// <summary>
    /// Cached singleton, filled lazily by the instance getter.
    /// </summary>
    private static UISystem sInstance = null;
    /// <summary>
    /// atlasData[i] is the atlas description for the UI named loadedAtlasesUINames[i]; LoadAtlas
    /// appends to both, and UnloadAtlas and a failed Load remove from both.
    /// </summary>
    private List<UIAtlasData> atlasData = new List<UIAtlasData>();
    private List<string> loadedAtlasesUINames = new List<string>();
    /// <summary>
    /// Atlas description for bitmap fonts, found in InstInit; GetFontAtlas returns null when it
    /// stays null.
    /// </summary>
    private UIAtlasData fontAtlasData = null;

    // For Webplayer usage of AssetBundle.
    // Property within the game should store this. Load with getData call.
    [HideInInspector]
    public AssetBundle fontAssetBundle;

    /// <summary>
    /// When true, the editor-only LoadAssetAtPath fallbacks are skipped, and LoadAtlas also skips
    /// the Resources fallback whenever an asset bundle is supplied.
    /// </summary>
    internal bool simulateWeb = true;
    /// <summary>
    /// Depth offset given to the highest-layer root when Load reassigns depths; Reset lowers it to
    /// 199.
    /// </summary>
    private float startingDepth = 499;
   
    private bool _enableSprites = true;
    /// <summary>
    /// Setting this pushes the value to every loaded root through EnableSprites; reading it returns
    /// only the stored flag.
    /// </summary>
    public bool enableSprites {
        get { return _enableSprites; }
        set {
            _enableSprites = value;
            foreach(UIElement elem in elements) {
                elem.EnableSprites(value);
            }
        }
    }
        
    public UISoundCallback soundCallback;
    /// <summary>
    /// Cleared at the start of each CheckInput call that is not skipped and set true when a press
    /// is released, so it reports a release in the latest processed call.
    /// </summary>
    public bool clickedThisFrame = false;
    /// <summary>
    /// Frame number of the last CheckInput call, used to keep the mouse pass (touch 0) to once per
    /// frame.
    /// </summary>
    private int lastUpdateFrame = 0;

    public bool useUnityBatching = true;
    /// <summary>
    /// Root elements in load order. Load assigns new depths but never reorders this list, so index
    /// i still matches loadedUINames[i] and uiDepths[i].
    /// </summary>
    internal List<UIElement> elements = new List<UIElement>();
    /// <summary>
    /// Depth layer of each root, looked up from UIOptions in Load; 0 for UIs not listed there.
    /// </summary>
    internal List<int> uiDepths = new List<int>();
    /// <summary>
    /// Names used to load each root; Load looks a name up here first and returns the existing root
    /// on a match.
    /// </summary>
    internal List<string> loadedUINames = new List<string>();
    public Dictionary<SpriteMaterialDesc, Material> spriteMaterials = new Dictionary<SpriteMaterialDesc, Material>();
    public Dictionary<Texture2D, int> texReferenceCount = new Dictionary<Texture2D, int>();
        
    public UnityEngine.Transform[] TextMeshPrefabs;

    /// <summary>
    /// Five slots created in InstInit; CheckInput indexes this with its touch argument, so only 0
    /// to 4 are valid.
    /// </summary>
    public UIMouseInfo[] mouseInfo = new UIMouseInfo[5];

    /// <summary>
    /// resizeWithScreenVertical fixes the GUI height to defaultGuiHeight and derives the width from
    /// the screen aspect; resizeThenAnchor lets ResizeThenAnchor switch resizeWithScreen on and off
    /// as the screen crosses the default size.
    /// </summary>
    public bool isPersistent = false, resizeWithScreenVertical = false, resizeThenAnchor = false;
    /// <summary>
    /// With this set the GUI keeps its default size and the camera scales it; with neither this nor
    /// resizeWithScreenVertical set, GUI units equal screen pixels.
    /// </summary>
    public bool resizeWithScreen = true;
    /// <summary>
    /// Copied from UIOptions in Awake; when false, Load skips LoadAtlas.
    /// </summary>
    private bool useTextureAtlases = false;
    public float defaultGuiWidth = 1280, defaultGuiHeight = 720;
    public Rect debugInfoRect = new Rect(530, 120, 250, 400);
    /// <summary>
    /// Atlas texture name to texture, shared by all loaded UIs; LoadAtlasTextures skips names
    /// already present and UnloadAtlas removes the names listed in one atlas description.
    /// </summary>
    public Dictionary<string, Texture2D> loadedAtlases = new Dictionary<string, Texture2D>();
    [HideInInspector]
    public bool disableTextSelection = false;
    internal bool isInPreviewMode;

    /// <summary>
    /// Half of a full blink period, in seconds: Update flips isCursorActive each time this much
    /// time has accumulated.
    /// </summary>
    public float cursorBlinkTime = 0.5f;
    /// <summary>
    /// maxNumChars and maxNumLines are read once, in InstInit, to size the BitmapText buffers.
    /// </summary>
    public int maxNumChars = 1024;
    public int maxNumLines = 32;
    public bool debugTextBoxes = false;

    /// <summary>
    /// Virtual GUI resolution that roots are anchored to and that pointer positions are mapped
    /// into; set from the defaults in Awake and recomputed on each resize and in Load.
    /// </summary>
    internal float guiWidth = 0, guiHeight = 0;

    /// <summary>
    /// Last pointer position in GUI space, shared by all pointer indices; CheckInput compares
    /// against it to detect movement.
    /// </summary>
    public Vector3 oldMouseLoc = Vector2.zero;
    /// <summary>
    /// GUI-space position of the latest press, the origin for the drag threshold in CheckInput.
    /// </summary>
    private Vector3 lastMouseDownLoc = Vector2.zero;
    /// <summary>
    /// wasCursorActive holds the blink state from before this frame's toggle, so callers can
    /// compare the two to see a change.
    /// </summary>
    internal bool isCursorActive = true, wasCursorActive = true;
    private float cursorBlinkTimer = 0;
    /// <summary>
    /// -1 until InstInit seeds them with the current screen size; Update compares against them to
    /// detect a resize.
    /// </summary>
    internal int oldScreenWidth = -1, oldScreenHeight = -1;
    /// <summary>
    /// Set once a held pointer moves more than 2 GUI units from its press point; cleared on
    /// release.
    /// </summary>
    public bool mouseDragActive = false;

    /// <summary>
    /// Template group index to the names of loaded UIs that use it. A key being present is what
    /// IsTemplateAtlasLoaded reports; Unload drops the key and its atlas once the list empties.
    /// </summary>
    public Dictionary<int, List<string>> templateUiReferences = new Dictionary<int, List<string>>();

    // Old tab style lists.
    internal List<UIElement> worldElements = new List<UIElement>();
    /// <summary>
    /// dialogInvokers and dialogBoxes are parallel stacks whose last entries are the open top
    /// dialog and the element that opened it.
    /// </summary>
    internal List<UIElement> dialogInvokers = new List<UIElement>();
    internal List<UIElement> dialogBoxes = new List<UIElement>();
    
    /// <summary>
    /// The first access that finds a UISystem caches it and runs InstInit on it; later accesses
    /// return the cache, so InstInit runs once per cached instance. Returns null while no UISystem
    /// exists.
    /// </summary>
    internal static UISystem instance {
        get {
            if (sInstance == null) {
                sInstance = (UISystem)Util.FindExpensivelyObjectOfType(typeof(UISystem));
                if (sInstance != null)
                    Init(sInstance);
            }
            return sInstance;
        }
    }
    
    /// <summary>
    /// For a key bound to substrings, val is written into each bound slot and each element is
    /// marked subIsDirty for redraw, and data is left untouched. Otherwise val goes into data, with
    /// the Equals test skipping the write when the stored value is already equal.
    /// </summary>
    public void ChangeData(string key, object val)
    {
        object listOfKvps;
        if (subToElem.TryGetValue(key, out listOfKvps)) 
        {
            List<KeyValuePair<UIElement, int>> elemList = listOfKvps as List<KeyValuePair<UIElement, int>>;
            for (int i = 0; i < elemList.Count; i++) {
                UIElement elem = elemList[i].Key;
                elem.subString.subobjects[elemList[i].Value] = val;
                elem.subIsDirty = true;
            }
        } 
        else 
        {
            object temp;
            if (!data.TryGetValue(key, out temp) || !object.Equals(temp,val))
                data[key] = val; 
        }
    }

    /// <summary>
    /// A bound key is read from its first binding only, on the assumption that every binding holds
    /// the same value. An unbound key missing from data gives null, the same as a stored null.
    /// </summary>
    public object GetData(string key)
    {
        object listOfKvp;
        if (subToElem.TryGetValue(key, out listOfKvp)) 
        {
            List<KeyValuePair<UIElement, int>> elemList = listOfKvp as List<KeyValuePair<UIElement, int>>;
            UIElement elem = elemList[0].Key;
            return elem.subString.subobjects[elemList[0].Value];
        } 
        else 
        {
            object val;
            if (!data.TryGetValue(key, out val))
                return null;
            return val; 
        }
    }

    static void Init(UISystem sys)
    {
        sys.InstInit();
    }
    
    /// <summary>
    /// Runs once, from the instance getter. The font atlas description is looked for in the font
    /// asset bundle, then in Resources, then at the editor asset path unless simulateWeb is set.
    /// </summary>
    void InstInit()
    {
        // Retina resolutions should resize with anchors instead.  At the moment this is true for iPads and iPhone4s at least.
        if(SystemIdentifier.IsRetinaResolution() || SystemIdentifier.IsIpadResolution())
            resizeWithScreenVertical = false;

        // Sizes the shared text buffers; later changes to maxNumChars or maxNumLines are not read
        // again here.
        BitmapText.InitBuffers(maxNumChars, maxNumLines);

        // The dummy element is the sentinel GetElementByName returns instead of null, so it is
        // created before any lookup can run.
        UIElement.dummy = UIElement.GetNew();
        UIElement.dummy.InitTransformComponent(null);
        
        // Seeding the stored size with the current screen keeps the first Update from treating
        // startup as a resize.
        oldScreenWidth = Screen.width;
        oldScreenHeight = Screen.height;

        if(fontAssetBundle!=null) {
            fontAtlasData = (UIAtlasData)fontAssetBundle.Load("BitmapFonts", typeof(UIAtlasData));
        }

        // Missing from assetbundle, check resources at editor or hand-build.
        if(fontAtlasData == null) {
            string fontFilename = "BitmapFonts/TextureAtlases/BitmapFonts";
            fontFilename = fontFilename.Trim(new char[]{'/'});
            fontAtlasData = Util.ResourcesLoad(fontFilename, typeof(UIAtlasData)) as UIAtlasData;
        }
        
        // Last resort is loading from within the editor. (web or standalone for demo)
        if(fontAtlasData == null && !simulateWeb)
        {
            string fontFilename = "Assets/base/UI/BitmapFonts/TextureAtlases/BitmapFonts.asset";
            fontFilename = fontFilename.Trim(new char[]{'/'});
            fontAtlasData = Resources.LoadAssetAtPath(fontFilename, typeof(UIAtlasData)) as UIAtlasData;
        }
        
        UISpriteMesh.Initialize();
        // Keeps the whole root hierarchy, not just this object, across scene loads.
        if(isPersistent)
            DontDestroyOnLoad(gameObject.transform.root.gameObject);
        
        UIElement.dummy.InitAnims();
        UIElement.dummy.ClearAnimAndFade();

        // One state slot per pointer index, 0 to 4, for CheckInput.
        for( int i = 0; i < 5; i++ ) {
            mouseInfo[i] = new UIMouseInfo();
        }


    }
    
    /// <summary>
    /// Awake does not run InstInit; it only reads the atlas option and starts the GUI at its
    /// default size, so the size is valid before the first resize check.
    /// </summary>
    void Awake()
    {
        useTextureAtlases = UIOptions.instance.useTextureAtlases;
        
        guiHeight = defaultGuiHeight;
        guiWidth = defaultGuiWidth;
    }

    // Use this for initialization
    public void Start()
    {
        // Accessing instance here finds and initialises the first UISystem; any other copy
        // destroys its entire root hierarchy and stops.
        if(instance != this)
        {
            Destroy(this.gameObject.transform.root.gameObject);
            return;
        }
    }
    
    /// <summary>
    /// Same as the two-argument overload with no warning on a miss.
    /// </summary>
    public UIElement GetElementByName(string element_name)
    {
        return GetElementByName(element_name, false);
    }

    /// <summary>
    /// Searches the roots in load order with GetNamed and returns the first non-dummy match. On a
    /// miss it returns UIElement.dummy rather than null, so callers test isDummy instead of null.
    /// </summary>
    public UIElement GetElementByName(string element_name, bool warnOnMissing)
    {
        foreach(UIElement element in elements) {
            UIElement candidate_element = element.GetNamed(element_name);
            if(!candidate_element.isDummy)
                return candidate_element;
        }

        if(warnOnMissing)
            Util.DebugLogWarning("couldn't find element '"+element_name+"' in all elements.");

        return UIElement.dummy;
    }

    /// <summary>
    /// Empty hook here; subclasses may override it.
    /// </summary>
    public virtual void UpdateWorldObjects() {

    }

    // Call this every frame
    public void Update()
    {
        // Runs first each frame, before blink, resize and input.
        ToggleUICamIfNeeded();

        wasCursorActive = isCursorActive;
        // The overshoot is kept by subtracting rather than zeroing: with cursorBlinkTime 0.5, a
        // timer at 0.48 plus a 0.05 frame reaches 0.53, flips the cursor and leaves 0.03, so the
        // blink rate does not drift.
        cursorBlinkTimer += Time.deltaTime;
        if(cursorBlinkTimer > cursorBlinkTime) {
            isCursorActive = !isCursorActive;
            cursorBlinkTimer -= cursorBlinkTime;
        }
        
        // Example in vertical mode: a 1920x1080 screen with defaultGuiHeight 720 gives a ratio of
        // 1.5 and guiWidth 1280; a 2560x1080 screen gives about 1706.7.
        if(oldScreenWidth != Screen.width || oldScreenHeight != Screen.height) {
            // ResizeThenAnchor may flip resizeWithScreen, so it runs before the mode is chosen
            // below.
            ResizeThenAnchor(Screen.width, Screen.height);

            if(!resizeWithScreen && !resizeWithScreenVertical) {
                guiHeight = Screen.height;
                guiWidth = Screen.width;
            } else if(resizeWithScreenVertical) {
                guiHeight = defaultGuiHeight;
                float screenRatio = (float)Screen.height / guiHeight;
                guiWidth = Screen.width / screenRatio;
            } else {
                guiWidth = defaultGuiWidth;
                guiHeight = defaultGuiHeight;
            }

                        
            // UpdateUISize reads the guiWidth and guiHeight just computed, so it must come after
            // them.
            UpdateUISize();

            // Listeners get the new GUI size. The stored screen size is updated afterwards, so a
            // resize made inside a handler is still seen next frame.
            DoOnResolutionChanged((int)guiWidth, (int)guiHeight);

            oldScreenWidth = Screen.width;
            oldScreenHeight = Screen.height;
        }
        
        InputEx.UpdateInput();
        DoAnimation();
        PreDrawSprites();
    }

    /// <summary>
    /// Looks at enabled roots drawn by the UI camera: the flag drops to false as soon as one of
    /// them has an enabled child, and both loops stop there.
    /// </summary>
    private void ToggleUICamIfNeeded()
    {
        bool hasElemInUiCamera = true;
        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i].enabled && !elements[i].renderInMainCamera)
            {
                if (elements[i].children != null)
                {
                    for (int j = 0; j < elements[i].children.Length; j++)
                    {
                        if (elements[i].children[j].enabled)
                        {
                            hasElemInUiCamera = false;
                            break;
                        }
                    }
                }
            }
            if (!hasElemInUiCamera)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Shows the cursor right away while typing: if it is visible the timer restarts for a full
    /// period, and if it is hidden the timer is set to the threshold so the next Update flips it
    /// on.
    /// </summary>
    public void IsTyping() {
        if(isCursorActive)
            cursorBlinkTimer = 0;
        else
            cursorBlinkTimer = cursorBlinkTime;
    }
    
    private void DoAnimation()
    {
        for(int i = 0; i < elements.Count; i++) {
            UIElement element = elements[i];
            element.DoAnimation();
        }
    }

    /// <summary>
    /// Moves the UI root to y = guiHeight so GUI coordinates run down from the top. Scaled mode
    /// re-anchors roots whose size differs from the GUI size. Vertical mode also re-anchors every
    /// root to the camera-rect share of the derived width; for a 1920x1080 screen, a 720 GUI height
    /// and a full rect, that is 1280x720. Pixel mode anchors to the camera-rect share of the screen
    /// in pixels.
    /// </summary>
    public void UpdateUISize()
    {
        UISpriteMesh.uiRoot.transform.localPosition = new Vector3(
            UISpriteMesh.uiRoot.transform.localPosition.x,
            guiHeight,
            UISpriteMesh.uiRoot.transform.localPosition.z);

        if(resizeWithScreen) {
            foreach(UIElement element in elements) {
                if(element.w != guiWidth || element.h != guiHeight)
                    element.AnchorToScreenEdges(guiWidth, guiHeight);
            }
                
            UpdateUICamera();
        } else if(resizeWithScreenVertical)
        {
            foreach(UIElement element in elements) {
                if(element.w != guiWidth || element.h != guiHeight)
                    element.AnchorToScreenEdges(guiWidth, guiHeight);
            }

            float screenRatio = (float)Screen.height / guiHeight;
            
            AnchorToScreenEdges((int)(Screen.width * UISpriteMesh.uiCamera.rect.width / screenRatio), (int)(guiHeight * UISpriteMesh.uiCamera.rect.height));
            UpdateUICamera();
        } else
        {
            AnchorToScreenEdges(
                (int)(Screen.width * UISpriteMesh.uiCamera.rect.width),
                (int)(Screen.height * UISpriteMesh.uiCamera.rect.height));
            UpdateUICamera();
        }
    }
    
    /// <summary>
    /// Uses the current screen size as the viewport size.
    /// </summary>
    public void UpdateUICamera()
    {
        UpdateUICamera((float)Screen.width, (float)Screen.height);
    }
    
    /// <summary>
    /// Sets the orthographic size and centres the UI camera on the GUI area for the active resize
    /// mode, offset by the camera rect's minimum corner, then repositions main-camera roots.
    /// </summary>
    public void UpdateUICamera(float width, float height)
    {
        float x, y;
        
        // Dynamically adjust the zoom/position of the GUI.
        if(resizeWithScreen) {
            // Letterboxing: if the screen is too narrow for the GUI aspect, the view grows so the
            // full width fits. With a 1280x720 GUI on 1024x768, calcWidth = 768 x 1.778 = 1365.3 >
            // 1024, so the size is 360 x 1.333 = 480; on wider screens it stays 360 and extra
            // space appears at the sides.
            float hwRatio = guiWidth / guiHeight;
            float calcWidth = height * hwRatio;
            
            if(calcWidth > width)
                UISpriteMesh.uiCamera.orthographicSize = guiHeight / 2.0f * (calcWidth / width) * UISpriteMesh.uiCamera.rect.height;
            else
                UISpriteMesh.uiCamera.orthographicSize = guiHeight / 2.0f * UISpriteMesh.uiCamera.rect.height;
            
            
            x = guiWidth / 2.0f - guiWidth * UISpriteMesh.uiCamera.rect.xMin;
            y = guiHeight / 2.0f + guiHeight * UISpriteMesh.uiCamera.rect.yMin;
        } else if(resizeWithScreenVertical) {
            UISpriteMesh.uiCamera.orthographicSize = guiHeight / 2.0f * UISpriteMesh.uiCamera.rect.height;

            // Invert of equation used above.
            float screenRatio = (float)Screen.height / guiHeight;
            float calcWidth = Screen.width / screenRatio;

            x = calcWidth / 2.0f - calcWidth * UISpriteMesh.uiCamera.rect.xMin;
            y = guiHeight / 2.0f + guiHeight * UISpriteMesh.uiCamera.rect.yMin;
        } else {
            float calcWidth = Screen.width;
            float calcHeight = Screen.height;

            UISpriteMesh.uiCamera.orthographicSize = calcHeight / 2.0f * UISpriteMesh.uiCamera.rect.height;
            
            x = calcWidth / 2.0f - calcWidth * UISpriteMesh.uiCamera.rect.xMin;
            y = calcHeight / 2.0f + calcHeight * UISpriteMesh.uiCamera.rect.yMin;
        }

        // On devices whose graphics version string starts with "Direct", the camera is shifted
        // half a unit right and down, the usual Direct3D pixel-centre offset.
        if(UnityEngine.SystemInfo.graphicsDeviceVersion.StartsWith("Direct")) {
            x += 0.5f;
            y -= 0.5f;
        }
            
        UISpriteMesh.uiCamera.transform.position = new Vector3(x,y,0.0f);

        // force camera to clear render buffer
        if(!UISpriteMesh.uiCamera.enabled)
        {
            UISpriteMesh.uiCamera.enabled = true;
            UISpriteMesh.uiCamera.enabled = false;
        }

        // Main-camera roots follow the new UI camera position before the camera changes are
        // applied.
        UpdateMainCameraElements();
        UISpriteMesh.ApplyCameraChanges();
    }

    // Check input for touch, 0 is mouse, 1-4 are fingers
    public void CheckInput(int touch)
    {
        // Only the mouse pass is skipped when this frame was already processed. Every call stamps
        // lastUpdateFrame, so a finger pass earlier in the same frame also makes the later mouse
        // pass return here.
        if(lastUpdateFrame == Time.frameCount && touch == 0)
            return;

        lastUpdateFrame = Time.frameCount;
        
        // Every pointer index reads InputEx.mousePosition and mouse button 0; touch only chooses
        // which mouseInfo slot keeps the state.
        UIMouseInfo info = mouseInfo[touch];
        clickedThisFrame = false;

        // Get the mouse in GUI space
        Vector3 inputPosScale = ScreenToGUIPoint(InputEx.mousePosition);

        bool mouseMove = false;
        // mouseMove only drives MouseMoveOver for a held text field.
        if (inputPosScale != oldMouseLoc) {
            oldMouseLoc = inputPosScale;
            mouseMove = true;
        }

        bool sinkElement = false; // actually used for consuming input by the UI system
        bool sinkScrollElement = false;

        // Refactored sinking element code, grabbing the top dialog box if exist, then searching through list to see if there are anything above it.
        UIElement dialogElem = null;
        // While a dialog is open, the last one pushed is modal: hits on elements outside its
        // subtree are dropped below.
        if (dialogBoxes.Count > 0)
        {
            dialogElem = dialogBoxes[dialogBoxes.Count - 1];
        }

        // Used to find the top most visible UI element - group test.
        UIElement testElem = null;
        // The hit with the smallest depth wins; on a tie the root that comes first in elements
        // keeps it, because the test is strict.
        float testDepth = float.MaxValue;

        for (int i = 0; i < elements.Count; i++)
        {
            UIElement elemAtMouse = elements[i];

            // GetAt takes a y that grows downward, so the pointer y is flipped: with guiHeight
            // 720, a pointer at y 700 tests row 20.
            UIElement curElemAtMouse = elemAtMouse.GetAt((int)inputPosScale.x, (int)(guiHeight - inputPosScale.y));

            // if dialogelem is visible & there are curElem, test to see if dialog is an ancestor.
            if (dialogElem != null && curElemAtMouse != null)
            {
                if (!curElemAtMouse.HasAncestor(dialogElem))
                {
                    curElemAtMouse = null;
                }
            }

            // Take depths values into consideration
            if (curElemAtMouse != null && curElemAtMouse.depth < testDepth)
            {
                testElem = curElemAtMouse;
                testDepth = curElemAtMouse.depth;
            }
        }

        // handle releases and cancels outside UI, reset mouse info.
        UIElement oldElem = info.mouseDownElem;
        // Both come from the previous call; newOverElem is the element hovered last time and is
        // replaced as events are sent.
        UIElement newOverElem = info.mouseOverElem;
        bool wasMouseDown = info.mouseDown;
        // Runs when nothing is held, or when the held pointer has reached a different element,
        // which is what lets dragToActivate elements take over a press.
        if (!wasMouseDown || (wasMouseDown && testElem != null && testElem != newOverElem))
        {
            // Update mouse hover
            if (!wasMouseDown && testElem != newOverElem)
            {
                if (newOverElem != null)
                {
                    newOverElem.SetButtonMode(ButtonMode.Normal);
                    newOverElem.DoEvent(UIEvent.MouseLeave);
                }
                newOverElem = testElem;
                info.mouseOverElem = testElem;
                if (newOverElem != null)
                {
                    testElem.SetButtonMode(ButtonMode.Hover);
                    testElem.DoEvent(UIEvent.MouseOver);

                    // Sound choice: id 0, or a positive id with no clip found, falls back to
                    // soundCallback; -1 plays nothing; any other id plays its custom clip. Text
                    // fields, interactive elements and elements with the NoMouseOver bit play no
                    // hover sound.
                    if ((newOverElem.layerFlags & L.NoMouseOver) == 0 && !newOverElem.isTextField && !newOverElem.isInteractive)
                    {
                        AudioClip clip = UICustomSounds.instance.GetClip(newOverElem.uiSoundIdMouseOver);
                        if (newOverElem.uiSoundIdMouseOver == 0 || (newOverElem.uiSoundIdMouseOver >= 1 && clip == null))
                        {
                            if (soundCallback != null)
                                soundCallback(UISoundEvent.MouseOver);
                        }
                        else if (newOverElem.uiSoundIdMouseOver != -1 && UISounds.instance != null)
                        {
                            UISounds.instance.PlayUISound(clip, newOverElem.uiVolumeMouseOver, newOverElem.uiPitchMouseOver);
                        }
                    }
                }
            }

            // mouse button pressed down...
            if (InputEx.GetMouseButtonDown(0) || (wasMouseDown && testElem != null && testElem != newOverElem && testElem.dragToActivate))
            {
                // A press begins on a fresh button-down, or when a held pointer slides onto a
                // different dragToActivate element.
                lastMouseDownLoc = inputPosScale;
                // Drag hand-off: the previously pressed element gets Hover and MouseUp, and the
                // new element becomes both hovered and pressed.
                if (testElem != newOverElem && testElem.dragToActivate)
                {
                    newOverElem = testElem;
                    info.mouseOverElem = testElem;

                    if (oldElem != null)
                    {
                        oldElem.SetButtonMode(ButtonMode.Hover);
                        oldElem.DoEvent(UIEvent.MouseUp);
                    }
                }

                // The pressed element is whatever is hovered, which may be null when the press
                // lands on empty space.
                oldElem = newOverElem;
                info.mouseDownElem = oldElem;

                if (newOverElem != null)
                {
                    oldElem.SetButtonMode(ButtonMode.Active);
                    testElem.DoEvent(UIEvent.MouseDown);
                    // For an element in a non-empty list, the analytics event name carries its
                    // list index as well.
                    if (testElem.analyzeThis)
                    {
                        if (testElem.listInfo != null && testElem.listInfo.elemcount != 0)
                            Analytics.Event(testElem.name + " " + testElem.listIndex);
                        else
                            Analytics.Event(testElem.name);
                    }

                    // The scroll value at press time is kept so DoScroll can move the scrollbar
                    // relative to where the drag started.
                    if (oldElem.isScrollbar)
                    {
                        if (oldElem.listInfo != null && oldElem.listInfo.elemcount != 0)
                        {
                            info.mouseDownScroll = oldElem.listInfo.ScrollAsPercent();
                        }
                        else
                        {
                            info.mouseDownScroll = oldElem.scrollvalue;
                        }
                    }

                    // Same sound rules as for hover, using the mouse-down sound id and Click as
                    // the fallback event.
                    if ((newOverElem.layerFlags & L.NoMouseOver) == 0 && !newOverElem.isTextField && !newOverElem.isInteractive)
                    {
                        AudioClip clip = UICustomSounds.instance.GetClip(newOverElem.uiSoundIdMouseDown);
                        if (newOverElem.uiSoundIdMouseDown == 0 || (newOverElem.uiSoundIdMouseDown >= 1 && clip == null))
                        {
                            if (soundCallback != null)
                                soundCallback(UISoundEvent.Click);
                        }
                        else if (newOverElem.uiSoundIdMouseDown != -1 && UISounds.instance != null)
                        {
                            UISounds.instance.PlayUISound(clip, newOverElem.uiVolumeMouseDown, newOverElem.uiPitchMouseDown);
                        }
                    }
                }
                info.mouseDownElem = oldElem;

                // Marked held even when nothing was hit, so a press that starts on empty space
                // never activates an element the pointer later reaches.
                info.mouseDown = true;
                info.mouseDownLoc = inputPosScale;
            }
        }

        if (oldElem != null)
        {
            // A pressed element means the UI owns this press, so mouse buttons are consumed at the
            // end of the call.
            sinkElement = true;
        }

        // mouse button is down...
        if (info.mouseDown)
        {
            // While held, scrollbars track the drag and text fields get MouseMoveOver on movement.
            // Other elements capture the press: leaving sets Normal and sends MouseUp and
            // MouseLeave to the previously hovered element, and coming back restores Active with
            // MouseOver and MouseDown.
            if (oldElem != null)
            {
                if (oldElem.isScrollbar)
                {
                    oldElem.DoScroll(info.mouseDownLoc, inputPosScale, info.mouseDownScroll);
                }
                else if (oldElem.isTextField)
                {
                    if (mouseMove)
                        oldElem.DoEvent(UIEvent.MouseMoveOver);
                }
                else
                {
                    // Allow area outside element to be 'captured' by mouse down.
                    newOverElem = info.mouseOverElem;
                    // newOverElem was reread before mouseOverElem is updated below, so these tests
                    // compare this frame's hit with last frame's.
                    if (testElem == oldElem)
                    {
                        if (testElem != newOverElem)
                        {
                            oldElem.SetButtonMode(ButtonMode.Active);
                            testElem.DoEvent(UIEvent.MouseOver);
                            testElem.DoEvent(UIEvent.MouseDown);
                            if(testElem.analyzeThis)
                                Analytics.Event(testElem.name);
                        }
                    }
                    else if (testElem != newOverElem)
                    {
                        oldElem.SetButtonMode(ButtonMode.Normal);
                        if (newOverElem != null)
                        {
                            newOverElem.DoEvent(UIEvent.MouseUp);
                            newOverElem.DoEvent(UIEvent.MouseLeave);
                        }
                    }
                }
            }

            // Check to see if drag should occur, ie cursor is a set distance past original mouse down, and not already dragging
            if (!mouseDragActive)
            {
                // Once the pointer is more than 2 GUI units from the press point, for example 1.5
                // right and 1.5 down (about 2.12), dragging stays on until release even if the
                // pointer returns.
                Vector3 deltaPosDiff = lastMouseDownLoc - inputPosScale;
                mouseDragActive = deltaPosDiff.magnitude > 2.0f;
            }

            // During a press, hover follows the raw hit so the next frame's capture tests can see
            // where the pointer came from.
            info.mouseOverElem = testElem;

            // check to see if mouse was released
            if (InputEx.GetMouseButtonUp(0))
            {
                // A click counts only when the release is over the pressed element; releasing
                // elsewhere just resets state.
                if (oldElem != null)
                {
                    if (testElem == oldElem)
                    {
                        // Double click: a release on the same element as the last click within 0.3
                        // s. Clicks at 10.00 s and 10.25 s give DoubleClick, and a Click if that
                        // handler returns false; a second click at 10.35 s is a plain Click.
                        oldElem.SetButtonMode(ButtonMode.Hover);
                        oldElem.DoEvent(UIEvent.MouseUp);

                        // Handle double clicking
                        if (oldElem == info.lastMouseDownElem && (Time.time - info.lastClickTime) < doubleClickTime)
                        {
                            // Double click capture variable, in case double click event returns false or does not exist.
                            bool doubleClickCapture = oldElem.DoEvent(UIEvent.DoubleClick);
                            if (!doubleClickCapture)
                            {
                                oldElem.DoEvent(UIEvent.Click);
                            }
                        }
                        else
                        {
                            oldElem.DoEvent(UIEvent.Click);
                        }


                        // Support for Dialog Box base closing on 'OK' or 'Cancel' buttons
                        if ((oldElem.layerFlags & L.DialogOK) != 0)
                        {
                            // Dialog closing runs after the element's own Click handler, then pops
                            // the top dialog and notifies its invoker.
                            DialogOK();
                        }
                        else if ((oldElem.layerFlags & L.DialogCancel) != 0)
                        {
                            DialogCancel();
                        }

                        // Stored on each click, so a third quick click on the same element also
                        // counts as a double click.
                        info.lastMouseDownElem = oldElem;
                        info.lastClickTime = Time.time;
                    }
                    else
                    {
                        // Non-scrollbar elements were already reset while the pointer left them,
                        // so only scrollbars need to be released here; the element now under the
                        // pointer is given hover.
                        if (oldElem.isScrollbar)
                        {
                            oldElem.SetButtonMode(ButtonMode.Normal);
                            oldElem.DoEvent(UIEvent.MouseUp);
                            oldElem.DoEvent(UIEvent.MouseLeave);
                        }

                        if (testElem != null)
                        {
                            testElem.SetButtonMode(ButtonMode.Hover);
                            testElem.DoEvent(UIEvent.MouseOver);
                        }
                    }
                }

                // Clears the held state for this pointer and ends any drag.
                info.mouseDown = false;
                info.mouseDownElem = null;
                clickedThisFrame = true;
                mouseDragActive = false;
            }
        }

        // Check to see if mouse scroll wheel is being used
        if (info.mouseOverElem != null)
        {
            // The wheel goes to the hovered element; the wheel input is consumed only when its
            // handler returns true.
            float wheel = InputEx.GetAxis("Mouse ScrollWheel");
            if (wheel < 0.0f)
            {
                bool captureScrollDown = info.mouseOverElem.DoEvent(UIEvent.ScrollDown);
                if (captureScrollDown)
                    sinkScrollElement = true;
            }
            else if (wheel > 0.0f)
            {
                bool captureScrollUp = info.mouseOverElem.DoEvent(UIEvent.ScrollUp);
                if (captureScrollUp)
                    sinkScrollElement = true;
            }
        }
        else if (oldElem != null)
        {
            // With nothing hovered, a held dragToActivate element is released back to Hover with
            // MouseUp.
            if (oldElem.dragToActivate)
            {
                oldElem.SetButtonMode(ButtonMode.Hover);
                oldElem.DoEvent(UIEvent.MouseUp);
                oldElem = null;
            }
        }

        // Consumption happens after all UI handling so game code reading InputEx later this frame
        // does not also act on the press.
        if (sinkElement)
        {
            InputEx.ConsumeMouseButtons();
        }

        if (sinkScrollElement)
        {
            InputEx.ConsumeMouseWheel();
        }
    }
    
    /// <summary>
    /// Lets each root prepare its sprites once per frame, after animation has run.
    /// </summary>
    private void PreDrawSprites() {
        for(int i = 0; i < elements.Count; i++) {
            UIElement element = elements[i];
            element.PreDrawSprite();
        }
    }

    /// <summary>
    /// The shorter Load overloads default to loadDisabled false, loadAsPreview false and no asset
    /// bundle.
    /// </summary>
    public UIElement Load(string name) {
        return Load(name, null);
    }

    public UIElement Load(string name, AssetBundle fromBundle) {
        return Load(name, false, false, fromBundle);
    }

    public UIElement Load(string name, bool loadDisabled, AssetBundle fromBundle) {
        return Load(name, loadDisabled, false, fromBundle);
    }

    public UIElement Load(string name, bool loadDisabled, bool loadAsPreview) {
        return Load (name, loadDisabled, loadAsPreview, null);
    }

    /// <summary>
    /// A name already loaded returns its existing root without further work, ignoring loadDisabled
    /// and loadAsPreview. Otherwise it loads atlases and the tree, registers the root in the
    /// parallel lists, reassigns depths for all roots, recomputes the GUI size and raises
    /// OnResolutionChanged. Returns null when UIElement.Load fails.
    /// </summary>
    public UIElement Load(string name, bool loadDisabled, bool loadAsPreview, AssetBundle fromBundle) {
        int uiNameIndex = loadedUINames.IndexOf(name);
        if(uiNameIndex != -1)
            return elements[uiNameIndex]; // Early-out, this UI doesn't need to be preloaded.
            
        // May switch resize modes first, so the size computed later in this method matches the
        // current screen.
        ResizeThenAnchor(Screen.width, Screen.height);
        
        if(BitmapFontManager.instance == null)
            gameObject.AddComponent(typeof(BitmapFontManager));
            
        bool loadAtlasReturn = false;
        if(useTextureAtlases) {
            // LoadAtlas returns true only when it appended a new entry, which is the condition for
            // rolling that entry back if the tree fails to load.
            loadAtlasReturn = LoadAtlas(name, fromBundle);
        }
            
        float offset;
        // The shared data and subToElem stores are passed in along with startingDepth.
        UIElement element = UIElement.Load(name, loadAsPreview, useTextureAtlases, data, subToElem, startingDepth, out offset, fromBundle);
            
        if(element != null) {
            elements.Add(element);

            loadedUINames.Add(name);

            // Depth layering
            int index = UIOptions.instance.allFoundUis.IndexOf(name);
            // uiDepth runs parallel to allFoundUis; a UI missing from that list gets layer 0.
            if (index != -1)
                uiDepths.Add(UIOptions.instance.uiDepth[index]);
            else
                uiDepths.Add(0);
            
            // Each template group used by the tree records this UI, so Unload can tell when no
            // loaded UI still needs that group's atlas. The group key must already exist, as
            // LoadTemplateAtlas creates it; a missing key only logs a warning.
            List<int> listOfTemplateGroupsUsed = GetUsedTemplates(element);
            
            for (int i = 0; i < listOfTemplateGroupsUsed.Count; i++) {
                if (templateUiReferences.ContainsKey(listOfTemplateGroupsUsed[i])) {
                    List<string> listOfUIsForTemplateGroup = templateUiReferences[listOfTemplateGroupsUsed[i]];
                    if (!listOfUIsForTemplateGroup.Contains(name)) {
                        listOfUIsForTemplateGroup.Add(name);
                    }
                } else {
                    Util.DebugLogWarning("Cannot find template reference. Something went wrong.");
                }
            }
            
            
            if(element.stringTable != null)
                element.stringTable.Init();
                
            // Only the children are disabled, with animations skipped; the root itself stays
            // enabled.
            if(loadDisabled && element.children != null) {
                foreach(UIElement child in element.children) {
                    child.SetEnabled(false, true); // ignore animations
                }
            }
        }
        else
        {
            // The entry LoadAtlas just appended is the last one in both atlas lists, so removing
            // the last of each undoes it.
            if (loadAtlasReturn)
            {
                atlasData.RemoveAt(atlasData.Count - 1);
                loadedAtlasesUINames.RemoveAt(loadedAtlasesUINames.Count - 1);
            }
            return null;
        }

        // Re-sort elements based on depth layering
        LinkedList<UIElement> sortedElements = new LinkedList<UIElement>();
        // Insertion sort by layer into ascending order, with equal layers kept in load order.
        // Layers [2, 0, 2, 1] in load order sort to 0, 1, the first 2, then the second 2.
        LinkedList<int> sortedDepths = new LinkedList<int>();
        for (int i = 0; i < elements.Count; i++)
        {
            int curLayer = uiDepths[i] ;

            LinkedListNode<int> curIteratorInt = sortedDepths.First;
            LinkedListNode<UIElement> curIterator = sortedElements.First;

            // Empty list, add first element
            if (curIteratorInt == null)
            {
                sortedElements.AddFirst(elements[i]);
                sortedDepths.AddFirst(curLayer);
            }
            else
            {
                // Try to find in preexisting elements, if higher layer then go forward in list.
                while (true)
                {
                    if (curIteratorInt.Next != null)
                    {
                        // A layer equal to a node's value goes after it, because the upper bound
                        // is strict.
                        if (curLayer >= curIteratorInt.Value && curLayer < curIteratorInt.Next.Value)
                        {
                            sortedElements.AddAfter(curIterator, elements[i]);
                            sortedDepths.AddAfter(curIteratorInt, curLayer);
                            break;
                        }
                        else
                        {
                            curIteratorInt = curIteratorInt.Next;
                            curIterator = curIterator.Next;
                        }
                    }
                    else
                    {
                        // At the end of the list the new layer is either the largest so far or
                        // smaller than every node, since the earlier checks rejected all other
                        // gaps.
                        if(curLayer >= curIteratorInt.Value)
                        {
                            sortedElements.AddLast(elements[i]);
                            sortedDepths.AddLast(curLayer);
                        }
                        else
                        {
                            sortedElements.AddFirst(elements[i]);
                            sortedDepths.AddFirst(curLayer);
                        }
                        break;
                    }
                }
            }
        }

        // Reassign elements list
        LinkedListNode<UIElement> curElem = sortedElements.Last;
        // Walks from the highest layer down. The highest root gets startingDepth and each
        // following root gets the offset returned by the previous SetDepthGlobal call. Only depths
        // change; the order of elements is untouched.
        float curOffset = startingDepth;
        while (curElem != null)
        {
            curOffset = curElem.Value.SetDepthGlobal(curOffset);
            curElem = curElem.Previous;
        }

        
        // Same three-way GUI size choice as the resize branch in Update.
        if (!resizeWithScreen && !resizeWithScreenVertical)
        {
            guiHeight = Screen.height;
            guiWidth = Screen.width;
        }
        else if (resizeWithScreenVertical)
        {
            guiHeight = defaultGuiHeight;
            float screenRatio = (float)Screen.height / guiHeight;
            guiWidth = Screen.width / screenRatio;
        }
        else
        {
            guiWidth = defaultGuiWidth;
            guiHeight = defaultGuiHeight;
        }
        
        //This must be called before DoOnResolutionChanged (fix for !32897).
        element.PostLoad();

        UpdateUISize();
        DoOnResolutionChanged((int)guiWidth, (int)guiHeight);

        // Hook up the parenting so it does not crash on the first call to enableSprites.
        element.UpdateEnabledParentingRecursive(true);

        // A root drawn by the main camera is parented to it at the origin with no rotation, then
        // offset by UpdateMainCameraElements.
        if(element.renderInMainCamera && Camera.main != null)
        {
            element.transformCpnt.parent = Camera.main.transform;
            
            element.transformCpnt.localPosition = Vector3.zero;
            element.transformCpnt.rotation = Quaternion.identity;
            UpdateMainCameraElements();
            UISpriteMesh.ApplyCameraChanges();
        }
        
        return element;
    }

    /// <summary>
    /// Also runs the template and atlas release steps when uiName was never loaded, and finally
    /// clears pointer state that refers to destroyed elements.
    /// </summary>
    public void Unload(string uiName) {
        // if parents get destroyed with a pending change, callback will still exist.
        int uiIndex = loadedUINames.IndexOf(uiName);
        if (uiIndex != -1)
        {
            // Find through onresolution changed callbacks and erase events referring to elements as within our UI.
            UIElement element = elements[uiIndex];

            if (OnResolutionChanged != null)
            {
                // The invocation list is a copy, so removing handlers inside the loop does not
                // disturb the iteration.
                Delegate[] onResChanged = OnResolutionChanged.GetInvocationList();
                for (int i = 0; i < onResChanged.Length; i++)
                {
                    UIElement toDeregister = onResChanged[i].Target as UIElement;
                    if (toDeregister != null && toDeregister.root == element)
                    {
                        OnResolutionChanged -= (ResolutionChangedHandler)onResChanged[i];
                    }
                }
            }

            // Removed at the same index from all three parallel lists before the root is
            // destroyed.
            loadedUINames.RemoveAt(uiIndex);
            elements.RemoveAt(uiIndex);
            uiDepths.RemoveAt(uiIndex);
            element.Destroy();
        }

        // mark templates to unload
        List<int> templatesToUnload = new List<int>();
        // Template keys are gathered and removed after the loop because a Dictionary cannot have
        // keys removed while it is being enumerated; editing the value lists is allowed.
        foreach (KeyValuePair<int, List<string>> templateRef in templateUiReferences) {
            if (templateRef.Value.Contains(uiName)) {
                templateRef.Value.Remove(uiName);
                if (templateRef.Value.Count == 0) {
                    // unload this template ui
                    string filename = "UI/TemplateUI/TemplateUI";
                    // The atlas name uses the configured template UI for this group, or the
                    // default TemplateUI when none are configured, matching the names
                    // LoadTemplateAtlas loads.
                    if (UIOptions.instance.templateUIs.Count > 0) {
                        filename = "UI/TemplateUI/" + UIOptions.instance.templateUIs[templateRef.Key];
                    }
                    Util.DebugLog("Unloading template UI: " + filename);
                    UnloadAtlas(filename);
                    templatesToUnload.Add(templateRef.Key);
                }
            }
        }

        // unload templates
        for (int i = 0; i < templatesToUnload.Count; i++) {
            templateUiReferences.Remove(templatesToUnload[i]);
        }

        // see if there's an atlas group that contains the desired uiName
        UIAtlasGroup myGroup = UIOptions.instance.GetAtlasGroup(uiName);
        // This check runs after the UI has left loadedUINames, so only other UIs of the same atlas
        // group keep the shared atlas loaded. The group's first UI is the key the atlas was stored
        // under.
        bool unloadAtlas = true;
        if (myGroup != null) {
            for (int i = 0; i < myGroup.UIs.Length; i++) {
                int loadedUIIndex = loadedUINames.IndexOf(myGroup.UIs[i]);
                if (loadedUIIndex != -1) {
                    // there is another loaded ui that uses the atlas, so don't unload it
                    unloadAtlas = false;
                    break;
                }
            }
            // there's an atlas group, use this name to search for the atlas
            uiName = myGroup.UIs[0];
        }

        if (unloadAtlas) {
            UnloadAtlas(uiName);
        }

        // Clears references to destroyed elements so CheckInput does not send events to them.
        for(int i = 0; i < mouseInfo.Length; i++) {
            if(mouseInfo[i].mouseOverElem != null && mouseInfo[i].mouseOverElem.isDestroyed) {
                mouseInfo[i].mouseOverElem = null;
            }
            if(mouseInfo[i].mouseDownElem != null && mouseInfo[i].mouseDownElem.isDestroyed) {
                mouseInfo[i].mouseDownElem = null;
            }
        }
    }

    /// <summary>
    /// Does nothing when no atlas is stored under this name. Texture entries are removed by the
    /// names the atlas description lists.
    /// </summary>
    private void UnloadAtlas(string uiName)
    {
        int atlasIndex = loadedAtlasesUINames.IndexOf(uiName);
        if (atlasIndex != -1)
        {
            UIAtlasData elementData = atlasData[atlasIndex];
            
            for (int i = 0; i < elementData.atlases.Length; i++)
            {
                string atlasName = elementData.atlases[i];
                loadedAtlases.Remove(atlasName);
            }

            loadedAtlasesUINames.RemoveAt(atlasIndex);
            atlasData.RemoveAt(atlasIndex);
        }
    }

    /// <summary>
    /// Get the index to which template group is being used;
    /// </summary>
    /// <param name="root"></param>
    public List<int> GetUsedTemplates(UIElement root) {
        // Depth-first walk with an explicit stack. Any node with instanceOf other than -1
        // contributes its instanceOfGroup, mapped to 0 when no template UIs are configured or the
        // index is out of range; each group appears once in the result.
        List<int> usedElements = new List<int>();
        Stack<UIElement> toProcess = new Stack<UIElement>();
        toProcess.Push(root);
        while (toProcess.Count != 0) {
            UIElement top = toProcess.Pop();
            
            if (top.instanceOf != -1) {
                int instanceOfGroup = top.instanceOfGroup;
                
                if (UIOptions.instance.templateUIs.Count == 0 || instanceOfGroup >= UIOptions.instance.templateUIs.Count) {
                    instanceOfGroup = 0;
                }
                
                if (!usedElements.Contains(instanceOfGroup)) {
                    usedElements.Add(instanceOfGroup);
                }
            }

            if (top.children != null) {
                for (int i = 0; i < top.children.Length; i++) {
                    toProcess.Push(top.children[i]);
                }
            }
        }

        return usedElements;
    }
    
    /// <summary>
    /// True once LoadTemplateAtlas has created the key for this group, whether or not its atlas was
    /// found.
    /// </summary>
    public bool IsTemplateAtlasLoaded(int templateGroupIdx) {
        return templateUiReferences.ContainsKey(templateGroupIdx);
    }

    /// <summary>
    /// loads the template atlas for a given index & registers the UIRoot so its runtime template manager knows how to load it;
    /// </summary>
    /// <param name="templateGroupIdx"></param>
    public void LoadTemplateAtlas(int templateGroupIdx) {
        // Negative indices are ignored and out-of-range ones map to 0. The key is created before
        // the load is attempted, so later calls for the same group do nothing even if the runtime
        // template manager failed to start. Without configured template UIs, the default
        // TemplateUI atlas is loaded with manager index -1.
        if (templateGroupIdx < 0) {
            return;
        }
        
        if (UIOptions.instance.templateUIs.Count == 0 || templateGroupIdx >= UIOptions.instance.templateUIs.Count) {
            templateGroupIdx = 0;
        }

        if (!templateUiReferences.ContainsKey(templateGroupIdx)) {
            templateUiReferences[templateGroupIdx] = new List<string>();
            if (UIOptions.instance.templateUIs.Count > 0 && templateGroupIdx < UIOptions.instance.templateUIs.Count) {
                if (UIOptions.instance.templateUIs[templateGroupIdx] != null && UIInstanceManager.InitRuntimeTemplateManager(templateGroupIdx)) {
                    string filename = "UI/TemplateUI/" + UIOptions.instance.templateUIs[templateGroupIdx];
                    LoadAtlas(filename, null);
                }
            } else {
                if (UIInstanceManager.InitRuntimeTemplateManager(-1)) {
                    LoadAtlas("UI/TemplateUI/TemplateUI", null);
                }
            }
        }
    }
    
    /// <summary>
    /// Each main-camera root is placed at the negation of the UI camera's local position, then its
    /// bounds are recomputed; nothing happens without a main camera.
    /// </summary>
    public void UpdateMainCameraElements()
    {
        if(Camera.main != null)
        {
            for(int i = 0; i < elements.Count; i++)
            {
                if(elements[i].renderInMainCamera)
                { 
                    elements[i].transformCpnt.localPosition = -UISpriteMesh.uiCamera.transform.localPosition;
                    elements[i].UpdateMainCameraBoundsRecursively();
                }
            }
        }
    }

    /// <summary>
    /// Disables every root with animations skipped.
    /// </summary>
    private void DisableEverything()
    {
        for(int i = 0; i < elements.Count; i++) {
            elements[i].SetEnabled(false, true);
        }
    }

    /// <summary>
    /// Climbs from exclude to its top ancestor, disabling every sibling at each level, then
    /// disables every root except that top ancestor, leaving only the path to exclude enabled.
    /// </summary>
    private void DisableEverythingBut(UIElement exclude, bool ignoreAnimations)
    {
        while(exclude.parent != null) {
            for(int i = 0; i < exclude.parent.children.Length; i++) {
                UIElement element = exclude.parent.children[i];
                if(element != exclude) {
                    element.SetEnabled(false, ignoreAnimations);
                }
            }
            exclude = exclude.parent;
        }

        for(int i = 0; i < elements.Count; i++) {
            if(elements[i] != exclude) {
                elements[i].SetEnabled(false, ignoreAnimations);
            }
        }
    }

    /// <summary>
    /// Clears the roots and their names and lowers startingDepth to 199 for later loads; Unload is
    /// not called for the roots.
    /// </summary>
    public void Reset()
    {
        // clear all elements
        elements.Clear();
        loadedUINames.Clear();
        
        startingDepth = 199;
    }
    
    /// <summary>
    /// Resolves an atlas group to its first UI, the key atlases are stored under. Returns the
    /// loaded atlas texture holding textureName along with its texture coordinates in that atlas,
    /// or null with an empty Rect when the UI has no atlas or the texture is not in it.
    /// </summary>
    public Texture2D GetAtlas(string uiName, AssetBundle fromBundle, string textureName, out Rect newTexCoords) {
        // search UIAtlasGroup for a valid name to save
        UIAtlasGroup myGroup = UIOptions.instance.GetAtlasGroup(uiName);
        if (myGroup != null) {
            uiName = myGroup.UIs[0];
        }

        int atlasIndex = loadedAtlasesUINames.IndexOf(uiName);
        if(atlasIndex != -1) {
            UIAtlasData currentAtlasData = atlasData[atlasIndex];
            
            if(currentAtlasData != null) {
                string atlasName = currentAtlasData.GetAtlasName(textureName);
                newTexCoords = currentAtlasData.GetTexCoord(textureName);
                
                if(atlasName != null)
                    return loadedAtlases[atlasName];
            }
        }
        newTexCoords = new Rect();
        return null;
    }
    
    // Note: These are quite close to the UIElement.LoadAsset functions,
    // they should be consolidated during a refactor.
    private bool LoadAtlas(string uiName, AssetBundle fromBundle) {
        
        // Returns true only when a new atlas entry was appended; already loaded, not found or
        // skipped all return false.
        bool return_value = false;
        UIAtlasGroup myGroup = UIOptions.instance.GetAtlasGroup(uiName);
        // Proceeds when the UI has no atlas group, is the first UI of its group, or comes without
        // a bundle; a later group member loaded from a bundle relies on the shared atlas already
        // being present.
        if (myGroup == null || uiName == myGroup.UIs[0] || fromBundle == null) {
            // search UIAtlasGroup for a valid name to save
            string uiNameToUse = uiName;
            if (myGroup != null) {
                uiNameToUse = myGroup.UIs[0]; // just need the first one in the group.
            }

            if (!loadedAtlasesUINames.Contains(uiNameToUse)) {
                
                // Example: "UI/Menus/Main" becomes "Main", and the Resources path below becomes
                // "UI/Menus/Main/TextureAtlases/Main".
                string filenameStripExtension = Path.GetFileName(uiNameToUse);
                filenameStripExtension = filenameStripExtension.Replace (".uix.txt", string.Empty);
                filenameStripExtension = filenameStripExtension.Replace (".ui.txt", string.Empty);
                
                UIAtlasData data = null;
                
                // From AssetBundle
                if(fromBundle != null) {
                    data = (UIAtlasData)fromBundle.Load(filenameStripExtension, typeof(UIAtlasData));
                }
                
                // Resources and editor-path fallbacks run unless simulateWeb is set and a bundle
                // was given.
                if(!simulateWeb || fromBundle == null)
                {
                    if(data==null)
                    {
                        // Trimming removes the leading slash so Resources gets a relative path.
                        string filename = "/" + uiNameToUse + "/TextureAtlases/" + filenameStripExtension;
                        filename = filename.Trim(new char[]{'/'});
                        data = Util.ResourcesLoad(filename, typeof(UIAtlasData)) as UIAtlasData;
                    }
                    
                    if(data==null)
                    {
                        string filename = "Assets/base/UI/" + uiNameToUse + "/TextureAtlases/" + filenameStripExtension + ".asset";
                        filename = filename.Trim(new char[]{'/'});
                        data = Resources.LoadAssetAtPath(filename, typeof(UIAtlasData)) as UIAtlasData;
                    }
                }
                
                // Unable to load texture atlas, default to single UI textures.
                if(data == null)
                    return false;
                
                // Appended to both parallel lists at once so their indices stay matched.
                atlasData.Add(data);
                loadedAtlasesUINames.Add(uiNameToUse);
                
                LoadAtlasTextures(uiNameToUse, data, fromBundle);
                return_value = true;
            }
        }

        return return_value;
    }

    /// <summary>
    /// Each atlas texture not already loaded is looked for in the bundle, then Resources, then the
    /// editor .png path unless simulateWeb is set. A texture found nowhere is still stored as null,
    /// so GetAtlas then returns null for it.
    /// </summary>
    private void LoadAtlasTextures(string uiName, UIAtlasData currentAtlasData, AssetBundle fromBundle)
    {   
        for(int i = 0; i < currentAtlasData.atlases.Length; i++) {
            string atlasName = currentAtlasData.atlases[i];

            if(loadedAtlases.ContainsKey(atlasName))
                continue;

            Texture2D texture = null;
            if(fromBundle != null) {
                texture = (Texture2D)fromBundle.Load(atlasName, typeof(Texture2D));
            }
            
            if(texture == null)
            {
                string filename = "/" + uiName + "/TextureAtlases/" + atlasName;
                filename = filename.Trim(new char[]{'/'});
                
                texture = Util.ResourcesLoad(filename, typeof(Texture2D)) as Texture2D;
            }
            
            if(texture == null && !simulateWeb)
            {
                string filename = "Assets/base/UI/" + uiName + "/TextureAtlases/" + atlasName + ".png";
                
                //if supplying to .Load we need to chop off the front toplevelstring and the backwards slash.
                filename = filename.Trim(new char[]{'/'});
                texture = Resources.LoadAssetAtPath(filename, typeof(Texture2D)) as Texture2D;
            }

            // Add rather than indexer assignment; the ContainsKey check above keeps duplicate
            // names from reaching it.
            loadedAtlases.Add(atlasName, texture);       
        }  
    }
    
    /// <summary>
    /// Loads the font texture on every call, without storing it in loadedAtlases, with the same
    /// bundle, Resources and editor-path order. Returns null and an empty Rect when no font atlas
    /// description was loaded.
    /// </summary>
    public Texture2D GetFontAtlas(string textureName, out Rect newTexCoords) {
        if(fontAtlasData != null)
        {
            string atlasName = fontAtlasData.GetAtlasName(textureName);
            newTexCoords = fontAtlasData.GetTexCoord(textureName);

            Texture2D texture = null;

            if(fontAssetBundle != null) {
                texture = (Texture2D)fontAssetBundle.Load(atlasName, typeof(Texture2D));
            }            

            if(texture == null)
            {
                string filename = "BitmapFonts/TextureAtlases/" + atlasName;
                filename = filename.Trim(new char[]{'/'});
                texture = Util.ResourcesLoad(filename, typeof(Texture2D)) as Texture2D;
            }
            
            if(texture == null && !simulateWeb)
            {
                string filename = "Assets/base/UI/BitmapFonts/TextureAtlases/" + atlasName + ".png";
                //if supplying to .Load we need to chop off the front toplevelstring and the backwards slash.
                filename = filename.Trim(new char[]{'/'});
                texture = Resources.LoadAssetAtPath(filename, typeof(Texture2D)) as Texture2D;
            }
            
            return texture;
        }
        newTexCoords = new Rect();
        return null;
    }

    /// <summary>
    /// Re-anchors every root to the given size regardless of its current size.
    /// </summary>
    private void AnchorToScreenEdges(int width, int height) {
        foreach(UIElement element in elements) {
            element.AnchorToScreenEdges(width, height);            
        }        
    }

    /// <summary>
    /// Draws from the last root to the first, so roots loaded earlier are drawn after later ones.
    /// </summary>
    public void GUIDraw() {
        for(int i = elements.Count - 1; i >= 0; i--) {
            elements[i].Draw(0, 0, 1.0f);
        }
    }

    /// <summary>
    /// State for the debug panel; it persists between DebugOnGUI calls.
    /// </summary>
    Vector2 scrollPosition;
    bool toggleLayers = false;
    bool toggleFontObjects = false;
    bool toggleSprites = true;
    bool oldToggleSprites = true;

    /// <summary>
    /// Uses GUILayout, so it must be called from OnGUI. Lists the hovered element for each pointer
    /// and offers toggles for sprites and for every element's enabled state.
    /// </summary>
    public void DebugOnGUI() {
        GUILayout.BeginArea(this.debugInfoRect, GUI.skin.box);
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
        GUILayout.BeginVertical();  
        bool noMouseover = true;

        for(int i = 0; i < mouseInfo.Length; i++) {
            if(mouseInfo[i].mouseOverElem != null) {
                GUILayout.Label("mouseover ("+i+"): "+mouseInfo[i].mouseOverElem.name);
                noMouseover = false;
            }
        }

        if(noMouseover)
            GUILayout.Label("no mouseover");
        
        toggleLayers = GUILayout.Toggle(toggleLayers, "[SHOW LAYERS]");
        toggleSprites = GUILayout.Toggle(toggleSprites, "enable sprites");
        // The sprite toggle flips enableSprites rather than assigning it, so the checkbox matches
        // the actual state only while both started true.
        if(oldToggleSprites != toggleSprites) {
            oldToggleSprites = toggleSprites;
            instance.enableSprites = !instance.enableSprites;
        }
        toggleFontObjects = GUILayout.Toggle(toggleFontObjects, "[SHOW TEXT]");
        
        if(toggleLayers) {
            // list-order array
            List<UIElement> LoList = new List<UIElement>();
            LoList.AddRange(elements);
            // Breadth-first over all trees, using the list as a queue; each toggle is written back
            // to the element on every repaint.
            while(LoList.Count > 0) {
                UIElement top = LoList[0];
                if(!top.isFont || toggleFontObjects) {
                    top.SetEnabled(GUILayout.Toggle(top.enabled, top.name), true);
                }
                if(top.children != null) {
                    LoList.AddRange(top.children);
                }
                LoList.RemoveAt(0);
            }
        }
        GUILayout.EndVertical();
        GUILayout.EndScrollView();
        GUILayout.EndArea();    
    }
    
    /// <summary>
    /// Pushes the dialog and its invoker together, shows the dialog and a sibling named
    /// screenBlackout if the parent has one, and frees the cursor so the dialog can be clicked.
    /// </summary>
    public void AddDialog(UIElement invoker, UIElement dialog)
    {
        dialogInvokers.Add(invoker);
        dialogBoxes.Add(dialog);
        dialog.SetEnabled(true);
        
        if(dialog.parent != null && dialog.parent["screenBlackout"] != null)
            dialog.parent["screenBlackout"].SetEnabled(true);
        
        // Enable the cursor since this isn't a window scroll or something.
        Screen.lockCursor = false;
        Screen.showCursor = true;
    }
    
    /// <summary>
    /// Requires at least one open dialog; with an empty stack the index is -1 and RemoveAt throws.
    /// DialogOK and DialogCancel check before calling.
    /// </summary>
    public void PopDialog()
    {
        int idx = dialogBoxes.Count - 1;
        
        UIElement dialog = dialogBoxes[idx];
        dialog.SetEnabled(false);
        
        dialogBoxes.RemoveAt(idx);
        dialogInvokers.RemoveAt(idx);
        
        if(dialog.parent != null && dialog.parent["screenBlackout"] != null)
            dialog.parent["screenBlackout"].SetEnabled(false);
    }
    
    /// <summary>
    /// True while any dialog is open, which is also what makes CheckInput treat the top dialog as
    /// modal.
    /// </summary>
    public bool DialogActive()
    {
        return dialogBoxes != null && dialogBoxes.Count > 0;
    }
    
    /// <summary>
    /// The invoker is read before PopDialog removes it, and is notified only after the dialog has
    /// closed.
    /// </summary>
    public void DialogOK()
    {
        if(dialogBoxes.Count > 0)
        {
            UIElement invoker = dialogInvokers[dialogInvokers.Count-1];
            PopDialog();
            invoker.DoEvent( UIEvent.DialogOK );
        }
    }
    
    /// <summary>
    /// Same order as DialogOK, raising DialogCancel instead.
    /// </summary>
    public void DialogCancel()
    {
        if(dialogBoxes.Count > 0)
        {
            UIElement invoker = dialogInvokers[dialogInvokers.Count-1];
            PopDialog();
            invoker.DoEvent( UIEvent.DialogCancel );
        }
    }

    /// <summary>
    /// Switches between scaled and unscaled GUI with a gap between thresholds. With defaults
    /// 1280x720, a 1920x1080 screen turns scaling off and draws at the default size, 1024x600 turns
    /// it back on, and 1400x600 meets neither test and leaves the mode unchanged.
    /// </summary>
    private void ResizeThenAnchor(int width, int height)
    {
        if(resizeThenAnchor) 
        {
            if(resizeWithScreenVertical)
            {
                Util.DebugLogError("Support for UI vertical resizing and resizeThenAnchor NOT IMPLEMENTED!");
            }
            
            // Screens at least as large as the default in both axes stop scaling; the camera is
            // set up for the default size instead of the screen.
            if(resizeWithScreen && width >= defaultGuiWidth 
                && height >= defaultGuiHeight)
            {
                guiWidth = defaultGuiWidth;
                guiHeight = defaultGuiHeight;
                
                UpdateUICamera(defaultGuiWidth, defaultGuiHeight);
                resizeWithScreen = false;
                SetUITextureFiltering(FilterMode.Point);
            }
            
            // Screens smaller than the default in both axes resume scaling, re-anchoring roots to
            // the camera-rect share of the default size.
            if(!resizeWithScreen
                && width < defaultGuiWidth && height < defaultGuiHeight)
            {
                guiWidth = defaultGuiWidth;
                guiHeight = defaultGuiHeight;
                
                AnchorToScreenEdges((int)(defaultGuiWidth * UISpriteMesh.uiCamera.rect.width), (int)(defaultGuiHeight * UISpriteMesh.uiCamera.rect.height));                
                UpdateUICamera();
                resizeWithScreen = true;
                SetUITextureFiltering(FilterMode.Bilinear);
            }
        }
    }
    
    private void SetUITextureFiltering(FilterMode texFilter)
    {
    }
    
    /// <summary>
    /// Listeners run first, then a filter mode is requested: Bilinear while a scaling mode is
    /// active and the screen differs from the default size, otherwise Point.
    /// </summary>
    private void DoOnResolutionChanged(int newX, int newY)
    {
        if (OnResolutionChanged != null)
            OnResolutionChanged(newX,newY);            
        
        if(resizeWithScreen || resizeWithScreenVertical)
        {
            if(Screen.width != defaultGuiWidth || Screen.height != defaultGuiHeight)
            {
                SetUITextureFiltering(FilterMode.Bilinear);
            }
            else
            {
                SetUITextureFiltering(FilterMode.Point);                
            }
        }
        else
        {
            SetUITextureFiltering(FilterMode.Point);
        }
    }

    /// <summary>
    /// Uses a uniform scale equal to the smaller of the two screen/GUI ratios, with the scaled GUI
    /// centred. For a 1280x720 GUI on 1920x1200 the scale is 1.5, giving a 1920x1080 area with
    /// 60-pixel bands above and below, so screen point (960, 660) maps to (640, 400).
    /// </summary>
    public Vector2 ScreenToGUIPoint(Vector2 screenCoords) {
        Rect uiCameraRect = UISpriteMesh.uiCamera.rect;

        float screenGuiRatio = (float)Screen.width / guiWidth;
        float screenRatio2 = (float)Screen.height / guiHeight;
        
        float scaledScreenWidth = screenGuiRatio * guiWidth;
        float scaledScreenHeight = screenGuiRatio * guiHeight;
        
        if(screenRatio2 < screenGuiRatio) {
            scaledScreenWidth = screenRatio2 * guiWidth;
            scaledScreenHeight = screenRatio2 * guiHeight;
        }
        
        
        float scaledScreenRatio = screenGuiRatio;
        if(screenRatio2 < scaledScreenRatio)
            scaledScreenRatio = screenRatio2;
        
        // Shifts the point by the camera rect's minimum corner in pixels before removing the
        // letterbox margins.
        screenCoords.x -= Screen.width * uiCameraRect.xMin;        
        screenCoords.y += Screen.height * uiCameraRect.yMin;
        
        Vector2 adjustedGuiPoint = new Vector2(((screenCoords.x - (Screen.width - scaledScreenWidth)/2.0f) / scaledScreenRatio), ((screenCoords.y - (Screen.height - scaledScreenHeight)/2.0f) / scaledScreenRatio));
        
        return adjustedGuiPoint;
    }

    /// <summary>
    /// Converts x and y as in the Vector2 overload and passes z through unchanged.
    /// </summary>
    public Vector3 ScreenToGUIPoint(Vector3 screenCoords)
    {
        Vector2 returnCoords = ScreenToGUIPoint(new Vector2(screenCoords.x, screenCoords.y));

        return new Vector3(returnCoords.x, returnCoords.y, screenCoords.z);
    }

    /// <summary>
    /// Inverse of ScreenToGUIPoint except that the camera rect offset is not applied: (640, 400) in
    /// a 1280x720 GUI on 1920x1200 maps back to (960, 660).
    /// </summary>
    public Vector2 GUIToScreenCoords(Vector2 guiCoords)
    {
        float screenGuiRatio = (float)Screen.width / guiWidth;
        float screenRatio2 = (float)Screen.height / guiHeight;

        float scaledScreenWidth = screenGuiRatio * guiWidth;
        float scaledScreenHeight = screenGuiRatio * guiHeight;

        if (screenRatio2 < screenGuiRatio)
        {
            scaledScreenWidth = screenRatio2 * guiWidth;
            scaledScreenHeight = screenRatio2 * guiHeight;
        }


        float scaledScreenRatio = screenGuiRatio;
        if (screenRatio2 < scaledScreenRatio)
            scaledScreenRatio = screenRatio2;

        Vector2 adjustedScreenPoint = new Vector2(guiCoords.x * scaledScreenRatio + (Screen.width - scaledScreenWidth) / 2.0f, guiCoords.y * scaledScreenRatio + (Screen.height - scaledScreenHeight) / 2.0f);

        return adjustedScreenPoint;
    }

    /// <summary>
    /// Converts x and y as in the Vector2 overload and passes z through unchanged.
    /// </summary>
    public Vector3 GUIToScreenCoords(Vector3 guiCoords)
    {
        Vector2 returnCoords = GUIToScreenCoords(new Vector2(guiCoords.x, guiCoords.y));

        return new Vector3(returnCoords.x, returnCoords.y, guiCoords.z);
    }

    /// <summary>
    /// Adds the UI camera's local x and subtracts its local y, matching the offset given to
    /// main-camera roots in UpdateMainCameraElements.
    /// </summary>
    public Vector2 GUIToScreenCoordsMainCam(Vector2 guiCoords) 
    {
        Vector2 returnCoords = GUIToScreenCoords(guiCoords);

        return new Vector2(returnCoords.x + UISpriteMesh.uiCamera.transform.localPosition.x, returnCoords.y - UISpriteMesh.uiCamera.transform.localPosition.y);
    }

    /// <summary>
    /// Converts x and y as in the Vector2 overload and passes z through unchanged.
    /// </summary>
    public Vector3 GUIToScreenCoordsMainCam(Vector3 guiCoords)
    {
        Vector2 returnCoords = GUIToScreenCoordsMainCam(new Vector2(guiCoords.x, guiCoords.y));

        return new Vector3(returnCoords.x, returnCoords.y, guiCoords.z);
    }
}
