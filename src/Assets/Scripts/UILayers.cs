// Template UI groups: indices into UIOptions.templateUIs (e.g. "MenuScreen", "HUD").
public static class UILayers
{
	public const int MenuScreen = 0;
	public const int HUD = 1;
}
