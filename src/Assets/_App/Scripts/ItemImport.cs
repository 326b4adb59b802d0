using System;

/// <summary>
/// The items exported from the item table.
/// </summary>
[Serializable]
public class ItemImport
{
	public Item[] itemlist;
}
