/*
 * Central store of UI colours and fonts, set on one scene component and read through static
 * helpers that go through the shared instance. GetColor maps a colour enum to one of the colour
 * fields, and the GetUIColorCode overloads turn a colour into an inline hex tag. The font lookups
 * parse the names of the fonts in otherFonts into parallel family-name and size arrays, then pick
 * the closest size in the requested family. When no family matches, they fall back to the fixed
 * font8–font48 ladder and report a scale factor for the size difference. The GetStyle helpers
 * build a new GUIStyle from the chosen font, and SetGUIColor and ResetGUIColor tint GUI.color.
 */
using System;
using UnityEngine;

public class GUIStandards : MonoBehaviour {
	public bool debug;
	/// <summary>
	/// Most palette colours start as white, and the grays and red start as their Unity built-ins,
	/// until they are set on the component. GetColor returns these values unchanged.
	/// </summary>
	public Color blue = Color.white;
	public Color blueAdditive = Color.white;
	public Color blueDark = Color.white;
	public Color blueLight = Color.white;
	public Color blueGreen = Color.white;
	public Color blueRare = Color.white;
	public Color gold = Color.white;
	public Color goldDark = Color.white;
	public Color goldLight = Color.white;
	public Color gray = Color.gray;
	public Color grayLight = Color.gray;
	public Color grayDark = Color.gray;
	public Color grayAdditive = Color.gray;
	public Color green = Color.white;
	public Color greenBright = Color.white;
	public Color greenLight = Color.white;
	public Color magenta = Color.white;
	public Color orange = Color.white;
	public Color orangeAdditive = Color.white;
	public Color orangeRed = Color.white;
	public Color purple = Color.white;
	public Color red = Color.red;
	public Color redDark = Color.white;
	public Color redLight = Color.white;
	public Color yellow = Color.white;
	/// <summary>
	/// Fills the 1x1 unityBlueTexture created in Awake.
	/// </summary>
	public Color unityBlue = new Color( 0.24f, 0.376f, 0.568f );
	
	/// <summary>
	/// These UI_ colours have no initializer, so they stay at the Color default of transparent
	/// black (0,0,0,0) unless set on the component.
	/// </summary>
	public Color UI_GoldMedal_Text;
	public Color UI_SilverMedal_Text;
	public Color UI_BronzeMedal_Text;
	
	public Color UI_TrickTracker_Rotation;
	public Color UI_TrickTracker_TrickName;
	public Color UI_TrickTracker_Flip;
	public Color UI_TrickTracker_Twist;
	public Color UI_TrickTracker_ComboScore;
	public Color UI_TrickTracker_Multiplier;
	
	public Color UI_ColdCash;
	public Color UI_MedalPoints;
	
	public Color UI_DialogBody_Text;
	public Color UI_ShellInfoPanel_Text;
	
	public Color uiShellChatSystemMessage = Color.white;
	public Color uiShellChatUserName = Color.white;
	public Color uiShellChatLocalMessage = Color.white;
	public Color uiShellChatForeignMessage = Color.white;
	public Color uiShellTeamPvP01 = Color.white;
	public Color uiShellTeamPvP01Alt = Color.white;
	public Color uiShellTeamPvP02 = Color.white;
	public Color uiShellTeamPvP02Alt = Color.white;
	public Color uiShellPvPGenericMessage = Color.white;
	public Color uiShellTeamHumanity = Color.white;
	public Color uiShellTeamHumanityAlt = Color.white;
	public Color uiShellTipUserName = Color.white;
	public Color uiShellTipContent = Color.white;
	public Color uiShellItemHeading = Color.white;
	public Color uiShellItemDetail = Color.white;
	public Color uiShellItemBody = Color.white;
	public Color uiShellShieldHit = Color.white;
	public Color uiShellHPHit = Color.white;
	public Font font8;
	public Font font9;
	public Font font10;
	public Font font11;
	public Font font12;
	public Font font14;
	public Font font15;
	public Font font16;
	public Font font18;
	public Font font20;
	public Font font24;
	public Font font30;
	public Font font36;
	public Font font48;
	/// <summary>
	/// Each name must end in decimal digits giving the point size, optionally followed by a '#'
	/// suffix, because the size is read with int.Parse. For example, "Title24#SDF" becomes family
	/// "title" at size 24.
	/// </summary>
	public Font[] otherFonts;
	
