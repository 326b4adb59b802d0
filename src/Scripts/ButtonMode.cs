/// <summary>
/// List made for GUI.Button
/// </summary>
public enum ButtonMode
{
    Normal,
    Hover,
    Active,
    OnNormal,
    OnHover,
    OnActive,
    Disabled,
    OnDisabled,

    /// <summary>
    /// Count of the modes above, not a mode. Keep it last.
    /// </summary>
    NumButtonModes
}
