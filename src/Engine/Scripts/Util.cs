using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Small helpers the whole game shares: logging, resource and scene lookups, and geometry.
/// </summary>
public static class Util
{
	#region Logging
	public static void DebugLog(object message)
	{
		Debug.Log(message);
	}

	public static void DebugLogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void DebugLogError(object message)
	{
		Debug.LogError(message);
	}
	#endregion

	#region Resources and scene
	public static Object ResourcesLoad(string path)
	{
		return Resources.Load(path);
	}

	public static Object ResourcesLoad(string path, Type type)
	{
		return Resources.Load(path, type);
	}

	/// <summary>
	/// The folder that holds the project's Assets folder.
	/// </summary>
	public static string GetProjectPath()
	{
		return Path.GetDirectoryName(Application.dataPath.TrimEnd('/', '\\')).Replace('\\', '/');
	}

	/// <summary>
	/// The name of a UI (its path below the UI or Resources folder, without extension) from a file path.
	/// </summary>
	public static string GetFullUIName(string absUiPath)
	{
		string name = absUiPath.Replace('\\', '/');
		string[] roots = { "/Assets/base/Resources/", "/Assets/base/UI/", "Assets/base/Resources/", "Assets/base/UI/" };
		for (int i = 0; i < roots.Length; i++)
		{
			int at = name.IndexOf(roots[i]);
			if (at >= 0)
			{
				name = name.Substring(at + roots[i].Length);
				break;
			}
		}
		string[] extensions = { ".uix.txt", ".ui.txt", ".txt" };
		for (int i = 0; i < extensions.Length; i++)
		{
			if (name.EndsWith(extensions[i]))
			{
				return name.Substring(0, name.Length - extensions[i].Length);
			}
		}
		return name;
	}

	public static string GetLoadedLevelName()
	{
		return Application.loadedLevelName;
	}

	public static Object FindExpensivelyObjectOfType(Type type)
	{
		return Object.FindObjectOfType(type);
	}

	/// <summary>
	/// All active objects of the type, in an array of that type (castable to T[]).
	/// </summary>
	public static Object[] FindExpensivelyObjectsOfType(Type type)
	{
		Object[] found = Object.FindObjectsOfType(type);
		if (found.GetType().GetElementType() == type || !typeof(Object).IsAssignableFrom(type))
		{
			return found;
		}
		Object[] typed = (Object[])Array.CreateInstance(type, found.Length);
		Array.Copy(found, typed, found.Length);
		return typed;
	}
	#endregion

	#region Geometry
	/// <summary>
	/// v without its component along n (n need not be unit length).
	/// </summary>
	public static Vector3 ProjectOntoPlane(Vector3 v, Vector3 n)
	{
		float sqr = n.sqrMagnitude;
		if (sqr < 1e-12f)
		{
			return v;
		}
		return v - n * (Vector3.Dot(v, n) / sqr);
	}

	/// <summary>
	/// The same angle in degrees, in (-180, 180].
	/// </summary>
	public static float ClampAngle180(float angle)
	{
		angle %= 360f;
		if (angle > 180f)
		{
			angle -= 360f;
		}
		else if (angle <= -180f)
		{
			angle += 360f;
		}
		return angle;
	}

	/// <summary>
	/// Casts along the segment from -> to.
	/// </summary>
	public static bool Raycast(Vector3 from, Vector3 to, out RaycastHit hit, int layerMask, bool debug)
	{
		Vector3 ray = to - from;
		bool found = Physics.Raycast(from, ray.normalized, out hit, ray.magnitude, layerMask);
		if (debug)
		{
			Debug.DrawLine(from, found ? hit.point : to, found ? Color.red : Color.green);
		}
		return found;
	}

	/// <summary>
	/// The foot of p on segment a-b; false (and Vector3.zero) when it falls outside the segment.
	/// </summary>
	public static bool ProjectPointOnSegment(Vector3 p, Vector3 a, Vector3 b, out Vector3 result)
	{
		return ProjectPointOnSegment(p, a, b, out result, 0f);
	}

