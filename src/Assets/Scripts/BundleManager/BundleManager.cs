using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Singleton that reads the bundle directory, tracks per-bundle load state and, in Update, starts
/// and services the download streams.
/// </summary>
public class BundleManager : MonoBehaviour
{
	public bool isPersistent;
	public BundleDirectory dir;
	public string directoryName = "assetdirectory";
	public int maxSimultaneousLoads = 2;
	public bool fakeLoadFail = true;

	public bool useLocalCache = true;
	public string localCachePath = "Website/cache/";
	public string bundleDownloadPath = "Website/assetbundles/";

	public string debugOverrideLoadURL = "http://bundles.example/game/";

	private float totalLoadProgress;
	
	public TextAsset licenseFile;
	public TextAsset[] multipleLicenseFiles;
	
	public bool authorizationFailed;
	public bool clearCache;
	public bool debugOverrideLoad;
	internal string loadedLevelName;
	public bool ignoreDuplicateAssetWarning;

	public bool unloadLevelBundles;
	
	public bool loadFailed;
	
	public static BundleManager instance = null;

	
	public void Awake()
	{
		// Only the first instance survives scene loads. Later copies deactivate and destroy
		// themselves before touching any state.
		if (instance != null)
		{
			gameObject.active = false;
			Destroy(gameObject);
			return;
		}

		if (Application.isWebPlayer)
		{
			// The web player never uses the file cache, so StartCache goes straight to browser
			// cache authorization.
			useLocalCache = false;
		}

		DontDestroyOnLoad(this);		
		
		instance = this;
		
		// StartCache must run before CheckDirectory, because CheckDirectory uses
		// authorizationFailed and useLocalCache to choose between Caching lookups and file checks.
		StartCache();
		
		var directorycontents = ((TextAsset)Util.ResourcesLoad(directoryName)).text;
		dir = new BundleDirectory();
		dir.LoadDirectory(directorycontents, false);
		CheckDirectory();
	}
	
	public void Clear()
	{
		dir.Clear();
	}

	/// <summary>
	/// The text is space-separated: product domain size sig [expiration]. With fewer than 4 fields
	/// the defaults stay. Expiration is read only when there are exactly 5 fields. A non-numeric
	/// size or expiration makes Convert throw.
	/// </summary>
	void GetCacheDataFromFile(TextAsset theFile, out string product, out string domain, out long size, out int expiration, out string sig)
	{
		product = "ProductNameHere";
		domain = "http://domain.com/";
		// 50 * 1024 * 1024 = 52428800 bytes.
		size = 52428800;	// 50mb defaultsize
		expiration = -1;
		sig = string.Empty;

		if(theFile)
		{
			string[] cache = theFile.text.Split(' ');
			if(cache.Length >= 4)
			{
				product = cache[0];
				domain = cache[1];
				size = Convert.ToInt64(cache[2]);
				sig = cache[3];
			}
			
			if(cache.Length == 5)
				expiration = Convert.ToInt32(cache[4]);
		}
	}
	
	public void StartCache()
	{
		if(useLocalCache)
		{
			if (clearCache)
			{
				// Only the files directly in the cache folder are deleted. A missing folder gives
				// an empty list.
				string[] list = Directory.Exists(GetLocalCachePath()) ? Directory.GetFiles(GetLocalCachePath()) : new string[0];
				foreach (string s in list)
				{
					Util.DebugLog("deleting " + s);
					File.Delete(s);
				}
			}
			
			// forced true for local cache, so automatic local loading always used
			authorizationFailed = true;
			return;
		}
		
		// only the web players authorize the browser cache
		if(Application.platform != RuntimePlatform.WindowsWebPlayer && Application.platform != RuntimePlatform.OSXWebPlayer)
		{
			authorizationFailed = true;
			return;
		}

		string product, domain, sig;
		long size;
		int expiration;

		// A null file only fills in the defaults.
		GetCacheDataFromFile(null, out product, out domain, out size, out expiration, out sig);

		// Check which is the correct cache db file by comparing the URL to the domains
		if(multipleLicenseFiles.Length != 0)
		{
			var webURL = Application.absoluteURL.ToLower();
			bool cacheFound = false;
			
			for(int i=0; i < multipleLicenseFiles.Length; i++)
			{
				GetCacheDataFromFile(multipleLicenseFiles[i], out product, out domain, out size, out expiration, out sig);
				
				var thisDomain = domain.ToLower();
				thisDomain = thisDomain.Replace("http:", string.Empty);
				thisDomain = thisDomain.Replace("\\", string.Empty);
				thisDomain = thisDomain.Replace("/", string.Empty);
			
				if(webURL.Contains(thisDomain))
				{
					cacheFound = true;
					break;
				}
			}
			
			// With no match, the values from the last license file stay in use.
			if(!cacheFound)
				Util.DebugLogError("unable to match URL to any cache files");
		}
		else if(licenseFile)
		{	
			GetCacheDataFromFile(licenseFile, out product, out domain, out size, out expiration, out sig);
		}

		Util.DebugLog("product " + product + "\ndomain " + domain + "\nsize " + size + "\nsig " + sig);

		// authorization (.cachingdb file)
		if((expiration < 0 && !Caching.Authorize(product, domain, size, sig)) ||
			!Caching.Authorize(product, domain, size, expiration, sig))
		{
			Util.DebugLogError("Authorization failed.");
			// After a failure, MakeLoader and CheckDirectory avoid Caching and fall back to plain
			// WWW requests.
			authorizationFailed = true;
		}
		
		
		if (clearCache)
		{
			Util.DebugLog("clearing cache");
			Caching.CleanCache();
		}
	}
	
