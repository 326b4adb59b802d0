/// <summary>
/// Talent kinds: None at -1, then ability, passive, proficiency and weapon classes.
/// </summary>
public enum TalentType
{
    None = -1,
    Ability = 0,
    Passive = 1,
    Proficiency = 2,
    HeavyWeapons = 3,
    MediumWeapons = 4,
    LightWeapons = 5,
    EnergyWeapons = 6,
    MeleeWeapons = 7,
}
