/// <summary>
/// Five rarity tiers, numbered upward from Trash at 0 to Epic at 4.
/// </summary>
public enum Rarity
{
    Trash = 0,
    Common = 1,
    Uncommon = 2,
    Rare = 3,
    Epic = 4,
}
