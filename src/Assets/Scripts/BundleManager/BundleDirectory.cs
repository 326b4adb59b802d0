using System;
using System.Collections.Generic;

/// <summary>
/// The bundles the game can download, read from the "assetdirectory" text:
/// one bundle a line, fields separated by tabs: type, name, version, then the bundle's assets as name or name@folder.
///   Level	Angels Peak	1
///   Assets	Boards	3	board01@Assets/legos/boards	board02
///   Music	Amish Rakefight	1
/// Types are BundleType names. Blank lines and lines starting with '#' are skipped. An empty directory means
/// everything is in the player.
/// </summary>
public class BundleDirectory
{
	public Dictionary<string, BundleDescription> bundles = new Dictionary<string, BundleDescription>();
	public List<BundleDescription> bundleList = new List<BundleDescription>();
	public List<string> levelNames = new List<string>();
	public List<string> bundleNames = new List<string>();
	public Dictionary<string, BundleDescription> bundlesByAsset = new Dictionary<string, BundleDescription>();
	public Dictionary<string, string> AssetsDirsByAssetName = new Dictionary<string, string>();

	/// <summary>
	/// Reads a directory text; a second directory adds to the bundles already read.
	/// </summary>
	public void LoadDirectory(string text, bool second)
	{
		if (!second)
		{
			Clear();
		}
		if (string.IsNullOrEmpty(text))
		{
			return;
		}

		string[] lines = text.Split('\n');
		for (int lineIndex = 0; lineIndex < lines.Length; ++lineIndex)
		{
			string line = lines[lineIndex].Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}

			string[] fields = line.Split('\t');
			BundleType type;
			int version;
			if (fields.Length < 3
				|| !ParseType(fields[0].Trim(), out type)
				|| !int.TryParse(fields[2].Trim(), out version))
			{
				Util.DebugLogError("assetdirectory line " + (lineIndex + 1) + " unreadable: \"" + line + "\"");
				continue;
			}

			BundleDescription bd = new BundleDescription();
			bd.type = type;
			bd.name = fields[1].Trim();
			bd.version = version;

			if (bundles.ContainsKey(bd.name))
			{
				Util.DebugLogWarning("assetdirectory: bundle " + bd.name + " listed twice, keeping the first");
				continue;
			}
			bundles.Add(bd.name, bd);
			bundleList.Add(bd);
			if (type == BundleType.Level)
			{
				levelNames.Add(bd.name);
			}
			else
			{
				bundleNames.Add(bd.name);
			}

			for (int i = 3; i < fields.Length; ++i)
			{
				string asset = fields[i].Trim();
				if (asset.Length == 0)
				{
					continue;
				}
				string dir = string.Empty;
				int at = asset.IndexOf('@');
				if (at >= 0)
				{
					dir = asset.Substring(at + 1);
					asset = asset.Substring(0, at);
				}
				bundlesByAsset[asset] = bd;
				AssetsDirsByAssetName[asset] = dir;
			}
		}
	}

	private static bool ParseType(string text, out BundleType type)
	{
		foreach (BundleType t in Enum.GetValues(typeof(BundleType)))
		{
			if (string.Equals(t.ToString(), text, StringComparison.OrdinalIgnoreCase))
			{
				type = t;
				return true;
			}
		}
		type = BundleType.Assets;
		return false;
	}

	public void Clear()
	{
		bundles.Clear();
		bundleList.Clear();
		levelNames.Clear();
		bundleNames.Clear();
		bundlesByAsset.Clear();
		AssetsDirsByAssetName.Clear();
	}

	public IEnumerable<BundleDescription> LevelBundles()
	{
		for (int i = 0; i < levelNames.Count; ++i)
		{
			yield return bundles[levelNames[i]];
		}
	}

	public IEnumerable<BundleDescription> AllBundles()
	{
		return bundleList;
	}
}
