/*
 * Warms object pools at load time. For each name in preseedList, it fetches the prefab through
 * AssetManagerLod, so prefabs ignored on weak devices are skipped. It creates one pooled instance
 * far off-screen, then hands every instance back to the pool, leaving one spare per prefab ready.
 * AssetManager and Pool are initialised first, because the instantiation depends on both.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreseedManager : MonoBehaviour
{
    public static PreseedManager instance { get { return Singleton<PreseedManager>.instance; } }

    public List<string> preseedList = new List<string>();
    /// <summary>
    /// Prefab to its temporary instance; it holds instances until all are created, and several
    /// names resolving to one prefab create only one instance.
    /// </summary>
    Dictionary<Transform, GameObject> preseedDict = new Dictionary<Transform, GameObject>();

    /// <summary>
    /// Far from the playable area, so the short-lived instances are not seen.
    /// </summary>
    Vector3 preseedPos = new Vector3(-10000, -10000, -10000);

    /// <summary>
    /// Does nothing when no PreseedManager singleton exists.
    /// </summary>
    public static void Preseed()
    {
        if (instance != null)
        {
            instance.PreseedNow();
        }
    }

    void PreseedNow()
    {
        if (AssetManagerLod.instance == null)
        {
            Util.DebugLogWarning("AssetManagerLod is null, unable to Preseed pools.");
            return;
        }

        if (AssetManager.instance == null)
        {
            Util.DebugLogWarning("AssetManager is null, unable to Preseed pools.");
            return;
        }

        AssetManager.instance.Initialize();
        Pool.Initialize();

        for (int i = 0; i < preseedList.Count; i++)
        {
            Transform transform = AssetManagerLod.instance.GetPrefab(preseedList[i]);

            if (transform == null)
            {
                Util.DebugLog("PreseedManager: Unable to preseed prefab with name \"" + preseedList[i] + "\", could not find prefab via AssetManagerLod.GetPrefab()");
                continue;
            }

            if (preseedDict.ContainsKey(transform))
            {
                continue;
            }

            Transform instance = Pool.Instantiate(transform, preseedPos, Quaternion.identity);

            if (instance != null)
            {
                preseedDict.Add(transform, instance.gameObject);
            }
        }

        // Each instance is returned together with its source prefab, which Pool.Destroy takes as
        // its second argument.
        foreach (KeyValuePair<Transform, GameObject> pair in preseedDict)
        {
            Pool.Destroy(pair.Value, pair.Key);
        }

        // Cleared so a later Preseed builds a fresh set.
        preseedDict.Clear();
    }
}
