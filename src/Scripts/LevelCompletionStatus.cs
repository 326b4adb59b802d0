/// <summary>
/// Unknown is -1, so the default value 0 is Victory.
/// </summary>
public enum LevelCompletionStatus
{
	Unknown = -1,
	Victory = 0,
	Failure
}
