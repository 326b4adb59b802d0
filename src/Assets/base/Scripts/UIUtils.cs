using System.Collections.Generic;

// Ready-made UI callbacks. UIElement.SetupCallbacks finds the [UiEditorCallback] ones by name (GetMethod), so no name is overloaded.
public static class UIUtils
{
	private static Dictionary<UIElement, UIElement[]> radioGroups = new Dictionary<UIElement, UIElement[]> ();

	// Holds the named input button down while the element is pressed (InputEx.GetButton).
	[UiEditorCallback]
	public static UICallback ButtonPresser (string button, bool consumeEvent) {
		return new ButtonPresserObject (button, consumeEvent).Callback;
	}

	// A click switches the element on or off. The callback is one static method, so adding it twice adds it once.
	[UiEditorCallback]
	public static UICallback Toggle () {
		return new UICallback (ToggleCallback);
	}

	// Exactly one of buttons is on: buttons[selected] now, later the one clicked. The others are switched off
	// before the clicked one is switched on, so the last ButtonOnChanged comes from the selected button.
	public static void MakeRadioGroup (int selected, UIElement[] buttons) {
		List<UIElement> gone = new List<UIElement> ();
		foreach (UIElement elem in radioGroups.Keys) {
			if (elem == null || elem.isDestroyed) {
				gone.Add (elem);
			}
		}
		foreach (UIElement elem in gone) {
			radioGroups.Remove (elem);
		}
		for (int i = 0; i < buttons.Length; i++) {
			if (i != selected) {
				buttons [i].SetOn (false);
			}
		}
		if (selected >= 0 && selected < buttons.Length) {
			buttons [selected].SetOn (true);
		}
		for (int i = 0; i < buttons.Length; i++) {
			if (!buttons [i].isDummy) {
				radioGroups [buttons [i]] = buttons;
				buttons [i].AddCallback (new UICallback (RadioCallback));
			}
		}
	}

	private static bool ToggleCallback (UIElement element, UIEvent ev) {
		if (ev == UIEvent.Click) {
			element.SetOn (!element.on);
		}
		return false;
	}

	private static bool RadioCallback (UIElement element, UIEvent ev) {
		UIElement[] group;
		if (ev != UIEvent.Click || element.on || !radioGroups.TryGetValue (element, out group)) {
			return false;
		}
		for (int i = 0; i < group.Length; i++) {
			if (group [i] != element) {
				group [i].SetOn (false);
			}
		}
		element.SetOn (true);
		return false;
	}

	private class ButtonPresserObject
	{
		string button;
		bool consumeEvent;

		public ButtonPresserObject (string button, bool consumeEvent) {
			this.button = button;
			this.consumeEvent = consumeEvent;
		}

		public bool Callback (UIElement element, UIEvent ev) {
			if (ev == UIEvent.MouseDown) {
				InputEx.SendButtonDown (this.button);
				return this.consumeEvent;
			}
			if (ev == UIEvent.MouseUp) {
				InputEx.SendButtonUp (this.button);
				return this.consumeEvent;
			}
			return false;
		}
	}
}
