/*
 * Turns stored bitmap font assets into runtime font descriptions that text layout can query per
 * character. BitmapFontParser.LoadFont reads the serialized glyph records of a BitmapFontData and
 * builds a BitmapFontDesc keyed by character. Each glyph's pixel rectangle is divided down to a UV
 * rectangle for its page texture, and its kerning pairs are copied into structs. BitmapFontManager
 * caches loaded textures, data assets, built fonts (by asset name) and generated control textures
 * (by size) in static dictionaries, and no shown code removes entries from them. With distance
 * field fonts enabled, missing control textures are filled in before parsing, and a texture scale
 * of 4 is passed.
 */
using UnityEngine;
using System.Collections.Generic;

public class BitmapFontData : ScriptableObject
{
    public int baseLine;
    public int lineSpacing;
    public int fontSize;
    public string fontFace;
    public int[] padding;
    public int numPages;
    /// <summary>
    /// One record per glyph. Their order becomes the order of BitmapFontDesc.characters.
    /// </summary>
    public SerializableBitmapCharInfo[] charInfos;
}

[System.Serializable]
public class SerializableBitmapCharInfo
{
    /// <summary>
    /// Stored as an int and cast to char by the parser.
    /// </summary>
    public int Character;
    /// <summary>
    /// Pixel rectangle on the page. The parser divides it by texScale and by the texture size to
    /// get UVs.
    /// </summary>
    public Rect Region;
    public int XOffset;
    public int YOffset;
    public int XAdvance;
    /// <summary>
    /// A font page index, not a texture index. The parser maps it through pageToTextureMapping.
    /// </summary>
    public int Page;
    public SerializableKerningPair[] KerningPairs;
}

[System.Serializable]
public class SerializableKerningPair
{
    public int LeftChar;
    public int RightChar;
    public int Amount;

    /// <summary>
    /// The char arguments widen to the int fields.
    /// </summary>
    public SerializableKerningPair(char leftChar, char rightChar, int amount)
    {
        LeftChar = leftChar;
        RightChar = rightChar;
        Amount = amount;
    }
}

public class BitmapFontDesc
{
    public string fontFace;
    public int fontSize;
    public Texture2D[] textures;
    public Texture2D[] controlTextures;
    public int baseLine;
    public int lineSpacing;
    /// <summary>
    /// The parser always passes a value, either the baseline or a value derived from 'A'. So this
    /// default of 0 only holds for code that writes the field directly.
    /// </summary>
    public int capToBaselineHeight = 0;
    public int[] padding;
    /// <summary>
    /// 1 for plain fonts and 4 for the distance field path. GetOffsets multiplies by it to undo the
    /// parser's division.
    /// </summary>
    public float texScale;
    public int numPages;
    public char[] characters;
    /// <summary>
    /// The constructor replaces this empty dictionary with the parser's one.
    /// </summary>
    public Dictionary<char, BitmapCharInfo> charInfos = new Dictionary<char, BitmapCharInfo>();

    public BitmapFontDesc(string fontFace, int fontSize, Texture2D[] fontTextures, 
        Texture2D[] controlTextures, char[] characters, Dictionary<char, BitmapCharInfo> charInfos, int baseLine, 
        int lineSpacing, int[] padding, int capToBaselineHeight, float texScale, int numPages)
    {
        this.fontFace = fontFace;
        this.fontSize = fontSize;
        this.textures = fontTextures;
        this.controlTextures = controlTextures;
        this.characters = characters;
        this.charInfos = charInfos;
        this.baseLine = baseLine;
        this.lineSpacing = lineSpacing;
        this.padding = padding;
        this.capToBaselineHeight = capToBaselineHeight;
        this.texScale = texScale;
        this.numPages = numPages;
    }

    public bool HasCharacter(char character)
    {
        return charInfos.ContainsKey(character);
    }

    public Rect GetUVRegion(char character)
    {
        BitmapCharInfo charInfo;
        if (charInfos.TryGetValue(character, out charInfo))
        {
            return charInfo.UVRegion;
        }
        // A missing character gives an empty rect, which looks the same as a zero-sized glyph. Use
        // HasCharacter to tell them apart.
        return new Rect(0, 0, 0, 0);
    }

