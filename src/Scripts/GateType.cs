/// <summary>
/// Three gate kinds, Blue, Red and Black, valued 0 to 2.
/// </summary>
public enum GateType
{
    Blue,
    Red,
    Black,
}
