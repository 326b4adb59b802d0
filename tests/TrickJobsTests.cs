// The jobs of tricks through the host (Game.Boot/Game.Run): ollie and landing, a HUD grab in the tricks lane's
// kicker, the combo closing into the run's total, the rail grind, bail and recovery, out of bounds, a blue gate, the tutorial
// steps, the training tip and a script's number key for a grab; then TrickTracker's and BonusGate's rules.
using UnityEngine;
using Xunit;

public class TrickJobsTests : TestGame
{
	// ---- helpers ----

	const float Lane = -2.5f;
	static readonly Vector3 ParkStart = Quaternion.Euler(12f, 0f, 0f) * Vector3.forward * 100f - Vector3.up * 0.3f;
	const string Ollie = "touch 1 down 200 236\ntouch 2 down 1080 236\nframes 10\ntouch 1 up 200 236\ntouch 2 up 1080 236\n";
	const string GrabL1 = "touch 3 down 130 470\nframes 25\n";

	// Boots, opens the level of that id as the mountain select does (with the Flip trick bought) and waits for the rider.
	static void Ride(int levelId, string untilText = "rider=Coasting")
	{
		Game.Boot();
		Game.Run("seconds 2");
		SaveDataInterface.curSaveData.purchasedTricks.Add(5002);
		ProgressionLevelData level = ProgressionInterface.GetLevelDataById(levelId);
		MountainSelectPage.selectedLevelData = level;
		PersistentData.instance.nextLevel = level.levelToLoad;
		PersistentData.instance.nextProgression = level.progressionToLoad;
		PersistentData.instance.LoadNextLevel();
		Until(untilText, 40f);
	}

	static string Until(string text, float seconds)
	{
		string all = "";
		for (int i = 0; i < seconds * 20f && !all.Contains(text); i++) all += Game.Run("frames 3\nstate\nscreen");
		return all;
	}

	static void While(string text, float seconds)
	{
		for (int i = 0; i < seconds * 20f && Game.Run("frames 3\nscreen").Contains(text); i++) { }
	}

	static Skater Rider() { return MainStage.instance.GetLocalPlayer().GetComponent<Skater>(); }

	static void Put(Vector3 at, float speed)
	{
		GameObject spot = new GameObject("TestSpot");
		spot.transform.position = at;
		spot.AddComponent<SpawnPoint>().speed = speed;
		Rider().Teleport(spot.transform);
	}

	static void RideTo(float z)
	{
		for (int i = 0; i < 1200 && Rider().transform.position.z < z; i++) Game.Run("frames 1");
	}

	// ---- jobs ----

	[Fact]
	public void AnOllieLandsGoodAndAHardLandingLandsBad()
	{
		Ride(1);
		string o = Game.Run("frames 30\n" + Ollie + "frames 3\nstate") + Until("rider=LandingGood", 3f);
		Assert.Contains("rider=Ollie", o);
		Assert.Contains("rider=LandingGood", o);
		Put(ParkStart + new Vector3(Lane, 0.5f, 10f), 32f);   // the big kicker fast: 14 m/s into the roll-over, a bad landing
		Assert.Contains("rider=LandingBad", Until("rider=LandingBad", 6f));
	}

	// Touching ground again in PreFalling coasts with the coasting state's ground snapping, not the air state's flags left on.
	[Fact]
	public void BackOnTheGroundFromPreFallingCoastsWithGroundSnapping()
	{
		Ride(1);
		Put(ParkStart + new Vector3(8f, 0.5f, 5f), 10f);   // the park's kicker: its lip throws him into PreFalling
		for (int i = 0; i < 300 && Rider().lState != Skater.Loco.PreFalling; i++) Game.Run("frames 1");
		Assert.False(Rider().groundSnapping);
		Put(ParkStart + new Vector3(8f, 0.5f, 25f), 10f);   // on the snow again
		for (int i = 0; i < 10 && Rider().lState == Skater.Loco.PreFalling; i++) Game.Run("frames 1");
		Assert.Equal(Skater.Loco.Coasting, Rider().lState);
		Assert.True(Rider().groundSnapping, "the coasting state snaps to the ground");
	}

