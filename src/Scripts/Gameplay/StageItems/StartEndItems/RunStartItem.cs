/*
 * Runs the lead-in before the skater may move. ItemInitialize spawns a snow cloud, activates the
 * in-game HUD shell but hides the HUD, and when a level was picked fills a title card with the run
 * name, high score and medal thresholds and rewards from the stage's RunItem. ItemUpdate counts
 * down the title time, then a short pause, then spawns the 3-2-1 effect and waits for it to end
 * before StartErUp frees the skater and shows the HUD.
 */
using UnityEngine;

[AddComponentMenu ("Gameplay/Run Start Item")]
public class RunStartItem : StageItem
{
	/// <summary>
	/// Title card text pieces: REWARD_PREFIX and REWARD_SUFFIX wrap a cash amount, SCORE_SUFFIX
	/// follows a threshold.
	/// </summary>
	private const string NO_HIGHSCORE = "High Score: - - - ";
	private const string HIGHSCORE_PREFIX = "High Score: ";
	private const string REWARD_PREFIX = "(Reward: |";
	private const string REWARD_SUFFIX = ")";
	private const string SCORE_SUFFIX = " pts.";
	
	private float timer;
	/// <summary>
	/// Seconds of visual time; after the title phase timer is reset to countdownTime, so with a
	/// selected level the 3-2-1 starts about 3.5 + 1.5 = 5 seconds in, and without one after 1.5.
	/// </summary>
	private float levelNameTime = 3.5f;
	private float countdownTime = 1.5f;
	private bool isShowingLevelName;
	private bool hasStartedCountdown;
	private ScreenEffect countdownEffect;
	private ScreenEffect runStartInfoEffect;
	private ScreenEffectText runStartInfoEffectText;
	
	private bool debug;
	
	public override void ItemInitialize()
	{
		ScreenEffect.CreateEffect("FX_SnowCloud");
		


		UIMobilePersistentMenu.SetState(PersistentMenuState.HudActive);
		
		ShellManager.instance.ActivateShellScreen("InGameHud", string.Empty);
		
		
		if (MountainSelectPage.selectedLevelData != null)
		{
			isShowingLevelName = true;
	
			// Searches each direct child of the stage and its hierarchy, stopping at the first
			// RunItem found; with none, no title card is created.
			foreach (Transform child in MainStage.instance.transform)
			{
				RunItem runItem = child.GetComponentInChildren<RunItem>();
	
				if (runItem != null)
				{
					runStartInfoEffect = ScreenEffect.CreateEffect("UI_Hud_TitleInfo");
					runStartInfoEffectText = runStartInfoEffect.GetText();
					
					if (runStartInfoEffectText != null)
					{
						runStartInfoEffectText.PlayOnAnim();
						bool isLevelComplete = false;

						if (ProgressionInterface.IsLevelComplete(MountainSelectPage.selectedLevelData))
						{
							isLevelComplete = true;
						}
						
						runStartInfoEffectText.SetText("RunName", MountainSelectPage.selectedLevelData.name);
					
						if (isLevelComplete)
						{
							int score = 0;
							Medal medal = Medal.None;

							// Only a completed level shows its stored score; "N0" adds group
							// separators, e.g. 12345 becomes "12,345" under an English culture.
							ProgressionInterface.GetHighScore(MountainSelectPage.selectedLevelData, out score, out medal);
							
							runStartInfoEffectText.SetText("HighScore", HIGHSCORE_PREFIX + score.ToString("N0"));
						}
						else
						{
							runStartInfoEffectText.SetText("HighScore", NO_HIGHSCORE);
						}

						// Demo builds put thresholds in the reward fields and leave bare medal
						// names; other builds show cash there and thresholds beside the names,
						// e.g. "Bronze: 0 pts." for the default threshold.
						if (PersistentData.IS_DEMO)
						{
							runStartInfoEffectText.SetText("BronzeReward", runItem.bronzeMedalThreshold.ToString("N0") + SCORE_SUFFIX);
							runStartInfoEffectText.SetText("SilverReward", runItem.silverMedalThreshold.ToString("N0") + SCORE_SUFFIX);
							runStartInfoEffectText.SetText("GoldReward", runItem.goldMedalThreshold.ToString("N0") + SCORE_SUFFIX);

							runStartInfoEffectText.SetText("BronzePoints", "Bronze:");
							runStartInfoEffectText.SetText("SilverPoints", "Silver:");
							runStartInfoEffectText.SetText("GoldPoints", "Gold:");
						}
						else
						{
							runStartInfoEffectText.SetText("BronzeReward", REWARD_PREFIX + MountainSelectPage.selectedLevelData.bronzeCashReward + REWARD_SUFFIX);
							runStartInfoEffectText.SetText("SilverReward", REWARD_PREFIX + MountainSelectPage.selectedLevelData.silverCashReward + REWARD_SUFFIX);
							runStartInfoEffectText.SetText("GoldReward", REWARD_PREFIX + MountainSelectPage.selectedLevelData.goldCashReward + REWARD_SUFFIX);

							runStartInfoEffectText.SetText("BronzePoints", "Bronze: " + runItem.bronzeMedalThreshold.ToString("N0") + SCORE_SUFFIX);
							runStartInfoEffectText.SetText("SilverPoints", "Silver: " + runItem.silverMedalThreshold.ToString("N0") + SCORE_SUFFIX);
							runStartInfoEffectText.SetText("GoldPoints", "Gold: " + runItem.goldMedalThreshold.ToString("N0") + SCORE_SUFFIX);
						}
					}
					
					break;
				}
			}
			
			timer = levelNameTime;
		}
		else
		{
			timer = countdownTime;
		}
		
		InGameHudPage.instance.HideHud();
	}

	public override void ItemUpdate()
	{
		if (IsItemActive() == false || IsItemComplete() == true)
		{
			return ;
		}
		
		if (debug)
		{
			StartErUp();
			return ;
		}
		
		if (isShowingLevelName)
		{
			timer -= PersistentData.instance.GetDeltaVisualTime();

			if (timer <= 0.0f)
			{
				isShowingLevelName = false;
				timer = countdownTime;
			}
			
			return ;
		}
		
		if (hasStartedCountdown == false)
		{
			timer -= PersistentData.instance.GetDeltaVisualTime();
			
			if (timer <= 0.0f)
			{
				hasStartedCountdown = true;
				
				countdownEffect = ScreenEffect.CreateEffect("UI_321");
			}
			
			return ;
		}

		// A null or deactivated countdown effect means the 3-2-1 has finished.
		if (countdownEffect == null || countdownEffect.gameObject.active == false)
		{
			StartErUp();
		}
	}
	
	/// <summary>
	/// Runs once, as ItemComplete makes later updates return early; it expects a local player
	/// carrying a Skater.
	/// </summary>
	private void StartErUp()
	{
		ScreenEffect.CreateEffect("UI_GO");
		
		GameObject skaterGo = MainStage.instance.GetLocalPlayer();
		Skater skater = skaterGo.GetComponent<Skater>();
		skater.ready = true;
		
		InGameHudPage.instance.ShowHud();
		ItemComplete();
	}
}
