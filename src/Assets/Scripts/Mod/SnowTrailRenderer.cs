/*
 * Builds a ribbon-shaped trail mesh behind the skater from pairs of left and right edge points,
 * kept in a ring buffer of segment slots. LateUpdate takes a new sample once the skater has moved
 * more than minDistanceBetweenSegments, or when the ground switches between Terrain and other
 * objects. It passes the edge points to AddSegment, or first to AddEmptySegment after a pause in
 * drawing. AddSegment can smooth the points through a Catmull-Rom spline, writes vertices,
 * tangents, lightmap UVs and one quad of triangles per slot, and recomputes distance-based UVs and
 * a fade alpha. It then splits the quads between two meshes, Terrain and non-Terrain, each drawn
 * by its own GameObject and material. Start must run before Clear or AddSegment, because it
 * creates the arrays and meshes.
 */
using UnityEngine;

public class SnowTrailRenderer : MonoBehaviour
{
	public Transform pointToTrackTopLeft;
	public Transform pointToTrackTopRight;
	public Transform pointToTrackBotLeft;
	public Transform pointToTrackBotRight;
	public Transform pointCenter;

	/// <summary>
	/// Together with minDistanceBetweenSegments and smoothAmount, this sets the ring buffer size in
	/// Start. Because it is an int divided by a float, the division is done in floating point.
	/// </summary>
	public int maximumTrailLength = 10;
	public float minDistanceBetweenSegments = 0.5f;
	public float uvDensity = 4.0f;
	/// <summary>
	/// Number of vertex slices written per sample. Values above 1 turn on spline smoothing and also
	/// multiply the buffer size.
	/// </summary>
	public int smoothAmount = 1;
	/// <summary>
	/// World distance, measured back from the newest slice, over which alpha rises from 0 to 1.
	/// trailEndBlendLength does the same toward the oldest slice.
	/// </summary>
	public float trailStartBlendLength = 0.2f;
	public float trailEndBlendLength = 1.0f;

	public bool useRaycast = true;

	// Materials that should be used for the different terrain types
	public string terrainLightmappedMaterialName;
	/// <summary>
	/// Looked up by name through AssetManager in Start.
	/// </summary>
	Material terrainLightmappedMaterial;
	public string normalObjectMaterialName;
	Material normalObjectMaterial;

	Skater skater;

	/// <summary>
	/// Renders the quads flagged as lying on a Terrain, using the terrain's lightmap.
	/// </summary>
	GameObject trailDecalGO_LM;
	MeshRenderer renderer_LM;
	MeshFilter filter_LM;
	Mesh mesh_LM;

	/// <summary>
	/// Renders the quads on any other ground object.
	/// </summary>
	GameObject trailDecalGO;
	MeshRenderer renderer;
	MeshFilter filter;
	Mesh mesh;

	/// <summary>
	/// Two vertices per slot: left edge at index 2*slot, right edge at 2*slot+1.
	/// </summary>
	Vector3[] vertices;
	/// <summary>
	/// Midpoint distance between a slice and the one before it, stored one slot ahead of the slice
	/// that produced it.
	/// </summary>
	float[] vertLength;
	Vector2[] uvs;
	Vector2[] uvs2;
    Color[] colors;
	Vector4[] tangents;
	/// <summary>
	/// Six indices per slot, forming the quad from the previous slice to this one. An all-zero
	/// block is degenerate and draws nothing.
	/// </summary>
	int[] triangles;

	/// <summary>
	/// Per-slot flag that decides which of the two meshes receives the slot's quad.
	/// </summary>
	bool[] onTerrain;

	int maximumTrailSegments;
	/// <summary>
	/// currentSegment is the next slot to write; numActiveSegments counts filled slots, capped at
	/// maximumTrailSegments.
	/// </summary>
	int currentSegment;
	int numActiveSegments;

	// History of the last four vertices to create a spline from for smoothing.
	Vector3[] leftSliceVertices;
	Vector3[] rightSliceVertices;
	/// <summary>
	/// Copies of triangles split by onTerrain: A feeds mesh_LM, B feeds mesh.
	/// </summary>
	int[] trianglesA;
	int[] trianglesB;
	/// <summary>
	/// Number of valid entries in the four-point history, counting up to 4.
	/// </summary>
	int lastFourIndex;
	Vector3[] lastFourVerticesLeft = new Vector3[4];
	Vector3[] lastFourVerticesRight = new Vector3[4];

