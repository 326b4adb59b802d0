using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//IMPORTANT NOTE: This is included in non editor builds. Do not include any editor-specific things in here.
public class UIEditorPreviewHandler : MonoBehaviour {

	public static UIEditorPreviewHandler instance;

	public delegate void PreviewUILoadedHandler();
	public event PreviewUILoadedHandler OnPreviewUILoaded;

	public delegate void AnimPreviewElementDraggedHandler(float fromX, float fromY, float toX, float toY);
	public event AnimPreviewElementDraggedHandler OnAnimPreviewElementDragged;

	public delegate void ElementClickedOnHandler(int elementId);
	public event ElementClickedOnHandler OnElementClickedOn;

	public UIElement previewUiRoot;
	private UISystem uiSystem;
	private UITooltip uiTooltip;

	private string uiName;
	private int activeElementId;

	private UIElement currentActiveElement;
	private Vector2 originalElemPosition;
	private bool elemHiddenDueToAnimPreview = false;

	private UIElement animPreviewFromElem;
	private UIElement animPreviewToElem;
	public enum AnimMoveRestrict
	{
		None,
		Horizontal,
		Vertical
	}
	public enum AnimPreviewElemFocus
	{
		None,
		From,
		To
	}
	private UIElement mouseoverElem;
	private UIImageSprite animPreviewFromElemOverlay;
	private UIImageSprite animPreviewToElemOverlay;
	private UIImageSprite mouseoverElemOverlay;
	private bool animPreviewActive;
	private AnimPreviewElemFocus animElemFocus = AnimPreviewElemFocus.None;
	private Vector2 animPreviewMouseOffset;
	private AnimInfo_Array originalAnimation = null;
	private UiAnimType originalAnimType;
	private UiAnimActivationType originalActivationType;
	private bool originalAnimationSaved = false;
	private AnimMoveRestrict restrictAnimMovement = AnimMoveRestrict.None;
	private Vector2? lastMousePos = null;

	public static void LoadUI(string uiName, int currentlyActiveElementId)
	{
		if(instance == null)
		{
			GameObject previewHandlerObj = new GameObject("UIPreviewHandler");
			instance = previewHandlerObj.AddComponent<UIEditorPreviewHandler>();
			instance.LoadUIInternal(uiName, currentlyActiveElementId);
		}
	}

	private void LoadUIInternal(string uiName, int activeElementId)
	{
		this.uiName = uiName;
		this.activeElementId = activeElementId;
	}

	// Use this for initialization
	void Start ()
	{
		if(Util.FindExpensivelyObjectOfType(typeof(UISystem)) == null)
		{
			GameObject uiSystemObj = new GameObject("UISystem");
			uiSystem = uiSystemObj.AddComponent<UISystem>();
		}
		
		uiTooltip = (UITooltip)GetComponent(typeof(UITooltip));
		if(uiTooltip == null)
		{
			uiTooltip = gameObject.AddComponent<UITooltip>();
		}

		uiSystem = UISystem.instance;
		#if !UNITY_IPHONE
		uiSystem.resizeWithScreen = UIOptions.instance.resizeWithScreen;
		#endif
		uiSystem.resizeWithScreenVertical = UIOptions.instance.resizeWithScreenVertical;
		uiSystem.resizeThenAnchor = UIOptions.instance.resizeThenAnchor;
		uiSystem.useUnityBatching = UIOptions.instance.useUnityBatching;
		uiSystem.defaultGuiWidth = UIOptions.instance.defaultGuiWidth;
		uiSystem.defaultGuiHeight = UIOptions.instance.defaultGuiHeight;
		UISpriteMesh.Initialize();
		uiSystem.isInPreviewMode = true;
		Camera.main.transform.position = new Vector3(20000, 20000, 0); //we don't want to see any debug other cameras so just move the camera somewhere it won't see anything
		StartCoroutine("LoadUIAfterOneFrame"); //I dunno why it's necessary to load after a frame but seems to be some 2df build stuff that happens no a frame after the standard Start(), NGUI ui works fine in Start()
	}

