/// <summary>
/// Four binding kinds, with None at 0 as the default value.
/// </summary>
public enum Binding
{
	None,
	OnEquip,
	OnPickup,
	GiftOnly,
}
