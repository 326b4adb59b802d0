// Plain stand-in for Prime31's P31Prefs (key-value storage that the vendor mirrored to iCloud): every key is kept
// in PlayerPrefs; a dictionary is stored as one string (Prime31.DictionaryText).
using System.Collections;
using UnityEngine;

public static class P31Prefs
{
	public static void setInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static int getInt(string key)
	{
		return PlayerPrefs.GetInt(key, 0);
	}

	public static void setString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static string getString(string key)
	{
		return PlayerPrefs.GetString(key);
	}

	public static void setBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static bool getBool(string key)
	{
		return PlayerPrefs.GetInt(key, 0) != 0;
	}

	public static void setDictionary(string key, Hashtable dictionary)
	{
		PlayerPrefs.SetString(key, Prime31.DictionaryText.Encode(dictionary));
	}

	public static Hashtable getDictionary(string key)
	{
		return Prime31.DictionaryText.Decode(PlayerPrefs.GetString(key));
	}
}
