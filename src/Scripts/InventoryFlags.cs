using UnityEngine;

/// <summary>
/// InventoryFlags
/// </summary>
[System.FlagsAttribute]
public enum InventoryFlags
{
    None = 0,
    
    // level up flags
    LevelUp1 		= 1 << 0,
    LevelUp2 		= 1 << 1,
    LevelUp4 		= 1 << 2,
    LevelUp8 		= 1 << 3,

	// trans-round flags
	Soulbound		= 1 << 4,
	
	// sets
    LevelUpMask		= LevelUp1 | LevelUp2 | LevelUp4 | LevelUp8,
}
