/*
 * Records the light's shadow strength at start. Each UpdateShadowStrength call uses that value for
 * deferred lighting and forwardShadowStrength for any other path.
 */
using UnityEngine;

public class SunController : MonoBehaviour {
	
	private float originalShadowStrength;

	public float forwardShadowStrength;

	// Use this for initialization
	void Start () {
		originalShadowStrength = light.shadowStrength;
	}
	
	/// <summary>
	/// Meant to be called after Start; before then originalShadowStrength is still zero.
	/// </summary>
	internal void UpdateShadowStrength() 
	{
		if (Camera.main.renderingPath == RenderingPath.DeferredLighting) {
			light.shadowStrength = originalShadowStrength;
		} else {
			light.shadowStrength = forwardShadowStrength;
		}
	}
}
