/// <summary>
/// Six firing kinds numbered 0 to 5, with Instant as the default.
/// </summary>
public enum FireType
{
	Instant,
	Beam,
	Projectile,
	Ballistic,
	Melee,
	Grenade,
}
