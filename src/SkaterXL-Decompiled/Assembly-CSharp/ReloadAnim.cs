/// <summary>
/// Reload animation kinds; NumWeaponTypes, at 7, counts the seven entries from 0 to 6.
/// </summary>
public enum ReloadAnim
{
    None = -1,
    Rifle = 0,
    HeavyGun = 1,
    Shotgun = 2,
    Launcher = 3,
    Pistol = 4,
    SpitRecover = 5,
    CasterRecover = 6,
    NumWeaponTypes = 7,
}
