// What the job test classes that boot the game share: each test gets a save folder of its own (EngineLoop.DataPath, where
// PlayerPrefs and the save data go), removed after the test, and the taps a player makes from the boot into the first run.
using System;
using System.IO;
using UnityEngine;

public abstract class TestGame : IDisposable
{
	// Boots to the shell and goes PLAY, PLAY, SELECT (the Tutorial area), the first run; the caller adds how long to wait in it.
	protected const string FirstRun = "seconds 2\nclick PlayButton\nframes 10\nclick MapSelectButton\nseconds 1\nclick BuyButton\nseconds 1\nclick IncompleteButton\n";

	readonly string dataPath;
	readonly string oldDataPath = EngineLoop.DataPath;

	protected TestGame()
	{
		dataPath = Path.Combine(Path.GetTempPath(), "summitx-" + GetType().Name + "-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		EngineLoop.DataPath = dataPath;
	}

	public void Dispose()
	{
		EngineLoop.DataPath = oldDataPath;
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
