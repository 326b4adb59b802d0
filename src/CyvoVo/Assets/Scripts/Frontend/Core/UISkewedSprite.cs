/*
 * Quad narrowed by per-corner horizontal insets; when offsetUV is false, UVs are inset too.
 */
using UnityEngine;

public class UISkewedSprite : UIImageSprite
{
	public float offsetTopLeft;
	public float offsetTopRight;
	public float offsetBottomLeft;
	public float offsetBottomRight;
	public bool offsetUV;
	public UISkewedSprite()
	{		
	}
}