    public Rect GetRegion(char character)
    {
        BitmapCharInfo charInfo;
        if (charInfos.TryGetValue(character, out charInfo))
        {
            return charInfo.Region;
        }
        return new Rect(0, 0, 0, 0);
    }

    public BitmapCharInfo GetCharInfo(char character)
    {
        BitmapCharInfo charInfo;
        if (charInfos.TryGetValue(character, out charInfo))
        {
            return charInfo;
        }
        // Unlike the Rect getters, a missing character gives null here.
        return null;
    }

    public void GetOffsets(char character, out int xOffset, out int yOffset, out int xAdvance)
    {
        BitmapCharInfo charInfo;
        if (charInfos.TryGetValue(character, out charInfo))
        {
            xOffset = charInfo.XOffset;
            // UV height times texScale times texture height recovers the glyph's pixel height,
            // truncated to an int. Page already holds a texture index, so it indexes textures
            // directly. Example: Region.height 40, texScale 4 and texture height 512 give UV
            // height 0.01953125, and 0.01953125*4*512 = 40. With baseLine 50 and YOffset 5,
            // yOffset = 50 - (40 + 5) = 5.
            yOffset = baseLine
                        - ((int)(charInfo.UVRegion.height * texScale * textures[charInfo.Page].height) + charInfo.YOffset);

            xAdvance = charInfo.XAdvance;
        }
        else
        {
            xOffset = 0;
            yOffset = 0;
            xAdvance = 0;
        }
    }

    public int GetCharacterCount()
    {
        return characters.Length;
    }

    /// <summary>
    /// Looks up the left character's pairs and scans them linearly. The first pair whose RightChar
    /// matches wins, and the result is 0 when the character or the pair is absent.
    /// </summary>
    public int GetKerningAmount(char leftChar, char rightChar)
    {
        BitmapCharInfo charInfo;
        if (charInfos.TryGetValue(leftChar, out charInfo))
        {
            if (charInfo.KerningPairs != null)
            {
                for (int i = 0; i < charInfo.KerningPairs.Length; i++)
                {
                    if (charInfo.KerningPairs[i].RightChar == rightChar)
                    {
                        return charInfo.KerningPairs[i].Amount;
                    }
                }
            }
        }

        return 0;
    }
}

/// <summary>
/// Runtime glyph. Unlike the serialized record, Page here is already a texture index.
/// </summary>
public class BitmapCharInfo
{
    public char            Character;
    public Rect UVRegion;
    public Rect Region;
    public int             XOffset;
    public int             YOffset;
    public int             XAdvance;
    public int             Page;
    public KerningPair[]   KerningPairs;
}

public struct KerningPair
{
    public char LeftChar;
    public char RightChar;
    public int  Amount;

    public KerningPair(char leftChar, char rightChar, int amount)
    {
        LeftChar = leftChar;
        RightChar = rightChar;
        Amount = amount;
    }
}

public class BitmapFontManager : MonoBehaviour
{

    /// <summary>
    /// Wraps the generic Singleton. Only the BitmapFontData overload of GetFont needs an instance,
    /// because every other member is static.
    /// </summary>
    public static BitmapFontManager instance
    {
        get
        {
            return Singleton<BitmapFontManager>.instance;
        }
    }

    /// <summary>
    /// Keyed by asset name, so two font assets with the same name share one entry.
    /// </summary>
    private static Dictionary<string, BitmapFontDesc> loadedFonts = new Dictionary<string, BitmapFontDesc>();
    private static Dictionary<string, Texture2D> loadedFontTextures = new Dictionary<string, Texture2D>();
    private static Dictionary<Vector2, Texture2D> controlTextures = new Dictionary<Vector2, Texture2D>();
    private static Dictionary<string, BitmapFontData> loadedFontData = new Dictionary<string, BitmapFontData>();

    public static Texture2D GetFontTexture( string path )
    {
        if ( !loadedFontTextures.ContainsKey( path ) )
        {
            // The result is stored even when it is null, so a failed load is not retried on later
            // calls.
            loadedFontTextures[path] = Util.ResourcesLoad( path, typeof( Texture2D ) ) as Texture2D;
        }
        return loadedFontTextures[path];
    }

    public static BitmapFontData GetFontData(string path)
    {
        if (!loadedFontData.ContainsKey(path))
        {
            loadedFontData[path] = Util.ResourcesLoad(path, typeof(BitmapFontData)) as BitmapFontData;
        }
        return loadedFontData[path];
    }

