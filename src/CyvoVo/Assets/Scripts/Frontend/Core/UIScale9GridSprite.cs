/*
 * Nine-slice sprite whose pixel borders keep their size while UISpriteMesh stretches the middle.
 */
using UnityEngine;

public class UIScale9GridSprite : UIImageSprite 
{
    public int borderLeft;
	public int borderRight;
	public int borderTop;
	public int borderBottom;
	
	public UIScale9GridSprite()
	{
	}
}