	public Texture2D unityBlueTexture;
	public Texture2D whiteTexture;
	
	public const string BitmapFontsResourcesRelLoc = "BitmapFonts";
	public const string BitmapFontsProjectRelLoc = "Assets/base/Resources/BitmapFonts",
	                    BitmapFontsProjectRelLoc2 = "Assets/base/UI/BitmapFonts";
	public const string UIFolderParentResourcesRelLoc = "";
	public const string UIFolderProjectRelLoc = "Assets/base/Resources/UI";
	public const string UIFolderParentProjectRelLoc = "Assets/base/Resources";
	public const string UIFolderProjectRelLoc2 = "Assets/base/UI/UI";
	public const string UIFolderParentProjectRelLoc2 = "Assets/base/UI";
	public const string UIExportFolderProjectRelLoc = "Assets/base/UI/ExportedUI";
	public const string UIUnusedTexProjectRelLoc = "Assets/base/UI/Unused";
	public const string UITextureOverlaysResRelLoc = "TextureOverlays";
	public const string UIDistanceFieldFontDataSuffix = "_SDF";
	public const string UIDistanceFieldFontTexSuffix = "_SDFTex";
	public const int distanceFieldFontSize = 192;
	public const int distanceFieldScale = 4;
	public const int distanceFieldSpread = 20;
	
	/// <summary>
	/// This one tolerance serves two purposes. A font counts as fitting a requested size if it is
	/// at most 0.05 larger. No scaling is reported if the chosen size is within 0.05 of the
	/// request.
	/// </summary>
	private const float FONT_SIZE_EPSILON = 0.05f;
	
	/// <summary>
	/// These arrays run parallel to otherFonts after it is sorted: index i holds the lowercased
	/// family name and parsed size of otherFonts[i].
	/// </summary>
	internal string[] fontNames;
	internal int[] fontSizes;
	/// <summary>
	/// While this is false, both font lookups re-sort otherFonts and rebuild fontNames and
	/// fontSizes on every call.
	/// </summary>
	private bool fontSorted = false;
	
	private static string _defaultFontName;
	/// <summary>
	/// Takes font8's name up to its first '8' and lowercases it, so "Body8" gives "body", and
	/// caches the result for all later calls. A request for this family skips the otherFonts search
	/// and goes straight to the size ladder.
	/// </summary>
	private static String defaultFontName
	{
		get {
			if (String.IsNullOrEmpty(_defaultFontName))
			{
				_defaultFontName = instance.font8.name.Split(new char[] { '8' })[0].ToLower();
			}
			
			return _defaultFontName;
		}
	}
	
	
	
	public static GUIStandards instance
	{
	    get { return Singleton<GUIStandards>.instance; }
	}
	
	
	
	// Use this for initialization
	public void Awake () {
		// Replaces any textures assigned on the component with new 1x1 solid-colour textures, one
		// for unityBlue and one for white.
		unityBlueTexture = new Texture2D(1, 1);
        unityBlueTexture.name = "GUI Standards unityBlueTexture";
		unityBlueTexture.SetPixel(0, 0, unityBlue);
		// Apply(false, true) uploads the pixel without mipmaps and then drops the CPU-side copy,
		// so the texture can no longer be read or changed with SetPixel.
		unityBlueTexture.Apply(false, true);
		
		whiteTexture = new Texture2D(1, 1);
        whiteTexture.name = "GUI Standards whiteTexture";
		whiteTexture.SetPixel(0, 0, Color.white);
		whiteTexture.Apply(false, true);
	}
	
