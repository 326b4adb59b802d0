/// <summary>
/// Reasons for a reset effect, with None at -1 ahead of the five real ones.
/// </summary>
public enum ResetFXTypes
{
    None = -1,
    Bail = 0,
    OutOfBounds = 1,
    TimeExpired = 2,
    TutorialFailure = 3,
    TutorialSuccess = 4,
}
