/*
 * Holds one node of a UI tree as a ScriptableObject and carries it from loading through per-frame
 * updates. Load locates a saved tree and copies it with InstantiateHierarchy. LoadTextures then
 * walks the copy once to build image, button and bitmap-text sprites, register names and
 * substitution keys and attach saved callbacks, after which Load assigns depths in document order
 * and resolves toggle links and named states. Each frame PreDrawSprite handles text entry and
 * pushes position, alpha and bounds changes to children by comparing per-element recursion
 * counters, while DoAnimation advances fade, scale, pie, move and texture animations that can hold
 * back enabling and disabling. Lists are built by cloning an element into a grid of children that
 * UpdateList rebinds to item indexes as the scroll value changes; static state shared by every
 * element includes the dummy returned by failed name lookups, a scratch list for GetNamed, the
 * clone id counter and the arrow-key repeat timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class UIElement : ScriptableObject
{
	/// <summary>
	/// Bit values OR-ed together in layerFlags. SetAnchor clears and sets the four edge bits and
	/// the two root-center bits together, and ScaleAnchored, GetAnchoredPosition and SetBounds read
	/// them. LAYER_IS_REFERENCE gives an element private, throwaway data tables in LoadTextures,
	/// LAYER_NO_TEXTURE blanks the texture name there, and LAYER_UPDATE_CALLBACK makes
	/// UpdateEnabledParenting send ListChanged to the element's callbacks whenever it becomes
	/// effectively enabled.
	/// </summary>
	public const int LAYER_ANCHOR_TOP = 1;
	public const int LAYER_ANCHOR_BOTTOM = 2;
	public const int LAYER_ANCHOR_LEFT = 4;
	public const int LAYER_ANCHOR_RIGHT = 8;
	public const int LAYER_QUIET = 16;
	public const int LAYER_IS_REFERENCE = 32;
	public const int LAYER_NO_TEXTURE = 64;
	public const int LAYER_BUTTON_OK = 128;
	public const int LAYER_BUTTON_CANCEL = 256;
	public const int LAYER_UPDATE_CALLBACK = 512;
	public const int LAYER_ANCHOR_ROOTCENTERX = 1024;
	public const int LAYER_ANCHOR_ROOTCENTERY = 2048;
	/// <summary>
	/// Negative sentinels accepted by the int overload of AnimToPosition. Any value of zero or more
	/// is read as an index into positions instead, so these four have to stay below zero to never
	/// collide with a real index.
	/// </summary>
	public const int ANIM_OFFSCREEN_LEFT = -1;
	public const int ANIM_OFFSCREEN_RIGHT = -2;
	public const int ANIM_OFFSCREEN_TOP = -3;
	public const int ANIM_OFFSCREEN_BOTTOM = -4;
	/// <summary>
	/// Step added to the running depth for each element visited. Being negative, every later
	/// element in traversal order gets a smaller depth; Load and SetDepthGlobal use half of this
	/// step while the running depth is still below 50, and SelectCharacters subtracts it to put
	/// highlight quads one step the other way.
	/// </summary>
	public const float DEPTH_CHANGE = -0.1f;
	/// <summary>
	/// TEMPLATE_UI_NAME is the default atlas file for template instances; LoadTextures replaces it
	/// with TEMPLATE_UI_FOLDER plus a per-group name when UIOptions lists one for the element's
	/// group.
	/// </summary>
	public const string TEMPLATE_UI_FOLDER = "UI/TemplateUI";
	public const string TEMPLATE_UI_NAME = "UI/TemplateUI/TemplateUI";
	public const string atlasFolderName = "TextureAtlases";
	public const string bitmapFontsFolderName = "BitmapFonts";
	public const string imgFileExtension = ".png";
	public const string fontImgFileExtension = ".tga";

	/// <summary>
	/// Gates the missing-font log lines in LoadTextures and the missing-name warning in GetNamed.
	/// </summary>
	internal static bool DEBUG_MISSING_THINGS = true;
	/// <summary>
	/// Clone adds this counter to the source element's id and then increments it, so two clones of
	/// the same source receive different ids.
	/// </summary>
	private static int currentCloneId = 100000;
	/// <summary>
	/// Shared by every text field: a held arrow or Delete key acts again only after
	/// minTimeBetweenArrowPress, so holding it repeats about every 0.15 s. Releasing one of those
	/// keys resets the time to 0 so the next press acts at once.
	/// </summary>
	private static float lastArrowPressTime = 0f;
	private static float minTimeBetweenArrowPress = 0.15f;

	/// <summary>
	/// True only for the shared UIElement.dummy. AddCallback, ChangeData, GetData, ChangeDataFromID
	/// and the MakeList overloads that check it return early, so the element handed back by
	/// GetNamed on a miss does not collect callbacks, data or list clones.
	/// </summary>
	public bool isDummy
	{
		get
		{
			return this == UIElement.dummy;
		}
	}

	public UIElement ()
	{
	}
	
	/// <summary>
	/// Creates the backing GameObject only when asked; with a null parent InitTransformComponent
	/// marks it DontDestroyOnLoad.
	/// </summary>
	public UIElement (bool instantiateTransform)
	{
		if (instantiateTransform) {
			InitTransformComponent (null);
		}
	}
	
	/// <summary>
	/// Wraps existing elements in a new group. The group sits at (0,0) and its size reaches the
	/// farthest right and bottom child edge, e.g. children at (10,0,50,20) and (0,30,40,40) give w
	/// = 60 and h = 70. Each child is reparented to the group and takes its renderInMainCamera
	/// value. With an empty array only a log line is written and no name, size or children are
	/// assigned.
	/// </summary>
	public UIElement (UIElement[] children, string name)
	{
		if (children.Length == 0) {
			Util.DebugLog ("message");
		} else {
			x = 0;
			y = 0;
			w = 0;
			h = 0;
			foreach (UIElement elem in children) {
				if (elem.x + elem.w > w) {
					w = elem.x + elem.w;
				}
				if (elem.y + elem.h > h) {
					h = elem.y + elem.h;
				}
				elem.parent = this;
				elem.renderInMainCamera = this.renderInMainCamera;
			}
			
			// rect, boundsrect, the unscaled and anchored positions and originalCoords all start
			// equal; scaling and anchoring later measure against originalCoords.
			this.rect = new Rect (x, y, w, h);
			this.boundsrect = new Rect (this.rect);
			this.unscaledPosition = new Vector2 (x, y);
			this.anchoredPosition = new Vector2 (x, y);
			SetOriginalCoords ();

			this.children = children;
			this.name = name;
		}
	}

	/// <summary>
	/// The setter warns but still writes when the element is not text. Only a real change sets
	/// dirty, which makes PreDrawSprite rebuild the text sprite on its next pass. A cursor that is
	/// not at the end (-1) is clamped to [prefix length, text length], e.g. prefix "&gt; ", cursor
	/// 7 and new text "&gt; ab" give 4, which the textFieldCursorPosition setter stores as -1
	/// because it equals the length.
	/// </summary>
	public string Text
	{
		get
		{
			return this.text;
		}
		set
		{
			if (!this.isFont) {
				Util.DebugLogWarning ("Setting text on element '" + this.name + "' that isn't a font element!");
			}
			if (this.text != value) {
				this.text = value;
				this.dirty = true;

				if (this.textFieldCursorPosition != -1) {
					this.textFieldCursorPosition = Mathf.Clamp (this.textFieldCursorPosition, this._textFieldPrefix.Length, this.text.Length);
				}
			}
		}
	}

	/// <summary>
	/// Reads and writes the LAYER_UPDATE_CALLBACK bit of layerFlags without touching the other
	/// flags.
	/// </summary>
	public bool doUpdateCallback
	{
		get
		{
			return (this.layerFlags & UIElement.LAYER_UPDATE_CALLBACK) != 0;
		}
		set
		{
			if (value) {
				this.layerFlags |= UIElement.LAYER_UPDATE_CALLBACK;
			} else {
				this.layerFlags &= ~UIElement.LAYER_UPDATE_CALLBACK;
			}
		}
	}

	/// <summary>
	/// Sets this subtree's local sprite switch and then recomputes effective visibility from the
	/// parent, so sprites end up shown only when the local switch, the element's enabled flag and
	/// every ancestor agree. Each child goes through this public method itself, so the parenting
	/// pass also runs again for every subtree below.
	/// </summary>
	internal void EnableSprites (bool enable) {
		this.EnableSpritesInternal (enable);
		this.UpdateEnabledParentingRecursive ();
	}

	private void EnableSpritesInternal (bool enable) {
		this._enableSprites = enable;
		this.EnableSprite (enable);
		if (this.children != null) {
			foreach (UIElement child in this.children)
			{
				child.EnableSprites (enable);
			}
		}
	}

	/// <summary>
	/// Shows exactly the matching one of the main sprite and the sub sprites and hides the rest;
	/// overrideSprite is left as it is. Nothing changes while either the local switch or the parent
	/// chain has sprites turned off.
	/// </summary>
	private void EnableOnlyThisSprite (UISprite theSprite) {
		if (!this._parentEnableSprites || !this._enableSprites) {
			return;
		}
		
		if (this.sprite != null) {
			if (this.sprite == theSprite) {
				this.sprite.Enable (true);
			} else {
				this.sprite.Enable (false);
			}
		}
		if (this.subSprites != null) {
			foreach (UISprite subSprite in this.subSprites) {
				if (subSprite != null) {
					if (theSprite == subSprite) {
						subSprite.Enable (true);
					} else {
						subSprite.Enable (false);
					}
				}
			}
		}
	}

	/// <summary>
	/// For a button being shown, the candidate starts as the main sprite, is replaced by
	/// overrideSprite when one exists, and is replaced again by the sub sprite at index buttonMode
	/// whenever subSprites exists; a null slot there hides every sprite. For everything else the
	/// same flag goes to all sprites, except that a non-button with modeFlags stays hidden unless
	/// bit buttonMode is set in modeFlags[0], e.g. 0b101 allows modes 0 and 2.
	/// </summary>
	private void EnableSprite (bool enable) {
		if (this.isButton && enable) {
			UISprite theSprite = this.sprite;
			if (this.overrideSprite != null) {
				theSprite = this.overrideSprite;
			}
			if (this.isButton) {
				int modeIndex = (int)this.buttonMode;
				if (this.subSprites != null) {
					theSprite = this.subSprites [modeIndex];
				}
			}
			this.EnableOnlyThisSprite (theSprite);
		} else {
			if (!this.isButton && this.modeFlags != null) {
				if (enable) {
					if ((1 << (int)this.buttonMode & this.modeFlags[0]) == 0) {
						enable = false;
					}
				}
			}
			
			// An override sprite takes the main sprite's place, so the main sprite is forced off
			// while the override follows the requested state.
			if (this.overrideSprite != null) {
				this.overrideSprite.Enable (enable);
				if (this.sprite != null) {
					this.sprite.Enable (false);
				}
			} else if (this.sprite != null) {
				this.sprite.Enable (enable);
			}
			if (this.subSprites != null) {
				foreach (UISprite subSprite in this.subSprites) {
					if (subSprite == null) {
						continue;
					}
					subSprite.Enable (enable);
				}
			}	
		}
	}

	/// <summary>
	/// Pushes a rebuilt string into every text sprite of this element; image elements are left
	/// alone.
	/// </summary>
	private void UpdateSprite (string newText) {
		if (this.isFont) {
			if (this.sprite != null) {
				this.sprite.Update (newText);
			}
			if (this.subSprites != null) {
				foreach (UISprite subSprite in this.subSprites) {
					if (subSprite == null) {
						continue;
					}
					subSprite.Update (newText);
				}
			}
		}
	}

	/// <summary>
	/// Starts the effective-enable pass at this element, taking the parent's last computed state as
	/// input, or true at the root.
	/// </summary>
	public void UpdateEnabledParentingRecursive () {
		if (this.parent != null) {
			this.UpdateEnabledParentingRecursive (this.parent._parentEnableSprites);
		} else {
			this.UpdateEnabledParentingRecursive (true);
		}
	}

	/// <summary>
	/// Each child receives its parent's result, so one disabled ancestor hides the sprites of every
	/// descendant while leaving their own enabled flags untouched.
	/// </summary>
	public void UpdateEnabledParentingRecursive (bool parentEnabled) {
		bool newEnable = this.UpdateEnabledParenting (parentEnabled);
		if (this.children != null) {
			foreach (UIElement child in this.children) {
				child.UpdateEnabledParentingRecursive (newEnable);
			}
		}
	}

	/// <summary>
	/// Effective state is enabled AND parentEnabled. When it is true and the update-callback flag
	/// is set, every callback first receives ListChanged so bound content can refresh as it becomes
	/// visible; this happens on every call, not only on a change. Sprites are updated only when
	/// EnableSprites has not switched them off locally, and the result is returned for the
	/// children.
	/// </summary>
	public bool UpdateEnabledParenting (bool parentEnabled) {
		bool actuallyEnabled = this.enabled && parentEnabled;
		
		// check enable callbacks
		if (actuallyEnabled && (this.layerFlags & UIElement.LAYER_UPDATE_CALLBACK) != 0) {
			for (int i = 0; i < this.callbacks.Count; i++) {
				this.callbacks [i].Invoke (this, UIEvent.ListChanged);
			}
		}

		this._parentEnableSprites = actuallyEnabled;
		if (this._enableSprites) {
			this.EnableSprite (actuallyEnabled);
		}
		return actuallyEnabled;
	}

	/// <summary>
	/// True while enabled and with at most one disable animation still pending; a count of 2 or
	/// more means the element is already on its way out.
	/// </summary>
	public bool GetEnabledWithAnimations () {
		return this.enabled && this.waitingForDisable <= 1;
	}

	/// <summary>
	/// True only when the element is off and no enable animation is holding it back.
	/// </summary>
	public bool GetDisabledWithAnimations () {
		return !this.enabled && !this.waitingForEnable;
	}

	/// <summary>
	/// Arms or disarms one activation slot in all five animation kinds; the arrays must already be
	/// filled by InitAnims.
	/// </summary>
	private void EnableAnimations (UiAnimActivationType type, bool enable) {
		int index = (int)type;
		this.moveAnims [index].Activate (enable);
		this.pieAnims [index].Activate (enable);
		this.scaleAnims [index].Activate (enable);
		this.fadeAnims [index].Activate (enable);
		this.texAnims [index].Activate (enable);
	}

	/// <summary>
	/// Sums unfinished animations of one slot over the subtree. A disabled element that is not
	/// waiting to be enabled adds nothing and also stops the descent into its children.
	/// </summary>
	private int GetNumPendingAnimations (UiAnimActivationType type) {
		int sum = this.GetNumLocalPendingAnimations (type);
		if (this.children != null) {
			if (this.enabled || this.waitingForEnable) {
				for (int i = 0; i < this.children.Length; i++) {
					sum += this.children [i].GetNumPendingAnimations (type);
				}
			}
		}
		return sum;
	}

	/// <summary>
	/// Returns 0 to 5: one for each animation kind in this slot that has not finished, or 0 for an
	/// element that is off and not waiting to be enabled.
	/// </summary>
	private int GetNumLocalPendingAnimations (UiAnimActivationType type) {
		if (this.enabled || this.waitingForEnable) {
			int sum =
				(this.moveAnims [(int)type].IsFinished () ? 0 : 1) +
				(this.pieAnims [(int)type].IsFinished () ? 0 : 1) +
				(this.scaleAnims [(int)type].IsFinished () ? 0 : 1) +
				(this.fadeAnims [(int)type].IsFinished () ? 0 : 1) +
				(this.texAnims [(int)type].IsFinished () ? 0 : 1);
			return sum;
		}
		return 0;
	}

	/// <summary>
	/// originalCoords is the base that Clone, SetScale, anchoring, child position ratios and
	/// AnimToPosition(0) without saved positions all read.
	/// </summary>
	public void SetOriginalCoords () {
		this.originalCoords = this.rect;
	}
	
	/// <summary>
	/// Moves the element (rect, transform and unscaled position) and then records that as its new
	/// original coordinates.
	/// </summary>
	public void SetOriginalPosition (int x, int y) {
		this.SetPosition (new Vector2 ((float)x, (float)y));
		this.SetOriginalCoords ();
	}

	/// <summary>
	/// Non-preview overload; all arguments pass through unchanged.
	/// </summary>
	public static UIElement Load (string filename, bool useTextureAtlas, Dictionary<string, object> data, Dictionary<string, object> subToElem, float startingDepth, out float lastDepth, AssetBundle fromBundle) {
		return Load (filename, false, useTextureAtlas, data, subToElem, startingDepth, out lastDepth, fromBundle);
	}
	
	/// <summary>
	/// Finds the saved tree in one of three ways: from an asset bundle, from Resources and then the
	/// editor asset path in asset mode, or as text resources tried in order .uix, Assets/base/UI
	/// .uix.txt, .ui, then .ui.txt. Preview mode checks files on disk instead. After a tree is in
	/// hand it loads sprites, names the root after the file, assigns depths, links toggles and
	/// resolves states. lastDepth is always written, equal to startingDepth on every early return.
	/// </summary>
	public static UIElement Load (string filename, bool loadAsPreview, bool useTextureAtlas, Dictionary<string, object> data, Dictionary<string, object> subToElem, float startingDepth, out float lastDepth, AssetBundle fromBundle) {
		UIElement uie = null;

		if (fromBundle != null) {
			if (UIOptions.instance.useAssetUILoading) {
				uie = fromBundle.mainAsset as UIElement;
				if (uie != null) {
					uie = InstantiateHierarchy (uie.root);
				}
			} else {
				TextAsset text = fromBundle.mainAsset as TextAsset;
				if (text == null) {
					Util.DebugLogError ("text asset not found in asset bundle!");
					lastDepth = startingDepth;
					return null;
				}
			}
		} else if (UIOptions.instance.useAssetUILoading) {
			// Trim removes every leading and trailing '/', so "a/b" and "/a/b/" both become "a/b"
			// after the added slash.
			string path = "/" + filename;
			path = path.Trim (new char[] {'/'});
			Util.DebugLog ("Loading " + path);
			uie = Util.ResourcesLoad (path, typeof(UIElement)) as UIElement;
			// The editor asset-path fallback is skipped while UISystem simulates a web build.
			if (uie == null && !UISystem.instance.simulateWeb) {
				path = "Assets/base/UI/" + filename + ".asset";
				path = path.Trim (new char[] {'/'});
				uie = Resources.LoadAssetAtPath (path, typeof(UIElement)) as UIElement;
			}
			if (uie != null) {
				// The loaded asset acts as a template; copying the whole tree from its root means
				// later edits never write back into the asset.
				uie = InstantiateHierarchy (uie.root);
			}
			if (uie == null) {
				Util.DebugLogError ("failed to load " + path);
			}
		} else {
			if (!loadAsPreview) {
				string path = "/" + filename + ".uix";
				path = path.Trim (new char[] {'/'});
				TextAsset text = Util.ResourcesLoad (path, typeof(TextAsset)) as TextAsset;
				if (text == null && !UISystem.instance.simulateWeb) {
					path = "Assets/base/UI/" + filename + ".uix.txt";
					path = path.Trim (new char[] {'/'});
					text = Resources.LoadAssetAtPath (path, typeof(TextAsset)) as TextAsset;
				}
				if (text == null) {
					path = "/" + filename + ".ui";
					path = path.Trim (new char[] {'/'});
					text = Util.ResourcesLoad (path, typeof(TextAsset)) as TextAsset;
				}
				if (text == null && !UISystem.instance.simulateWeb) {
					path = "Assets/base/UI/" + filename + ".ui.txt";
					path = path.Trim(new char[] {'/'});
					Util.DebugLog(path);
					text = Resources.LoadAssetAtPath(path, typeof(TextAsset)) as TextAsset;
				}
				if (text == null) {
					Util.DebugLogWarning ("Asset not found: " + filename);
					lastDepth = startingDepth;
					return null;
				} 
			} else {
				// Preview mode reads straight from the project folder on disk, trying the
				// Resources copy first and the UI folder second.
				string path = Util.GetProjectPath () + "/Assets/base/Resources";
				path = path + "/" + filename + ".uix.txt";
				if (!System.IO.File.Exists (path)) {
					path = Util.GetProjectPath () + "/Assets/base/UI";
					path = path + "/" + filename + ".uix.txt";
				}
				
				if (!System.IO.File.Exists (path)) {
					Util.DebugLogWarning ("Cannot load UI for preview: " + path);
					lastDepth = startingDepth;
					return null;
				}
			}
		}
			
		if (uie == null) {
			Util.DebugLogWarning ("Asset not found: " + filename + ".asset");
			lastDepth = startingDepth;
			return null;
		}

		// A fresh name registry for this load; LoadTextures shares it with every element of the
		// tree, and SetText(name, text) and Destroy use it.
		uie.allElements = new Dictionary<string, List<UIElement>> ();
		// Sprites are built only when the sprite root exists; every element's transform then hangs
		// under it.
		if (UISpriteMesh.uiRoot != null) {
			uie.LoadTextures (filename, useTextureAtlas, data, subToElem, uie.allElements, UISpriteMesh.uiRoot.transform, fromBundle);
		}

		// The root is renamed after the requested file, replacing whatever name the asset carried.
		uie.name = filename;


		// Compute initial depth
		List<UIElement> elementList = new List<UIElement> ();
		// Inserting children at the front in reverse order makes this list behave as a stack, so
		// elements are visited depth-first in document order: root, first child, its children,
		// then the second child.
		elementList.Add (uie);
		lastDepth = startingDepth;
		while (elementList.Count > 0) {
			UIElement elem = elementList [0];
			elementList.RemoveAt (0);				
			// Each element gets the running depth plus its own depthOffset; the offset does not
			// carry into the running value, so it affects only that element.
			elem.SetDepth (lastDepth + elem.depthOffset);
			// Below 50 the step is halved, e.g. from 10 the sequence runs 10, 9.95, 9.9, while
			// from 100 it runs 100, 99.9, 99.8. The final value is returned so the next tree can
			// continue below this one.
			if (lastDepth < 50) {
				lastDepth += UIElement.DEPTH_CHANGE * 0.5f;
			} else {
				lastDepth += UIElement.DEPTH_CHANGE;
			}
			// Assign depth for children
			if (elem.children != null) {
				for (int i = elem.children.Length - 1; i >= 0; --i) {
					elementList.Insert (0, elem.children [i]);
				}
			}
			// Setting Normal mode also resolves on and disabled variants and refreshes which
			// button sprite shows.
			if (elem.isButton) {
				elem.SetButtonMode (ButtonMode.Normal);
			}
			
		}
		
		// Load UI states
		uie.LinkDefaultToggleElements ();
		// Toggle links and state element lists are resolved last, because they search the finished
		// tree by name and by id.
		uie.LoadUIStates ();
		return uie;
	}

	/// <summary>
	/// Instantiate copies one element, but its children array still points at the template's
	/// children. Each popped copy therefore has its children instantiated, reparented and swapped
	/// into a new array before they are pushed, so the whole tree ends up copied. Names are
	/// restored after each copy because Unity's Instantiate appends "(Clone)".
	/// </summary>
	public static UIElement InstantiateHierarchy (UIElement root) {
		Stack<UIElement> stack = new Stack<UIElement> ();
		string orig_name = root.name;
		UIElement c = GameObject.Instantiate (root) as UIElement;
		c.name = orig_name;
		stack.Push (c);
		while (stack.Count != 0) {
			UIElement elem = stack.Pop ();
			if (elem.children != null) {
				UIElement[] children = new UIElement[elem.children.Length];
				for (int i = 0; i < elem.children.Length; i++) {
					orig_name = elem.children [i].name;
					UIElement newchild = GameObject.Instantiate (elem.children [i]) as UIElement;
					newchild.name = orig_name;
					newchild.parent = elem;
					children [i] = newchild;
					stack.Push (newchild);
				}
				elem.children = children;
			}
		}
		return c;
	}
	
	/// <summary>
	/// Turns saved element names into references by searching from the root with warnings; a name
	/// that matches nothing resolves to UIElement.dummy. Recurses so every element's list is
	/// resolved.
	/// </summary>
	private void LinkDefaultToggleElements () {
		if (this.defaultToggleElements != null) {
			this.defaultToggleUIElements = new UIElement[this.defaultToggleElements.Length];
			for (int i = 0; i < this.defaultToggleElements.Length; i++) {
				this.defaultToggleUIElements [i] = this.root.GetNamed (this.defaultToggleElements [i], true);
			}
		}
		if (this.children != null) {
			for (int i = 0; i < this.children.Length; i++) {
				this.children [i].LinkDefaultToggleElements ();
			}
		}
	}
	
	/// <summary>
	/// Runs on the element it is called on; Load calls it on the root, which is where
	/// SetEnabledTreeFromState looks. Names are lowercased once here so lookups can compare against
	/// a lowercased request, and stateElements holds the matching elements in this subtree in
	/// traversal order, not in stateIds order.
	/// </summary>
	private void LoadUIStates () {
		if (this.uiStates != null) {
			for (int i = 0; i < this.uiStates.Length; i++) {
				if (this.uiStates [i] != null && this.uiStates [i].stateIds != null) {
					this.uiStates [i].name = this.uiStates [i].name.ToLowerInvariant ();
					this.uiStates [i].stateElements = this.FindByIDs (this.uiStates [i].stateIds);
				}
			}
		}
	}

	/// <summary>
	/// Children are processed first from a snapshot of the array, so changes to this.children
	/// during a child's PostLoad cannot disturb the loop.
	/// </summary>
	public void PostLoad ()
	{
		// load list children
		if (this.children != null) {
			UIElement[] oldElems = new UIElement[this.children.Length];
			Array.Copy (this.children, oldElems, this.children.Length);
			for (int i = 0; i < oldElems.Length; i++) {
				oldElems [i].PostLoad ();
			}
		}

		// assign scrollbar if data saved
		if (this.listInfo != null && this.listInfo.elemwidth != 0) {
			Rect listrect = new Rect (this.listInfo.scrollbounds [0], this.listInfo.scrollbounds [1], this.listInfo.scrollbounds [2], this.listInfo.scrollbounds [3]);
			int actual_elemwidth = this.listInfo.elemwidth;
			int actual_elemheight = this.listInfo.elemcount / this.listInfo.elemwidth;
			if (listInfo.listmode == ListMode.SmoothScroll && listInfo.isHorizontal) {
				actual_elemwidth ++;
				actual_elemheight --;
			}

			int yelems;
			if (listInfo.isHorizontal) {
				yelems = actual_elemheight;
			} else {
				yelems = actual_elemwidth;
			}
			this.MakeList (this.listInfo.listcount, yelems, actual_elemwidth, actual_elemheight, this.w + this.listInfo.xspacing, this.h + this.listInfo.yspacing, listrect, this.listInfo.listmode, this.listInfo.listStart, this.listInfo.rowOffset, this.listInfo.rowOffsetAmount, this.listInfo.isHorizontal, this.listInfo.useClipping);
			// A list that starts disabled has every generated item switched off immediately,
			// without animations.
			if (!this.isEnabledOnStart && this.listInfo.listelems != null) {
				for (int i=0; i<this.listInfo.listelems.Length; i++) {
					this.listInfo.listelems[i].SetEnabled (false, true);
				}
			}
		}
		// Links the saved scrollbar by id; the callback is added only when the found element
		// really is a scrollbar.
		UIElement newScrollbar = this.FindByID (this.scrollbarId);
		if (newScrollbar != null && newScrollbar.isScrollbar) {
			newScrollbar.AddCallback (this.OnListScroll);
		}
	}

	/// <summary>
	/// Ensures each of the five animation arrays has at least four slots, one per activation type
	/// index, and no null slot. Existing entries are kept and marked loaded, new ones are default
	/// instances, and arrays longer than four are left at their length.
	/// </summary>
	public void InitAnims ()
	{
		const int numTypes = 4;

		if (this.fadeAnims == null) {
			this.fadeAnims = new AnimInfo_Single[numTypes];
		}
		if (this.fadeAnims.Length < numTypes) {
			AnimInfo_Single[] anims = new AnimInfo_Single[numTypes];
			for (int i = 0; i < this.fadeAnims.Length; i++) {
				anims [i] = this.fadeAnims [i];
			}
			this.fadeAnims = anims;
		}
		for (int i = 0; i < this.fadeAnims.Length; i++) {
			if (this.fadeAnims [i] != null) {
				this.fadeAnims [i].loaded = true;
			} else {
				this.fadeAnims [i] = new AnimInfo_Single ();
			}
		}
		if (this.scaleAnims == null) {
			this.scaleAnims = new AnimInfo_Array[numTypes];
		}
		if (this.scaleAnims.Length < numTypes) {
			AnimInfo_Array[] anims = new AnimInfo_Array[numTypes];
			for (int i = 0; i < this.scaleAnims.Length; i++) {
				anims [i] = this.scaleAnims [i];
			}
			this.scaleAnims = anims;
		}
		for (int i = 0; i < this.scaleAnims.Length; i++) {
			if (this.scaleAnims [i] != null) {
				this.scaleAnims [i].loaded = true;
			} else {
				this.scaleAnims [i] = new AnimInfo_Array ();
			}
		}
		if (this.pieAnims == null) {
			this.pieAnims = new AnimInfo_Single[numTypes];
		}
		if (this.pieAnims.Length < numTypes) {
			AnimInfo_Single[] anims = new AnimInfo_Single[numTypes];
			for (int i = 0; i < this.pieAnims.Length; i++) {
				anims [i] = this.pieAnims [i];
			}
			this.pieAnims = anims;
		}
		for (int i = 0; i < this.pieAnims.Length; i++) {
			if (this.pieAnims [i] != null) {
				this.pieAnims [i].loaded = true;
			} else {
				this.pieAnims [i] = new AnimInfo_Single ();
			}
		}
		if (this.moveAnims == null) {
			this.moveAnims = new AnimInfo_Array[numTypes];
		}
		if (this.moveAnims.Length < numTypes) {
			AnimInfo_Array[] anims = new AnimInfo_Array[numTypes];
			for (int i = 0; i < this.moveAnims.Length; i++) {
				anims [i] = this.moveAnims [i];
			}
			this.moveAnims = anims;
		}
		for (int i = 0; i < this.moveAnims.Length; i++) {
			if (this.moveAnims [i] != null) {
				this.moveAnims [i].loaded = true;
			} else {
				this.moveAnims [i] = new AnimInfo_Array ();
			}
		}
		if (this.texAnims == null) {
			this.texAnims = new AnimInfo_Single[numTypes];
		}
		if (this.texAnims.Length < numTypes) {
			AnimInfo_Single[] anims = new AnimInfo_Single[numTypes];
			for (int i = 0; i < this.texAnims.Length; i++) {
				anims [i] = this.texAnims [i];
			}
			this.texAnims = anims;
		}
		for (int i = 0; i < this.texAnims.Length; i++) {
			if (this.texAnims [i] != null) {
				this.texAnims [i].loaded = true;
			} else {
				this.texAnims [i] = new AnimInfo_Single ();
			}
		}
	}

	/// <summary>
	/// Refills null slots in the first four entries, then makes move slot 0 start and end at the
	/// first saved position or, without one, the current rect. from and to share one array here
	/// until AnimToPosition assigns new ones, so writing one changes the other. Also re-arms
	/// disableAfterFade.
	/// </summary>
	public void ClearAnimAndFade ()
	{
		const int numTypes = 4;
		for (int i = 0; i < numTypes; i++) {
			if (this.fadeAnims [i] == null) {
				this.fadeAnims [i] = new AnimInfo_Single ();
			}
			if (this.scaleAnims [i] == null) {
				this.scaleAnims [i] = new AnimInfo_Array ();
			}
			if (this.moveAnims [i] == null) {
				this.moveAnims [i] = new AnimInfo_Array ();
			}
			if (this.texAnims [i] == null) {
				this.texAnims [i] = new AnimInfo_Single ();
			}
			if (this.pieAnims [i] == null) {
				this.pieAnims [i] = new AnimInfo_Single ();
			}
		}
		if (this.positions != null) {
			this.moveAnims [0].from = new float[] {this.positions [0] [0], this.positions [0] [1], this.positions [0] [2], this.positions [0] [3]};
			this.moveAnims [0].to = this.moveAnims [0].from;
		} else {
			this.moveAnims [0].from = new float[] {this.x, this.y, this.w, this.h};
			this.moveAnims [0].to = this.moveAnims [0].from;
		}
		this.disableAfterFade = true;
	}
	
	/// <summary>
	/// Builds one element and then its children. It picks data tables, normalizes serialized
	/// arrays, creates the transform under parentTransform, registers the name, prepares
	/// animations, then builds either image or button sprites or a bitmap-text sprite. Afterwards
	/// it records bounds, places the transform, loads children of non-text elements with the same
	/// tables, hooks fullscreen scaling and callbacks, disables elements not enabled on start, and
	/// finally hides its own sprites until a later enable pass or button mode update shows them.
	/// </summary>
	public void LoadTextures (string basename, bool useTextureAtlas, Dictionary<string, object> data, Dictionary<string, object> subToElem, Dictionary<string, List<UIElement>> allElements, Transform parentTransform, AssetBundle fromBundle) {
		// Reference elements get private empty tables, so their substitution keys and ChangeData
		// values stay out of the tables shared by the rest of the tree.
		if ((this.layerFlags & UIElement.LAYER_IS_REFERENCE) != 0) {
			Dictionary<string, object> trashData = new Dictionary<string, object> ();
			Dictionary<string, object> trashSubToElem = new Dictionary<string, object> ();
			this.data = trashData;
			this.subToElem = trashSubToElem;
		} else {
			this.data = data;
			this.subToElem = subToElem;
		}
		
		// convert empty arrays to null
		if (this.listInfo != null && this.listInfo.elemwidth == 0) {
			this.listInfo = null;
		}
		if (this.modeFlags != null && this.modeFlags.Length == 0) {
			this.modeFlags = null;
		}
		if (this.frameTimes != null && this.frameTimes.Length == 0) {
			this.frameTimes = null;
		}
		if (this.fadeAnims != null && this.fadeAnims.Length == 0) {
			this.fadeAnims = null;
		}
		if (this.moveAnims != null && this.moveAnims.Length == 0) {
			this.moveAnims = null;
		}
		if (this.scaleAnims != null && this.scaleAnims.Length == 0) {
			this.scaleAnims = null;
		}
		if (this.pieAnims != null && this.pieAnims.Length == 0) {
			this.pieAnims = null;
		}
		if (this.texAnims != null && this.texAnims.Length == 0) {
			this.texAnims = null;
		}
		if (this.savedCallbacks != null && this.savedCallbacks.Length == 0) {
			this.savedCallbacks = null;
		}
		if (this.serializablePositions != null && this.serializablePositions.Length == 0) {
			this.serializablePositions = null;
		}
		// Each saved entry becomes one {x, y, w, h} array that AnimToPosition and ClearAnimAndFade
		// read.
		if (this.serializablePositions != null) {
			this.positions = new float [this.serializablePositions.Length] [];
			for (int i = 0; i < this.serializablePositions.Length; ++i) {
				this.positions [i] = this.serializablePositions [i].values;
			}
		}
		
		// preview save
		if (UISystem.instance.isInPreviewMode) {
			this.renderInMainCamera = false;
		}

		// originalBounds keeps the authored rect before the text branch may move x and y.
		this.originalBounds = new Rect (x, y, w, h);

		InitTransformComponent (parentTransform);
		Vector3 pos = new Vector3 ();

		this.allElements = allElements;
		List<UIElement> listArray;
		// Names may repeat, so each name maps to every element that carries it.
		if (!allElements.TryGetValue (this.name, out listArray)) {
			listArray = new List<UIElement> (1);
			allElements.Add (this.name, listArray);
		}
		listArray.Add (this);

		this.InitAnims ();
		// Animations are prepared before sprites exist; ClearAnimAndFade needs the slots InitAnims
		// fills.
		this.ClearAnimAndFade ();
		this.barstart = 0f;
		this.barend = 1f;
		
		// Only the first paragraph style is read. The three alignment codes give anchor 0, 1 and
		// 2, which the text branch casts to TextAnchor UpperLeft, UpperCenter and UpperRight; any
		// other code leaves anchor unchanged.
		if (this.paragraphStyles != null && this.paragraphStyles.Length > 0) {
			const int PARAGRAPH_TYPEFACE_LEFT = 1281713780;
			const int PARAGRAPH_TYPEFACE_RIGHT = 1131312242;
			const int PARAGRAPH_TYPEFACE_CENTER = 1382508660;

			switch (this.paragraphStyles [0].alignment) {
			case PARAGRAPH_TYPEFACE_LEFT:
				this.anchor = 0;
				break;
			case PARAGRAPH_TYPEFACE_RIGHT:
				this.anchor = 1;
				break;
			case PARAGRAPH_TYPEFACE_CENTER:
				this.anchor = 2;
				break;
			}
		}
		
		this.rect = new Rect (x, y, w, h);
		
		// Image branch. The texture name defaults to the element name, the texture field overrides
		// it, and LAYER_NO_TEXTURE blanks it.
		if (!this.isFont) {
			pos = new Vector3 (x, y);
			string texname = this.name;
			if (!string.IsNullOrEmpty(this.texture)) {
				texname = this.texture;
			}
			if ((this.layerFlags & UIElement.LAYER_NO_TEXTURE) != 0) {
				texname = string.Empty;
			}

			string unifiedTextureName = string.Empty;
			string unifiedTextureFileName = TEMPLATE_UI_NAME;
			// Template instances first make sure their group's atlas is loaded, then look up their
			// texture name in it. The atlas file switches to the group-specific one when UIOptions
			// lists a name for that group.
			if (this.instanceOf != -1) {
				if (!UISystem.instance.IsTemplateAtlasLoaded (this.instanceOfGroup)) {
					UISystem.instance.LoadTemplateAtlas (this.instanceOfGroup);
				}
				unifiedTextureName = UIInstanceManager.GetElementName (this.instanceOf, this.instanceOfGroup);

				if (this.instanceOfGroup < UIOptions.instance.templateUIs.Count && UIOptions.instance.templateUIs [this.instanceOfGroup] != null) {
					unifiedTextureFileName = TEMPLATE_UI_FOLDER + "/" + UIOptions.instance.templateUIs [this.instanceOfGroup];
				}
			}

			// Frames 1 to n-1 are loaded here, by name from animFrameNames or as texture name plus
			// index, e.g. "spark1" and "spark2" for three frames of "spark". Frame 0 goes through
			// the main load below as "spark0" and fills slot 0 once the sprite exists.
			if (!this.isButton) {
				// load animation frames
				bool hasManyFrames = false;
				if (this.numAnimFrames > 0) {
					hasManyFrames = true;
					this.animFrames = new Texture2D[this.numAnimFrames];
					this.animFrameTexCoords = new Rect[this.numAnimFrames];
				}
				for (int i = 1; i < this.numAnimFrames; i++) {
					if (this.animFrameNames != null && !string.IsNullOrEmpty(this.animFrameNames [i])) {
						Texture2D animframe;
						Rect animTexCoords;
						this.LoadTexture (basename, this.animFrameNames [i], fromBundle, useTextureAtlas, false, out animframe, out animTexCoords);
						this.animFrames [i] = animframe;
						this.animFrameTexCoords [i] = animTexCoords;
					} else {
						Texture2D animframe;
						Rect animTexCoords;
						this.LoadTexture (basename, texname + i, fromBundle, useTextureAtlas, false, out animframe, out animTexCoords);
						this.animFrames [i] = animframe;
						this.animFrameTexCoords [i] = animTexCoords;
					}
				}
				if (hasManyFrames) {
					if (this.animFrameNames != null && !string.IsNullOrEmpty(this.animFrameNames [0])) {
						texname = this.animFrameNames [0];
					} else {
						texname += 0;
					}
				}

				if (texname != string.Empty || unifiedTextureName != string.Empty) {
					Rect texcoords = new Rect ();
					// The template atlas is tried first unless the element has several frames; if
					// that gives no texture, the element's own atlas is used.
					if (unifiedTextureName != string.Empty && !hasManyFrames) {
						this.LoadTexture (unifiedTextureFileName, unifiedTextureName, fromBundle, useTextureAtlas, false, out this.tex, out texcoords);
					} else {
						this.tex = null;
					}
					if (this.tex == null) {
						this.LoadTexture (basename, texname, fromBundle, useTextureAtlas, false, out this.tex, out texcoords);
					}
					
					// Sprite type is chosen in order skew, pie, nine-slice (any non-zero border),
					// then plain. visOffset shifts and enlarges the drawn quad relative to the
					// element, e.g. {-2,-2,4,4} on 100x50 draws 104x54 starting at (-2,-2).
					if (this.tex != null) {
						if (this.isSkew) {
							this.sprite = UISpriteMesh.CreateSkewedSprite (this.transformCpnt, texname,
								this.tex, this.color, (int)this.visOffset [0], (int)this.visOffset [1], this.w + (int)this.visOffset [2], this.h + (int)this.visOffset [3], 1f,
								this.skewOffsetTopLeft, this.skewOffsetBottomLeft, this.skewOffsetTopRight, this.skewOffsetBottomRight, false, this.renderInMainCamera
							);
						} else if (this.isPie) {
							this.sprite = UISpriteMesh.CreatePieSprite (this.transformCpnt, texname,
								this.tex, this.color, (int)this.visOffset [0], (int)this.visOffset [1], this.w + (int)this.visOffset [2], this.h + (int)this.visOffset [3], 1f, this.renderInMainCamera
							);
						} else if (this.IsScale9Grid ()) {
							this.sprite = UISpriteMesh.CreateScale9GridSprite (this.transformCpnt, texname,
								this.tex, this.color, (int)this.visOffset [0], (int)this.visOffset [1], this.w + (int)this.visOffset [2], this.h + (int)this.visOffset [3], 1f,
								this.borderLeft, this.borderRight, this.borderTop, this.borderBottom, this.renderInMainCamera
							);
						} else {
							this.sprite = UISpriteMesh.CreateSprite (this.transformCpnt, texname,
								this.tex, this.color, (int)this.visOffset [0], (int)this.visOffset [1], this.w + (int)this.visOffset [2], this.h + (int)this.visOffset [3], 1f, this.renderInMainCamera
							);
						}
						this.sprite.SetTexCoords (texcoords);
						if (hasManyFrames) {
							this.animFrames [0] = this.tex;
							this.animFrameTexCoords [0] = texcoords;
						}
					}
				}
			} else {
				// Buttons use eight slots indexed by button mode. Each modeFlags entry is a
				// bitmask naming a texture as texture name plus its value, e.g. "btn5" for 5, and
				// that sprite fills every slot whose bit is set, so 5 (0b101) fills slots 0 and 2.
				// A later entry overwrites slots shared with an earlier one; without modeFlags
				// every slot stays null.
				this.subTexes = new Texture2D[8];
				this.subSprites = new UISprite[8];
				if (texname != string.Empty && this.modeFlags != null) {
					foreach (int enableFlag in this.modeFlags) {
						Texture2D subTex = null;
						Rect texcoords = new Rect ();
						if (unifiedTextureName != string.Empty) {
							this.LoadTexture (unifiedTextureFileName, unifiedTextureName + enableFlag, fromBundle, useTextureAtlas, false, out subTex, out texcoords);
						} else {
							subTex = null;
						}
						if (subTex == null) {
							this.LoadTexture (basename, texname + enableFlag, fromBundle, useTextureAtlas, false, out subTex, out texcoords);
						}
						
						UISprite subSprite = null;
						
						if (subTex != null) {
							if (this.IsScale9Grid ()) {
								subSprite = UISpriteMesh.CreateScale9GridSprite (this.transformCpnt, texname,
									subTex, this.color, (int)this.visOffset [0], (int)this.visOffset [1], this.w + (int)this.visOffset [2], this.h + (int)this.visOffset [3], 1f,
									this.borderLeft, this.borderRight, this.borderTop, this.borderBottom, this.renderInMainCamera
								);
							} else {
								subSprite = UISpriteMesh.CreateSprite (this.transformCpnt, texname,
									subTex, this.color, (int)this.visOffset [0], (int)this.visOffset [1], this.w + (int)this.visOffset [2], this.h + (int)this.visOffset [3], 1f, this.renderInMainCamera
								);
							}
							subSprite.SetTexCoords (texcoords);
						}
						for (int i = 7; i >= 0; i--) {
							int flag = (1 << i);
							if ((enableFlag & flag) != 0) {
								this.subTexes [i] = subTex;
								this.subSprites [i] = subSprite;
							}
						}
					}
				}
			}
		} else {
			// Text branch. Text is trimmed, "{label}" is replaced by the nearest non-empty label
			// up the parent chain, then SubstitutionString parses the braces, rewriting text
			// through the reference, and InitSubstitutions registers each key.
			this.text = this.text.Trim ();
			
			// replace {label} command
			if (this.text.Contains ("{label}")) {
				string label = this.GetLabel ();
				if (!string.IsNullOrEmpty (label)) {
					this.text = this.text.Replace ("{label}", label);
				}
			}
			
			// analyze substitution strings
			this.subString = new SubstitutionString (ref this.text);
			this.InitSubstitutions ();

			// Text that is empty after parsing gets no sprite at all.
			if (this.text != string.Empty) {
				float scale = 1.0f;
				Rect texcoords = new Rect ();
				// The size is rounded before any font lookup, so 23.6 and 24.4 look up the same
				// font.
				float originalSize = Mathf.Round (this.styles [0].size);
				string fontname = string.Empty;
				string originalFontName = string.Empty;
				BitmapFontData storedData;

				
				// Bitmap fonts: UIOptions maps the style font and size to a font name and a scale
				// to apply when the closest stored size differs; if it has none, GUIStandards
				// supplies one after a warning. Preparsed font data is preferred, otherwise the
				// font description text asset is loaded.
				if (!UIOptions.instance.useDistanceFieldFonts) {
					fontname = UIOptions.instance.GetBitmapFontName (this.styles [0].font, originalSize, out scale);
					originalFontName = this.styles [0].font;
					if (fontname == null) {
						Util.DebugLogWarning ("Cannot find font in UIOptions. Please add font " + this.styles [0].font + ", size " + this.styles [0].size + " to the Font manager (referenced by element: \"" + this.name + "\" with basename: \"" + basename +  "\")");
						GUIStandards.GetBitmapFontName (this.styles [0].font, Mathf.Round (this.styles [0].size), out fontname, out scale);
					}
					storedData = BitmapFontManager.GetFontData ("BitmapFonts/" + fontname);
					if (storedData == null) {
						// we didn't find stored data, load text asset
						this.fontXml = Util.ResourcesLoad ("BitmapFonts/" + fontname, typeof(TextAsset)) as TextAsset;
					}
				} else {
					// Distance-field fonts: data comes from the unmatched name and textures from
					// the matched name.
					string unmatchedFontName;
					string matchedFontName;
					UIOptions.instance.GetDistanceFieldBitmapFontName (this.styles [0].font, out unmatchedFontName, out matchedFontName);

					storedData = BitmapFontManager.GetFontData ("BitmapFonts/" + unmatchedFontName);
					if (storedData == null) {
						this.fontXml = Util.ResourcesLoad ("BitmapFonts/" + unmatchedFontName, typeof(TextAsset)) as TextAsset;
					}
					originalFontName = this.styles[0].font;
					fontname = matchedFontName;
				}
				if (this.fontXml == null && storedData == null) {
					if (UIElement.DEBUG_MISSING_THINGS) {
						Util.DebugLog ("Can't find bitmap font " + styles [0].font + "/" + styles [0].size + " in " + name + " (" + root.name + ")");
					}
				}
				
				// Multi-page fonts load one texture per page named with a page suffix, e.g. two
				// pages give "name_0" and "name_1"; others load one texture under the plain name.
				// tidx maps each page to its index in a deduplicated texture list, and for bitmap
				// fonts ftex is replaced by that list so the indexes address it.
				int pages = (storedData == null || storedData.numPages == 0) ? 1 : storedData.numPages;
				Texture2D[] ftex = new Texture2D[pages];
				Texture2D[] fetex = new Texture2D[pages];
				Rect[] tc = new Rect[pages];
				int[] tidx = new int[pages];
				List<Texture2D> textures = new List<Texture2D>();
				for (int i = 0; i < pages; i++) {
					string curFontName = fontname;
					if (storedData != null && storedData.numPages != 0) {
						curFontName += "_" + i;
					}
					LoadTexture (basename, curFontName, null, useTextureAtlas, true, out ftex [i], out texcoords);
					int idx = textures.IndexOf (ftex [i]);
					if (idx == -1) {
						textures.Add (ftex [i]);
						idx = textures.Count - 1;
					}
					tidx [i] = idx;
					if (ftex [i] == null && UIElement.DEBUG_MISSING_THINGS) {
						Util.DebugLogError ("Didn't find font texture " + basename + " BitmapFonts/" + curFontName);
					}
					
					// distance field fonts support effects
					if (ftex [i] != null && UIOptions.instance.useDistanceFieldFonts) {
						// Distance-field pages also load a control texture named after the page's
						// pixel size plus "_Ctrl".
						LoadTexture (basename, ftex [i].width + "_" + ftex [i].height + "_" + "Ctrl", null, useTextureAtlas, true, out fetex [i], out tc [i]);
					}
				}

				if (!UIOptions.instance.useDistanceFieldFonts) {
					ftex = textures.ToArray ();
				}
				
				// A font scale is folded into the 2x2 text transform, e.g. 0.5 without a transform
				// gives {0.5, 0, 0, 0.5}, and an existing {1, 0, 0, 1} becomes the same.
				if (scale != 1.0f) {
					if (this.transform == null || this.transform.Length < 4) {
						this.transform = new float[] {scale, 0, 0, scale};
					} else {
						for (int i = 0; i < 4; i++) {
							this.transform [i] *= scale;
						}
					}
				}
				// Style colour channels are stored as 0 to 255 and divided down to 0 to 1; alpha
				// is 1 from this constructor.
				this.color = new Color (this.styles [0].color [0] / 255.0f, this.styles [0].color [1] / 255.0f, this.styles [0].color [2] / 255.0f);
				this.originalColor = this.color;

				Color overlayColor1 = Color.black;
				overlayColor1.a = 1.0f;

				Color overlayColor2 = Color.black;
				overlayColor2.a = 1.0f;

				// Each optional overlay array is used only when it has exactly the expected
				// length; otherwise the default (opaque black, unit scale, offset of one) stays.
				if (this.underlayColor != null && this.underlayColor.Length == 4) {					
					overlayColor1 = new Color (this.underlayColor[0], this.underlayColor[1], this.underlayColor[2], this.underlayColor[3]);
				}
				
				if (this.overlayColor != null && this.overlayColor.Length == 4) {					
					overlayColor2 = new Color (this.overlayColor[0], this.overlayColor[1], this.overlayColor[2], this.overlayColor[3]);
				}
				
				Vector2 texScale = Vector2.one;
				if (this.overlayTexScale != null && this.overlayTexScale.Length == 2) {					
					texScale = new Vector2 (this.overlayTexScale[0], this.overlayTexScale[1]);
				}
				
				Vector2 texOffset = Vector2.one;
				if (this.overlayTexOffset != null && this.overlayTexOffset.Length == 2) {					
					texOffset = new Vector2 (this.overlayTexOffset[0], this.overlayTexOffset[1]);
				}
				
				Texture2D overlayTex = null;
				if (!string.IsNullOrEmpty (this.overlayTexName)) {
					overlayTex = Util.ResourcesLoad ("TextureOverlays/" + this.overlayTexName) as Texture2D;
				}
				
				// The sprite is built only when font data or a font description was found;
				// otherwise it stays null.
				if (storedData != null || this.fontXml != null) {
					float pixelScale = 1.0f;
					if (UIOptions.instance.useDistanceFieldFonts) {
						const int DISTANCE_FIELD_FONT_BASE_SIZE = 192;
						// Distance-field glyphs are authored at 192 units, so pixelScale maps that
						// back to the requested size, e.g. 192 / 24 = 8.
						pixelScale = DISTANCE_FIELD_FONT_BASE_SIZE / originalSize;
					}
					// Box text: the sprite sits at the transform origin and the element position
					// follows the anchor, at the box's left edge, centre or right edge, e.g. textx
					// 100 and textw 80 give 100, 140 or 180.
					if (this.textw > 0) {
						switch ((TextAnchor)this.anchor) {
						case TextAnchor.UpperLeft:
						default:
							pos.x = (int)this.textx;
							pos.y = (int)this.texty;
							if (storedData != null) {

								this.sprite = UISpriteMesh.CreateSprite (this.transformCpnt, fontname, storedData, ftex, fetex, tidx, originalFontName,
									pixelScale, this.text, this.color, 0, 0, this.w, this.h, this.textw, this.texth, (TextAnchor)this.anchor, (TextAlignment)this.anchor,
									this.styles, 1f, this.isFontEffect, 
									overlayColor1, overlayColor2, 
									overlayTex, texScale, texOffset, 
									this.renderInMainCamera);
							} else {
								this.sprite = UISpriteMesh.CreateSprite (this.transformCpnt, fontname, fontXml, ftex, fetex, tidx, originalFontName,
									pixelScale, this.text, this.color, 0, 0, this.w, this.h, this.textw, this.texth, (TextAnchor)this.anchor, (TextAlignment)this.anchor,
									this.styles, 1f, this.isFontEffect, 
									overlayColor1, overlayColor2, 
									overlayTex, texScale, texOffset, 
									this.renderInMainCamera);
							}
							this.sprite.SetTexCoords (texcoords);
							this.x = (int)this.textx;
							this.y = (int)this.texty;
							break;
						case TextAnchor.UpperCenter:
							pos.x = (int)(this.textx + this.textw * 0.5f);
							pos.y = (int)this.texty;
							if (storedData != null) {
								this.sprite = UISpriteMesh.CreateSprite (this.transformCpnt, fontname, storedData, ftex, fetex, tidx, originalFontName,
									pixelScale, this.text, this.color, 0, 0, this.w, this.h, this.textw, this.texth, (TextAnchor)this.anchor, (TextAlignment)this.anchor,
									this.styles, 1f, this.isFontEffect, 
									overlayColor1, overlayColor2, 
									overlayTex, texScale, texOffset, 
									this.renderInMainCamera);
							} else {
								this.sprite = UISpriteMesh.CreateSprite (this.transformCpnt, fontname, fontXml, ftex, fetex, tidx, originalFontName,
									pixelScale, this.text, this.color, 0, 0, this.w, this.h, this.textw, this.texth, (TextAnchor)this.anchor, (TextAlignment)this.anchor,
									this.styles, 1f, this.isFontEffect, 
									overlayColor1, overlayColor2, 
									overlayTex, texScale, texOffset, 
									this.renderInMainCamera);
							}
							this.sprite.SetTexCoords (texcoords);
							this.x = (int)(this.textx + this.textw * 0.5f);
							this.y = (int)this.texty;
							break;
						case TextAnchor.UpperRight:
							pos.x = (int)(this.textx + this.textw);
							pos.y = (int)this.texty;
							if (storedData != null) {
								this.sprite = UISpriteMesh.CreateSprite (this.transformCpnt, fontname, storedData, ftex, fetex, tidx, originalFontName,
									pixelScale, this.text, this.color, 0, 0, this.w, this.h, this.textw, this.texth, (TextAnchor)this.anchor, (TextAlignment)this.anchor,
									this.styles, 1f, this.isFontEffect, 
									overlayColor1, overlayColor2, 
									overlayTex, texScale, texOffset, 
									this.renderInMainCamera);
							} else {
								this.sprite = UISpriteMesh.CreateSprite (this.transformCpnt, fontname, fontXml, ftex, fetex, tidx, originalFontName,
									pixelScale, this.text, this.color, 0, 0, this.w, this.h, this.textw, this.texth, (TextAnchor)this.anchor, (TextAlignment)this.anchor,
									this.styles, 1f, this.isFontEffect, 
									overlayColor1, overlayColor2, 
									overlayTex, texScale, texOffset, 
									this.renderInMainCamera);
							}
							this.sprite.SetTexCoords (texcoords);
							this.x = (int)(this.textx + this.textw);
							this.y = (int)this.texty;
							break;
						}
					} else {
						// Point text: the element is raised by the font's capToBaselineHeight
						// divided by pixelScale, e.g. texty 200 with a height of 18 puts y at 182.
						int height = 0;
						if (storedData != null) {
							height = (int)(BitmapFontManager.instance.GetFont (storedData, ftex, fetex, tidx).capToBaselineHeight / pixelScale);
						} else {
							height = (int)(BitmapFontManager.GetFont (fontXml, ftex, fetex, tidx).capToBaselineHeight / pixelScale);
						}
						
						pos.x = (int)this.textx;
						pos.y = (int)(this.texty - height);
						if (storedData != null) {
							this.sprite = UISpriteMesh.CreateSprite (this.transformCpnt, fontname, storedData, ftex, fetex, tidx, originalFontName,
								pixelScale, this.text, this.color, 0, 0, this.w, this.h, this.textw, this.texth, (TextAnchor)this.anchor, (TextAlignment)this.anchor,
								this.styles, 1f, this.isFontEffect, 
								overlayColor1, overlayColor2, 
								overlayTex, texScale, texOffset, 
								this.renderInMainCamera);
						} else {
							this.sprite = UISpriteMesh.CreateSprite (this.transformCpnt, fontname, fontXml, ftex, fetex, tidx, originalFontName,
								pixelScale, this.text, this.color, 0, 0, this.w, this.h, this.textw, this.texth, (TextAnchor)this.anchor, (TextAlignment)this.anchor,
								this.styles, 1f, this.isFontEffect, 
								overlayColor1, overlayColor2, 
								overlayTex, texScale, texOffset, 
								this.renderInMainCamera);
						}
						this.sprite.SetTexCoords (texcoords);
						this.y = Mathf.RoundToInt (this.texty) - height;
						this.x = (int)this.textx;
					}
				}

				// rect is rebuilt from the x and y chosen above.
				this.rect = new Rect (x, y, w, h);

				if (this.sprite != null) {
					// Here the sprite is a text sprite. The transform's rotation part becomes the
					// initial angle, e.g. {0, 1, -1, 0} gives atan2(1, 0) = 90 degrees, stored as
					// -π/2, and SetRotation then combines it with rotationAngle.
					UIBitmapTextSprite bitmapSprite = (UIBitmapTextSprite)this.sprite;
					if (this.transform != null && this.transform.Length == 4) {
						bitmapSprite.SetTransform (this.transform);
						float angle = Mathf.Atan2 (this.transform [1], this.transform [0]);
						this.initialRotationAngle = -angle;
						this.SetRotation (-this.rotationAngle * Mathf.Deg2Rad);
					}
				}
			}
		}
		
		// All base rects and positions are synced to the final values so later scaling and
		// anchoring start from them.
		this.boundsrect = new Rect (this.rect);
		
		this.unscaledPosition = new Vector2 (this.x, this.y);
		this.anchoredPosition = new Vector2 (this.x, this.y);
		this.SetOriginalCoords ();
		
		// inverted Y coords for GUI interaxtion
		pos.y = -pos.y;
		this.transformCpnt.localPosition = pos;
		// Raising the counter makes every child rerun its position-dependent work on the next
		// PreDrawSprite pass.
		this.positionRecursionID++;
		
		// Children of text elements are not loaded here. Each child gets this element as parent,
		// its camera flag and the same tables, and builds its transform under this one.
		if (!this.isFont) {
			if (this.children != null) {
				foreach (UIElement child in this.children) {
					child.parent = this;
					child.renderInMainCamera = this.renderInMainCamera;
					child.LoadTextures (basename, useTextureAtlas, this.data, this.subToElem, allElements, this.transformCpnt, fromBundle);
				}
			}
		}
		
		// Fullscreen elements scale to the current resolution now and on every later change;
		// Destroy removes the handler again.
		if (this.showFullscreen) {
			if (!this.fullscreenKeepAspect) {
				this.SetAnchor (AnchorMode.TopLeft);
			}
			instance_OnResolutionChanged (Screen.width, Screen.height);
			UISystem.instance.OnResolutionChanged += instance_OnResolutionChanged;
		}

		// Callbacks are attached after the children exist, because saved parameters can refer to
		// elements by id through FindByID.
		SetupCallbacks ();

		// Elements that start disabled are switched off without running their disable animations.
		if (!this.isEnabledOnStart) {
			this.SetEnabled (false, true);
		}

		// Sprites start hidden; they appear when an enable pass or a button mode update runs.
		this.EnableSprite (false);
	}

	/// <summary>
	/// Each key's value starts as the key wrapped in "!!!" until ChangeData writes a real value.
	/// The pair (this element, slot index) is added under the key in the shared substitution table,
	/// so one ChangeData call updates every element using that key. An existing entry must already
	/// be that list type.
	/// </summary>
	private void InitSubstitutions () {
		if (this.subString.substitutions != null) {
			for (int i = 0; i < this.subString.substitutions.Length; i++) {
				this.subString.subobjects [i] = "!!!" + this.subString.substitutions [i] + "!!!";
				object list;
				List<KeyValuePair<UIElement, int>> elems;
				if (!this.subToElem.TryGetValue (this.subString.substitutions [i], out list)) {
					elems = new List<KeyValuePair<UIElement, int>> (1);
					this.subToElem.Add (this.subString.substitutions [i], elems);
				} else {
					elems = list as List<KeyValuePair<UIElement, int>>;
				}
				elems.Add (new KeyValuePair<UIElement, int> (this, i));
			}
		}
	}

	/// <summary>
	/// Every element owns one GameObject named after it; elements with no parent transform survive
	/// scene loads.
	/// </summary>
	public void InitTransformComponent (Transform parentTransform) {
		GameObject go = new GameObject (this.name);
		this.transformCpnt = go.transform;
		this.transformCpnt.parent = parentTransform;
		if (parentTransform == null) {
			GameObject.DontDestroyOnLoad (go);
		}
	}

	/// <summary>
	/// Builds saved callbacks. Parameter strings are parsed once per type name (string, int, long,
	/// float, bool) and cached; an unknown type name leaves null. Parameters flagged as element ids
	/// are unboxed as long and looked up, so ("System.Int64", "42") becomes FindByID(42). The named
	/// static method is looked up on UIUtils and then on ShellManager, and a non-null result is
	/// added as a UICallback. Exceptions are caught and logged only on the ShellManager path.
	/// </summary>
	private void SetupCallbacks () {
		bool anyUpdateCallbackAdded = false;
		if (this.savedCallbacks != null) {
			for (int i = 0; i < this.savedCallbacks.Length; i++) {
				if (this.savedCallbacks [i].parameters == null) {
					this.savedCallbacks [i].parameters = new object[this.savedCallbacks [i].parameterTypes.Length];
					for (int j = 0; j < this.savedCallbacks [i].parameterTypes.Length; ++j) {
						switch (this.savedCallbacks [i].parameterTypes [j]) {
						case "System.String":
							this.savedCallbacks [i].parameters [j] = this.savedCallbacks [i].parameterValues [j];
							break;
						case "System.Int32":
							this.savedCallbacks [i].parameters [j] = int.Parse (this.savedCallbacks [i].parameterValues [j]);
							break;
						case "System.Int64":
							this.savedCallbacks [i].parameters [j] = long.Parse (this.savedCallbacks [i].parameterValues [j]);
							break;
						case "System.Single":
							this.savedCallbacks [i].parameters [j] = float.Parse (this.savedCallbacks [i].parameterValues [j]);
							break;
						case "System.Boolean":
							this.savedCallbacks [i].parameters [j] = bool.Parse (this.savedCallbacks [i].parameterValues [j]);
							break;
						}
					}
				}
				object[] parameters = new object[this.savedCallbacks [i].parameters.Length];
				for (int j = 0; j < parameters.Length; ++j) {
					if (this.savedCallbacks [i].isParamElemId [j]) {
						parameters [j] = this.FindByID ((int)(long)this.savedCallbacks [i].parameters [j]);
					} else {
						parameters [j] = this.savedCallbacks [i].parameters [j];
					}
				}
				System.Reflection.MethodInfo method = typeof(UIUtils).GetMethod (this.savedCallbacks [i].name);
				if (method != null) {
					object callbackObject = method.Invoke (null, parameters);
					if (callbackObject != null) {
						anyUpdateCallbackAdded = true;
						this.callbacks.Add ((UICallback)callbackObject);
					}
				} else {
					method = typeof(ShellManager).GetMethod (this.savedCallbacks [i].name);
					if (method != null) {
						try {
							object callbackObject = method.Invoke (null, parameters);
							if (callbackObject != null) {
								anyUpdateCallbackAdded = true;
								this.callbacks.Add ((UICallback)callbackObject);
							}
						} catch (Exception e) {
							Util.DebugLog ("callback attach error on " + this.name + " (" + this.savedCallbacks [i].name + "): " + e.ToString ());
						}
					}
				}
			}
		}
		// One ListChanged event after attaching lets the new callbacks fill their content
		// immediately.
		if (anyUpdateCallbackAdded) {
			this.DoEvent (UIEvent.ListChanged);
		}
	}
	
	/// <summary>
	/// Keeping aspect, the axis that gained more pixels sets a uniform scale, e.g. a root of
	/// 800x600 at 1600x900 has differences 800 and 300, so both scales become 2. Otherwise each
	/// axis scales separately.
	/// </summary>
	private void instance_OnResolutionChanged (int newWidth, int newHeight) {
		float xscale = 1.0f;
		float yscale = 1.0f;
		if (this.fullscreenKeepAspect) {
			int xdiff = newWidth - this.root.w;
			int ydiff = newHeight - this.root.h;
			if (xdiff > ydiff) {
				xscale = (float)newWidth / this.root.w;
				yscale = xscale; 
			} else {
				yscale = (float)newHeight / this.root.h;
				xscale = yscale;
			}
		} else {
			xscale = (float)newWidth / this.root.w;
			yscale = (float)newHeight / this.root.h;
		}
		this.SetScale (xscale, yscale);
	}

	/// <summary>
	/// The element GetNamed returns when nothing matches; methods that check isDummy leave it
	/// unchanged.
	/// </summary>
	public static UIElement dummy;

	/// <summary>
	/// Builds a copy field by field rather than through Instantiate. Geometry is reset to the
	/// source's originalCoords, sprites are cloned under the new transform, and textures, paragraph
	/// styles, listInfo and the callbacks list are shared by reference, so a callback added to the
	/// clone also reaches the source. Children are cloned recursively, and child lists get cloned
	/// ListInfo objects remapped to the cloned elements.
	/// </summary>
	public static UIElement Clone (UIElement elem, UIElement parent, bool addDataTable, UIElement cloneParent) {
		UIElement newelem = UIElement.GetNew ();
		
		GameObject go = new GameObject (elem.name);
		newelem.transformCpnt = go.transform;
		if (parent != null) {
			newelem.transformCpnt.parent = parent.transformCpnt;
		}
		newelem.transformCpnt.localPosition = elem.transformCpnt.localPosition;
		
		newelem.name = elem.name;
		// Ids grow with each clone, e.g. the first two clones of element 7 get 100007 and 100008.
		newelem.id = UIElement.currentCloneId++ + elem.id;
		newelem.allElements = elem.allElements;
		newelem.x = (int)elem.originalCoords.xMin;
		newelem.y = (int)elem.originalCoords.yMin;
		newelem.w = (int)elem.originalCoords.width;
		newelem.h = (int)elem.originalCoords.height;
		newelem.depth = elem.depth;
		newelem.originalCoords = new Rect (elem.originalCoords);
		newelem.unscaledPosition = elem.unscaledPosition;
		newelem.anchoredPosition = elem.anchoredPosition;
		newelem.visOffset = (float[])elem.visOffset.Clone ();
		if (elem.positions != null) {
			newelem.positions = new float[elem.positions.Length][];
			for (int i = 0; i < elem.positions.Length; i++) {
				newelem.positions [i] = (float[])elem.positions [i].Clone ();
			}
		} else {
			newelem.positions = null;
		}
		newelem.originalColor = elem.originalColor;
		newelem.texture = elem.texture;
		newelem.fileRef = elem.fileRef;
		newelem.isFont = elem.isFont;
		newelem.isButton = elem.isButton;
		newelem.isInteractive = elem.isInteractive;
		newelem.isFontEffect = elem.isFontEffect;
		
		newelem.underlayColor = elem.underlayColor;
		newelem.overlayColor = elem.overlayColor;
		
		newelem.overlayTexScale = elem.overlayTexScale;
		newelem.overlayTexOffset = elem.overlayTexOffset;
		
		newelem.layerFlags = elem.layerFlags;
		if (elem.modeFlags != null) {
			newelem.modeFlags = (int[])elem.modeFlags.Clone ();
		}
		newelem.text = elem.text;
		newelem.textx = elem.textx;
		newelem.texty = elem.texty;
		newelem.textw = elem.textw;
		newelem.texth = elem.texth;
		newelem.label = elem.label;

		newelem.initialRotationAngle = elem.initialRotationAngle;
		newelem.rotationAngle = elem.rotationAngle;
		newelem.pixelPerfectPosition = elem.pixelPerfectPosition;

		// cloneParent is the topmost clone of the current Clone call; descendants receive it so
		// DoOnPositionChanged can reach the list that owns the item.
		newelem.cloneParent = cloneParent;
		if (cloneParent == null) {
			cloneParent = newelem;
		}

		if (elem.subString != null) {
			newelem.subString = elem.subString.Clone ();
		}
		if (elem.styles != null) {
			newelem.styles = new TextStyle[elem.styles.Length];
			for (int i = 0; i < elem.styles.Length; i++) {
				newelem.styles [i] = new TextStyle (elem.styles [i]);
			}
		}
		
		newelem.paragraphStyles = elem.paragraphStyles;
		if (elem.transform != null && elem.transform.Length == 4) {
			newelem.transform = (float[])elem.transform.Clone ();
		} else {
			newelem.transform = null;
		}
		newelem.isTransparent = elem.isTransparent;
		newelem.isSkew = elem.isSkew;
		newelem.isPie = elem.isPie;
		newelem.isBar = elem.isBar;
		newelem.showFullscreen = elem.showFullscreen;
		newelem.borderLeft = elem.borderLeft;
		newelem.borderRight = elem.borderRight;
		newelem.borderTop = elem.borderTop;
		newelem.borderBottom = elem.borderBottom;
		
		newelem.tooltipText = elem.tooltipText;
		
		newelem.depthOffset = elem.depthOffset;
		
		newelem.isEnabledOnStart = elem.isEnabledOnStart;
		
		newelem.anchor = elem.anchor;
		newelem.enabled = elem.enabled;
		newelem._parentEnableSprites = elem._parentEnableSprites;
		newelem.tex = elem.tex;
		newelem.overrideTex = elem.overrideTex;
		newelem.subTexes = elem.subTexes;
		newelem.rect = elem.originalCoords;
		newelem.boundsrect = elem.originalCoords;
		newelem.font = elem.font;
		newelem.style = elem.style;
		if (elem.sprite != null) {
			newelem.sprite = elem.sprite.Clone (newelem.transformCpnt);
		} else {
			newelem.sprite = null;
		}
		if (elem.overrideSprite != null) {
			newelem.overrideSprite = elem.overrideSprite.Clone (newelem.transformCpnt);
		} else {
			newelem.overrideSprite = null;
		}
		if (elem.subSprites != null) {
			newelem.subSprites = new UISprite[elem.subSprites.Length];
			for (int f = 0; f < elem.subSprites.Length; f++) {
				if (elem.subSprites [f] != null) {
					newelem.subSprites [f] = elem.subSprites [f].Clone (newelem.transformCpnt);
				}
			}
		} else {
			newelem.subSprites = null;
		}
		// The clone starts at unit scale; UpdateScale reapplies scaling later.
		newelem.scaleX = 1.0f;
		newelem.scaleY = 1.0f;

		newelem.isScrollbar = elem.isScrollbar;

		newelem.isTextField = elem.isTextField;
		newelem.textFieldCursor = elem.textFieldCursor;
		newelem.textFieldPrefix = elem.textFieldPrefix;
		newelem.maxTextFieldLength = elem.maxTextFieldLength;
		newelem.listInfo = elem.listInfo;
		newelem.dirty = true;
		newelem.subIsDirty = true;
		
		// Button state is reset to Normal and off, whatever the source had.
		newelem.buttonMode = ButtonMode.Normal;
		newelem.on = false;
		
		newelem.callbacks = elem.callbacks;
		
		newelem.InitAnims ();
		newelem.ClearAnimAndFade ();
		// Colour comes from the source's current colour with alpha forced to 1.
		newelem.originalColor = new Color (elem.color.r, elem.color.g, elem.color.b, 1f);
		newelem.color = new Color (elem.color.r, elem.color.g, elem.color.b, 1f);
		newelem.barstart = 0f;
		newelem.barend = 1f;
		newelem.scrollvalue = 0f;
		// A new table gives this clone and, through the else branch below, its cloned descendants
		// one private data table, so ChangeData on one list item updates only that item.
		if (addDataTable) {
			CreateDataTable (newelem, elem);
		} else if (parent != null) {
			newelem.data = parent.data;
			newelem.subToElem = parent.subToElem;
		}

		// need substring object
		if (newelem.subString != null) {
			newelem.InitSubstitutions ();
		}

		newelem.parent = parent;
		newelem.renderInMainCamera = elem.renderInMainCamera;
		if (parent != null) {
			// Effective enable is computed from the parent before children exist; children compute
			// their own during their clone.
			newelem.UpdateEnabledParenting (parent._parentEnableSprites);
		} else {
			newelem.UpdateEnabledParenting (true);
		}
		
		if (elem.children != null) {
			Dictionary<UIElement, UIElement> orig2new = new Dictionary<UIElement, UIElement> ();
			Dictionary<ListInfo, ListInfo> origListInfo2newListInfo = new Dictionary<ListInfo, ListInfo> ();
			newelem.children = new UIElement[elem.children.Length];
			for (int i = 0; i < elem.children.Length; i++) {
				UIElement origChild = elem.children [i];
				bool hasListInfo = origChild.listInfo != null && origChild.listInfo.elemwidth != 0;

				// A child that is itself a list gets its own fresh data table.
				UIElement clone = UIElement.Clone (elem.children [i], newelem, hasListInfo, cloneParent);
				newelem.children [i] = clone;
	
				//assign new scrollbar if saved
				if (origChild.listInfo != null && origChild.listInfo.elemwidth != 0) {
					// Children sharing one ListInfo also share one clone of it.
					ListInfo newListInfo;
					if (origListInfo2newListInfo.TryGetValue (origChild.listInfo, out newListInfo)) {
						clone.listInfo = newListInfo;
					} else {
						newListInfo = origChild.listInfo.Clone ();
						origListInfo2newListInfo.Add (origChild.listInfo, newListInfo);
						clone.listInfo = newListInfo;
					}
					orig2new.Add (origChild, clone);
				}
			}
			
			// remap scrollbar linkages
			foreach (ListInfo listInfo in origListInfo2newListInfo.Values) {
				listInfo.Remap (orig2new);
			}
		}
		return newelem;
	}

	/// <summary>
	/// ScriptableObjects are made through CreateInstance rather than by calling a constructor
	/// directly.
	/// </summary>
	public static UIElement GetNew () {
		return ScriptableObject.CreateInstance<UIElement> ();
	}

	public static void CreateDataTable (UIElement clone, UIElement elem) {
		UIElement.CreateDataTable (clone, elem, false);
	}
	
	/// <summary>
	/// One pair of empty tables is assigned to the clone and, with applyToChildren, to its whole
	/// subtree, which then shares it.
	/// </summary>
	public static void CreateDataTable (UIElement clone, UIElement elem, bool applyToChildren) {
		Dictionary<string, object> clonedata = new Dictionary<string, object> ();
		Dictionary<string, object> cloneSubToElem = new Dictionary<string, object> ();
		
		UIElement.SetData (clone, clonedata, cloneSubToElem, applyToChildren);
	}
	
	private static void SetData (UIElement parent, Dictionary<string, object> clonedata, Dictionary<string, object> cloneSubToElem, bool applyToChildren) {
		parent.data = clonedata;
		parent.subToElem = cloneSubToElem;
		if (applyToChildren && parent.children != null) {
			for (int i = 0; i < parent.children.Length; i++) {
				UIElement.SetData (parent.children [i], clonedata, cloneSubToElem, applyToChildren);
			}
		}
	}

	/// <summary>
	/// Transform position in Unity units, where y grows upward.
	/// </summary>
	public Vector3 GetWorldPos () {
		return this.transformCpnt.position;
	}

	/// <summary>
	/// Adds originalCoords offsets up the parent chain in element units (y downward); current
	/// position and scale are ignored.
	/// </summary>
	public Vector3 GetOriginalWorldPos () {
		Vector3 pos = new Vector3 (this.originalCoords.x, this.originalCoords.y, 0.0f);
		for (UIElement elem = this.parent; elem != null; elem = elem.parent) {
			pos.x += elem.originalCoords.x;
			pos.y += elem.originalCoords.y;
		}
		return pos;
	}

	/// <summary>
	/// Multiplies local scales up the chain, e.g. 2 on the element and 0.5 on its parent give 1.
	/// </summary>
	public void GetWorldScale (out float scalex, out float scaley) {
		scalex = this.scaleX;
		scaley = this.scaleY;
		for (UIElement elem = this.parent; elem != null; elem = elem.parent) {
			scalex *= elem.scaleX;
			scaley *= elem.scaleY;
		}
	}

	/// <summary>
	/// Nearest non-empty label starting at this element; empty string when none.
	/// </summary>
	private string GetLabel () {
		for (UIElement elem = this; elem != null; elem = elem.parent) {
			if (!string.IsNullOrEmpty (elem.label)) {
				return elem.label;
			}
		}
		return string.Empty;
	}
		
	public void SetEnableCallback (UIEnableCallback callback) {
		this.enableCallback = callback;
	}

	/// <summary>
	/// The wrapper handles only MouseUp, returning true so DoEvent stops bubbling; other events
	/// fall through. Each call makes a new delegate, so the duplicate check in AddCallback never
	/// matches it.
	/// </summary>
	public void AddClickCallback (UIClickCallback callback) {
		this.AddCallback (delegate (UIElement element, UIEvent ev) {
			if (ev == UIEvent.MouseUp) {
				callback (element);
				return true;
			}
			return false;
		});
	}

	/// <summary>
	/// Ignored on the dummy and for a delegate already present. On a list base, adding a callback
	/// refreshes the list, so the new callback immediately receives ListChanged for each visible
	/// item as it bubbles up from the items.
	/// </summary>
	public void AddCallback (UICallback callback) {
		if (this.isDummy) {
			return;
		}
		if (this.callbacks.Contains(callback)) {
			return;
		}
		this.callbacks.Add (callback);
		if (this.listInfo != null && this.listInfo.elemcount != 0) {
			UpdateList ();
		}
	}

	public void RemoveCallback (UICallback callback) {
		this.callbacks.Remove (callback);
	}

	/// <summary>
	/// The value is a fraction of a full turn, e.g. 0.25 becomes π/2 radians; barend keeps the
	/// fraction. Only pie sprites change, and the sub sprite loop reads eight slots.
	/// </summary>
	public void SetPieAngle (float angle) {
		this.barend = angle;
		if (this.sprite != null) {
			UIPieSprite pie = this.sprite as UIPieSprite;
			if (pie != null)
				pie.SetPieAngle (angle * (float)Math.PI * 2.0F);
		}
		if (this.subSprites != null) {
			for (int i = 0; i < 8; ++i) {
				if (this.subSprites [i] != null) {
					UIPieSprite pie = this.subSprites [i] as UIPieSprite;
					if (pie != null)
						pie.SetPieAngle (angle * (float)Math.PI * 2.0F);
				}
			}
		}
	}

	/// <summary>
	/// Adds a quarter turn, so offset 0 passes π/2 to the sprite; barstart keeps the fraction.
	/// </summary>
	public void SetPieAngleOffset (float angle) {
		this.barstart = angle;
		if (this.sprite != null) {
			UIPieSprite pie = this.sprite as UIPieSprite;
			if (pie != null)
				pie.SetAngleOffset (angle * (float)Math.PI * 2.0F + (float)Math.PI / 2.0f);
		}
		if (this.subSprites != null) {
			for (int i = 0; i < 8; ++i) {
				if (this.subSprites [i] != null) {
					UIPieSprite pie = this.subSprites [i] as UIPieSprite;
					if (pie != null)
						pie.SetAngleOffset (angle * (float)Math.PI * 2.0F + (float)Math.PI / 2.0f);
				}
			}
		}
	}

	public void SetPieOrientation (bool clockwise) {
		if (this.sprite != null) {
			UIPieSprite pie = this.sprite as UIPieSprite;
			if (pie != null)
				pie.SetOrientation(clockwise);
		}
		if (this.subSprites != null) {
			for (int i = 0; i < 8; ++i) {
				if (this.subSprites [i] != null) {
					UIPieSprite pie = this.subSprites [i] as UIPieSprite;
					if (pie != null)
						pie.SetOrientation(clockwise);
				}
			}
		}
	}

	/// <summary>
	/// Offsets are stored and pushed to any skewed sprites, which keep their current UV-offset
	/// setting.
	/// </summary>
	public void SetSkewOffset (float offsetTopLeft, float offsetBottomLeft, float offsetTopRight, float offsetBottomRight) {
		this.skewOffsetTopLeft = offsetTopLeft;
		this.skewOffsetBottomLeft = offsetBottomLeft;
		this.skewOffsetTopRight = offsetTopRight;
		this.skewOffsetBottomRight = offsetBottomRight;
		if (this.sprite != null) {
			UISkewedSprite skewed = this.sprite as UISkewedSprite;
			if (skewed != null)
				skewed.SetOffset (offsetTopLeft, offsetBottomLeft, offsetTopRight, offsetBottomRight, skewed.offsetUV);
		}
		if (this.subSprites != null) {
			for (int i = 0; i < 8; ++i) {
				if (this.subSprites [i] != null) {
					UISkewedSprite skewed = this.subSprites [i] as UISkewedSprite;
					if (skewed != null)
						skewed.SetOffset (offsetTopLeft, offsetBottomLeft, offsetTopRight, offsetBottomRight, skewed.offsetUV);
				}
			}
		}
	}

	/// <summary>
	/// Reaches text sprites among the main sprite, the eight sub sprites and the override sprite.
	/// </summary>
	public void SetAlign (TextAlignment align) {
		if (this.sprite != null) {
			UIBitmapTextSprite textSprite = this.sprite as UIBitmapTextSprite;
			if (textSprite != null) {
				textSprite.SetAlign (align);
			}
		}
		if (this.subSprites != null) {
			for (int i = 0; i < 8; ++i) {
				if (this.subSprites [i] != null) {
					UIBitmapTextSprite textSprite = this.subSprites [i] as UIBitmapTextSprite;
					if (textSprite != null) {
						textSprite.SetAlign (align);
					}
				}
			}
		}
		if (this.overrideSprite != null) {
			UIBitmapTextSprite textSprite = this.overrideSprite as UIBitmapTextSprite;
			if (textSprite != null) {
				textSprite.SetAlign (align);
			}
		}
	}

	public void SetTextAnchor (TextAnchor anchor) {
		if (this.sprite != null) {
			UIBitmapTextSprite textSprite = this.sprite as UIBitmapTextSprite;
			if (textSprite != null) {
				textSprite.SetAnchor (anchor);
			}
		}
		if (this.subSprites != null) {
			for (int i = 0; i < 8; ++i) {
				if (this.subSprites [i] != null) {
					UIBitmapTextSprite textSprite = this.subSprites [i] as UIBitmapTextSprite;
					if (textSprite != null) {
						textSprite.SetAnchor (anchor);
					}
				}
			}
		}
		if (this.overrideSprite != null) {
			UIBitmapTextSprite textSprite = this.overrideSprite as UIBitmapTextSprite;
			if (textSprite != null) {
				textSprite.SetAnchor (anchor);
			}
		}
	}

	/// <summary>
	/// Only the main sprite scrolls, inside a box of textw by texth.
	/// </summary>
	public void SetTextHorizontalScroll (bool enabled) {
		if (this.sprite != null) {
			UIBitmapTextSprite textSprite = this.sprite as UIBitmapTextSprite;
			if (textSprite != null) {
				textSprite.SetHorizontalScroll (enabled, 0, 0, this.textw, this.texth);
			}
		}
	}

	/// <summary>
	/// -1 means the last character of Text.
	/// </summary>
	private void SetTextScrollStartIndex (int charIndex, bool startFromRight) {
		UIBitmapTextSprite textSprite = this.sprite as UIBitmapTextSprite;
		if (textSprite != null) {
			if (charIndex == -1) {
				charIndex = this.Text.Length - 1;
			}
			textSprite.SetTextScrollStartIndex (charIndex, startFromRight);
		}
	}

	/// <summary>
	/// None when the element has no text sprite.
	/// </summary>
	public UiCharClippedSide IsCharClipped (int charIndex) {
		UIBitmapTextSprite textSprite = this.sprite as UIBitmapTextSprite;
		if (textSprite != null) {
			return textSprite.IsCharClipped (charIndex);
		}
		return UiCharClippedSide.None;
	}

	public void SetMaxWidth (float maxWidth) {
		this.SetMaxExtents (maxWidth, this.texth);
	}

	public void SetMaxHeight (float maxHeight) {
		this.SetMaxExtents (this.textw, maxHeight);
	}

	/// <summary>
	/// Stores the new extents and pushes them to every text sprite; SetMaxWidth and SetMaxHeight
	/// keep the other extent.
	/// </summary>
	public void SetMaxExtents (float maxWidth, float maxHeight) {
		this.textw = maxWidth;
		this.texth = maxHeight;
		if (this.sprite != null) {
			UIBitmapTextSprite textSprite = this.sprite as UIBitmapTextSprite;
			if (textSprite != null) {
				textSprite.SetMaxExtents (maxWidth, maxHeight);
			}
		}
		if (this.subSprites != null) {
			for (int i = 0; i < 8; ++i) {
				if (this.subSprites [i] != null) {
					UIBitmapTextSprite textSprite = this.subSprites [i] as UIBitmapTextSprite;
					if (textSprite != null) {
						textSprite.SetMaxExtents (maxWidth, maxHeight);
					}
				}
			}
		}
		if (this.overrideSprite != null) {
			UIBitmapTextSprite textSprite = this.overrideSprite as UIBitmapTextSprite;
			if (textSprite != null) {
				textSprite.SetMaxExtents (maxWidth, maxHeight);
			}
		}
	}

	/// <summary>
	/// Remembered across calls: the one-argument SetAnchor reuses the last choice, and
	/// AnchorInsideBounds passes it to GetAnchoredPosition.
	/// </summary>
	private bool keepAnchoredRelativePosition = true;

	public void SetAnchor (AnchorMode anchorMode) {
		this.SetAnchor (anchorMode, this.keepAnchoredRelativePosition);
	}

	/// <summary>
	/// All six anchor bits are cleared first so modes never combine. CenterX sets both left and
	/// right and CenterY both top and bottom, which ScaleAnchored reads as keeping the size and
	/// GetAnchoredPosition as keeping the centre's ratio. A mode not listed leaves no anchor bits,
	/// which those methods treat as centred.
	/// </summary>
	public void SetAnchor (AnchorMode anchorMode, bool keepRelativePosition) {
		this.keepAnchoredRelativePosition = keepRelativePosition;
		this.layerFlags &= ~(UIElement.LAYER_ANCHOR_TOP | UIElement.LAYER_ANCHOR_BOTTOM | UIElement.LAYER_ANCHOR_LEFT | UIElement.LAYER_ANCHOR_RIGHT
			| UIElement.LAYER_ANCHOR_ROOTCENTERX | UIElement.LAYER_ANCHOR_ROOTCENTERY);
		switch (anchorMode) {
		case AnchorMode.Top:
			this.layerFlags |= UIElement.LAYER_ANCHOR_TOP;
			break;
		case AnchorMode.Bottom:
			this.layerFlags |= UIElement.LAYER_ANCHOR_BOTTOM;
			break;
		case AnchorMode.Left:
			this.layerFlags |= UIElement.LAYER_ANCHOR_LEFT;
			break;
		case AnchorMode.Right:
			this.layerFlags |= UIElement.LAYER_ANCHOR_RIGHT;
			break;
		case AnchorMode.TopLeft:
			this.layerFlags |= UIElement.LAYER_ANCHOR_TOP | UIElement.LAYER_ANCHOR_LEFT;
			break;
		case AnchorMode.TopRight:
			this.layerFlags |= UIElement.LAYER_ANCHOR_TOP | UIElement.LAYER_ANCHOR_RIGHT;
			break;
		case AnchorMode.BottomLeft:
			this.layerFlags |= UIElement.LAYER_ANCHOR_BOTTOM | UIElement.LAYER_ANCHOR_LEFT;
			break;
		case AnchorMode.BottomRight:
			this.layerFlags |= UIElement.LAYER_ANCHOR_BOTTOM | UIElement.LAYER_ANCHOR_RIGHT;
			break;
		case AnchorMode.CenterX:
			this.layerFlags |= UIElement.LAYER_ANCHOR_LEFT | UIElement.LAYER_ANCHOR_RIGHT;
			break;
		case AnchorMode.CenterY:
			this.layerFlags |= UIElement.LAYER_ANCHOR_TOP | UIElement.LAYER_ANCHOR_BOTTOM;
			break;
		case AnchorMode.RootCenterX:
			this.layerFlags |= UIElement.LAYER_ANCHOR_ROOTCENTERX;
			break;
		case AnchorMode.RootCenterY:
			this.layerFlags |= UIElement.LAYER_ANCHOR_ROOTCENTERY;
			break;
		}
	}

	/// <summary>
	/// Default pivot offset depends on whether the text is boxed; SetRotation adds it to the
	/// sprite's centre.
	/// </summary>
	public void SetRotation (float angle) {
		Vector2 pivot;
		if (this.textw > 0f) {
			pivot = new Vector2 (this.w / 2f, -this.h / 2f);
		} else {
			pivot = new Vector2 (-this.w / 2f, this.h / 2f);
		}
		this.SetRotation (angle, pivot);
	}

	/// <summary>
	/// rotationAngle is stored in radians. The result rotates by angle about centre plus pivot,
	/// applied after the initial rotation about the centre, then UpdateTransforms pushes the
	/// combined matrix down the tree.
	/// </summary>
	public void SetRotation (float angle, Vector2 pivot) {
		this.rotationAngle = angle;
		Vector2 center;
		UISprite aSprite = this.GetFirstNonNullSprite();
		if (aSprite != null) {
			center = aSprite.GetCenter();
		} else {
			center = new Vector2 (this.w / 2f, -this.h / 2f);
		}
		pivot += center;
		Matrix4x4 initialTransform = this.GetRotationTransform (this.initialRotationAngle, center);
		Matrix4x4 rotationTransform = this.GetRotationTransform (angle, pivot);
		
		this.rotationMatrix = rotationTransform * initialTransform;
		this.UpdateTransforms ();
	}

	public void UpdateRotation () {
		this.SetRotation (rotationAngle);
	}

	/// <summary>
	/// Moves the pivot to the origin, rotates about z, then moves back; products apply right to
	/// left.
	/// </summary>
	private Matrix4x4 GetRotationTransform (float angle, Vector2 pivot) {
		Matrix4x4 transPivot = Matrix4x4.TRS (-pivot, Quaternion.identity, Vector3.one);
		Matrix4x4 rotation = Matrix4x4.TRS (Vector3.zero, Quaternion.Euler (0, 0, Mathf.Rad2Deg * angle), Vector3.one);
		Matrix4x4 transBack = Matrix4x4.TRS (pivot, Quaternion.identity, Vector3.one);
		Matrix4x4 result = transBack * rotation * transPivot;
		return result;
	}

	/// <summary>
	/// Local scale factors; SetScale writes them and GetWorldScale multiplies them up the chain.
	/// </summary>
	public float scaleX = 1.0F;
	public float scaleY = 1.0F;
	public void EnableWrapThenScale (bool enable) {
		if (this.isFont && this.sprite != null) {
			((UIBitmapTextSprite)this.sprite).EnableWrapThenScale (enable);
		}
	}

	/// <summary>
	/// Local rotation of this element; combinedParentTransform is the parent's combined matrix
	/// times this one, and that is what sprites receive.
	/// </summary>
	public Matrix4x4 rotationMatrix = Matrix4x4.identity;

	public Matrix4x4 combinedTransform = Matrix4x4.identity;

	public Matrix4x4 combinedParentTransform = Matrix4x4.identity;

	/// <summary>
	/// Children recompute after this element, so each reads its parent's freshly combined matrix.
	/// </summary>
	private void UpdateTransforms () {
		this.combinedTransform = this.rotationMatrix;

		this.combinedParentTransform = this.combinedTransform;
		if (this.parent != null) {
			this.combinedParentTransform = this.parent.combinedParentTransform * this.combinedParentTransform;
		}

		this.ApplyTransformToSprites ();

		if (this.children != null) {
			foreach (UIElement child in this.children) {
				child.UpdateTransforms ();
			}
		}
	}

	/// <summary>
	/// Applies the combined matrix to every sprite and reapplies any stored scroll clipping.
	/// </summary>
	public void ApplyTransformToSprites () {
		if (this.sprite != null) {
			this.sprite.ApplyTransform(this.combinedParentTransform);
		}
		if (this.subSprites != null) {
			for (int i = 0; i < 8; i++) {
				if (this.subSprites[i] != null) {
					this.subSprites[i].ApplyTransform(this.combinedParentTransform);
				}
			}
		}
		if (this.overrideSprite != null) {
			this.overrideSprite.ApplyTransform(this.combinedParentTransform);
		}
		this.UpdateScrollPosition ();
	}

	/// <summary>
	/// Preference order: main sprite, first non-null sub sprite, then override sprite.
	/// </summary>
	private UISprite GetFirstNonNullSprite() {
		if (this.sprite != null) {
			return this.sprite;
		}
		if (this.subSprites != null) {
			for (int i = 0; i < 8; i++) {
				if (this.subSprites[i] != null) {
					return this.subSprites[i];
				}
			}
		}
		if (this.overrideSprite != null) {
			return this.overrideSprite;
		}
		return null;
	}

	public void UnwrapPie (float startvalue, float endvalue, float delay, float duration) {
		this.UnwrapPie (startvalue, endvalue, delay, duration, UiAnimActivationType.Immediate, false);
	}

	/// <summary>
	/// Ignored unless the element is a pie. Sets start and end fractions, delay and duration in the
	/// slot for the activation type, resets the timer and uses a linear curve.
	/// </summary>
	private void UnwrapPie (float startvalue, float endvalue, float delay, float duration, UiAnimActivationType activationType, bool disableOnEnd) {
		if (!this.isPie) {
			return;
		}
		AnimInfo_Single anim = this.pieAnims [(int)activationType];
		anim.isActive = true;
		if (activationType != UiAnimActivationType.Immediate) {
			anim.isActive = false;
		}
		anim.from = startvalue;
		anim.to = endvalue;
		anim.delay = delay;
		anim.loaded = true;
		anim.time = duration;
		anim.timer = 0;
		anim.isActive = true;
		anim.curve = TimeCurve.Linear;
		anim.disableOnEnd = disableOnEnd;
	}

	public void ScaleTo (float uniformScale, float delay, float duration) {
		this.ScaleTo (uniformScale, uniformScale, delay, duration, TimeCurve.Linear);
	}

	public void ScaleTo (float scaleX, float scaleY, float delay, float duration, TimeCurve curve) {
		this.ScaleTo (scaleX, scaleY, delay, duration, curve, UiAnimActivationType.Immediate, false);
	}

	/// <summary>
	/// Animates from the current local scale to the target; isScaling is raised at once only for
	/// immediate animations.
	/// </summary>
	private void ScaleTo (float scaleX, float scaleY, float delay, float duration, TimeCurve curve, UiAnimActivationType activationType, bool disableOnEnd) {
		AnimInfo_Array anim = this.scaleAnims [(int)activationType];
		anim.isActive = false;
		if (activationType == UiAnimActivationType.Immediate) {
			anim.isActive = true;
			this.isScaling = true;
		}
		
		anim.from = new float[] {this.scaleX, this.scaleY};
		anim.to = new float[] {scaleX, scaleY};
		
		anim.delay = delay;
		anim.time = duration;
		anim.timer = 0.0f;
		anim.loaded = true;
		anim.isActive = true;
		anim.curve = curve;
		anim.disableOnEnd = disableOnEnd;
	}
		
	/// <summary>
	/// Cleared by DoAnimation when a scale animation reaches its end.
	/// </summary>
	private bool isScaling = false;
	public bool IsScaling () {
		return this.isScaling;
	}

	public void SetFade (bool fadeOut, float delay, float fadeDuration) {
		this.SetFade (fadeOut, delay, fadeDuration, UiAnimActivationType.Immediate, false);
	}

	/// <summary>
	/// With zero delay and zero duration the subtree's alpha jumps straight to 0 or 1. Otherwise
	/// the slot's timer is rescaled so visible progress carries over; with a linear time factor,
	/// reversing a fade-out with delay 0 and time 1 at timer 0.3 (alpha 0.7) into a 2-second
	/// fade-in gives timer 1.4, which is 70% into the fade-in, still alpha 0.7.
	/// </summary>
	private void SetFade (bool fadeOut, float delay, float fadeDuration, UiAnimActivationType activationType, bool disableOnEnd) {
		if (delay == 0f && fadeDuration == 0) {
			// instant change
			if (fadeOut) {
				this.SetAlphaRecursively (0.0f);
			} else {
				this.SetAlphaRecursively (1.0f);
			}
			return;
		}
		
		AnimInfo_Single anim = this.fadeAnims [(int)activationType];
		anim.isActive = true;
		anim.loaded = true;
		if (activationType != UiAnimActivationType.Immediate) {
			anim.isActive = false;
		}
		// Direction of the fade already stored, judged by from being above to.
		bool fadingOut = anim.from > anim.to;
		
		// When keeping the same direction instead, progress keeps its proportion, e.g. timer 0.3
		// of 1 second with a new 2-second duration becomes 0.6; a finished fade restarts from
		// timer 0.
		if (fadingOut != fadeOut) {
			// was fading in/out, now fading out/in			
			if (anim.timer < anim.delay) {
				// prior to fading, cut unplayed time
				anim.timer = (1.0f - anim.timer / anim.delay) * delay;
			} else if (anim.timer < anim.time + anim.delay) {
				// fading
				anim.timer = delay + (1.0f - (anim.timer - anim.delay) / anim.time) * fadeDuration;
			} else {
				// finished fading
				anim.timer = 0;
			}
			anim.time = fadeDuration;		
			anim.delay = delay;
		} else {
			// same action, but changing duration
			if (anim.timer < anim.delay) {
				// prior to fading, adjust played time
				anim.timer = anim.timer / anim.delay * delay;
			} else if (anim.timer < anim.time + anim.delay) {
				// fading, adjust played time
				anim.timer = delay + (anim.timer - anim.delay) / anim.time * fadeDuration;
			} else {
				// finished fading
				anim.timer = 0;
			}
			anim.time = fadeDuration;		
			anim.delay = delay;
		}
		if (fadeOut) {
			anim.from = 1.0f;
			anim.to = 0.0f;
		} else {
			anim.from = 0.0f;
			anim.to = 1.0f;
		}
		anim.disableOnEnd = disableOnEnd;
	}

	/// <summary>
	/// Does nothing when both values are unchanged. Marks the element as a bar; pies turn start
	/// into an angle offset and the length into the angle, while other elements clip their sprite,
	/// plus all eight button sub sprites, to the fraction range.
	/// </summary>
	public void SetBarValue (float startvalue, float endvalue) {
		if (startvalue == this.barstart && endvalue == this.barend) {
			return;
		}
		
		this.isBar = true;
		this.barstart = startvalue;
		this.barend = endvalue;
		if (this.isPie) {
			this.SetPieAngleOffset (this.barstart);
			this.SetPieAngle (this.barend - this.barstart);
		} else {
			if (this.sprite != null) {
				this.sprite.SetBarLimits (startvalue, endvalue);
			}
			if (this.isButton) {
				for (int i = 0; i < 8; i++) {
					if (this.subSprites [i] != null) {
						this.subSprites [i].SetBarLimits (startvalue, endvalue);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Does nothing without a sprite. The first call converts a plain image sprite into a skewed
	/// one and rescales to rebuild its geometry; later calls only change the offsets.
	/// </summary>
	public void SetSkew (float ulOffset, float blOffset, float urOffset, float brOffset, bool offsetUVs) {
		if (this.sprite != null) {
			this.skewOffsetTopLeft = ulOffset;
			this.skewOffsetBottomLeft = blOffset;
			this.skewOffsetTopRight = urOffset;
			this.skewOffsetBottomRight = brOffset;
			if (this.sprite.GetType () != typeof(UISkewedSprite)) {
				this.sprite = ((UIImageSprite)this.sprite).MakeSkewed (ulOffset, blOffset, urOffset, brOffset, offsetUVs);
				this.isSkew = true;
				this.UpdateScale ();
			} else {
				((UISkewedSprite)this.sprite).SetOffset (ulOffset, blOffset, urOffset, brOffset, offsetUVs);
			}
		}
	}

	/// <summary>
	/// Clip edges last applied; UpdateScrollPosition reapplies them after transforms change.
	/// </summary>
	internal float scrollTopPos;
	internal float scrollBotPos;
	internal float scrollLeftPos;
	internal float scrollRightPos;
	
	public void SetScrollPosition (float topPos, float botPos) {
		this.SetScrollPosition (topPos, botPos, 0.0f, 0.0f);
	}
	
	/// <summary>
	/// Clip edges are world units. For bars the horizontal edges become the filled part, e.g. world
	/// x 100, sprite width 200 and bar 0.25 to 0.75 give 150 to 250, then narrowed to
	/// leftPos..rightPos when those differ. For non-bars the invisible flag passed to ClipSprite is
	/// true whenever left equals right, including the two-argument overload where both are 0.
	/// Children receive the same edges.
	/// </summary>
	public void SetScrollPosition (float topPos, float botPos, float leftPos, float rightPos) {
		this.scrollTopPos = topPos;
		this.scrollBotPos = botPos;
		this.scrollLeftPos = leftPos;
		this.scrollRightPos = rightPos;
		Vector3 position = this.GetWorldPos ();
		position.x += this.visOffset [0];
		position.y += this.visOffset [1];
		
		float newleft = leftPos;
		float newright = rightPos;
		if (this.isBar) {
			newleft = position.x + this.barstart * this.sprite.spriteSize.x;
			newright = position.x + this.barend * this.sprite.spriteSize.x;
			if (leftPos != rightPos) {
				if (newleft < leftPos) {
					newleft = leftPos;
				}
				if (newright > rightPos) {
					newright = rightPos;
				}
			}
		}
		
		bool invisible = !this.isBar && newleft == newright;
		if (this.sprite != null) {
			this.sprite.ClipSprite (topPos, botPos, newleft, newright, invisible);
		}
		if (this.overrideSprite != null) {
			this.overrideSprite.ClipSprite (topPos, botPos, newleft, newright, invisible);
		}
		if (this.subSprites != null) {
			foreach (UISprite subSprite in this.subSprites) {
				if (subSprite == null) {
					continue;
				}
				subSprite.ClipSprite (topPos, botPos, newleft, newright, invisible);
			}
		}
		if (this.children != null) {
			foreach (UIElement child in this.children) {
				child.SetScrollPosition (topPos, botPos, leftPos, rightPos);
			}
		}
	}
	
	/// <summary>
	/// Reapplies clipping only when a non-empty vertical or horizontal range was stored.
	/// </summary>
	private void UpdateScrollPosition () {
		if (this.scrollBotPos != this.scrollTopPos || this.scrollLeftPos != this.scrollRightPos) {
			this.SetScrollPosition (this.scrollTopPos, this.scrollBotPos, this.scrollLeftPos, this.scrollRightPos);
		}
	}

	/// <summary>
	/// The OnEnable and OnDisable helpers store an animation in the slot of that activation type;
	/// SetEnabledAnimations arms it when the element is later enabled or disabled.
	/// </summary>
	public void OnEnableAnimScale (float scaleX, float scaleY, float delay, float duration, TimeCurve curve) {
		this.ScaleTo (scaleX, scaleY, delay, duration, curve, UiAnimActivationType.OnEnable, false);
	}

	public void OnDisableAnimScale (float scaleX, float scaleY, float delay, float duration, TimeCurve curve, bool disableOnEnd) {
		this.ScaleTo (scaleX, scaleY, delay, duration, curve, UiAnimActivationType.OnDisable, disableOnEnd);
	}

	public void OnEnableAnimPie (float startvalue, float endvalue, float delay, float duration) {
		this.UnwrapPie (startvalue, endvalue, delay, duration, UiAnimActivationType.OnEnable, false);
	}

	public void OnDisableAnimPie (float startvalue, float endvalue, float delay, float duration, bool disableOnEnd) {
		this.UnwrapPie (startvalue, endvalue, delay, duration, UiAnimActivationType.OnDisable, disableOnEnd);
	}

	public void OnEnableFade (bool fadeOut, float delay, float duration) {
		this.SetFade (fadeOut, delay, duration, UiAnimActivationType.OnEnable, false);
	}

	public void OnDisableFade (bool fadeOut, float delay, float duration, bool disableOnEnd) {
		this.SetFade (fadeOut, delay, duration, UiAnimActivationType.OnDisable, disableOnEnd);
	}

	public void OnEnableAnimTexture (float delay, float duration, bool reverse) {
		this.PlayTextureAnimation (delay, duration, reverse, this.loopTexAnim, UiAnimActivationType.OnEnable, false);
	}

	/// <summary>
	/// Disable texture animations always request disabling when they end.
	/// </summary>
	public void OnDisableAnimTexture (float delay, float duration, bool reverse) {
		this.PlayTextureAnimation (delay, duration, reverse, this.loopTexAnim, UiAnimActivationType.OnDisable, true);
	}

	public void OnEnableAnimMove (int pos, float time, float delay, TimeCurve curve) {
		this.AnimToPosition (pos, time, curve, delay, UiAnimActivationType.OnEnable, false);
	}

	public void OnEnableAnimMove (Vector2 pos, float time, float delay, TimeCurve curve) {
		this.AnimToPosition (pos, time, curve, delay, UiAnimActivationType.OnEnable, false);
	}

	public void OnEnableAnimMove (Rect pos, float time, float delay, TimeCurve curve) {
		this.AnimToPosition (pos, time, curve, delay, UiAnimActivationType.OnEnable, false);
	}

	public void OnDisableAnimMove (int pos, float time, float delay, TimeCurve curve, bool disableOnEnd) {
		this.AnimToPosition (pos, time, curve, delay, UiAnimActivationType.OnDisable, disableOnEnd);
	}

	public void OnDisableAnimMove (Vector2 pos, float time, float delay, TimeCurve curve, bool disableOnEnd) {
		this.AnimToPosition (pos, time, curve, delay, UiAnimActivationType.OnDisable, disableOnEnd);
	}

	public void OnDisableAnimMove (Rect pos, float time, float delay, TimeCurve curve, bool disableOnEnd) {
		this.AnimToPosition (pos, time, curve, delay, UiAnimActivationType.OnDisable, disableOnEnd);
	}

	/// <summary>
	/// The Remove helpers clear timing and mark the slot as not loaded.
	/// </summary>
	public void RemoveMoveAnim (UiAnimActivationType type) {
		this.moveAnims [(int)type].ClearTimes ();
		this.moveAnims [(int)type].loaded = false;
	}

	public void RemovePieAnim (UiAnimActivationType type) {
		this.pieAnims [(int)type].ClearTimes ();
		this.pieAnims [(int)type].loaded = false;
	}

	public void RemoveScaleAnim (UiAnimActivationType type) {
		this.scaleAnims [(int)type].ClearTimes ();
		this.scaleAnims [(int)type].loaded = false;
	}

	public void RemoveFadeAnim (UiAnimActivationType type) {
		this.fadeAnims [(int)type].ClearTimes ();
		this.fadeAnims [(int)type].loaded = false;
	}

	public void RemoveTexAnim (UiAnimActivationType type) {
		this.texAnims [(int)type].ClearTimes ();
		this.texAnims [(int)type].loaded = false;
	}

	public void PlayTextureAnimation (float delay, float duration, bool reverse) {
		this.PlayTextureAnimation (delay, duration, reverse, this.loopTexAnim, UiAnimActivationType.Immediate, false);
	}

	public void PlayTextureAnimation (float delay, float duration, bool reverse, bool loop) {
		this.PlayTextureAnimation (delay, duration, reverse, loop, UiAnimActivationType.Immediate, false);
	}

	/// <summary>
	/// Plays 0 to 1, or 1 to 0 when reversed, over the frame timeline; DoAnimation turns the
	/// fraction into a frame through frameTimes.
	/// </summary>
	private void PlayTextureAnimation (float delay, float duration, bool reverse, bool loop, UiAnimActivationType activationType, bool disableOnEnd) {
		AnimInfo_Single anim = this.texAnims [(int)activationType];
		anim.isActive = true;
		anim.loaded = true;
		if (activationType != UiAnimActivationType.Immediate) {
			anim.isActive = false;
		}
		
		anim.loop = loop;
		anim.disableOnEnd = disableOnEnd;
		anim.delay = delay;
		anim.time = duration;
		anim.timer = 0;
		if (reverse) {
			anim.from = 1.0f;
			anim.to = 0.0f;
		} else {
			anim.from = 0.0f;
			anim.to = 1.0f;
		}
	}

	public void PlayExistingAnim (UiAnimType type) {
		this.PlayExistingAnim (type, UiAnimActivationType.Immediate);
	}

	/// <summary>
	/// Restarts a stored animation and returns its duration without the delay, or 0 for a type not
	/// listed.
	/// </summary>
	public float PlayExistingAnim (UiAnimType type, UiAnimActivationType activationType) {
		int index = (int)activationType;
		switch (type) {
		case UiAnimType.Fade:
			if (this.fadeAnims [index] != null) {
				this.fadeAnims [index].timer = 0;
				this.fadeAnims [index].isActive = true;
				return this.fadeAnims [index].time;
			}
			break;
		case UiAnimType.Move:
			if (this.moveAnims [index] != null) {
				this.moveAnims [index].timer = 0;
				this.moveAnims [index].isActive = true;
				return this.moveAnims [index].time;
			}
			break;
		case UiAnimType.Scale:
			if (this.scaleAnims [index] != null) {
				this.scaleAnims [index].timer = 0;
				this.scaleAnims [index].isActive = true;
				return this.scaleAnims [index].time;
			}
			break;
		case UiAnimType.Texture:
			if (this.texAnims [index] != null) {
				this.texAnims [index].timer = 0;
				this.texAnims [index].isActive = true;
				return this.texAnims [index].time;
			}
			break;
		case UiAnimType.UnwrapPie:
			if (this.pieAnims [index] != null) {
				this.pieAnims [index].timer = 0;
				this.pieAnims [index].isActive = true;
				return this.pieAnims [index].time;
			}
			break;
		}
		return 0;
	}

	/// <summary>
	/// Single-value kinds are converted from the array form; move and scale data are copied, so
	/// later edits to animData do not reach the element.
	/// </summary>
	public void SetAnimation (UiAnimType type, UiAnimActivationType activationType, AnimInfo_Array animData) {
		int index = (int)activationType;
		switch (type) {
		case UiAnimType.Fade:
			this.fadeAnims [index] = AnimInfo.FromAnimInfoArray (animData) as AnimInfo_Single;
			break;
		case UiAnimType.Move:
			this.moveAnims [index] = AnimInfo.CloneAnim (animData) as AnimInfo_Array;
			break;
		case UiAnimType.Scale:
			this.scaleAnims [index] = AnimInfo.CloneAnim (animData) as AnimInfo_Array;
			break;
		case UiAnimType.Texture:
			this.texAnims [index] = AnimInfo.FromAnimInfoArray (animData) as AnimInfo_Single;
			break;
		case UiAnimType.UnwrapPie:
			this.pieAnims [index] = AnimInfo.FromAnimInfoArray (animData) as AnimInfo_Single;
			break;
		}
	}

	/// <summary>
	/// Returns a copy or converted form, or null when the slot is empty.
	/// </summary>
	public AnimInfo_Array GetAnimation (UiAnimType type, UiAnimActivationType activationType) {
		int index = (int)activationType;
		switch (type) {
		case UiAnimType.Fade:
			if (this.fadeAnims [index] != null) {
				return AnimInfo.ToAnimInfoArray (this.fadeAnims [index]);
			}
			break;
		case UiAnimType.Move:
			if (this.moveAnims [index] != null) {
				return AnimInfo.CloneAnim (this.moveAnims [index]) as AnimInfo_Array;
			}
			break;
		case UiAnimType.Scale:
			if (this.scaleAnims [index] != null) {
				return AnimInfo.CloneAnim (this.scaleAnims [index]) as AnimInfo_Array;
			}
			break;
		case UiAnimType.Texture:
			if (this.texAnims [index] != null) {
				return AnimInfo.ToAnimInfoArray (this.texAnims [index]);
			}
			break;
		case UiAnimType.UnwrapPie:
			if (this.pieAnims [index] != null) {
				return AnimInfo.ToAnimInfoArray (this.pieAnims [index]);
			}
			break;
		}
		return null;
	}

	public void AnimToPosition (int pos, float time, TimeCurve curve) {
		this.AnimToPosition (pos, time, curve, 0, UiAnimActivationType.Immediate, false);
	}

	public void AnimToPosition (int pos, float time, TimeCurve curve, float delay) {
		this.AnimToPosition (pos, time, curve, delay, UiAnimActivationType.Immediate, false);
	}

	/// <summary>
	/// Offscreen targets: left puts x at minus the width, right puts x at Screen.width, top puts y
	/// at minus the height, bottom puts y at Screen.height, with sizes taken from the current
	/// target rect. Zero or more indexes positions; 0 without saved positions means originalCoords,
	/// and any other out-of-range index only logs.
	/// </summary>
	private void AnimToPosition (int pos, float time, TimeCurve curve, float delay, UiAnimActivationType activationType, bool disableOnEnd) {
		AnimInfo_Array anim = this.moveAnims [(int)activationType];
		Rect actualPos;
		switch (pos) {
		case UIElement.ANIM_OFFSCREEN_LEFT:
			actualPos = new Rect (anim.to [0], anim.to [1], anim.to [2], anim.to [3]);
			if (this.parent != null) {
				actualPos.x -= this.parent.GetWorldPos ().x;
			}
			actualPos.x = 0 - actualPos.width;
			break;
		case UIElement.ANIM_OFFSCREEN_RIGHT:
			actualPos = new Rect (anim.to [0], anim.to [1], anim.to [2], anim.to [3]);
			if (this.parent != null) {
				actualPos.x -= this.parent.GetWorldPos ().x;
			}
			actualPos.x = Screen.width;
			break;
		case UIElement.ANIM_OFFSCREEN_TOP:
			actualPos = new Rect (anim.to [0], anim.to [1], anim.to [2], anim.to [3]);
			if (this.parent != null) {
				actualPos.x -= this.parent.GetWorldPos ().x;
			}
			actualPos.y = 0 - actualPos.height;
			break;
		case UIElement.ANIM_OFFSCREEN_BOTTOM:
			actualPos = new Rect (anim.to [0], anim.to [1], anim.to [2], anim.to [3]);
			if (this.parent != null) {
				actualPos.y -= this.parent.GetWorldPos ().y;
			}
			actualPos.y = Screen.height;
			break;
		default:
			if (this.positions == null) {
				if (pos == 0) {
					actualPos = this.originalCoords;
				} else {
					Util.DebugLog ("Element " + this.name + " has no positions to animate to.");
					return;
				}
			} else {
				if (pos >= this.positions.Length) {
					Util.DebugLog ("Element " + this.name + " has only " + this.positions.Length + " positions; " + pos + " is out of range.");
					return;
				} else {
					actualPos = new Rect (this.positions [pos] [0], this.positions [pos] [1], this.positions [pos] [2], this.positions [pos] [3]);
				}
			}
			break;
		}
		this.AnimToPosition (actualPos, time, curve, delay, activationType, disableOnEnd);
	}

	public void AnimToPosition (Vector2 pos, float time, TimeCurve curve) {
		this.AnimToPosition (pos, time, curve, 0, UiAnimActivationType.Immediate, false);
	}

	public void AnimToPosition (Vector2 pos, float time, TimeCurve curve, float delay) {
		this.AnimToPosition (pos, time, curve, delay, UiAnimActivationType.Immediate, false);
	}

	/// <summary>
	/// Keeps the size of the first saved position, or the current w and h when none exist.
	/// </summary>
	private void AnimToPosition (Vector2 pos, float time, TimeCurve curve, float delay, UiAnimActivationType activationType, bool disableOnEnd) {
		Rect actualPos;
		if (this.positions != null) {
			actualPos = new Rect (pos.x, pos.y, this.positions [0] [2], this.positions [0] [3]);
		} else {
			actualPos = new Rect (pos.x, pos.y, this.w, this.h);
		}
		this.AnimToPosition (actualPos, time, curve, delay, activationType, disableOnEnd);
	}

	public void AnimToPosition (Rect pos, float time, TimeCurve curve) {
		this.AnimToPosition (pos, time, curve, 0, UiAnimActivationType.Immediate, false);
	}

	public void AnimToPosition (Rect pos, float time, TimeCurve curve, float delay) {
		this.AnimToPosition (pos, time, curve, delay, UiAnimActivationType.Immediate, false);
	}

	/// <summary>
	/// Four cases. Zero time jumps immediately. A target equal to the current start reverses: the
	/// timer is set so eased progress lines up, e.g. linear at 25% becomes 75% of the new run. A
	/// target equal to the current end keeps eased progress under the new curve and duration.
	/// Anything else starts fresh from the old end at timer 0.
	/// </summary>
	private void AnimToPosition (Rect pos, float time, TimeCurve curve, float delay, UiAnimActivationType activationType, bool disableOnEnd) {
		AnimInfo_Array anim = this.moveAnims [(int)activationType];
		anim.isActive = true;
		anim.loaded = true;
		if (activationType != UiAnimActivationType.Immediate) {
			anim.isActive = false;
		}
		
		anim.disableOnEnd = disableOnEnd;
		
		Rect currentPos = new Rect (anim.from [0], anim.from [1], anim.from [2], anim.from [3]);
		Rect finalPos = new Rect (anim.to [0], anim.to [1], anim.to [2], anim.to [3]);
		if (time == 0) {			// Instant change
			anim.time = 0;
			anim.timer = 0;
			anim.delay = 0;
			anim.to = new float[] {pos.x, pos.y, pos.width, pos.height};
			anim.from = new float[] {pos.x, pos.y, pos.width, pos.height};
			this.SetPosition (this.TransformToWorld (pos.x, pos.y));
		} else if (pos == currentPos) {
			anim.from = anim.to;
			anim.to = new float[] {pos.x, pos.y, pos.width, pos.height};
			float timePct;
			if (anim.time < anim.delay) {
				timePct = 0;
			} else {
				timePct = (anim.timer - anim.delay) / anim.time;
			}
			timePct = Mathf.Min (timePct, 1.0f);
			
			float pctThroughCurve = Util.Curve (timePct, anim.curve);
			float newTimePct = Util.CurveInverse ((1 - pctThroughCurve), curve);
			anim.time = time;
			anim.timer = newTimePct * time;
			anim.delay = delay;
			anim.curve = curve;
		} else if (pos == finalPos) {
			float timePct;
			if (anim.time < anim.delay) {
				timePct = 0;
			} else {
				timePct = (anim.timer - anim.delay) / anim.time;
			}
			timePct = Mathf.Min (timePct, 1.0f);
			
			float pctThroughCurve = Util.Curve (timePct, anim.curve);
			float newTimePct = Util.CurveInverse ((pctThroughCurve), curve);
			anim.time = time;
			anim.timer = newTimePct * time;
			anim.delay = delay;
			anim.curve = curve;
		} else {
			anim.from = anim.to;
			anim.to = new float[] {pos.x, pos.y, pos.width, pos.height};
			anim.time = time;
			anim.timer = 0;
			anim.delay = delay;
			anim.curve = curve;
		}
	}

	/// <summary>
	/// Uses fade slot 0: the previous fade duration becomes the delay, then alpha runs 1 to 0 over
	/// fadeTime, e.g. a previous time of 2 and fadeTime 0.5 start fading after 2 seconds.
	/// disableWhenFinished decides whether the finished fade disables the element.
	/// </summary>
	public void AnimateThenHide (float fadeTime, bool disableWhenFinished) {
		fadeAnims [0].delay = fadeAnims [0].time;
		fadeAnims [0].time = fadeTime;
		fadeAnims [0].timer = 0;
		fadeAnims [0].from = 1;
		fadeAnims [0].to = 0;
		fadeAnims [0].isActive = true;
		fadeAnims [0].loaded = true;
		this.disableAfterFade = disableWhenFinished;
	}

	/// <summary>
	/// Disarms the first four slots of every kind in the whole subtree; timers are left as they
	/// are.
	/// </summary>
	public void DeactivateAllAnimations () {
		const int numTypes = 4;
		for (int i = 0; i < numTypes; i++) {
			this.fadeAnims [i].isActive = false;
			this.moveAnims [i].isActive = false;
			this.scaleAnims [i].isActive = false;
			this.pieAnims [i].isActive = false;
			this.texAnims [i].isActive = false;
		}
		if (this.children != null) {
			for (int i = 0; i < this.children.Length; i++) {
				this.children [i].DeactivateAllAnimations ();
			}
		}
	}

	/// <summary>
	/// Bubbles from this element to the root, giving every callback this element as the source. The
	/// first callback returning true ends the walk and skips default events. Callbacks on disabled
	/// elements are skipped except for ListChanged; when none handles the event, this element's
	/// default events run.
	/// </summary>
	public bool DoEvent (UIEvent ev) {
		for (UIElement elem = this; elem != null; elem = elem.parent) {
			if (!elem.disabled || ev == UIEvent.ListChanged) {
				for (int i = 0; i < elem.callbacks.Count; i++) {
					UICallback cb = elem.callbacks [i];
					bool handled = cb (this, ev);
					if (handled) {
						return true;
					}
				}
			}
		}
		this.TriggerDefaultEvents (ev);
		return false;
	}

	/// <summary>
	/// Coordinates are relative to the parent and shifted by this element's position for children,
	/// which are tested from last to first. Disabled elements and their subtrees are skipped. Text
	/// fields hit on their text box; with buttonOnly, elements that are not buttons, scrollbars,
	/// interactive or tooltip holders are not returned, though their children still are.
	/// </summary>
	public UIElement GetAt (int screenx, int screeny, bool buttonOnly = true) {
		if (!this.enabled || this.disabled) {
			return null;
		}

		if (this.children != null) {
			for (int i = children.Length - 1; i >= 0; i--) {
				UIElement res = this.children [i].GetAt (screenx - x, screeny - y, buttonOnly);
				if (res != null) {
					return res;
				}
			}
		}

		if (this.isTextField) {
			Rect textRect = new Rect (this.rect.xMin, this.rect.yMin, this.textw, this.texth);
			if (textRect.Contains (new Vector2 ((float)screenx, (float)screeny))) {
				return this;
			}
		} else if (this.rect.Contains (new Vector2 ((float)screenx, (float)screeny))) {
			if (buttonOnly) {
				if (this.isButton || this.isScrollbar || this.isInteractive || !string.IsNullOrEmpty (this.tooltipText)) {
					return this;
				}
			} else {
				return this;
			}
		}
		
		return null;
	}

	public UIElement this[string getname] {
		get {
			return this.GetNamed (getname, true);
		}
	}

	/// <summary>
	/// One scratch list shared by every GetNamed call so searches reuse storage instead of
	/// allocating.
	/// </summary>
	static List<UIElement> searchStack = new List<UIElement> ();
	/// <summary>
	/// This element's own name is compared ignoring case, descendants with exact equality. Children
	/// are queued in reverse and read in queue order, so the search is breadth-first: the
	/// shallowest match wins, and at equal depth later siblings are met first. A miss returns
	/// UIElement.dummy, never null, warning only when asked.
	/// </summary>
	public UIElement GetNamed (string getname, bool warnOnMissing = false) {
		if (string.Compare (this.name, getname, true) == 0) {
			return this;
		}

		int searchIndex = -1;
		int lastHighestSearchIndex = 0;

		UIElement elem = this;
		while (elem != null && searchIndex < lastHighestSearchIndex) {
			if (elem.name == getname) {
				return elem;
			}

			if (elem.children != null) {
				int numChildren = elem.children.Length;
				for (int i = numChildren - 1; i >= 0; --i) {
					if (lastHighestSearchIndex < searchStack.Count) {
						searchStack [lastHighestSearchIndex++] = elem.children [i];
					} else {
						++lastHighestSearchIndex;
						searchStack.Add (elem.children [i]);
					}
				}
			}

			++searchIndex;
			if (searchIndex < lastHighestSearchIndex) {
				elem = searchStack [searchIndex];
			} else {
				elem = null;
			}
		}
		if (elem == null) {
			if (UIElement.DEBUG_MISSING_THINGS && warnOnMissing) {
				Util.DebugLogWarning ("couldn't find " + getname + " in UI element " + this.name);
			}
			return UIElement.dummy;
		}
		return elem;
	}
	
	/// <summary>
	/// After checking this element, searches the entire tree from the root depth-first; null when
	/// no id matches.
	/// </summary>
	public UIElement FindByID (int elementId) {
		if (this.id == elementId) {
			return this;
		}
		Stack<UIElement> searchStack = new Stack<UIElement> ();
		searchStack.Push (this.root);
		while (searchStack.Count != 0) {
			UIElement elem = searchStack.Pop ();
			if (elem.id == elementId) {
				return elem;
			}
			if (elem.children != null) {
				for (int i = 0; i < elem.children.Length; i++) {
					searchStack.Push (elem.children [i]);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Searches only this subtree; every element whose id is in the array is returned, in traversal
	/// order.
	/// </summary>
	public UIElement[] FindByIDs (int[] elementIds) {
		List<UIElement> result = new List<UIElement> ();
		Stack<UIElement> searchStack = new Stack<UIElement> ();
		searchStack.Push (this);
		while (searchStack.Count != 0) {
			UIElement elem = searchStack.Pop ();
			if (Array.IndexOf (elementIds, elem.id) != -1) {
				result.Add (elem);
			}
			if (elem.children != null) {
				for (int i = 0; i < elem.children.Length; i++) {
					searchStack.Push (elem.children [i]);
				}
			}
		}
		return result.ToArray ();
	}

	/// <summary>
	/// Counts the element itself as an ancestor.
	/// </summary>
	public bool HasAncestor (UIElement e) {
		for (UIElement elem = this; elem != null; elem = elem.parent) {
			if (elem == e) {
				return true;
			}
		}
		return false;
	}
	
	public UIElement root {
		get {
			UIElement elem = this;
			while (elem.parent != null) {
				elem = elem.parent;
			}
			return elem;
		}
	}

	/// <summary>
	/// Works out how far each of the four edges moved, e.g. old bounds (0,0,100,100) and new
	/// (0,0,120,100) move the right edge by 20. Per axis a child anchored on both sides shifts with
	/// the near edge and grows with the far one, one anchored on a single side follows that side,
	/// and an unanchored child moves half of each, here 10. The child's new bounds start from this
	/// element's new bounds plus that adjustment; then this element's rect and text origin shift by
	/// its own bounds change.
	/// </summary>
	public void SetBounds (Rect newboundsrect) {
		float xadjust = newboundsrect.x - this.boundsrect.x;
		float xadjustw = newboundsrect.xMax - this.boundsrect.xMax;
		float yadjust = newboundsrect.y - this.boundsrect.y;
		float yadjusth = newboundsrect.yMax - this.boundsrect.yMax;
		
		// move child UI elements that are anchored to this element's bounds
		if (this.children != null) {
			foreach (UIElement elem in this.children) {
				float childxadjust = 0;
				float childyadjust = 0;
				float childxadjustw = 0;
				float childyadjusth = 0;
				if ((elem.layerFlags & (UIElement.LAYER_ANCHOR_LEFT | UIElement.LAYER_ANCHOR_RIGHT)) == (UIElement.LAYER_ANCHOR_LEFT | UIElement.LAYER_ANCHOR_RIGHT)) {
					childxadjust += xadjust;
					childxadjustw += xadjustw;
				} else if ((elem.layerFlags & UIElement.LAYER_ANCHOR_LEFT) != 0) {
					childxadjust += xadjust;
				} else if ((elem.layerFlags & UIElement.LAYER_ANCHOR_RIGHT) != 0) {
					childxadjust += xadjustw;
				} else {
					childxadjust += xadjust / 2.0f + xadjustw / 2.0f;
				}
				if ((elem.layerFlags & (UIElement.LAYER_ANCHOR_TOP | UIElement.LAYER_ANCHOR_BOTTOM)) == (UIElement.LAYER_ANCHOR_TOP | UIElement.LAYER_ANCHOR_BOTTOM)) {
					childyadjust += yadjust;
					childyadjusth += yadjusth;
				} else if ((elem.layerFlags & UIElement.LAYER_ANCHOR_TOP) != 0) {
					childyadjust += yadjust;
				} else if ((elem.layerFlags & UIElement.LAYER_ANCHOR_BOTTOM) != 0) {
					childyadjust += yadjusth;
				} else {
					childyadjust += yadjust / 2.0f + yadjusth / 2.0f;
				}
				Rect childboundrect = new Rect (newboundsrect);
				childboundrect.x += childxadjust;
				childboundrect.width += childxadjustw;
				childboundrect.y += childyadjust;
				childboundrect.height += childyadjusth;
				elem.SetBounds (childboundrect);
			}
		}
		
		this.rect.x += newboundsrect.x - this.boundsrect.x;
		this.rect.y += newboundsrect.y - this.boundsrect.y;
		this.rect.width += newboundsrect.width - this.boundsrect.width;
		this.rect.height += newboundsrect.height - this.boundsrect.height;
		this.textx += newboundsrect.x - this.boundsrect.x;
		this.texty += newboundsrect.y - this.boundsrect.y;
		this.boundsrect = newboundsrect;
	}

	/// <summary>
	/// enabled is the element's own switch; _enableSprites is the EnableSprites switch;
	/// _parentEnableSprites is the last computed effective state. visOffset adjusts the drawn quad
	/// as x, y, width, height.
	/// </summary>
	internal bool enabled = true;
	private bool _enableSprites = true;
	private bool _parentEnableSprites = true;
	public float[] visOffset = new float[4];

	/// <summary>
	/// dirty means the text sprite must be rebuilt; subIsDirty means substitution values changed.
	/// PreDrawSprite clears both after its pass.
	/// </summary>
	internal bool dirty = true;
	internal bool subIsDirty = true;

	/// <summary>
	/// -1 means the element is not a template instance.
	/// </summary>
	public int instanceOf = -1;
	
	public bool analyzeThis = true;
	
	public bool pixelPerfectPosition = true;

	/// <summary>
	/// Per-frame walk. An enable callback may override enabled each frame. A disabled element
	/// returns early and its subtree is not visited; skipped children catch up later, since their
	/// counters are compared with greater-than. Text elements rebuild when substitutions change or
	/// when dirty, text fields process keys and typing while on, then position, alpha and bounds
	/// changes are copied down from the parent.
	/// </summary>
	public void PreDrawSprite () {
		if (this.enableCallback != null) {
			bool actuallyEnabled = this.enableCallback (this);
			if (actuallyEnabled != this.enabled) {
				this.enabled = actuallyEnabled;
				this.UpdateEnabledParentingRecursive ();
			}
		}
		if (!this.enabled) {
			return;
		}
		if (this.isFont) {
			string word = this.text;
			// Substitution text is rebuilt from current values only after ChangeData marked it.
			if (this.subString.substitutions != null && this.subString.substitutions.Length > 0) {
				if (this.isTextField) {
					Util.DebugLogWarning("UIElement \"" + this.name + "\" with parent \"" + this.parent.name + "\" has substitutions and is a textfield, it can't have both! Remove the curly braces or make it NOT a text field!");
				}
				if (this.subIsDirty) {
					word = this.subString.GetFullString (ref this.text);
					this.UpdateSprite (word);
				}
			} else {
				if (this.isTextField) {
					// While the field is on, keys and typed characters edit Text; a field that is
					// off is emptied.
					if (this.on) {
						// textFieldPrefix, use length to enforce equality with textFieldPrefix; disallow backspacing prefix and command entry
						bool textFieldHasPrefix = this.textFieldPrefix != string.Empty;						
						// The cursor string is written into Text only while rendering, so its
						// length marks where characters are added or removed.
						bool textFieldHasCursor = this.textFieldCursor != string.Empty;
						int textFieldPrefixLength = this.textFieldPrefix.Length;

						// textFieldCursor, use length to check for addition/deletion of chars						
						string input = InputEx.inputString;
						// Blink phase from UISystem; comparing the current and previous phase
						// finds the frame where the cursor should appear or vanish.
						bool isCursorActive = UISystem.instance.isCursorActive; // cursor display phase early stretch (active state)
						bool wasCursorActive = UISystem.instance.wasCursorActive; // cursor display phase late stretch (inactive state)
						
						if (textFieldHasCursor) {
							if (!UISystem.instance.disableTextSelection) {
								// left arrow key
								if (InputEx.GetKey(KeyCode.LeftArrow) && Time.time >= lastArrowPressTime + minTimeBetweenArrowPress) {
									// With a selection, Shift moves its end one left, with the
									// selectionEnd setter clamping; without Shift the selection
									// collapses and the cursor goes to its left end.
									if (this.HasSelectedChars()) {
										if (InputEx.GetKey(KeyCode.LeftShift) || InputEx.GetKey(KeyCode.RightShift)) {											
											selectionEnd -= 1;
										} else {
											// move cursor to beginning of selection and clear selection
											if (selectionStart < selectionEnd) {
												textFieldCursorPosition = selectionStart;
											} else {
												textFieldCursorPosition = selectionEnd;
											}
											selectionStart = selectionEnd;
											dirty = true;
										}
										if (selectionStart == selectionEnd) {
											SetCursorHidden(false);
										} else {
											UpdateCharacterSelection();
										}
									} else {
										// left arrow
										if (InputEx.GetKey(KeyCode.LeftShift) || InputEx.GetKey(KeyCode.RightShift)) {
											// Shift with no selection starts one at the cursor,
											// clamped to [prefix, length], ending one character
											// left, e.g. "> abc" (length 5, prefix 2) with the
											// cursor at the end gives start 5 and end 4.
											int cursorPosition = textFieldCursorPosition == -1 ? Text.Length : textFieldCursorPosition;
											selectionStart = Mathf.Clamp(cursorPosition, textFieldPrefixLength, Text.Length);
											if (cursorPosition != 0) {
												selectionEnd = selectionStart - 1;
											}
											// automatically hides the cursor
											if (selectionStart != selectionEnd) {
												SetCursorHidden(true);															
											}
										} else {
											// normal left arrow
											MoveCursorLeft();
											dirty = true;
										}
									}
									lastArrowPressTime = Time.time;
								}
								
								// right arrow
								if (InputEx.GetKey(KeyCode.RightArrow) && Time.time >= lastArrowPressTime + minTimeBetweenArrowPress) {
									// Mirror of the left arrow: Shift extends the end one right,
									// otherwise the selection collapses to its right end.
									if (HasSelectedChars()) {
										if (InputEx.GetKey(KeyCode.LeftShift) || InputEx.GetKey(KeyCode.RightShift)) {
											selectionEnd += 1;
										} else {
											// move to end of selection and clear selection
											if (selectionEnd > selectionStart) {												
												textFieldCursorPosition = selectionEnd;
											} else {
												textFieldCursorPosition = selectionStart;
											}
											selectionStart = selectionEnd;
											dirty = true;
										}
										if (selectionStart == selectionEnd) {
											SetCursorHidden(false);
										} else {
											UpdateCharacterSelection();
										}
									} else {
										// right arrow
										if (InputEx.GetKey(KeyCode.LeftShift) || InputEx.GetKey(KeyCode.RightShift)) {
											int cursorPosition = textFieldCursorPosition == -1 ? Text.Length : textFieldCursorPosition;
											selectionStart = Mathf.Clamp(cursorPosition, textFieldPrefixLength, Text.Length);
											selectionEnd = selectionStart + 1;
											// automatically hides the cursor
											if (selectionStart != selectionEnd) {
												SetCursorHidden(true);																											
											}
										} else {
											// normal right arrow
											MoveCursorRight();
											dirty = true;
										}
									}
									lastArrowPressTime = Time.time;
								}
							}
							
							// delete key
							if (InputEx.GetKey(KeyCode.Delete) && Time.time >= lastArrowPressTime + minTimeBetweenArrowPress) {
								// Delete acts only while text extends past the prefix and
								// selection is enabled. A selection is removed after clamping both
								// ends into [prefix, length] and ordering them; otherwise the
								// character at the cursor is removed when the cursor lies in
								// [prefix, length).
								if (this.Text.Length != 0) {
									if (!textFieldHasPrefix || (textFieldHasPrefix && this.Text.Length > textFieldPrefixLength)) {
										if (!UISystem.instance.disableTextSelection) {
											if (selectionStart != selectionEnd) {
												int clampedSelStart = Mathf.Clamp(selectionStart, textFieldPrefixLength, Text.Length);
												int clampedSelEnd = Mathf.Clamp(selectionEnd, textFieldPrefixLength, Text.Length);
												if (clampedSelStart > clampedSelEnd) {
													int swap = clampedSelEnd;
													clampedSelEnd = clampedSelStart;
													clampedSelStart = swap;
												}
												Text = Text.Remove(clampedSelStart, clampedSelEnd - clampedSelStart);
												selectionStart = selectionEnd;
												textFieldCursorPosition = clampedSelStart;
												SetCursorHidden(false);
											} else {
												int cursorPosition = textFieldCursorPosition == -1 ? Text.Length : textFieldCursorPosition;
												if (cursorPosition >= textFieldPrefix.Length && cursorPosition < Text.Length) {
													Text = Text.Remove(cursorPosition, 1);
												}
											}
										}
									}
								}
								lastArrowPressTime = Time.time;
							}
							
							// keep this here
							if (InputEx.GetKeyUp(KeyCode.LeftArrow) || InputEx.GetKeyUp(KeyCode.RightArrow) || InputEx.GetKeyUp(KeyCode.Delete)) {
								// Releasing any of these keys clears the throttle so the next
								// press acts at once.
								lastArrowPressTime = 0;
							}
							
							// should/shouldn't and is visible/invisible
							if (isCursorActive && !wasCursorActive && !cursorHidden) {
								// Cursor visibility changes only on a blink edge, and not while a
								// selection has hidden it.
								SetCursorActive(true);
							} else if (!isCursorActive && wasCursorActive && !cursorHidden) {
								SetCursorActive(false);
							}
						}
						
						// process input characters
						foreach (char c in input) {
							// InputEx.inputString may hold several characters this frame; they are
							// applied in order.
							bool handledSelectionChange = false;

							// if there are selected characters, remove them and then type the new character
							if (!UISystem.instance.disableTextSelection && this.HasSelectedChars()) {
								// A selection is replaced by any character except Enter: it is
								// removed and the character inserted at its start, while backspace
								// only removes it.
								if (c != '\r' && c != (char)KeyCode.KeypadEnter && c != '\n' && c != '\r') {
									int clampedSelStart = Mathf.Clamp(selectionStart, textFieldPrefixLength, Text.Length);
									int clampedSelEnd = Mathf.Clamp(selectionEnd, textFieldPrefixLength, Text.Length);
									if (clampedSelStart > clampedSelEnd) {
										int swap = clampedSelEnd;
										clampedSelEnd = clampedSelStart;
										clampedSelStart = swap;
									}
									Text = Text.Remove(clampedSelStart, clampedSelEnd - clampedSelStart);
									if (c != '\b') {
										Text = Text.Insert(clampedSelStart, c.ToString());
									}
									selectionStart = selectionEnd;
									handledSelectionChange = true;
									if (textFieldHasCursor) {
										textFieldCursorPosition = clampedSelStart + (c != '\b' ? 1 : 0);
										SetCursorHidden(false);
									}
								}
							}

							// backspace key
							if (c == '\b' || (uint)c == 0x8) {
								// Backspace with selection disabled drops the last character.
								// Otherwise it removes the character before the cursor when the
								// cursor is past the prefix, e.g. "> abc" with the cursor at 4
								// removes 'b' and leaves the cursor at 3. The prefix itself cannot
								// be erased this way.
								if (!handledSelectionChange) {
									if (this.Text.Length != 0) {
										if (!textFieldHasPrefix || (textFieldHasPrefix && this.Text.Length > textFieldPrefixLength)) {
											if (UISystem.instance.disableTextSelection) {
												Text = Text.Remove(Text.Length - 1, 1);
											} else {
												int cursorPosition = textFieldCursorPosition == -1 ? Text.Length : textFieldCursorPosition;
												MoveCursorLeft();
												if (cursorPosition > _textFieldPrefix.Length) {
													Text = Text.Remove(cursorPosition - 1, 1);
												}
											}
										}
									}
								}
							// make sure it's a standard character and not backspace or anything else
							} else if (c != '\r' && c != (char)KeyCode.KeypadEnter && c != '\n' && c != '\r' && !handledSelectionChange) {
								// don't add it if we are at the max length
								int textLength = Text.Length;
								// The maximum length counts only characters after the prefix, e.g.
								// prefix "> " and a maximum of 3 refuse a fourth character after
								// "> abc"; 0 or less means no limit.
								if (textFieldHasPrefix) {
									textLength -= textFieldPrefix.Length;
								}
								bool addCharacter = true;
								if (maxTextFieldLength > 0 && textLength >= maxTextFieldLength) {
									addCharacter = false;
								}
								if (addCharacter) {
									if (UISystem.instance.disableTextSelection) {
										// Without selection support characters are appended;
										// otherwise they are inserted at the cursor, which then
										// moves right.
										Text += c;
									} else {
										int cursorPosition = textFieldCursorPosition == -1 ? Text.Length : textFieldCursorPosition;
										Text = Text.Insert(cursorPosition, c.ToString());
										MoveCursorRight();
									}
								}
							}
							// Told once per typed character.
							UISystem.instance.IsTyping ();
						}
						// Handle enforcing textFieldPrefix
						if (textFieldHasPrefix && Text.Length < textFieldPrefixLength) {
							// Restores the prefix when edits left Text shorter than it.
							Text = textFieldPrefix;
						}
					} else if (this.Text != string.Empty) {
						this.Text = string.Empty;
					}
				}
				
				// The cursor string is written into Text just long enough to rebuild the sprite
				// and selection quads, then removed, so Text and GetTextContent never contain it.
				// In no-selection mode it goes at the end; otherwise at the cursor, unless hidden
				// by a selection.
				if (this.dirty) {
					int positionForNotification = -1;
					if (UISystem.instance.disableTextSelection) {
						Text += textFieldCursor;
					} else if (!string.IsNullOrEmpty (_textFieldCursor) && !cursorHidden) {
						positionForNotification = textFieldCursorPosition == -1 ? Text.Length : textFieldCursorPosition;
						Text = Text.Insert (positionForNotification, textFieldCursor);
					}
						
					this.UpdateSprite (this.Text);
					this.UpdateCharacterSelection ();

					if (UISystem.instance.disableTextSelection) {
						Text = Text.Remove (Text.Length - textFieldCursor.Length, _textFieldCursor.Length);
					} else if (positionForNotification != -1) {
						// now remove the cursor if it wasn't there before
						Text = Text.Remove (positionForNotification, textFieldCursor.Length);
					}
				}
			}
		}
		// Flags are cleared for every element visited, text or not.
		this.dirty = false;
		this.subIsDirty = false;
		// A parent's counter ahead of this one means the parent moved, so this element reruns its
		// position-dependent work and takes the parent's value. Its own SetPosition or SetScale
		// raise positionNeedsUpdate instead.
		bool shouldUpdatePosition = this.parent != null && this.parent.positionRecursionID > this.positionRecursionID;
		if (shouldUpdatePosition) {
			this.positionRecursionID = this.parent.positionRecursionID;
			this.positionNeedsUpdate = false;
			DoOnPositionChanged ();
		}
		if (this.positionNeedsUpdate) {
			this.positionNeedsUpdate = false;
			DoOnPositionChanged ();
		}

		// A newer parent alpha replaces this element's alpha and becomes its currentAlpha, so it
		// passes further down as the children are visited next in this same walk.
		bool shouldUpdateAlpha = this.parent != null && this.parent.alphaRecursionID > this.alphaRecursionID;
		if (shouldUpdateAlpha) {
			this.alphaRecursionID = this.parent.alphaRecursionID;
			this.SetAlpha (this.parent.currentAlpha);
		}

		// Bounds refresh passes down the same way after UpdateMainCameraBoundsRecursively.
		bool shouldUpdateBounds = this.parent != null && this.parent.boundsRecursionID > this.boundsRecursionID;
		if (shouldUpdateBounds) {
			this.boundsRecursionID = parent.boundsRecursionID;
			this.UpdateMainCameraBounds ();
		}
		
		// Children are visited after this element, so they see its updated counters in the same
		// frame.
		if (this.children != null) {
			foreach (UIElement child in this.children) {
				child.PreDrawSprite ();
			}
		}
	}

	/// <summary>
	/// Items inside a list clone have no list of their own, so they use the list reached through
	/// cloneParent.listParentElement. Clipping is the list base's world position plus the saved
	/// scroll bounds, e.g. a base at (50,100) with bounds (0,-10,200,300) clips between 90 and 390
	/// vertically and 50 to 250 horizontally. Scrollbars with a non-zero value are repositioned and
	/// text selections redrawn.
	/// </summary>
	private void DoOnPositionChanged () {
		ListInfo listInfo = this.listInfo;
		if (listInfo == null || listInfo.elemcount == 0) {
			if (this.cloneParent != null && this.cloneParent.listParentElement != null && cloneParent.listParentElement.listInfo != null && cloneParent.listParentElement.listInfo.elemwidth != 0) {
				listInfo = this.cloneParent.listParentElement.listInfo;
			}
		}


		
		if (listInfo != null && listInfo.elemcount != 0 && listInfo.useClipping) {
			Vector2 listpos = listInfo.listbase.GetWorldPos ();
			float topclip = listpos.y + listInfo.scrollbounds [1];
			float botclip = topclip + listInfo.scrollbounds [3];
			float leftclip = listpos.x + listInfo.scrollbounds [0];
			float rightclip = leftclip + listInfo.scrollbounds [2];
			
			this.SetScrollPosition (topclip, botclip, leftclip, rightclip);
		}
		
		if (this.scrollvalue != 0) {
			UpdateScrollValue ();
		}

		if (this.isTextField && this.HasSelectedChars ()) {
			UpdateCharacterSelection ();
		}
	}

	/// <summary>
	/// Shows the cursor. A cursor at the end (-1) stays; otherwise it advances, capped at the
	/// length, which the setter stores as -1.
	/// </summary>
	private void MoveCursorRight () {
		SetCursorActive (true);
		if (textFieldCursorPosition != -1) {
			textFieldCursorPosition = Mathf.Min (Text.Length, textFieldCursorPosition + 1);
		}
	}

	/// <summary>
	/// Shows the cursor and moves it one left but never into the prefix; from the end it goes to
	/// length minus 1, e.g. "&gt; ab" gives 3.
	/// </summary>
	private void MoveCursorLeft () {
		SetCursorActive (true);
		if (textFieldCursorPosition == -1) {
			textFieldCursorPosition = Mathf.Max (textFieldPrefix.Length, Text.Length - 1);
		} else {
			textFieldCursorPosition = Mathf.Max (textFieldPrefix.Length, textFieldCursorPosition - 1);
		}
	}


	/// <summary>
	/// barend is a 0 to 1 fraction. maxTextFieldLength of 0 or less means no limit. A cursor
	/// position of -1 means after the last character.
	/// </summary>
	internal float barend = 1.0f;
	internal bool isTextField;
	internal int maxTextFieldLength = -1;
	private string _textFieldPrefix = string.Empty;
	private string _textFieldCursor = string.Empty;
	internal int _textFieldCursorPosition = -1;

	/// <summary>
	/// Resets the field to its prefix, puts the cursor at the end and collapses the selection at
	/// the prefix length, which Clamp(0, prefix length, text length) yields.
	/// </summary>
	public void ClearText () {
		if (this.textFieldPrefix != string.Empty) {
			this.Text = this.textFieldPrefix;
		} else {
			this.Text = string.Empty;
		}
		if (this.textFieldCursor != string.Empty) {
			this.textFieldCursorPosition = -1;
			SetCursorHidden (false);
			SetCursorActive (UISystem.instance.isCursorActive);
		}
		this.selectionStart = Mathf.Clamp (0, _textFieldPrefix.Length, Text.Length);
		this.selectionEnd = Mathf.Clamp (0, _textFieldPrefix.Length, Text.Length);
	}

	/// <summary>
	/// The prefix is always kept in front of the supplied text.
	/// </summary>
	public void SetText (string text)
	{
		bool textFieldHasPrefix = this.textFieldPrefix != string.Empty;
		string newtext = string.Empty;
		if (textFieldHasPrefix) {
			newtext += this.textFieldPrefix;
		}
		newtext += text;
		this.Text = newtext;
	}

	/// <summary>
	/// Sets the text of every text element with that name from the same load and drops their
	/// substitution keys, so PreDrawSprite then treats the text as plain.
	/// </summary>
	public void SetText (string elementName, string text)
	{
		List<UIElement> elems;
		if (this.allElements.TryGetValue (elementName, out elems)) {
			for (int i = 0; i < elems.Count; i++) {
				if (elems [i].isFont) {
					elems [i].Text = text;
					elems [i].subString.substitutions = null;
				}
			}
		}
	}

	/// <summary>
	/// Returns Text without its leading prefix; it needs Text at least as long as the prefix, which
	/// PreDrawSprite restores while the field is on.
	/// </summary>
	public string GetTextContent () {
		bool textFieldHasPrefix = this.textFieldPrefix != string.Empty;
		int textFieldPrefixLength = this.textFieldPrefix.Length;
		
		string curText = this.Text;
		if (textFieldHasPrefix) {
			curText = curText.Substring (textFieldPrefixLength);
		}
		return curText;
	}

	/// <summary>
	/// Without a text sprite these queries return 0 or the input unchanged.
	/// </summary>
	public int GetTextNumLines (string text) {
		if (this.sprite != null) {
			UIBitmapTextSprite textSprite = this.sprite as UIBitmapTextSprite;
			if (textSprite != null) {
				return textSprite.textDesc.GetNumLines (text);
			}
		}
		return 0;
	}
	
	public string GetWordWrappedText (string text, int numLines, bool getLastLines) {
		if (this.sprite != null) {
			UIBitmapTextSprite textSprite = this.sprite as UIBitmapTextSprite;
			if (textSprite != null) {
				return textSprite.textDesc.GetWordWrappedText (text, numLines, getLastLines, false);
			}
		}
		return text;
	}

	public string GetWordWrappedText (string text) {
		if (this.sprite != null) {
			UIBitmapTextSprite textSprite = this.sprite as UIBitmapTextSprite;
			if (textSprite != null) {
				return textSprite.textDesc.GetWordWrappedText (text, 0, false, false);
			}
		}
		return text;
	}

	public string GetWordWrappedText (string text, bool ignoreHeight) {
		if (this.sprite != null) {
			UIBitmapTextSprite textSprite = this.sprite as UIBitmapTextSprite;
			if (textSprite != null) {
				return textSprite.textDesc.GetWordWrappedText (text, 0, false, ignoreHeight);
			}
		}
		return text;
	}

	/// <summary>
	/// Checks the exact type, so a sprite of a subclass returns 0.
	/// </summary>
	public float GetActualTextHeight () {
		if (this.sprite != null && this.sprite.GetType () == typeof(UIBitmapTextSprite)) {
			UIBitmapTextSprite bitmapTextSprite = (UIBitmapTextSprite)this.sprite;
			return bitmapTextSprite.textDesc.actualHeight;
		}
		return 0.0f;
	}

	/// <summary>
	/// Union of the world bounds of every sprite, e.g. (0,0,10,10) and (5,5,10,10) give
	/// (0,0,15,15); an empty Rect when there are none. Every sprite is cast to UIImageSprite.
	/// </summary>
	public Rect CalculateBounds () {
		List<Rect> spriteBounds = new List<Rect> ();
		if (this.sprite != null) {
			spriteBounds.Add (((UIImageSprite)this.sprite).GetWorldBounds ());
		}
		if (this.subSprites != null) {
			for (int i = 0; i < this.subSprites.Length; i++) {
				if (this.subSprites [i] != null) {
					spriteBounds.Add (((UIImageSprite)this.subSprites [i]).GetWorldBounds ());
				}
			}
		}
		if (this.overrideSprite != null) {
			spriteBounds.Add (((UIImageSprite)this.overrideSprite).GetWorldBounds ());
		}
		
		if (spriteBounds.Count > 0) {
			float minx = spriteBounds [0].xMin;
			float maxx = spriteBounds [0].xMax;
			float miny = spriteBounds [0].yMin;
			float maxy = spriteBounds [0].yMax;
			for (int i = 1; i < spriteBounds.Count; i++) {
				if (spriteBounds [i].xMin < minx) {
					minx = spriteBounds [i].xMin;
				}
				if (spriteBounds [i].xMax > maxx) {
					maxx = spriteBounds [i].xMax;
				}
				if (spriteBounds [i].yMin < miny) {
					miny = spriteBounds [i].yMin;
				}
				if (spriteBounds [i].yMax > maxy) {
					maxy = spriteBounds [i].yMax;
				}
			}
			
			return new Rect (minx, miny, maxx - minx, maxy - miny);
		}
		return new Rect ();
	}

	/// <summary>
	/// Immediate-mode GUI drawing, separate from the sprite path; offsets and alpha accumulate down
	/// the recursion. Mode flags, zero alpha, empty non-field text, an empty button slot or no
	/// texture make the element itself invisible, but its children are still drawn.
	/// </summary>
	public void Draw (int drawx, int drawy, float alpha) {
		if (!this.enabled) {
			return;
		}
		if (!this.isButton && this.modeFlags != null) {
			if ((1 << (int)this.buttonMode & this.modeFlags [0]) == 0) {
				return;
			}				
		}
		alpha *= this.color.a;
		bool visible = true;
		if (alpha == 0) {
			visible = false;
		}
		
		if (this.isFont) {
			if (this.text == string.Empty && !this.isTextField) {
				visible = false;
			}
		} else if (this.isButton) {
			if (this.subSprites [(int)this.buttonMode] == null) {
				visible = false;
			}
		} else if (this.tex == null && this.overrideTex == null) {
			visible = false;
		}

		if (visible) {
			Color oldColor = GUI.color;
			GUI.color = new Color (oldColor.r, oldColor.g, oldColor.b, alpha);
			
			if (this.visOffset == null) {
				Util.DebugLog ("no visoffset in " + this.name);
			}
			
			Rect r = new Rect (this.rect.x + this.visOffset [0], this.rect.y + this.visOffset [1], this.rect.width + this.visOffset [2], this.rect.height + this.visOffset [3]);
			r.x += drawx;
			r.y += drawy;
			if (!this.isFont) {
				Texture2D drawTex = this.tex;
				if (this.overrideTex != null) {
					drawTex = this.overrideTex;
				}
				if (this.isButton) {
					int modeIndex = (int)this.buttonMode;
					drawTex = this.subTexes [modeIndex];
				}
				if (drawTex != null) {
					// Bars draw through a clipping group, e.g. width 200 with bar 0.25 to 0.75
					// opens a 100-wide group starting 50 in and draws the texture at -50 inside
					// it, so only the middle half shows.
					if (this.barstart != 0 || this.barend != 1.0) {
						Rect r2 = new Rect (r);
						r2.width = (barend - barstart) * r.width;
						r2.x += r.width * barstart;
						Rect r1 = new Rect (r);
						r1.x = -(r.width * barstart);
						r1.y = 0;
						GUI.BeginGroup (r2);
						GUI.DrawTexture (r1, drawTex);
						GUI.EndGroup ();
					} else {
						GUI.DrawTexture (r, drawTex);
					}
				}
			} else {
				// Text transforms go into GUI.matrix; centerOffset pulls the point back through
				// the inverse matrix so the text stays at its own position rather than turning
				// about the screen origin.
				Matrix4x4 oldmatrix = GUI.matrix;
				Vector3 centerOffset = Vector3.zero;
				if (this.transform != null && this.transform.Length == 4) {
					Matrix4x4 matrix = Matrix4x4.identity;
					matrix [0, 0] = this.transform [0];
					matrix [1, 0] = this.transform [1];
					matrix [0, 1] = this.transform [2];
					matrix [1, 1] = this.transform [3];
					
					GUI.matrix = matrix;
					Vector3 position = new Vector3 (this.textx + drawx, this.texty + drawy);
					centerOffset = matrix.inverse.MultiplyPoint (position) - position;
				}

				// The GUIStyle is built once and then reused for later draws.
				if (this.style == null) {
					this.style = new GUIStyle ();
					this.style.font = this.font;
					this.style.normal.textColor = new Color (this.styles [0].color [0] / 255.0f, this.styles [0].color [1] / 255.0f, this.styles [0].color [2] / 255.0f);
					this.style.clipping = TextClipping.Overflow;
					this.style.alignment = (TextAnchor)this.anchor;
					if (this.textw > 0) {
						this.style.wordWrap = true;
					} else {
						this.style.wordWrap = false;
					}
					this.style.contentOffset = new Vector2 (0, -this.styles [0].size * 0.25F);
				}
				if (this.textw > 0) {
					r = new Rect (this.textx + drawx + centerOffset.x, this.texty + drawy + centerOffset.y, this.textw, this.texth);
				} else {
					// Point text is raised by 0.8 of the font size and shifted left by half or all
					// of the width for centre and right alignment.
					centerOffset.y -= this.styles [0].size * 0.8F;
					switch (this.style.alignment) {
					case TextAnchor.UpperLeft:
						r = new Rect (this.textx + drawx + centerOffset.x, this.texty + drawy + centerOffset.y, this.w, this.h);
						break;
					case TextAnchor.UpperCenter:
						r = new Rect (this.textx + drawx + centerOffset.x - w / 2, this.texty + drawy + centerOffset.y, this.w, this.h);
						break;
					case TextAnchor.UpperRight:
						r = new Rect (this.textx + drawx + centerOffset.x - w, this.texty + drawy + centerOffset.y, this.w, this.h);
						break;
					}
				}
				
				// Substitutions are resolved through GetData every draw.
				string fullstr = this.subString.Update (new SubstitutionString.GetDataCallback (this.GetData), ref this.text);
				if (UISystem.instance.debugTextBoxes) {
					GUI.Label (r, string.Empty, GUI.skin.box);
				}
				
				if (this.isTextField) {
					this.text = GUI.TextField (r, this.text, this.style);
				} else {
					GUI.Label (r, fullstr, this.style);
				}
				
				if (this.transform != null && this.transform.Length == 4) {
					GUI.matrix = oldmatrix;
				}
			}
			GUI.color = oldColor;
		}
		
		if (this.children != null) {
			foreach (UIElement child in this.children) {
				child.Draw (this.x + drawx, this.y + drawy, alpha);
			}
		}
	}

	/// <summary>
	/// The last non-null sub sprite wins over the main sprite; 1 when the element has no sprites.
	/// </summary>
	internal float GetSpriteDepth () {
		float depth = 1.0f;
		if (this.sprite != null) {
			depth = this.sprite.GetDepth ();
		}
		if (this.subSprites != null) {
			for (int i = 0; i < 8; i++) {
				if (this.subSprites [i] != null) {
					depth = this.subSprites [i].GetDepth ();
				}
			}
		}
		return depth;
	}

	public bool IsEnabled () {
		return this.enabled;
	}

	/// <summary>
	/// Tiles are numbered row by row, e.g. a 256-wide texture with 32-pixel tiles holds 8 per row,
	/// so tile 10 is column 2, row 1, at (64,32,32,32) in pixels. A different texture recreates the
	/// override sprite at the current sprite depth; the same texture only moves its coordinates.
	/// </summary>
	internal void SetTile (Texture2D tex, int tileIdx, int tilew, int tileh) {
		if (tex != this.overrideTex) {
			if (this.overrideSprite != null) {
				this.overrideSprite.Destroy();
				this.overrideSprite = null;
			}
			this.overrideTex = tex;
			Rect coords = new Rect (0, 0, this.w, this.h);
			int tilex = tileIdx % (tex.width / tilew);
			int tiley = tileIdx / (tex.width / tilew);
			Rect texcoordsOffset = new Rect (tilex * tilew, tiley * tileh, tilew, tileh);
			float spriteDepth = this.GetSpriteDepth ();
			this.overrideSprite = UISpriteMesh.CreateSprite (this.transformCpnt, tex.name,
				tex, this.color, coords, texcoordsOffset, spriteDepth, this.renderInMainCamera);
		} else {
			int tilex = tileIdx % (tex.width / tilew);
			int tiley = tileIdx / (tex.width / tilew);
			Rect texcoordsOffset = new Rect (tilex * tilew, tiley * tileh, tilew, tileh);
			this.overrideSprite.SetTexCoords (texcoordsOffset);
		}
	}

	/// <summary>
	/// Swaps the main sprite's texture and coordinates; font-effect elements keep theirs.
	/// </summary>
	private void SetFrame (int frameIndex) {
		if (!this.isFontEffect) {
			((UIImageSprite)this.sprite).SetTexture (this.animFrames [frameIndex], this.isFont, this.renderInMainCamera);
			this.sprite.SetTexCoords (this.animFrameTexCoords [frameIndex]);
		}
	}

	/// <summary>
	/// Does nothing when the texture is already set. The old override sprite is destroyed; null
	/// just removes it, otherwise a new one is made at the element depth and shown according to the
	/// parent state.
	/// </summary>
	internal void SetTexture (Texture2D newtex) {
		if (this.overrideTex == newtex) {
			return;
		}
		
		this.overrideTex = newtex;
		if (this.overrideSprite != null) {
			this.overrideSprite.Destroy ();
			this.overrideSprite = null;
		}
		if (newtex == null) {
			return;
		} else {
			this.overrideSprite = UISpriteMesh.CreateSprite (this.transformCpnt, newtex.name,
				newtex, this.color, 0, 0, this.w, this.h, this.depth, this.renderInMainCamera);
			this.EnableSprite (this._parentEnableSprites);
		}
	}

	/// <summary>
	/// Only raises a counter; descendants refresh their bounds when PreDrawSprite sees it.
	/// </summary>
	public void UpdateMainCameraBoundsRecursively () {
		// optimization in order not to call UpdateMainCameraBoundsRecursively for all elements containing this element as a child
		if (this.renderInMainCamera) {
			this.boundsRecursionID++;
		}
	}

	/// <summary>
	/// Main-camera elements only.
	/// </summary>
	public void UpdateMainCameraBounds () {
		// optimization in order not to call UpdateMainCameraBounds for all elements containing this element as a child
		if (this.renderInMainCamera) {
			if (this.sprite != null) {
				((UIImageSprite)this.sprite).UpdateBounds ();
			}
			if (this.overrideSprite != null) {
				((UIImageSprite)this.overrideSprite).UpdateBounds ();
			}
			if (this.subSprites != null) {
				foreach (UISprite subSprite in this.subSprites) {
					if (subSprite != null) {
						((UIImageSprite)subSprite).UpdateBounds ();
					}
				}
			}
		}
	}

	/// <summary>
	/// Applies the same depth to every sprite of this element.
	/// </summary>
	public void SetDepth (float depth) {
		this.depth = depth;
		if (this.sprite != null) {
			this.sprite.SetDepth (depth);
		}
		if (this.overrideSprite != null) {
			this.overrideSprite.SetDepth (depth);
		}
		if (this.subSprites != null) {
			foreach (UISprite subSprite in this.subSprites) {
				if (subSprite != null) {
					subSprite.SetDepth (depth);
				}
			}
		}
	}

	/// <summary>
	/// Depth-first, one step lower per element, returning the last value used, e.g. starting at 5
	/// with two leaf children gives 4.9 and 4.8 and returns 4.8.
	/// </summary>
	public float SetDepthRecursively (float depth) {
		this.SetDepth (depth);
		float curDepth = depth;
		if (this.children != null) {
			for (int i = 0; i < this.children.Length; i++) {
				curDepth += DEPTH_CHANGE;
				curDepth = this.children [i].SetDepthRecursively (curDepth);
			}
		}
		return curDepth;
	}

	/// <summary>
	/// Same scheme as Load, over the whole tree from the root; returns the depth one step below the
	/// last one assigned.
	/// </summary>
	public float SetDepthGlobal (float startingDepth) {
		Stack<UIElement> elementList = new Stack<UIElement> ();
		elementList.Push (this.root);
		float lastDepth = startingDepth;
		while (elementList.Count > 0) {
			UIElement elem = elementList.Pop ();
			elem.SetDepth (lastDepth + elem.depthOffset);
			if (lastDepth < 50) {
				lastDepth += UIElement.DEPTH_CHANGE * 0.5f;
			} else {
				lastDepth += UIElement.DEPTH_CHANGE;
			}
			// Assign depth for children
			if (elem.children != null) {
				for (int i = elem.children.Length - 1; i >= 0; --i) {
					elementList.Push (elem.children [i]);
				}
			}
		}
		return lastDepth;
	}

	/// <summary>
	/// Return -1 when the element has no text sprite.
	/// </summary>
	private int GetCharacterAtCoords (Vector2 coords) {
		UIBitmapTextSprite bitmapTextSprite = this.sprite as UIBitmapTextSprite;
		if (bitmapTextSprite != null) {
			return bitmapTextSprite.GetCharacterAtCoords (coords);
		}
		return -1;
	}

	private int GetSpaceBetweenCharsAtCoords (Vector2 coords, int ignoreCharStart, int ignoreCharLength) {
		UIBitmapTextSprite bitmapTextSprite = this.sprite as UIBitmapTextSprite;
		if (bitmapTextSprite != null) {
			return bitmapTextSprite.GetSpaceBetweenCharsAtCoords (coords, ignoreCharStart, ignoreCharLength);
		}
		return -1;
	}

	/// <summary>
	/// Restores the colour saved when the element was built or cloned.
	/// </summary>
	internal void ResetColor () {
		SetColor (this.originalColor);
	}
	
	internal Color GetColor () {
		return this.color;
	}

	internal void SetColor (Color color) {
		this.color = color;
		if (this.sprite != null) {
			this.sprite.SetColor (color);
		}
		if (this.overrideSprite != null) {
			this.overrideSprite.SetColor (color);
		}
		if (this.subSprites != null) {
			foreach (UISprite subSprite in this.subSprites) {
				if (subSprite != null) {
					subSprite.SetColor (color);
				}
			}
		}
	}
	
	public void SetColorRecursively (Color color) {
		this.SetColor (color);
		if (this.children != null) {
			for (int i = 0; i < this.children.Length; i++) {
				this.children [i].SetColorRecursively (color);
			}
		}
	}

	/// <summary>
	/// The value children copy when their alpha counter is behind.
	/// </summary>
	private float currentAlpha = 1.0f;
	private void SetAlpha (float alpha) {
		this.currentAlpha = alpha;
		if (this.sprite != null) {
			this.sprite.SetAlpha (alpha);
		}
		if (this.overrideSprite != null) {
			this.overrideSprite.SetAlpha (alpha);
		}
		if (this.subSprites != null) {
			for (int i = 0; i < this.subSprites.Length; i++) {
				UISprite subSprite = this.subSprites [i];
				if (subSprite != null) {
					subSprite.SetAlpha (alpha);
				}
			}
		}
	}

	/// <summary>
	/// Sets only this element now; descendants copy the alpha on the next PreDrawSprite walk.
	/// </summary>
	internal void SetAlphaRecursively (float alpha) {
		// optimization to spare recursive function calls in case of propagating alpha through many descendents
		this.alphaRecursionID++;
		this.SetAlpha (alpha);
	}

	/// <summary>
	/// Zero scale is ignored. The rect is scaled around its anchors from the unscaled position and
	/// original size, then around its centre by the ancestors' scale, i.e. world scale divided by
	/// local scale. For example 100x40 at (10,10) anchored top-left at scale 2 with unscaled
	/// parents becomes (10,10,200,80). Skew offsets scale with world x scale.
	/// </summary>
	internal void SetScale (float scalex, float scaley) {
		if (scalex == 0 || scaley == 0) {
			return;
		}
		this.scaleX = scalex;
		this.scaleY = scaley;
		float xscale, yscale;
		this.GetWorldScale (out xscale, out yscale);
		
		Rect originalot = new Rect (this.unscaledPosition.x, this.unscaledPosition.y, this.originalCoords.width, this.originalCoords.height);
		Rect originalrectv = new Rect (this.unscaledPosition.x + this.visOffset [0], this.unscaledPosition.y + this.visOffset [1], this.originalCoords.width + this.visOffset [2], this.originalCoords.height + this.visOffset [3]);
		Rect v1 = this.ScaleAnchored (scalex, scaley, originalrectv);
		Rect scaledotv1 = this.Scale (xscale / scalex, yscale / scaley, v1);
		
		Rect ot = this.ScaleAnchored (scalex, scaley, originalot);
		Rect scaledot = this.Scale (xscale / scalex, yscale / scaley, ot);
		
		Rect newrectv = new Rect (this.visOffset [0], this.visOffset [1], scaledotv1.width, scaledotv1.height);
		
		if (this.isButton) {
			for (int i = 0; i < 8; i++) {
				if (this.subSprites [i] != null) {
					this.subSprites [i].SetScreenCoords (newrectv);
					if (this.isSkew) {
						UISkewedSprite skewed = (UISkewedSprite)this.subSprites [i];
						skewed.offsetTopLeft = this.skewOffsetTopLeft * xscale;
						skewed.offsetBottomLeft = this.skewOffsetBottomLeft * xscale;
						skewed.offsetTopRight = this.skewOffsetTopRight * xscale;
						skewed.offsetBottomRight = this.skewOffsetBottomRight * xscale;
					}
				}
			}
		} else {
			if (this.sprite != null) {
				this.sprite.SetScreenCoords (newrectv);
				if (this.isSkew) {
					UISkewedSprite skewed = (UISkewedSprite)this.sprite;
					skewed.offsetTopLeft = this.skewOffsetTopLeft * xscale;
					skewed.offsetBottomLeft = this.skewOffsetBottomLeft * xscale;
					skewed.offsetTopRight = this.skewOffsetTopRight * xscale;
					skewed.offsetBottomRight = this.skewOffsetBottomRight * xscale;
				}
			}
			if (this.overrideSprite != null) {
				this.overrideSprite.SetScreenCoords (newrectv);
				if (this.isSkew) {
					UISkewedSprite skewed = (UISkewedSprite)this.overrideSprite;
					skewed.offsetTopLeft = this.skewOffsetTopLeft * xscale;
					skewed.offsetBottomLeft = this.skewOffsetBottomLeft * xscale;
					skewed.offsetTopRight = this.skewOffsetTopRight * xscale;
					skewed.offsetBottomRight = this.skewOffsetBottomRight * xscale;
				}
			}
		}
		
		// Negated y for the transform; the counter rises only when the transform actually moved.
		Vector3 pos = new Vector3 (scaledot.xMin, -scaledot.yMin, 0.0f);
		bool positionChanged = pos != this.transformCpnt.localPosition;
		this.transformCpnt.localPosition = pos;
		this.positionNeedsUpdate = true;
		if (positionChanged) {
			this.positionRecursionID++;
		}
		
		this.x = (int)scaledot.x;
		this.y = (int)scaledot.y;
		this.w = (int)scaledot.width;
		this.h = (int)scaledot.height;
		this.rect = scaledot;
		this.boundsrect = scaledot;
		
		// Position is recomputed as the same fraction of the parent's current size, e.g. x 10 in a
		// parent first 100 wide and now 200 wide becomes 20.
		if (this.parent != null && this.parent.originalCoords.width != 0 && this.parent.originalCoords.height != 0) {
			Vector2 pct;
			pct.x = ot.xMin / this.parent.originalCoords.width;
			pct.y = ot.yMin / this.parent.originalCoords.height;
			
			Vector2 pos2;
			pos2.x = pct.x * this.parent.rect.width;
			pos2.y = pct.y * this.parent.rect.height;
			this.SetPosition (pos2, true);
		}
		
		if (this.isScrollbar) {			
			this.SetScrollValue (this.scrollvalue, false);
		}
		
		// Children rescale after this element so their world scale includes the new value.
		if (this.children != null) {
			foreach (UIElement child in this.children) {
				child.UpdateScale ();
			}
		}
	}
	
	private void UpdateScale () {
		this.SetScale (this.scaleX, this.scaleY);
	}
	
	/// <summary>
	/// Changes size but keeps position; buttons resize only their sub sprites.
	/// </summary>
	public void SetSize (float width, float height) {
		this.w = (int)width;
		this.h = (int)height;
		this.rect = new Rect (this.rect.xMin, this.rect.yMin, width, height);
		this.boundsrect = new Rect (this.boundsrect.xMin, this.boundsrect.yMin, width, height);
		Rect newrectv = new Rect (this.visOffset [0], this.visOffset [1], width + this.visOffset [2], height + this.visOffset [3]);
		if (this.isButton) {
			for (int i = 0; i < 8; i++) {
				if (this.subSprites [i] != null) {
					this.subSprites [i].SetScreenCoords (newrectv);
				}
			}
		} else {
			if (this.sprite != null) {
				this.sprite.SetScreenCoords (newrectv);
			}
			if (this.overrideSprite != null) {
				this.overrideSprite.SetScreenCoords (newrectv);
			}
		}
	}

	/// <summary>
	/// Uses the root's current size as the previous bounds.
	/// </summary>
	internal void AnchorToScreenEdges (float boundsWidth, float boundsHeight) {
		this.AnchorInsideBounds (boundsWidth, boundsHeight, this.root.w, this.root.h);
	}

	/// <summary>
	/// Horizontally, left plus right keeps the centre's ratio: x 350, w 100, bounds 800 to 1600
	/// gives (350 + 50) / 800 = 0.5, so x 750. Left keeps x (or 0), right keeps the distance to the
	/// right edge, e.g. x 700 in 800 becomes 900 in 1000, or flushes right without
	/// keepRelativePosition. Root-centre flags add the shift of the root's centre. Vertical works
	/// the same way; no flags leave the position as is.
	/// </summary>
	public Vector2 GetAnchoredPosition (Vector2 originalPositon, float boundsWidth, float boundsHeight, float previousBoundsWidth, float previousBoundsHeight, bool keepRelativePosition) {
		Vector2 newPosition = originalPositon;
		if ((this.layerFlags & UIElement.LAYER_ANCHOR_LEFT) != 0 && (this.layerFlags & UIElement.LAYER_ANCHOR_RIGHT) != 0) {
			float pct = (originalPositon.x + this.w / 2.0f) / previousBoundsWidth;
			newPosition.x = boundsWidth * pct - this.w / 2.0f;
		} else if ((this.layerFlags & UIElement.LAYER_ANCHOR_LEFT) != 0) {
			newPosition.x = 0;
			if (keepRelativePosition) {
				newPosition.x += originalPositon.x;
			}
		} else if ((this.layerFlags & UIElement.LAYER_ANCHOR_RIGHT) != 0) {
			if (keepRelativePosition) {
				newPosition.x = boundsWidth - (previousBoundsWidth - originalPositon.x);
			} else {
				newPosition.x = boundsWidth - this.w;
			}
		}
		if ((this.layerFlags & UIElement.LAYER_ANCHOR_ROOTCENTERX) != 0) {
			float pct = (this.root.originalCoords.x + this.root.w / 2.0f) / previousBoundsWidth;
			float offset = boundsWidth * pct - this.root.w / 2.0f;
			newPosition.x += offset;
		}
		if ((this.layerFlags & UIElement.LAYER_ANCHOR_BOTTOM) != 0 && (this.layerFlags & UIElement.LAYER_ANCHOR_TOP) != 0) {
			float pct = (originalPositon.y + this.h / 2.0f) / previousBoundsHeight;
			newPosition.y = boundsHeight * pct - this.h / 2.0f;
		} else if ((this.layerFlags & UIElement.LAYER_ANCHOR_BOTTOM) != 0) {
			if (keepRelativePosition) {
				newPosition.y = boundsHeight - (previousBoundsHeight - originalPositon.y);
			} else {
				newPosition.y = boundsHeight - this.h;
			}
		} else if ((this.layerFlags & UIElement.LAYER_ANCHOR_TOP) != 0) {
			newPosition.y = 0;
			if (keepRelativePosition) {
				newPosition.y += originalPositon.y;
			}
		}
		if ((this.layerFlags & UIElement.LAYER_ANCHOR_ROOTCENTERY) != 0) {
			float pct = (this.root.originalCoords.y + this.root.h / 2.0f) / previousBoundsHeight;
			float offset = boundsHeight * pct - this.root.h / 2.0f;
			newPosition.y += offset;
		}
		return newPosition;
	}
		
	/// <summary>
	/// Recomputes from originalCoords and moves stored move-animation endpoints by the same amount,
	/// so they keep their offset from the element. Children are anchored within the same bounds.
	/// </summary>
	public void AnchorInsideBounds (float boundsWidth, float boundsHeight, float previousBoundsWidth, float previousBoundsHeight) {
		Vector2 oldAnchorePosition = this.anchoredPosition;
		this.anchoredPosition = this.GetAnchoredPosition (new Vector2 (this.originalCoords.xMin, this.originalCoords.yMin), boundsWidth, boundsHeight, previousBoundsWidth, previousBoundsHeight, this.keepAnchoredRelativePosition);
		if (this.moveAnims != null) {
			for (int i = 0; i < this.moveAnims.Length; i++) {
				if (this.moveAnims [i] != null) {
					if (this.moveAnims [i].from != null) {
						float diffX = this.moveAnims [i].from [0] - oldAnchorePosition.x;
						float diffY = this.moveAnims [i].from [1] - oldAnchorePosition.y;
						this.moveAnims [i].from [0] = this.anchoredPosition.x + diffX;
						this.moveAnims [i].from [1] = this.anchoredPosition.y + diffY;
					}
					if (this.moveAnims [i].to != null) {
						float diffX = this.moveAnims [i].to [0] - oldAnchorePosition.x;
						float diffY = this.moveAnims [i].to [1] - oldAnchorePosition.y;
						this.moveAnims [i].to [0] = this.anchoredPosition.x + diffX;
						this.moveAnims [i].to [1] = this.anchoredPosition.y + diffY;
					}
				}
			}
		}
		this.SetPosition (this.anchoredPosition, false);
		if (this.children != null) {
			foreach (UIElement child in this.children) {
				child.AnchorInsideBounds (boundsWidth, boundsHeight
					, previousBoundsWidth, previousBoundsHeight);
			}
		}
	}

	private Vector2 TransformToWorld (float x, float y) {
		return this.TransformToWorld (new Vector2 (x, y));
	}

	/// <summary>
	/// Scales a 1x1 rect at the position around the anchors, then, when the parent has a non-zero
	/// original size, maps it to the same fraction of the parent's current size; the result is in
	/// the parent's current element units.
	/// </summary>
	private Vector2 TransformToWorld (Vector2 position) {
		float xscale, yscale;
		this.GetWorldScale (out xscale, out yscale);
		
		Rect p = new Rect (position.x, position.y, 1, 1);
		Rect scaledposition = this.ScaleAnchored (this.scaleX, this.scaleY, p);
		Vector2 newpos = new Vector2 (scaledposition.x, scaledposition.y);
		
		if (this.parent != null && this.parent.originalCoords.width != 0 && this.parent.originalCoords.height != 0) {
			Vector2 pct;
			pct.x = scaledposition.xMin / this.parent.originalCoords.width;
			pct.y = scaledposition.yMin / this.parent.originalCoords.height;
			
			newpos.x = pct.x * this.parent.rect.width;
			newpos.y = pct.y * this.parent.rect.height;
		}
		return newpos;
	}
	
	public void SetPosition (Vector2 newPosition) {
		SetPosition (newPosition, false);
	}

	/// <summary>
	/// x and y are rounded while rect keeps the exact floats. Scale-driven moves leave
	/// unscaledPosition alone, so later scales still start from the unscaled place. With
	/// pixelPerfectPosition the transform uses the rounded values; y is negated either way.
	/// </summary>
	private void SetPosition (Vector2 newPosition, bool dueToScale) {
		this.x = Mathf.RoundToInt (newPosition.x);
		this.y = Mathf.RoundToInt (newPosition.y);
		if (!dueToScale) {
			this.unscaledPosition = newPosition;
		}
		this.rect.x = newPosition.x;
		this.rect.y = newPosition.y;
		this.boundsrect = this.rect;
		
		bool positionChanged;
		if (this.pixelPerfectPosition) {
			Vector3 pos = new Vector3 (this.x, -this.y, 0);
			positionChanged = pos != this.transformCpnt.localPosition;
			this.transformCpnt.localPosition = pos;
		} else {
			Vector3 pos = new Vector3 (newPosition.x, -newPosition.y, 0);
			positionChanged = pos != this.transformCpnt.localPosition;
			this.transformCpnt.localPosition = pos;
		}
		this.positionNeedsUpdate = true;
		if (positionChanged) {
			this.positionRecursionID++;
		}
	}
		
	/// <summary>
	/// Scrollbars sit along their track at scrollvalue; other elements keep x and y.
	/// </summary>
	private void UpdatePosition (bool dueToScale) {
		if (!this.isScrollbar) {
			SetPosition (new Vector2 (this.x, this.y), dueToScale);
		} else {
			Vector2 posMin, posMax;
			this.GetScrollPositions (out posMin, out posMax);
			float xpos = Mathf.Lerp (posMin.x, posMax.x, this.scrollvalue);
			float ypos = Mathf.Lerp (posMin.y, posMax.y, this.scrollvalue);
			
			SetPosition (new Vector2 (xpos, ypos), dueToScale);
		}
	}

	/// <summary>
	/// Destroys the previous highlight quads, then builds one per rectangle from the text sprite
	/// one depth step in front of the text. Equal start and end return before the selection fields
	/// are changed.
	/// </summary>
	public void SelectCharacters (int start, int end) {
		if (this.selectionSprites != null) {
			for (int i = 0; i < this.selectionSprites.Length; i++) {
				this.selectionSprites [i].Destroy ();
			}
			this.selectionSprites = null;
		}
		if (start == end) {
			return;
		}
		UIBitmapTextSprite bitmapTextSprite = this.sprite as UIBitmapTextSprite;
		if (bitmapTextSprite != null) {
			selectionStart = start;
			selectionEnd = end;
			Rect[] rects = bitmapTextSprite.GetSelectionRectangles (start, end);
			if (rects != null) {
				selectionSprites = new UIImageSprite[rects.Length];
				for (int i = 0; i < rects.Length; i++) {
					selectionSprites [i] = (UIImageSprite)UISpriteMesh.CreateSprite (transformCpnt, "Selection", GUIStandards.instance.unityBlueTexture, Color.white,
					                                                                 rects [i], new Rect (0, 0, 1, 1), depth - UIElement.DEPTH_CHANGE, this.renderInMainCamera);
				}
			}
		}
	}

	public bool HasSelectedChars () {
		if (selectionStart == selectionEnd) {
			return false;
		}
		return true;
	}

	private void UpdateCharacterSelection () {
		this.SelectCharacters (selectionStart, selectionEnd);
	}

	/// <summary>
	/// Per axis, anchored on both sides keeps size and position; anchored on the near side grows
	/// away from it; on the far side grows toward the near one; unanchored grows around the centre.
	/// For example width 100 at x 50 scaled 1.5 stays at 50 when left-anchored, moves to 0 when
	/// right-anchored and to 25 when centred.
	/// </summary>
	private Rect ScaleAnchored (float scalex, float scaley, Rect original) {
		float theight = 0, twidth = 0, tx, ty;
		if ((this.layerFlags & UIElement.LAYER_ANCHOR_LEFT) != 0 && (this.layerFlags & UIElement.LAYER_ANCHOR_RIGHT) != 0) {
			twidth = original.width;
			tx = original.x;
		} else if ((this.layerFlags & UIElement.LAYER_ANCHOR_LEFT) != 0) {
			twidth = original.width * scalex;
			tx = original.x;
		} else if ((this.layerFlags & UIElement.LAYER_ANCHOR_RIGHT) != 0) {
			twidth = original.width * scalex;
			float xdiff = twidth - original.width;
			tx = original.x - xdiff;
		} else {
			twidth = original.width * scalex;
			float xdiff = twidth - original.width;
			tx = original.x - xdiff / 2.0f;
		}
		
		if ((this.layerFlags & UIElement.LAYER_ANCHOR_TOP) != 0 && (this.layerFlags & UIElement.LAYER_ANCHOR_BOTTOM) != 0) {
			theight = original.height;
			ty = original.y;
		} else if ((this.layerFlags & UIElement.LAYER_ANCHOR_BOTTOM) != 0) {
			theight = original.height * scaley;
			float ydiff = theight - original.height;
			ty = original.y - ydiff;
		} else if ((this.layerFlags & UIElement.LAYER_ANCHOR_TOP) != 0) {
			theight = original.height * scaley;
			ty = original.y;
		} else {
			theight = original.height * scaley;
			float ydiff = theight - original.height;
			ty = original.y - ydiff / 2.0f;
		}
		return new Rect (tx, ty, twidth, theight);
	}
	
	/// <summary>
	/// Scales around the centre on both axes.
	/// </summary>
	private Rect Scale (float scalex, float scaley, Rect original) {
		float newx, newy;
		float newwidth = original.width * scalex;
		float xdiff = newwidth - original.width;
		newx = original.x - xdiff / 2.0f;
		
		float newheight = original.height * scaley;
		xdiff = newheight - original.height;
		newy = original.y - xdiff / 2.0f;
		
		return new Rect (newx, newy, newwidth, newheight);
	}

	/// <summary>
	/// Modes 3 and above are the on versions of modes 0 to 2. A disabled button picks OnDisabled or
	/// Disabled by its on state; otherwise Disabled modes become Normal and the mode shifts by 3
	/// for on, e.g. requested 1 while on gives 4, and 4 while off gives 1. Non-buttons take the
	/// mode as given for modeFlags visibility. Children receive this resolved mode.
	/// </summary>
	internal void SetButtonMode (ButtonMode buttonMode) {
		if (this.isButton) {
			if (this.disabled) {
				if (this.on) {
					buttonMode = ButtonMode.OnDisabled;
				} else {
					buttonMode = ButtonMode.Disabled;
				}
			} else {
				if (buttonMode == ButtonMode.Disabled || buttonMode == ButtonMode.OnDisabled) {
					buttonMode = ButtonMode.Normal;
				}
				if (this.on && (int)buttonMode < 3) {
					buttonMode = (ButtonMode)((int)buttonMode + 3);
				} else if (!this.on && (int)buttonMode >= 3) {
					buttonMode = (ButtonMode)((int)buttonMode - 3);
				}
			}
		}
		this.buttonMode = buttonMode;
		if (this._parentEnableSprites) {
			this.EnableSprite (this.enabled);
		}
		if (this.children != null) {
			foreach (UIElement child in this.children) {
				child.SetButtonMode (buttonMode);
			}
		}
	}
	
	/// <summary>
	/// Any non-zero border selects nine-slice sprites.
	/// </summary>
	private bool IsScale9Grid () {
		if (this.borderLeft != 0 || this.borderRight != 0 || this.borderTop != 0 || this.borderBottom != 0) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Shows or hides the cursor characters at the cursor position inside the text sprite.
	/// </summary>
	private void SetCursorActive (bool active) {
		UIBitmapTextSprite bitmapTextSprite = this.sprite as UIBitmapTextSprite;
		if (bitmapTextSprite != null) {
			if (!string.IsNullOrEmpty (_textFieldCursor)) {
				int cursorPosition = textFieldCursorPosition == -1 ? Text.Length : textFieldCursorPosition;
				bitmapTextSprite.SetCharacterVisibility (cursorPosition, _textFieldCursor.Length, active);
			}
		}
	}

	/// <summary>
	/// Marks the text dirty so the next pass re-renders with or without the cursor string.
	/// </summary>
	private void SetCursorHidden (bool hidden) {
		cursorHidden = hidden;
		dirty = true;
		SetCursorActive (true);
	}

	private UIImageSprite[] selectionSprites;

	private int selectionStart;
	private int _selectionEnd;

	private Vector3 lastFramePosition;

	/// <summary>
	/// A counter raised on an element whose change must reach its descendants; PreDrawSprite
	/// compares each child's counter to its parent's and, when it is lower, copies the value and
	/// redoes the work.
	/// </summary>
	private int alphaRecursionID = 0;
	private int positionRecursionID = 0;
	private int boundsRecursionID = 0;
	private bool positionNeedsUpdate = true;

	/// <summary>
	/// True while a selection has hidden the cursor.
	/// </summary>
	private bool cursorHidden = false;

	internal string textFieldCursor {
		get {
			return this._textFieldCursor;
		}
		set {
			this._textFieldCursor = value;
		}
	}

	internal string textFieldPrefix {
		get {
			return this._textFieldPrefix;
		}
		// A non-empty prefix length is passed to the text sprite.
		set {
			this._textFieldPrefix = value;
			if (this.sprite != null) {
				UIBitmapTextSprite bitmapTextSprite = this.sprite as UIBitmapTextSprite;
				if (bitmapTextSprite != null && !string.IsNullOrEmpty (this._textFieldPrefix)) {
					bitmapTextSprite.SetNumPrefixChars (this._textFieldPrefix.Length);
				}
			}
		}
	}
	
	private int selectionEnd {
		get {
			return this._selectionEnd;
		}
		// Clamped to [prefix, length], or length plus 1 while the cursor is shown. The text then
		// scrolls to the last selected character, which is one before the end when the end is
		// after the start, e.g. start 2 and end 5 scroll to character 4. A character clipped on
		// the left triggers no scroll.
		set {
			if (this.cursorHidden) {
				this._selectionEnd = Mathf.Clamp (value, _textFieldPrefix.Length, Text.Length);
			} else {
				this._selectionEnd = Mathf.Clamp (value, _textFieldPrefix.Length, Text.Length + 1);
			}
			int finalSelectionEnd;
			if (this._selectionEnd > this.selectionStart) {
				finalSelectionEnd = Mathf.Clamp (this._selectionEnd - 1, _textFieldPrefix.Length, Text.Length);
			} else {
				finalSelectionEnd = this._selectionEnd;
			}
			UiCharClippedSide side = this.IsCharClipped (finalSelectionEnd);
			if (side == UiCharClippedSide.None) {
				this.SetTextScrollStartIndex (finalSelectionEnd, false);
			} else if (side == UiCharClippedSide.Right) {
				this.SetTextScrollStartIndex (finalSelectionEnd, true);
			}
		}
	}

	internal int textFieldCursorPosition {
		get {
			return this._textFieldCursorPosition;
		}
		// A position equal to the length is stored as -1, so later inserts keep the cursor at the
		// end; the text then scrolls to show the cursor.
		set {
			if (value == this.Text.Length) {
				this._textFieldCursorPosition = -1;
			} else {
				this._textFieldCursorPosition = value;
			}
			int finalSelectionEnd;
			if (this._textFieldCursorPosition == -1) {
				finalSelectionEnd = this.Text.Length;
			} else {
				finalSelectionEnd = this._textFieldCursorPosition;
			}
			UiCharClippedSide side	= this.IsCharClipped (finalSelectionEnd);
			if (side == UiCharClippedSide.None) {
				this.SetTextScrollStartIndex (finalSelectionEnd, false);
			} else if (side == UiCharClippedSide.Right) {
				this.SetTextScrollStartIndex (finalSelectionEnd, true);
			}
		}
	}

	/// <summary>
	/// A list base has listInfo with non-zero elemwidth; elemwidth 0 counts as not a list.
	/// listParentElement is set on list item clones to their list base.
	/// </summary>
	public ListInfo listInfo = null;
	private UIElement listParentElement = null;

	public UIElement cloneParent = null;

	public bool isDestroyed = false;
	internal object userdata;

	/// <summary>
	/// Acts only on a change. Buttons refresh their mode, text fields turned on reset to their
	/// prefix and show the cursor, and ButtonOnChanged bubbles through DoEvent.
	/// </summary>
	internal void SetOn (bool p) {
		if (p != this.on) {
			this.on = p;
			if (this.isButton) {
				this.SetButtonMode (this.buttonMode);
			}
			if (p && this.isTextField) {
				if (this.textFieldPrefix != string.Empty) {
					this.Text = this.textFieldPrefix;
				}
				if (this.textFieldCursor != string.Empty) {
					this.SetCursorActive (UISystem.instance.isCursorActive);
				}
			}
			this.DoEvent (UIEvent.ButtonOnChanged);
		}
	}

	/// <summary>
	/// A change refreshes the button mode, which picks the disabled variants.
	/// </summary>
	internal void SetDisabled (bool p) {
		if (p != this.disabled) {
			this.disabled = p;
			this.SetButtonMode (this.buttonMode);
		}
	}

	/// <summary>
	/// A scrollbar drag scrolls the list to the bar's value and stops bubbling.
	/// </summary>
	private bool OnListScroll (UIElement element, UIEvent ev) {
		if (ev == UIEvent.Drag) {
			ScrollList (element.scrollvalue);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Mouse y is flipped to the element's downward axis, then the drag is projected onto the
	/// track, e.g. a track from (0,0) to (0,200) dragged 50 further from a start value 0.2 gives
	/// 0.45.
	/// </summary>
	internal void DoScroll (Vector3 mouseDownLoc, Vector3 mouseLoc, float startingScroll) {
		mouseDownLoc.y = Screen.height - mouseDownLoc.y;
		mouseLoc.y = Screen.height - mouseLoc.y;
		Vector2 posMin, posMax;
		this.GetScrollPositions (out posMin, out posMax);
		Vector3 pos0 = new Vector3 (posMin.x, posMin.y, 0);
		Vector3 dir = new Vector3 (posMax.x, posMax.y, 0) - pos0;
		float dist = dir.magnitude;
		dir = dir.normalized;
		float dotd = Vector3.Dot (mouseDownLoc - pos0, dir);
		float dotm = Vector3.Dot (mouseLoc - pos0, dir);
		
		float scrollvalue = startingScroll + (dotm - dotd) / dist;
		this.SetScrollValue (scrollvalue, true);
	}
		
	internal int GetScrollStep () {
		if (this.listInfo != null && this.listInfo.elemwidth != 0) {
			return this.listInfo.scrollstep;
		}
		return 0;
	}

	/// <summary>
	/// Fraction of the whole scroll range covered by one step, e.g. step 3 of 12 gives 0.25.
	/// </summary>
	internal float GetScrollStepPct () {
		if (this.listInfo != null && this.listInfo.elemwidth != 0) {
			return (float)this.listInfo.scrollstep / (float)this.listInfo.maxscroll;
		}
		return 0;
	}

	/// <summary>
	/// Zeroing first makes SetScrollValue see a change and recompute the position.
	/// </summary>
	internal void UpdateScrollValue () {
		float oldscrollvalue = this.scrollvalue;
		this.scrollvalue = 0;
		SetScrollValue (oldscrollvalue, false);
	}

	/// <summary>
	/// Lists clamp to 0 to 1 and scroll. Other elements clamp, and on a change send Drag when
	/// asked, before moving along their track.
	/// </summary>
	internal void SetScrollValue (float newScrollValue, bool sendDragEvent = false) {
		if (this.listInfo != null && this.listInfo.elemwidth != 0) {
			newScrollValue = Mathf.Clamp01 (newScrollValue);
			ScrollList (newScrollValue);
			return;
		}
		
		newScrollValue = Mathf.Clamp01 (newScrollValue);
		if (newScrollValue != this.scrollvalue) {
			this.scrollvalue = newScrollValue;
			if (sendDragEvent) {
				this.DoEvent (UIEvent.Drag);
			}
			Vector2 posMin, posMax;
			this.GetScrollPositions (out posMin, out posMax);
			
			float xpos = Mathf.Lerp (posMin.x, posMax.x, this.scrollvalue);
			float ypos = Mathf.Lerp (posMin.y, posMax.y, this.scrollvalue);
			
			this.SetPosition (new Vector2 (xpos, ypos));
		}
	}

	/// <summary>
	/// Skips disabled elements not waiting to be enabled. For each kind and slot: the first frame
	/// at timer 0 plays the start sound and reports the start upward, the timer advances by
	/// deltaTime, reaching the end plays the end sound and either finishes or loops (ping-pong
	/// flips direction), and the interpolated value is applied. Fade slot 0 finishes only when
	/// fading out with disableAfterFade or disableOnEnd.
	/// </summary>
	internal void DoAnimation () {
		if (!this.enabled && !this.waitingForEnable) {
			return;
		}
		if (this.fadeAnims [0].isActive && this.fadeAnims [0].timer <= this.fadeAnims [0].delay + this.fadeAnims [0].time) {
			if (this.fadeAnims [0].timer == 0f) {
				if (this.fadeAnims [0].uiSoundIdAnimStart >= 1) {
					AudioClip clip = UICustomSounds.instance.GetClip (this.fadeAnims [0].uiSoundIdAnimStart);
					UISounds.instance.PlayUISound (clip, this.fadeAnims [0].uiVolumeAnimStart, this.fadeAnims [0].uiPitchAnimStart);
				}
				this.DoOnAnimationStarted ();
			}
			this.fadeAnims [0].timer += Time.deltaTime;
			bool fadeOut = this.fadeAnims [0].from > this.fadeAnims [0].to && !this.fadeAnims [0].reversed;
			float timeFactor = this.fadeAnims [0].GetCurrentPct (false);
			bool reversed = this.fadeAnims [0].reversed;
			if (timeFactor >= 1) {	// Hide
				if (this.fadeAnims[0].uiSoundIdAnimEnd >= 1) {
					AudioClip clip = UICustomSounds.instance.GetClip(this.fadeAnims[0].uiSoundIdAnimEnd);
					UISounds.instance.PlayUISound(clip, this.fadeAnims[0].uiVolumeAnimEnd, this.fadeAnims[0].uiPitchAnimEnd);
				}
				if (fadeOut && (this.disableAfterFade || this.fadeAnims [0].disableOnEnd)) {
					this.DoOnAnimationFinished ();
				} else if (this.fadeAnims [0].loop) {
					this.fadeAnims [0].timer = this.fadeAnims [0].delay;
					this.fadeAnims [0].reversed = this.fadeAnims [0].loopPingPong ? !this.fadeAnims [0].reversed : this.fadeAnims [0].reversed;
				}
			}
			if (reversed) {
				timeFactor = Mathf.Max (1.0f - timeFactor, 0);
			}
			// Alpha goes from from to to over the time factor and is pushed to the subtree.
			float alpha = this.fadeAnims [0].from + (this.fadeAnims [0].to - this.fadeAnims [0].from) * timeFactor;
			this.SetAlphaRecursively (alpha);
		}
		for (int i = 1; i < this.fadeAnims.Length; i++) {
			AnimInfo_Single anim = this.fadeAnims [i];
			if (anim.isActive && anim.timer <= anim.delay + anim.time) {
				if (fadeAnims [i].timer == 0f) {
					if (fadeAnims [i].uiSoundIdAnimStart >= 1) {
						AudioClip clip = UICustomSounds.instance.GetClip(anim.uiSoundIdAnimStart);
						UISounds.instance.PlayUISound(clip, anim.uiVolumeAnimStart, anim.uiPitchAnimStart);
					}
					this.DoOnAnimationStarted ();
				}
				anim.timer += Time.deltaTime;
				float timeFactor = anim.GetCurrentPct (false);
				bool reversed = anim.reversed;
				if (timeFactor >= 1) {	// Hide
					if (anim.uiSoundIdAnimEnd >= 1) {
						AudioClip clip = UICustomSounds.instance.GetClip(anim.uiSoundIdAnimEnd);
						UISounds.instance.PlayUISound(clip, anim.uiVolumeAnimEnd, anim.uiPitchAnimEnd);
					}
					if (anim.disableOnEnd) {
						this.DoOnAnimationFinished ();
						// A finished fade-in that disables still leaves the subtree at full alpha.
						if (anim.from < anim.to) {
							this.SetAlphaRecursively (1.0f);
						}
					} else if (anim.loop) {
						anim.timer = anim.delay;
						anim.reversed = anim.loopPingPong ? !anim.reversed : anim.reversed;
					}
				}
				
				if (reversed) {
					timeFactor = Mathf.Max (1.0f - timeFactor, 0);
				}
				float alpha = anim.from + (anim.to - anim.from) * timeFactor;
				this.SetAlphaRecursively (alpha);
			}
		}
		for (int i = 0; i < this.scaleAnims.Length; i++) {
			AnimInfo_Array anim = this.scaleAnims [i];
			if (anim.isActive && anim.timer < anim.delay + anim.time) {
				if (scaleAnims [i].timer == 0f) {
					if (scaleAnims [i].uiSoundIdAnimStart >= 1) {
						AudioClip clip = UICustomSounds.instance.GetClip(anim.uiSoundIdAnimStart);
						UISounds.instance.PlayUISound(clip, anim.uiVolumeAnimStart, anim.uiPitchAnimStart);
					}
					this.DoOnAnimationStarted ();
				}
				anim.timer += Time.deltaTime;
				float timeFactor = anim.GetCurrentPct (true);
				bool reversed = anim.reversed;
				if (timeFactor >= 1) {
					this.isScaling = false;
					if (anim.uiSoundIdAnimEnd >= 1) {
						AudioClip clip = UICustomSounds.instance.GetClip(anim.uiSoundIdAnimEnd);
						UISounds.instance.PlayUISound(clip, anim.uiVolumeAnimEnd, anim.uiPitchAnimEnd);
					}
					if (anim.disableOnEnd) {
						this.DoOnAnimationFinished ();
					} else if (anim.loop) {
						anim.timer = anim.delay;
						anim.reversed = anim.loopPingPong ? !anim.reversed : anim.reversed;
					}
				} else {
					this.isScaling = true;
				}
				
				if (reversed) {
					timeFactor = Mathf.Max (1.0f - timeFactor, 0);
				}
				// Both axes interpolate and are applied through SetScale.
				float newscalex = anim.from [0] + (anim.to [0] - anim.from [0]) * timeFactor;
				float newscaley = anim.from [1] + (anim.to [1] - anim.from [1]) * timeFactor;
				this.SetScale (newscalex, newscaley);
			}
		}
		for (int i = 0; i < this.pieAnims.Length; i++) {
			AnimInfo_Single anim = this.pieAnims [i];
			if (anim.isActive && anim.timer < anim.delay + anim.time) {
				if (pieAnims [i].timer == 0f) {
					if (pieAnims [i].uiSoundIdAnimStart >= 1) {
						AudioClip clip = UICustomSounds.instance.GetClip(anim.uiSoundIdAnimStart);
						UISounds.instance.PlayUISound(clip, anim.uiVolumeAnimStart, anim.uiPitchAnimStart);
					}
					this.DoOnAnimationStarted ();
				}
				anim.timer += Time.deltaTime;
				float timeFactor = anim.GetCurrentPct (false);
				bool reversed = anim.reversed;
				if (timeFactor >= 1) {	// Hide
					if (anim.uiSoundIdAnimEnd >= 1) {
						AudioClip clip = UICustomSounds.instance.GetClip(anim.uiSoundIdAnimEnd);
						UISounds.instance.PlayUISound(clip, anim.uiVolumeAnimEnd, anim.uiPitchAnimEnd);
					}
					if (anim.disableOnEnd) {
						this.DoOnAnimationFinished ();
					} else if (anim.loop) {
						anim.timer = anim.delay;
						anim.reversed = anim.loopPingPong ? !anim.reversed : anim.reversed;
					}
				}
				
				if (reversed) {
					timeFactor = Mathf.Max (1.0f - timeFactor, 0);
				}
				// The value is inverted into bar length, e.g. halfway from 0 to 1 gives 0.5,
				// starting at barstart.
				float newValue = 1.0f - (anim.from + (anim.to - anim.from) * timeFactor);
				this.SetBarValue (barstart, barstart + newValue);
			}
		}
		for (int i = 0; i < this.moveAnims.Length; i++) {
			AnimInfo_Array anim = this.moveAnims [i];
			if (anim.isActive && anim.timer < anim.delay + anim.time) {
				if (moveAnims [i].timer == 0f) {
					if (moveAnims [i].uiSoundIdAnimStart >= 1) {
						AudioClip clip = UICustomSounds.instance.GetClip(anim.uiSoundIdAnimStart);
						UISounds.instance.PlayUISound(clip, anim.uiVolumeAnimStart, anim.uiPitchAnimStart);
					}
					this.DoOnAnimationStarted ();
				}
				anim.timer += Time.deltaTime;
				
				// Endpoints are mapped every frame so current scale and parent size apply to the
				// path.
				Vector2 from = this.TransformToWorld (anim.from [0], anim.from [1]);
				Vector2 to = this.TransformToWorld (anim.to [0], anim.to [1]);
				
				float timeFactor = anim.GetCurrentPct (true);
				bool reversed = anim.reversed;
				if (timeFactor >= 1) {	// Hide
					if (anim.uiSoundIdAnimEnd >= 1) {
						AudioClip clip = UICustomSounds.instance.GetClip(anim.uiSoundIdAnimEnd);
						UISounds.instance.PlayUISound(clip, anim.uiVolumeAnimEnd, anim.uiPitchAnimEnd);
					}
					if (anim.disableOnEnd) {
						this.DoOnAnimationFinished ();
					} else if (anim.loop) {
						anim.timer = anim.delay;
						anim.reversed = anim.loopPingPong ? !anim.reversed : anim.reversed;
					}
				}
				
				if (reversed) {
					timeFactor = Mathf.Max (1.0f - timeFactor, 0);
				}
				float newx = from.x + (to.x - from.x) * timeFactor;
				float newy = from.y + (to.y - from.y) * timeFactor;
				this.SetPosition (new Vector2 (newx, newy));
			}
		}
		for (int i = 0; i < this.texAnims.Length; i++) {
			AnimInfo_Single anim = this.texAnims [i];
			// frameTimes are cumulative end times, so the last one is the whole length.
			float totalTime = frameTimes != null ? frameTimes [frameTimes.Length - 1] : 0;
			
			if (anim.isActive && anim.timer < anim.delay + totalTime) {
				if (texAnims [i].timer == 0f) {
					if (texAnims [i].uiSoundIdAnimStart >= 1) {
						AudioClip clip = UICustomSounds.instance.GetClip(anim.uiSoundIdAnimStart);
						UISounds.instance.PlayUISound(clip, anim.uiVolumeAnimStart, anim.uiPitchAnimStart);
					}
					this.DoOnAnimationStarted ();
				}
				anim.timer += Time.deltaTime;
				float timePct;
				if (anim.timer < anim.delay) {
					timePct = 0;
				} else {
					timePct = (anim.timer - anim.delay) / totalTime;
				}
				timePct = Mathf.Min (timePct, 1.0f);
				
				bool reversed = anim.reversed;
				if (timePct >= 1) {	// Hide
					if (anim.uiSoundIdAnimEnd >= 1) {
						AudioClip clip = UICustomSounds.instance.GetClip(anim.uiSoundIdAnimEnd);
						UISounds.instance.PlayUISound(clip, anim.uiVolumeAnimEnd, anim.uiPitchAnimEnd);
					}
					if (anim.disableOnEnd) {
						this.DoOnAnimationFinished ();
					} else if (anim.loop) {
						anim.timer = anim.delay;
						anim.reversed = anim.loopPingPong ? !anim.reversed : anim.reversed;
					}
				}
				
				if (reversed) {
					timePct = Mathf.Max (1.0f - timePct, 0);
				}
				// Position on the timeline, from to to, times the total; a frame is the first
				// whose end time is above it, e.g. ends {0.1, 0.2, 0.4} and 0.15 give frame 1. A
				// value at or past the last end leaves frame 0.
				float realTimePct = (anim.from + (anim.to - anim.from) * timePct) * totalTime;
				
				int frame = 0;
				for (int j = 0; j < this.numAnimFrames; j++) {
					if (realTimePct < frameTimes [j]) {
						if (j != 0) {
							if (realTimePct >= frameTimes [j - 1]) {
								frame = j;
								break;
							}
						} else {
							frame = j;
							break;
						}
					}
				}
				this.SetFrame (frame);
			}
		}
		if (this.children != null) {
			for (int i = 0; i < this.children.Length; i++) {
				this.children [i].DoAnimation ();
			}
		}
	}

	/// <summary>
	/// With a name, every state of that name on the root, compared in lowercase, has its elements
	/// switched. Without one, the subtree returns to each element's start state, except that
	/// children which are list bases are not visited, so neither they nor their items change.
	/// </summary>
	internal void SetEnabledTreeFromState (string stateName, bool enable, bool ignoreAnimations) {
		if (!string.IsNullOrEmpty (stateName)) {
			string stateNameLowercase = stateName.ToLowerInvariant ();
			if (this.root.uiStates != null) {
				for (int i = 0; i < this.root.uiStates.Length; i++) {
					if (this.root.uiStates [i].name == stateNameLowercase) {
						UIState state = this.root.uiStates [i];
						if (state.stateElements != null) {
							for (int j = 0; j < state.stateElements.Length; j++) {
								if (state.stateElements [j] != null) {
									state.stateElements [j].SetEnabled (enable, ignoreAnimations);
								}
							}
						}
					}
				}
			}
		} else {
			Stack<UIElement> searchStack = new Stack<UIElement> ();
			searchStack.Push (this);
			while (searchStack.Count != 0) {
				UIElement elem = searchStack.Pop ();
				elem.SetEnabled (elem.isEnabledOnStart, ignoreAnimations);
				if (elem.children != null) {
					for (int i = 0; i < elem.children.Length; i++) {
						if (elem.children [i].listInfo == null || elem.children [i].listInfo.elemwidth == 0) {
							searchStack.Push (elem.children [i]);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Plays the on or off sound. With ignoreAnimations the change is immediate. Otherwise the
	/// matching animation slots are armed through the subtree: enabling waits when any enable
	/// animation is pending, and DoOnAnimationStarted enables on the first frame; disabling records
	/// the pending count, local if any else the subtree's, e.g. 2 for a fade and a move, and
	/// DoOnAnimationFinished disables when the count reaches 0.
	/// </summary>
	internal void SetEnabled (bool p, bool ignoreAnimations) {
		if (p && this.uiSoundIdElementOn >= 1) {
			UISounds.instance.PlayUISound (UICustomSounds.instance.GetClip (this.uiSoundIdElementOn), this.uiVolumeElementOn, this.uiPitchElementOn);
		} else if (!p && this.uiSoundIdElementOff >= 1) {
			UISounds.instance.PlayUISound (UICustomSounds.instance.GetClip (this.uiSoundIdElementOff), this.uiVolumeElementOff, this.uiPitchElementOff);
		}
		
		if (ignoreAnimations) {
			this.enabled = p;
			this.UpdateEnabledParentingRecursive ();
		} else {
			this.SetEnabledAnimations (p, true);
			if (p) {
				if (this.GetNumLocalPendingAnimations (UiAnimActivationType.OnEnable) == 0) {
					if (this.GetNumPendingAnimations (UiAnimActivationType.OnEnable) == 0) {
						this.enabled = p;
						this.UpdateEnabledParentingRecursive ();
					} else {
						this.waitingForEnable = true;
						this.waitingForDisable = 0;
					}
				} else {
					this.waitingForEnable = true;
					this.waitingForDisable = 0;
				}
			} else {
				int numLocalAnims = this.GetNumLocalPendingAnimations (UiAnimActivationType.OnDisable);
				if (numLocalAnims == 0) {
					int numAnims = this.GetNumPendingAnimations (UiAnimActivationType.OnDisable);
					if (numAnims == 0) {
						this.enabled = p;
						this.UpdateEnabledParentingRecursive ();
					} else {
						this.waitingForDisable = numAnims;
						this.waitingForEnable = false;
					}
				} else {
					this.waitingForDisable = numLocalAnims;
					this.waitingForEnable = false;
				}
			}
		}
	}

	internal void SetEnabled (bool p) {
		this.SetEnabled (p, false);
	}

	/// <summary>
	/// Arms the slot for the new state and disarms the opposite one in the whole subtree.
	/// Descendants are marked as disabled by a parent, so their own finishing animations do not
	/// disable them.
	/// </summary>
	internal void SetEnabledAnimations (bool enabled, bool calledBySelf) {
		if (enabled) {
			this.EnableAnimations (UiAnimActivationType.OnDisable, false);
			this.EnableAnimations (UiAnimActivationType.OnEnable, true);
		} else {
			this.disableByParent = !calledBySelf;

			this.EnableAnimations (UiAnimActivationType.OnEnable, false);
			this.EnableAnimations (UiAnimActivationType.OnDisable, true);
		}
		if (this.children != null) {
			for (int i = 0; i < this.children.Length; i++) {
				this.children [i].SetEnabledAnimations (enabled, false);
			}
		}
	}

	private int waitingForDisable = 0;
	private bool waitingForEnable = false;
	private bool disableByParent = false;

	/// <summary>
	/// Reports upward. When the count goes from 1 to 0 the element is disabled unless a parent
	/// started the disable; the count never drops below 0.
	/// </summary>
	public void DoOnAnimationFinished () {
		if (this.waitingForDisable - 1 == 0) {
			this.waitingForDisable = 0;
			if (!this.disableByParent) {
				this.SetEnabled (false, true);
			}
		}
		this.waitingForDisable = Mathf.Max (this.waitingForDisable - 1, 0);
		if (this.parent != null) {
			this.parent.DoOnAnimationFinished ();
		}
	}

	public bool disableAfterFade = true;
	/// <summary>
	/// An element waiting to appear is enabled at the first animation frame; the report passes up
	/// so waiting ancestors also appear.
	/// </summary>
	public void DoOnAnimationStarted () {
		if (this.waitingForEnable) {
			this.waitingForEnable = false;
			this.SetEnabled (true, true);
		}
		if (this.parent != null) {
			this.parent.DoOnAnimationStarted ();
		}
	}

	public bool isScrollbar = false;

	/// <summary>
	/// Fallback for unhandled events: mouse up flips each linked toggle, mouse over and leave show
	/// and hide the tooltip, and text fields with selection enabled track drag selection and
	/// clicks.
	/// </summary>
	public void TriggerDefaultEvents (UIEvent ev) {
		if (ev == UIEvent.MouseUp && this.defaultToggleUIElements != null) {
			for (int i = 0; i < this.defaultToggleUIElements.Length; i++) {
				this.defaultToggleUIElements [i].SetOn (!this.defaultToggleUIElements [i].on);
			}
		}
		if (ev == UIEvent.MouseOver) {
			if (!string.IsNullOrEmpty (this.tooltipText)) {
				Vector2 mousePos = (Vector2)Input.mousePosition;
				mousePos = UISystem.instance.ScreenToGUIPoint (mousePos);
				mousePos.y = UISystem.instance.guiHeight - mousePos.y;
				UITooltip.instance.Show (tooltipText, this.depth);
			}
		}
		if (ev == UIEvent.MouseLeave) {
			if (!string.IsNullOrEmpty (this.tooltipText)) {
				UITooltip.instance.Hide ();
			}
		}
		if (this.isTextField && !UISystem.instance.disableTextSelection) {
			if (ev == UIEvent.MouseMoveOver) {
				Vector2 mousePos = (Vector2)Input.mousePosition;
				mousePos = UISystem.instance.ScreenToGUIPoint (mousePos);
				// Pointer positions left of the field step one character back and right of the box
				// one forward.
				int charIndex = this.GetSpaceBetweenCharsAtCoords (mousePos, 0, this._textFieldPrefix.Length);
				float thisXCoord = this.GetWorldPos ().x;
				if (mousePos.x < thisXCoord) {
					charIndex -= 1;
				}
				if (mousePos.x > thisXCoord + this.textw) {
					charIndex += 1;
				}
				this.selectionEnd = Mathf.Clamp (charIndex, _textFieldPrefix.Length, Text.Length);
				if (this.selectionStart != this.selectionEnd) {
					this.SetCursorHidden (true);
				}
				this.UpdateCharacterSelection ();
			}
			if (ev == UIEvent.MouseDown) {
				Vector2 mousePos = (Vector2)Input.mousePosition;
				mousePos = UISystem.instance.ScreenToGUIPoint (mousePos);
				int charIndex = this.GetSpaceBetweenCharsAtCoords (mousePos, 0, this._textFieldPrefix.Length);
				// A click collapses the selection at the clicked gap, never inside the prefix.
				selectionStart = Mathf.Max (charIndex, _textFieldPrefix.Length);
				selectionEnd = Mathf.Max (charIndex, _textFieldPrefix.Length);
				if (!string.IsNullOrEmpty (this._textFieldCursor)) {
					// When the cursor lies before the clicked gap, the gap index drops by one, and
					// a cursor hidden by a selection adds one back; the new position never goes
					// inside the prefix.
					if (textFieldCursorPosition != charIndex) {
						if (textFieldCursorPosition < charIndex && charIndex >= _textFieldPrefix.Length) {
							charIndex -= 1;
						}
						if (cursorHidden) {
							textFieldCursorPosition = Mathf.Max (charIndex + 1, _textFieldPrefix.Length);
						} else {
							textFieldCursorPosition = Mathf.Max (charIndex, _textFieldPrefix.Length);
						}
						SetCursorHidden (false);
					} else if (cursorHidden) {
						SetCursorHidden (false);
					}
				}
				this.UpdateCharacterSelection ();
			}
		}
	}

	internal float barstart = 0.0f;

	internal float scrollvalue = 0.0f;

	/// <summary>
	/// Reads the string from the root's string table; without a table it warns and writes an empty
	/// string.
	/// </summary>
	public void ChangeDataFromID (string key, string stringId) {
		if (this.isDummy) {
			return;
		}
		UIElement root = this.root;
		if (root != null && root.stringTable != null) {
			this.ChangeData (key, root.stringTable.GetString (stringId));
		} else {
			Util.DebugLogWarning ("Cannot find a string with the ID: " + stringId + " in the string table!");
			this.ChangeData (key, string.Empty);
		}
	}

	/// <summary>
	/// A substitution key writes the value into every registered element's slot and marks them for
	/// rebuild. Any other key is stored in the data table only when new or unequal by
	/// object.Equals.
	/// </summary>
	public void ChangeData (string key, object val) {
		if (this.isDummy) {
			return;
		}
		object list;
		if (this.subToElem.TryGetValue (key, out list)) {
			List<KeyValuePair<UIElement, int>> elems = list as List<KeyValuePair<UIElement, int>>;
			for (int i = 0; i < elems.Count; i++) {
				KeyValuePair<UIElement, int> kv = elems [i];
				UIElement elem = kv.Key;
				elem.subString.subobjects [kv.Value] = val;
				elem.subIsDirty = true;
			}
		} else {
			object oldval;
			if (!this.data.TryGetValue (key, out oldval) || !object.Equals(oldval, val)) {
				this.data [key] = val;
			}
		}
	}

	/// <summary>
	/// Lookup order: this table's substitution keys, the global UISystem ones, this data table,
	/// then global data. Substitution keys return the first registered element's value; null when
	/// absent or on the dummy.
	/// </summary>
	public object GetData (string key) {
		if (this.isDummy) {
			return null;
		}
		object list;
		if (this.subToElem.TryGetValue (key, out list)) {
			List<KeyValuePair<UIElement, int>> elems = list as List<KeyValuePair<UIElement, int>>;
			UIElement elem = elems [0].Key;
			return elem.subString.subobjects [elems [0].Value];
		} else if (UISystem.instance.subToElem.TryGetValue (key, out list)) {
			List<KeyValuePair<UIElement, int>> elems = list as List<KeyValuePair<UIElement, int>>;
			UIElement elem = elems [0].Key;
			return elem.subString.subobjects [elems [0].Value];
		} else {
			object val;
			if (this.data.TryGetValue (key, out val)) {			
				return val;
			}
			if (UISystem.instance.data.TryGetValue (key, out val)) {			
				return val;
			}
		}
		return null;
	}

	/// <summary>
	/// Every sprite is cast to UIImageSprite.
	/// </summary>
	public UIImageSprite[] GetSprites () {
		List<UIImageSprite> imagesprites = new List<UIImageSprite> ();
		if (this.sprite != null) {
			imagesprites.Add ((UIImageSprite)this.sprite);
		}
		if (this.subSprites != null) {
			for (int i = 0; i < this.subSprites.Length; i++) {
				if (this.subSprites [i] != null) {
					imagesprites.Add ((UIImageSprite)this.subSprites [i]);
				}
			}
		}
		if (this.overrideSprite != null) {
			imagesprites.Add ((UIImageSprite)this.overrideSprite);
		}
		return imagesprites.ToArray ();
	}

	public void DoDialog (UIElement dialogElement) {
		UISystem.instance.AddDialog (this, dialogElement);
	}

	/// <summary>
	/// Turns the element into a pool of disabled clones added to its parent's children, each with
	/// its own data table and paired with a world object slot; the element itself is disabled and
	/// registered with UISystem. An element that is already a list is refused. It needs a parent.
	/// </summary>
	public void MakeWorldCopies (int count, Vector3 worldOffset, Vector2 screenOffset) {
		if (this.listInfo != null && this.listInfo.elemwidth != 0) {
			Util.DebugLog ("Can't prepare '" + name + "' for world linkage because it's already a list.");
			return;
		}

		UISystem.instance.worldElements.Add (this);
		
		this.listInfo = new ListInfo ();
		this.listInfo.listbase = this;
		this.listInfo.listmode = ListMode.LinkedToWorld;
		this.listInfo.elemcount = count;

		List<UIElement> elems = new List<UIElement>(this.parent.children);

		this.listInfo.listelems = new UIElement[this.listInfo.elemcount];
		this.listInfo.worldobjs = new GameObject[this.listInfo.elemcount];
		this.listInfo.worldOffset = worldOffset;
		this.listInfo.screenOffset = screenOffset;
		for (int i = 0; i < this.listInfo.elemcount; i++) {
			UIElement clone = UIElement.Clone (this, this.parent, true, null);
			clone.listIndex = i;
			elems.Add (clone);
			this.listInfo.listelems [i] = clone;
			clone.SetEnabled (false);
		}
		this.parent.children = elems.ToArray ();
		
		this.SetEnabled (false);

	}

	/// <summary>
	/// Linear search of the pool; null when not found.
	/// </summary>
	public UIElement GetElementForWorldObject (GameObject obj) {
		if (obj == null ) {
			return null;
		}
		for (int i = 0; i < this.listInfo.elemcount; ++i) {
			if (this.listInfo.worldobjs[i] == obj) {
				return this.listInfo.listelems[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Builds a pool of 8 on first use. The first free slot is claimed, enabled and sent
	/// ListChanged so callbacks can fill it; null is returned when every slot is taken.
	/// </summary>
	public UIElement AddWorldObject (GameObject obj) {
		if (obj == null ) {
			Util.DebugLog ("attaching element '" + this.name + "' to null object");
		}
		if (this.listInfo == null || this.listInfo.elemcount == 0) {
			MakeWorldCopies (8, Vector3.zero, Vector2.zero);
		}
		for (int i = 0; i < this.listInfo.elemcount; i++) {
			if (this.listInfo.worldobjs [i] == null) {
				this.listInfo.worldobjs [i] = obj;
				this.listInfo.listelems [i].SetEnabled (true);
				this.listInfo.listelems [i].DoEvent (UIEvent.ListChanged);
				return this.listInfo.listelems[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Frees the first slot holding the object and disables its element.
	/// </summary>
	public void RemoveWorldObject (GameObject obj) {
		for (int i = 0; i < this.listInfo.elemcount; i++) {
			if (this.listInfo.worldobjs [i] == obj) {
				this.listInfo.worldobjs [i] = null;
				this.listInfo.listelems [i].SetEnabled (false);
				break;
			}
		}
	}

	/// <summary>
	/// Creates xelems times yelems clones of this element, with its current children, as new
	/// children on a grid, then destroys the old children and this element's sprites so it remains
	/// an invisible list base. maxscroll here is whole rows, e.g. 10 items in 2 columns by 3 rows
	/// give (10 - 6 + 1) / 2 * 2 = 4; UpdateList recomputes it. Vertical lists fill rows,
	/// horizontal ones columns; top-right mirrors the columns, and smooth horizontal lists reserve
	/// one extra column.
	/// </summary>
	public void MakeList (int length, int scrollstep, int xelems, int yelems, float xspacing, float yspacing, Rect listBounds, ListMode mode, ListInfo.ListStart listStart, ListInfo.ListRowOffset rowOffset, float offsetAmount, bool isHorizontal, bool useClipping) {
		if (this.isDummy) {
			return;
		}

		this.listInfo = new ListInfo ();

		this.listInfo.listbase = this;
		this.listInfo.elemwidth = xelems;
		this.listInfo.elemcount = xelems * yelems;
		this.listInfo.listcount = length;
		this.listInfo.maxscroll = (length - this.listInfo.elemcount + xelems - 1) / xelems * xelems;
		this.listInfo.scrollstep = scrollstep;
		this.listInfo.listmode = mode;
		this.listInfo.xspacing = xspacing;
		this.listInfo.yspacing = yspacing;
		this.listInfo.listStart = listStart;
		this.listInfo.rowOffset = rowOffset;
		this.listInfo.rowOffsetAmount = offsetAmount;
		this.listInfo.isHorizontal = isHorizontal;
		this.listInfo.useClipping = useClipping;

		List<UIElement> elems = new List<UIElement> ();
		this.listInfo.listelems = new UIElement[this.listInfo.elemcount];
		this.listInfo.scrollbounds [0] = listBounds.xMin;
		this.listInfo.scrollbounds [1] = listBounds.yMin;
		this.listInfo.scrollbounds [2] = listBounds.width;
		this.listInfo.scrollbounds [3] = listBounds.height;

		for (int i = 0; i < this.listInfo.elemcount; i++) {
			int xidx = 0;
			int yidx = 0;

			if (!this.listInfo.isHorizontal) {
				//normal list
				if (this.listInfo.listStart == ListInfo.ListStart.TopLeft) {
					xidx = i % xelems;
					yidx = i / xelems;
				} else if (this.listInfo.listStart == ListInfo.ListStart.TopRight) {
					xidx = xelems - 1 - (i % xelems);
					yidx = i / xelems;
				}
			} else {
				// rotated list;
				if (this.listInfo.listStart == ListInfo.ListStart.TopLeft) {
					xidx = i / yelems;
					yidx = i % yelems;
				} else if (this.listInfo.listStart == ListInfo.ListStart.TopRight) {
					if (this.listInfo.listmode == ListMode.SmoothScroll) {
						xidx = xelems - 2 - i / yelems;
					} else {
						xidx = xelems - 1 - i / yelems;
					}
					yidx = i % yelems;
				}
			}
			
			// Clones are made before the old children are destroyed, because cloning copies them.
			UIElement elem = UIElement.Clone (this, this, true, null);

			elem.listParentElement = this;

			Vector2 elemOffset = GetRowOffset (xidx, yidx, rowOffset, offsetAmount);

			// Spacing times grid index plus the row offset, recorded as the clone's original
			// coordinates before scaling is reapplied.
			elem.SetPosition (new Vector2 (xspacing * xidx, yspacing * yidx) + elemOffset);
			elem.SetOriginalCoords ();
			elems.Add (elem);
			this.listInfo.listelems [i] = elem;
			elem.UpdateScale ();
		}
		
		if (this.children != null) {
			UIElement[] oldElems = new UIElement[this.children.Length];
			Array.Copy (this.children, oldElems, this.children.Length);
			for (int i = 0; i < oldElems.Length; i++) {
				oldElems [i].Destroy ();
			}
		}
		this.children = elems.ToArray ();
		this.SetEnabled (true, true);
		this.EnableSprite (false);
		if (this.sprite != null) {
			this.sprite.Destroy ();
		}
		if (this.overrideSprite != null) {
			this.overrideSprite.Destroy ();
		}
		if (this.subSprites != null) {
			for (int i = 0; i < this.subSprites.Length; i++) {
				if (this.subSprites [i] != null) {
					this.subSprites [i].Destroy ();
				}
			}
		}
		this.sprite = null;
		this.overrideSprite = null;
		this.subSprites = null;
		
		this.UpdateList ();
	}

	/// <summary>
	/// Stagger offsets only odd columns or rows, e.g. StaggerRows with 10 shifts rows 1, 3 and 5 by
	/// 10 in x.
	/// </summary>
	public static Vector2 GetRowOffset (int xidx, int yidx, ListInfo.ListRowOffset rowOffset, float offsetAmount) {
		switch (rowOffset) {
		case ListInfo.ListRowOffset.None:
		default:
			return Vector2.zero;
		case ListInfo.ListRowOffset.OffsetColumns:
			return new Vector2 (0, xidx * offsetAmount);
		case ListInfo.ListRowOffset.OffsetRows:
			return new Vector2 (yidx * offsetAmount, 0);
		case ListInfo.ListRowOffset.StaggerColumns:
			return new Vector2 (0, (xidx % 2) * offsetAmount);
		case ListInfo.ListRowOffset.StaggerRows:
			return new Vector2 ((yidx % 2) * offsetAmount, 0);
		}
	}
	
	/// <summary>
	/// Spacing here is the gap between elements. More than one row scrolls a whole row per step,
	/// and smooth scrolling adds a row so a partly scrolled row stays filled. Bounds begin one gap
	/// before the first element, e.g. 100x20 elements with gap 5 in 1 column by 4 rows give (-5,
	/// -5, 110, 105).
	/// </summary>
	public void MakeList (int length, int xelems, int yelems, float xspacing, float yspacing, bool smoothscroll) {
		if (this.isDummy) {
			return;
		}

		int extrascroll = 1;
		int actualelemheight = yelems;
		if (yelems <= 1) {
			yelems = 1;
		} else {
			extrascroll = xelems;
			if (smoothscroll) {
				yelems++;
			}
		}
		ListMode mode = ListMode.StepScroll;
		if (smoothscroll) {
			mode = ListMode.SmoothScroll;
		}

		float actualxspace = xspacing + this.originalCoords.width;
		float actualyspace = yspacing + this.originalCoords.height;

		Rect listBounds = new Rect (-xspacing, -yspacing, actualxspace * xelems + xspacing, actualyspace * actualelemheight + yspacing);
		this.MakeList (length, extrascroll, xelems, yelems, actualxspace, actualyspace, listBounds, mode, ListInfo.ListStart.TopLeft, ListInfo.ListRowOffset.None, 0f, false, true);
	}

	/// <summary>
	/// One column of count rows, stepping one item, bounded by the parent and not clipped.
	/// </summary>
	public void MakeDummyList (int count) {
		if (this.isDummy) {
			return;
		}

		this.MakeList (count, 1, 1, count, 0.0f, 0.0f, new Rect (0, 0, parent.originalCoords.width, parent.originalCoords.height), ListMode.StepScroll, ListInfo.ListStart.TopLeft, ListInfo.ListRowOffset.None, 0f, false, false);
	}

	public void MakeDummyList (int count, int startinglength) {
		if (this.isDummy) {
			return;
		}
		this.MakeList (startinglength, 1, 1, count, 0.0f, 0.0f, new Rect (0, 0, parent.originalCoords.width, parent.originalCoords.height), ListMode.StepScroll, ListInfo.ListStart.TopLeft, ListInfo.ListRowOffset.None, 0f, false, false);
	}

	/// <summary>
	/// Grid counts come from the parent's size over element offset plus size, e.g. a 300x200 parent
	/// and a 100x40 element at (0,10) fit 3 columns and 4 rows (5 when smooth), stepping 3. Bounds
	/// are the parent's position relative to this element.
	/// </summary>
	public void MakeList (int length, bool smoothscroll) {
		int xelems = (int)(this.parent.originalCoords.width / (this.originalCoords.xMin + this.originalCoords.width));
		if (xelems < 1) {
			xelems = 1;
		}
		int extrascroll = 1;
		int yelems = (int)(this.parent.originalCoords.height / (this.originalCoords.yMin + this.originalCoords.height));
		if (yelems <= 1) {
			yelems = 1;
		} else {
			extrascroll = xelems;
			if (smoothscroll) {
				yelems++;
			}
		}

		ListMode mode = ListMode.StepScroll;
		if (smoothscroll) {
			mode = ListMode.SmoothScroll;
		}
		
		Vector2 parentpos = this.parent.GetWorldPos ();
		Vector2 childpos = this.GetWorldPos ();
		Rect listBounds = new Rect (parentpos.x - childpos.x, parentpos.y - childpos.y, this.parent.originalCoords.width, this.parent.originalCoords.height);
		this.MakeList (length, extrascroll, xelems, yelems, this.originalCoords.xMin + this.originalCoords.width, this.originalCoords.yMin + this.originalCoords.height, listBounds, mode, ListInfo.ListStart.TopLeft, ListInfo.ListRowOffset.None, 0f, false, true);
	}

	public void MakeList (int length, bool smoothscroll, ListInfo.ListStart start_point) {
		if (this.isDummy) {
			return;
		}

		int maxx = (int)(this.parent.originalCoords.width / (this.originalCoords.xMin + this.originalCoords.width));
		if (maxx < 1) {
			maxx = 1;
		}
		int extrascroll = 1;
		int maxy = (int)(this.parent.originalCoords.height / (this.originalCoords.yMin + this.originalCoords.height));
		if (maxy <= 1) {
			maxy = 1;
		} else {
			extrascroll = maxx;
			if (smoothscroll) {
				maxy++;
			}
		}

		ListMode mode = ListMode.StepScroll;
		if (smoothscroll) {
			mode = ListMode.SmoothScroll;
		}
		
		Vector2 parentpos = this.parent.GetWorldPos ();
		Vector2 childpos = this.GetWorldPos ();
		Rect listBounds = new Rect (parentpos.x - childpos.x, parentpos.y - childpos.y, this.parent.originalCoords.width, this.parent.originalCoords.height);
		this.MakeList (length, extrascroll, maxx, maxy, this.originalCoords.xMin + this.originalCoords.width, this.originalCoords.yMin + this.originalCoords.height, listBounds, mode, start_point, ListInfo.ListRowOffset.None, 0f, false, true);
	}

	/// <summary>
	/// Scroll index counts items, clamped to [0, MaxScroll]; at the maximum 0.999 is passed as the
	/// fractional offset.
	/// </summary>
	public void ScrollListTo (float scrollidx) {
		if (this.listInfo == null || this.listInfo.elemwidth == 0) {
			Util.DebugLog ("element '" + this.name + "' is not a list.");
			return;
		}
		if (this.listInfo.listmode != ListMode.SmoothScroll && this.listInfo.listmode != ListMode.StepScroll) {
			Util.DebugLog ("element '" + this.name + "' is not a scrollable list.");
			return;
		}
		
		float max = this.MaxScroll;
		float newscrolldiff = 0.0f;
		if (scrollidx < 0) {
			scrollidx = 0.0f;
		}
		if (scrollidx >= max) {
			scrollidx = max;
			newscrolldiff = 0.999f;
		}

		int oldscroll = (int)this.listInfo.listscroll;
		this.listInfo.listscroll = scrollidx;
		this.UpdateScroll (oldscroll, newscrolldiff);
	}

	/// <summary>
	/// The upper limit lets the last step's fraction be reached: maxscroll plus step minus 0.001
	/// when smooth, plus 0.99 otherwise.
	/// </summary>
	private float MaxScroll {
		get {
			if (this.listInfo == null || this.listInfo.elemwidth == 0) {
				return 0;
			}
			if (this.listInfo.listmode == ListMode.SmoothScroll) {
				return (this.listInfo.maxscroll + this.listInfo.scrollstep - 0.001f);
			} else {
				return (this.listInfo.maxscroll + 0.99f);
			}
		}
	}

	/// <summary>
	/// The fraction becomes an item index, snapped down to a multiple of the step with the
	/// remainder kept for smooth offsets, e.g. maxscroll 4, step 2, smooth, 0.5 give 2.995, so
	/// index 2 and remainder 0.995.
	/// </summary>
	public void ScrollList (float scrollpct) {
		if (this.listInfo == null || this.listInfo.elemwidth == 0) {
			Util.DebugLog ("element '" + this.name + "' is not a list.");
			return;
		}
		if (this.listInfo.listmode != ListMode.SmoothScroll && this.listInfo.listmode != ListMode.StepScroll) {
			Util.DebugLog ("element '" + this.name + "' is not a scrollable list.");
			return;
		}

		int oldlistscroll = (int)this.listInfo.listscroll;
		if (this.listInfo.maxscroll == 0) {
			this.listInfo.listscroll = 0;
		} else {
			if (this.listInfo.listmode == ListMode.SmoothScroll) {
				this.listInfo.listscroll = scrollpct * (this.listInfo.maxscroll + this.listInfo.scrollstep - 0.01f);
			} else {
				this.listInfo.listscroll = scrollpct * (this.listInfo.maxscroll + 0.99f);
			}
		}
		float extrascroll = this.listInfo.listscroll % this.listInfo.scrollstep;
		this.listInfo.listscroll -= extrascroll;
		if (this.listInfo.listscroll < 0) {
			this.listInfo.listscroll = 0;
		}
		this.UpdateScroll (oldlistscroll, extrascroll);
	}

	/// <summary>
	/// Items are rebound only when the whole first index changes. In smooth mode every item shifts
	/// by the remainder as a fraction of a cell, e.g. 0.995 / 2 is about half a cell; single-row
	/// vertical lists and horizontal lists shift along x, others along y, and top-right horizontal
	/// lists shift the other way.
	/// </summary>
	private void UpdateScroll (int oldlistscroll, float extrascroll) {
		this.listInfo.extrascroll = extrascroll;
		int newlistscroll = (int)this.listInfo.listscroll;
		
		if (newlistscroll != oldlistscroll) {
			this.UpdateList ();
		}
		
		if (this.listInfo.listmode == ListMode.SmoothScroll) {
			extrascroll /= this.listInfo.scrollstep;
			int len = this.listInfo.elemwidth;
			int verticalCount = this.listInfo.elemcount / len;

			
			for (int i = 0; i < this.listInfo.elemcount; i++) {
				UIElement elem = this.listInfo.listelems [i];
				
				float xpos = 0;
				float ypos = 0;
				
				if (!this.listInfo.isHorizontal) {
					if (this.listInfo.listStart == ListInfo.ListStart.TopLeft) {
						xpos = i % len;
						ypos = i / len;
					} else if (this.listInfo.listStart == ListInfo.ListStart.TopRight) {
						xpos = len - 1 - i % len;
						ypos = i / len;

					}
				} else {
					if (this.listInfo.listStart == ListInfo.ListStart.TopLeft) {
						xpos = i / verticalCount;
						ypos = i % verticalCount;
					} else if (this.listInfo.listStart == ListInfo.ListStart.TopRight) {
						if (this.listInfo.listmode == ListMode.SmoothScroll) {
							xpos = len - 2 - i / verticalCount;
						} else {
							xpos = len - 1 - i / verticalCount;
						}
						ypos = i % verticalCount;
					}
				}

				if (this.listInfo.isHorizontal) {
					if (this.listInfo.listStart == ListInfo.ListStart.TopRight) {
						xpos += extrascroll;
					} else {
						xpos -= extrascroll;
					}
				} else {
					if (this.listInfo.elemcount == this.listInfo.elemwidth) {
						xpos -= extrascroll;
					} else {
						ypos -= extrascroll;
					}
				}
				Vector2 newpos = new Vector2 (this.listInfo.xspacing * xpos, this.listInfo.yspacing * ypos);
				elem.SetPosition (newpos);
			}
		}
	}

	public void UpdateList (int newlistcount) {
		if (this.listInfo == null || this.listInfo.elemwidth == 0) {
			Util.DebugLogWarning (this.name + " is not a list!");
			return;
		}
		this.listInfo.listcount = newlistcount;
		this.UpdateList ();
	}

	/// <summary>
	/// maxscroll is recomputed as the item overflow rounded up to a whole step and never below 0,
	/// e.g. 10 items, 6 slots and step 2 give 4. Each slot gets first index plus slot number,
	/// passed to its descendants; slots past the item count are switched off, the rest switched on
	/// and sent ListChanged, which bubbles to the list base's callbacks.
	/// </summary>
	public void UpdateList () {
		if (this.listInfo == null || this.listInfo.elemwidth == 0) {
			Util.DebugLogError (this.name + " is not a list!");
			return;
		}

		this.listInfo.maxscroll = Mathf.Max ((this.listInfo.listcount - this.listInfo.elemcount + this.listInfo.scrollstep - 1) / this.listInfo.scrollstep * this.listInfo.scrollstep, 0);
		if (this.listInfo.listscroll > this.listInfo.maxscroll) {
			this.listInfo.listscroll = this.listInfo.maxscroll;
		}
		
		int listscroll = (int)this.listInfo.listscroll;
		for (int i = 0; i < this.listInfo.elemcount; i++) {
			UIElement elem = this.listInfo.listelems [i];
			elem.SetListIndex (listscroll + i);
			if (elem.listIndex < this.listInfo.listcount) {
				elem.SetEnabled (true, true);
				elem.DoEvent (UIEvent.ListChanged);
			} else {
				elem.SetEnabled (false, true);
			}
		}
	}

	/// <summary>
	/// Refreshes one visible slot through its callbacks.
	/// </summary>
	public void UpdateListElement (int idx) {
		this.listInfo.listelems [idx].DoEvent (UIEvent.ListChanged);
	}

	/// <summary>
	/// -1 means the element is not a list item.
	/// </summary>
	internal int listIndex = -1;
	private void SetListIndex (int index) {
		this.listIndex = index;
		if (this.children != null) {
			foreach (UIElement child in this.children) {
				child.SetListIndex (index);
			}
		}
	}

	public UISprite DebugGetSprite () {
		return this.sprite;
	}

	/// <summary>
	/// Detaches from the parent first, so a child's Destroy removes it from the array before the
	/// next step. Sprites and children are destroyed, children from a snapshot since each rewrites
	/// this array, the resolution handler and references are dropped, the name registry entry is
	/// removed, and the GameObject is destroyed. transformCpnt is then null, so the element must
	/// not be used again.
	/// </summary>
	public void Destroy () {
		if (this.parent != null) {
			if (this.parent.children.Length > 1) {
				List<UIElement> childlist = new List<UIElement> ();
				for (int i = 0; i < this.parent.children.Length; i++) {
					if (this.parent.children [i] != this) {
						childlist.Add (this.parent.children [i]);
					}
				}
				this.parent.children = childlist.ToArray ();
			} else {
				this.parent.children = null;
			}
			this.parent = null;
		}
		if (this.sprite != null) {
			this.sprite.Destroy ();
			this.sprite = null;
		}
		if (this.overrideSprite != null) {
			this.overrideSprite.Destroy ();
			this.overrideSprite = null;
		}
		if (this.subSprites != null) {
			foreach (UISprite subsprite in this.subSprites) {
				if (subsprite != null) {
					subsprite.Destroy ();
				}
			}
			this.subSprites = null;
		}
		if (this.children != null) {
			UIElement[] oldElems = new UIElement[this.children.Length];
			Array.Copy (this.children, oldElems, this.children.Length);
			for (int i = 0; i < oldElems.Length; i++) {
				oldElems [i].Destroy ();
			}
		}
		
		if (this.showFullscreen) {
			UISystem.instance.OnResolutionChanged -= instance_OnResolutionChanged;
		}
		this.uiStates = null;
		this.enableCallback = null;
		this.listInfo = null;
		this.defaultToggleUIElements = null;
		if (this.callbacks != null) {
			this.callbacks.Clear();
		}
		if (this.allElements != null) {
			List<UIElement> namedElements;
			if (this.allElements.TryGetValue (this.name, out namedElements)) {
				namedElements.Remove (this);
			}
		}
		this.tex = null;
		this.overrideTex = null;
		this.subTexes = null;
		this.fontXml = null;
		this.animFrames = null;
		this.isDestroyed = true;
		GameObject.Destroy(this.transformCpnt.gameObject);
		this.transformCpnt = null;
	}

	public void AddCallbackAndMakeInteractive (UICallback callback) {
		this.AddCallback (callback);
		this.isInteractive = true;
	}

	#region copy_pasted_declarations
	/// <summary>
	/// Ids are what FindByID, state lists, scrollbarId and saved callback parameters refer to.
	/// </summary>
	public int id; // set on instantiate
	
	/// <summary>
	/// Position and size in the parent's units with y growing downward; SetPosition rounds them to
	/// whole numbers.
	/// </summary>
	public int x;
	public int y;
	public int w;
	public int h;
	public float depth;	// set on load
	public Rect originalCoords;
	public Vector2 anchoredPosition;
	public Vector2 unscaledPosition;
	public Rect originalBounds;
	
	/// <summary>
	/// Saved {x, y, w, h} entries that LoadTextures copies into positions.
	/// </summary>
	public SerializableFloatArray[] serializablePositions;
	
	// convert to floatreferenced on post instantiate
	public float[][] positions;
	public Color originalColor;
	public string texture;
	public string fileRef;
	
	public bool isFont;
	public bool isButton;
	public bool isInteractive;
	public bool isFontEffect;
	public bool isEnabledOnStart;
	
	public bool isTemplate;	// defined in editor
	
	public int instanceOfGroup;	// set on instantiate
	
	public float[] underlayColor;
	public float[] overlayColor;
	
	public float[] overlayTexScale;
	public float[] overlayTexOffset;
	public string overlayTexName;
	
	/// <summary>
	/// modeFlags holds one bitmask per texture for buttons; for other elements modeFlags[0] lists
	/// the button modes in which the element shows.
	/// </summary>
	public int layerFlags;
	public int[] modeFlags;
	public string text;
	public CallbackData[] savedCallbacks;	// set on instantiate
	public float textx;
	public float texty;
	public float textw;
	public float texth;
	public string label;
	internal SubstitutionString subString;	// set on instantiate
	public TextStyle[] styles;
	public ParagraphStyle[] paragraphStyles;
	public UIState[] uiStates;	// set on post instantiate
	public UIStringTable stringTable;
	public UIElement[] children;	// set on instantiate
	/// <summary>
	/// 2x2 text transform read as m00, m10, m01, m11 in that order.
	/// </summary>
	public float[] transform;
	public bool isTransparent;
	public bool isSkew;
	public bool isPie;
	public bool isBar;
	
	public bool showFullscreen;
	public bool fullscreenKeepAspect;

	public bool renderInMainCamera = false; // define in editor

	public int borderLeft;
	public int borderRight;
	public int borderTop;
	public int borderBottom;

	public string tooltipText;

	public float depthOffset;

	public bool dragToActivate;
	
	public float skewOffsetTopLeft;
	public float skewOffsetBottomLeft;
	public float skewOffsetTopRight;
	public float skewOffsetBottomRight;
	
	public float pieAngle;

	public float initialRotationAngle;

	public float rotationAngle;

	/// <summary>
	/// Read as TextAnchor when text sprites are built and drawn.
	/// </summary>
	private int anchor;
	
	// section reserved for data, not to be instantiated
	private Dictionary<string, object> data;
	/// <summary>
	/// Maps each substitution key to a list of (element, slot index) pairs; data holds other keys
	/// and values.
	/// </summary>
	private Dictionary<string, object> subToElem;
	/// <summary>
	/// Index into subSprites and subTexes for buttons.
	/// </summary>
	internal ButtonMode buttonMode;
	internal bool on;
	internal bool disabled;
	internal UIEnableCallback enableCallback;	// set on post instantiate
	internal Transform transformCpnt; // set on LoadTexture
	public UIElement parent; // set on LoadTextures
	private Dictionary<string, List<UIElement>> allElements;   // set on LoadTexture
	private Texture2D tex;
	private Texture2D overrideTex; // define through script
	private Texture2D[] subTexes;
	private Rect rect;   // set on LoadTexture
	public Rect boundsrect;
	private Font font;
	private GUIStyle style;   // set on draw
	private TextAsset fontXml;
	private UISprite sprite; // define through script
	private UISprite overrideSprite; // define through script
	/// <summary>
	/// Eight slots indexed by button mode.
	/// </summary>
	private UISprite[] subSprites;
	/// <summary>
	/// Indexed by activation type; InitAnims ensures at least four non-null slots.
	/// </summary>
	public AnimInfo_Single[] fadeAnims;
	public AnimInfo_Array[] scaleAnims;
	public AnimInfo_Single[] pieAnims;
	public AnimInfo_Array[] moveAnims;
	public AnimInfo_Single[] texAnims;
	public int numAnimFrames;
	public bool loopTexAnim;
	public string[] animFrameNames;
	private Texture2D[] animFrames;	// set upon loading animations
	private Rect[] animFrameTexCoords; // set upon loading animations

	/// <summary>
	/// Cumulative end time of each frame; the last value is the animation's total length.
	/// </summary>
	public float[] frameTimes;
	
	/// <summary>
	/// Sound ids of 1 or more are played; volumes and pitches default to 1.
	/// </summary>
	public int uiSoundIdMouseOver;
	public int uiSoundIdMouseDown;
	public int uiSoundIdElementOn;
	public int uiSoundIdElementOff;

	public float uiVolumeMouseOver = 1f;
	public float uiVolumeMouseDown = 1f;
	public float uiVolumeElementOn = 1f;
	public float uiVolumeElementOff = 1f;

	public float uiPitchMouseOver = 1f;
	public float uiPitchMouseDown = 1f;
	public float uiPitchElementOn = 1f;
	public float uiPitchElementOff = 1f;
	
	public string[] defaultToggleElements;
	private UIElement[] defaultToggleUIElements;	// set on postload

	/// <summary>
	/// Id of the scrollbar PostLoad links to this list.
	/// </summary>
	public int scrollbarId;

	// not reset on clone
	internal List<UICallback> callbacks = new List<UICallback> ();
	
	// recreated values
	private Color color = Color.white;
#endregion
}
