using System;

// Marks the static UICallback factories that a UI element can name in its saved callbacks (CallbackData).
[AttributeUsage(AttributeTargets.Method)]
public class UiEditorCallbackAttribute : Attribute
{
}