	[Fact]
	public void AGrabFromTheHudOffTheKickerIsNamedScoredAndItsComboClosesIntoTheTotal()
	{
		Ride(1);
		Put(ParkStart + new Vector3(Lane, 0.5f, 10f), 17f);
		Until("rider=Falling", 5f);
		string air = Game.Run("frames 40\n" + GrabL1 + "screen\nstate\ntouch 3 up 130 470");
		Assert.Contains("TrickText: Mute", air);
		Assert.Contains("MultiplierText: 2.0", air);                       // the red gate at the kicker's lip
		int combo = Rider().tracker.GetComboScore();
		Assert.InRange(combo, 300, 2000);
		Until("rider=LandingGood", 3f);
		Game.Run("seconds 9");
		Assert.Equal(TrickTracker.ComboState.Inactive, Rider().tracker.comboState);
		Assert.InRange(Rider().tracker.GetTotalScore(), 2 * combo, 2 * combo + 400);   // blue gates may add 100 each
	}

	[Fact]
	public void AnOllieOffSlopeAGrindsTheRailToItsEnd()
	{
		Ride(1);
		Put(Quaternion.Euler(12f, 0f, 0f) * new Vector3(Lane, 0.5f, 65f), 17f);
		RideTo(89f);
		Game.Run(Ollie);
		string o = Until("rider=Grinding", 3f);
		Assert.Contains("rider=Grinding", o);
		o = Until("rider=Dismounting", 3f);
		Assert.InRange(Rider().transform.position.z, ParkStart.z + 14f, ParkStart.z + 18f);
	}

	[Fact]
	public void AnOverturnedFlipBailsDropsTheComboAndTheRiderRecovers()
	{
		Ride(1);
		Rider().tracker.AddTrick(Skater.TrickType.GrabMute);
		Game.Run("frames 20\ntouch 1 down 200 200\ntouch 2 down 1080 200\nframes 3\n" +
			"touch 1 move 200 230\ntouch 2 move 1080 230\nframes 1\ntouch 1 move 200 260\ntouch 2 move 1080 260\nframes 1\n" +
			"touch 1 up 200 260\ntouch 2 up 1080 260");
		string o = Until("rider=Bailing", 3f);
		Assert.Contains("YOU BAILED", Until("YOU BAILED", 2f) + o);
		Game.Run("seconds 2");
		Assert.Empty(Rider().tracker.comboList);
		Assert.Contains("rider=Coasting", Until("rider=Coasting", 5f));
	}

	// A bail on the snow leaves the rider on the ground, not flagged in the air, while he is down.
	[Fact]
	public void ABailOnTheSlopeKeepsTheRiderOnTheGround()
	{
		Ride(1);
		Game.Run("seconds 3");
		Rider().iBail = true;   // as a crash on the board flags it
		Assert.Contains("rider=Bailing", Game.Run("frames 2\nstate"));
		for (int i = 0; i < 30; i++)
		{
			Game.Run("frames 1");
			Assert.True(Rider().InGroundContact(), "bailing on the snow, not in the air");
		}
	}

	[Fact]
	public void LeavingTheCourseShowsOutOfBoundsAndTeleportsBackUp()
	{
		Ride(1);
		Game.Run("touch 2 down 1080 60\nframes 15\ntouch 2 up 1080 60");   // a hard carve right, off the course
		Assert.Contains("OUT OF BOUNDS", Until("OUT OF BOUNDS", 10f));
		Assert.Contains("rider=Coasting", Game.Run("seconds 2.5\nstate"));
		Game.Run("seconds 1\ntouch 1 down 200 60\nframes 40\ntouch 1 up 200 60");   // harder, to the left: over its edge, no bail
		Assert.Contains("OUT OF BOUNDS", Until("OUT OF BOUNDS", 10f));
		Assert.Contains("rider=Coasting", Game.Run("seconds 2.5\nstate"));
		Assert.InRange(Rider().transform.position.x, -1f, 1f);   // back at the spawn point on top
		Assert.True(Rider().transform.position.z < 10f);
	}

