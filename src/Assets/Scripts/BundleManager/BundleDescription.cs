using UnityEngine;

/// <summary>
/// One downloadable bundle of the asset directory and the state of its download.
/// </summary>
public class BundleDescription
{
	// bundles the splash screen asks to cache at start
	public const BundleType LOAD_IMMEDIATE = BundleType.Level;

	public string name;
	public int version;
	public BundleType type;

	public bool required;
	public bool loading;
	public bool cached;
	public bool loadError;
	public bool levelFromPlayer;		// the level is built into the player, no download needed
	public bool unloadAfterCaching;

	public WWW streamer;
	public AssetBundle loadedBundle;
	public float HackLastLoadProgress;
	public int hackLoadFrameCount;

	public float LoadProgress
	{
		get
		{
			if (loadedBundle != null || levelFromPlayer)
			{
				return 1.0f;
			}
			if (streamer != null)
			{
				return streamer.progress;
			}
			return 0.0f;
		}
	}

	/// <summary>
	/// The file the bundle is downloaded to and cached as.
	/// </summary>
	public string GetFilename()
	{
		switch (type)
		{
		case BundleType.Level:
			return name + ".unity3d";
		case BundleType.Music:
			return name + ".mp3";
		default:
			return name + ".assetbundle";
		}
	}
}
