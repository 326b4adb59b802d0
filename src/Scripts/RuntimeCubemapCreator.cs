/*
 * On Awake, writes an alpha rising with mip level into the first eight levels of all six cubemap
 * faces. Update then cycles the test material's _SpecPower from 0 to 1 about once per second.
 */
using UnityEngine;

public class RuntimeCubemapCreator : MonoBehaviour {

	public Cubemap cubeToConvert;
	public Material testMat;
	private float time;
	
	// Use this for initialization
	void Awake () {
		for (int i = 0; i < 6; ++i)
		{
			for (int j = 0; j < 8; ++j)
			{
				Color[] color = cubeToConvert.GetPixels((CubemapFace)i, j);
				for (int k = 0; k < color.Length; ++k)
				{
					// Level j gets j*16/255, so level 0 is 0 and level 7 is 112/255 ≈ 0.44.
					color[k].a = j * 16.0f / 255.0f;
				}
				cubeToConvert.SetPixels(color, (CubemapFace)i, j);
			}
		}
		cubeToConvert.Apply(false);
	}
	
	// Update is called once per frame
	void Update () {
	
		time += Time.deltaTime;
		if (time > 1.0f) time = 0;
		testMat.SetFloat("_SpecPower", time);
	}
}
