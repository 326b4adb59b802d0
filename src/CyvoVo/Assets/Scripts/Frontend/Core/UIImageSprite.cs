/*
 * Adds a texture-pixel source rectangle that UISpriteMesh converts into UVs.
 */
using UnityEngine;

public class UIImageSprite : UISprite
{
	public Rect texCoords;

	public UIImageSprite()
	{
	}
}
