/*
 * Debug GUI with two buttons that act on every Renderer found at Start, including inactive ones
 * and assets.
 */
using UnityEngine;

public class materialInstanceTest : MonoBehaviour {

	public Material mat;
	private Renderer[] renderers;
	
	// Use this for initialization
	void Start () {
		
		renderers = (Renderer[])Resources.FindObjectsOfTypeAll(typeof(Renderer));
		Util.DebugLog("renderers " + renderers.Length);
		
	}
	
	void OnGUI () {
		if (GUILayout.Button("set all to separate material")) {
			Util.DebugLog("set all to material");
			foreach (Renderer r in renderers) {
				// Reading material gives each renderer its own material instance, so this color
				// change is made per renderer.
				r.material.SetColor("_Color", Color.white);
			}
		}
		
		if (GUILayout.Button("set all to same material")) {
			Util.DebugLog("set all to same material");
			foreach (Renderer r in renderers) {
				// sharedMaterial points every renderer at the single mat asset in place of any
				// per-renderer instance.
				r.sharedMaterial = mat;
			}
		}
	}
}
