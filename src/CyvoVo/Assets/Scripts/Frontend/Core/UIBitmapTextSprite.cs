using UnityEngine;

/// <summary>
/// A text sprite whose quad size follows the laid-out text rather than the rect it was created
/// with.
/// </summary>
public class UIBitmapTextSprite : UIImageSprite
{
	public BitmapText textDesc;

	public string text; //text with potential formatting such as <color=red></color>
	public string plainText; //take formatting out of text
	
	/// <summary>
	/// Clip rectangle relative to the mesh position; UpdateTextSprite turns it into clip limits.
	/// </summary>
	public float relClipLeft;
	public float relClipTop;
	public float relClipWidth;
	public float relClipHeight;
	
	public UIBitmapTextSprite()
	{
		textDesc = new BitmapText();
	}
}
