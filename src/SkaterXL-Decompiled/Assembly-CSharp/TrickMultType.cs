/// <summary>
/// Trick multiplier kinds, numbered from FROM at 0 to ROCK at 6.
/// </summary>
public enum TrickMultType
{
    FROM = 0,
    TO = 1,
    OVER = 2,
    MANUAL = 3,
    GRIND = 4,
    VERT = 5,
    ROCK = 6,
}
