/// <summary>
/// Handler that receives an element and an event and returns a bool.
/// </summary>
public delegate bool UICallback(UIElement element, UIEvent ev);
