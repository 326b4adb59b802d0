// Layer flags that UISystem tests on UIElement.layerFlags: the same bits as UIElement's LAYER_ constants.
public static class L
{
	public const int NoMouseOver = UIElement.LAYER_QUIET;
	public const int DialogOK = UIElement.LAYER_BUTTON_OK;
	public const int DialogCancel = UIElement.LAYER_BUTTON_CANCEL;
}
