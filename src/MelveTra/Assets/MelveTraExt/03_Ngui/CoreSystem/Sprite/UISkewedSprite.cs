/// <summary>
/// Image sprite with four corner offsets and a UV flag. SetOffset and SetOffsetUV store their
/// values and then forward them to the owner mesh. SetOffset receives the offsets as top-left,
/// bottom-left, top-right, bottom-right but passes them on as top-left, top-right, bottom-left,
/// bottom-right.
/// </summary>
public class UISkewedSprite : UIImageSprite
{
    public float offsetTopLeft = 0;
    public float offsetTopRight = 0;
    public float offsetBottomLeft = 0;
    public float offsetBottomRight = 0;
    public bool offsetUV = false;

    public UISkewedSprite() : base() { }

    public void SetOffset(float offsetTopLeft, float offsetBottomLeft, float offsetTopRight, float offsetBottomRight, bool offsetUV)
    {
        this.offsetTopLeft = offsetTopLeft;
        this.offsetTopRight = offsetTopRight;
        this.offsetBottomLeft = offsetBottomLeft;
        this.offsetBottomRight = offsetBottomRight;
        this.offsetUV = offsetUV;

        owner.SetOffset(offsetTopLeft, offsetTopRight, offsetBottomLeft, offsetBottomRight, offsetUV);
    }

    public void SetOffsetUV(bool offsetUV)
    {
        this.offsetUV = offsetUV;
        owner.SetOffsetUV(offsetUV);
    }
}
