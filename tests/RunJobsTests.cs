// The jobs of a run through the host's scenes (Game.Boot/Game.Run), then the run's rules: medal thresholds,
// the final score with the time left, SetLevelComplete keeping the best result and unlocking runs by medal points.
using UnityEngine;
using Xunit;

public class RunJobsTests : TestGame
{
	// ---- helpers ----

	// Boots to the shell and rides the first run the way a player does: PLAY, PLAY, SELECT (the Tutorial area), the run.
	static string StartFirstRun()
	{
		Game.Boot();
		return Game.Run(FirstRun + "seconds 3");
	}

	// Boots to the shell and rides a level as the mountain select's Ride does (MountainSelectPage.cs:440-451).
	static string StartRun(int levelId)
	{
		if (levelId == 1) return StartFirstRun();
		Game.Boot();
		Game.Run("seconds 2");
		return Ride(levelId);
	}

	static string Ride(int levelId)
	{
		Tools.Ride(ProgressionInterface.GetLevelDataById(levelId));
		return Game.Run("seconds 3");
	}

	// Runs frames until the text turns up in what they print (or the time is out); returns all of it.
	static string RunUntil(string text, float seconds)
	{
		string all = "";
		for (int i = 0; i < seconds * 10f; i++)
		{
			all += Game.Run("frames 6\nstate\nscreen");
			if (all.Contains(text)) break;
		}
		return all;
	}

	static Skater Rider()
	{
		return MainStage.instance.GetLocalPlayer().GetComponent<Skater>();
	}

	static RunItem Run()
	{
		return PersistentData.instance.currentRunItem;
	}

	// ---- jobs ----

	[Fact]
	public void StartingARunShowsTheTitleCardThenCountsInAndTheTimerRuns()
	{
		string loading = StartRun(1);
		Assert.Contains("Loading progression prefab \"Progression_Tutorial01\"", loading);

		string title = Game.Run("screen\nstate");
		Assert.Contains("RunName: First Tracks", title);
		Assert.Contains("HighScore: High Score: - - -", title);
		Assert.Contains("BronzeReward: (Reward: |100)", title);
		Assert.Contains("GoldPoints: Gold: 5,000 pts.", title);
		Assert.Contains("rider=StartRun", title);

		string countIn = RunUntil("3 2 1", 6f);
		Assert.Contains("UI_321(Clone)/Text: 3 2 1", countIn);

		string go = RunUntil("GO!", 5f);
		Assert.Contains("UI_GO(Clone)/Text: GO!", go);

		string riding = Game.Run("seconds 2\nstate\nscreen");
		Assert.Contains("rider=Coasting", riding);
		Assert.Matches("UI_Hud_Timer_ScreenEffect\\(Clone\\)/Text: 0:5[0-9]", riding);
		Assert.Matches("UI_Hud_MPH_ScreenEffect\\(Clone\\)/Text: [1-9][0-9]* mph", riding);
		Assert.InRange(Run().GetRunTimer(), 50, 59);
	}

