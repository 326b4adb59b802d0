/// <summary>
/// Five weight values from 0 to 4, with Normal first and Any last.
/// </summary>
public enum EquipWeight
{
	Normal,
	Light,
	Medium,
	Heavy,
	Any,
}