	public void ReloadUI()
	{
		uiSystem.Reset();
		Destroy(UISpriteMesh.uiRoot);
		UISpriteMesh.uiRoot = null;
		UISpriteMesh.Initialize();
		Destroy(uiTooltip);
		uiTooltip = uiSystem.gameObject.AddComponent<UITooltip>();
		StartCoroutine("LoadUIAfterOneFrame"); //I dunno why it's necessary to load after a frame but seems to be some 2df build stuff that happens no a frame after the standard Start(), NGUI ui works fine in Start()
	}

	IEnumerator LoadUIAfterOneFrame()
	{
		yield return new WaitForEndOfFrame();
		elemHiddenDueToAnimPreview = false;
		currentActiveElement = null;
		animPreviewFromElemOverlay = null;
		animPreviewToElemOverlay = null;
		mouseoverElemOverlay = null;
		animPreviewFromElem = null;
		animPreviewToElem = null;
		mouseoverElem = null;
		animPreviewActive = false;
		originalAnimationSaved = false;
		originalAnimation = null;
		
		mouseoverElemOverlay = UISpriteMesh.CreateSprite(UISpriteMesh.uiRoot.transform, "MouseOverOverlay", GUIStandards.instance.whiteTexture, Color.blue, 0, 0, 0, 0, 0.5f, false) as UIImageSprite;
		mouseoverElemOverlay.SetAlpha(0.5f);

		previewUiRoot = uiSystem.Load(uiName, false, true);
		UIEditorPreviewSelection.Reset();
		SetActiveElement(activeElementId);
		
		if(OnPreviewUILoaded != null)
		{
			OnPreviewUILoaded();
		}
    }

	// Update is called once per frame
	void Update ()
	{
		if (previewUiRoot != null)
		{
			UIEditorPreviewSelection.RenderSelectionUI(previewUiRoot);
		}
		
		if (animPreviewActive)
		{
			Vector2 mousePos = UISystem.instance.ScreenToGUIPoint(Input.mousePosition);

			if (Input.GetMouseButton(0) && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)))
			{
				if (restrictAnimMovement == AnimMoveRestrict.None && lastMousePos != null)
				{
					Vector2 mouseDelta = mousePos - lastMousePos.Value;
					if (mouseDelta != Vector2.zero)
					{
						restrictAnimMovement = Mathf.Abs(mouseDelta.x) >= Mathf.Abs(mouseDelta.y) ? AnimMoveRestrict.Horizontal : AnimMoveRestrict.Vertical;
					}
				}
				else if (restrictAnimMovement == AnimMoveRestrict.None)
				{
					lastMousePos = mousePos;
				}
			}
			else
			{
				restrictAnimMovement = AnimMoveRestrict.None;
				lastMousePos = null;
			}

			if (restrictAnimMovement != AnimMoveRestrict.None)
			{
				if (restrictAnimMovement == AnimMoveRestrict.Horizontal)
				{
					mousePos.y = lastMousePos.Value.y;
				}
				if (restrictAnimMovement == AnimMoveRestrict.Vertical)
				{
					mousePos.x = lastMousePos.Value.x;
				}
			}

			if(Input.GetMouseButtonDown(0) && animElemFocus == AnimPreviewElemFocus.None)
			{
				var fromSpriteRect = animPreviewFromElemOverlay.GetScreenPosition();
				Rect fromOverlayRect = new Rect(fromSpriteRect.x, fromSpriteRect.y, animPreviewFromElemOverlay.spriteSize.x, animPreviewFromElemOverlay.spriteSize.y);
				
				if(fromOverlayRect.Contains(mousePos))
				{
					Vector2 animPreviewFromPos = new Vector2(fromOverlayRect.x, fromOverlayRect.y);
					animPreviewMouseOffset = mousePos - animPreviewFromPos;

					animElemFocus = AnimPreviewElemFocus.From;
				}

				var toSpriteRect = animPreviewToElemOverlay.GetScreenPosition();
				Rect toOverlayRect = new Rect(toSpriteRect.x, toSpriteRect.y, animPreviewToElemOverlay.spriteSize.x, animPreviewToElemOverlay.spriteSize.y);
				
				if(toOverlayRect.Contains(mousePos))
				{
					Vector2 animPreviewToPos = new Vector2(toOverlayRect.x, toOverlayRect.y);
					animPreviewMouseOffset = mousePos - animPreviewToPos;

					animElemFocus = AnimPreviewElemFocus.To;
				}
			}

