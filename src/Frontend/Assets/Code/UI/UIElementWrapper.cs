using System;
using UnityEngine;

///<summary>
///Packs an uiElement inside a ScriptableObject. Specifically a UnityEngine.Object so we can serialize it.
///</summary>
public class UIElementWrapper : ScriptableObject
{
	/// <summary>
	/// Unity serializes this field as part of the ScriptableObject asset.
	/// </summary>
	public UIElement uiElement;
}