    /// <summary>
    /// Only returns a font already cached under the TextAsset's name. Otherwise it logs an error
    /// and returns null without parsing anything.
    /// </summary>
    public static BitmapFontDesc GetFont( TextAsset fontXml, Texture2D[] fontTextures, Texture2D[] controlTextures, int[] pageToTextureMapping )
    {
        bool usingSDF = UIOptions.instance.useDistanceFieldFonts;

        if ( loadedFonts.ContainsKey( fontXml.name ) )
        {
            return loadedFonts[fontXml.name];
        }

        // runtime loading from xml is not available in 2.2 code

        Util.DebugLogError( "loading xml font at runtime " + fontXml.name + " when this feature is disabled" );
        return null;
    }

    public BitmapFontDesc GetFont( BitmapFontData fontData, Texture2D[] fontTextures, Texture2D[] controlTextures, int[] pageToTextureMapping)
    {
        bool usingSDF = UIOptions.instance.useDistanceFieldFonts;

        // On a cache hit the texture arguments are ignored, so the textures passed on the first
        // call win.
        if (loadedFonts.ContainsKey(fontData.name))
        {
            return loadedFonts[fontData.name];
        }

        BitmapFontDesc font;
        if ( usingSDF )
        {
            if ( controlTextures == null )
            {
                // A null array is replaced with one slot per font texture, so every page can get a
                // generated control texture.
                controlTextures = new Texture2D[fontTextures.Length];
            }
            for ( int i = 0; i < controlTextures.Length; i++ )
            {
                if ( controlTextures[i] == null )
                {
                    // This should only be the case on old fonts, that have been modded recently.
                    Util.DebugLogWarning( "Creating font control texture at runtime. This is deprecated. Please recreate all fonts to generate control texture assets." );
                    // If the font texture is null, its control slot stays null.
                    if ( fontTextures[i] != null )
                    {
                        // Pages of the same size share one cached control texture.
                        controlTextures[i] = GetControlTexture( fontTextures[i].width, fontTextures[i].height );
                    }
                }
            }
            // The 4 becomes texScale. Region coordinates are divided by it when UVs are built, and
            // GetOffsets multiplies by it again.
            font = BitmapFontParser.LoadFont( fontData, fontTextures, controlTextures, 4, pageToTextureMapping );
        }
        else
        {
            font = BitmapFontParser.LoadFont( fontData, fontTextures, pageToTextureMapping );
        }
        // The ContainsKey check above prevents Add from throwing on a duplicate name.
        loadedFonts.Add(fontData.name, font);

        return font;
    }

    public static Texture2D GetControlTexture( int width, int height )
    {
        foreach ( KeyValuePair<Vector2, Texture2D> kvp in controlTextures )
        {
            // Scans the cache instead of doing a keyed lookup. The int sizes are compared against
            // the float components of the Vector2 key.
            if ( kvp.Key.x == width && kvp.Key.y == height )
            {
                return kvp.Value;
            }
        }
        Texture2D newTexture = CreateControlTexture( width, height );
        Vector2 hash = new Vector2( width, height );
        controlTextures.Add( hash, newTexture );
        return newTexture;
    }

    public static Texture2D CreateControlTexture( int width, int height )
    {
        // Alpha8 texture with a full mip chain. Mip level 0 is filled opaque below, and every
        // smaller level is filled transparent.
        Texture2D newTex = new Texture2D( width, height, TextureFormat.Alpha8, true );
        newTex.name = "Control Texture " + width + " " + height;
        Color opaque = new Color( 1f, 1f, 1f, 1f );
        Color transparent = new Color( 0f, 0f, 0f, 0f );
        Color[] pixels = new Color[width * height];
        for ( int i = 0; i < pixels.Length; i++ )
        {
            pixels[i] = opaque;
        }
        newTex.SetPixels( pixels, 0 );
        for ( int j = 1; j < newTex.mipmapCount; j++ )
        {
            // Each level halves the size, with a floor of 1. Example: for 256x128, j=1 gives
            // 128x64, and j=8 gives 1x1 because height 0 is clamped to 1.
            int mipWidth = Mathf.Max( 1, (int)( width / Mathf.Pow( 2, j ) ) );
            int mipHeight = Mathf.Max( 1, (int)( height / Mathf.Pow( 2, j ) ) );
            pixels = new Color[mipWidth * mipHeight];
            for ( int i = 0; i < pixels.Length; i++ )
            {
                pixels[i] = transparent;
            }
            newTex.SetPixels( pixels, j );
        }

        // Passing false keeps Unity from regenerating the mips from level 0, which would overwrite
        // the transparent levels written above.
        newTex.Apply( false );
        newTex.filterMode = FilterMode.Trilinear;
        return newTex;
    }
}

