/// <summary>
/// Fourteen font sizes indexed 0 to 13; the values are indices, not point sizes.
/// </summary>
public enum GUIStandardFonts
{
	Font8 = 0,
	Font9,
	Font10,
	Font11,
	Font12,
	Font14,
	Font15,
	Font16,
	Font18,
	Font20,
	Font24,
	Font30,
	Font36,
	Font48,
}
