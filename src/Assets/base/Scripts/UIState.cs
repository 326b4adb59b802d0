using System;

// A named set of elements that a screen state enables (UIElement.SetEnabledTreeFromState).
[Serializable]
public class UIState
{
	public string name;
	public int[] stateIds;

	[NonSerialized] public UIElement[] stateElements;	// resolved from stateIds on load
}
