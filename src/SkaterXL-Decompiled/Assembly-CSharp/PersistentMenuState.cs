/// <summary>
/// Off is -1, so a default-initialised value reads as ShellActive rather than Off.
/// </summary>
public enum PersistentMenuState
{
    Off = -1,
    ShellActive = 0,
    LandingActive = 1,
    HudActive = 2,
    OptionsScreen = 3,
    PauseScreen = 4,
    TutorialPauseScreen = 5,
    GameCenterScreen = 6,
}