	[Fact]
	public void OutOfBoundsStillTeleportsAfterTheRiderLeftABoxEarly()
	{
		Ride(1);
		const string offTheCourse = "touch 2 down 1080 60\nframes 15\ntouch 2 up 1080 60";   // a hard carve right
		Game.Run(offTheCourse);
		Until("OUT OF BOUNDS", 10f);
		Put(new Vector3(0f, 0f, 10f), 10f);   // back on the course before the 2 s teleport: the box is left early
		Game.Run("seconds 3\n" + offTheCourse);
		Assert.Contains("OUT OF BOUNDS", Until("OUT OF BOUNDS", 10f));
		Game.Run("seconds 2.5");
		Assert.InRange(Rider().transform.position.x, -1f, 1f);   // teleported back to the spawn point
	}

	[Fact]
	public void ABlueGateAddsPointsAndTime()
	{
		Ride(1);
		int before = PersistentData.instance.currentRunItem.GetRunTimer();
		Put(Levels_BStart() + Quaternion.Euler(12f, 0f, 0f) * new Vector3(0f, 0.5f, 25f), 15f);
		string o = Until("BLUE GATE", 3f);
		Assert.Contains("BLUE GATE", o);
		Assert.Equal(100, (int)Rider().tracker.GetTotalScore());
		Assert.True(PersistentData.instance.currentRunItem.GetRunTimer() > before);
	}

	static Vector3 Levels_BStart()
	{
		return ParkStart + Vector3.forward * 50f + Quaternion.Euler(6f, 0f, 0f) * Vector3.forward * 12f;
	}

	[Fact]
	public void TheTutorialTeachesStepByStepAndTheCarvingTipCompletes()
	{
		const string CarveLeft = "touch 2 down 1080 342\nframes 30\ntouch 2 up 1080 342\n", CarveRight = "touch 1 down 200 342\nframes 30\ntouch 1 up 200 342\n";
		Ride(3, "TRY IT NOW");
		string o = Until("rider=Coasting", 3f) + Game.Run(CarveLeft);
		o += Until("TURN RIGHT", 5f);                        // carving and jumping are one training: the next step follows as he rides
		Assert.Contains("TURN RIGHT: push the left thumb up", o);
		Assert.Contains("TIP: CARVING", o);
		While("TURN RIGHT", 3f);
		Game.Run(CarveRight);
		Until("JUMP", 5f);
		o = Game.Run("frames 10\n" + CarveRight.Replace("30", "20") + "frames 20\n" + CarveLeft.Replace("30", "20") + "frames 5\nscreen");
		Assert.DoesNotContain("TIP: CARVING", o);
		Assert.Contains((int)TrainingEvent.Carving, SaveDataInterface.curSaveData.completedTraining);
		While("JUMP", 3f);
		o = Game.Run(Ollie) + Until("GRAB:", 8f);
		Assert.Contains("GOOD JOB", o);
		Assert.Contains("GRAB: jump the kicker", o);

		// the grab (a training of its own) ends on GOOD JOB, which teaches grabs: the later steps leave the grab buttons on
		Until("TRY IT NOW", 5f);
		Put(ParkStart + new Vector3(Lane, 0.5f, 10f), 17f);
		Until("rider=Falling", 5f);
		Game.Run("frames 40\n" + GrabL1 + "touch 3 up 130 470");
		Assert.Contains("SPIN:", Until("SPIN:", 8f));
		Until("TRY IT NOW", 5f);
		Put(ParkStart + new Vector3(Lane, 0.5f, 10f), 17f);
		Until("rider=Falling", 5f);
		Game.Run("frames 40\n" + GrabL1);
		Assert.True(Rider().GrabTrick(Rider().trickType));   // the grab button held in the air grabs
	}

