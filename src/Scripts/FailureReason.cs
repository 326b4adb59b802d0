/// <summary>
/// Failure causes valued 0 to 2, with None set to -1 below them.
/// </summary>
public enum FailureReason
{
	None = -1,
	OutOfTime,
	OutOfBounds,
	Sucking,
}
