using UnityEngine;

/**
 * Allows user-adjustable animating of texture via a simple sprite sheet
 *
 * This script is not robust in any particular way - it's just an example and
 * covers the most common setups for texture animation. See Unity's wonderful
 * material script reference for more info on how to adjust textures via code.
 */
[AddComponentMenu("FX/Animating Texture")]
public class Animating_Texture_Script : MonoBehaviour
{
	//public variables
	public float startFrame = 0.0f;
	public bool reverse = false;
	
	public float uvAnimationTileX = 4.0f; //the number of frames of animation going the x direction
	public float uvAnimationTileY = 2.0f; //the number of frames of animation going the y direction
	public float framesPerSecond = 10.0f; //frames per second for updating

	// Update is called once per frame
	void Update ()
	{
		// With 4×2 tiles at 10 fps and Time.time 1.25: 12.5 % 8 = 4.5, floored to frame 4. That
		// gives column 0, row 1, and offset (0, 0).
		float index = Time.time * framesPerSecond; 
		// repeat when exhausting all frames
		index = index % (uvAnimationTileX*uvAnimationTileY); 
		
		if(reverse) {
			//reverse the animation
			index = (uvAnimationTileX*uvAnimationTileY) - index;
		}
		
		//add starting frame value
		index = (index + startFrame) % (uvAnimationTileX*uvAnimationTileY);
		//make certain that we have no value below 0 or above the allowed range
		index = Mathf.Floor(Mathf.Max(0.0f, Mathf.Min((uvAnimationTileX*uvAnimationTileY)-1, index)));
		
		// Size of every tile (increment)
		Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
		// Calculate current column and row
		float uIndex = index % uvAnimationTileX;
		float vIndex = Mathf.Floor(index / uvAnimationTileX);

		//switch from top to bottom left to right
		Vector2 offset = new Vector2((uIndex * size.x), 1.0f - size.y - (vIndex * size.y));

		// Apply new size and offset values
		renderer.material.SetTextureOffset ("_MainTex", offset);
		renderer.material.SetTextureScale ("_MainTex", size);
	}
}
