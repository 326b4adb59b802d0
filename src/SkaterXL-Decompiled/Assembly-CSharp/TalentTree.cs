/// <summary>
/// Nine talent trees numbered 0 to 8; NumTrees, at 9, gives their count.
/// </summary>
public enum TalentTree
{
    LightWeapons = 0,
    MediumWeapons = 1,
    HeavyWeapons = 2,
    EnergyWeapons = 3,
    RangedCombat = 4,
    MeleeWeapons = 5,
    Guardian = 6,
    TacticalSupport = 7,
    Toughness = 8,
    NumTrees = 9,
}