	/// <summary>
	/// Scratch buffers reused every sample instead of being allocated.
	/// </summary>
	Vector3[] currentPoints = new Vector3[4];
	float[] currentPointsProj = new float[4];
	/// <summary>
	/// Set while ShouldDrawTrail is false, so the next drawn sample starts with an empty segment
	/// and leaves a gap.
	/// </summary>
	bool disabledLastFrame = false;
	Vector3 prevPosition = Vector3.zero;
	bool lastFrameOnTerrain = false;

	/// <summary>
	/// Hides the whole trail by giving both meshes all-zero triangles. Old vertices remain but
	/// nothing references them. Requires Start to have allocated the arrays.
	/// </summary>
	public void Clear()
	{
		for( int i = 0; i < triangles.Length; ++i )
		{
			triangles[i] = 0;
		}

		mesh_LM.triangles = triangles;
		mesh.triangles = triangles;

		currentSegment = 0;
		numActiveSegments = 0;
		lastFourIndex = 0;
		disabledLastFrame = false;
		prevPosition = Vector3.zero;
		lastFrameOnTerrain = false;
	}

	/// <summary>
	/// The decal objects are created at the scene root, not under this object, so they must be
	/// destroyed here explicitly.
	/// </summary>
	void OnDestroy()
	{
		if( trailDecalGO != null )
		{
			Destroy( trailDecalGO );
		}
		if( trailDecalGO_LM != null )
		{
			Destroy( trailDecalGO_LM );
		}
	}

	void Start()
	{
		// On low-end devices the component turns itself off before allocating anything.
		if(SystemIdentifier.IsLowMemoryDevice() || SystemIdentifier.IsLowEndGraphicsDevice())
		{
			enabled = false;
			return;
		}
		terrainLightmappedMaterial = AssetManager.instance.GetMaterial(terrainLightmappedMaterialName);
		normalObjectMaterial = AssetManager.instance.GetMaterial(normalObjectMaterialName);

		// A zero distance would divide by zero when the buffer size is computed below.
		if( minDistanceBetweenSegments <= 0.0f )
		{
			Util.DebugLogError("Snowtrail ERROR - Minimum segment distance must be higher than zero.");
			minDistanceBetweenSegments = 0.1f;
		}

		skater = GetComponent<Skater>();
		// Seeds the terrain state so the first LateUpdate does not see a false ground change.
		if(skater.board.groundObject)
		{
			Terrain terr = skater.board.groundObject.GetComponent( typeof( Terrain ) ) as Terrain;
			if( terr )
			{
				lastFrameOnTerrain = true;
			}
		}

		trailDecalGO_LM = new GameObject("TrailDecal LM");
		renderer_LM = trailDecalGO_LM.AddComponent<MeshRenderer>();
		filter_LM = trailDecalGO_LM.AddComponent<MeshFilter>();
		mesh_LM = new Mesh();
		mesh_LM.name = "TrailMesh";

		trailDecalGO = new GameObject("TrailDecal");
		renderer = trailDecalGO.AddComponent<MeshRenderer>();
		filter = trailDecalGO.AddComponent<MeshFilter>();
		mesh = new Mesh();
		mesh.name = "TrailMesh";

		// Example: length 10, distance 0.5 and smoothAmount 1 give 20 slots, 40 vertices and 120
		// triangle indices.
		maximumTrailSegments = Mathf.CeilToInt( maximumTrailLength / minDistanceBetweenSegments ) * smoothAmount;
		vertices = new Vector3[maximumTrailSegments * 2];
		vertLength = new float[maximumTrailSegments];
		uvs = new Vector2[vertices.Length];
		uvs2 = new Vector2[vertices.Length];
        colors = new Color[vertices.Length];
		tangents = new Vector4[vertices.Length];
		triangles = new int[Mathf.Max( maximumTrailSegments * 6, 0 )];
		trianglesA = new int[triangles.Length];
		trianglesB = new int[triangles.Length];
		onTerrain = new bool[maximumTrailSegments];
		leftSliceVertices = new Vector3[smoothAmount];
		rightSliceVertices = new Vector3[smoothAmount];

		// With a lightmapped material, the non-Terrain renderer uses normalObjectMaterial, or the
		// lightmapped one if that is missing. Without it, both renderers use normalObjectMaterial.
		if( terrainLightmappedMaterial != null )
		{
			renderer_LM.sharedMaterial = terrainLightmappedMaterial;

			if( normalObjectMaterial != null )
			{
				renderer.sharedMaterial = normalObjectMaterial;
			}
			else
			{
				renderer.sharedMaterial = terrainLightmappedMaterial;
			}
		}
		else
		{
			renderer_LM.sharedMaterial = normalObjectMaterial;
			renderer.sharedMaterial = normalObjectMaterial;
		}
		

		// Assigned once; later updates modify these same Mesh objects in place.
		filter_LM.sharedMesh = mesh_LM;
		filter.sharedMesh = mesh;
	}

