using UnityEngine;

public static class SplineUtility
{
	/// <summary>
	/// Point i of slices on the Catmull-Rom segment from p1 to p2 (p0 and p3 give the tangents).
	/// The slices end on p2: t = (i + 1) / slices, so consecutive segments share no point.
	/// </summary>
	public static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, int i, int slices)
	{
		float t = (float)(i + 1) / slices;
		float t2 = t * t;
		float t3 = t2 * t;
		return 0.5f * (2f * p1
			+ (p2 - p0) * t
			+ (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2
			+ (3f * p1 - p0 - 3f * p2 + p3) * t3);
	}
}
