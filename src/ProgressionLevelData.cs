using System;

/// <summary>
/// A run (level) of the progression (mobileprogression.json): what to load and what it pays.
/// </summary>
[Serializable]
public class ProgressionLevelData
{
	public int id;
	public string name = string.Empty;
	public bool isInDemo;

	public string levelToLoad = string.Empty;			// scene
	public string progressionToLoad = string.Empty;		// AssetManager prefab spawned into the scene
	public int levelArtIndex;
	public string loadingScreen = string.Empty;			// ShellPage shown while loading, or empty

	public int requiredMedals;
	public int bronzeCashReward;
	public int silverCashReward;
	public int goldCashReward;
	public int rewardBoard = -1;						// board item given for gold, -1 none
	public bool useLeaderboard;

	internal int area;									// set by ProgressionInterface.Init
	internal int unlockedBy;							// id of the level before, set by ProgressionInterface.Init
}
