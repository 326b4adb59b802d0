/*
 * Loads the level progression from a resource, trims it for demo builds, numbers the areas and
 * chains each level to the one before it. It then answers questions about areas, levels, medals
 * and unlocks by checking the player's record in SaveDataInterface.curSaveData. The static helpers
 * reach the one instance through Singleton, and most of them return false, 0 or null when that
 * instance or the save record is missing. Init has to run before any lookup. Save creates or
 * rebuilds the per-level save entries to match the loaded areas. SetLevelComplete updates one
 * entry, the stats, achievements and the medal total, then persists everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProgressionInterface : MonoBehaviour
{
	public const int LEVELS_PER_AREA = 6;
	public const int ROWS_PER_AREA = 2;
	
	/// <summary>
	/// Makes Init load the resource only once, unless a caller passes forceInit.
	/// </summary>
	private bool isInitialized;
	/// <summary>
	/// Filled by Init; after Init, an area's position in this list equals its area field, which is
	/// what GetAreaData(int) indexes by.
	/// </summary>
	internal List<ProgressionAreaData> areas;
	
	/// <summary>
	/// Holds -1 until the first Init stores the counts; a later forced Init leaves both values as
	/// they were.
	/// </summary>
	internal static int numAreas = -1;
	internal static int numLevels = -1;
	
	public static ProgressionInterface instance
	{ get { return Singleton<ProgressionInterface>.instance; } }
	
	/// <summary>
	/// Does nothing when no singleton instance exists, so callers such as Save can invoke it
	/// unconditionally.
	/// </summary>
	public static void Initialize()
	{
		if(instance == null)
		{
			return;
		}
		instance.Init();
	}
	
	public void Init()
	{
		Init(false);
	}
	
	public void Init(bool forceInit)
	{
		if(isInitialized && !forceInit)
		{
			return;
		}
		isInitialized = true;
		string fileID = "mobileprogression.json";
		// The resource path is the fileID with ".txt" appended.
		ProgressionWrapper wrapper = Util.ResourcesLoad(fileID + ".txt", typeof(ProgressionWrapper)) as ProgressionWrapper;
		areas = wrapper.areas;
		// remove items we aren't going to use for the demo
		if(PersistentData.IS_DEMO)
		{
			// After RemoveAt, the --i keeps the next element from being skipped. Example: removing
			// index 1 of [A,B,C] moves C to index 1, and --i followed by ++i checks index 1 again.
			for(int i=0; i < areas.Count; ++i)
			{
				if(!areas[i].isInDemo)
				{
					areas.RemoveAt(i);
					--i;
				}
				else
				{
					for(int j=0; j < areas[i].levels.Count; ++j)
					{
						if(!areas[i].levels[j].isInDemo)
						{
							areas[i].levels.RemoveAt(j);
							--j;
						}
					}
				}
			}
		}
		
		// This local shadows the static numLevels, which is why the static is assigned through the
		// class name further down.
		int numLevels = 0;
		int prevLevelId = -1;
		
		// for areas
		List<int> processedLevelIds = new List<int>();
		List<int> processedAreaIds = new List<int>();
		for(int areaId = 0; areaId < areas.Count; ++areaId)
		{
			// Area numbers are reassigned here as list positions 0..Count-1, after demo filtering,
			// so saved area numbers follow the filtered order.
			areas[areaId].area = areaId;
			// check if this area id has already been processed
			if(processedAreaIds.Contains(areas[areaId].area))
			{
				Util.DebugLogError("Error: Duplicate AREA found with id \"" + areas[areaId].area + "\" (mobileprogression.json)");
			}
			else
			{
				processedAreaIds.Add(areas[areaId].area);
			}
			
			// for levels
			for(int levelIndex = 0; levelIndex < areas[areaId].levels.Count; ++levelIndex)
			{
				// check if this level id has already been processed
				if(processedLevelIds.Contains(areas[areaId].levels[levelIndex].id))
				{
					Util.DebugLogError("Error: Duplicate LEVEL found with id \"" + areas[areaId].levels[levelIndex].id + "\" (mobileprogression.json)");
				}
				else
				{
					processedLevelIds.Add(areas[areaId].levels[levelIndex].id);
				}
				
				++numLevels;
				areas[areaId].levels[levelIndex].area = areaId;
				// Builds one unlock chain across all areas in order, and the very first level gets
				// -1. Example: areas [[5,7],[9]] give 5→-1, 7→5, 9→7.
				areas[areaId].levels[levelIndex].unlockedBy = prevLevelId;
				prevLevelId = areas[areaId].levels[levelIndex].id;
				// check for too long of a level name, and warn accordingly
				if(areas[areaId].levels[levelIndex].name.Length > 14)
				{
					Util.DebugLogWarning("Found run (id: " + areas[areaId].levels[levelIndex].id
						+ ") name with length > 14: \"" + areas[areaId].levels[levelIndex].name
						+ "\"" );
				}
			}
		}
		
		// Only the first Init records the totals, so a forced re-init does not change them.
		if(numAreas == -1)
		{
			numAreas = areas.Count;
			ProgressionInterface.numLevels = numLevels;
		}
	}
	
	/// <summary>
	/// Rebuilds the per-level entries in the current progression order and keeps earlier results
	/// for level ids that still exist.
	/// </summary>
	public static void UpgradeSaveDataToCurrentVersion()
	{
		Save(true);
	}
	
	public static void Save()
	{
		Save(false);
	}
	
	/// <summary>
	/// Only prepares curSaveData.levelSaveData and never writes to storage. Without an upgrade, it
	/// builds entries only when the list is null. With an upgrade, it copies the old entries,
	/// replaces the list with fresh ones (one per loaded level, Medal.None and score 0), then
	/// restores the values by id. Old ids no longer in the progression are dropped.
	/// </summary>
	public static void Save(bool isVersionUpgrade)
	{
		Initialize();	
		if(instance == null)
		{
			return;
		}

		if(SaveDataInterface.curSaveData != null)
		{
			List<ProgressionAreaData> aAreaData = instance.areas;
			List<ProgressionLevelSaveData> aLevelSaveDataCopy = null;
			if(isVersionUpgrade)
			{
				// When there is nothing to preserve, an upgrade becomes the same as first-time
				// creation.
				if(SaveDataInterface.curSaveData.levelSaveData == null)
				{
					isVersionUpgrade = false;
				}
				else
				{				
					// grab a copy of all the save data so we don't override it
					List<ProgressionLevelSaveData> aLevelSaveData = SaveDataInterface.curSaveData.levelSaveData;
					aLevelSaveDataCopy = new List<ProgressionLevelSaveData>();
					for(int levelSaveDataIndex=0; levelSaveDataIndex < aLevelSaveData.Count; ++levelSaveDataIndex)
					{
						ProgressionLevelSaveData levelSaveData  = new ProgressionLevelSaveData();
						levelSaveData.id = aLevelSaveData[levelSaveDataIndex].id;
						levelSaveData.medal = aLevelSaveData[levelSaveDataIndex].medal;
						levelSaveData.score = aLevelSaveData[levelSaveDataIndex].score;
						levelSaveData.isNewlyUnlocked = aLevelSaveData[levelSaveDataIndex].isNewlyUnlocked;
						levelSaveData.medalPoints = aLevelSaveData[levelSaveDataIndex].medalPoints;
						aLevelSaveDataCopy.Add(levelSaveData);
					}
				}
			}
			
			if(isVersionUpgrade || SaveDataInterface.curSaveData.levelSaveData == null)
			{
				List<ProgressionLevelSaveData> levelSaveData = new List<ProgressionLevelSaveData>();
				for(int areaIndex=0; areaIndex < aAreaData.Count; ++areaIndex)
				{
					for(int levelIndex=0; levelIndex < aAreaData[areaIndex].levels.Count; ++levelIndex)
					{
						ProgressionLevelSaveData levelSave = new ProgressionLevelSaveData();
						levelSave.id = aAreaData[areaIndex].levels[levelIndex].id;
						levelSave.medal = Medal.None;
						levelSave.score = 0;
						levelSave.isNewlyUnlocked = false;
						
						levelSaveData.Add(levelSave);
					}
				}
				SaveDataInterface.curSaveData.levelSaveData = levelSaveData;
			}
			
			// copy all the saved data over
			if(isVersionUpgrade && aLevelSaveDataCopy != null)
			{
				for(int oldLevelSaveDataIndex = 0; oldLevelSaveDataIndex < aLevelSaveDataCopy.Count; ++oldLevelSaveDataIndex)
				{
					// The lookup searches the newly built list, so an old id with no matching
					// level returns null and is skipped.
					ProgressionLevelSaveData newLevelSaveData = ProgressionInterface.GetLevelSaveDataById(aLevelSaveDataCopy[oldLevelSaveDataIndex].id);
					if(newLevelSaveData != null)
					{
						newLevelSaveData.medal = aLevelSaveDataCopy[oldLevelSaveDataIndex].medal;
						newLevelSaveData.score = aLevelSaveDataCopy[oldLevelSaveDataIndex].score;
						newLevelSaveData.isNewlyUnlocked = aLevelSaveDataCopy[oldLevelSaveDataIndex].isNewlyUnlocked;
						newLevelSaveData.medalPoints = aLevelSaveDataCopy[oldLevelSaveDataIndex].medalPoints;
					}
				}
			}
		}
	}

	public static bool IsLevelComplete(ProgressionLevelData levelData)
	{
		return IsLevelComplete(levelData.id);
	}

	/// <summary>
	/// Searches linearly and uses the first entry with this id. It returns false when there is no
	/// instance, no save record, no list, or no matching entry.
	/// </summary>
	public static bool IsLevelComplete(int id)
	{
		if(instance == null || SaveDataInterface.curSaveData == null)
		{
			return false;
		}
		List<ProgressionLevelSaveData> aLevelSaveData = SaveDataInterface.curSaveData.levelSaveData;
		if(aLevelSaveData == null)
		{
			return false;
		}
		for(int levelSaveDataIndex=0; levelSaveDataIndex < aLevelSaveData.Count; ++levelSaveDataIndex)
		{
			if(aLevelSaveData[levelSaveDataIndex].id == id)
			{
				return aLevelSaveData[levelSaveDataIndex].IsComplete();
			}
		}
		return false;
	}
	
	/// <summary>
	/// Both outputs start at 0 and Medal.None, and they stay that way when nothing is found.
	/// </summary>
	public static void GetHighScore(ProgressionLevelData levelData, out int score, out Medal medal)
	{
		score = 0;
		medal = Medal.None;
		if(instance == null || SaveDataInterface.curSaveData == null)
		{
			return;
		}
		List<ProgressionLevelSaveData> aLevelSaveData = SaveDataInterface.curSaveData.levelSaveData;
		if(aLevelSaveData == null)
		{
			return;
		}
		for(int levelSaveDataIndex=0; levelSaveDataIndex < aLevelSaveData.Count; ++levelSaveDataIndex)
		{
			if(aLevelSaveData[levelSaveDataIndex].id == levelData.id)
			{
				score = aLevelSaveData[levelSaveDataIndex].score;
				medal = aLevelSaveData[levelSaveDataIndex].medal;
				return;
			}
		}
	}

	/// <summary>
	/// returns true if any level in the area is unlocked
	/// returns false if all levels are locked
	/// </summary>
	/// <param name="area">
	/// A <see cref="ProgressionAreaData"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/>
	/// </returns>
	public static bool IsAreaUnlocked(ProgressionAreaData area)
	{
		if(area == null || area.levels == null)
		{
			return false;
		}
		for(int levelIndex=0; levelIndex < area.levels.Count; ++levelIndex)
		{
			if(IsLevelUnlocked(area.levels[levelIndex]))
			{
				return true;
			}
		}
		return false;
	}
	
	public static bool IsLevelUnlocked(int id)
	{
		return IsLevelUnlocked(GetLevelDataById(id));
	}

	/// <summary>
	/// A level is unlocked when the player's medal total (the sum that CalculateAndSaveMedalPoints
	/// produces) reaches requiredMedals. In demo builds every level is unlocked. curSaveData and
	/// data are used without checks, so callers must supply both.
	/// </summary>
	public static bool IsLevelUnlocked(ProgressionLevelData data)
	{
		return SaveDataInterface.curSaveData.medals >= data.requiredMedals  || PersistentData.IS_DEMO;
	}
	
	public static bool IsIncompleteLevel(ProgressionLevelData level)
	{
		if(level == null)
		{
			return false;
		}
		return IsIncompleteLevel(level.id);
	}
	
	/// <summary>
	/// A level counts as incomplete only when it is unlocked and not yet completed.
	/// </summary>
	public static bool IsIncompleteLevel(int levelId)
	{
		return IsLevelUnlocked(levelId) && !IsLevelComplete(levelId);
	}
	
	/// <summary>
	/// Returns true as soon as one level in the area is unlocked but not complete. area and its
	/// levels are used without a null check.
	/// </summary>
	public static bool HasIncompleteLevel(ProgressionAreaData area)
	{
		if(instance == null)
		{
			return false;
		}
		
		if(SaveDataInterface.curSaveData == null || SaveDataInterface.curSaveData.levelSaveData == null)
		{
			return false;
		}
		
		for(int levelIndex = 0; levelIndex < area.levels.Count; ++levelIndex)
		{
			if(IsIncompleteLevel(area.levels[levelIndex].id))
			{	
				return true;
			}	
		}
		return false;
	}
	
	public static int GetTotalAreaMedalPoints(ProgressionAreaData area)
	{
		if(area == null)
		{
			return 0;
		}
		return GetTotalAreaMedalPoints(area.area);
	}
	
	
	/// <summary>
	/// Gets the number of medal points possible in an area.
	/// </summary>
	/// <param name='areaId'>
	/// Area Id.
	/// </param>
	public static int GetTotalAreaMedalPoints(int areaId)
	{
		if(instance == null)
		{
			return 0;
		}
		
		if(SaveDataInterface.curSaveData.levelSaveData == null)
		{
			return 0;
		}
		
		ProgressionAreaData currArea = GetAreaData(areaId);
		if(currArea == null || currArea.levels == null)
		{
			return 0;
		}
		return currArea.levels.Count * 3;
	}
	
	/// <summary>
	/// Gets the number of medal points required to unlock the area.
	/// Note - this is essentially getting the minimum required medals from all levels in the area
	/// </summary>
	public static int GetMedalPointsToUnlockArea(ProgressionAreaData area)
	{
		if(area == null || area.levels == null)
		{
			return -1;
		}
		
		int requiredMedals = -1;
		for(int levelIndex = 0; levelIndex < area.levels.Count; ++levelIndex)
		{
			if(requiredMedals == -1 || area.levels[levelIndex].requiredMedals < requiredMedals)
			{
				requiredMedals = area.levels[levelIndex].requiredMedals;
			}		
		}
		return requiredMedals;	
	}

	public static int GetAreaMedalPoints(ProgressionAreaData area)
	{
		if(area == null)
		{
			return 0;
		}
		return GetAreaMedalPoints(area.area);
	}
	
	/// <summary>
	/// Gets the number of medals the player has in the area.
	/// </summary>
	/// <param name='areaId'>
	/// Area Id.
	/// </param>
	public static int GetAreaMedalPoints(int areaId)
	{
		if(instance == null)
		{
			return 0;
		}
		
		if(SaveDataInterface.curSaveData.levelSaveData == null)
		{
			return 0;
		}
		
		ProgressionAreaData currArea = GetAreaData(areaId);
		if(currArea == null)
		{
			return 0;
		}
		
		int medals = 0;
		for(int levelIndex=0; levelIndex < currArea.levels.Count; ++levelIndex)
		{
			for(int levelSaveIndex = 0; 
				levelSaveIndex < SaveDataInterface.curSaveData.levelSaveData.Count; 
				++levelSaveIndex)
			{
				if(currArea.levels[levelIndex].id == SaveDataInterface.curSaveData.levelSaveData[levelSaveIndex].id)
				{
					medals += SaveDataInterface.curSaveData.levelSaveData[levelSaveIndex].medalPoints;
					break;
				}
			}
		}
		return medals;
	}
	
	/// <summary>
	/// Sets the level complete.
	/// </summary>
	public static bool SetLevelComplete(ProgressionLevelData data, Medal medal, int score)
	{
		bool hasUnlockedNewLevel = false;
		if(instance == null || data == null)
		{
			if(instance == null)
			{
				Util.DebugLogError("No progression interface");
			}
			if(data == null)
			{
				Util.DebugLogError("data == null");
			}
			return hasUnlockedNewLevel;
		}
		
		if (PersistentData.IS_DEMO)
			return hasUnlockedNewLevel;
		
		List<ProgressionLevelSaveData> levelSaveData = SaveDataInterface.curSaveData.levelSaveData;
		
		// add in things that should be unlocked based on this medal
		bool shouldAskForRating = false;
		for(int i=0; i < levelSaveData.Count; ++i)
		{
			ProgressionLevelSaveData saveData = levelSaveData[i];
			// Every save entry id is expected to map to a loaded level, because the result is used
			// without a null check.
			ProgressionLevelData currLevelData = ProgressionInterface.GetLevelDataById(saveData.id);
			if(currLevelData.id == data.id)
			{
				if(!saveData.IsComplete() || score > saveData.score)
				{
					if(!saveData.IsComplete())
					{
						// unlock the level after the one just completed via a medal as well
						int currLevelId = i + 1;
						if(currLevelId > 0 && currLevelId < levelSaveData.Count)
						{
							levelSaveData[currLevelId].isNewlyUnlocked = true;
						}
						
						// unlock achievements
						if(currLevelData.id == GetStartingLevelData().id)
						{
							AchievementManager.ReportAchievement("Graduation", 1.0f);
						}
					}
					
					// A rating prompt is considered only the first time this level earns gold.
					if(saveData.medal != Medal.Gold && medal == Medal.Gold)
					{
						shouldAskForRating = true;
					}
					
					// only update a level if someone did ok
					saveData.medal = medal;
					// medalPoints is the medal's enum value plus one, and it is what the area and
					// total medal sums add up.
					saveData.medalPoints = ((int)medal) + 1;
					// save the high score
					saveData.score = score;
					// The level id, as a string, serves as the leaderboard identifier.
					if(currLevelData.useLeaderboard && GameCenterBinding.isPlayerAuthenticated())
					{
						GameCenterBinding.reportScore(score, currLevelData.id.ToString());
					}
					
					// unlock boards for medals
					// you can unlock repeatedly, the % of medals is checked elsewhere
					// so the multiple unlocking doesn't cause problems
					if(currLevelData.rewardBoard != -1 && saveData.medal == Medal.Gold)
					{
						bool isNewBoard = true;
						for(int boardIndex = 0; boardIndex < SaveDataInterface.curSaveData.purchasedItems.Count; ++boardIndex)
						{
							if(SaveDataInterface.curSaveData.purchasedItems[boardIndex] == currLevelData.rewardBoard)
							{
								isNewBoard = false;
								break;
							}
						}
						if(isNewBoard)
						{
							SaveDataInterface.curSaveData.purchasedItems.Add(currLevelData.rewardBoard);
							hasUnlockedNewLevel = true;
						}
					}
					
					// Scanning stops once the matching entry has been updated. A non-improving
					// result keeps scanning and changes nothing.
					break;
				}
			}
		}
		// Stats and the run-count achievement update for any non-None medal, even when the save
		// entry was left unchanged.
		if(medal != Medal.None)
		{
			// stat updates
			SaveDataInterface.UpdateIntStat("RunsCompleted", 1);
			switch(medal)
			{
			case Medal.Gold:
				SaveDataInterface.UpdateIntStat("TotalGoldMedals", 1);
				break;
			case Medal.Silver:
				SaveDataInterface.UpdateIntStat("TotalSilverMedals", 1);
				break;
			case Medal.Bronze:
				SaveDataInterface.UpdateIntStat("TotalBronzeMedals", 1);
				break;
			}
			
			const int TOTAL_RUNS_FOR_ACHIEVEMENT = 100;
			// achievement updates
			float percentComplete = (float)SaveDataInterface.curSaveData.GetIntStat("RunsCompleted") / TOTAL_RUNS_FOR_ACHIEVEMENT;
			AchievementManager.ReportAchievement("MountainDog", percentComplete);
		}
		// achievement unlocks
		int numLevelsComplete = 0;
		int numLevelsWithGolds = 0;
		for(int i=0; i < levelSaveData.Count; ++i)
		{
			if(levelSaveData[i].IsComplete())
			{
				++numLevelsComplete;
				if(levelSaveData[i].medal == Medal.Gold)
				{
					++numLevelsWithGolds;
				}
			}
		}
		// The review flag is set when this result was the first gold on a level and exactly three
		// levels now hold gold.
		if(shouldAskForRating && numLevelsWithGolds == 3)
		{
			PlayerPrefs.SetInt("AskForReviewViaGolds", 1);
		}
		
		// medal points are being calculated after all levels have been analyzed for new level unlocks
		CalculateAndSaveMedalPoints();
		// this needs to go after the medal calc
		float percentageLevels = (float)numLevelsComplete / levelSaveData.Count;
		float percentageGolds = (float)numLevelsWithGolds / levelSaveData.Count;
		AchievementManager.ReportAchievement("Completionist", percentageLevels);
		AchievementManager.ReportAchievement("Perfectionist", percentageGolds);

		// save
		SaveDataInterface.Save();
		return hasUnlockedNewLevel;
	}
	
	/// <summary>
	/// Sets curSaveData.medals to the sum of every entry's medalPoints. It only changes the value
	/// in memory, so a caller has to save afterwards.
	/// </summary>
	public static void CalculateAndSaveMedalPoints()
	{
		if(SaveDataInterface.curSaveData == null)
		{
			return;
		}

		// count the level points
		int earnedMedals = 0;
		if(SaveDataInterface.curSaveData.levelSaveData != null)
		{
			for(int levelSaveIndex=0; levelSaveIndex < SaveDataInterface.curSaveData.levelSaveData.Count; ++levelSaveIndex)
			{
				earnedMedals += SaveDataInterface.curSaveData.levelSaveData[levelSaveIndex].medalPoints;
			}
		}			
		SaveDataInterface.curSaveData.medals = earnedMedals;
	}

	/// <summary>
	/// Moves the selected area forward by one only when that area exists. Otherwise it logs,
	/// returns false and leaves selectedArea as it was.
	/// </summary>
	public static bool GotoNextArea()
	{
		if(instance == null)
		{
			return false;
		}
		int currArea = SaveDataInterface.curSaveData.selectedArea;
		int newAreaId = currArea + 1;
		List<ProgressionAreaData> aAreaData = instance.areas;
		if(aAreaData == null || newAreaId < 0 || newAreaId > aAreaData.Count - 1)
		{
			Util.DebugLogError("ProgressionInterface: Unable to GotoNextArea, area " + newAreaId + " does not exist!");
			return false;
		}
		else
		{
			SaveDataInterface.curSaveData.selectedArea += 1;
			return true;
		}
	}
	
	/// <summary>
	/// Mirrors GotoNextArea going backwards, so area 0 cannot go lower.
	/// </summary>
	public static bool GotoPrevArea()
	{
		if(instance == null)
		{
			return false;
		}

		int currArea = SaveDataInterface.curSaveData.selectedArea;
		int newAreaId = currArea - 1;
		List<ProgressionAreaData> aAreaData = instance.areas;
		if(aAreaData == null || newAreaId < 0 || newAreaId > aAreaData.Count - 1)
		{
			Util.DebugLogError("ProgressionInterface: Unable to GotoPrevArea, area " + newAreaId + " does not exist!");
			return false;
		}
		else
		{
			SaveDataInterface.curSaveData.selectedArea -= 1;
			return true;
		}
	}
	
	public static List<ProgressionAreaData> GetAreaData()
	{
		if(instance == null)
		{
			return null;
		}
		return instance.areas;
	}
	
	/// <summary>
	/// An out-of-range selectedArea returns null, because GetAreaData(int) checks the bounds.
	/// </summary>
	public static ProgressionAreaData GetSelectedAreaData()
	{
		return GetAreaData(SaveDataInterface.curSaveData.selectedArea);
	}

	public static ProgressionAreaData GetAreaData(int area)
	{
		if(instance == null)
		{
			return null;
		}
		List<ProgressionAreaData> aAreaData = instance.areas;
		if(aAreaData == null || area < 0 || area >= aAreaData.Count)
		{
			return null;
		}
		return aAreaData[area];
	}
	
	/// <summary>
	/// Returns the last level of the last area. This needs an initialized instance, because
	/// instance.areas is read without a check.
	/// </summary>
	public static ProgressionLevelData GetFinalLevelData()
	{
		List<ProgressionAreaData> aAreaData = instance.areas;
		if(aAreaData.Count < 1)
		{
			return null;
		}
		
		ProgressionAreaData finalArea = aAreaData[aAreaData.Count - 1];
		if(finalArea != null && finalArea.levels != null && finalArea.levels.Count > 0)
		{
			return finalArea.levels[finalArea.levels.Count - 1];
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first level of the first area, which is expected to have at least one level.
	/// </summary>
	public static ProgressionLevelData GetStartingLevelData()
	{
		List<ProgressionAreaData> aAreaData = instance.areas;
		if(aAreaData.Count < 1)
		{
			return null;
		}
		
		if(aAreaData[0].levels == null)
		{
			return null;
		}
		
		return aAreaData[0].levels[0];
	}
	
	/// <summary>
	/// Returns the first entry whose id matches, or null when the save record or its list is
	/// missing.
	/// </summary>
	public static ProgressionLevelSaveData GetLevelSaveDataById(int id)
	{
		if(SaveDataInterface.curSaveData == null)
		{
			return null;
		}
		List<ProgressionLevelSaveData> levelSaveData = SaveDataInterface.curSaveData.levelSaveData;
		
		if(levelSaveData == null)
		{
			return null;
		}
		for(int saveLevelIndex = 0; saveLevelIndex < levelSaveData.Count; ++saveLevelIndex)
		{
			ProgressionLevelSaveData saveData = levelSaveData[saveLevelIndex];
			if(saveData.id == id)
			{
				return saveData;
			}
		}	
		return null;
	}
	
	/// <summary>
	/// area and slot are list indices; anything out of range returns null.
	/// </summary>
	public static ProgressionLevelData GetLevelData(int area, int slot)
	{
		if(instance == null)
		{
			return null;
		}
		List<ProgressionAreaData> aAreaData = instance.areas;
		if(area >= 0 && area < aAreaData.Count)
		{
			if(slot >= 0 && slot < aAreaData[area].levels.Count)
			{
				return aAreaData[area].levels[slot];	
			}
		}
		return null;
	}
	
	public static ProgressionLevelData GetLevelDataById(int id)
	{
		if(instance == null)
		{
			return null;
		}
		List<ProgressionAreaData> aAreaData = instance.areas;
		for(int area=0; area < aAreaData.Count; ++area)
		{
			for(int slot=0; slot < aAreaData[area].levels.Count; ++slot)
			{
				if(aAreaData[area].levels[slot].id == id)
				{
					return aAreaData[area].levels[slot];	
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Starts at curLevel's area and returns whatever level follows the match, crossing into the
	/// next area's first level. Example: areas [[5,7],[9]] and level 7 give 9. It returns null for
	/// the final level, or when the id is not found from that area onward.
	/// </summary>
	public static ProgressionLevelData GetNextLevel(ProgressionLevelData curLevel)
	{
		if(instance == null)
		{
			return null;
		}
		List<ProgressionAreaData> aAreaData = instance.areas;

		bool isNextLevel = false;
		for(int currArea = curLevel.area; currArea < aAreaData.Count; ++currArea)
		{
			for(int levelIndex = 0; levelIndex < aAreaData[currArea].levels.Count; ++levelIndex)
			{
				if(!isNextLevel)
				{
					if(aAreaData[currArea].levels[levelIndex].id == curLevel.id)
					{
						isNextLevel = true;
					}
				}
				else
				{
					return aAreaData[currArea].levels[levelIndex];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Counts the distinct areas that contain at least one completed level. Each completed entry's
	/// id must map to a loaded level.
	/// </summary>
	public static int GetNumAreasExplored()
	{
		if(SaveDataInterface.curSaveData == null)
		{
			return 0;
		}
		
		if(instance == null || SaveDataInterface.curSaveData.levelSaveData == null)
		{
			return 0;
		}
		
		List<ProgressionLevelSaveData> aLevelSaveData = SaveDataInterface.curSaveData.levelSaveData;
		List<int> areasSeen = new List<int>();

		for(int currLevelId = 0; currLevelId < aLevelSaveData.Count; ++currLevelId)
		{
			if(aLevelSaveData[currLevelId].IsComplete())
			{
				ProgressionLevelData levelData = GetLevelDataById(aLevelSaveData[currLevelId].id);
				if(!areasSeen.Contains(levelData.area))
				{
					areasSeen.Add(levelData.area);
				}
			}
		}
		
		return areasSeen.Count;
	}

	/// <summary>
	/// Counts every save entry reported as complete.
	/// </summary>
	public static int GetNumLevelsComplete()
	{
		if(SaveDataInterface.curSaveData == null)
		{
			return 0;
		}
		
		if(instance == null || SaveDataInterface.curSaveData.levelSaveData == null)
		{
			return 0;
		}
		
		int levelsComplete = 0;
		List<ProgressionLevelSaveData> aLevelSaveData = SaveDataInterface.curSaveData.levelSaveData;

		for(int currLevelId = 0; currLevelId < aLevelSaveData.Count; ++currLevelId)
		{
			if(aLevelSaveData[currLevelId].IsComplete())
			{
				levelsComplete += 1;
			}
		}
		return levelsComplete;
	}
	
	/// <summary>
	/// Gives gold with score 12345 to every incomplete level. Each call to SetLevelComplete saves,
	/// so this saves once per level.
	/// </summary>
	public static void debug_UnlockAll()
	{
		if(instance == null)
		{
			return;
		}
		List<ProgressionAreaData> aAreaData = instance.areas;
		for(int areaIndex=0; areaIndex < aAreaData.Count; ++areaIndex)
		{
			for(int levelSaveIndex=0; levelSaveIndex < aAreaData[areaIndex].levels.Count; ++levelSaveIndex)
			{
				if(!IsLevelComplete(aAreaData[areaIndex].levels[levelSaveIndex].id))
				{
					SetLevelComplete(
						aAreaData[areaIndex].levels[levelSaveIndex],
						Medal.Gold,
						12345);
				}
			}
		}
	}
	
	/// <summary>
	/// Completes only the first level, in progression order, that is unlocked but incomplete, then
	/// stops.
	/// </summary>
	public static void debug_UnlockNext()
	{
		if(instance == null)
		{
			return;
		}
		List<ProgressionAreaData> aAreaData = GetAreaData();
		for(int areaIndex=0; areaIndex < aAreaData.Count; ++areaIndex)
		{
			for(int levelSaveIndex=0; levelSaveIndex < aAreaData[areaIndex].levels.Count; ++levelSaveIndex)
			{
				if(ProgressionInterface.IsLevelUnlocked(aAreaData[areaIndex].levels[levelSaveIndex]) &&
					!IsLevelComplete(aAreaData[areaIndex].levels[levelSaveIndex].id))
				{
					SetLevelComplete(
						aAreaData[areaIndex].levels[levelSaveIndex],
						Medal.Gold,
						12345);
					return;
				}
			}
		}
	}
}

/// <summary>
/// The object the progression resource is loaded into; Init takes its areas list.
/// </summary>
public class ProgressionWrapper : ScriptableObject
{
	public List<ProgressionAreaData> areas;
}
