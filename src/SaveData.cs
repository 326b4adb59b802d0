/*
 * Holds the player's save record in memory and copies it to and from key-value preferences through
 * P31Prefs, with one key per field. Level entries are joined with commas into a single string
 * using each entry's Serialize, and the int lists are stored the same way. Load splits these
 * strings back apart. Stats live in two Hashtables keyed by name, and their getters treat a
 * missing key as zero.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SaveData
{
	
	private const string HAS_PURCHASED_GAME_KEY = "hasPurchasedFullGame";
	private const string VERSION_KEY = "version";
	private const string INT_STATS_KEY = "intStats";
	private const string FLOAT_STATS_KEY = "floatStats";
	private const string LEVEL_SAVE_DATA_KEY = "levelSaveData";
	private const string MONEY_KEY = "money";
	private const string MEDALS_KEY = "medals";
	private const string SELECTED_AREA_KEY = "selectedArea";
	private const string SELECTED_CHARACTER_KEY = "selectedCharacter";
	private const string SELECTED_BOARD_KEY = "selectedBoard";
	private const string SELECTED_SKIN_KEY = "selectedSkin";
	private const string PURCHASED_ITEMS_KEY = "purchasedItems";
	private const string PURCHASED_MOUNTAINS_KEY = "purchasedMountains";
	private const string PURCHASED_TRICKS_KEY = "purchasedTricks";
	private const string COMPLETED_TRAINING_KEY = "completedTraining";
	private const string HAS_PURCHASED_TRICK_KEY = "hasPurchasedTrick";
	private const string HAS_PURCHASED_BOARD_KEY = "hasPurchasedBoard";
	private const string HAS_PURCHASED_SKIN_KEY = "hasPurchasedSkin";
	
		/// <summary>
		/// Values read back through Load may be boxed doubles, which the stat getters convert.
		/// </summary>
		public Hashtable intStats = new Hashtable();
		public Hashtable floatStats = new Hashtable();
	public List<ProgressionLevelSaveData> levelSaveData;
		public int version;
		public int money;
		public int medals;
		public int selectedArea;
		public int selectedCharacter;
		
		public int selectedBoard = 3504;
		public int selectedSkin = 40000;
		public List<int> purchasedItems = new List<int>();
		public List<int> purchasedMountains = new List<int>();
		public List<int> purchasedTricks = new List<int>();
		public List<int> completedTraining = new List<int>();
		public bool hasPurchasedTrick;
		public bool hasPurchasedBoard;
		public bool hasPurchasedSkin;

		public bool hasPurchasedFullGame;

	/// <summary>
	/// Writes every field under its own key. Nothing here commits storage beyond the individual
	/// P31Prefs calls.
	/// </summary>
	public void Save()
	{
		string levelSaveDataString = string.Empty;
		
		bool isFirst = true;
		if(levelSaveData != null)
		{
			for(int i=0; i < levelSaveData.Count; ++i)
			{
				// Null entries are skipped, and the separator is written only between entries that
				// are actually stored.
				if(levelSaveData[i] == null)
				{
					continue;
				}
				if(!isFirst)
				{
					levelSaveDataString += ",";
				}
				else
				{
					isFirst = false;
				}
				levelSaveDataString += levelSaveData[i].Serialize();
			}
		}
		// The version key is always written as 3, whatever the version field holds.
		P31Prefs.setInt(VERSION_KEY, 3);
		P31Prefs.setString(LEVEL_SAVE_DATA_KEY, levelSaveDataString);
		P31Prefs.setDictionary(INT_STATS_KEY, intStats);
		P31Prefs.setDictionary(FLOAT_STATS_KEY, floatStats);
		P31Prefs.setInt(MONEY_KEY, money);
		P31Prefs.setInt(MEDALS_KEY, medals);
		P31Prefs.setInt(SELECTED_AREA_KEY, selectedArea);
		P31Prefs.setInt(SELECTED_CHARACTER_KEY, selectedCharacter);
		P31Prefs.setInt(SELECTED_BOARD_KEY, selectedBoard);
		P31Prefs.setInt(SELECTED_SKIN_KEY, selectedSkin);
		P31Prefs.setString(PURCHASED_ITEMS_KEY, SerializeIntList(purchasedItems));
		P31Prefs.setString(PURCHASED_MOUNTAINS_KEY, SerializeIntList(purchasedMountains));
		P31Prefs.setString(PURCHASED_TRICKS_KEY, SerializeIntList(purchasedTricks));
		P31Prefs.setString(COMPLETED_TRAINING_KEY, SerializeIntList(completedTraining));
		P31Prefs.setBool(HAS_PURCHASED_TRICK_KEY, hasPurchasedTrick);
		P31Prefs.setBool(HAS_PURCHASED_BOARD_KEY, hasPurchasedBoard);
		P31Prefs.setBool(HAS_PURCHASED_SKIN_KEY, hasPurchasedSkin);
		P31Prefs.setBool(HAS_PURCHASED_GAME_KEY, hasPurchasedFullGame);
	}
		
		public void Load()
		{
			// Without valid save data, every field keeps its current value.
			if(!SaveDataInterface.HasValidSaveData())
			{
				return;
			}
			
			string levelSaveDataString = P31Prefs.getString(LEVEL_SAVE_DATA_KEY);
			// An empty stored string still splits into one empty element, so one entry is
			// deserialized from an empty string.
			string[] levelSaveArray = levelSaveDataString.Split(new char[]{','});
			
			if(levelSaveData == null)
			{
				levelSaveData = new List<ProgressionLevelSaveData>();
			}
			// Clearing makes a load replace the entries rather than append to them.
			levelSaveData.Clear();
			
			for(int i=0; i < levelSaveArray.Length; ++i)
			{
				ProgressionLevelSaveData saveData = new ProgressionLevelSaveData();
				saveData.Deserialize(levelSaveArray[i]);
				levelSaveData.Add(saveData);
			}
			
			version = P31Prefs.getInt(VERSION_KEY);
			intStats = P31Prefs.getDictionary(INT_STATS_KEY);
			floatStats = P31Prefs.getDictionary(FLOAT_STATS_KEY);
			money = P31Prefs.getInt(MONEY_KEY);
			medals = P31Prefs.getInt(MEDALS_KEY);
			selectedArea = P31Prefs.getInt(SELECTED_AREA_KEY);
			selectedCharacter = P31Prefs.getInt(SELECTED_CHARACTER_KEY);
			selectedBoard = P31Prefs.getInt(SELECTED_BOARD_KEY);
			selectedSkin = P31Prefs.getInt(SELECTED_SKIN_KEY);
			purchasedItems = SimpleDeserializeIntList(P31Prefs.getString(PURCHASED_ITEMS_KEY));
			purchasedMountains = SimpleDeserializeIntList(P31Prefs.getString(PURCHASED_MOUNTAINS_KEY));
			purchasedTricks = SimpleDeserializeIntList(P31Prefs.getString(PURCHASED_TRICKS_KEY));
			completedTraining = SimpleDeserializeIntList(P31Prefs.getString(COMPLETED_TRAINING_KEY));
			hasPurchasedTrick = P31Prefs.getBool(HAS_PURCHASED_TRICK_KEY);
			hasPurchasedBoard = P31Prefs.getBool(HAS_PURCHASED_BOARD_KEY);
			hasPurchasedSkin = P31Prefs.getBool(HAS_PURCHASED_SKIN_KEY);
			hasPurchasedFullGame = P31Prefs.getBool(HAS_PURCHASED_GAME_KEY);
		}
		
		 /// <summary>
		 /// Joins the values with commas, for example [1,2,3] → "1,2,3"; an empty list gives an
		 /// empty string.
		 /// </summary>
		 private static string SerializeIntList(List<int> theList)
        {
			string returnString = string.Empty;
			for(int i=0; i < theList.Count; ++i)
			{
				if(i != 0)
				{
					returnString += ',';
				}
				returnString += theList[i].ToString();
			}
			return returnString;
		}

		 /// <summary>
		 /// Empty elements are skipped, so "" or "1,,2" parse cleanly to [] or [1,2]; non-numeric
		 /// text makes int.Parse throw.
		 /// </summary>
		 private static List<int> SimpleDeserializeIntList(string data)
		{
			List<int> thelist = new List<int>();
			string[] elements = data.Split(new char[]{','});
			
			for(int i=0; i < elements.Length; ++i)
			{
				if(string.IsNullOrEmpty(elements[i]))
				{
					continue;
				}
				thelist.Add(int.Parse(elements[i]));
			}
			
			return thelist;
		}

	/// <summary>
	/// Handles a boxed double (converted) as well as a boxed float. Any other boxed type fails the
	/// unboxing cast.
	/// </summary>
	public float GetFloatStat(string key)
	{
		if(floatStats == null || !floatStats.ContainsKey(key))
		{
			return 0;
		}
		if(floatStats[key] is double)
		{
			return (float)(double)floatStats[key];
		}		
		return (float)floatStats[key];
	}
	
	/// <summary>
	/// A double is truncated toward zero, for example 2.9 → 2; a missing key or a null table gives
	/// 0.
	/// </summary>
	public int GetIntStat(string key)
	{
		if(intStats == null || !intStats.ContainsKey(key))
		{
			return 0;
		}
		if(intStats[key] is double)
		{
			return (int)(double)intStats[key];
		}
		return (int)intStats[key];
	}
	
	public void UpdateFloatStat(string key, float delta)
	{
		if(floatStats == null)
		{
			return;
		}

		float newVal = delta;
		if(floatStats.ContainsKey(key))
		{
			newVal = GetFloatStat(key) + delta;
		}
		SetFloatStat(key, newVal);
	}
	
	/// <summary>
	/// A missing key starts at delta, so absent + 1 → 1. Existing values go through GetIntStat, so
	/// a stored double is truncated first.
	/// </summary>
	public void UpdateIntStat(string key, int delta)
	{
		if(intStats == null)
		{
			return;
		}
		int newVal = delta;
		if(intStats.ContainsKey(key))
		{
			newVal = GetIntStat(key) + delta;
		}
		SetIntStat(key, newVal);
	}

	/// <summary>
	/// The value is stored as a boxed int, replacing any earlier entry, and nothing happens when
	/// the table is null.
	/// </summary>
	public void SetIntStat(string key, int val)
	{
		if(intStats == null)
		{
			return;
		}
		intStats[key] = val;
	}

	public void SetFloatStat(string key, float val)
	{
		if(floatStats == null)
		{
			return;
		}
		floatStats[key] = val;
	}
}
