/// <summary>
/// Store placements: standard, featured or front page.
/// </summary>
public enum StorePosition
{
    Standard = 0,
    Featured = 1,
    Frontpage = 2,
}
