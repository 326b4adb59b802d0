using System.Linq;
using UnityEngine;
using Xunit;

// Rules carried by the game's data classes: the level save string, the effect pool,
// analytics buckets and the bundle directory text.
public class DataRulesTests
{
	[Fact]
	public void LevelSaveStringReadsBack()
	{
		ProgressionLevelSaveData saved = new ProgressionLevelSaveData();
		saved.id = 12;
		saved.medal = Medal.Gold;
		saved.score = 15400;
		saved.isNewlyUnlocked = true;
		saved.medalPoints = 3;

		string text = saved.Serialize();
		Assert.DoesNotContain(",", text);	// SaveData joins the levels with ','

		ProgressionLevelSaveData read = new ProgressionLevelSaveData();
		read.Deserialize(text);
		Assert.Equal(12, read.id);
		Assert.Equal(Medal.Gold, read.medal);
		Assert.Equal(15400, read.score);
		Assert.True(read.isNewlyUnlocked);
		Assert.Equal(3, read.medalPoints);
		Assert.True(read.IsComplete());
	}

	[Fact]
	public void LevelSaveWithoutMedalPointsTakesThemFromTheMedal()
	{
		ProgressionLevelSaveData read = new ProgressionLevelSaveData();
		read.Deserialize("4:1:800:0");
		Assert.Equal(Medal.Silver, read.medal);
		Assert.Equal(2, read.medalPoints);

		ProgressionLevelSaveData none = new ProgressionLevelSaveData();
		none.Deserialize("5:-1:0:1");
		Assert.False(none.IsComplete());
		Assert.Equal(0, none.medalPoints);
	}

	[Fact]
	public void PoolHandsOutReleasedInstancesAgain()
	{
		EngineLoop.Reset();
		Pool.DestroyAllPools();
		Transform prefab = new GameObject("FX_Test").transform;

		Transform first = Pool.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		Assert.True(first.gameObject.activeSelf);
		Pool.Destroy(first.gameObject);		// knows its prefab
		Assert.False(first.gameObject.activeSelf);

		Transform again = Pool.Instantiate(prefab, new Vector3(1, 2, 3), Quaternion.identity);
		Assert.Same(first, again);
		Assert.True(again.gameObject.activeSelf);
		Assert.Equal(new Vector3(1, 2, 3), again.position);

		Transform second = Pool.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		Assert.NotSame(first, second);		// the first is in use
	}

	[Fact]
	public void PooledOneShotEffectComesBackWhenItsAnimationEnds()
	{
		EngineLoop.Reset();
		Pool.DestroyAllPools();
		GameObject prefab = EngineLoop.MakePrefab(new GameObject("UI_321"));
		AnimationClip clip = new AnimationClip();
		clip.name = "count";
		clip.length = 0.5f;
		Animation anim = prefab.AddComponent<Animation>();
		anim.clip = clip;
		anim.playAutomatically = true;

		for (int run = 0; run < 2; run++)		// the reused instance plays again
		{
			Transform effect = Pool.Instantiate(prefab.transform, Vector3.zero, Quaternion.identity);
			for (int frame = 0; frame < 20; frame++) EngineLoop.Frame();
			Assert.True(effect.gameObject.activeSelf);
			for (int frame = 0; frame < 20; frame++) EngineLoop.Frame();
			Assert.False(effect.gameObject.activeSelf);
		}
	}

	[Fact]
	public void FiveBucketRangeNamesTheFifth()
	{
		Assert.Equal("0-14", Analytics.FiveBucketRange(0f, 70f));
		Assert.Equal("28-42", Analytics.FiveBucketRange(35f, 70f));
		Assert.Equal("56+", Analytics.FiveBucketRange(70f, 70f));
		Assert.Equal("56+", Analytics.FiveBucketRange(500f, 70f));
		Assert.Equal("0.2-0.4", Analytics.FiveBucketRange(0.25f, 1f));
	}

	[Fact]
	public void BundleDirectoryReadsTabSeparatedLines()
	{
		BundleDirectory dir = new BundleDirectory();
		dir.LoadDirectory(
			"# type\tname\tversion\tassets\n" +
			"Level\tAngels Peak\t2\n" +
			"\n" +
			"Assets\tBoards\t3\tboard01@Assets/legos/boards\tboard02\n" +
			"Music\tAmish Rakefight\t1\n", false);

		Assert.Equal(3, dir.bundleList.Count);
		Assert.Equal(new[] { "Angels Peak" }, dir.levelNames.ToArray());
		Assert.Equal(new[] { "Boards", "Amish Rakefight" }, dir.bundleNames.ToArray());
		Assert.Equal(2, dir.bundles["Angels Peak"].version);
		Assert.Equal("Angels Peak.unity3d", dir.bundles["Angels Peak"].GetFilename());
		Assert.Equal("Amish Rakefight.mp3", dir.bundles["Amish Rakefight"].GetFilename());
		Assert.Same(dir.bundles["Boards"], dir.bundlesByAsset["board02"]);
		Assert.Equal("Assets/legos/boards", dir.AssetsDirsByAssetName["board01"]);

		dir.LoadDirectory("", false);
		Assert.Empty(dir.bundleList);
	}
}
