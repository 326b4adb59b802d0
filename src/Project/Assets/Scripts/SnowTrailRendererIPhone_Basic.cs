/*
 * Draws a ribbon mesh that trails the skater. The mesh lives on a separate GameObject and is
 * stored as a ring buffer of vertex pairs. Each frame, LateUpdate checks how far the object has
 * moved. Once it has moved farther than minDistanceBetweenSegments, and the skater is drawing a
 * trail, it builds two edge points across the movement direction and passes them to AddSegment.
 * AddSegment writes the pair into slot currentSegment, links it to the previous slot with two
 * triangles and uploads the arrays. After a pause in drawing, AddEmptySegment stores a pair
 * without triangles so the gap is not bridged. Clear hides the whole trail by zeroing every
 * triangle index. It depends on the arrays that Start allocates.
 */
using UnityEngine;

public class SnowTrailRendererIPhone_Basic : MonoBehaviour {
	
	private Skater skater;
	
	public Transform pointToTrackTopLeft;
	public Transform pointToTrackTopRight;
	public Transform pointToTrackBotLeft;
	public Transform pointToTrackBotRight;
	public Transform pointCenter;
	
    /// <summary>
    /// Divided by minDistanceBetweenSegments, this gives the number of buffer slots. For example,
    /// 10 / 0.5 gives 20 slots, 40 vertices and 120 triangle indices.
    /// </summary>
    public int maximumTrailLength = 10;
	/// <summary>
	/// minimum distance between generated segments.
	/// </summary>
    public float minDistanceBetweenSegments = 0.5f;

    /// <summary>
    /// Scales the U coordinate written along the trail in Start.
    /// </summary>
    public float uvDensity = 4.0f; 
	
	/// <summary>
	/// Position at the last accepted segment. New segments are gated on the distance from here.
	/// </summary>
	private Vector3 prevPosition = Vector3.zero;
	
	public Material normalObjectMaterial;
	
	private GameObject 		trailDecalGO;
	private MeshRenderer	renderer;
	private MeshFilter 		filter;
	
	private Mesh	mesh;
	private Vector3[]	vertices;
	private int[]		triangles;
	private Vector2[]	uvs;
	/// <summary>
	/// Slot count of the ring buffer. currentSegment is the next slot to write, and
	/// numActiveSegments counts filled slots, capped at this value.
	/// </summary>
	private int maximumTrailSegments;
	private int currentSegment;
	private int numActiveSegments;
	/// <summary>
	/// Set when a segment was due but the skater was not drawing. The next drawn segment is then
	/// preceded by an empty one.
	/// </summary>
	private bool disabledLastFrame;
	private float width;
	private float halfLength;
	
	
	/// <summary>
	/// All-zero indices collapse every triangle onto vertex 0, which hides the trail without
	/// reallocating. Vertices are left as they are. With numActiveSegments at 0, the next
	/// LateUpdate accepts a position at once and builds no triangles for it.
	/// </summary>
	public void Clear() {
		for(int i = 0, length = triangles.Length; i < length; i++) {
			triangles[i] = 0;
		}
			
		mesh.triangles = triangles;
		
		currentSegment = 0;
		numActiveSegments = 0;
		
		disabledLastFrame = false;
		
		prevPosition = Vector3.zero;
	}
	
	
	/// <summary>
	/// The trail GameObject is created unparented, so it has to be destroyed here explicitly.
	/// </summary>
	void OnDestroy () {
		if (trailDecalGO != null) {
			Object.Destroy(trailDecalGO);
		}
	}
	
