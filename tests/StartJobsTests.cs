// The jobs of the start, each through the host's scenes: boot to the Landing screen, the main menu, a second start.
using UnityEngine;
using Xunit;

public class StartJobsTests : TestGame
{
	[Fact]
	public void BootShowsPlayOnTheLandingScreenAndSavesANewGame()
	{
		Game.Boot();
		string output = Game.Run("seconds 2\nscreen\nstate");

		Assert.Contains("SaveDataInterface: Loading: Creating new save data since none exists.", output);
		Assert.Contains("Loading EMPTY scene", output);
		Assert.Contains("Loading level: Shell", output);
		Assert.Contains("PLAY!", output);
		Assert.Contains("scene=Shell_3gs page=LandingScreen", output);
		Assert.Equal(3, P31Prefs.getInt("version"));
	}

	[Fact]
	public void PlayOpensTheStartScreenWithItsFourButtonsAndBackReturns()
	{
		Game.Boot();
		Game.Run("seconds 2");
		string start = Game.Run("click PlayButton\nframes 5\nscreen\nstate");

		Assert.Contains("page=StartScreen", start);
		foreach (string label in new[] { "Board Shop", "Select Character", "Trick Shop", "PLAY!" })
			Assert.Contains(label, start);

		string back = Game.Run("click BackButton\nframes 5\nstate");
		Assert.Contains("StartScreen: Back button clicked", back);
		Assert.Contains("page=LandingScreen", back);
	}

	[Fact]
	public void ASecondStartLoadsTheExistingSave()
	{
		Game.Boot();
		Game.Run("seconds 2\nclick PlayButton\nframes 5\nclick CharacterSelectButton\nframes 10\nclick FemaleButton\nframes 30\nclick BackButton\nframes 5");
		SaveData first = SaveDataInterface.curSaveData;

		Game.Boot();
		string output = Game.Run("seconds 2\nstate");
		SaveData second = SaveDataInterface.curSaveData;

		Assert.Contains("SaveDataInterface: Loading: Loading existing save data.", output);
		Assert.DoesNotContain("Creating new save data", output);
		Assert.Contains("page=LandingScreen", output);
		Assert.NotSame(first, second);
		Assert.Equal(first.money, second.money);
		Assert.Equal(first.purchasedItems, second.purchasedItems);
		Assert.Equal(first.purchasedMountains, second.purchasedMountains);
		Assert.Equal(first.purchasedTricks, second.purchasedTricks);
		Assert.Equal(first.selectedBoard, second.selectedBoard);
		Assert.Equal(1, second.selectedCharacter);
	}

	[Fact]
	public void ASaveFromAGameWithFewerLevelsGetsAnEntryForEveryLevelAndKeepsItsMedals()
	{
		// a save from a game whose progression had only its first level: the start rebuilds the list and keeps level 1's result
		Game.Boot();
		Game.Run("seconds 2\nclick PlayButton\nframes 5\nclick CharacterSelectButton\nframes 10\nclick BackButton\nframes 5");
		P31Prefs.setString("levelSaveData", "1:1:2345:0:2");

		Game.Boot();
		Game.Run("seconds 2");
		ProgressionLevelSaveData first = ProgressionInterface.GetLevelSaveDataById(1);
		ProgressionInterface.SetLevelComplete(ProgressionInterface.GetLevelDataById(2), Medal.Bronze, 100);

		Assert.Equal(ProgressionInterface.numLevels, SaveDataInterface.curSaveData.levelSaveData.Count);
		Assert.Equal(Medal.Silver, first.medal);
		Assert.Equal(2345, first.score);
		Assert.Equal(2, first.medalPoints);
		Assert.True(ProgressionInterface.IsLevelComplete(2));
	}
}