public static class BitmapFontParser
{

	/// <summary>
	/// Plain path with no control textures and a texScale of 1, so UVs are the region divided only
	/// by the texture size.
	/// </summary>
	public static BitmapFontDesc LoadFont( BitmapFontData fontData, Texture2D[] fontTextures, int[] pageToTextureMapping )
	{
		return LoadFont( fontData, fontTextures, null, 1, pageToTextureMapping );
	}

	public static BitmapFontDesc LoadFont( BitmapFontData fontData, Texture2D[] fontTextures, Texture2D[] controlTextures, int texScale, int[] pageToTextureMapping )
	{
		int baseline = fontData.baseLine;
		int lineSpacing = fontData.lineSpacing;
		int numPages = fontData.numPages;
		int fontSize = fontData.fontSize;
		string fontFace = fontData.fontFace;
		int[] padding = fontData.padding;

        char[] characters = new char[fontData.charInfos.Length];
        
        Dictionary<char, BitmapCharInfo> charInfos = new Dictionary<char, BitmapCharInfo>();

		// Stays equal to the baseline if the font has no 'A' glyph.
		int capToBaselineHeight = baseline;

		for ( int i = 0; i < fontData.charInfos.Length; ++i )
		{
			int id = fontData.charInfos[i].Character;

			char character = ( char ) id;
			characters[i] = character;

		    Rect region = fontData.charInfos[i].Region;
		    // Every Page value must be a valid index into pageToTextureMapping, and the mapped
		    // value must be valid in fontTextures. Otherwise indexing throws.
		    int textureIndex = pageToTextureMapping[fontData.charInfos[i].Page];

		    // Example: region x 64 and width 32, with texScale 1 and texture width 256, give UV x
		    // 0.25 and width 0.125.
		    Rect UVRegion = new Rect( region.x / texScale / fontTextures[textureIndex].width,
		         region.y / texScale / fontTextures[textureIndex].height,
		         region.width / texScale / fontTextures[textureIndex].width,
		         region.height / texScale / fontTextures[textureIndex].height );

			BitmapCharInfo charInfo = new BitmapCharInfo();
			charInfo.UVRegion = UVRegion;
			charInfo.Region = region;
			charInfo.Character = character;
			charInfo.XOffset = fontData.charInfos[i].XOffset;
			charInfo.YOffset = fontData.charInfos[i].YOffset;
			charInfo.XAdvance = fontData.charInfos[i].XAdvance;
			charInfo.Page = textureIndex;

			if ( character == 'A' )
			{
			    int actualRegionHeight = (int) charInfo.Region.height;
			    // This simplifies to baseline - YOffset. For example, baseline 40 and YOffset 10
			    // give 30.
			    capToBaselineHeight = actualRegionHeight + baseline - ( actualRegionHeight + charInfo.YOffset );
			}

            if (fontData.charInfos[i].KerningPairs != null)
            {
                charInfo.KerningPairs = new KerningPair[fontData.charInfos[i].KerningPairs.Length];
                for (int j = 0; j < fontData.charInfos[i].KerningPairs.Length; j++)
                {
                    SerializableKerningPair pair = fontData.charInfos[i].KerningPairs[j];
                    charInfo.KerningPairs[j] = new KerningPair((char)pair.LeftChar, (char)pair.RightChar, pair.Amount);
                }
            }

            // Dictionary.Add throws if two records yield the same char.
            charInfos.Add(character, charInfo);
		}

		BitmapFontDesc font = new BitmapFontDesc( fontFace, fontSize, fontTextures, controlTextures, characters, charInfos, baseline, lineSpacing, padding, capToBaselineHeight, texScale, numPages );

		return font;
	}
}