	void Start () {
		if(SystemIdentifier.IsLowMemoryDevice() || SystemIdentifier.IsLowEndGraphicsDevice()) {
			enabled = false;
			return;
		}
		
		if (minDistanceBetweenSegments <= 0.0f ) {
			Util.DebugLogError("Snowtrail ERROR - Minimum segment distance must be higher than zero.");
			minDistanceBetweenSegments = 0.1f;
		}
		
		skater = GetComponent<Skater>();
		
		trailDecalGO = new GameObject("TrailDecal");
		renderer = trailDecalGO.AddComponent<MeshRenderer>();
		filter = trailDecalGO.AddComponent<MeshFilter>();
		
        mesh = new Mesh();
        mesh.name = "TrailMesh";

        // Rounds up, so 10 / 0.3 = 33.3 becomes 34 slots.
        maximumTrailSegments = Mathf.CeilToInt(maximumTrailLength / minDistanceBetweenSegments);
		
        vertices = new Vector3[maximumTrailSegments * 2];
        triangles = new int[Mathf.Max(maximumTrailSegments * 6,0)];

        uvs = new Vector2[vertices.Length];
        for (int i = 0; i < maximumTrailSegments; i++)
        {
            // UVs are tied to buffer slots and are not rewritten when slots are reused. With 20
            // slots, slot 10 gets x = 10/21 * 4 ≈ 1.905, while y is 0 on one edge and 1 on the
            // other.
            float v = (float)i / (float)(maximumTrailSegments + 1);

            uvs[i * 2].x = v * uvDensity;
            uvs[i * 2].y = 0.0f;

            uvs[i * 2 + 1].x = v * uvDensity;
            uvs[i * 2 + 1].y = 1;
        }
		
		renderer.sharedMaterial = normalObjectMaterial;
		
		filter.sharedMesh = mesh;
		
		// Width is the local distance from top-left to top-right. halfLength is half the top-left
		// to bottom-left distance.
		width = (pointToTrackTopLeft.localPosition-pointToTrackTopRight.localPosition).magnitude;
		halfLength = (pointToTrackTopLeft.localPosition-pointToTrackBotLeft.localPosition).magnitude * 0.5f;
	}
	
	void LateUpdate () {
		// Rechecked every frame, so the component turns itself off as soon as either check holds.
		if(SystemIdentifier.IsLowMemoryDevice() || SystemIdentifier.IsLowEndGraphicsDevice()) {
			enabled = false;
			return;
		}
		
		// Dropping the trail on a teleport keeps a quad from stretching between the old and new
		// positions.
		if (skater.bTeleportedLastFrame && skater.ready)
		{
			Clear();
			return;
		}
		
		
		Vector3 currentPos = transform.position;
		// Direction from the last accepted position. Right after Clear, prevPosition is zero, so
		// the direction points away from the world origin.
		Vector3 dirVec = (currentPos-prevPosition).normalized;
		
		bool shouldAdd = false;
		// An empty trail accepts the current position immediately.
		if (numActiveSegments > 0)
		{
			float dist = (prevPosition-currentPos).magnitude;
			if (dist > this.minDistanceBetweenSegments) {
				shouldAdd = true;
				prevPosition = currentPos;
			}
		} else {
			shouldAdd = true;
			prevPosition = currentPos;
		}
		
		
		if (shouldAdd ) {
			// prevPosition has already advanced even when nothing is drawn, so spacing keeps being
			// measured during pauses.
			if ( skater.ShouldDrawTrail() == true ) {
				Vector3 midPos = pointCenter.position;
				// Crossing with world up gives a horizontal vector perpendicular to travel. The
				// midpoint is then pushed forward by halfLength.
				Vector3 sideVec = Vector3.Cross(dirVec, Vector3.up).normalized;
				
				midPos = midPos + dirVec * halfLength;
				
				
				// The two points sit width on each side of the midpoint, so the ribbon spans twice
				// width.
				Vector3 a = midPos + sideVec * width;
				Vector3 b = midPos - sideVec * width;
				
				// The empty pair uses the same points, so the quad from it to the new segment has
				// no area.
				if (disabledLastFrame)
				{
					AddEmptySegment(a,b);
					disabledLastFrame = false;
				}
				
				AddSegment(a,b );
				
			} else disabledLastFrame = true;
		}
	}
	
