/// <summary>
/// List made for Item Placementk
/// </summary>
public enum ItemPlacement
{
    /// <summary>
    /// CargoOnly is -1 so that Normal is 0 and is the default.
    /// </summary>
    CargoOnly = -1,
    Normal,
    Table,
    Small,
    Wall,
	WallMount,
}
