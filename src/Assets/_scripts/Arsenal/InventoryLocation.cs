public partial class Inventory
{
	/// <summary>
	/// Locations an item can take while a run is played.
	/// </summary>
	public enum InventoryLocation
	{
		SKATER,
		HAND,
		SKIN,
		SWAP
	}
}