	/// <summary>
	/// The result ends in localCachePath, whose trailing slash lets file names be appended
	/// directly. In the editor the cache lives beside the Assets folder, in players under
	/// persistentDataPath.
	/// </summary>
	string GetLocalCachePath()
	{
		if(Application.isEditor)
			return Application.dataPath+"/../" + localCachePath;

		return Application.persistentDataPath + "/" + localCachePath;
	}

	/// <summary>
	/// Sets levelFromPlayer and cached on each level bundle, then cached on each asset bundle. It
	/// assumes every name in levelNames and bundleNames is a key of dir.bundles.
	/// </summary>
	void CheckDirectory()
	{
		foreach (var levelname in dir.levelNames)
		{
			if(Application.isEditor)
			{
					var bd = dir.bundles[levelname];
				
				// load level from player, regardless of what webplayer path says
				var progress = Application.GetStreamProgressForLevel(levelname);
				{
					// A level that is still streaming into the player is also taken from the
					// player rather than its bundle.
					if(progress > 0.0f && progress < 1.0f)
					{
						bd.levelFromPlayer = true;
					}
					else if(progress == 1.0f)
					{
						if (Application.CanStreamedLevelBeLoaded(levelname))
						{
							// streaming the level from its bundle would mean waiting for
							// the stream to parse, which makes the loading time pretty boring
							// in the editor. So we'll just use the player level instead.
							bd.levelFromPlayer = true;
						}
					}
				}
				
				//check for local cache
				if(useLocalCache)
				{
					var filepath = GetLocalCachePath() + bd.GetFilename();
					
					if (File.Exists(filepath))
					{
						//WWW.LoadFromCacheOrDownload doesn't work locally,
						//so we do our own
						Util.DebugLog("bundle already in cache: " + levelname);
						bd.cached = true;
					}
					else
					{
						Util.DebugLog("bundle not found in cache: " + GetLocalCachePath() + bd.GetFilename());
					}
				}
			}
			else if(Application.isPlaying)
			{
				var bd = dir.bundles[levelname];
				
				// is there a cache file?
				if(Caching.enabled && !authorizationFailed)
				{
					bd.cached = Caching.IsVersionCached(GetURL(bd.GetFilename()), bd.version);
				}
				else if(useLocalCache)
				{
					var filepath = GetLocalCachePath() + bd.GetFilename();
					if (File.Exists(filepath))
					{
						//WWW.LoadFromCacheOrDownload doesn't work locally,
						//so we do our own
						Util.DebugLog("bundle already in cache: " + levelname);
						bd.cached = true;
					}
					else
					{
						Util.DebugLog("bundle not found in cache: " + GetLocalCachePath() + bd.GetFilename());
					}
				}
			}
		}
		
		// Asset bundle files are looked up as the bundle name plus this suffix.
		var al = ".assetbundle";
		
		if(Caching.enabled && !authorizationFailed)
		{
			foreach (var bundlename in dir.bundleNames)
			{
				var bd = dir.bundles[bundlename];
				bd.cached = Caching.IsVersionCached(GetURL(bundlename + al), bd.version);
			}
		}
		else if(useLocalCache)
		{
			foreach (var bundlename in dir.bundleNames)
			{			
				//check for local cache
				var filepath = GetLocalCachePath() + bundlename + al;
						
				if (File.Exists(filepath))
				{
					//WWW.LoadFromCacheOrDownload doesn't work locally,
					//so we do our own
					Util.DebugLog("bundle already in cache: " + bundlename);
					
					var bd = dir.bundles[bundlename];
					bd.cached = true;
				}
			}
		}
	}

