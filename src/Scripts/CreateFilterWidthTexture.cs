/*
 * Builds a 512x512 Alpha8 mipmapped texture in which each mip level holds one uniform value,
 * larger for coarser levels, and publishes it to all shaders as _FILTER_WIDTH_TEX. Sampling it
 * with trilinear filtering makes the returned value reveal which mip level the GPU chose.
 */
using UnityEngine;


		
public class CreateFilterWidthTexture
{
    public static Texture2D CreateTexture()
    {
        int texSize = 10;
        // 1 << 9 is 512, so levels 0 to 9 run from 512 down to 1 pixel square, one per loop pass.
        int biggestDim = 1 << (texSize - 1);
        Texture2D tex = new Texture2D(biggestDim, biggestDim, TextureFormat.Alpha8, true);

        for (int i = 0; i < texSize; ++i)
        {
            Color[] pixels = tex.GetPixels(i);
            int reversedLevel = (texSize - 1) - i;      // lower level correspond to higher detail
            // Steps of 16/255 per level: level 0 gets 9*16/255 ≈ 0.565 and level 9 gets 0.
            float value = (16 * reversedLevel) / 255.0f;
            Util.DebugLog("setting level " + i + " " + value);
            for (int j = 0; j < pixels.Length; ++j)
            {
                pixels[j] = new Color(value, value, value, value);
            }
            tex.SetPixels(pixels, i);
        }

        tex.filterMode = FilterMode.Trilinear;

        // Apply(false) keeps the hand-set mip levels; passing true would regenerate them from
        // level 0.
        tex.Apply(false); // upload to GPU
        for (int i = 0; i < texSize; ++i)
        {
            Color[] pixels = tex.GetPixels(i);
            Util.DebugLog("level " + i + " " + pixels[0]);
        }

        // Keeps the texture alive across scene loads so the global shader binding stays valid.
        GameObject.DontDestroyOnLoad(tex);
        Shader.SetGlobalTexture("_FILTER_WIDTH_TEX", tex);

        return tex;
    }
}
