//==================================
// global enums
//==================================
public enum DamageType 
{
	None = -1,
	Any = 0,
	Impact,
	Piercing,
	Radiation,
	Electric,
	Push,
	Pull,
	Pop,
	Healing,
	HealingHP,
	HealingFF,
	Bleed,
	Burn,
	Freeze,
	Corrode,
	Poison,
	HoT,
	HoTHP,
	HoTFF,
	Taunt,
	Slow,
	Immobilize,
	Stun,
	Fear,
	Control,
	
	/// <summary>
	/// This has the value 25, the count of members from Any to Control, because None at -1 is not
	/// counted.
	/// </summary>
	NumDamageTypes
}
