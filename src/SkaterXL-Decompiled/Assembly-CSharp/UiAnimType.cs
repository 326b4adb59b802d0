/// <summary>
/// UI animation kinds: fade, move, scale, pie unwrap and texture.
/// </summary>
public enum UiAnimType
{
    Fade = 0,
    Move = 1,
    Scale = 2,
    UnwrapPie = 3,
    Texture = 4,
}
