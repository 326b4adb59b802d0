/// <summary>
/// Sound categories; NumCategories, at 4, counts the four categories numbered 0 to 3.
/// </summary>
public enum SoundCategories
{
    Default = -1,
    Collectibles = 0,
    Interface = 1,
    Skater = 2,
    Board = 3,
    NumCategories = 4,
}
