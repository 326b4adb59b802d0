/// <summary>
/// Two mod classes: None, the default 0, and DamageType valued 1.
/// </summary>
public enum ModClass
{
	None,
	DamageType,
}
