/// <summary>
/// Inventory locations (Inventory.location) that ActorStats builds the character from.
/// Equiped is worn; Sports is worn over the Equiped item of the same slot (ItemLocation.Visual).
/// </summary>
public static class InventoryType
{
	public const int None = -1;
	public const int Equiped = (int)ItemLocation.Player;
	public const int Sports = (int)ItemLocation.Visual;
}