	void Start ()
	{
		if (instance == null)
		{
			Util.DebugLog("?");
		}
	}

	
	/// <summary>
	/// The Unity bool check also treats a destroyed instance as missing. In that case, and for
	/// White, the method returns white before touching any field. Enum values with no case below
	/// also fall through to white.
	/// </summary>
	public static Color GetColor(GUIStandardColors color)
	{
		Color defaultColor = Color.white;
		
		if (!instance || color == GUIStandardColors.White)
		{
			return defaultColor;
		}
		
		GUIStandards inst = instance;
		
		switch (color)
		{
			case GUIStandardColors.UI_GoldMedal_Text:				return inst.UI_GoldMedal_Text;
			case GUIStandardColors.UI_SilverMedal_Text:				return inst.UI_SilverMedal_Text;
			case GUIStandardColors.UI_BronzeMedal_Text:				return inst.UI_BronzeMedal_Text;
			
			// The Spin enum value reads the field named UI_TrickTracker_Rotation. The two names
			// differ, so keep them paired when renaming either one.
			case GUIStandardColors.UI_TrickTracker_Spin:			return inst.UI_TrickTracker_Rotation;
			case GUIStandardColors.UI_TrickTracker_TrickName:		return inst.UI_TrickTracker_TrickName;
			case GUIStandardColors.UI_TrickTracker_Flip:			return inst.UI_TrickTracker_Flip;
			case GUIStandardColors.UI_TrickTracker_Twist:			return inst.UI_TrickTracker_Twist;
			case GUIStandardColors.UI_TrickTracker_ComboScore:		return inst.UI_TrickTracker_ComboScore;
			case GUIStandardColors.UI_TrickTracker_Multiplier:		return inst.UI_TrickTracker_Multiplier;
			
			case GUIStandardColors.UI_ColdCash:						return inst.UI_ColdCash;
			case GUIStandardColors.UI_MedalPoints:					return inst.UI_MedalPoints;
			
			case GUIStandardColors.UI_DialogBody_Text:				return inst.UI_DialogBody_Text;
			case GUIStandardColors.UI_ShellInfoPanel_Text:			return inst.UI_ShellInfoPanel_Text;

			case GUIStandardColors.UIShellChatSystemMessage:		return inst.uiShellChatSystemMessage;
			case GUIStandardColors.UIShellChatUserName:				return inst.uiShellChatUserName;
			case GUIStandardColors.UIShellChatLocalMessage:			return inst.uiShellChatLocalMessage;
			case GUIStandardColors.UIShellChatForeignMessage:		return inst.uiShellChatForeignMessage;
			case GUIStandardColors.UIShellPvPGenericMessage:		return inst.uiShellPvPGenericMessage;
			case GUIStandardColors.UIShellTipUserName:				return inst.uiShellTipUserName;
			case GUIStandardColors.UIShellTipContent:				return inst.uiShellTipContent;
			case GUIStandardColors.UIShellItemHeading:				return inst.uiShellItemHeading;
			case GUIStandardColors.UIShellItemDetail:				return inst.uiShellItemDetail;
			case GUIStandardColors.UIShellItemBody:					return inst.uiShellItemBody;
			case GUIStandardColors.UIShellShieldHit:				return inst.uiShellShieldHit;
			case GUIStandardColors.UIShellHPHit:					return inst.uiShellHPHit;
			
			case GUIStandardColors.UIShellTeamPvP01:				return inst.uiShellTeamPvP01;
			case GUIStandardColors.UIShellTeamPvP01Alt:				return inst.uiShellTeamPvP01Alt;
			case GUIStandardColors.UIShellTeamPvP02:				return inst.uiShellTeamPvP02;
			case GUIStandardColors.UIShellTeamPvP02Alt:				return inst.uiShellTeamPvP02Alt;
			case GUIStandardColors.UIShellTeamHumanity:				return inst.uiShellTeamHumanity;
			case GUIStandardColors.UIShellTeamHumanityAlt:			return inst.uiShellTeamHumanityAlt;
			
			// Black is fixed in code and has no field on the component.
			case GUIStandardColors.Black: 							return Color.black;
			
			case GUIStandardColors.BlueDark: 						return inst.blueDark;
			case GUIStandardColors.BlueLight: 						return inst.blueLight;
			case GUIStandardColors.Blue: 							return inst.blue;
			case GUIStandardColors.BlueAdditive:					return inst.blueAdditive;
			case GUIStandardColors.BlueGreen:						return inst.blueGreen;
			case GUIStandardColors.BlueRare:						return inst.blueRare;
			
			case GUIStandardColors.Gray: 							return inst.gray;
			case GUIStandardColors.GrayLight: 						return inst.grayLight;
			case GUIStandardColors.GrayDark: 						return inst.grayDark;
			case GUIStandardColors.GrayAdditive:					return inst.grayAdditive;
			
			case GUIStandardColors.Green: 							return inst.green;
			case GUIStandardColors.GreenBright:						return inst.greenBright;
			case GUIStandardColors.GreenLight: 						return inst.greenLight;
			
			case GUIStandardColors.Gold: 							return inst.gold;
			case GUIStandardColors.GoldDark: 						return inst.goldDark;
			case GUIStandardColors.GoldLight: 						return inst.goldLight;
			
			case GUIStandardColors.Magenta: 						return inst.magenta;
			
			case GUIStandardColors.Orange: 							return inst.orange;
			case GUIStandardColors.OrangeAdditive: 					return inst.orangeAdditive;
			case GUIStandardColors.OrangeRed: 						return inst.orangeRed;
			
			case GUIStandardColors.Purple: 							return inst.purple;
			
			case GUIStandardColors.Red: 							return inst.red;
			case GUIStandardColors.RedDark: 						return inst.redDark;
			case GUIStandardColors.RedLight: 						return inst.redLight;
			
			case GUIStandardColors.Yellow: 							return inst.yellow;
			
			default:												return defaultColor;
		}
			
	}
	
