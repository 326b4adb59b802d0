/*
 * Keeps per-language string tables in two parallel arrays, languageIds and languageTables, matched
 * by index, plus a shared stringIds array that each table's values line up with by position. Init
 * builds each table's lookup and picks the table for the active language from UIOptions, and
 * GetString then reads from that table. SetStringIds reorders every table's values to a new id
 * list, and SetValues replaces or appends one language's values; each rebuilds the affected
 * lookups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UIStringTable
{
    /// <summary>
    /// Set only by Init, and GetString refuses to look anything up until then.
    /// </summary>
    private bool initialized;
    private UIStringData activeStringTable;

    public int[] languageIds = new int[0];
    public UIStringData[] languageTables = new UIStringData[0];
    public string[] stringIds = new string[0];

    public void Init()
    {
        for (int i = 0; i < languageTables.Length; i++)
        {
            languageTables[i].Init(stringIds);
        }

        int activeLanguageIndex = Array.IndexOf(languageIds, UIOptions.instance.activeLanguageId);
        // A language missing from languageIds, or an id whose index has no table, leaves no active
        // table, so GetString returns empty strings.
        if (activeLanguageIndex < 0 || activeLanguageIndex >= languageTables.Length)
        {
            activeStringTable = null;
        }
        else
        {
            activeStringTable = languageTables[activeLanguageIndex];
        }

        initialized = true;
    }

    public string GetString(string stringId)
    {
        if (!InitializedCheck())
        {
            return null;
        }

        if (activeStringTable != null)
        {
            string str;
            Dictionary<string, string> data = activeStringTable.GetData();
            if (data.TryGetValue(stringId, out str))
            {
                return str;
            }
        }

        // Empty for an unknown id or a missing active language, unlike the null returned before
        // Init.
        return string.Empty;
    }

    public void SetStringIds(string[] newStringIds)
    {
        stringIds = new string[newStringIds.Length];
        Array.Copy(newStringIds, stringIds, newStringIds.Length);

        // Each table's values are rebuilt in the new id order from its current lookup: with old
        // ids [a, b] and values [x, y], new ids [b, c] give values [y, empty].
        for (int i = 0; i < languageTables.Length; i++)
        {
            var stringValues = new List<string>();
            for (int j = 0; j < stringIds.Length; j++)
            {
                string str;
                Dictionary<string, string> data = languageTables[i].GetData();

                if (data.TryGetValue(stringIds[j], out str))
                {
                    stringValues.Add(str);
                }
                else
                {
                    stringValues.Add(string.Empty);
                }
            }

            // Clearing first keeps Init from adding keys that are already present.
            languageTables[i].ClearData();
            string[] stringValuesArray = stringValues.ToArray();
            languageTables[i].stringValues = new string[stringValuesArray.Length];
            Array.Copy(stringValuesArray, languageTables[i].stringValues, stringValuesArray.Length);
            languageTables[i].Init(stringIds);
        }
    }

    public string[] GetStringIds()
    {
        return stringIds;
    }

    public UIStringData GetStringData(int languageId)
    {
        // Both an id outside the supported list and one with no table here yield null.
        bool idIsValid = UIOptions.instance.supportedLanguageIds.Contains(languageId);
        if (!idIsValid)
        {
            return null;
        }

        int languageIndex = Array.IndexOf(languageIds, languageId);
        if (languageIndex < 0 || languageIndex >= languageIds.Length)
        {
            return null;
        }

        return languageTables[languageIndex];
    }

    public void SetValues(int languageId, string[] stringValues)
    {
        bool idIsValid = UIOptions.instance.supportedLanguageIds.Contains(languageId);
        if (!idIsValid)
        {
            return;
        }

        if (stringIds.Length != stringValues.Length)
        {
            Util.DebugLogError("Number of string ids and values doesn't match!");
            return;
        }

        int languageIndex = Array.IndexOf(languageIds, languageId);
        // An unknown language is appended to both parallel arrays together, so its id and its
        // table share the new last index.
        if (languageIndex == -1)
        {
            languageIndex = languageIds.Length;

            Array.Resize(ref languageIds, languageIds.Length + 1);
            languageIds[languageIds.Length - 1] = languageId;
            Array.Resize(ref languageTables, languageTables.Length + 1);
            languageTables[languageTables.Length - 1] = new UIStringData();
        }

        languageTables[languageIndex].ClearData();
        languageTables[languageIndex].stringValues = new string[stringValues.Length];
        Array.Copy(stringValues, languageTables[languageIndex].stringValues, stringValues.Length);

        // A newly appended language does not become the active table; that table is chosen only in
        // Init.
        languageTables[languageIndex].Init(stringIds);
    }

    private bool InitializedCheck()
    {
        if (!initialized)
        {
            Util.DebugLogError("String table not initialized!");
            return false;
        }
        return true;
    }
}