	void LateUpdate()
	{
		// LateUpdate runs after every Update, so the sample reflects this frame's movement.
		if(SystemIdentifier.IsLowMemoryDevice() || SystemIdentifier.IsLowEndGraphicsDevice())
		{
			enabled = false;
			return;
		}
		// After a teleport, the old trail is wiped so no quad stretches across the jump.
		if( skater.bTeleportedLastFrame && skater.ready )
		{
			Clear();
			return;
		}

		Vector3 position = transform.position;
		// prevPosition only moves when a sample is taken, so direction spans the whole distance
		// since the last sample. Right after Clear, it is measured from the world origin.
		Vector3 direction = (position - prevPosition).normalized;

		bool isOnTerrain = false;
		if(skater.board.groundObject)
		{
		Terrain terr = skater.board.groundObject.GetComponent( typeof( Terrain ) ) as Terrain;
			if( terr )
			{
				isOnTerrain = true;
			}
		}

		bool createGeometry = false;

		// Distance check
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

		// A ground-type change forces a sample even below the minimum distance, so each mesh's
		// quads end at the boundary.
		if( lastFrameOnTerrain != isOnTerrain )
		{
			createGeometry = true;
		}

		if( createGeometry )
		{
			bool validTrailSegment = true;
			Vector3 leftPos = Vector3.zero;
			Vector3 rightPos = Vector3.zero;

			if( useRaycast )
			{
				if( skater.ShouldDrawTrail() )
				{
					// Here we check the lowest ray and the right one to calculate the width projecting
					// onto the vertical direction of the skater.
					Vector3 center = pointCenter.position;
					currentPoints[0] = pointToTrackTopLeft.position - center;
					currentPoints[1] = pointToTrackTopRight.position - center;
					currentPoints[2] = pointToTrackBotLeft.position - center;
					currentPoints[3] = pointToTrackBotRight.position - center;

					Vector3 normal = skater.board.GetGroundNormal();
					// widthDir is perpendicular to both the travel direction and the ground
					// normal, i.e. across the board.
					Vector3 widthDir = Vector3.Cross(direction, normal).normalized;

					for( int i = 0; i < 4; ++i )
					{
						currentPointsProj[i] = Vector3.Dot(currentPoints[i], widthDir);
					}

					System.Array.Sort( currentPointsProj );

					// Half the spread across the width axis. Example: projections -0.3, -0.1, 0.2
					// and 0.3 give (0.3 + 0.3) * 0.5 = 0.3.
					float width = (currentPointsProj[3] - currentPointsProj[0]) * 0.5f;

					for( int i = 0; i < 4; ++i )
					{
						currentPointsProj[i] = Vector3.Dot(currentPoints[i], direction);
					}
					System.Array.Sort( currentPointsProj );
					// After sorting, index 3 is the largest projection along travel, so the center
					// moves to the board's frontmost tracked point.
					center = center + direction * currentPointsProj[3];

					leftPos = center + widthDir * width;
					rightPos = center - widthDir * width;
				}
				else
				{
					validTrailSegment = false;
				}
			}
			else
			{
				// Without raycasting, the top points are used as-is and ShouldDrawTrail is not
				// consulted.
				leftPos = pointToTrackTopLeft.position;
				rightPos = pointToTrackTopRight.position;
			}

			if( validTrailSegment )
			{
				// After a gap, the empty segment anchors the next quad at the new position instead
				// of joining back to the pre-gap slice.
				if( disabledLastFrame )
				{
					AddEmptySegment(leftPos, rightPos, isOnTerrain);
					disabledLastFrame = false;
				}
				else if( lastFrameOnTerrain != isOnTerrain )
				{
					// The extra slice, flagged with the old ground type, closes the old mesh's
					// quad at this position. The following slice at the same points starts the new
					// mesh.
					AddSegment(leftPos, rightPos, lastFrameOnTerrain);
				}

				AddSegment(leftPos, rightPos, isOnTerrain);
			}
			else
			{
				disabledLastFrame = true;
			}
		}

		lastFrameOnTerrain = isOnTerrain;

	}