	/// <summary>
	/// All overloads end in the int version. Float components are scaled by 255 and truncated on
	/// the way, and alpha is never part of the code.
	/// </summary>
	public static string GetUIColorCode(GUIStandardColors stdColor)
	{
		Color color = GetColor(stdColor);
		return GetUIColorCode(color);
	}
	
	public static string GetUIColorCode(Color color)
	{
		return GetUIColorCode(color.r, color.g, color.b);
	}
	
	/// <summary>
	/// An array with fewer than three elements yields the white code "&lt;#ffffff&gt;". Otherwise
	/// each element is truncated to int as-is, without multiplying by 255, so these values are
	/// taken as 0–255 components.
	/// </summary>
	public static string GetUIColorCode(float[] color)
	{
		if (color.Length < 3) return GetUIColorCode(Color.white);
		return GetUIColorCode((int)color[0], (int)color[1], (int)color[2]);
	}
	
	/// <summary>
	/// Truncation rounds down. For example, Color(1, 0.5, 0) gives r=255, g=127 (from 127.5) and
	/// b=0.
	/// </summary>
	public static string GetUIColorCode(float rf, float gf, float bf)
	{
		int r = (int)(rf * 255.0f);
		int g = (int)(gf * 255.0f);
		int b = (int)(bf * 255.0f);
		
		return GetUIColorCode(r, g, b);
	}
	
	/// <summary>
	/// Each component is written as two lowercase hex digits, so (255, 127, 0) produces
	/// "&lt;#ff7f00&gt;".
	/// </summary>
	public static string GetUIColorCode(int r, int g, int b)
	{
		return "<#" + r.ToString("x2") + g.ToString("x2") + b.ToString("x2") + ">";
	}
	
	/// <summary>
	/// This marker carries the enum's numeric value rather than RGB. Enum value 5, for example,
	/// becomes "{5}", and GetEndColorCode returns the matching "{X}" marker.
	/// </summary>
	public static string GetColorCode(GUIStandardColors color)
	{
		return "{" + (int)color + "}";
	}
	
	public static string GetEndColorCode()
	{
		return "{X}";
	}
	
	/// <summary>
	/// Returns null when there is no instance or the enum value has no case. A font field that was
	/// never assigned also comes back null.
	/// </summary>
	public static Font GetFont(GUIStandardFonts font)
	{
		Font defaultFont = null;
		
		if (!instance)
		{
			return defaultFont;
		}
		
		GUIStandards inst = instance;
		
		switch (font)
		{
			case GUIStandardFonts.Font8:			return inst.font8;
			case GUIStandardFonts.Font9:			return inst.font9;
			case GUIStandardFonts.Font10:			return inst.font10;
			case GUIStandardFonts.Font11:			return inst.font11;
			case GUIStandardFonts.Font12:			return inst.font12;
			case GUIStandardFonts.Font14:			return inst.font14;
			case GUIStandardFonts.Font15:			return inst.font15;
			case GUIStandardFonts.Font16:			return inst.font16;
			case GUIStandardFonts.Font18:			return inst.font18;
			case GUIStandardFonts.Font20:			return inst.font20;
			case GUIStandardFonts.Font24:			return inst.font24;
			case GUIStandardFonts.Font30:			return inst.font30;
			case GUIStandardFonts.Font36:			return inst.font36;
			case GUIStandardFonts.Font48:			return inst.font48;
			default:								return defaultFont;
		}
	}
	
