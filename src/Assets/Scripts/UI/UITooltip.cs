using UnityEngine;

// Shows an element's tooltipText (UIElement.TriggerDefaultEvents) in the box that UIOptions names: the element
// tooltipElemName of the UI tooltipUILoc, its text in tooltipTextElemName. Nothing shows when no such UI is set.
public class UITooltip : MonoBehaviour
{
	private static UITooltip _instance;
	public static UITooltip instance
	{
		get
		{
			if (_instance == null) {
				_instance = (UITooltip)FindObjectOfType (typeof(UITooltip));
				if (_instance == null) {
					_instance = new GameObject ("UITooltip").AddComponent<UITooltip> ();
				}
			}
			return _instance;
		}
	}

	private UIElement tooltipElem;
	private UIElement tooltipTextElem;

	void Awake () {
		_instance = this;
	}

	void OnDestroy () {
		if (_instance == this) {
			_instance = null;
		}
	}

	// in front of depth, with its top left corner at the pointer
	public void Show (string text, float depth) {
		if (!this.FindTooltip ()) {
			return;
		}
		if (!this.tooltipTextElem.isDummy) {
			this.tooltipTextElem.Text = text;
		}
		Vector2 pos = UISystem.instance.ScreenToGUIPoint ((Vector2)Input.mousePosition);
		pos.y = UISystem.instance.guiHeight - pos.y;
		for (UIElement elem = this.tooltipElem.parent; elem != null; elem = elem.parent) {
			pos.x -= elem.x;
			pos.y -= elem.y;
		}
		this.tooltipElem.SetPosition (pos);
		this.tooltipElem.SetDepthRecursively (depth - 1f);
		this.tooltipElem.SetEnabled (true, true);
	}

	public void Hide () {
		if (this.tooltipElem != null && !this.tooltipElem.isDestroyed && !this.tooltipElem.isDummy) {
			this.tooltipElem.SetEnabled (false, true);
		}
	}

	private bool FindTooltip () {
		if (this.tooltipElem != null && !this.tooltipElem.isDestroyed && !this.tooltipElem.isDummy) {
			return true;
		}
		UIOptions options = UIOptions.instance;
		if (string.IsNullOrEmpty (options.tooltipUILoc) || string.IsNullOrEmpty (options.tooltipElemName)) {
			return false;
		}
		UIElement root = UISystem.instance.Load (options.tooltipUILoc);
		if (root == null) {
			return false;
		}
		this.tooltipElem = root.GetNamed (options.tooltipElemName, true);
		this.tooltipTextElem = string.IsNullOrEmpty (options.tooltipTextElemName) ? UIElement.dummy : root.GetNamed (options.tooltipTextElemName, true);
		return !this.tooltipElem.isDummy;
	}
}
