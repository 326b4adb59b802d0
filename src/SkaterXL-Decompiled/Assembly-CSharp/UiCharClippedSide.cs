/// <summary>
/// Side of a character that is clipped, with None at 2.
/// </summary>
public enum UiCharClippedSide
{
    Left = 0,
    Right = 1,
    None = 2,
}
