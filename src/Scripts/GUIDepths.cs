/// <summary>
/// Explicit depth values for shell GUI layers, descending from 100 to 40.
/// </summary>
public enum GUIDepths
{
	ShellBackground		= 100,

	ShellLayer1			= 90,
	ShellLayer2			= 80,
	ShellLayer3			= 77,

	ShellFriendsBar		= 75,

	ShellToolTip		= 70,

	ShellFade			= 65,
	ShellDialog			= 60,

	ShellTutorial		= 50,

	ShellLoading		= 40,
}
