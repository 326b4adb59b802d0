/*
 * Holds one language's strings as a serialized array of values and, after Init, a dictionary that
 * pairs each id with the value at the same index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UIStringData
{
    public string[] stringValues = new string[0];

    private Dictionary<string, string> data = new Dictionary<string, string>();

    public void Init(string[] stringIds)
    {
        if (stringIds.Length != stringValues.Length)
        {
            Util.DebugLogError("Number of string ids and values doesn't match!");
            return;
        }

        for (int i = 0; i < stringIds.Length; i++)
        {
            // Add throws on a repeated id, so ids must be unique and data must be cleared before
            // Init runs again.
            data.Add(stringIds[i], stringValues[i]);
        }
    }

    public Dictionary<string, string> GetData()
    {
        return data;
    }

    public void ClearData()
    {
        data.Clear();
    }
}