	/// <summary>
	/// Appends one sample to the ring buffer, then rebuilds UVs, alpha and both meshes' triangles
	/// and uploads them.
	/// </summary>
	void AddSegment( Vector3 posA, Vector3 posB, bool isOnTerrain )
	{
		// Swapping decides which edge takes the even vertex slot. That sets the side that gets V =
		// 0 and the triangle winding test.
		if(skater.fakey)
		{
			Vector3 swap = posA;
			posA = posB;
			posB = swap;
		}

		// Shift old vertices, add a new one to the front
        lastFourVerticesLeft[0] = lastFourVerticesLeft[1];
        lastFourVerticesLeft[1] = lastFourVerticesLeft[2];
        lastFourVerticesLeft[2] = lastFourVerticesLeft[3];
        lastFourVerticesLeft[3] = posA;

        lastFourVerticesRight[0] = lastFourVerticesRight[1];
        lastFourVerticesRight[1] = lastFourVerticesRight[2];
        lastFourVerticesRight[2] = lastFourVerticesRight[3];
        lastFourVerticesRight[3] = posB;

		// Saturates at 4 once the history holds four real samples.
		lastFourIndex = Mathf.Min(4, lastFourIndex+1);

		if( smoothAmount > 1 )
		{
			int lastLastLast = lastFourIndex == 4 ? 0 : lastFourIndex == 3 ? 1 : 2; // Just in case we are at the first vertex,  set continue to draw a line instead of crash
			// Traced: with lastFourIndex 2 the indices are 2,2,3,3; with 3 they are 1,2,3,3; with
			// 4 they are 0,1,2,3.
			int lastLast = lastFourIndex == 4 ? 1 : 2;
			int last = lastFourIndex == 4 ? 2 : 3;
			int current = 3;

			// With fewer than two samples the method returns before any slot or mesh is written.
			if( lastFourIndex < 2 )
				return;

			for( int i = 0; i < smoothAmount; ++i )
			{
				leftSliceVertices[i] = SplineUtility.CatmullRom(lastFourVerticesLeft[lastLastLast], lastFourVerticesLeft[lastLast], lastFourVerticesLeft[last], lastFourVerticesLeft[current], i, smoothAmount);
				rightSliceVertices[i] = SplineUtility.CatmullRom(lastFourVerticesRight[lastLastLast], lastFourVerticesRight[lastLast], lastFourVerticesRight[last], lastFourVerticesRight[current], i, smoothAmount);
			}
		}
		else
		{
			leftSliceVertices[0] = posA;
			rightSliceVertices[0] = posB;
		}

		int lastSegmentStart = currentSegment;
		int segmentStart = currentSegment + smoothAmount;
		int segment = 0;
		// Writes smoothAmount consecutive slots from currentSegment, wrapping modulo the buffer
		// size.
		for( int i = lastSegmentStart; i < segmentStart; ++i )
		{
			segment = i % maximumTrailSegments;
			int arrayIndexA = segment*2;
			int arrayIndexB = segment*6;
			// Example with 20 slots: slot 0 has previous slot 19 and next slot 1.
			int lastSegmentA = segment == 0 ? maximumTrailSegments-1 : segment-1;
			int nextSegmentA = (segment+1) % maximumTrailSegments;
			int lastSliceIndexA = lastSegmentA*2;
			int smoothIndex = i - lastSegmentStart;

			onTerrain[segment] = isOnTerrain;
			vertices[arrayIndexA] = leftSliceVertices[smoothIndex];
			vertices[arrayIndexA + 1] = rightSliceVertices[smoothIndex];

			// Normals and tangents
			tangents[lastSliceIndexA] = (vertices[arrayIndexA] - vertices[lastSliceIndexA]).normalized;
			tangents[lastSliceIndexA].w = 1.0f;
			tangents[lastSliceIndexA + 1] = (vertices[arrayIndexA + 1] - vertices[lastSliceIndexA + 1]).normalized;
			tangents[lastSliceIndexA + 1].w = 1.0f;

			if( isOnTerrain )
			{
				Terrain terr = null;
				if( skater.board.groundObject )
					terr = skater.board.groundObject.GetComponent( typeof( Terrain ) ) as Terrain;

				if( terr )
				{
					Transform terrTrans = terr.transform;
					renderer_LM.lightmapIndex = terr.lightmapIndex;
					renderer_LM.lightmapTilingOffset = new Vector4(1, 1, 0, 0);
					Vector3 pos = terrTrans.position;
					Vector2 uv1 = new Vector2();
					// Maps world XZ into the terrain's 0..1 range. Example: terrain at x = 100
					// with size 500 and a vertex at x = 350 gives 0.5.
					uv1.x = (leftSliceVertices[smoothIndex].x - pos.x)/terr.terrainData.size.x;
					uv1.y = (leftSliceVertices[smoothIndex].z - pos.z)/terr.terrainData.size.z;
					Vector2 uv2 = new Vector2();
					uv2.x = (rightSliceVertices[smoothIndex].x - pos.x)/terr.terrainData.size.x;
					uv2.y = (rightSliceVertices[smoothIndex].z - pos.z)/terr.terrainData.size.z;

					uvs2[arrayIndexA] = uv1;
					uvs2[arrayIndexA + 1] = uv2;
				}
				else
				{
					// If the ground object is no longer a Terrain, the previous slice's lightmap
					// coordinates are repeated.
					uvs2[arrayIndexA] = uvs2[lastSliceIndexA];
					uvs2[arrayIndexA + 1] = uvs2[lastSliceIndexA + 1];
				}
			}
			else
			{
				Renderer rend = null;
				if( skater.board.groundObject != null )
					rend = skater.board.groundObject.GetComponent( typeof( Renderer ) ) as Renderer;

				if( rend != null )
				{
					renderer.lightmapIndex = rend.lightmapIndex;
					renderer.lightmapTilingOffset = new Vector4(1, 1, 0, 0);
					// Both edge vertices share the single lightmap coordinate the board reports
					// for the ground.
					Vector2 uv = skater.board.GetGroundLightmapCoords();
					
					uvs2[arrayIndexA] = uv;
					uvs2[arrayIndexA + 1] = uv;
				}
				else
				{
					uvs2[arrayIndexA] = uvs2[lastSliceIndexA];
					uvs2[arrayIndexA + 1] = uvs2[lastSliceIndexA+1];
				}
			}

			// The first slice after Clear has no predecessor, so it gets no quad and no length.
			if( numActiveSegments > 0 )
			{
				Vector3 avgPosLast = (vertices[lastSliceIndexA+1] + vertices[lastSliceIndexA])*0.5f;
				Vector3 avgPos = (vertices[arrayIndexA+1] + vertices[arrayIndexA])*0.5f;
				vertLength[nextSegmentA] = (avgPos-avgPosLast).magnitude;

				Vector3 widthDir = vertices[lastSliceIndexA+1] - vertices[lastSliceIndexA];
				Vector3 tanDir = vertices[arrayIndexA] - vertices[lastSliceIndexA];
				Vector3 normal = Vector3.Cross(widthDir, tanDir);
				// Chooses the winding whose face normal points upward; if Cross(width, tangent)
				// points down, the order is reversed.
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

				// Zeroing the next slot's quad stops the newest slice from joining the oldest one
				// once the ring wraps.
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
		}

		// Update UV's
		if( numActiveSegments > 0 )
		{
			// Sums the stored lengths of every active slot except the one at index lastSegment.
			float totalDistance = 0.0f;
			int lastSegment = currentSegment % numActiveSegments;
			for( int i = 0; i < numActiveSegments; ++i )
			{
				int j = (lastSegment + i)%numActiveSegments;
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
				// Walks back from the newest slot. Example: currentSegment 5 and 20 active slots
				// give j = 4, 3, 2, 1, 0, 19, and so on.
				int j = (lastlast - i + numActiveSegments) % numActiveSegments;
				if( i != 0 )
				{
					total += vertLength[j];
				}

				float uvX = total*invDistance;
				// U grows with distance from the newest slice, scaled by uvDensity; V is 0 on the
				// even vertex and 1 on the odd one.
				uvs[j*2].x = uvX*uvDensity;
				uvs[j*2].y = 0.0f;
				uvs[j*2+1].x = uvX*uvDensity;
				uvs[j*2+1].y = 1.0f;

				// Example with start blend 0.2, end blend 1 and total distance 10: total 0.1 gives
				// 0.5 * 1 = 0.5, and total 9.5 gives 1 * 0.5 = 0.5.
				float alpha = Mathf.Clamp01( total*invStart ) * Mathf.Clamp01( (totalDistance-total)*invEnd );
				colors[j*2].a = alpha;
				colors[j*2+1].a = alpha;
			}
		}

		// Split the triangle into the two arrays.
		for( int i = 0; i < onTerrain.Length; ++i )
		{
			int arrayIndexB = i*6;
			// Each quad goes to exactly one array and is zeroed in the other, so neither mesh
			// draws it twice.
			if( onTerrain[i] )
			{
				trianglesA[arrayIndexB] = triangles[arrayIndexB];
				trianglesA[arrayIndexB + 1] = triangles[arrayIndexB + 1];
				trianglesA[arrayIndexB + 2] = triangles[arrayIndexB + 2];
				trianglesA[arrayIndexB + 3] = triangles[arrayIndexB + 3];
				trianglesA[arrayIndexB + 4] = triangles[arrayIndexB + 4];
				trianglesA[arrayIndexB + 5] = triangles[arrayIndexB + 5];

				trianglesB[arrayIndexB] = 0;
				trianglesB[arrayIndexB + 1] = 0;
				trianglesB[arrayIndexB + 2] = 0;
				trianglesB[arrayIndexB + 3] = 0;
				trianglesB[arrayIndexB + 4] = 0;
				trianglesB[arrayIndexB + 5] = 0;
			}
			else
			{
				trianglesB[arrayIndexB] = triangles[arrayIndexB];
				trianglesB[arrayIndexB + 1] = triangles[arrayIndexB + 1];
				trianglesB[arrayIndexB + 2] = triangles[arrayIndexB + 2];
				trianglesB[arrayIndexB + 3] = triangles[arrayIndexB + 3];
				trianglesB[arrayIndexB + 4] = triangles[arrayIndexB + 4];
				trianglesB[arrayIndexB + 5] = triangles[arrayIndexB + 5];

				trianglesA[arrayIndexB] = 0;
				trianglesA[arrayIndexB + 1] = 0;
				trianglesA[arrayIndexB + 2] = 0;
				trianglesA[arrayIndexB + 3] = 0;
				trianglesA[arrayIndexB + 4] = 0;
				trianglesA[arrayIndexB + 5] = 0;
			}
		}

		// Both meshes share the same vertex, UV and color data and differ only in triangles.
		// Normals and bounds are rebuilt from those triangles.
		mesh_LM.vertices = vertices;
		mesh_LM.triangles = trianglesA;
		mesh_LM.uv = uvs;
		mesh_LM.uv2 = uvs2;
		mesh_LM.colors = colors;
		mesh_LM.tangents = tangents;
		mesh_LM.RecalculateNormals();
		mesh_LM.RecalculateBounds();

		mesh.vertices = vertices;
		mesh.triangles = trianglesB;
		mesh.uv = uvs;
		mesh.uv2 = uvs2;
		mesh.colors = colors;
		mesh.tangents = tangents;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}

	/// <summary>
	/// Writes smoothAmount slots at the given points with no quads, so the next AddSegment connects
	/// from here. It does not update the meshes or the spline history.
	/// </summary>
	void AddEmptySegment( Vector3 posA, Vector3 posB, bool isOnTerrain )
	{
		int lastSegmentStart = currentSegment;
		int segmentStart = currentSegment + smoothAmount;
		int segment = 0;
		for( int i = lastSegmentStart; i < segmentStart; ++i )
		{
			segment = i % maximumTrailSegments;
			int arrayIndexA = segment*2;
			int arrayIndexB = segment*6;

			onTerrain[segment] = isOnTerrain;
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
		}

		// Empty next triangle
		segment = (segmentStart) % maximumTrailSegments;
		if( numActiveSegments > 0 )
		{
			int arrayIndexB = segment*6;
			triangles[arrayIndexB] = 0;
			triangles[arrayIndexB + 1] = 0;
			triangles[arrayIndexB + 2] = 0;
			triangles[arrayIndexB + 3] = 0;
			triangles[arrayIndexB + 4] = 0;
			triangles[arrayIndexB + 5] = 0;

		}
	}
}
