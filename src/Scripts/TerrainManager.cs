using UnityEngine;

public class TerrainManager : MonoBehaviour {
	
	// Use this for initialization
	void Start () 
	{
		if (Terrain.activeTerrain)
		{
			// A high pixel error lets the terrain draw coarser, cheaper meshes.
			Terrain.activeTerrain.heightmapPixelError = 200;
			Terrain.activeTerrain.transform.localScale = Vector3.one; //necessary for the terrain displacement to work.
		}
	}
}
