/// <summary>
/// Four ratings valued 0 to 3; NumDifficultyRatings equals 4, their count.
/// </summary>
public enum DifficultyRating
{
    Green,
    Blue,
    Black,
    DoubleBlack,

    NumDifficultyRatings
}
