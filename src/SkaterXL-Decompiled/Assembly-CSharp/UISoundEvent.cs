/// <summary>
/// UI sound triggers: mouse-over, click and back.
/// </summary>
public enum UISoundEvent
{
    MouseOver = 0,
    Click = 1,
    Back = 2,
}
