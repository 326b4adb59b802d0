/*
 * Maps listed level names to low-memory variants by appending "_3gs", matching case-insensitively
 * against a lowercased copy of the names built in Awake.
 */
using System.Collections.Generic;

public class SnowboardingLowMemoryLevelManager : LowMemoryLevelManager
{
	
	private List<string> optimizedLevelsList;
	
	private static string[] levelsArray = new string[] { 
		"Angels_Peak",
		"Angels_Peak2",
		"Angels_Peak3",
		"Canyon",
		"Prototype",
		"Snowgreen",
		"Tutorial_New",
		"Tutorial_New02",
		"Tutorial_New03",
		"Whistler",
        "Shell"
	};
	
	void Awake()
	{
		this.optimizedLevelsList = new List<string>();
		foreach (string i in levelsArray)
		{
			this.optimizedLevelsList.Add(i.ToLower());
		}
	}
	
	protected override string GetLowMemoryName(string levelName)
	{
		// Needs Awake to have filled the list first; "canyon" matches and returns "canyon_3gs",
		// keeping the caller's casing.
		if (this.optimizedLevelsList.Contains(levelName.ToLower()))
		{
			return levelName + "_3gs";
		}
		return levelName;
	}
}
