/// <summary>
/// Two modes: solid collision or out-of-bounds triggers, valued 0 and 1.
/// </summary>
public enum CollisionCreatorMode
{
    SolidCollision,
    OutOfBoundsTriggers
}