	/// <summary>
	/// Orders fonts by name length first, then by name. Within one family the prefix is identical,
	/// so a shorter name has fewer size digits. Names of equal length then compare digit by digit,
	/// which leaves each family in ascending size order: "Title9" comes before "Title12", which
	/// comes before "Title24". The selection loops below depend on this order.
	/// </summary>
	private static int SortFont(Font a, Font b)
	{
		int lengthCompare = a.name.Length.CompareTo(b.name.Length);
		return lengthCompare != 0 ? lengthCompare : String.Compare(a.name, b.name);
	}

	private static int SortBitmapFont(TextAsset a, TextAsset b)
	{
		return String.Compare(a.name, b.name);
	}

	private static int SortBitmapFontTexture(Texture2D a, Texture2D b)
	{
		return String.Compare(a.name, b.name);
	}

	/// <summary>
	/// Returns the font whose size best fits the request, and sets scale to requested size / chosen
	/// size. Without an instance it returns null with scale 1.
	/// </summary>
	public static Font GetFont(string fontName, float size, out float scale)
	{
		scale = 1.0f;
		
		if (!instance)
		{
			return null;
		}
				
		GUIStandards inst = instance;
		
		if (!inst.fontSorted)
		{
			Array.Sort(inst.otherFonts, SortFont);
			inst.fontSizes = new int[inst.otherFonts.Length];
			inst.fontNames = new string[inst.otherFonts.Length];

			for (int i = 0; i < inst.otherFonts.Length; i++)
			{
				string name = inst.otherFonts[i].name;
				
				// special case "Avalon#SDF"
				int hashIdx = name.LastIndexOf('#');
				if (hashIdx != -1)
				{
					name = name.Substring(0, hashIdx);
				}
				
				// Walks back over trailing digits but never consumes index 0. For "Title24",
				// digitsIdx stops at 'e', giving family "title" and size 24.
				int digitsIdx = name.Length - 1;
				while ((digitsIdx > 0) && char.IsDigit(name, digitsIdx))
				{
					digitsIdx--;
				}
				
				inst.fontNames[i] = name.Substring(0, digitsIdx + 1).ToLower();
				inst.fontSizes[i] = int.Parse(name.Substring(digitsIdx + 1));
				
				
			}
		}

		int outSize = 11;

		Font font = null;
			
		string fname = fontName.ToLower();
		if (fname != defaultFontName)
		{
			for (int i = 0; i < inst.otherFonts.Length; i++)
			{
				if (inst.fontNames[i] == fname)
				{
					// Because sizes ascend within a family, the first match is the smallest size,
					// and each later match replaces it only while it still fits within epsilon.
					// With sizes 12, 18 and 24, a request for 20 ends on 18. A request for 10
					// keeps 12, because nothing smaller exists.
					if (font == null)
					{
					    font = inst.otherFonts[i];
						outSize = inst.fontSizes[i];
						
						if (inst.debug) 
						    Util.DebugLog("1 using " + inst.fontNames[i] + " at " + inst.fontSizes[i]);
						
					}
					else if (size - inst.fontSizes[i] >= -FONT_SIZE_EPSILON)
					{
						if (inst.debug) 
						    Util.DebugLog("using " + inst.fontNames[i] + " at " + inst.fontSizes[i]);
						font = inst.otherFonts[i];
						outSize = inst.fontSizes[i];
					}
				}
			}
		}
		
		// Picks the smallest ladder size at or above the request, so 13 picks font14. Anything
		// above 48 uses font48 and is left to scaling.
		if (font == null)
		{
			if (fname != defaultFontName)
			{
				Util.DebugLog("font (" + fname + ") not found in otherfonts, using default.");
			}
			
			if (size <= 8)
			{
			    outSize = 8;
				font = inst.font8;
			}
			else if (size <= 9)
			{
				outSize = 9;
				font = inst.font9;
			}
			else if (size <= 10)
			{
				outSize = 10;
				font = inst.font10;
			}
			else if (size <= 11)
			{
				outSize = 11;
				font = inst.font11;
			}
			else if (size <= 12)
			{
				outSize = 12;
				font = inst.font12;
			}
			else if (size <= 14)
			{
				outSize = 14;
				font = inst.font14;
			}
			else if (size <= 15)
			{
				outSize = 15;
				font = inst.font15;
			}
			else if (size <= 16)
			{
				outSize = 16;
				font = inst.font16;
			}
			else if (size <= 18)
			{
				outSize = 18;
				font = inst.font18;
			}
			else if (size <= 20)
			{
				outSize = 20;
				font = inst.font20;
			}
			else if (size <= 24)
			{
				outSize = 24;
				font = inst.font24;
			}
			else if (size <= 30)
			{
				outSize = 30;
				font = inst.font30;
			}
			else if (size <= 36)
			{
				outSize = 36;
				font = inst.font36;
			}
			else if (size <= 48)
			{
				outSize = 48;
				font = inst.font48;
			}
			else
			{
				outSize = 48;
				font = inst.font48;
			}
		}
		
		// For example, a request of 13 served by font14 gives a scale of 13/14 ≈ 0.93. A request
		// of 20.03 served by 20 keeps a scale of 1.
		if (Mathf.Abs(size - outSize) > FONT_SIZE_EPSILON)
		{
			scale = size / outSize;
		}
		
		return font;
	}
	
