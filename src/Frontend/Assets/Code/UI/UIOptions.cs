/*
 * Project-wide UI settings stored as a ScriptableObject and reached through the lazily loaded
 * instance property. Font lookups match names case-insensitively against the fonts list, and most
 * fall back to the first entry when the name is missing. A requested size is mapped to a listed
 * bitmap size plus a scale factor. Static helpers build asset paths for bitmap fonts, atlases and
 * UI textures, choosing the base UI folder or the Resources folder from the atlas, bundling and
 * distance-field flags, and for some from whether a ".uix.txt" file exists in Resources.
 * Serializable atlas-group and font-face descriptors are declared alongside.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// UI options.
/// </summary>
public class UIOptions : ScriptableObject
{	
	public const string uiOptionsResourceRelLoc = "UIOptions";
    /// <summary>
    /// Tolerance in font-size units when comparing a requested size with a listed one, so a request
    /// of 15.97 still matches 16.
    /// </summary>
    private const float FONT_SIZE_EPSILON = 0.05f;

    [HideInInspector]
    public bool useTextureAtlases = true;

    [HideInInspector]
    public bool useUnityBatching = true;

    [HideInInspector]
    public string tooltipUILoc = string.Empty;

    [HideInInspector]
    public string tooltipElemName = string.Empty;

    [HideInInspector]
    public string tooltipTextElemName = string.Empty;

    [HideInInspector]
    public float defaultGuiWidth = 1280;

    [HideInInspector]
    public float defaultGuiHeight = 720;

    [HideInInspector]
    public int maximumAtlasWidth = 1024; 

    [HideInInspector]
    public int maximumAtlasHeight = 1024;

    [HideInInspector]
    public bool compressAtlas = true;

    [HideInInspector]
    public bool reduceAtlasSizeWherePossible = true;

    [HideInInspector]
    public List<UIFontFaceDesc> fonts = new List<UIFontFaceDesc>();

    [HideInInspector]
    public List<String> allFoundUis = new List<String>();

    [HideInInspector]
    public List<int> uiDepth = new List<int>();

    /// <summary>
    /// Template UI names, indexed by template group number.
    /// </summary>
    [HideInInspector]
    public List<String> templateUIs = new List<String>();

    [HideInInspector]
    public GameObject selectedGuiStandardsObj;

    [HideInInspector]
    public GameObject selectedUISoundsObj;

    [HideInInspector]
    public bool resizeWithScreen;

    [HideInInspector]
    public bool resizeWithScreenVertical;

    [HideInInspector]
    public bool resizeThenAnchor;

    [HideInInspector]
    public bool bitmapFontsAreBundled;

    [HideInInspector]
    public bool useDistanceFieldFonts;

    [HideInInspector]
    public List<string> supportedLanguages = new List<string>();

    [HideInInspector]
    public List<int> supportedLanguageIds = new List<int>();

    public bool useAssetUILoading;

	public int activeLanguageId;

    public UIAtlasGroup[] atlasGroups;

    /// <summary>
    /// Returns the first group that lists the exact name. Returns null when nothing matches or
    /// atlasGroups is unset.
    /// </summary>
    public UIAtlasGroup GetAtlasGroup(string fullUiName)
    {
        if(atlasGroups != null)
        foreach (var group in atlasGroups)
        {
            foreach (var ui in group.UIs)
            {
                if (ui == fullUiName)
                    return group;
            }
        }

        return null;
    }

    /// <summary>
    /// The first case-insensitive match wins. With no match the first configured font is returned
    /// as a default; null comes back only when the list is empty.
    /// </summary>
    public UIFontFaceDesc GetDistanceFieldFontDesc(string fontName)
    {
        var testFont = fontName.ToLowerInvariant ();
        foreach (var font in fonts)
        {
            if (font.fontName.ToLowerInvariant() == testFont)
            {
                return font;
            }
        }
        if (fonts.Count > 0)
        {
            return fonts[0];
        }
        return null;
    }

    /// <summary>
    /// Here the last matching entry wins. Names are built from fontFace, not fontName: a face
    /// "Body" gives "Body_SDF" and "Body_SDFTex". With no fonts configured, both outputs are empty
    /// strings.
    /// </summary>
    public void GetDistanceFieldBitmapFontName(string fontName, out string fontDataName, out string fontTexName)
    {
        var testFont = fontName.ToLowerInvariant ();
        UIFontFaceDesc fontDesc = null;
        foreach (var font in fonts)
        {
            if (font.fontName.ToLowerInvariant() == testFont)
            {
                fontDesc = font;
            }
        }
        if (fontDesc == null)
        {
            if (fonts.Count > 0)
            {
                fontDesc = fonts [0];
            }
            else
            {
                fontDataName = string.Empty;
                fontTexName = string.Empty;
                return;
            }
        }
        fontDataName = fontDesc.fontFace + "_SDF";
        fontTexName = fontDesc.fontFace + "_SDFTex";
    }

    /// <summary>
    /// Resolves a font and size to a bitmap font name made of the lowercased fontName plus the size
    /// as at least two digits. An unknown font falls back to the first font with a warning. Null
    /// comes back when there are no fonts or no listed size fits.
    /// </summary>
    public String GetBitmapFontName(String fontName, float size, out float scale)
	{
        scale = 1.0f;

		var testFont = fontName.ToLowerInvariant ();
		UIFontFaceDesc fontDesc = null;
		foreach (var font in fonts)
		{
			if (font.fontName.ToLowerInvariant() == testFont)
			{
				fontDesc = font;
			}
		}

		bool foundReplacement = false;
		if (fontDesc == null)
		{
			if (fonts.Count > 0)
			{
				fontDesc = fonts [0];
				foundReplacement = true;
			}
			else
				return null;
		}

		// Keeps the last listed size not larger than the request plus FONT_SIZE_EPSILON, so list
		// order decides. With sizes 12, 16, 24 and a request of 20, size 24 is skipped and 16 is
		// kept.
		float closestSize = -1.0f;
		foreach (var availSize in fontDesc.sizes)
		{
            if (size - availSize >= -FONT_SIZE_EPSILON) //Take epsilon into account
			{
				closestSize = availSize;
			}
		}
		if (closestSize == -1.0f)
		{
			return null;
		}
        // The chosen size is smaller than requested, so the caller scales it up: 20 over 16 gives
        // scale 1.25, and the name ends in "16".
        if (Mathf.Abs(size - closestSize) > FONT_SIZE_EPSILON) //take epsilon into account
		{
			if (foundReplacement)
			{
				Util.DebugLogWarning ("Cannot find font in UIOptions. Using default font instead. Please add font " + fontName + ", size " + size + " to the Font manager.");
			}
			else 
			{
				Util.DebugLogWarning ("Cannot find exact font size in UIOptions. Using a scaled up version of a smaller font. Please add font " + fontName + ", size " + size + " to the Font manager.");
			}
            scale = size / closestSize;
        }
        else if (foundReplacement)
		{
			Util.DebugLogWarning ("Cannot find font in UIOptions. Using default font instead. Please add font " + fontName + ", size " + size + " to the Font manager.");
		}
        // The "00" format pads single digits, so size 8 yields a name ending in "08".
        return fontDesc.fontName.ToLowerInvariant() + closestSize.ToString("00");
	}

	/// <summary>
	/// Same search as GetBitmapFontName, but with no fallback font and no scaling. Returns true
	/// only for a known font with a listed size within FONT_SIZE_EPSILON of the request.
	/// </summary>
	public bool BitmapFontExists(String fontName, float size)
	{
		var testFont = fontName.ToLowerInvariant();
		UIFontFaceDesc fontDesc = null;
		foreach (var font in fonts)
		{
			if (font.fontName.ToLowerInvariant() == testFont)
			{
				fontDesc = font;
			}
		}
		if (fontDesc == null)
			return false;

		float closestSize = -1.0f;
		foreach (var availSize in fontDesc.sizes)
		{
			if (size - availSize >= -FONT_SIZE_EPSILON)
			{
				closestSize = availSize;
			}
		}
		if (closestSize == -1.0f)
		{
			return false;
		}
        if (Mathf.Abs(size - closestSize) > FONT_SIZE_EPSILON)
			return false; // cannot find exactly matching font size.
		return true;
	}

	/// <summary>
	/// Records that uiName uses the font, at most once per name. Unknown fonts are ignored.
	/// </summary>
	public void AddFontUIReference(String fontName, String uiName)
	{
		var testFont = fontName.ToLowerInvariant();
		UIFontFaceDesc fontDesc = null;
		foreach (var font in fonts)
		{
			if (font.fontName.ToLowerInvariant() == testFont)
			{
				fontDesc = font;
			}
		}
		if (fontDesc == null)
			return;
		if (!fontDesc.referencingUis.Contains(uiName))
		{
			fontDesc.referencingUis.Add (uiName);
		}
	}

	/// <summary>
	/// Reads the fonts list of the shared instance and returns null when nothing matches, without
	/// the first-font fallback used above.
	/// </summary>
	public UIFontFaceDesc GetFontDesc(string fontName)
	{
		var testFont = fontName.ToLowerInvariant();
		foreach (var font in UIOptions.instance.fonts)
		{
			if (font.fontName.ToLowerInvariant() == testFont)
			{
				return font;
			}
		}
		return null;
	}

	/// <summary>
	/// Bitmap font textures go under the UI folder when fonts are bundled, atlases are used or
	/// distance-field fonts are on; otherwise they go under Resources.
	/// </summary>
	public static string GetBitmapFontTexLocation()
	{
		if (UIOptions.instance.bitmapFontsAreBundled || UIOptions.instance.useTextureAtlases || UIOptions.instance.useDistanceFieldFonts)
		{
			return "Assets/base/UI/BitmapFonts";
		}
		else
		{
			return "Assets/base/Resources/BitmapFonts";
		}
	}
    /// <summary>
    /// Distance-field font textures depend only on the bundling flag.
    /// </summary>
    public static string GetBitmapFontDistFieldTexLocation()
    {
        if (UIOptions.instance.bitmapFontsAreBundled)
        {
            return "Assets/base/UI/BitmapFonts";
        }
        else
        {
            return "Assets/base/Resources/BitmapFonts";
        }
    }

	/// <summary>
	/// Font atlases go to Resources only when atlases are used and fonts are not bundled.
	/// </summary>
	public static string GetBitmapFontAtlasLocation()
	{
		if (UIOptions.instance.bitmapFontsAreBundled || !UIOptions.instance.useTextureAtlases)
		{
			return "Assets/base/UI/BitmapFonts";
		}
		else
		{
			return "Assets/base/Resources/BitmapFonts";
		}
	}

	/// <summary>
	/// Resolves the absolute path to a full UI name first. The _Name variant takes that name
	/// directly and prefixes the project path to the relative location.
	/// </summary>
	public static string GetUIAtlasLocation(String absUiPath)
	{
		string uiName = Util.GetFullUIName (absUiPath);
		return UIOptions.GetUIAtlasLocation_Name (uiName);
	}

	public static string GetUIAtlasLocation_Name(String uiName)
	{
		return Util.GetProjectPath () + "/" + GetRelUIAtlasLocation_Name (uiName);
	}

	public static string GetRelUIAtlasLocation(String absUiPath)
	{
		string uiName = Util.GetFullUIName (absUiPath);
		return UIOptions.GetRelUIAtlasLocation_Name (uiName);
	}

	/// <summary>
	/// With atlases on, a UI that has a ".uix.txt" file in Resources keeps its atlas there. Every
	/// other case uses the base UI folder.
	/// </summary>
	public static string GetRelUIAtlasLocation_Name(String uiName)
	{
		string inResourcesLoc = "Assets/base/Resources/" + uiName;
		string inUiLoc = "Assets/base/UI/" + uiName;
		if (UIOptions.instance.useTextureAtlases)
		{
			if (File.Exists (inResourcesLoc + ".uix.txt"))
			{
				return inResourcesLoc;
			}
			else
			{
				return inUiLoc;
			}
		}
		else
		{
			return inUiLoc;
		}
	}

	public static string GetUITextureLocation(String absUiPath)
	{
		return Util.GetProjectPath() + "/" + GetRelUITextureLocation (absUiPath);
	}

	public static string GetUITextureLocation_Name(String uiName)
	{
		return Util.GetProjectPath() + "/" + GetRelUITextureLocation_Name (uiName);
	}

	/// <summary>
	/// The reverse of the atlas rule: with atlases on, textures always go under the UI folder. Only
	/// without atlases does a ".uix.txt" file in Resources move them there.
	/// </summary>
	public static string GetRelUITextureLocation(String absUiPath)
	{
		string uiName = Util.GetFullUIName (absUiPath);
		string inResourcesLoc = "Assets/base/Resources/" + uiName;
		string inUiLoc = "Assets/base/UI/" + uiName;
		if (UIOptions.instance.useTextureAtlases)
		{
			return inUiLoc;
		}
		else
		{
			if (File.Exists (inResourcesLoc + ".uix.txt"))
			{
				return inResourcesLoc;
			}
			else
			{
				return inUiLoc;
			}
		}
	}

	/// <summary>
	/// Same rule as GetRelUITextureLocation, for a name that is already resolved.
	/// </summary>
	public static string GetRelUITextureLocation_Name(String uiName)
	{
		string inResourcesLoc = "Assets/base/Resources/" + uiName;
		string inUiLoc = "Assets/base/UI/" + uiName;
		if (UIOptions.instance.useTextureAtlases)
		{
			return inUiLoc;
		}
		else
		{
			if (File.Exists (inResourcesLoc + ".uix.txt"))
			{
				return inResourcesLoc;
			}
			else
			{
				return inUiLoc;
			}
		}
	}

	static UIOptions _instance = null;

	/// <summary>
	/// Loaded on first access and cached. If the resource is missing, an in-memory default object
	/// is created and cached instead.
	/// </summary>
	public static UIOptions instance 
	{
		get 
		{
			if (_instance == null)
			{
				_instance = Util.ResourcesLoad (uiOptionsResourceRelLoc, typeof(UIOptions)) as UIOptions;
				if (_instance == null)
				{
					_instance = ScriptableObject.CreateInstance<UIOptions> ();
				}
			}

			return _instance;
		}
	}
}

[Serializable]
public class UIAtlasGroup
{
    public String[] UIs;

    /// <summary>
    /// The names are copied into a new array, so later changes to the caller's array do not reach
    /// the group.
    /// </summary>
    public UIAtlasGroup(params string[] uiNames)
    {
        UIs = (string[])uiNames.Clone();
    }
}

[Serializable]
public class UIFontFaceDesc
{
    public string fontName;
    public string fontFace;
    public bool bold;
    public bool italic;

    //dist field stuff
    public List<int> sizes = new List<int>();
    /// <summary>
    /// Four outline padding values in the order left, right, top, bottom, filled by the full
    /// constructor.
    /// </summary>
    public int[] padding;
    /// <summary>
    /// Default distance-field thresholds form a narrow band around 0.5.
    /// </summary>
    public float distFieldAlphaMin = 0.46f;
    public float distFieldAlphaMax = 0.54f;
    public float distFieldOutlineMin = 0.46f;
    public float distFieldOutlineMax = 0.54f;
    public List<String> referencingUis = new List<String>();
    public bool onlyGenerateUsedCharacters;
    public String additionalCharacters;

    /// <summary>
    /// This and the next constructor leave padding at four zeros and keep the field defaults for
    /// the distance-field values.
    /// </summary>
    public UIFontFaceDesc(string fontFace, string fontName, params int[] sizes)
    {
        this.fontFace = fontFace;
        this.fontName = fontName;
        this.sizes = new List<int>(sizes);
        this.padding = new int[4];
    }

    public UIFontFaceDesc(string fontFace, string fontName, bool bold, bool italic, params int[] sizes)
    {
        this.fontFace = fontFace;
        this.fontName = fontName;
        this.sizes = new List<int>(sizes);
        this.bold = bold;
        this.italic = italic;
        this.padding = new int[4];
    }

    public UIFontFaceDesc(string fontFace, string fontName, bool bold, bool italic, int outlineLeft, int outlineRight, int outlineTop, int outlineBottom, float distFieldAlphaMin, float distFieldAlphaMax, float distFieldOutlineMin, float distFieldOutlineMax, List<string> referencingUis, bool onlyGenerateUsedCharacters, string additionalCharacters, params int[] sizes)
    {
        this.fontFace = fontFace;
        this.fontName = fontName;
        this.sizes = new List<int>(sizes);
        this.bold = bold;
        this.italic = italic;
        this.padding = new int[4];
        this.padding[0] = outlineLeft;
        this.padding[1] = outlineRight;
        this.padding[2] = outlineTop;
        this.padding[3] = outlineBottom;
        
        this.distFieldAlphaMin = distFieldAlphaMin;
        this.distFieldAlphaMax = distFieldAlphaMax;
        this.distFieldOutlineMin = distFieldOutlineMin;
        this.distFieldOutlineMax = distFieldOutlineMax;
        // Both lists are copied, so a clone shares neither referencingUis nor sizes with its
        // source.
        this.referencingUis = new List<string>(referencingUis);
        this.onlyGenerateUsedCharacters = onlyGenerateUsedCharacters;
        this.additionalCharacters = additionalCharacters != null ? string.Copy(additionalCharacters) : null;
    }

    /// <summary>
    /// Clone reads padding entries 0 to 3 by index, so padding must hold at least four values.
    /// </summary>
    public UIFontFaceDesc Clone()
    {
        return new UIFontFaceDesc(fontFace, fontName, bold, italic, padding[0], padding[1], padding[2], padding[3], distFieldAlphaMin, distFieldAlphaMax, distFieldOutlineMin, distFieldOutlineMax, referencingUis, onlyGenerateUsedCharacters, additionalCharacters, sizes.ToArray());
    }
}
