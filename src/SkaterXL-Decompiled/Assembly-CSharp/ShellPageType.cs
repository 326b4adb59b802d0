/// <summary>
/// Shell page kinds, with Invalid at -1 ahead of LoadIndividually at 0.
/// </summary>
public enum ShellPageType
{
    Invalid = -1,
    LoadIndividually = 0,
    ShellPage = 1,
    HudPage = 2,
    Persistent = 3,
    InGameOnly = 4,
}