	/// <summary>
	/// Uses the same parse and selection as GetFont(string, float, out float) but returns a font
	/// name instead of a Font. When the lookup fails for lack of an instance, fontLocation stays
	/// null and scale stays 1.
	/// </summary>
	public static void GetBitmapFontName(string fontName, float size, out string fontLocation, out float scale)
	{
		fontLocation = null;
		scale = 1.0f;
		
		if (!instance)
		{
			Util.DebugLog("no gui standards found, failed to find font -- this will probably break stuff with the GUI System. Have fun with that.");
			return;
		}
		
		GUIStandards inst = instance;
		
		if (!inst.fontSorted)
		{
			Array.Sort(inst.otherFonts, SortFont);
			inst.fontSizes = new int[inst.otherFonts.Length];
			inst.fontNames = new string[inst.otherFonts.Length];
			
			for (int i = 0; i < inst.otherFonts.Length; i++)
			{
				string name = inst.otherFonts[i].name;
				
				// special case "Avalon#SDF"
				int hashIdx = name.LastIndexOf('#');
				if (hashIdx != -1)
				{
					name = name.Substring(0, hashIdx);
				}
				
				int digitsIdx = name.Length - 1;
				while ((digitsIdx > 0) && char.IsDigit(name, digitsIdx))
				{
					digitsIdx--;
				}
				
				inst.fontNames[i] = name.Substring(0, digitsIdx + 1).ToLower();
				inst.fontSizes[i] = int.Parse(name.Substring(digitsIdx + 1));
			}
		}
		
		int outSize = 11;
		string font = null;
		
		string fname = fontName.ToLower();
		
		if (fname != defaultFontName)
		{
			int foundIdx = -1;
			for (int i = 0; i < inst.otherFonts.Length; i++)
			{
				if (inst.fontNames[i] == fname)
				{
					if (foundIdx == -1)
					{
						foundIdx = i;
					}
					else if (size - inst.fontSizes[i] >= -FONT_SIZE_EPSILON)
					{
						foundIdx = i;
					}
				}
			}
			if (foundIdx != -1)
			{
				// The name is rebuilt from the parsed parts. It is therefore lowercase and has no
				// '#' suffix: "Title24#SDF" comes back as "title24".
				font = inst.fontNames[foundIdx] + inst.fontSizes[foundIdx];
				outSize = inst.fontSizes[foundIdx];
			}
		}
		
		if (font == null)
		{
			// The ladder path returns the asset's own name unchanged, so its case and any suffix
			// are kept, unlike the family-match path above.
			if (size <= 8)
			{
				font = inst.font8.name;
				outSize = 8;
			}
			else if (size <= 9)
			{
				font = inst.font9.name;
				outSize = 9;
			}
			else if (size <= 10)
			{
				font = inst.font10.name;
				outSize = 10;
			}
			else if (size <= 11)
			{
				font = inst.font11.name;
				outSize = 11;
			}
			else if (size <= 12)
			{
				font = inst.font12.name;
				outSize = 12;
			}
			else if (size <= 14)
			{
				font = inst.font14.name;
				outSize = 14;
			}
			else if (size <= 15)
			{
				font = inst.font15.name;
				outSize = 15;
			}
			else if (size <= 16)
			{
				font = inst.font16.name;
				outSize = 16;
			}
			else if (size <= 18)
			{
				font = inst.font18.name;
				outSize = 18;
			}
			else if (size <= 20)
			{
				font = inst.font20.name;
				outSize = 20;
			}
			else if (size <= 24)
			{
				font = inst.font24.name;
				outSize = 24;
			}
			else if (size <= 30)
			{
				font = inst.font30.name;
				outSize = 30;
			}
			else if (size <= 36)
			{
				font = inst.font36.name;
				outSize = 36;
			}
			else if (size <= 48)
			{
				font = inst.font48.name;
				outSize = 48;
			}
			else
			{
				font = inst.font48.name;
				outSize = 48;
			}
		}
		
		fontLocation = font;
		
		if (Mathf.Abs(size - outSize) > FONT_SIZE_EPSILON)
		{
			scale = size / outSize;
		}
	}
	
	
	/// <summary>
	/// Each wrapper gets a fresh style from GetStyle and changes only that instance, so setting
	/// wordWrap or alignment never affects styles held by other callers.
	/// </summary>
	public static GUIStyle GetWordWrappedStyle(string fontName, int size, TextAnchor alignment)
	{
		GUIStyle style = GetStyle(fontName, size, alignment);
		style.wordWrap = true;
		return style;
	}
	
