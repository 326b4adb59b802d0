/// <summary>
/// Sound info kinds: start, loop and end, plus a breakable being destroyed or bouncing.
/// </summary>
public enum SoundInfoTypeEnum
{
    Start = 0,
    Loop = 1,
    End = 2,
    BreakableDestroyed = 3,
    BreakableBounce = 4,
}