	// The jump step's time running out while he is in the air fails it as he lands, though the jump was done: TRY AGAIN, not GOOD JOB.
	[Fact]
	public void ALandingAfterTheTutorialStepsTimeRanOutFailsTheStep()
	{
		const string CarveLeft = "touch 2 down 1080 342\nframes 30\ntouch 2 up 1080 342\n", CarveRight = "touch 1 down 200 342\nframes 30\ntouch 1 up 200 342\n";
		Ride(3, "TRY IT NOW");
		Until("rider=Coasting", 3f);
		Game.Run(CarveLeft);
		Until("TURN RIGHT", 5f);
		While("TURN RIGHT", 3f);
		Game.Run(CarveRight);
		Until("JUMP", 5f);
		While("JUMP", 3f);                                   // the jump step's 10 s start
		string o = Game.Run("seconds 9.5\n" + Ollie) + Until("JUMP:", 6f);
		Assert.Contains("TRY AGAIN", o);
		Assert.DoesNotContain("GOOD JOB", o);
		Assert.DoesNotContain("GRAB:", o);
	}

	// Quitting a run from the pause menu while the training tip is up takes the tip away; the next run shows it again.
	[Fact]
	public void QuittingARunWithTheTrainingTipUpTakesTheTipAway()
	{
		Ride(1);
		Assert.Contains("TIP: CARVING", Until("TIP: CARVING", 15f));
		string o = Game.Run("click PauseButton\nframes 3\nclick QuitButton\nframes 5\nstate\nscreen\nseconds 4\nstate\nscreen");
		Assert.Contains("page=LoadingScreen", o);
		Assert.Contains("scene=Shell", o);
		Assert.DoesNotContain("TIP: CARVING", o);
		Game.Run(FirstRun);
		Assert.Contains("TIP: CARVING", Until("TIP: CARVING", 20f));
	}

	// A script's `key 1` holds the number key 1, the first grab button without multi-touch.
	[Fact]
	public void AScriptsKeyOneHoldsTheFirstGrabKey()
	{
		Game.Boot();
		Game.Run("key 1 down\nframes 1");
		Assert.True(InputEx.GetKey(KeyCode.Alpha1));
	}

	// ---- rules: TrickTracker (TrickTracker.cs:765-1184) and BonusGate (BonusGate.cs:20-160) ----

	static TrickTracker Tracker()
	{
		Ride(1, "rider=StartRun");
		TrickTracker t = Rider().tracker;
		t.enabled = false;   // driven by hand below
		return t;
	}

	// Holds a grab for `seconds` of 0.02 s ticks, as TrickTracker.UpdateTrick sees it.
	static float Hold(TrickTracker t, Skater.TrickType grab, float seconds)
	{
		Skater s = Rider();
		s.trickType = grab;
		s.dT = 0.02f;
		t.ChangeTrick();
		for (int i = 0; i < Mathf.RoundToInt(seconds / 0.02f); i++) t.UpdateTrick();
		s.trickType = Skater.TrickType.NumTricks;
		return t.comboList[t.comboList.Count - 1].finalScore;
	}

	static void Near(float expected, float actual) { Assert.InRange(actual, expected - 1f, expected + 1f); }

	[Fact]
	public void GrabPointsGrowWithHoldTimeAndARepeatScoresLess()
	{
		TrickTracker t = Tracker();
		float m = Rider().stats.TrickStatScoringmultiplier();
		Near((0.5f + Mathf.Sqrt(0.5f)) * 0.8f * 2000f * m, Hold(t, Skater.TrickType.GrabMelon, 1f));   // 1931: 0.5 s + the root of the rest, x 4/(4+1)
		Near(0.5f * 0.8f * 2000f * m, Hold(t, Skater.TrickType.GrabMute, 0.5f));
		Near((0.5f + Mathf.Sqrt(0.5f)) * 4f / (4f + Mathf.Sqrt(2f)) * 1000f * m, Hold(t, Skater.TrickType.GrabMelon, 1f));   // the second: half the rate, 4/(4+√2)
		Assert.Equal("Melon", t.GetTrickName());
	}

