/*
 * Draws the same ring-buffer trail in a single mesh with one material, taking one slice per sample
 * with no spline smoothing. There is no lightmap UV, tangent or Terrain split. LateUpdate takes a
 * sample once the skater has moved more than minDistanceBetweenSegments while ShouldDrawTrail is
 * true. It then calls AddSegment, or first AddEmptySegment if drawing was paused. AddSegment
 * writes the slice and quad, recomputes distance-based UVs and fade alpha, and uploads the mesh
 * with a fixed bounds box. Start must allocate the arrays before Clear or AddSegment is used.
 */
using UnityEngine;

public class SnowTrailRendererIPhone : MonoBehaviour
{
	public Transform pointToTrackTopLeft;
	public Transform pointToTrackTopRight;
	public Transform pointToTrackBotLeft;
	public Transform pointToTrackBotRight;
	public Transform pointCenter;

	public int maximumTrailLength = 10;
	public float minDistanceBetweenSegments = 0.5f;
	public float uvDensity = 4.0f;
	public float trailStartBlendLength = 0.2f;
	public float trailEndBlendLength = 1.0f;

	/// <summary>
	/// Assigned directly on the component instead of being looked up by name.
	/// </summary>
	public Material normalObjectMaterial;

	Skater skater;

	GameObject trailDecalGO;
	MeshRenderer renderer;
	MeshFilter filter;
	Mesh mesh;

	Vector3[] vertices;
	float[] vertLength;
	Vector2[] uvs;
	Color[] colors;
	int[] triangles;

	int maximumTrailSegments;
	/// <summary>
	/// currentSegment is the next slot to write; numActiveSegments counts filled slots, capped at
	/// maximumTrailSegments.
	/// </summary>
	int currentSegment;
	int numActiveSegments;

	Vector3[] currentPoints = new Vector3[4];
	float[] currentPointsProj = new float[4];
	/// <summary>
	/// Set while ShouldDrawTrail is false, so the next sample starts with an empty segment.
	/// </summary>
	bool disabledLastFrame = false;
	Vector3 prevPosition = Vector3.zero;

	/// <summary>
	/// Hides the trail by giving the mesh all-zero triangles and resetting the ring buffer.
	/// </summary>
	public void Clear()
	{
		for( int i = 0; i < triangles.Length; ++i )
		{
			triangles[i] = 0;
		}

		mesh.triangles = triangles;

		currentSegment = 0;
		numActiveSegments = 0;
		disabledLastFrame = false;
		prevPosition = Vector3.zero;
	}

	void OnDestroy()
	{
		if( trailDecalGO != null )
		{
			Destroy( trailDecalGO );
		}
	}

	void Start()
	{
		if(SystemIdentifier.IsLowMemoryDevice() || SystemIdentifier.IsLowEndGraphicsDevice())
		{
			enabled = false;
			return;
		}
		if( minDistanceBetweenSegments <= 0.0f )
		{
			Util.DebugLogError("Snowtrail ERROR - Minimum segment distance must be higher than zero.");
			minDistanceBetweenSegments = 0.1f;
		}

		skater = GetComponent<Skater>();

		trailDecalGO = new GameObject("TrailDecal");
		renderer = trailDecalGO.AddComponent<MeshRenderer>();
		filter = trailDecalGO.AddComponent<MeshFilter>();
		mesh = new Mesh();
		mesh.name = "TrailMesh";

		// Example: length 10 and distance 0.5 give 20 slots, 40 vertices and 120 triangle indices.
		maximumTrailSegments = Mathf.CeilToInt( maximumTrailLength / minDistanceBetweenSegments );
		vertices = new Vector3[maximumTrailSegments * 2];
		vertLength = new float[maximumTrailSegments];
		uvs = new Vector2[vertices.Length];
		colors = new Color[vertices.Length];
		triangles = new int[Mathf.Max( maximumTrailSegments * 6, 0 )];

		renderer.sharedMaterial = normalObjectMaterial;

		filter.sharedMesh = mesh;
	}