	private void AddSegment(Vector3 posA, Vector3 posB) {
		// When skater.fakey is set, the two edge points trade sides before they are stored.
		if(skater.fakey) {
			Vector3 temp = posA;
			posA = posB;
			posB = temp;
		}
		
        // prevIndex wraps from slot 0 to the last slot, so the buffer's newest quad links across
        // the wrap.
        int arrayIndexA = currentSegment % maximumTrailSegments;
		int v0 = arrayIndexA * 2;
		int t0 = arrayIndexA * 6;
        int prevIndex = (arrayIndexA == 0) ? (maximumTrailSegments - 1) : arrayIndexA - 1;
        int nextIndex = (arrayIndexA + 1) % maximumTrailSegments;
		
		int prevv0 = prevIndex * 2;
		
		// update edge vertices
        vertices[v0] = posA;
        vertices[v0 + 1] = posB;
		
		// With no active segment there is no previous pair to connect, so only the vertices are
		// written.
		if (numActiveSegments > 0) {
			
			
			// check if the triangle is going upwards or downward so that the normal points correct way.
			
			Vector3 ab = vertices[prevv0 + 1] - vertices[prevv0];
			// The y sign of ab × ac tells which way the quad winds. Flipping picks the index order
			// that keeps the triangles facing up.
			Vector3 ac = vertices[v0] - vertices[prevv0];
			
			Vector3 normVec = Vector3.Cross(ab, ac);
			bool shouldFlip = Vector3.Dot(normVec, Vector3.up) < 0;
			
			if (!shouldFlip ) {
				triangles[t0 + 0] = (prevIndex * 2);
		        triangles[t0 + 1] = (prevIndex * 2) + 1;
		        triangles[t0 + 2] = (arrayIndexA * 2);
		
		        triangles[t0 + 3] = (arrayIndexA * 2) + 1;
		        triangles[t0 + 4] = (arrayIndexA * 2);
	            triangles[t0 + 5] = (prevIndex * 2) + 1;
			}
			else
			{
				triangles[t0 + 0] = (prevIndex * 2) + 1;
		        triangles[t0 + 1] = (prevIndex * 2) ;
		        triangles[t0 + 2] = (arrayIndexA * 2);
		
		
		        triangles[t0 + 3] = (arrayIndexA * 2);
		        triangles[t0 + 4] = (arrayIndexA * 2) + 1;
	            triangles[t0 + 5] = (prevIndex * 2) + 1;
			}
			
			// reset next vertices
			int t1 = nextIndex * 6;
			
			// The next slot holds the oldest pair, and its triangles link it to the slot being
			// written now. Zeroing them keeps the newest segment from joining the oldest.
			triangles[t1 + 0] = 0;
	        triangles[t1 + 1] = 0;
	        triangles[t1 + 2] = 0;

	        triangles[t1 + 3] = 0;
	        triangles[t1 + 4] = 0;
	        triangles[t1 + 5] = 0;
			
		}
		
		
        currentSegment = (currentSegment + 1) % maximumTrailSegments;

        numActiveSegments = Mathf.Min(numActiveSegments + 1, maximumTrailSegments);

        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uvs;

        // Culling uses this one-unit box at the skater, not the full extent of the trail.
        mesh.bounds = new Bounds(skater.transform.position, Vector3.one);
	}
	
	/// <summary>
	/// Like AddSegment, but it writes vertices only and does not upload the mesh. The AddSegment
	/// call that follows it in LateUpdate does the upload.
	/// </summary>
	private void AddEmptySegment(Vector3 posA, Vector3 posB)
    {
        int arrayIndexA = currentSegment % maximumTrailSegments;

        int v0 = arrayIndexA * 2;
        int t0 = arrayIndexA * 6;
		
        // update edge vertices
        vertices[v0] = posA;
        vertices[v0 + 1] = posB;
		
		
		if (numActiveSegments > 0) {
			triangles[t0 + 0] = 0;
	        triangles[t0 + 1] = 0;
	        triangles[t0 + 2] = 0;
	
	        triangles[t0 + 3] = 0;
	        triangles[t0 + 4] = 0;
	        triangles[t0 + 5] = 0;
		}
		
        currentSegment = (currentSegment + 1) % maximumTrailSegments;
        numActiveSegments = Mathf.Min(numActiveSegments + 1, maximumTrailSegments);
        // Clears the triangles of the slot two past the one just written.
        arrayIndexA = (currentSegment + 1) % maximumTrailSegments;
		// reset next vertices
		if (numActiveSegments > 0) {
			t0 = arrayIndexA * 6;
			triangles[t0 + 0] = 0;
	        triangles[t0 + 1] = 0;
	        triangles[t0 + 2] = 0;

	        triangles[t0 + 3] = 0;
	        triangles[t0 + 4] = 0;
	        triangles[t0 + 5] = 0;
		}
    }
}
