// Layer flags beyond UIElement's own LAYER_ constants (which end at 2048).
public static class UIelementLayerFlags
{
	public const int manualScrollHandling = 4096;
}
