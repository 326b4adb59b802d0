using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports achievement progress (0..1, 1 = unlocked). Only progress beyond what was reported before goes out.
/// </summary>
public static class AchievementManager
{
	private static Dictionary<string, float> reported = new Dictionary<string, float>();

	public static void ReportAchievement(string achievementId, float progress)
	{
		progress = Mathf.Clamp01(progress);

		float before;
		if (reported.TryGetValue(achievementId, out before) && progress <= before)
		{
			return;
		}
		reported[achievementId] = progress;

		Util.DebugLog("Achievement " + achievementId + " " + Mathf.RoundToInt(progress * 100f) + "%");
	}
}
