/// <summary>
/// Occlusion categories: exterior and interior ambience, hallway, and two custom slots.
/// </summary>
public enum occlusionCategory
{
    ExtAmbience = 0,
    IntAmbience = 1,
    Hallway = 2,
    Custom1 = 3,
    Custom2 = 4,
}
