/*
 * Deactivates the whole attached object at startup on low-memory or low-end-graphics devices.
 */
using UnityEngine;

public class CameraParticleController : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		if (SystemIdentifier.IsLowMemoryDevice() || SystemIdentifier.IsLowEndGraphicsDevice()) {
			gameObject.active = false;	
		}
	}
}
