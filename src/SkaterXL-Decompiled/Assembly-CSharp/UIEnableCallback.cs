/// <summary>
/// Takes a UI element and returns a bool result for it.
/// </summary>
public delegate bool UIEnableCallback(UIElement element);