	void LateUpdate()
	{
		if(SystemIdentifier.IsLowMemoryDevice() || SystemIdentifier.IsLowEndGraphicsDevice())
		{
			enabled = false;
			return;
		}
		if( skater.bTeleportedLastFrame && skater.ready )
		{
			Clear();
			return;
		}

		Vector3 position = transform.position;
		// prevPosition only moves when a sample is taken, so direction spans the whole distance
		// since the last one.
		Vector3 direction = (position - prevPosition).normalized;

		bool createGeometry = false;

		// The first sample after Clear is always taken; later ones only after moving farther than
		// the minimum distance.
		if( numActiveSegments > 0 )
		{
			float distanceToPrev = (prevPosition - position).magnitude;
			if( distanceToPrev > minDistanceBetweenSegments )
			{
				createGeometry = true;
				prevPosition = position;
			}
		}
		else
		{
			createGeometry = true;
			prevPosition = position;
		}

		if( createGeometry )
		{
			// Here we check the lowest ray and the right one to calculate the width projecting
			// onto the vertical direction of the skater.
			if( skater.ShouldDrawTrail() )
			{
				Vector3 center = pointCenter.position;
				currentPoints[0] = pointToTrackTopLeft.position - center;
				currentPoints[1] = pointToTrackTopRight.position - center;
				currentPoints[2] = pointToTrackBotLeft.position - center;
				currentPoints[3] = pointToTrackBotRight.position - center;

				Vector3 normal = skater.board.GetGroundNormal();
				// widthDir lies across the board, perpendicular to both travel and the ground
				// normal.
				Vector3 widthDir = Vector3.Cross(direction, normal).normalized;

				for( int i = 0; i < 4; ++i )
				{
					currentPointsProj[i] = Vector3.Dot(currentPoints[i], widthDir);
				}

				System.Array.Sort( currentPointsProj );

				// Half the spread of the four points across the width axis.
				float width = (currentPointsProj[3] - currentPointsProj[0]) * 0.5f;

				for( int i = 0; i < 4; ++i )
				{
					currentPointsProj[i] = Vector3.Dot(currentPoints[i], direction);
				}
				System.Array.Sort( currentPointsProj );
				// After sorting, index 3 is the frontmost tracked point along the travel
				// direction.
				center = center + direction * currentPointsProj[3];

				Vector3 left = center + widthDir * width;
				Vector3 right = center - widthDir * width;

				// The empty segment anchors the next quad at the new position, leaving a gap
				// behind.
				if( disabledLastFrame )
				{
					AddEmptySegment(left, right);
					disabledLastFrame = false;
				}

				AddSegment(left, right);
			}
			else
			{
				disabledLastFrame = true;
			}
		}
	}

