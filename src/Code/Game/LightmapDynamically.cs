/*
 * Each LateUpdate, this gives the mesh the lightmap of whatever the skater's board is standing on.
 * It sets every vertex's second UV to one lightmap coordinate, so the whole mesh shows a single
 * lightmap sample. Start makes a per-object mesh and a matching uv2 buffer. On terrain, LateUpdate
 * derives the coordinate from the skater's position; on other ground it uses the board's own
 * lightmap lookup.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class LightmapDynamically : MonoBehaviour 
{
	MeshFilter filter;
	MeshRenderer renderer;
	Mesh lightmappedMesh;
	Vector2[] uv2;

	// Use this for initialization
	void Start () 
	{
		filter = GetComponent<MeshFilter>();
		renderer = GetComponent<MeshRenderer>();
		
		if (filter.sharedMesh != null)
		{
			// Reading .mesh gives this object its own mesh instance, so writing uv2 leaves the
			// shared asset alone.
			lightmappedMesh = filter.mesh;
			uv2 = new Vector2[lightmappedMesh.vertexCount];
		}
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{		
		if (lightmappedMesh != null && Skater.instance != null)
		{
			Terrain terrain = null;
			if (Skater.instance.board.groundObject)
				terrain = (Terrain)Skater.instance.board.groundObject.GetComponent(typeof(Terrain));
			
			if (terrain)
			{	
				renderer.lightmapIndex = terrain.lightmapIndex;
				renderer.lightmapTilingOffset = new Vector4(1.0f, 1.0f, 0, 0);		

				Vector3 skaterPos = Skater.instance.transform.position;
				Vector3 terrainPos = terrain.transform.position;
				Vector2 terrainCoord;
				// Normalized position across the terrain, not clamped: skater x 150, terrain x 100
				// and width 200 give 0.25.
				terrainCoord.x = (skaterPos.x - terrainPos.x) / terrain.terrainData.size.x;
				terrainCoord.y = (skaterPos.z - terrainPos.z) / terrain.terrainData.size.z;
							
				for (int i = 0; i < lightmappedMesh.vertexCount; ++i)
				{
					uv2[i] = terrainCoord;
				}			
				lightmappedMesh.uv2 = uv2;
			}
			//mesh light maps!
			else
			{
				Renderer rend = null;
				if( Skater.instance.board.groundObject != null )
					rend = (Renderer)Skater.instance.board.groundObject.GetComponent(typeof(Renderer));
				if (rend != null)
				{
					renderer.lightmapIndex = rend.lightmapIndex;
					renderer.lightmapTilingOffset = new Vector4(1.0f, 1.0f, 0, 0);		
					
					Vector2 terrainCoord = Skater.instance.board.GetGroundLightmapCoords();
					for (int i = 0; i < lightmappedMesh.vertexCount; ++i)
					{
						uv2[i] = terrainCoord;
					}			
					lightmappedMesh.uv2 = uv2;
				}
			}
		}
	}
}