	/// <summary>
	/// As above, accepting feet up to extension beyond either end; those are moved onto the segment's end.
	/// </summary>
	public static bool ProjectPointOnSegment(Vector3 p, Vector3 a, Vector3 b, out Vector3 result, float extension)
	{
		Vector3 ab = b - a;
		float length = ab.magnitude;
		if (length < 1e-6f)
		{
			result = Vector3.zero;
			return false;
		}

		float along = Vector3.Dot(p - a, ab) / length;
		if (along < -extension || along > length + extension)
		{
			result = Vector3.zero;
			return false;
		}

		result = a + ab * (Mathf.Clamp(along, 0f, length) / length);
		return true;
	}

	/// <summary>
	/// Where the line through a0-a1 crosses segment b0-b1, seen from above (x and z).
	/// lerp is the position along b (0 at b0, 1 at b1; -1 when the two are parallel); the point keeps b's height.
	/// </summary>
	public static Vector3 IntersectSegments2D(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1, out float lerp)
	{
		float dax = a1.x - a0.x, daz = a1.z - a0.z;
		float dbx = b1.x - b0.x, dbz = b1.z - b0.z;
		float denominator = dax * dbz - daz * dbx;
		if (Mathf.Abs(denominator) < 1e-8f)
		{
			lerp = -1f;
			return b0;
		}

		float wx = b0.x - a0.x, wz = b0.z - a0.z;
		lerp = (wx * daz - wz * dax) / denominator;
		return b0 + (b1 - b0) * lerp;
	}

	private const float BackEaseOvershoot = 1.70158f;

	/// <summary>
	/// Eases t (0..1) along the curve.
	/// </summary>
	public static float Curve(float t, TimeCurve curve)
	{
		switch (curve)
		{
		case TimeCurve.Sin:
			return Mathf.Sin(t * Mathf.PI * 0.5f);
		case TimeCurve.Squared:
			return t * t;
		case TimeCurve.Sqrt:
			return Mathf.Sqrt(Mathf.Max(t, 0f));
		case TimeCurve.BackEase:
			return t * t * ((BackEaseOvershoot + 1f) * t - BackEaseOvershoot);
		default:
			return t;
		}
	}

	/// <summary>
	/// The t at which Curve(t, curve) is y.
	/// </summary>
	public static float CurveInverse(float y, TimeCurve curve)
	{
		switch (curve)
		{
		case TimeCurve.Sin:
			return Mathf.Asin(Mathf.Clamp(y, -1f, 1f)) * 2f / Mathf.PI;
		case TimeCurve.Squared:
			return Mathf.Sqrt(Mathf.Max(y, 0f));
		case TimeCurve.Sqrt:
			return y * y;
		case TimeCurve.BackEase:
			{
				if (y <= 0f)
				{
					return 0f;
				}
				// rising part of the curve: from its dip to t = 1
				float low = 2f * BackEaseOvershoot / (3f * (BackEaseOvershoot + 1f));
				float high = 1f;
				for (int i = 0; i < 24; i++)
				{
					float mid = (low + high) * 0.5f;
					if (Curve(mid, curve) < y)
					{
						low = mid;
					}
					else
					{
						high = mid;
					}
				}
				return (low + high) * 0.5f;
			}
		default:
			return y;
		}
	}
	#endregion

	#region Debug drawing
	public static void DrawCross(Vector3 position, Color color)
	{
		const float size = 0.25f;
		Debug.DrawLine(position - Vector3.right * size, position + Vector3.right * size, color);
		Debug.DrawLine(position - Vector3.up * size, position + Vector3.up * size, color);
		Debug.DrawLine(position - Vector3.forward * size, position + Vector3.forward * size, color);
	}
	#endregion
}
