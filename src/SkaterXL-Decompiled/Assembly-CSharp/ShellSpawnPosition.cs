/// <summary>
/// Shell spawn spots: the default position or trick select.
/// </summary>
public enum ShellSpawnPosition
{
    Default = 0,
    TrickSelect = 1,
}
