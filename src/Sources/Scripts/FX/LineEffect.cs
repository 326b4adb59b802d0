using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Settings of a zig-zag line effect (lightning, tracer) with its sound; FXScaler_LineEffect scales them.
/// </summary>
public class LineEffect : MonoBehaviour
{
	public List<Vector3> fixedPoints = new List<Vector3>();

	public float lineStartWidth = 1.0f;
	public float lineEndWidth = 1.0f;
	public Color lineStartColor = Color.white;
	public Color lineEndColor = Color.white;

	public int numZigs;
	public float minZigScale;
	public float maxZigScale;
	public float minZigAmp;
	public float maxZigAmp;
	public float minTracerLength = 1.0f;
	public float maxTracerLength = 1.0f;

	public float lineVolume = 1.0f;
	public float minPitch = 1.0f;
	public float maxPitch = 1.0f;
	public float minDistance = 5.0f;
	public float maxDistance = 50.0f;
}