	/// <summary>
	/// The version is not used. The file is read straight from the local cache folder.
	/// </summary>
	public WWW MakeCacheLoader(string filename, int version)
	{
		string url = "file://"+GetLocalCachePath() + filename;
		return new WWW(url);
	}

	/// <summary>
	/// The version matters only to LoadFromCacheOrDownload. Plain WWW requests ignore it.
	/// </summary>
	public WWW MakeLoader(string filename, int version)
	{
		var url = GetURL(filename);
		WWW w;

		if (Caching.enabled && !authorizationFailed)
		{
			w = WWW.LoadFromCacheOrDownload(url, version);
		}
		else
		{
			Util.DebugLog("www loading: " + url);
			w = new WWW(url);
		}

		return w;
	}
	
	public void RequestCacheAssets(string bundlename)
	{
		// ask for specified assets to be loaded (or cached) from the specified bundle
		RequestLoadBundle(bundlename, true, true);
	}

	public void RequestLoadAssets(string bundlename)
	{
		// ask for specified assets to be loaded from the specified bundle
		RequestLoadBundle(bundlename, true, false);
	}
	
	public void RequestLoadAssets(string bundlename, bool required)
	{
		// ask for specified assets to be loaded from the specified bundle
		RequestLoadBundle(bundlename, required, false);
	}
	
	/// <summary>
	/// Only marks the bundle. Update picks marked bundles up and starts their streams. A repeat
	/// request can raise required but never lower it. unloadAfterCaching is always overwritten, so
	/// the last caller's value wins.
	/// </summary>
	public void RequestLoadBundle(string bundlename, bool required, bool unloadAfterCaching)
	{
		BundleDescription bd;
		if (!dir.bundles.TryGetValue(bundlename, out bd))
		{
			Util.DebugLogWarning("Bundle " + bundlename + " isn't an asset bundle");
			return;
		}
		
		// asking for cache that's already cached? skip it.
		if(unloadAfterCaching && bd.cached)
		{
			Util.DebugLog("skipping " + bd.name + " for already being cached");
			return;
		}
		
		// already loading, but maybe we're upgrading to required?
		if (bd.loading)
		{
			if (required && !bd.required)
			{
				bd.required = true;
			}
			else
			if (!ignoreDuplicateAssetWarning)
			{
				Util.DebugLogWarning("Bundle " + bundlename + " is already being loaded!");
			}
		}
		
		// loaded already?
		else if (bd.loadedBundle != null)
		{
			if (!ignoreDuplicateAssetWarning)
			{
				Util.DebugLogWarning("Bundle " + bundlename + " has already been loaded!");
			}
		}
		else
		{
			bd.loading = true;
			bd.required = required;
		}
		
		bd.unloadAfterCaching = unloadAfterCaching;
	}
	
	public void StartLoading(BundleDescription bd)
	{
		var bundlename = bd.name;
		
		if(useLocalCache && bd.cached)
		{
			bd.streamer = MakeCacheLoader(bd.GetFilename(), bd.version);
		}
		else		
		{
			// Actually begin loading "for reals."
			bd.streamer = MakeLoader(bd.GetFilename(), bd.version);
		}

		// Resets the stall detector used in Update for the new stream.
		bd.HackLastLoadProgress = 0.0f;
		bd.hackLoadFrameCount = 0;
	}

