using System;
using System.Collections.Generic;

/// <summary>
/// A mountain (area) of the progression (mobileprogression.json): its levels and what it costs.
/// </summary>
[Serializable]
public class ProgressionAreaData
{
	public string name = string.Empty;
	public string icon = string.Empty;		// AssetManager texture
	public int price;
	public bool requiresFullGamePurchase;
	public bool isInDemo;
	public List<ProgressionLevelData> levels = new List<ProgressionLevelData>();

	internal int area;						// index in the area list, set by ProgressionInterface.Init
}
