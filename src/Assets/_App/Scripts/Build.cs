using System;

/// <summary>
/// A playable character: what it wears (inventory entries of catalogue items).
/// </summary>
[Serializable]
public class Build
{
	public bool isMale;
	public Inventory[] items;
}
