/*
 * Image sprite carrying four border sizes, zero by default. Its Clone casts the mesh-made copy to
 * UIScale9GridSprite, which throws for another type, and marks the copy enabled.
 */
using UnityEngine;

public class UIScale9GridSprite : UIImageSprite
{
    public int borderLeft = 0;
    public int borderRight = 0;
    public int borderTop = 0;
    public int borderBottom = 0;

    public UIScale9GridSprite() : base() { }

    public override UISprite Clone(Transform newParent)
    {
        UIScale9GridSprite sprite = (UIScale9GridSprite)owner.CloneSprite(this, newParent);
        sprite.isEnabled = true;
        return sprite;
    }
}
