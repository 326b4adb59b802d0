/// <summary>
/// Targeting styles: normal, ground or fixed, with Normal as the zero default.
/// </summary>
public enum TargetingStyle
{
    Normal = 0,
    Ground = 1,
    Fixed = 2,
}
