/*
 * Presents bitmap text as a sprite by forwarding almost every call to owner, while this class
 * holds the text, clip and size fields and a BitmapText description. Enable, Update,
 * ApplyTransform and SetDepth compare against values held here and skip the forward when nothing
 * changed. GetCenter works out an anchor offset from textDesc alone. Destroy clears owner and
 * textDesc, so later calls that reach either one throw a NullReferenceException.
 */
using UnityEngine;

/// <summary>
/// Bitmap text sprite class
/// </summary>
public class UIBitmapTextSprite : UIImageSprite
{
    public string originalFontName;
    public string text = null;
    public string plainText = null;
    public float originalWidth = 0f;
    public float originalHeight = 0f;
    public float relClipLeft = 0f;
    public float relClipTop = 0f;
    public float relClipWidth = 0f;
    public float relClipHeight = 0f;

    /// <summary>
    /// Supplies the width, height, anchor and font read by GetCenter, and the current width or
    /// height that SetMaxWidth and SetMaxHeight keep unchanged.
    /// </summary>
    public BitmapText textDesc = new BitmapText();

    public UIBitmapTextSprite() : base() { }

    public override void Enable(bool enable)
    {
        // Returns early when already in the requested state, so owner only sees real changes.
        if (isEnabled == enable) return;
        owner.Enable(enable);
    }

    public override void Update(string text)
    {
        // Forwards only when the text differs from the stored value; this method does not assign
        // the field itself.
        if (this.text != text)
            owner.SetText(text);
    }

    public override Vector2 GetCenter()
    {
        // A positive width selects an offset by anchor; any other anchor, including middle and
        // lower ones, falls to the default (0, 0).
        if (textDesc.width > 0)
        {
            switch (textDesc.anchor)
            {
                case TextAnchor.UpperLeft:
                default:
                    return new Vector2(0f, 0f);
                case TextAnchor.UpperCenter:
                    // With width 100, height 20 and capToBaselineHeight 14, this gives (-50, -10 +
                    // 14) = (-50, 4).
                    return new Vector2(-textDesc.width / 2f, -textDesc.height / 2f + textDesc.font.capToBaselineHeight);
                case TextAnchor.UpperRight:
                    // With the same numbers, this gives (-100, 4): the full width moves left.
                    return new Vector2(-textDesc.width / 1f, -textDesc.height / 2f + textDesc.font.capToBaselineHeight);
            }
        }
        else
        {
            // When width is zero or negative, the anchor is ignored and only the cap-to-baseline
            // height moves the text up.
            return new Vector2(0f, -textDesc.font.capToBaselineHeight);
        }
    }

    public void SetAlign(TextAlignment align)
    {
        owner.SetAlign(align);
    }

    public void SetAnchor(TextAnchor anchor)
    {
        owner.SetAnchor(anchor);
    }

    public void SetHorizontalScroll(bool enabled, float clipLeft, float clipTop, float clipWidth, float clipHeight)
    {
        owner.SetHorizontalScroll(enabled, clipLeft, clipTop, clipWidth, clipHeight);
    }

    public void SetNumPrefixChars(int numPrefixChars)
    {
        owner.SetNumPrefixChars(numPrefixChars);
    }

    public void SetMaxWidth(float maxWidth)
    {
        // Passes the current height so that only the width limit changes.
        owner.SetMaxExtents(maxWidth, textDesc.height);
    }

    public void SetMaxHeight(float maxHeight)
    {
        // Passes the current width so that only the height limit changes.
        owner.SetMaxExtents(textDesc.width, maxHeight);
    }

    public void SetMaxExtents(float maxWidth, float maxHeight)
    {
        owner.SetMaxExtents(maxWidth, maxHeight);
    }

    public void EnableWrapThenScale(bool enable)
    {
        owner.EnableWrapThenScale(enable);
    }

    public void SetTransform(float[] mat)
    {
        owner.SetTransform(mat);
    }

    public override void SetPosition(float x, float y)
    {
        owner.SetPosition(x, y);
    }

    public override void SetBarLimits(float start, float end)
    {
        // not in use for 2d bitmaptext
    }

    public override void ClipSprite(float topPos, float botPos, float leftPos, float rightPos, bool ignoreHorizontal)
    {
        owner.ClipSprite(topPos, botPos, leftPos, rightPos, ignoreHorizontal);
    }

    public override void ApplyTransform(Matrix4x4 transformMatrix)
    {
        // Skips the forward when the matrix equals the stored transformMatrix.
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

    public override void SetScreenCoords(Rect screenCoords)
    {
        owner.SetScreenCoords(screenCoords);
    }

    public override void SetTexCoords(Rect texCoords)
    {
        owner.SetTexCoords(texCoords);
    }

    public override void SetColor(Color color)
    {
        owner.SetColor(color);
    }

    public override UISprite Clone(Transform newParent)
    {
        // The clone comes from owner, and the cast assumes owner returns an image sprite.
        UIImageSprite sprite = (UIImageSprite)owner.CloneSprite(this, newParent);
        // The clone is enabled whatever the state of this sprite.
        sprite.isEnabled = true;
        return sprite;
    }

    public void SetCharacterVisibility(int start, int count, bool visible)
    {
        owner.SetCharacterVisibility(start, count, visible);
    }

    public Rect[] GetSelectionRectangles(int start, int end)
    {
        return owner.GetSelectionRectangles(start, end);
    }

    public int GetCharacterAtCoords(Vector2 coords)
    {
        return owner.GetCharacterAtCoords(coords);
    }

    public int GetSpaceBetweenCharsAtCoords(Vector2 coords, int ignoreCharStart, int ignoreCharLength)
    {
        return owner.GetSpaceBetweenCharsAtCoords(coords, ignoreCharStart, ignoreCharLength);
    }

    public void SetTextScrollStartIndex(int charIndex, bool startFromRight)
    {
        owner.SetTextScrollStartIndex(charIndex, startFromRight);
    }

    public UiCharClippedSide IsCharClipped(int charIndex)
    {
        return owner.IsCharClipped(charIndex);
    }

    public override void Destroy()
    {
        // Owner is destroyed before both references are dropped.
        owner.Destroy();
        owner = null;
        textDesc = null;
    }
}
