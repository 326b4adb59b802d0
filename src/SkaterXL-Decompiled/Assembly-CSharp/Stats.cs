/// <summary>
/// Fourteen stats numbered without gaps from 0 to 13, with HP first and XPGain last.
/// </summary>
public enum Stats
{
    HP = 0,
    FFHP = 1,
    Armor = 2,
    FFrecharge = 3,
    FFdelay = 4,
    CritAvoid = 5,
    PoisonResist = 6,
    LightCrit = 7,
    LightDamage = 8,
    HeavyCrit = 9,
    HeavyDamage = 10,
    Refire = 11,
    MoveSpeed = 12,
    XPGain = 13,
}
