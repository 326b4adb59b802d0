/*
 * Drives a ParticleRenderer's velocity, length and maximum size settings from a single scale
 * value, blending each between its min_ and max_ field. Start caches the renderer, and UpdateScale
 * looks it up itself when called outside play mode.
 */
using UnityEngine;

[AddComponentMenu("FX/FXScaler - ParticleRenderer")]
public class FXScaler_ParticleRenderer : FXScaler_Base
{
	public float min_cameraVelocityScale;
	public float min_lengthScale;
	public float min_velocityScale;
	public float min_maxParticleSize;
	
	public float max_cameraVelocityScale;
	public float max_lengthScale;
	public float max_velocityScale;
	public float max_maxParticleSize;
	
	ParticleRenderer pr;
	
	// Use this for initialization
	void Start () 
	{
		pr = GetComponent<ParticleRenderer>();
		
		if (pr == null)
		{
			Util.DebugLogWarning("FXScaler_ParticleRenderer found on object " + name + " with no ParticleRenderer component!");
			return;
		}
	}
	
	public override void UpdateScale(float pct)
	{
		if (!Application.isPlaying && pr == null)
			pr = GetComponent<ParticleRenderer>();
		if (pr == null)
			return;
		
		// As in FXScaler_ParticleAnimator, the value is squared and clamped, so 0.8 becomes 0.64
		// before blending.
		pct = Mathf.Clamp(pct * pct, 0f, 1f);
		
		pr.cameraVelocityScale = Mathf.Lerp(min_cameraVelocityScale, max_cameraVelocityScale, pct);
		pr.lengthScale = Mathf.Lerp(min_lengthScale, max_lengthScale, pct);
		pr.velocityScale = Mathf.Lerp(min_velocityScale, max_velocityScale, pct);
		pr.maxParticleSize = Mathf.Lerp(min_maxParticleSize, max_maxParticleSize, pct);
	}
}
