/*
 * Holds equipment stats and set data; the copy constructor clones each array, so the new instance
 * never shares an array with src.
 */
using UnityEngine;

public class EquipDetails {
    public Stats[] stats;
    public int[] values;

    public EquipWeight weight;
	
	//for set equipment
	public string setname;
	public int[] setpieces;
	public int[] setcount;
	public int[] setbonus;
	
	public EquipDetails()
	{
	}
	
	public EquipDetails( EquipDetails src, CharacterSlot slot, int level )
	{		
        stats = (Stats[])src.stats.Clone();
        values = (int[])src.values.Clone();
		weight = src.weight;

        setname = src.setname;
		// setcount and setbonus are cloned under this same check, so they must be non-null
		// whenever setpieces is; src.stats and src.values must always be non-null.
		if (src.setpieces != null)
		{
			setpieces = (int[])src.setpieces.Clone();
			setcount = (int[])src.setcount.Clone();
			setbonus = (int[])src.setbonus.Clone();
		}
	}
}
