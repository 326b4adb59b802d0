/*
 * Editor-side memory reporting. ParseEditorLog reads the most recent build report from the Unity
 * editor log into AssetSizeDictionary.instance and calls Finish so the sizes are kept. The
 * MemoryCheck entry points scan loaded textures and estimate each size from format, dimensions and
 * mip count. Where a texture's name matches a recorded short name, they use the recorded size and
 * path instead. The MemoryCheckBuild entry points list every recorded entry. Both kinds sort
 * entries largest first and log totals grouped by folder, plus per-entry lines.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class MemoryFuncs
{
	/// <summary>
	/// One report row: a path or object name and its size in megabytes.
	/// </summary>
	public class AssetEntry
	{
		public string name;
		public float size;
	}


	
	/// <summary>
	/// Orders by descending size, so sizes 1 and 3 sort as 3 then 1; equal sizes compare as 0 and
	/// keep no set order.
	/// </summary>
	static int AssetEntryCompare(AssetEntry a, AssetEntry b)
	{
		if (a.size < b.size)
		{
			return 1;
		}
		else if (a.size > b.size)
		{
			return -1;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Returns the size it added to assetList, or 0 when nothing was added. It computes a size from
	/// texture data, then prefers the dictionary's recorded size and full path when the object's
	/// name is a known short name.
	/// </summary>
	static float CheckAsset(AssetSizeDictionary dict, UnityEngine.Object o, List<AssetEntry> assetList, System.Type type)
	{
		float assetSize = 0.0f;
		// Exact type match, so objects of any other texture class are not measured here.
		if (o.GetType() == typeof(Texture2D))
		{
			Texture2D texture2D = (Texture2D)o;
			assetSize = GetTextureSize(texture2D.format, texture2D.width, texture2D.height, texture2D.mipmapCount);
			// GetTextureSize returns bytes; dividing by 1048576 gives megabytes, the same unit as
			// the dictionary.
			assetSize = assetSize / 1048576;
		}
		
		if (o.GetType() == typeof(Cubemap))
		{
			Cubemap cubeMap = (Cubemap)o;

			int biggestSide = (Mathf.ClosestPowerOfTwo(cubeMap.width) > Mathf.ClosestPowerOfTwo(cubeMap.height)) ? Mathf.ClosestPowerOfTwo(cubeMap.width) : Mathf.ClosestPowerOfTwo(cubeMap.height);
			assetSize = GetTextureSize(cubeMap.format, cubeMap.width, cubeMap.height, biggestSide);
			// The single-face estimate is multiplied by six for the cube faces.
			assetSize *= 6.0f;
			assetSize = assetSize / 1048576;
		}

		// A zero size here means the class or format was not recognised, including when
		// GetPixelSize returned 0 for an unknown format.
		if (type == typeof(Texture) && assetSize == 0.0f)
		{
			Util.DebugLogWarning("Unknown Texture Type " + o.name);
		}
		
		if (dict.shortNameDictionary.ContainsKey(o.name))
		{
			AssetEntry entry = new AssetEntry();
			entry.name = dict.shortNameToPath[o.name];
			entry.size = dict.shortNameDictionary[o.name];
			assetList.Add( entry );
			return (entry.size);
		}
		else
		{
			// Unmatched objects are kept only with a nonzero computed size. They carry the bare
			// object name, which contains no folder path, so FinishProcessingTextureAsset files
			// them under misc.
			if (assetSize != 0.0f)
			{
				AssetEntry entry = new AssetEntry();
				entry.name = o.name;
				entry.size = assetSize;
				assetList.Add( entry );
				return (entry.size);
			}
		}

		return 0.0f;
	}
	
	/// <summary>
	/// Logs one block: the type name with the total, then one line per entry in the order given.
	/// </summary>
	static void FinishProcessingStandardAsset(System.Type type, float assetTypeSize, List<AssetEntry> assetEntryList)
	{
		string buffer = string.Empty;
		
		// top level info.
		buffer += type.Name + " total size " + assetTypeSize + "\n";
		buffer += "--------------------------------------------------------------------------------------\n";
		
		// bottom level info.
		foreach (AssetEntry entry in assetEntryList)
		{
			buffer += entry.name + " " + entry.size + "\n";
		}
		
		Util.DebugLog( buffer );
	}
	
	/// <summary>
	/// Entries with the same name are merged, the last one winning. The passed total is discarded
	/// and recomputed from the merged entries, so each name counts once.
	/// </summary>
	static void FinishProcessingMeshAsset(System.Type type, float assetTypeSize, List<AssetEntry> assetEntryList)
	{
		Dictionary<string, AssetEntry> assetDictionary = new Dictionary<string, AssetEntry>();

		foreach (AssetEntry entry in assetEntryList)
		{
			assetDictionary[entry.name] = entry;
		}
		
		assetTypeSize = 0.0f;
		foreach (AssetEntry entry in assetDictionary.Values)
		{
			assetTypeSize += entry.size;
		}
		
		string buffer = string.Empty;
		
		// top level info.
		buffer += type.Name + " total size " + assetTypeSize + "\n";
		
		// bottom level info.
		foreach (AssetEntry entry in assetDictionary.Values)
		{
			buffer += entry.name + " " + entry.size + "\n";
		}
		
		Util.DebugLog( buffer );
	}
	
	
	/// <summary>
	/// Sorts each entry into the first category whose path test matches. The order of the tests
	/// matters: BitmapFonts paths are caught before the broader UI test. Each entry lands in
	/// exactly one list, so the category sums add up to the total of all entries.
	/// </summary>
	static void FinishProcessingTextureAsset(System.Type type, float assetTypeSize, List<AssetEntry> assetEntryList)
	{
		// ui
		List<AssetEntry> uiFontList = new List<AssetEntry>();
		float uiFontTypeSize = 0.0f;
		List<AssetEntry> uiIconList = new List<AssetEntry>();
		float uiIconTypeSize = 0.0f;

		// environment
		List<AssetEntry> environmentLevelList = new List<AssetEntry>();
		float environmentLevelTypeSize = 0.0f;
		List<AssetEntry> environmentLighingList = new List<AssetEntry>();
		float environmentLightingTypeSize = 0.0f;

		// character
		List<AssetEntry> characterList = new List<AssetEntry>();
		float characterTypeSize = 0.0f;

		// fx
		List<AssetEntry> fxList = new List<AssetEntry>();
		float fxTypeSize = 0.0f;

		// misc
		List<AssetEntry> miscList = new List<AssetEntry>();
		float miscTypeSize = 0.0f;

		// process the incoming list
		foreach (AssetEntry entry in assetEntryList)
		{
			if (entry.name.Contains("Assets/base/Resources/BitmapFonts/"))
			{
				uiFontList.Add( entry );
				uiFontTypeSize += entry.size;
			}
			else if (entry.name.Contains("Assets/base/Resources/UI/") || entry.name.Contains("Assets/UI/UI/Icons/"))
			{
				uiIconList.Add( entry );
				uiIconTypeSize += entry.size;
			}
			else if (entry.name.Contains("Assets/legos/") || entry.name.Contains("Assets/Flares/"))
			{
				environmentLevelList.Add( entry );
				environmentLevelTypeSize += entry.size;
			}
			else if (entry.name.Contains("Assets/levels/"))
			{
				// Paths under Assets/levels/ are reported as lightmap textures.
				environmentLighingList.Add( entry );
				environmentLightingTypeSize += entry.size;
			}
			else if (entry.name.Contains("Assets/characters/"))
			{
				characterList.Add( entry );
				characterTypeSize += entry.size;
			}
			else if (entry.name.Contains("Assets/fx/"))
			{
				fxList.Add( entry );
				fxTypeSize += entry.size;
			}
			else
			{
				miscList.Add( entry );
				miscTypeSize += entry.size;
			}
		}

		// log the results
		string buffer = string.Empty;
		
		// top level info.
		buffer += type.Name + " total size " + assetTypeSize + "\n";

		// The first log is a summary, with parent lines summing their two sub-categories; the
		// blocks after it list each category's entries.
		buffer += "	" + "ui" + " " + type.Name + "s " + (uiFontTypeSize + uiIconTypeSize) + "\n";
		buffer += "		" + "ui" + " " + type.Name + "s " + uiIconTypeSize + "\n";
		buffer += "		" + "font" + " " + type.Name + "s " + uiFontTypeSize + "\n";

		buffer += "	" + "environment" + " " + type.Name + "s " + (environmentLightingTypeSize + environmentLevelTypeSize) + "\n";
		buffer += "		" + "level" + " " + type.Name + "s " + environmentLevelTypeSize + "\n";
		buffer += "		" + "lightmap" + " " + type.Name + "s " + environmentLightingTypeSize + "\n";

		buffer += "	" + "character" + " " + type.Name + "s " + characterTypeSize + "\n";
		buffer += "	" + "fx" + " " + type.Name + "s " + fxTypeSize + "\n";
		buffer += "	" + "misc" + " " + type.Name + "s " + miscTypeSize + "\n";

		Util.DebugLog( buffer );
	
		// ui output
		buffer = "	ui" + " " + "textures " + (uiFontTypeSize + uiIconTypeSize) + "\n";
		buffer += "--------------------------------------------------------------------------------------\n";
		buffer += "		non-font" + " " + "textures " + uiIconTypeSize + "\n";
		buffer += "--------------------------------------------------------------------------------------\n";
		foreach (AssetEntry entry in uiIconList)
		{
			buffer += "			" + entry.name + " " + entry.size + "\n";
		}
		buffer += "--------------------------------------------------------------------------------------\n";
		buffer += "		font" + " " + "textures " + uiFontTypeSize + "\n";
		buffer += "--------------------------------------------------------------------------------------\n";
		foreach (AssetEntry entry in uiFontList)
		{
			buffer += "			" + entry.name + " " + entry.size + "\n";
		}
		Util.DebugLog( buffer );

		// environment
		buffer = "	environment" + " " + "textures " + (environmentLightingTypeSize + environmentLevelTypeSize) + "\n";
		buffer += "--------------------------------------------------------------------------------------\n";
		buffer += "		level" + " " + "textures " + environmentLevelTypeSize + "\n";
		buffer += "--------------------------------------------------------------------------------------\n";
		foreach (AssetEntry entry in environmentLevelList)
		{
			buffer += "			" + entry.name + " " + entry.size + "\n";
		}
		buffer += "--------------------------------------------------------------------------------------\n";
		buffer += "		lightmap" + " " + "textures " + environmentLightingTypeSize + "\n";
		buffer += "--------------------------------------------------------------------------------------\n";
		foreach (AssetEntry entry in environmentLighingList)
		{
			buffer += "			" + entry.name + " " + entry.size + "\n";
		}
		Util.DebugLog( buffer );
		
		// character
		buffer = "	character" + " " + "textures " + characterTypeSize + "\n";
		buffer += "--------------------------------------------------------------------------------------\n";
		foreach (AssetEntry entry in characterList)
		{
			buffer += "		" + entry.name + " " + entry.size + "\n";
		}
		Util.DebugLog( buffer );

		// fx
		buffer = "	fx" + " " + "textures " + fxTypeSize + "\n";
		buffer += "--------------------------------------------------------------------------------------\n";
		foreach (AssetEntry entry in fxList)
		{
			buffer += "		" + entry.name + " " + entry.size + "\n";
		}
		Util.DebugLog( buffer );
		
		// misc
		buffer = "	misc" + " " + "textures " + miscTypeSize + "\n";
		buffer += "--------------------------------------------------------------------------------------\n";
		foreach (AssetEntry entry in miscList)
		{
			buffer += "		" + entry.name + " " + entry.size + "\n";
		}
		Util.DebugLog( buffer );
	}

	/// <summary>
	/// FindObjectsOfTypeIncludingAssets returns loaded assets as well as scene objects, so textures
	/// not used in the current scene are counted too.
	/// </summary>
	static void checkTypeOfAsset( AssetSizeDictionary dict, System.Type type )
	{
		// generate our lists
		UnityEngine.Object[] objectsOfType = UnityEngine.Object.FindObjectsOfTypeIncludingAssets(type);
		
		// sizes
		float assetTypeSize = 0.0f;

		// list of the entries we will use to sort the by size later
		List<AssetEntry> assetEntryList = new List<AssetEntry>();

		foreach (UnityEngine.Object o in objectsOfType)
		{
			assetTypeSize += CheckAsset(dict, o, assetEntryList, type);
		}
		
		// sort our list by uncompressed size
		assetEntryList.Sort(AssetEntryCompare);

		// Texture gets the folder breakdown and Mesh the name-merged report; any other type gets
		// the flat list.
		if (type == typeof(Texture))
		{
			FinishProcessingTextureAsset( type, assetTypeSize, assetEntryList );
		}
		else if (type == typeof(Mesh))
		{
			FinishProcessingMeshAsset( type, assetTypeSize, assetEntryList );
		}
		else
		{
			FinishProcessingStandardAsset( type, assetTypeSize, assetEntryList );
		}
	}
	
	/// <summary>
	/// Logs an error and does nothing when the platform dictionary failed to load.
	/// </summary>
	static void MemoryCheck(AssetSizeDictionary dict)
	{
		if (dict == null)
		{
			Util.DebugLogError("no asset database : aborting");
			return;
		}
		
		// only check textures
		checkTypeOfAsset(dict, typeof(Texture));
	}
	/// <summary>
	/// Reports straight from the recorded table, with no loaded objects involved.
	/// </summary>
	static void MemoryCheckBuild(AssetSizeDictionary dict)
	{
		if (dict == null)
		{
			Util.DebugLogError("no asset database : aborting");
			return;
		}
		
		// sizes
		float assetTypeSize = 0.0f;
		
		// list of the entries we will use to sort the by size later
		List<AssetEntry> assetEntryList = new List<AssetEntry>();
		
		foreach (KeyValuePair<string, float> pair in dict.dictionary)
		{
			AssetEntry entry = new AssetEntry();
			entry.name = pair.Key;
			entry.size = pair.Value;
			assetEntryList.Add( entry );
		}
		
		// sort our list by uncompressed size
		assetEntryList.Sort(AssetEntryCompare);
		
		// The total passed here is 0, so the summary's total line shows 0 while the category lines
		// are summed from the entries. Type name "Object" is used in the headers.
		FinishProcessingTextureAsset( typeof(UnityEngine.Object), assetTypeSize, assetEntryList );
	}
	
	public static void MemoryCheckCurrentPlaform()
	{
		MemoryCheck( AssetSizeDictionary.instance );
	}

	public static void MemoryCheckAndroid()
	{
		MemoryCheck( AssetSizeDictionary.AndroidInstance );
	}

	public static void MemoryCheckIPhone()
	{
		MemoryCheck( AssetSizeDictionary.IPhoneInstance );
	}

	public static void MemoryCheckDesktop()
	{
		MemoryCheck( AssetSizeDictionary.DesktopInstance );
	}

	public static void MemoryCheckBuildAndroid()
	{
		MemoryCheckBuild( AssetSizeDictionary.AndroidInstance );
	}

	public static void MemoryCheckBuildIphone()
	{
		MemoryCheckBuild( AssetSizeDictionary.IPhoneInstance );
	}

	/// <summary>
	/// Replaces the contents of AssetSizeDictionary.instance.dictionary, so run it right after a
	/// build has written its report to the editor log.
	/// </summary>
	public static void ParseEditorLog()
	{
		string editorLog = GetEditorLog();
		
		if (!string.IsNullOrEmpty( editorLog ))
		{
			StringReader reader = new StringReader(editorLog);
			string output = reader.ReadToEnd();
			
			char[] charArray = output.ToCharArray();
			string newString = new string(charArray);
			
			// Splitting on CR and LF separately leaves empty strings between CRLF pairs, and the
			// parse loop skips those.
			string[] lines = newString.Split( new char[2] {(char)13, (char)10} );
			
			// After reversing, the first match of the header is the last report in the log, the
			// most recent build.
			System.Array.Reverse(lines);
			
			int foundIndex = -1;
			
			string findString = "Used Assets, sorted by uncompressed size:";
			for (int i = 0; i < lines.Length; i++)
			{
				if (lines[i] == findString)
				{
					foundIndex = i;
					break;
				}
			}
			
			
			if (foundIndex < 0)
			{
				Util.DebugLogError("Unable to find build info : aborting");
				return;
			}
			
			AssetSizeDictionary.instance.dictionary.Clear();

			int entryCount = 0;

			// Walking down the reversed array reads the lines that followed the header in the
			// original log. Index 0, the log's final line, is never read.
			for (int i = foundIndex - 1; i > 0; i--)
			{
				string val = lines[i];
				
				if (string.IsNullOrEmpty(val))
				{
					continue;
				}
				
				string[] split = val.Split(' ');
				
				// The first non-empty line without a percent sign ends the report table.
				if (!val.Contains("%"))
				{
					break;
				}
				
				// For a line " 12.5 kb 0.3% Assets/a.png", splitting on spaces gives "", "12.5",
				// "kb", "0.3%", "Assets/a.png". Here size is 12.5 and the unit is kb.
				float size = System.Convert.ToSingle(split[1]);
				
				if (split[2].Contains("kb"))
				{
					// kb is turned into megabytes, so 12.5 kb is stored as about 0.0122. Unknown
					// units are stored as read, with a warning.
					size = size / 1024;
				}
				else if (split[2].Contains("mb"))
				{
					// do nothing
				}
				else
				{
					Util.DebugLogWarning("unknown units " + val);
				}
				
				// The name runs from the first occurrence of the fifth token to the end of the
				// line, so paths containing spaces stay whole.
				int startIndex = val.IndexOf(split[4]);
				entryCount++;
				string entryName = new string( val.ToCharArray(), startIndex, (val.Length - startIndex) );
				AssetSizeDictionary.instance.dictionary[entryName] = size;
			}

			Util.DebugLog("" + entryCount + "  assets in the AssetSizeDictionary");

			// Without this call the parsed table is held only in the dictionary, which is not
			// serialized.
			AssetSizeDictionary.instance.Finish();
		}
		else
		{
			Util.DebugLogError("No editor log found?");
		}
	}
	
	public static void TestAssetSizeDictionary()
	{
		if (AssetSizeDictionary.instance != null)
		{
			Util.DebugLog("AssetSizeDictionary.instance.dictionary.Count " + AssetSizeDictionary.instance.dictionary.Count);
			
			foreach (KeyValuePair<string, float> pair in  AssetSizeDictionary.instance.dictionary)
			{
				Util.DebugLog(pair.Key + " " + pair.Value);
			}
		}
		else
		{
			Util.DebugLogError("No TestAssetSizeDictionary");
		}
	}
	
	/// <summary>
	/// Returns a fixed string, which is used as the user folder in the log paths.
	/// </summary>
	private static string GetUserName()
	{
		return "Username";
	}
	
	/// <summary>
	/// Any platform other than the Windows editor uses the Mac log path.
	/// </summary>
	static string GetEditorLog()
	{
		// Load the editor log.
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			// PC path to editor log.
			WWW www = new WWW("file:///C:/Users/" + GetUserName() + "/AppData/Local/Unity/Editor/Editor.log");
			// Busy-waits on the request, blocking the calling thread until the file is read.
			while (!www.isDone) {}
			return www.text;
		}
		else
		{
			// Mac path to editor log.
			WWW www = new WWW("file:///Users/" + GetUserName() + "/Library/Logs/Unity/Editor.log");
			while (!www.isDone) {}
			return www.text;
		}
	}
	
	/// <summary>
	/// Calls the parameterless constructor by reflection. It returns null if there is none, because
	/// calling Invoke on the null result throws and is caught. It also returns null if the
	/// constructor throws.
	/// </summary>
	public static object GetNewObject(System.Type t)
	{
		try {
			return t.GetConstructor(new System.Type[0]).Invoke(new object[0]);
		} catch {
			return null;
		}
	}
	
	/// <summary>
	/// Counts only objects whose exact type is UIElement. It logs a single "UIElement N" line, or
	/// an empty string when none are loaded.
	/// </summary>
	public static void PrintObjectMemoryStats()
	{
		Dictionary<System.Type, int> typeCountDictionary = new Dictionary<System.Type, int>();
		UnityEngine.Object[] objectsOfType = UnityEngine.Object.FindObjectsOfTypeIncludingAssets(typeof(UnityEngine.Object));
		foreach (UnityEngine.Object o in objectsOfType)
		{
			if (o.GetType() == typeof(UIElement))
			{
				System.Type currentType = o.GetType();
				int currentTypeCount = 1;
				if (typeCountDictionary.ContainsKey(currentType))
				{
					int sizeToAdd = typeCountDictionary[currentType];
					typeCountDictionary[currentType] = sizeToAdd + currentTypeCount;
				}
				else
				{
					typeCountDictionary[currentType] = currentTypeCount;
				}
			}
		}

		string output = string.Empty;
		foreach (KeyValuePair<System.Type, int> pair in typeCountDictionary)
		{
			if (pair.Key == typeof(UIElement))
			{
				if (pair.Value < 0)
				{
					output += pair.Key.Name + " " + pair.Value + "\n";
				}
				else
				{
					output += pair.Key.Name + " " + pair.Value + "\n";
				}
			}
		}
		Util.DebugLog(output);
	}

	/// <summary>
	/// Bytes per pixel for each format; block-compressed formats give fractions, such as 0.5 for 4
	/// bits per pixel. Unlisted formats log an error and return 0, which makes the texture size 0.
	/// </summary>
	static float GetPixelSize(TextureFormat format)
	{
		switch (format)
		{
		// Alpha-only texture format, 8 bit integer
		case TextureFormat.Alpha8: 
			return 1;
			
		// 16 bit integer ARGB texture, a=4 bits, r=4 bits, g=4 bits, b=4 bits
		case TextureFormat.ARGB4444:
			return 2;
			
		// Compressed color texture format
		case TextureFormat.ATC_RGB4: 
			return 0.5f;
			
		// Compressed color with alpha channel texture format
		case TextureFormat.ATC_RGBA8: 
			return 1;
			
		// Compressed color texture format, 4 bits per pixel
		case TextureFormat.ETC_RGB4: 
			return 0.5f;
			
		// 16 bit integer RGB texture
		case TextureFormat.RGB565: 
			return 2;
			
		// Color RGB texture format 24 bits per pixel
		case TextureFormat.RGB24:
			return 3;
			
		// 32 bit integer color texture format ARGB
		case TextureFormat.ARGB32:
			return 4;
			
		// 32 bit integer color texture format RGBA
		case TextureFormat.RGBA32:
			return 4;
			
		case TextureFormat.PVRTC_RGB2:
			return 0.25f;
		case TextureFormat.PVRTC_RGBA2:
			return 0.25f;
			
		case TextureFormat.DXT1:
			return 0.5f;
			
		case TextureFormat.PVRTC_RGB4:
			return 1;
		case TextureFormat.PVRTC_RGBA4:
			return 0.5f;
			
		case TextureFormat.DXT5:
			return 1;
			
			
		default:
			Util.DebugLogError("Unknown Texture Format");
			return 0.0f;
		}
	}
	
	// Returns texture size in bytes
	public static float GetTextureSize(TextureFormat format, int width, int height, int mipmapCount)
	{	
		float size = 0.0f;
		
		float pixelSize = GetPixelSize(format);
		int mipWidth = width;
		int mipHeight = height;
		
		int totalMipSize = 0;
		for (int i = 0; i < mipmapCount; i++)
		{
			totalMipSize += (mipWidth * mipHeight);
			
			// mips sizes down by a factor of 2
			mipWidth = mipWidth>>1;
			mipHeight = mipHeight>>1;
			
			// anything less than 1 is 1
			if (mipWidth < 1)
			{
				mipWidth = 1;
			}

			if (mipHeight < 1)
			{
				mipHeight = 1;
			}
		}
		
		size = totalMipSize * pixelSize;
		return size;
	}
}