	[Fact]
	public void RidingCoastsDownhillTurnsCarvesPowerSlidesAndPushes()
	{
		StartRun(1);
		RunUntil("rider=Coasting", 15f);

		// the thumbs rest on the HUD's neutral line; the offset of one from it turns (PlayerInput: leftCarve - rightCarve
		// against carveHandleMaxY * 2 * {0.5 turn, 0.75 carve, 1 slide})
		PlayerInput input = Rider().input;
		Assert.Equal(236, input.carveHandleY);
		Assert.Equal(103, input.carveHandleMaxY);

		// the left thumb pushed up steers right
		float x0 = Rider().transform.position.x;
		string right = Game.Run("touch 1 down 200 350\nframes 4\nstate\ntouch 1 up 200 350\nframes 12");
		Assert.Contains("rider=TurningRight", right);
		Assert.True(Rider().transform.position.x > x0, "turned to +x");
		float heading = Rider().transform.forward.x;
		Assert.True(heading > 0.02f, "facing to +x");

		// and the right thumb pushed up steers left
		string left = Game.Run("touch 2 down 1080 350\nframes 4\nstate\ntouch 2 up 1080 350\nframes 2");
		Assert.True(left.Contains("rider=TurningLeft"), right + left);
		Assert.True(Rider().transform.forward.x < heading, "turned back toward -x");

		// with no thumb down the rider keeps his heading (no drift into a skid)
		heading = Rider().transform.forward.x;
		string straight = Game.Run("seconds 1\nstate");
		Assert.DoesNotContain("rider=Skid", straight);
		Assert.InRange(Rider().transform.forward.x, heading - 0.01f, heading + 0.01f);

		// coasting down the fall line gains speed; the HUD shows it
		float speed0 = Rider().speed;
		float z0 = Rider().transform.position.z;
		string coast = Game.Run("seconds 2\nstate\nscreen");
		Assert.True(Rider().speed > speed0, "coasting downhill speeds up");
		Assert.True(Rider().transform.position.z > z0 + 10f, "the rider goes down the hill");
		Assert.Contains("UI_Hud_MPH_ScreenEffect(Clone)/Text: " + (int)(Rider().speed * 2.2369363f) + " mph", coast);
		Assert.Contains(" speed=" + Rider().speed.ToString("F1", System.Globalization.CultureInfo.InvariantCulture), coast);

		// a thumb pulled further down carves: left, then right
		heading = Rider().transform.forward.x;
		string carveLeft = Game.Run("touch 1 down 200 60\nframes 4\nstate\nframes 8\ntouch 1 up 200 60\nframes 2");
		Assert.Contains("rider=CarvingLeft", carveLeft);
		Assert.True(Rider().transform.forward.x < heading - 0.1f, "carved to -x");
		heading = Rider().transform.forward.x;
		string carveRight = Game.Run("touch 2 down 1080 60\nframes 4\nstate\nframes 8\ntouch 2 up 1080 60\nframes 2");
		Assert.Contains("rider=CarvingRight", carveRight);
		Assert.True(Rider().transform.forward.x > heading + 0.1f, "carved to +x");

		// both thumbs spread past the slide offset: a power slide that brakes
		Game.Run("seconds 1");
		float fast = Rider().speed;
		string slide = Game.Run("touch 1 down 200 60\ntouch 2 down 1080 340\nframes 4\nstate\nframes 26\nstate\ntouch 2 up 1080 340\nframes 5\ntouch 1 up 200 60\nframes 5");
		Assert.Contains("rider=PowerCarvingLeft", slide);
		Assert.True(Rider().speed < fast - 2f, "the power slide brakes: " + fast + " -> " + Rider().speed);

		// push: both thumbs up glides (Riding.KickUpdate); one finger off after the other (both at once is an ollie)
		string push = Game.Run("touch 1 down 200 300\ntouch 2 down 1080 300\nframes 10\nstate\ntouch 2 up 1080 300\nframes 5\ntouch 1 up 200 300\nframes 10\nstate");
		Assert.Contains("rider=Gliding", push);
		Assert.DoesNotContain("rider=Ollie", push);
	}

	[Fact]
	public void FinishingGivesTheMedalAndCashShowsTheResultsAndSavesTheRun()
	{
		StartRun(1);
		int money = SaveDataInterface.curSaveData.money;
		string ride = RunUntil("completion status", 50f);
		Assert.Contains("completion status: Victory", ride);
		Assert.Equal(Medal.Gold, MainStage.instance.medal);
		Assert.True(ResultsScreenPage.finalScore >= 5000f);
		Assert.Equal(300, ResultsScreenPage.coldCashReward);
		Assert.Equal(money + 300, SaveDataInterface.curSaveData.money);

		string results = RunUntil("ColdCash", 40f);
		Assert.Contains("activating screen: \"ResultsScreen\", override: \"SuccessState\"", results);
		Assert.Contains("ResultsTitleText: First Tracks Complete", results);
		Assert.Contains("Total: Total: " + Mathf.CeilToInt(ResultsScreenPage.finalScore).ToString("N0"), results);
		Assert.Contains("ColdCash: +|300", results);
		Assert.Contains("SaveDataInterface: Saving", results);
		Assert.Contains("page=ResultsScreen game=Paused", results);

		// saved: the level is complete with gold, its medal points count, and the next runs open
		Assert.True(ProgressionInterface.IsLevelComplete(1));
		Assert.Equal(Medal.Gold, ProgressionInterface.GetLevelSaveDataById(1).medal);
		Assert.Equal(3, SaveDataInterface.curSaveData.medals);
		Assert.True(ProgressionInterface.IsLevelUnlocked(4));

		// a second start finds it in the save
		Game.Boot();
		Game.Run("seconds 2");
		Assert.True(ProgressionInterface.IsLevelComplete(1));
		Assert.Equal(money + 300, SaveDataInterface.curSaveData.money);
	}

