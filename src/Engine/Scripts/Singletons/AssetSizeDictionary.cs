/*
 * Holds a table of asset paths and their sizes in megabytes, with one lazily loaded copy per
 * platform from Resources. Unity does not serialize Dictionary fields, so Finish copies the table
 * into two parallel arrays. OnEnable rebuilds the table from those arrays. OnEnable also builds a
 * lookup keyed by bare file name, which MemoryFuncs uses to match loaded objects to recorded
 * sizes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AssetSizeDictionary : ScriptableObject
{
	private static AssetSizeDictionary _instance;
	private static AssetSizeDictionary _AndroidInstance;
	private static AssetSizeDictionary _IPhoneInstance;
	private static AssetSizeDictionary _DesktopInstance;

	public static string AndroidAssetSizeDictionaryResLoc = "AssetSizeDictionaryAndroid";
	public static string IPhoneAssetSizeDictionaryResLoc = "AssetSizeDictionaryIPhone";
	public static string DesktopAssetSizeDictionaryResLoc = "AssetSizeDictionaryDesktop";
	/// <summary>
	/// The current-platform accessor resolves to the Android resource name, so instance and
	/// AndroidInstance load the same asset but cache it in separate fields.
	/// </summary>
	public static string AssetSizeDictionaryResLoc 
	{
		get
		{
			return AndroidAssetSizeDictionaryResLoc;
		}
	}

	/// <summary>
	/// Loads on first access and caches in the referenced field. If the load yields null, nothing
	/// is cached and the next access tries again.
	/// </summary>
	private static AssetSizeDictionary instanceFunc(string dictionaryResLoc, ref AssetSizeDictionary CurrentInstance)
	{
		if (CurrentInstance == null)
		{
			CurrentInstance = Util.ResourcesLoad( dictionaryResLoc, typeof(AssetSizeDictionary) ) as AssetSizeDictionary;
		}
		
		return CurrentInstance;
	}

	public static AssetSizeDictionary instance
	{
		get
		{
			return instanceFunc(AssetSizeDictionaryResLoc, ref _instance);
		}
	}

	public static AssetSizeDictionary AndroidInstance
	{
		get
		{
			return instanceFunc(AndroidAssetSizeDictionaryResLoc, ref _AndroidInstance);
		}
	}

	public static AssetSizeDictionary IPhoneInstance
	{
		get
		{
			return instanceFunc(IPhoneAssetSizeDictionaryResLoc, ref _IPhoneInstance);
		}
	}

	public static AssetSizeDictionary DesktopInstance
	{
		get
		{
			return instanceFunc(DesktopAssetSizeDictionaryResLoc, ref _DesktopInstance);
		}
	}

	/// <summary>
	/// Full asset path to size in megabytes; this is the table Finish serializes.
	/// </summary>
	public Dictionary<string, float> dictionary = new Dictionary<string, float>();

	/// <summary>
	/// Keyed by file name without folders or extension, for example "Assets/fx/Spark.png" becomes
	/// "Spark". The matching path goes in shortNameToPath under the same key.
	/// </summary>
	public Dictionary<string, float> shortNameDictionary = new Dictionary<string, float>();
	public Dictionary<string, string> shortNameToPath = new Dictionary<string, string>();

	public string[] stringArray = new string[0];
	public float[] floatArray = new float[0];

	/// <summary>
	/// Call after filling dictionary so the data survives serialization. The arrays are rebuilt in
	/// the dictionary's enumeration order and index i of each array describes the same entry.
	/// </summary>
	public void Finish()
	{
		List<string> newStringList = new List<string>();
		List<float> newFloatList = new List<float>();
		foreach (KeyValuePair<string, float> pair in dictionary)
		{
			newStringList.Add(pair.Key);
			newFloatList.Add(pair.Value);
		}

		stringArray = newStringList.ToArray();
		floatArray = newFloatList.ToArray();
	}

	/// <summary>
	/// Assumes floatArray is at least as long as stringArray, because both are read with the same
	/// index.
	/// </summary>
	private void OnEnable()
	{
		shortNameDictionary.Clear();
		string[] delimiters0 = new string[1] { "/" };
		string[] delimiters1 = new string[1] { "." };

		for (int i = 0; i < stringArray.Length; i++)
		{
			dictionary[stringArray[i]] = floatArray[i];

			// Paths containing any of these substrings stay in the full table but get no
			// short-name entry.
			if (stringArray[i].Contains(".cs") || stringArray[i].Contains(".prefab") || stringArray[i].Contains(".FBX")
				|| stringArray[i].Contains(".ui") || stringArray[i].Contains(".uix") || stringArray[i].Contains(".txt") 
				|| stringArray[i].Contains(".asset") || stringArray[i].Contains(".mat")  || stringArray[i].Contains(".anim") 
				|| stringArray[i].Contains("Falloff") || stringArray[i].Contains("LightmapFar"))
			{
				continue;
			}

			string[] strings = stringArray[i].Split( delimiters0, System.StringSplitOptions.RemoveEmptyEntries );

			if (strings.Length == 0)
				continue;

			// Only the part before the first dot is kept, so "Assets/a/Foo.v2.png" yields "Foo".
			strings = strings[strings.Length - 1].Split( delimiters1, System.StringSplitOptions.RemoveEmptyEntries );

			if (strings.Length == 0)
				continue;

			string strippedName = strings[0];

			// On a duplicate short name the later path overwrites the earlier size and path, after
			// logging a warning.
			if (shortNameDictionary.ContainsKey(strippedName))
			{
				Util.DebugLogWarning("duplicate asset name " + strippedName);
			}

			shortNameDictionary[strippedName] = floatArray[i];
			shortNameToPath[strippedName] = stringArray[i];
		}
	}
}
