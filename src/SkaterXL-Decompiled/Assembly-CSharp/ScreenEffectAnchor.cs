/// <summary>
/// Anchors for screen effects: none, or the HUD health or shield bar.
/// </summary>
public enum ScreenEffectAnchor
{
    None = 0,
    HUD_HealthBar = 1,
    HUD_ShieldBar = 2,
}
