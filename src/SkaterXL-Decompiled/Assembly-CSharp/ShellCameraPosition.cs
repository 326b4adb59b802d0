/// <summary>
/// Camera positions for the shell menus, from Credits at 0 to CharacterMenu at 9.
/// </summary>
public enum ShellCameraPosition
{
    Credits = 0,
    MainMenu = 1,
    SubMenu = 2,
    SubSubMenu = 3,
    TrickMenu = 4,
    TrickMenuZoomed = 5,
    BoardMenu = 6,
    SkinMenu = 7,
    MountainMenu = 8,
    CharacterMenu = 9,
}
