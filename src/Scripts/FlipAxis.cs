/// <summary>
/// Three plane choices named by axis pairs, plus None valued 3.
/// </summary>
public enum FlipAxis
{
	YZ,
	XZ,
	XY,
	None
}