	[Fact]
	public void SpinsFlipsAndRollsAddTheirPointsAndMultiplier()
	{
		TrickTracker t = Tracker();
		t.SetSpin(190f, 0f, 0f);                              // the first count of a jump opens its Air item
		Assert.Equal(180, t.adjustedSpinAngle);
		Assert.Equal(1.25f, t.GetComboMultiplier());
		Rider().dT = 0.02f;
		Rider().lState = Skater.Loco.Falling;
		t.airTimer = 1.01f;
		t.UpdateTrick();                                      // past 1 s of air: 100 a second of it, on top of the spin's 200
		t.airTimer = 1.03f;
		t.UpdateTrick();
		Rider().lState = Skater.Loco.LandingGood;             // landed: the air time stops counting
		t.UpdateTrick();
		t.UpdateTrick();
		Near(303f, t.comboList[t.comboList.Count - 1].finalScore);
		t.airTimer = 0f;
		t.SetSpin(190f, 360f, 0f);
		Assert.Equal(2.25f, t.GetComboMultiplier());
		t.SetSpin(190f, 360f, -360f);
		Assert.Equal(3.25f, t.GetComboMultiplier());
		Assert.Equal(303 + 400 + 600, t.GetComboScore());
		Assert.Equal(1, t.GetCurrentFlipAngle());
		Assert.Equal(1, t.GetCurrentRollAngle());
	}

	[Fact]
	public void AClosedComboAddsScoreTimesMultiplierToTheTotalAndABailDropsIt()
	{
		TrickTracker t = Tracker();
		Hold(t, Skater.TrickType.GrabMute, 0.5f);
		t.SetSpin(190f, 0f, 0f);
		int combo = t.GetComboScore();
		Assert.Equal(TrickTracker.ComboState.Active, t.comboState);
		t.CloseCombo();
		Assert.Equal((int)(combo * 1.25f), (int)t.GetTotalScore());

		t.InstantComboReset(false);
		Hold(t, Skater.TrickType.GrabMute, 0.5f);
		t.ResetComboFromBail();
		Assert.Equal(TrickTracker.ComboState.ResettingFromBail, t.comboState);
		for (int i = 0; i < 70; i++) t.FixedUpdate();   // 1 s of resetting
		Assert.Empty(t.comboList);
		Assert.Equal((int)(combo * 1.25f), (int)t.GetTotalScore());
	}

	[Fact]
	public void GatesGiveTimeAndPointsOrAMultiplierByColour()
	{
		TrickTracker t = Tracker();
		Skater s = Rider();
		foreach (GateType type in new[] { GateType.Blue, GateType.Red, GateType.Black })
		{
			GameObject go = new GameObject("TestGate" + type);
			go.AddComponent<BoxCollider>().isTrigger = true;
			go.AddComponent<BonusGate>().gateType = type;
		}
		Game.Run("frames 1");
		s.lState = Skater.Loco.Falling;   // the take-off tick
		s.lastFrameLstate = Skater.Loco.Coasting;
		Collider body = s.GetComponentInChildren<Collider>();
		GameObject.Find("TestGateBlue").SendMessage("OnTriggerStay", body);
		Assert.Equal(3f, t.flagBonusTime);
		Assert.Equal(100, (int)t.GetTotalScore());
		GameObject.Find("TestGateRed").SendMessage("OnTriggerStay", body);
		Assert.Equal(2f, t.GetComboMultiplier());
		GameObject.Find("TestGateBlack").SendMessage("OnTriggerStay", body);
		Assert.Equal(5f, t.GetComboMultiplier());
	}
}
