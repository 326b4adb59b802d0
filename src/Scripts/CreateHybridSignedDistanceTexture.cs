/*
 * At startup, merges two equal-size textures into one mipmapped texture on the attached renderer.
 * Level 0 comes from the signed-distance texture, and the remaining levels keep the other
 * texture's own mips. A control texture is also built, fully white at level 0 and zero at every
 * other level, and bound as _ControlTex, so a shader sampling it can tell how much of a sample
 * came from level 0. The object spins around Y each frame.
 */
using UnityEngine;

public class CreateHybridSignedDistanceTexture : MonoBehaviour {

	public Texture2D signedDistanceTexture;
	public Texture2D normalMippedTexture;
	
	// Use this for initialization
	void Start () {
	
		// Clearing enabled only stops later Update calls and does not end this method, so the copy
		// below still runs.
		if (signedDistanceTexture.width != normalMippedTexture.width)
		{
			Util.DebugLogError("width needs to be the same");
			enabled = false;
		}
		
		if (signedDistanceTexture.height != normalMippedTexture.height)
		{
			Util.DebugLogError("height needs to be the same");
			enabled = false;
		}
		
		// overwrite level 0 of normalMipped with signed distance
		normalMippedTexture.SetPixels(signedDistanceTexture.GetPixels(0), 0);
		// Apply(false) uploads without recomputing mips, so levels 1 and up keep their original
		// data.
		normalMippedTexture.Apply(false);
		
		// create the control texture
		controlTex = new Texture2D(signedDistanceTexture.width, signedDistanceTexture.height, TextureFormat.Alpha8, true);
		
		Color SDF_Color = new Color(1, 1, 1, 1);
		Color nonSDF_Color = new Color(0, 0, 0, 0);
		
		Color[] pixels = null;
		
		for (int i = 0; i < controlTex.mipmapCount; ++i)
		{
			pixels = controlTex.GetPixels(i);
			for (int pix_i = 0; pix_i < pixels.Length; ++pix_i)
			{
				if (i == 0)
				{
					pixels[pix_i] = SDF_Color;
				}
				else
				{
					pixels[pix_i] = nonSDF_Color;
				}
			}
			
			controlTex.SetPixels(pixels, i);
		}
		
		controlTex.Apply(false);
		
		// test
		controlTex.filterMode = FilterMode.Trilinear;
		// end test
		
		renderer.material.SetTexture("_MainTex", normalMippedTexture);
		renderer.material.SetTexture("_ControlTex", controlTex);
		
	}
	
	// Update is called once per frame
	void Update () {
		// Turns one degree about the local Y axis each frame, so the spin speed depends on frame
		// rate.
		transform.Rotate(new Vector3(0, 1, 0));
	}
	
	internal Texture2D controlTex;
}
