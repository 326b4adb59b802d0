/// <summary>
/// Aspect ratios 4:3, 16:9 and 16:10, numbered 0 to 2.
/// </summary>
public enum aspectRatioEnum
{
    Ratio_4_by_3 = 0,
    Ratio_16_by_9 = 1,
    Ratio_16_by_10 = 2,
}