	public void LoadLevel(string levelname)
	{
		// If you're asking for a level that doesn't exist yet, and your level names are correct, we're in trouble.
		BundleDescription bd;
		if (!dir.bundles.TryGetValue(levelname, out bd))
		{
			// not an asset, but maybe it's a streamable level
			if(Application.CanStreamedLevelBeLoaded(levelname))
			{
				Application.LoadLevel(levelname);
			}
			else
			{
				Util.DebugLogWarning("level " + levelname + " isn't in the assetdirectory and can't be loaded!");
			}

			return;
		}

		if (bd.loadedBundle == null && !bd.levelFromPlayer)
		{
			Util.DebugLogWarning("trying to load level " + levelname + " before loading is complete");
			return;
		}

		// Loading still goes ahead. This only warns.
		if (GetLoadProgress() < 1.0f)
		{
			Util.DebugLogWarning("loading level before all loads are complete");
		}

		// The previous level's bundle is unloaded before the new level loads, and only when
		// switching to a different level.
		if (unloadLevelBundles && !String.IsNullOrEmpty(loadedLevelName) && loadedLevelName != levelname)
		{
			UnloadBundle(loadedLevelName);
		}
		loadedLevelName = levelname;

		Application.LoadLevel(levelname);
	}

	public AssetBundle LoadBundle(string bundlename)
	{
		BundleDescription bd;
		
		// bundle isn't in the directory, ERROR!
		if (dir.bundles.TryGetValue(bundlename, out bd))
		{
			if (bd.loadedBundle == null)
				return null;
			
			return(bd.loadedBundle);
		}
		
		return null;
	}

	/// <summary>
	/// Side effect: an unloaded level bundle gets requested as required, so repeated polling of
	/// this method drives the load.
	/// </summary>
	internal bool CanLoadLevelBundle(string levelname) {
		BundleDescription bd;
		
		// bundle isn't in the directory, ERROR!
		if (!dir.bundles.TryGetValue(levelname, out bd))
		{
			// not an asset, but maybe it's a streamable level
			if(Application.CanStreamedLevelBeLoaded(levelname))
			{
				return true;
			}
			else
			{
				Util.DebugLogError("level " + levelname + " isn't in the assetdirectory and can't be loaded!");
			}
			
			return false;
		}
		
		// already loaded?
		if (bd.loadedBundle != null || bd.levelFromPlayer)
		{
			return true;
		}
		
		// nope, hasn't been loaded. Request it it load at least, so we can find the file.
		RequestLoadBundle(levelname, true, false);

		return false;
	}

	public void LoadBundleToAssetManager(string bundlename)
	{
		AssetManager am = AssetManager.instance;

		if (am == null)
		{
			Util.DebugLogError("loading bundle to assetmanager when no asset is loaded.");
			return;
		}

		BundleDescription bd = dir.bundles[bundlename];

		if (bd.loadedBundle == null)
		{
			Util.DebugLogWarning("trying to load bundle " + bundlename + " before loading is complete");
			return;
		}

		PutAssetsInAssetManager(bd, am);
	}

	public void LoadAllBundlesToAssetManager()
	{
		// iterate all loaded bundles and load them to the AssetManager

		AssetManager am = AssetManager.instance;

		if (am == null)
		{
			Util.DebugLogError("loading bundle to assetmanager when no asset is loaded.");
			return;
		}

		foreach(var b in dir.bundleList)
		{
			// must be an asset bundle
			if (b.type == BundleType.Assets)
			{
				// if still loading and required, break out
				if (b.loading && b.required)
				{
					Util.DebugLogWarning("trying to load bundle " + b.name + " before loading is complete");
					// Returns at the first required bundle still loading. Bundles earlier in the
					// list have already been added by then, and later ones have not.
					return;
				}

				if (b.loadedBundle != null)
				{
					PutAssetsInAssetManager(b, am);
				}
			}
		}
	}
	
	protected void PutAssetsInAssetManager(BundleDescription bd, AssetManager am)
	{
		if (bd.loadedBundle == null)
		{
			Util.DebugLogError("no loaded bundle for " + bd.name);
			return;
		}
		
		// The bundle's main asset must be a BundleContents that lists what to register.
		BundleContents bc = bd.loadedBundle.mainAsset as BundleContents;

		if (bc == null)
		{
			Util.DebugLogError("bundlecontents not found in asset bundle " + bd.name);
			return;
		}
		
		for (int i=0; i<bc.prefabs.Count; ++i)
		{
			am.AddPrefab(bc.prefabs[i]);
		}
		
		for (int i=0; i<bc.materials.Count; ++i)
		{
			am.AddMaterial(bc.materials[i]);
		}
		
		for (int i=0; i<bc.textures.Count; ++i)
		{
			am.AddTexture2D(bc.textures[i]);
		}

		for (int i=0; i<bc.sounds.Count; ++i)
		{
			am.AddSound(bc.sounds[i]);
		}
	}

