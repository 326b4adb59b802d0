/*
 * Filters prefab lookups by device class. On a low-memory or low-end-graphics device, any name
 * listed in ignoreList gives null. Every other request is passed on to AssetManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetManagerLod : MonoBehaviour
{
    public static AssetManagerLod instance { get { return Singleton<AssetManagerLod>.instance; } }

    /// <summary>
    /// Prefab names to drop on weaker devices; on capable devices this list is not consulted.
    /// </summary>
    public List<string> ignoreList = new List<string>();

    /// <summary>
    /// Callers must handle null, which is returned for ignored names on weak devices and may also
    /// come back from AssetManager.
    /// </summary>
    public Transform GetPrefab(string name)
    {
        if (SystemIdentifier.IsLowMemoryDevice() || SystemIdentifier.IsLowEndGraphicsDevice())
        {
            if (ignoreList.Contains(name))
            {
                return null;
            }
        }

        return AssetManager.instance.GetPrefab(name);
    }
}
