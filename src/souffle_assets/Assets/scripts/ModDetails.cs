/*
 * Plain data for a mod: its prefix, type and value, the armour weight it carries (default Any),
 * its weapon type, damage type and exclusivity, and two int arrays of component mods and weights.
 */
using UnityEngine;

public class ModDetails {
	public string prefix;
    public ModType type;
    public float value;
    public EquipWeight armorweight = EquipWeight.Any;
    public WeaponType weapontype;
    public DamageType damageType;
    public ModClass exclusive;
    public int[] componentmods;
    public int[] componentweights;

    public ModDetails() {

    }

    public void ApplyToWeaponDetails(WeaponDetails weapon, int modlevel)
    {
    }

    public void ApplyToEquipDetails(EquipDetails equip, int modlevel)
    {    
    }
}
