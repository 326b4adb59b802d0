/*
 * Fades the attached light by its distance from the main camera: full intensity within
 * startFadeDistance, off beyond endFadeDistance, and linear in between.
 */
using UnityEngine;

public class LightDiminisher : MonoBehaviour {
	
	private float intensity;
	public float startFadeDistance = 10f;
	public float endFadeDistance = 40f;
	
	// Use this for initialization
	void Start () {
		intensity = light.intensity;
	}
	
	// Update is called once per frame
	void Update () {
		float distance = (Camera.main.transform.position - transform.position).magnitude;
		if (distance >= endFadeDistance) {
			light.enabled = false;	
		} else if (distance <= startFadeDistance) {
			light.enabled = true;	
			light.intensity = intensity;
		} else {
			light.enabled = true;	
			// With the defaults 10 and 40, at distance 25 the intensity is (40-25)/30, half the
			// starting value.
			light.intensity = intensity * (endFadeDistance - distance) / (endFadeDistance - startFadeDistance);
		}	
	}
}
