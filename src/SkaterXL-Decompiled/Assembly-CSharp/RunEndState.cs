/// <summary>
/// End-of-run states; Invalid is 0, so a default value reads as Invalid.
/// </summary>
public enum RunEndState
{
    Invalid = 0,
    DelayResultsFX = 1,
    DelayResultsScreen = 2,
}
