/// <summary>
/// Weapon classes; None is -1, and NumWeaponTypes, at 6, counts values 0 to 5.
/// </summary>
public enum WeaponType
{
    None = -1,
    Any = 0,
    Light = 1,
    Assault = 2,
    Heavy = 3,
    Melee = 4,
    Bomb = 5,
    NumWeaponTypes = 6,
}