	[Fact]
	public void RunningOutOfTimeFailsThenRetryRestartsAndReturnGoesToTheShell()
	{
		StartRun(1);
		int money = SaveDataInterface.curSaveData.money;
		RunUntil("timeLeft=", 12f);
		Run().AddTimeBonus(2f - Run().GetRunTimer());   // two seconds left

		string failing = RunUntil("TIME EXPIRED!", 5f);
		Assert.Contains("completion status: Failure", failing);
		Assert.Contains("UI_TimeExpired(Clone)/Text: TIME EXPIRED!", failing);
		Assert.Equal(FailureReason.OutOfTime, MainStage.instance.failureReason);

		string failed = RunUntil("FailedState", 10f) + Game.Run("seconds 1\nscreen\nstate");
		Assert.Contains("activating screen: \"ResultsScreen\", override: \"FailedState\"", failed);
		Assert.Contains("Time Expired!", failed);
		Assert.False(ProgressionInterface.IsLevelComplete(1));
		Assert.Equal(money, SaveDataInterface.curSaveData.money);

		// Retry: the same run again, from the title card
		string retry = Game.Run("click FailedRetryButton\nseconds 3\nstate\nscreen");
		Assert.Contains("rider=StartRun", retry);
		Assert.Contains("RunName: First Tracks", RunUntil("RunName", 5f));
		RunUntil("timeLeft=", 12f);
		Run().AddTimeBonus(1f - Run().GetRunTimer());
		RunUntil("FailedState", 15f);
		Game.Run("seconds 1");

		// Return: back to the shell
		string back = Game.Run("click FailedReturnToMenuButton\nseconds 4\nstate");
		Assert.Contains("Loading level: Shell", back);
		Assert.Contains("scene=Shell", back);
	}

	[Fact]
	public void ALevelLoadedStraightAwayStartsItsOwnPersistentObjectsAndRuns()
	{
		Game.Boot("Tutorial_New");   // ProgressionSpawner's debug start
		string output = Game.Run("seconds 10\nstate\nscreen");
		Assert.Contains("Loading progression prefab \"Progression_Tutorial01\"", output);
		Assert.Contains("scene=Tutorial_New page=InGameHud game=Active rider=Coasting", output);
		Assert.Matches("UI_Hud_Timer_ScreenEffect\\(Clone\\)/Text: 0:5[0-9]", output);
	}

	// ---- rules ----

