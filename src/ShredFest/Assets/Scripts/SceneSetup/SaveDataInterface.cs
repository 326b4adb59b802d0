/*
 * Static front end over one shared SaveData instance and a persisted "HasValidSaveData" flag in
 * P31Prefs. Load creates a blank SaveData when none exists. If the flag is set, it loads stored
 * data and upgrades its version step by step to 3. If not, it seeds free boards, board skins,
 * tricks and zero-priced mountains, then writes them out. Save writes progression, then save data,
 * then raises the flag, and Delete clears both the instance and the flag before reloading
 * defaults. The stat accessors return 0 or do nothing until Load has created curSaveData.
 */
using System.Collections.Generic;
using UnityEngine;
public class SaveDataInterface : MonoBehaviour
{
    /// <summary>
    /// Current save format; Load migrates older data up to version 3.
    /// </summary>
    public const int VERSION = 3;
    /// <summary>
    /// Shared save instance; null before the first Load and right after Delete, which the stat
    /// accessors treat as "no data".
    /// </summary>
    public static SaveData curSaveData = null;
    public static bool IsFullGameUnlocked()
    {
        return true;
    }

    public static bool IsFreeToPlay()
    {
        return false;
    }

    /// <summary>
    /// Order matters: the flag is raised last, after progression and SaveData have both been
    /// written.
    /// </summary>
    public static void Save()
    {
        Util.DebugLog("SaveDataInterface: Saving");

        ProgressionInterface.Save();
        curSaveData.Save();

        P31Prefs.setBool("HasValidSaveData", true);
    }

    public static void Load()
    {
        Util.DebugLog("SaveDataInterface: Loading");

        if (curSaveData == null)
        {
            //Create blank save data in case we didn't find anything.
            curSaveData = new SaveData();
        }

        if(HasValidSaveData())
        {
            Util.DebugLog("SaveDataInterface: Loading: Loading existing save data.");

            curSaveData.Load();

            // Migration loop: each pass bumps the version by one and applies that version's
            // change, e.g. version 1 goes to 2 (no case) then to 3, where hasPurchasedFullGame is
            // reset to false.
            if(curSaveData.version < 3)
            {
                //At this point, this is an old version. The new "hasPurchased" variable will have defaulted to true,
                //but we don't want to give a free game to players who really didn't purchase it just because they're updating it!
                while(curSaveData.version < 3)
                {
                    curSaveData.version++;

                    switch(curSaveData.version)
                    {
                       case 3:
                            curSaveData.hasPurchasedFullGame = false;
                            break;
                    }
                }
            }
        }
        else
        {
            //No save data found; initialize default data.
            Util.DebugLog("SaveDataInterface: Loading: Creating new save data since none exists.");

            // Only items priced 0 or less are granted: boards and board skins go to
            // purchasedItems, tricks to purchasedTricks.
            AddDefaultItemsOfType(CharacterSlot.Board, curSaveData.purchasedItems);
            AddDefaultItemsOfType(CharacterSlot.BoardSkin, curSaveData.purchasedItems);
            AddDefaultItemsOfType(CharacterSlot.Trick, curSaveData.purchasedTricks);

            // Progression must be initialized before its area data is read; areas with a price of
            // 0 or less start unlocked.
            ProgressionInterface.Initialize();
            List<ProgressionAreaData> areaData = ProgressionInterface.GetAreaData();
            for(int i = 0; i < areaData.Count; i++)
            {
                if(areaData[i].price <= 0)
                {
                    curSaveData.purchasedMountains.Add(areaData[i].area);
                }
            }
            // This branch writes both stores but does not raise HasValidSaveData; only Save() sets
            // that flag.
            ProgressionInterface.Save();

            curSaveData.Save();
        }
    }

    public static void Delete()
    {
        // Nulling the instance makes Load build a fresh SaveData, and clearing the flag sends it
        // down the default-seeding branch.
        curSaveData = null;
        P31Prefs.setBool("HasValidSaveData", false);

        Load();
    }

    /// <summary>
    /// Appends the item id of every non-null, free item of slot type t; the list is appended to,
    /// not cleared first.
    /// </summary>
    static void AddDefaultItemsOfType(CharacterSlot t, List<int> itemList)
    {
        List<Item> items = ItemManager.instance.GetAllItemsOfType(t);
        for(int i = 0; i < items.Count; i++)
        {
            if(items[i] == null || items[i].price > 0)
            {
                continue; //The start of the list isn't organized; could be null.
            }

            itemList.Add(items[i].item);
        }
    }

    /// <summary>
    /// True after Save(), false after Delete().
    /// </summary>
    public static bool HasValidSaveData()
    {
        return P31Prefs.getBool("HasValidSaveData");
    }

    /// <summary>
    /// Returns 0 when nothing is loaded, so callers cannot tell a missing save from a stored 0.
    /// </summary>
    public static float GetFloatStat(string key)
    {
        if(curSaveData == null)
        {
            return 0;
        }
        return curSaveData.GetFloatStat(key);
    }

    public static int GetIntStat(string key)
    {
        if(curSaveData == null)
        {
            return 0;
        }
        return curSaveData.GetIntStat(key);
    }

    /// <summary>
    /// Writes are dropped silently while curSaveData is null; the same holds for the three setters
    /// below.
    /// </summary>
    public static void UpdateIntStat(string key, int val)
    {
        if(curSaveData == null)
        {
            return;
        }

        curSaveData.UpdateIntStat(key, val);
    }

    public static void UpdateFloatStat(string key, float val)
    {
        if (curSaveData == null)
        {
            return;
        }

        curSaveData.UpdateFloatStat(key, val);
    }

    public static void SetIntStat(string key, int val)
    {
        if (curSaveData == null)
        {
            return;
        }

        curSaveData.SetIntStat(key, val);
    }

    public static void SetFloatStat(string key, float val)
    {
        if (curSaveData == null)
        {
            return;
        }

        curSaveData.SetFloatStat(key, val);
    }
}
