/// <summary>
/// List made for GUI.Button
/// </summary>
public enum ListMode
{
    /// <summary>
    /// StepScroll is 0, so it is the default for an unset field.
    /// </summary>
    StepScroll,
    SmoothScroll,
    LinkedToWorld
}