	/// <summary>
	/// Writes one slice at currentSegment, adds its quad if there is a previous slice, then
	/// rebuilds UVs and alpha and uploads the mesh.
	/// </summary>
	void AddSegment( Vector3 posA, Vector3 posB )
	{
		if(skater.fakey)
		{
			Vector3 swap = posA;
			posA = posB;
			posB = swap;
		}

		int segment = currentSegment % maximumTrailSegments;
		int arrayIndexA = segment*2;
		int arrayIndexB = segment*6;
		// Example with 20 slots: slot 0 has previous slot 19 and next slot 1.
		int lastSegmentA = segment == 0 ? maximumTrailSegments-1 : segment-1;
		int nextSegmentA = (segment+1) % maximumTrailSegments;
		int lastSliceIndexA = lastSegmentA*2;
		vertices[arrayIndexA] = posA;
		vertices[arrayIndexA + 1] = posB;

		// The first slice after Clear gets no quad and no length.
		if( numActiveSegments > 0 )
		{
			Vector3 avgPosLast = (vertices[lastSliceIndexA+1] + vertices[lastSliceIndexA])*0.5f;
			Vector3 avgPos = (vertices[arrayIndexA+1] + vertices[arrayIndexA])*0.5f;
			vertLength[nextSegmentA] = (avgPos-avgPosLast).magnitude;

			Vector3 widthDir = vertices[lastSliceIndexA+1] - vertices[lastSliceIndexA];
			Vector3 tanDir = vertices[arrayIndexA] - vertices[lastSliceIndexA];
			Vector3 normal = Vector3.Cross(widthDir, tanDir);
			// The winding is reversed when the quad's face normal would point downward.
			bool flip = Vector3.Dot(normal, Vector3.up) < 0;

			if( !flip )
			{
				triangles[arrayIndexB] = lastSliceIndexA;
				triangles[arrayIndexB + 1] = lastSliceIndexA + 1;
				triangles[arrayIndexB + 2] = arrayIndexA;
				triangles[arrayIndexB + 3] = arrayIndexA + 1;
				triangles[arrayIndexB + 4] = arrayIndexA;
				triangles[arrayIndexB + 5] = lastSliceIndexA + 1;
			}
			else
			{
				triangles[arrayIndexB] = lastSliceIndexA + 1;
				triangles[arrayIndexB + 1] = lastSliceIndexA;
				triangles[arrayIndexB + 2] = arrayIndexA;
				triangles[arrayIndexB + 3] = arrayIndexA;
				triangles[arrayIndexB + 4] = arrayIndexA + 1;
				triangles[arrayIndexB + 5] = lastSliceIndexA + 1;
			}

			// Clears the next slot's quad so the newest slice never joins the oldest once the ring
			// wraps.
			int emptyTriangleIndex = nextSegmentA*6;
			triangles[emptyTriangleIndex] = 0;
			triangles[emptyTriangleIndex + 1] = 0;
			triangles[emptyTriangleIndex + 2] = 0;
			triangles[emptyTriangleIndex + 3] = 0;
			triangles[emptyTriangleIndex + 4] = 0;
			triangles[emptyTriangleIndex + 5] = 0;
		}

		currentSegment = (currentSegment + 1) % maximumTrailSegments;
		numActiveSegments = Mathf.Min( numActiveSegments + 1, maximumTrailSegments);

		// Update UV's
		if( numActiveSegments > 0 )
		{
			float totalDistance = 0.0f;
			int lastSegment = currentSegment % numActiveSegments;
			for( int i = 0; i < numActiveSegments; ++i )
			{
				int j = (lastSegment + i) % numActiveSegments;
				if( i != 0 )
				{
					totalDistance += vertLength[j];
				}
			}

			float total = 0.0f;
			float invDistance = 1.0f / totalDistance;
			float invStart = 1.0f / trailStartBlendLength;
			float invEnd = 1.0f / trailEndBlendLength;
			for( int i = 0; i < numActiveSegments; ++i )
			{
				int lastlast = currentSegment == 0 ? numActiveSegments-1 : currentSegment-1;
				// Walks back from the newest slot, accumulating distance for U and alpha.
				int j = (lastlast - i + numActiveSegments) % numActiveSegments;
				if( i != 0 )
				{
					total += vertLength[j];
				}

				float uvX = total*invDistance;
				uvs[j*2].x = uvX*uvDensity;
				uvs[j*2].y = 0.0f;
				uvs[j*2+1].x = uvX*uvDensity;
				uvs[j*2+1].y = 1.0f;

				// Fades in over trailStartBlendLength from the newest end and out over
				// trailEndBlendLength toward the oldest end.
				float alpha = Mathf.Clamp01( total*invStart ) * Mathf.Clamp01( (totalDistance-total)*invEnd );
				colors[j*2].a = alpha;
				colors[j*2+1].a = alpha;
			}
		}

		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.colors = colors;
		// Bounds are a fixed one-unit box at the skater's position rather than recalculated from
		// the vertices, and normals are not computed.
		mesh.bounds = new Bounds(skater.transform.position, Vector3.one);
	}

	/// <summary>
	/// Writes one slot with no quad and advances. The slot it clears is currentSegment + 1 after
	/// advancing, two past the written slot.
	/// </summary>
	void AddEmptySegment( Vector3 posA, Vector3 posB )
	{
		int segment = currentSegment % maximumTrailSegments;
		int arrayIndexA = segment*2;
		int arrayIndexB = segment*6;
		vertices[arrayIndexA] = posA;
		vertices[arrayIndexA + 1] = posB;

		if( numActiveSegments > 0 )
		{
			triangles[arrayIndexB] = 0;
			triangles[arrayIndexB + 1] = 0;
			triangles[arrayIndexB + 2] = 0;
			triangles[arrayIndexB + 3] = 0;
			triangles[arrayIndexB + 4] = 0;
			triangles[arrayIndexB + 5] = 0;

		}

		currentSegment = (currentSegment + 1) % maximumTrailSegments;
		numActiveSegments = Mathf.Min( numActiveSegments + 1, maximumTrailSegments);

		segment = (currentSegment + 1) % maximumTrailSegments;
		if( numActiveSegments > 0 )
		{
			arrayIndexB = segment*6;
			triangles[arrayIndexB] = 0;
			triangles[arrayIndexB + 1] = 0;
			triangles[arrayIndexB + 2] = 0;
			triangles[arrayIndexB + 3] = 0;
			triangles[arrayIndexB + 4] = 0;
			triangles[arrayIndexB + 5] = 0;

		}
	}
}
