/*
 * Reads terrain splat blend weights at a world position, and logs them for whatever terrain the
 * mouse points at. Update raycasts from the main camera through the cursor. On a terrain hit, it
 * logs the hit's alphamap coordinate with the per-layer weights from Point. Point returns the
 * weights of the nearest alphamap texel, and Bilinear blends the surrounding 2x2 texels. Both map
 * world X/Z into terrain-local space, then scale by alphamap resolution over terrain size.
 */
using UnityEngine;
using System.Text;

public class GetTerrainAlpha : MonoBehaviour
{
	//Called once per frame
    void Update() 
    {
    	if (!Camera.main) return;
    
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray,out hit)) 
        {
            GameObject go = hit.transform.gameObject;
            Terrain terrain = (Terrain)go.GetComponent( typeof(Terrain) );
            if (terrain != null)
            {
				TerrainData terrainData = terrain.terrainData;
				// This is used only for the logged coordinate, which is left unclamped.
				Vector3 terrainPos = hit.transform.InverseTransformPoint(hit.point);
				Vector2 mapPos = new Vector2(terrainData.alphamapWidth / terrainData.size.x, terrainData.alphamapHeight / terrainData.size.z);										
				Vector2 splatPos = new Vector2(terrainPos.x * mapPos.x, terrainPos.z * mapPos.y);
				float[] mouseOver = Point(terrain, hit.point.x, hit.point.z);
				if ( mouseOver != null)
				{
					StringBuilder sb = new StringBuilder();
					for(int i = 0; i < mouseOver.Length; i++)
					{
						sb.Append(" " + mouseOver[i]);
					}
					Util.DebugLog(splatPos + "\nAlphas:" + sb );

				}
            }
        }
    }

    //Returns the sample for the nearest alphamap point.
    public static float[] Point(Terrain terrain, float worldX, float worldY)
    {
    	//Convert world pos to Terrain part pos
		TerrainData terrainData = terrain.terrainData;	
		// The second argument is used as world Z, and only the local X and Z are read afterwards.
		Vector3 worldPos = new Vector3(worldX, 0, worldY);
		Vector3 terrainPos = terrain.transform.InverseTransformPoint(worldPos);
		// Texels per world unit on each axis: a 512-wide alphamap over a 1024-unit terrain gives
		// 0.5, so local x 300 maps to 150.
		Vector2 mapPos = new Vector2(terrainData.alphamapWidth / terrainData.size.x, terrainData.alphamapHeight / terrainData.size.z);									
		Vector2 splatPos = new Vector2(terrainPos.x * mapPos.x, terrainPos.z * mapPos.y);
		
    	// Clamping to the last index makes points off the terrain read its edge.
    	splatPos.x = Mathf.Clamp(splatPos.x, 0, terrainData.alphamapWidth - 1);
    	splatPos.y = Mathf.Clamp(splatPos.y, 0, terrainData.alphamapHeight - 1);
    	int x = Mathf.RoundToInt(splatPos.x);
    	int y = Mathf.RoundToInt(splatPos.y);
        // The result is indexed [row (y), column (x), layer], with one entry per splat layer.
        float[,,] aSamples = terrainData.GetAlphamaps(x, y, 1, 1);    	
    	float[] pixelValues = new float[aSamples.GetLength(2)];
        for (int i = 0; i < aSamples.GetLength(2); ++i)
        {
        	pixelValues[i] = aSamples[0, 0, i];
        }
        return pixelValues;    	
    }

    //returns an interpolation from multiple alphamap points
    public static float[] Bilinear(Terrain terrain, float worldX, float worldY)
    {
    	//Convert world pos to Terrain part pos
		TerrainData terrainData = terrain.terrainData;	
		Vector3 worldPos = new Vector3(worldX, 0, worldY);
		Vector3 terrainPos = terrain.transform.InverseTransformPoint(worldPos);
		Vector2 mapPos = new Vector2(terrainData.alphamapWidth / terrainData.size.x, terrainData.alphamapHeight / terrainData.size.z);										
		Vector2 splatPos = new Vector2(terrainPos.x * mapPos.x, terrainPos.z * mapPos.y);
		
    	// Clamped one short of the edge so the 2x2 block read below stays inside the alphamap.
    	splatPos.x = Mathf.Clamp(splatPos.x, 0, terrainData.alphamapWidth - 2);
    	splatPos.y = Mathf.Clamp(splatPos.y, 0, terrainData.alphamapHeight - 2);
    	int x = Mathf.FloorToInt(splatPos.x);
    	int y = Mathf.FloorToInt(splatPos.y);
    	
    	if (x < 0 || y < 0 || x >= terrainData.alphamapWidth || y >= terrainData.alphamapHeight)
    		return null;
    	
    	// Fraction inside the texel: 10.25 floors to 10, leaving 0.25.
    	float xOffset = splatPos.x - x;
    	float yOffset = splatPos.y - y;
    	    	
        float[,,] aSamples = terrainData.GetAlphamaps(x, y, 2, 2);
        float[] pixelValues = new float[ aSamples.GetLength(2) ];
        for (int i = 0; i < aSamples.GetLength(2); ++i)
        {
        	// The weights sum to 1, so offsets 0.25 and 0.5 give 0.375, 0.125, 0.375 and 0.125 to
        	// the four texels in this order.
        	pixelValues[i] = 
        		(1-xOffset) * (1-yOffset) * aSamples[0, 0, i] +
        		xOffset * (1-yOffset) * aSamples[0, 1, i] + 
        		(1-xOffset) * yOffset * aSamples[1, 0, i] + 
        		xOffset * yOffset * aSamples[1, 1, i];
        }
        return pixelValues;
	}	
}