	public void UnloadBundle(string name)
	{
		BundleDescription bd;
		if (!dir.bundles.TryGetValue(name, out bd))
		{
			Util.DebugLogWarning("trying to unload bundle '" + name + "' which isn't in the directory!");
			return;
		}

		// never unload music
		if (bd.type == BundleType.Music)
		{
			return;
		}

		// not loaded
		if (bd.loadedBundle == null)
		{
			Util.DebugLogWarning("trying to unload bundle '" + name + "' which isn't loaded!");
			return;
		}

		// Unload(false) keeps objects already taken from the bundle. Clearing required drops it
		// from the progress average.
		bd.loadedBundle.Unload(false);
		bd.loadedBundle = null;
		bd.required = false;
	}

	public BundleDescription FindBundleForAsset(string name)
	{
		BundleDescription bd;
		dir.bundlesByAsset.TryGetValue(name, out bd);
		return bd;
	}
	public string FindPathForAsset(string name)
	{
		string path;
		dir.AssetsDirsByAssetName.TryGetValue(name, out path);
		return path;
	}

	public float GetLoadProgress()
	{
		return totalLoadProgress;
	}
		
	public bool BundleInCache(string bundlename)
	{		
		BundleDescription bd;
		if (dir.bundles.TryGetValue(bundlename, out bd))
		{
			return bd.cached;
		}
		
		return false;
	}
	
	/// <summary>
	/// Failed bundles are re-requested with their earlier flags. Since they are no longer loading
	/// and have no loadedBundle, the request marks them for loading again.
	/// </summary>
	public void RetryFailedLoad()
	{
		if(loadFailed)
		{
			foreach(var thisBundle in dir.bundles.Values)
			{
				if(thisBundle.loadError)
				{
					thisBundle.loadError = false;
					RequestLoadBundle(thisBundle.name, thisBundle.required, thisBundle.unloadAfterCaching);
				}
			}
			
			loadFailed = false;
		}
	}

	/// <summary>
	/// Each frame: averages progress over required bundles, services active streams, and starts at
	/// most one new stream. Required bundles at 1.0, 0.5 and 0 give 0.5. With none required,
	/// progress is 1.
	/// </summary>
	public void Update()
	{
		// overall progress
		float progress = 0;

		// number of loading bundles
		int distance = 0;

		// progress divisor
		int divisor = 0;

		BundleDescription nextBundle = null;
		
		for (int i=0; i < dir.bundleList.Count; ++i)
		{
			BundleDescription bd = dir.bundleList[i];

			// bundle is flagged as required, add it to the loading progress
			if (bd.required)
			{
				// A bundle only being cached is already done once cached, so it counts as
				// complete.
				if (bd.cached && bd.unloadAfterCaching)
				{
					progress += 1.0f;
				}
				else
				{
					progress += bd.LoadProgress;
				}
				
				++divisor;
			}

			// see if we need to service the loading of this bundle's stream
			if (bd.loading && !bd.levelFromPlayer && bd.streamer != null)
			{
				var error = bd.streamer.error;
				if (error == null)
				{	
					bd.hackLoadFrameCount++;
					// a stream that makes no progress for 600 frames is treated as failed
					if(bd.hackLoadFrameCount > 600)
					{
						if(bd.HackLastLoadProgress == bd.streamer.progress)
						{
							error = bd.name + " hack no progress";
						}
						else
						{
							bd.hackLoadFrameCount = 0;
							bd.HackLastLoadProgress = bd.streamer.progress;
						}
					}
				}
				if (error != null)
				{
					Util.DebugLogError("assetbundle stream error: " + bd.streamer.error);
					
					// A failed read from the local cache deletes the file and restarts the same
					// bundle from its URL in this frame.
					if(bd.cached && useLocalCache)
					{
						string filepath = GetLocalCachePath() + bd.GetFilename();
						Util.DebugLog("Loading " + filepath + " from cache failed!");
						
						// delete the local cache file because it must be crooked
						File.Delete(filepath);

						// flag it as not cached so it can load from the URL
						bd.cached = false;
						
						// start again with the same bundle
						StartLoading(bd);
					}
					else
					{
						bd.streamer = null;
						bd.loadError = true;
						bd.loading = false;
						// Kept required so the failed bundle stays in the progress divisor and
						// progress stays below 1 until a retry.
						bd.required=true;

						// flag the failure so the load can be retried
						if(!loadFailed)
						{
							loadFailed = true;
						}
					}
				}
				else if (bd.streamer.isDone)
				{
					if (bd.type != BundleType.Music)
					{
						bd.loadedBundle = bd.streamer.assetBundle;
					}

					// flag that we've finished loading
					bd.loading = false;

					// determine if the bundle is a persistent asset, and load it into
					// the current level
					if (isPersistent && bd.type == BundleType.Assets)
					{
						AssetManager am = AssetManager.instance;

						PutAssetsInAssetManager(bd, am);
					}

					// do we need to cache this bundle?
					if (!bd.cached && useLocalCache)
					{
						PutBundleInCache(bd);
						
						if(bd.unloadAfterCaching)
						{
							UnloadBundle(bd.name);
						}
					}
					
					bd.streamer = null;
				}
				else
				{
					// Counts streams still in flight, checked against maxSimultaneousLoads.
					++distance;
				}
			}
			
			// The first waiting bundle is chosen unless a later waiting bundle is required and the
			// current choice is not. Required loads go first, and list order breaks ties.
			if (nextBundle == null)
			{
				// if we don't have a load selected, and this one is available
				// for processing, select it
				if (bd.loading && bd.streamer == null && !bd.levelFromPlayer)
				{
					nextBundle = bd;
				}
			}
			else
			{
				// there's a loading bundle already selected. Take this one if
				// the selected one isn't flagged as required and this one is
				if (!nextBundle.required && bd.loading && bd.streamer == null && bd.required && !bd.levelFromPlayer)
				{
					nextBundle = bd;
				}
			}
		}

		if (nextBundle != null)
		{
			if (distance < maxSimultaneousLoads) 
			{
				StartLoading(nextBundle);
			}
		}

		if (divisor > 0)
		{
			progress /= divisor;
		}
		else
		{
			progress = 1.0f;
		}

		totalLoadProgress = progress;
	}
	
