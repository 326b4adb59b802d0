/*
 * Keeps six skater stats as statics shared by every instance, each paired with a stored
 * counterpart.
 */
using UnityEngine;

public class SkaterRPG : MonoBehaviour
{
    internal static int storedSpeedStat = 10;
    internal static int storedSpinStat = 10;
    internal static int storedGrindStat = 10;
    internal static int storedGroundTrickStat = 10;
    internal static int storedAirStat = 10;
    internal static int storedToughnessStat = 10;

    /// <summary>
    /// Live stats start at 10, the top of the 1-10 range, and the stored values above start equal.
    /// </summary>
    public static int speedStat = 10; /// values 1-10
    public static int spinStat = 10; /// values 1-10
    public static int grindStat = 10; /// values 1-10
    public static int groundTrickStat = 10; /// values 1-10
    public static int airStat = 10; /// values 1-10

    public static int toughnessStat = 10; /// values 1-10
}