	public static GUIStyle GetWordWrappedStyle(GUIStandardFonts font, TextAnchor alignment)
	{
		GUIStyle style = GetStyle(font, alignment);
		style.wordWrap = true;
		return style;
	}
	
	public static GUIStyle GetWordWrappedStyle(string fontName, int size)
	{
		GUIStyle style = GetStyle(fontName, size);
		style.wordWrap = true;
		return style;
	}
	
	public static GUIStyle GetWordWrappedStyle(GUIStandardFonts font)
	{
		GUIStyle style = GetStyle(font);
		style.wordWrap = true;
		return style;
	}
	
	public static GUIStyle GetStyle(GUIStandardFonts font, TextAnchor alignment)
	{
		GUIStyle style = GetStyle(font);
		style.alignment = alignment;
		return style;
	}
	
	public static GUIStyle GetStyle(string fontName, int size, TextAnchor alignment) 
	{
		GUIStyle style = GetStyle(fontName, size);
		style.alignment = alignment;
		return style;
	}
	
	/// <summary>
	/// Only the chosen font is used, and the scale from GetFont is dropped. The style therefore
	/// renders at the font's own size, for example 14 when 13 was asked for.
	/// </summary>
	public static GUIStyle GetStyle(string fontName, int size)
	{
		float scale = 0.0f;
		Font font = GetFont(fontName, size, out scale);
		return GetStyle(font);
	}
	
	public static GUIStyle GetStyle(GUIStandardFonts font)
	{
		Font actualFont = GetFont(font);
		return GetStyle(actualFont);
	}
		
	/// <summary>
	/// Builds a new GUIStyle on every call with white text centred in its rect. A null font leaves
	/// the style's default font in place.
	/// </summary>
	public static GUIStyle GetStyle(Font font)
	{	
		GUIStyle default12 = new GUIStyle();
		if (font != null) default12.font = font;
		default12.normal.textColor = Color.white;
		default12.alignment = TextAnchor.MiddleCenter;
		return default12;
	}

	public static void ResetGUIColor ()
	{
		GUI.color = Color.white;
	}
	
	/// <summary>
	/// GUI.color tints every GUI call that follows. The alpha passed in replaces the palette
	/// colour's alpha, and ResetGUIColor restores plain white.
	/// </summary>
	public static void SetGUIColor (GUIStandardColors color, float alpha)
	{
		Color c = GetColor(color);
		c.a = alpha;
		GUI.color = c;
	}
	
	public static void SetGUIColor (GUIStandardColors color)
	{
		SetGUIColor(color, 1.0f);
	}
	
	
}
