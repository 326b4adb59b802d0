/// <summary>
/// Terrain surfaces; Unknown is -1 even though it is listed last, and Default is 0.
/// </summary>
public enum TerrainType
{
    Default = 0,
    Rock = 1,
    MetalPipe = 2,
    Powder = 3,
    SheetMetal = 4,
    Plywood = 5,
    Tree = 6,
    PlasticBarrel = 7,
    Banner = 8,
    Unknown = -1,
}
