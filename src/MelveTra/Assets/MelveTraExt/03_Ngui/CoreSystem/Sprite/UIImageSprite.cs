/*
 * Base 2D sprite that stores texture coordinates, color and an enabled flag, and delegates the
 * drawing work to a UISpriteMesh referenced by owner. Enable, ApplyTransform and SetDepth skip the
 * mesh call when the value already matches, while the other setters forward unconditionally.
 * MakeSkewed turns this sprite into a UISkewedSprite that works on the same mesh.
 */
using UnityEngine;

/// <summary>
/// the 2D sprite class
/// </summary>
public class UIImageSprite : UISprite
{
    public UISpriteMesh owner = null;

    public Rect texCoords;

    public Color color;

    public bool isEnabled = true;

    public UIImageSprite() { }

    public override void Enable(bool enable)
    {
        if (isEnabled == enable) return;
        owner.Enable(enable);
    }

    public override void Update(string text) { }

    public override void SetTexCoords(Rect texCoords)
    {
        owner.SetTexCoords(texCoords);
    }

    public override void SetScreenCoords(Rect screenCoords)
    {
        owner.SetScreenCoords(screenCoords);
    }

    public override void SetPosition(float x, float y)
    {
        owner.SetPosition(x, y);
    }

    public Rect GetWorldBounds()
    {
        return owner.GetWorldBounds();
    }

    public override Vector2 GetScreenPosition()
    {
        // Takes x and y of the owner transform and lowers y by the sprite height, so position (10,
        // 50) with height 20 gives (10, 30).
        Vector2 ret = owner.transform.position;
        ret.y -= spriteSize.y;
        return ret;
    }

    public void SetTexture(Texture2D texture, bool isFont, bool usesMainCamera)
    {
        owner.SetTexture(texture, isFont, usesMainCamera);
    }

    public override void SetBarLimits(float start, float end)
    {
        owner.SetBarLimits(start, end);
    }

    public override void ClipSprite(float topPos, float botPos, float leftPos, float rightPos, bool ignoreHorizontal)
    {
        owner.ClipSprite(topPos, botPos, leftPos, rightPos, ignoreHorizontal);
    }

    public override void ApplyTransform(Matrix4x4 transformMatrix)
    {
        if (this.transformMatrix == transformMatrix) return;
        owner.ApplyTransform(transformMatrix);
    }

    public override void SetAlpha(float alpha)
    {
        owner.SetAlpha(alpha);    
    }

    public override void SetDepth(float depth)
    {
        if (this.depth == depth) return;
        owner.SetDepth(depth);
    }

    public override void SetColor(Color color)
    {
        owner.SetColor(color);
    }

    internal void SetRot(int rot)
    {
        owner.SetRot(rot);
    }

    public void UpdateBounds()
    {
        owner.UpdateBounds();
    }

    public override UISprite Clone(Transform newParent)
    {
        // The cast throws if the mesh returns a sprite that is not a UIImageSprite. The copy is
        // then marked enabled.
        UIImageSprite sprite = (UIImageSprite)owner.CloneSprite(this, newParent);
        sprite.isEnabled = true;
        return sprite;
    }

    public override void Destroy()
    {
        // The null check makes a second call a no-op.
        if (owner != null)
        {
            owner.Destroy();
            owner = null;
        }
    }

    public UISkewedSprite MakeSkewed(float offsetTopLeft, float offsetBottomLeft, float offsetTopRight, float offsetBottomRight, bool offsetUV)
    {
        // The new skewed sprite shares this sprite's mesh and gets copies of its size, texture
        // coordinates, enabled flag, color and depth.
        UISkewedSprite skewedSprite = new UISkewedSprite();
        skewedSprite.owner = owner;

        skewedSprite.spriteSize = spriteSize;
        skewedSprite.texCoords = texCoords;
        skewedSprite.isEnabled = isEnabled;
        skewedSprite.color = color;
        skewedSprite.depth = depth;

        // Hands the new sprite to the mesh before SetOffset, because SetOffset forwards the
        // offsets to that same mesh.
        owner.ReplaceSprite(skewedSprite);

        skewedSprite.SetOffset(offsetTopLeft, offsetBottomLeft, offsetTopRight, offsetBottomRight, offsetUV);

        return skewedSprite;
    }
}