	void PutBundleInCache(BundleDescription bd)
	{
		// Set first and reverted on IOException. Other exception types are not caught here.
		bd.cached = true;
		byte[] data = bd.streamer.bytes;
		string localname = bd.GetFilename();

		string path = GetLocalCachePath();

		try
		{
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}

			string filepath = GetLocalCachePath() + localname;

			// An existing file is deleted so the new bytes replace it completely.
			if (File.Exists(filepath))
				File.Delete(filepath);

			FileStream fs = File.Create(filepath);
			fs.Write(data, 0, data.Length);
			fs.Close();
		}
		catch (IOException e)
		{
			bd.cached = false;
			bd.loadError = true;
			Util.DebugLog("error creating cache: " + e);
			loadFailed = true;
		}
	}

	internal string GetURL(string filename)
	{
		// Spaces are escaped for the URL, e.g. "my level.unity3d" becomes "my%20level.unity3d".
		filename = filename.Replace(" ", "%20");
		
		string url;
		if (Application.platform == RuntimePlatform.WindowsEditor
		||Application.platform == RuntimePlatform.OSXEditor
		||Application.platform == RuntimePlatform.WindowsPlayer
		||Application.platform == RuntimePlatform.OSXPlayer)
		{
			if (debugOverrideLoad)
			{
				url = debugOverrideLoadURL + "assetbundles/" + filename;
			}
			else if (!bundleDownloadPath.StartsWith("http:"))
			{
				// A bundleDownloadPath that does not start with "http:" is treated as a folder
				// relative to the project root.
				url = "file://" + Application.dataPath + "/../" + bundleDownloadPath + filename;
			}
			else
			{
				url = bundleDownloadPath + filename;
			}
		}
		else if (Application.platform == RuntimePlatform.WindowsWebPlayer
		||Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			// Web players load bundles relative to the player's own data URL.
			url = Application.dataPath + "/assetbundles/" + filename;
		}
		else 
		{
			url = bundleDownloadPath + filename;
		}

		return url;
	}
	
	/// <summary>
	/// Always builds a loader on the local cache file, whatever bd.cached says. Returns null for
	/// unknown names.
	/// </summary>
	public WWW GetLevelStreamer(string name)
	{
		if(dir.bundles.ContainsKey(name))
		{
			var bd = dir.bundles[name];
			
			return MakeCacheLoader(bd.GetFilename(), bd.version);
		}
		
		Util.DebugLog("Didn't find bundle for " + name);
		return null;
	}
}
