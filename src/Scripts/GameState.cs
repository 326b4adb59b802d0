//==================================
// small enums
//==================================
public enum GameState
{
	Active = 0,
	BailRewind,
	Playback,
	Paused,
	PausedPlayback,
	PausedEndOfRun,
	Profile,
	
	/// <summary>
	/// NumStates is 7, the count of states from Active to Profile.
	/// </summary>
	NumStates
}
