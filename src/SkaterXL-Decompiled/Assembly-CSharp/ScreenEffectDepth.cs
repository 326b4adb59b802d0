/// <summary>
/// Screen effect depths whose values match the metres in each name, from 10 to 90.
/// </summary>
public enum ScreenEffectDepth
{
    UI_Farthest_90m = 90,
    UI_EvenFarther_80m = 80,
    UI_Farther_70m = 70,
    UI_Far_60m = 60,
    Default_50m = 50,
    UI_Close_40m = 40,
    UI_Closer_30m = 30,
    UI_ReallyClose_20m = 20,
    UI_ReallyReallyClose_10m = 10,
}
