/// <summary>
/// List made for HudStack
/// </summary>
public enum HudState
{
    Visible,
    Hidden,

    /// <summary>
    /// Count of the states above. Keep it last.
    /// </summary>
    NumStates
}