	// RunItem.OnTriggerEnter (RunItem.cs:53-141) with the time left and the trick score fixed: final = score + timeLeft * 112.
	static void Finish(float timeLeft)
	{
		float runTimer = (float)typeof(RunItem).GetField("runTimer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Run());
		Run().AddTimeBonus(timeLeft - runTimer);
		Run().OnTriggerEnter();
	}

	[Fact]
	public void MedalFollowsTheLevelsThresholdsOnTheFinalScore()
	{
		StartRun(1);
		RunUntil("timeLeft=", 12f);
		RunItem run = Run();
		Assert.Equal(1000, run.bronzeMedalThreshold);
		Assert.Equal(3000, run.silverMedalThreshold);
		Assert.Equal(5000, run.goldMedalThreshold);

		Finish(30f);   // 30 * 112 = 3360: silver
		Assert.Equal(30f * 112f, ResultsScreenPage.timeBonus, 1);
		Assert.Equal(ResultsScreenPage.score + 30f * 112f, ResultsScreenPage.finalScore, 1);
		Assert.Equal(Medal.Silver, MainStage.instance.medal);
		Assert.Equal(200, ResultsScreenPage.coldCashReward);
		Assert.Equal(LevelCompletionStatus.Victory, MainStage.instance.completionStatus);
	}

	// Bailing.Recover: back on the board at the oldest of the four safe spots SkateBoard keeps a second apart, not the newest
	// (at most a second short of what threw him, where he would ride straight into it again).
	[Fact]
	public void ABailRecoversAtTheOldestSafeSpot()
	{
		StartRun(1);
		RunUntil("rider=Coasting", 15f);
		Game.Run("seconds 5");
		Skater rider = Rider();
		rider.iBail = true;
		Assert.Contains("rider=Bailing", Game.Run("frames 2\nstate"));
		Vector3 oldest = rider.safePos[0];
		Assert.True((rider.safePos[3] - oldest).magnitude > 10f);
		Assert.Contains("rider=Coasting", RunUntil("rider=Coasting", 5f));
		Assert.InRange((rider.transform.position - oldest).magnitude, 0f, 3f);
	}

	[Fact]
	public void BelowBronzeIsNoMedalAndAFailure()
	{
		StartRun(4);   // Halo Run: thresholds rise along the progression
		RunUntil("timeLeft=", 12f);
		Assert.Equal(4500, Run().silverMedalThreshold);
		Assert.Equal(8000, Run().goldMedalThreshold);

		Finish(5f);    // 560 < 1000
		Assert.Equal(Medal.None, MainStage.instance.medal);
		Assert.Equal(0, ResultsScreenPage.coldCashReward);
		Assert.Equal(LevelCompletionStatus.Failure, MainStage.instance.completionStatus);
		Assert.Equal(FailureReason.Sucking, MainStage.instance.failureReason);
	}

	[Fact]
	public void SetLevelCompleteKeepsTheBestResultAndUnlocksByMedalPoints()
	{
		Game.Boot();
		Game.Run("seconds 2");
		ProgressionLevelData first = ProgressionInterface.GetLevelDataById(1);
		Assert.False(ProgressionInterface.IsLevelUnlocked(2));   // needs 1 medal point

		ProgressionInterface.SetLevelComplete(first, Medal.Bronze, 1500);
		Assert.Equal(1, SaveDataInterface.curSaveData.medals);
		Assert.True(ProgressionInterface.IsLevelUnlocked(2));
		Assert.False(ProgressionInterface.IsLevelUnlocked(3));   // needs 2

		ProgressionInterface.SetLevelComplete(first, Medal.Gold, 6000);
		Assert.Equal(Medal.Gold, ProgressionInterface.GetLevelSaveDataById(1).medal);
		Assert.Equal(6000, ProgressionInterface.GetLevelSaveDataById(1).score);
		Assert.Equal(3, SaveDataInterface.curSaveData.medals);
		Assert.True(ProgressionInterface.IsLevelUnlocked(4));    // needs 3
		Assert.False(ProgressionInterface.IsLevelUnlocked(5));   // needs 5

		// a worse run later keeps the best
		ProgressionInterface.SetLevelComplete(first, Medal.Silver, 4000);
		Assert.Equal(Medal.Gold, ProgressionInterface.GetLevelSaveDataById(1).medal);
		Assert.Equal(6000, ProgressionInterface.GetLevelSaveDataById(1).score);
		Assert.Equal(3, SaveDataInterface.curSaveData.medals);

		// a first gold on a run with a reward board unlocks the board once (the results screen's award)
		ProgressionLevelData reward = ProgressionInterface.GetLevelDataById(3);
		Assert.False(ProgressionInterface.SetLevelComplete(reward, Medal.Silver, 4000));
		Assert.True(ProgressionInterface.SetLevelComplete(reward, Medal.Gold, 6000));
		Assert.Contains(reward.rewardBoard, SaveDataInterface.curSaveData.purchasedItems);
		Assert.False(ProgressionInterface.SetLevelComplete(reward, Medal.Gold, 7000));
	}
}
