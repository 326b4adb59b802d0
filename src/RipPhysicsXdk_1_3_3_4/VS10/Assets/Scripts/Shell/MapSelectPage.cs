/*
 * UIMapElement bundles the UI elements for one map entry together with its ProgressionLevelData.
 * Init wires the incomplete button to a toggle and then the unselect callback, and the locked
 * button to the locked callback. Reset hides every part and clears userdata and level data, ready
 * to be filled again through StoreMapElement and StoreLevelData.
 */
using UnityEngine;

//contains map element information (both for progression buttons in the map select page and
//the delineation between unlocked, incomplete, and finished maps)
public class UIMapElement
{
	public UIElement baseElement;
	public UIElement lockedButton;
	public UIElement incompleteButton;
	public UIElement[] medalIcons = new UIElement[3];
	public UIElement newIndicator;
	public UIElement namePlate;
	public ProgressionLevelData levelData;
	
	public void Init(UICallback unselectCallback, UICallback lockedCallback)
	{
		if (incompleteButton != null)
		{
			incompleteButton.AddCallback(UIUtils.Toggle());
			incompleteButton.AddCallback(unselectCallback);
		}
		if(lockedButton != null)
		{
			lockedButton.AddCallback(lockedCallback);
		}
	}
	
	public void Reset(bool rootEnabled) {
		if(baseElement != null)
		{
			// In demo builds the entry stays hidden whatever rootEnabled asks.
			if(PersistentData.IS_DEMO) 
			{
				baseElement.SetEnabled(false);
			}
			else 
			{
				baseElement.SetEnabled(rootEnabled);
			}
			
			baseElement.userdata = null;
		}
		if(lockedButton != null) lockedButton.SetEnabled(false);
		if(incompleteButton != null) {
			incompleteButton.SetEnabled(false);
			incompleteButton.SetOn(false);
			// Looked up from the incomplete button's child on the first Reset, then reused.
			if(newIndicator == null)
				newIndicator = incompleteButton["NewIndicator"];
			newIndicator.SetEnabled(false);
		}
		if(namePlate != null)  namePlate.SetEnabled(false);
		if(medalIcons != null) {
			for(int j = 0; j < medalIcons.Length; j++) {
				if(medalIcons[j] != null) medalIcons[j].SetEnabled(false);
			}
		}
		levelData = null;
	}
	
	/// <summary>
	/// Puts the given element into baseElement.userdata so a callback on the base element can find
	/// its entry; Reset sets it back to null.
	/// </summary>
	public void StoreMapElement(UIMapElement elem)
	{
		if(baseElement != null) baseElement.userdata = elem;
	}
	
	public void StoreLevelData(ProgressionLevelData data) {
		levelData = data;
	}
	
	public void Deselect()
	{
		if(incompleteButton != null) incompleteButton.SetOn(false);
	}
}

public class MapSelectPage : ShellPage
{
}
