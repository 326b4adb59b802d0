/// <summary>
/// Click handler that takes the element and returns nothing.
/// </summary>
public delegate void UIClickCallback(UIElement element);
