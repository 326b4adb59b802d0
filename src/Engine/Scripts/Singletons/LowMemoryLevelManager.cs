/*
 * Maps a level name to a low-memory variant when the device calls for one. Subclasses override
 * GetLowMemoryName to supply the variant name.
 */
using UnityEngine;

public class LowMemoryLevelManager : MonoBehaviour
{
    /// <summary>
    /// Latched to true the first time no instance is found, after which every call returns the name
    /// unchanged without looking up the singleton again.
    /// </summary>
    static bool cachedOff = false;

    public static LowMemoryLevelManager instance { get { return Singleton<LowMemoryLevelManager>.instance; } }

    internal static string GetLowMemoryLevelName(string levelName)
    {
        if (cachedOff || instance == null)
        {
            cachedOff = true;
            return levelName;
        }

        // Low-memory devices remap every level, while low-end graphics devices remap only "Shell".
        if (SystemIdentifier.IsLowMemoryDevice())
        {
            return instance.GetLowMemoryName(levelName);
        }
        else if (SystemIdentifier.IsLowEndGraphicsDevice() && string.Equals(levelName, "Shell"))
        {
            return instance.GetLowMemoryName(levelName);
        }

        return levelName;
    }

    /// <summary>
    /// The base mapping is the identity, so without a subclass every name comes back unchanged.
    /// </summary>
    protected virtual string GetLowMemoryName(string levelName)
    {
        return levelName;
    }
}
