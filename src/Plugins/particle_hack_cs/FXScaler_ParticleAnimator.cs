/*
 * Drives a ParticleAnimator from a single scale value by blending each setting between its min_
 * and max_ field. Start caches the animator. UpdateScale, which can also run in the editor,
 * squares the value and writes the blended colors, rotation axes, growth, forces and damping.
 */
using UnityEngine;


[AddComponentMenu("FX/FXScaler - ParticleAnimator")]
public class FXScaler_ParticleAnimator : FXScaler_Base
{	
	public float min_sizeGrow, min_damping;
	public float max_sizeGrow, max_damping;
	ParticleAnimator pa;
	public Color[] min_colorAnimation = new Color[5];
	public Vector3 min_worldRotationAxis = Vector3.zero;
	public Vector3 min_localRotationAxis = Vector3.zero;
	public Vector3 min_rndForce = Vector3.zero;
	public Vector3 min_force = Vector3.zero;
	public Color[] max_colorAnimation = new Color[5];
	public Vector3 max_worldRotationAxis = Vector3.zero;
	public Vector3 max_localRotationAxis = Vector3.zero;
	public Vector3 max_rndForce = Vector3.zero;
	public Vector3 max_force = Vector3.zero;
	Color[] curColors = new Color[5];


	// Use this for initialization
	void Start () {
		pa = GetComponent<ParticleAnimator>();
		
		if (pa == null)
		{
			Util.DebugLogWarning("FXScaler_ParticleAnimator found on object " + name + " with no ParticleAnimator component!");
			return;
		}
	}
	

	
	public override void UpdateScale(float pct)
	{
		// Outside play mode Start has not run, so the animator is looked up on demand.
		if (!Application.isPlaying && pa == null)
			pa = GetComponent<ParticleAnimator>();
		if (pa == null)
			return;
		
		// Squaring eases the curve, so 0.5 gives 0.25, and the result is kept within 0..1.
		pct = Mathf.Clamp(pct * pct, 0f, 1f);
		
		// Both color arrays must have at least five entries.
		for (int i=0; i<5; ++i)
		{
			curColors[i] = Color.Lerp(min_colorAnimation[i], max_colorAnimation[i], pct);
		}
		pa.colorAnimation = curColors;
		
		pa.worldRotationAxis = Vector3.Lerp(min_worldRotationAxis, max_worldRotationAxis, pct);
		pa.localRotationAxis = Vector3.Lerp(min_localRotationAxis, max_localRotationAxis, pct);
		pa.sizeGrow =  Mathf.Lerp(min_sizeGrow, max_sizeGrow, pct);
		pa.rndForce =  Vector3.Lerp(min_rndForce, max_rndForce, pct);
		pa.force =  Vector3.Lerp(min_force, max_force, pct);
		pa.damping =  Mathf.Lerp(min_damping, max_damping, pct);
	}
}
