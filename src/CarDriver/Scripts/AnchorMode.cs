/// <summary>
/// Twelve anchor choices: four edges, four corners and four axis-centring modes.
/// </summary>
public enum AnchorMode
{
    Top,
    Bottom,
    Left,
    Right,
    TopLeft,
    BottomLeft,
    TopRight,
    BottomRight,
    CenterX,
    CenterY,
	RootCenterX,
	RootCenterY
}
