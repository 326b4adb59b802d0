/// <summary>
/// UI animation activation modes; Count, at 4, is the number of modes above it.
/// </summary>
public enum UiAnimActivationType
{
    Immediate = 0,
    OnEnable = 1,
    OnDisable = 2,
    Immediate2 = 3,
    Count = 4,
}