			if(Input.GetMouseButtonUp(0))
			{
				animElemFocus = AnimPreviewElemFocus.None;
			}

			if(Input.GetMouseButton(0) && animElemFocus != AnimPreviewElemFocus.None)
			{
				//since animations are relative they need to be the elements position minus the teleported elements position
				Vector2 activeElementParentPos = (Vector2)currentActiveElement.parent.GetWorldPos();

				Vector2 mouseDraggedPos = mousePos - animPreviewMouseOffset;
				
				if(animElemFocus == AnimPreviewElemFocus.From)
				{
					Vector2 fromE = mouseDraggedPos - activeElementParentPos;
					fromE.y = -fromE.y; //y&z are inverted when calling SetPosition
					fromE.y = fromE.y - animPreviewFromElemOverlay.spriteSize.y;
					animPreviewFromElem.SetPosition(fromE);
				}

				if(animElemFocus == AnimPreviewElemFocus.To)
				{
					Vector2 toE = mouseDraggedPos - activeElementParentPos;
					toE.y = -toE.y;
					//since our overlay is the preview object's parent when we drag the preview object it's pivot is moved, we would normally just use 0,0 but by adding spriteSize we keep the parent and child images lined up producing a better editor view
					toE.y = toE.y - animPreviewToElemOverlay.spriteSize.y;
					animPreviewToElem.SetPosition(toE);
				}

				OnAnimPreviewElementDragged(animPreviewFromElem.x, animPreviewFromElem.y, animPreviewToElem.x, animPreviewToElem.y);
			}
		}
		else if(previewUiRoot != null)
		{
			//we don't have to worry about coord conversions or resolution stuff in here, all that is taken care of in UIEditorPreviewSelection
			int mouseoverElemId = UIEditorPreviewSelection.GetElementIDAtCoords((int)Input.mousePosition.x, (int)Input.mousePosition.y);
			UIElement mouseoverElem = previewUiRoot.FindByID(mouseoverElemId);

			if(mouseoverElem != this.mouseoverElem)
			{
				this.mouseoverElem = mouseoverElem;
				if(this.mouseoverElem != null)
				{
					Rect elemRect = this.mouseoverElem.CalculateBounds();
					float elemHeight = elemRect.height;
					elemRect.yMin = Screen.height - elemRect.yMin - elemHeight; //2df ui y pos = 0 at the top and up is positive, unity ui = 0 at the bottom and up is positive
					elemRect.height = elemHeight;
					mouseoverElemOverlay.SetScreenCoords(elemRect);
					mouseoverElemOverlay.SetDepth(this.mouseoverElem.depth - 0.05f); //make this element on top, such that it's easily possible to right-click on it. This is just a preview
				}
				else
				{
					mouseoverElemOverlay.SetScreenCoords(new Rect(0f, 0f, 0f, 0f));
				}
			}

			if(Input.GetMouseButtonDown(0) && this.mouseoverElem != null)
			{
				DoOnElementClickedOn(this.mouseoverElem.id);
			}
		}
	}
	
	//could be disabled or enabled by PlayingTutorial or something
	public void UpdateVisibility(int[] disabledElements)
	{
		Queue<UIElement> elementsQueue = new Queue<UIElement>();
		elementsQueue.Enqueue(previewUiRoot);
		List<int> inactiveListElems = new List<int>();

		while(elementsQueue.Count != 0)
		{
			UIElement currentElement = elementsQueue.Dequeue();

			if(System.Array.Exists(disabledElements, (x) => x == currentElement.id))
			{
				EnableElement(currentElement, false);
				if(currentElement.listInfo != null && currentElement.listInfo.listelems != null)
				{
					for(int i = 0; i < currentElement.listInfo.listelems.Length; i++)
					{
						inactiveListElems.Add(currentElement.listInfo.listelems[i].id);
					}
				}
			}
			else if(inactiveListElems.Contains(currentElement.id)) //then if it's a list check to see if it's an inactive child elem
			{
				EnableElement(currentElement, false);
			}
			else
			{
				EnableElement(currentElement, true);
				//disable any inactive list elements
				if(currentElement.listInfo != null && currentElement.listInfo.listelems != null)
				{
					for(int i = currentElement.listInfo.listcount; i < currentElement.listInfo.listelems.Length; i++)
					{
						inactiveListElems.Add(currentElement.listInfo.listelems[i].id);
					}
				}
			}

			if(currentElement.children != null)
			{
				for(int i = 0; i < currentElement.children.Length; i++)
				{
					elementsQueue.Enqueue(currentElement.children[i]);
				}
			}
		}
	}

	//when we enable/disable an element we want to make sure we don't do so to the active element's anim preview if one is currently being shown
	private void EnableElement(UIElement element, bool enable)
	{
		if(element == currentActiveElement)
		{
			if(animPreviewActive)
			{
				animPreviewFromElemOverlay.Enable(enable);
				animPreviewToElemOverlay.Enable(enable);
				animPreviewFromElem.SetEnabled(enable, true);
				animPreviewToElem.SetEnabled(enable, true);
				element.SetEnabled(false, true);
			}
			else if(element.enabled != enable)
			{
				element.SetEnabled(enable);
			}
			elemHiddenDueToAnimPreview = enable;
		}
		else if(element.enabled != enable)
		{
			element.SetEnabled(enable);
		}
	}

	public void SetActiveElement(int elementId)
	{
		DeactivateAnimationPreview(true);

		currentActiveElement = previewUiRoot.FindByID(elementId);
		elemHiddenDueToAnimPreview = false;

		AnimInfo_Array positionAnim = currentActiveElement.GetAnimation(UiAnimType.Move, UiAnimActivationType.OnEnable);
		if(positionAnim != null && positionAnim.to != null)
		{
			originalElemPosition = new Vector2(positionAnim.to[0], positionAnim.to[1]);
		}
		else
		{
			originalElemPosition = new Vector2(currentActiveElement.x, currentActiveElement.y);
		}
	}

	private void RevertToOriginalAnimationData()
	{
		if(originalAnimationSaved)
		{
			currentActiveElement.SetAnimation(originalAnimType, originalActivationType, originalAnimation);
			originalAnimation = null;
			originalAnimationSaved = false;
		}
	}

	public void DeactivateAnimationPreview()
	{
		DeactivateAnimationPreview(false);
	}

	public void DeactivateAnimationPreview(bool playAnim)
	{
		if(!animPreviewActive && animPreviewFromElem == null && animPreviewToElem == null) return;
		CancelInvoke("ShowAnimPreviewElements");

		RevertToOriginalAnimationData();
		
		UIElement animPreviewParentElem = null;
		
		if(animPreviewFromElem != null)
		{
			animPreviewParentElem = animPreviewFromElem.parent;
		}
		else if(animPreviewToElem != null)
		{
			animPreviewParentElem = animPreviewToElem.parent;
		}
		
		if(animPreviewParentElem != null)
		{
			//set this elem as the parent of its previous parent's old children, essentially we're removing the activeelem and it's animpreviews from our parent
			List<UIElement> remainingChildren = new List<UIElement>();
			for(int i = 0; i < animPreviewParentElem.children.Length; i++)
			{
				if(animPreviewParentElem.children[i] != animPreviewFromElem && animPreviewParentElem.children[i] != animPreviewToElem)
				{
					remainingChildren.Add(animPreviewParentElem.children[i]);
				}
			}
		}

		if(animPreviewFromElem != null)
		{
			animPreviewFromElem.Destroy();
			animPreviewFromElem = null;
		}
		if(animPreviewToElem != null)
		{
			animPreviewToElem.Destroy();
			animPreviewToElem = null;
		}
		if(animPreviewFromElemOverlay != null)
		{
			animPreviewFromElemOverlay.Destroy();
			animPreviewFromElemOverlay = null;
		}
		if(animPreviewToElemOverlay != null)
		{
			animPreviewToElemOverlay.Destroy();
			animPreviewToElemOverlay = null;
		}

		if(currentActiveElement != null)
		{
			currentActiveElement.DeactivateAllAnimations();
			currentActiveElement.SetPosition(originalElemPosition);
		}
		if(elemHiddenDueToAnimPreview)
		{
			currentActiveElement.SetEnabled(true, !playAnim);
		}

		animPreviewActive = false;
	}

	public void HideAnimPreviewElements()
	{
		if(animPreviewFromElem != null)
		{
			animPreviewFromElem.SetEnabled(false, true);
		}
		if(animPreviewToElem != null)
		{
			animPreviewToElem.SetEnabled(false, true);
		}
		if(animPreviewFromElemOverlay != null)
		{
			animPreviewFromElemOverlay.Enable(false);
		}
		if(animPreviewToElemOverlay != null)
		{
			animPreviewToElemOverlay.Enable(false);
		}
		if(elemHiddenDueToAnimPreview)
		{
			currentActiveElement.SetEnabled(true, true);
			elemHiddenDueToAnimPreview = false;
		}

		animPreviewActive = false;
	}

	public void ShowAnimPreviewElements()
	{
		if(animPreviewFromElem != null)
		{
			animPreviewFromElem.SetEnabled(true, true);
		}
		if(animPreviewToElem != null)
		{
			animPreviewToElem.SetEnabled(true, true);
		}
		if(animPreviewFromElemOverlay != null)
		{
			animPreviewFromElemOverlay.Enable(true);
		}
		if(animPreviewToElemOverlay != null)
		{
			animPreviewToElemOverlay.Enable(true);
		}
		if(currentActiveElement.IsEnabled())
		{
			currentActiveElement.SetEnabled(false, true);
			elemHiddenDueToAnimPreview = true;
		}
		
		animPreviewActive = true;
	}
	
	public void UpdateAnimationPreview(UiAnimType animType, UiAnimActivationType activationType, AnimInfo_Array animInfo)
	{
		DeactivateAnimationPreview();
		
		if(animType == UiAnimType.Move && currentActiveElement != null)
		{
			UIElement[] newChildren = new UIElement[currentActiveElement.parent.children.Length + 2]; //the currently edited element should be child of both item preview elems
			System.Array.Copy(currentActiveElement.parent.children, newChildren, currentActiveElement.parent.children.Length);
			animPreviewFromElem = UIElement.Clone(currentActiveElement, currentActiveElement.parent, false, null);
			newChildren[newChildren.Length - 2] = animPreviewFromElem;
			animPreviewFromElem.SetDepthRecursively(3f);
			animPreviewToElem = UIElement.Clone(currentActiveElement, currentActiveElement.parent, false, null);
			newChildren[newChildren.Length - 1] = animPreviewToElem;
			animPreviewToElem.SetDepthRecursively(3f);
			currentActiveElement.parent.children = newChildren;
			
			//since our ui is a tree animations are all relative to the preview overlay which we use as the preview elements parent, therefore disable that representation since we're moving what it should look like.
			Vector2 activeElementParentPos = (Vector2)currentActiveElement.parent.GetWorldPos();
			
			Vector2 animPreviewFromPos = new Vector2(animInfo.from[0] + activeElementParentPos.x, animInfo.from[1] + activeElementParentPos.y);
			Vector2 animPreviewToPos = new Vector2(animInfo.to[0] + activeElementParentPos.x, animInfo.to[1] + activeElementParentPos.y);
			
			animPreviewFromElemOverlay = UISpriteMesh.CreateSprite(UISpriteMesh.uiRoot.transform, "AnimFromOverlay", GUIStandards.instance.whiteTexture, Color.green, (int)animPreviewFromPos.x, (int)(UISystem.instance.guiHeight - (animPreviewFromPos.y - 2 * animInfo.from[1])), currentActiveElement.w, currentActiveElement.h, 0.5f, false) as UIImageSprite;
			animPreviewToElemOverlay = UISpriteMesh.CreateSprite(UISpriteMesh.uiRoot.transform, "AnimToOverlay", GUIStandards.instance.whiteTexture, Color.red, (int)animPreviewToPos.x, (int)(UISystem.instance.guiHeight - (animPreviewToPos.y - 2 * animInfo.to[1])), currentActiveElement.w, currentActiveElement.h, 0.5f, false) as UIImageSprite;
			animPreviewFromElemOverlay.SetAlpha(0.5f);
			animPreviewToElemOverlay.SetAlpha(0.5f);
			if(currentActiveElement.IsEnabled())
			{
				currentActiveElement.SetEnabled(false, true);
				elemHiddenDueToAnimPreview = true;
			}
			else
			{
				animPreviewFromElemOverlay.Enable(false);
				animPreviewToElemOverlay.Enable(false);
				animPreviewFromElem.SetEnabled(false, true);
				animPreviewToElem.SetEnabled(false, true);
			}

			animPreviewFromElem.SetPosition(animPreviewFromPos - activeElementParentPos);
			animPreviewToElem.SetPosition(animPreviewToPos - activeElementParentPos);

			animPreviewActive = true;
		}
	}
	
	public void UpdateAnimPreviewValues(UiAnimType animType, UiAnimActivationType activationType, AnimInfo_Array animData)
	{
		if(animType == UiAnimType.Move)
		{
			Vector2 activeElementParentPos = (Vector2)currentActiveElement.parent.GetWorldPos();
			
			Vector2 animPreviewFromPos = new Vector2(animData.from[0] + activeElementParentPos.x, animData.from[1] + activeElementParentPos.y);
			Vector2 animPreviewToPos = new Vector2(animData.to[0] + activeElementParentPos.x, animData.to[1] + activeElementParentPos.y);
			
			animPreviewFromElemOverlay.SetPosition(animPreviewFromPos.x, UISystem.instance.guiHeight - (animPreviewFromPos.y - 2 * animData.from[1]));
			animPreviewToElemOverlay.SetPosition(animPreviewToPos.x, UISystem.instance.guiHeight - (animPreviewToPos.y - 2 * animData.to[1]));
			animPreviewFromElem.SetPosition(animPreviewFromPos - activeElementParentPos);
			animPreviewToElem.SetPosition(animPreviewToPos - activeElementParentPos);

			RevertToOriginalAnimationData();
			originalAnimType = animType;
			originalActivationType = activationType;
			originalAnimation = currentActiveElement.GetAnimation(animType, activationType);
			originalAnimationSaved = true;

			AnimInfo_Array newActiveElemAnim = AnimInfo.CloneAnim(animData);
			currentActiveElement.SetAnimation(animType, activationType, newActiveElemAnim);
		}
	}
	public void PlayAnimation(UiAnimType animType, UiAnimActivationType activationType)
	{
		if(currentActiveElement != null && animPreviewActive)
		{
			HideAnimPreviewElements();

			AnimInfo_Array animInfo = currentActiveElement.GetAnimation(animType, activationType);
			animInfo.disableOnEnd = false; //When previewing an animation we never want it to disable at the end
			currentActiveElement.SetAnimation(animType, activationType, animInfo);
			float animTime = currentActiveElement.PlayExistingAnim(animType, activationType);
			Invoke("ShowAnimPreviewElements", animTime);
		}
	}

	private void DoOnElementClickedOn(int elementId)
	{
		if(OnElementClickedOn!=null) OnElementClickedOn(elementId);
	}
}
