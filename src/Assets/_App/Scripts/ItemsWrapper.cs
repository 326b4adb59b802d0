using UnityEngine;

/// <summary>
/// The item catalogue asset (Resources "items.json.txt") that ItemManager loads.
/// </summary>
public class ItemsWrapper : ScriptableObject
{
	public ItemImport itemImport;
}
