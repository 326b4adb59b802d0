/*
 * Drives a legacy ParticleEmitter's size, lifetime, emission rate and velocities from one
 * percentage by interpolating each setting between a pair of min_ and max_ fields. UpdateScale
 * does all the work and is meant to be called repeatedly with new percentages.
 */
using UnityEngine;

[AddComponentMenu("FX/FXScaler - EllipsoidParticleEmitter")]
public class FXScaler_EllipsoidParticleEmitter : FXScaler_Base 
{
	//----------------------------
	//COMPONENT REFERENCE
	ParticleEmitter pe;
	//SCALING VARS-----------
	//Velocity
	public Vector3 min_worldVelocity = Vector3.zero;	public Vector3 max_worldVelocity = Vector3.zero;
	public Vector3 min_localVelocity = Vector3.zero;	public Vector3 max_localVelocity = Vector3.zero;
	public Vector3 min_rndVelocity = Vector3.zero;		public Vector3 max_rndVelocity = Vector3.zero;
	//Size
	public float min_minSize;							public float max_minSize;
	/// <summary>
	/// The leading min_ or max_ picks the end of the pct range and the rest names the emitter
	/// property, so min_maxSize is the maxSize used at pct 0.
	/// </summary>
	public float min_maxSize;							public float max_maxSize;
	//Energy
	public float min_minEnergy;							public float max_minEnergy;
	public float min_maxEnergy;							public float max_maxEnergy;
	//Emission
	public float min_minEmission;						public float max_minEmission;
	public float min_maxEmission;						public float max_maxEmission;
	//Velocity+Angle
	public float min_emitterVelocityScale;				public float max_emitterVelocityScale;
	public float min_angularVelocity;					public float max_angularVelocity;
	public float min_rndAngularVelocity;				public float max_rndAngularVelocity;
	//-----------------------

	//INITIALIZE
	//grab references
	void Start()
	{

		pe = this.GetComponent<ParticleEmitter>();
		if(pe == null)
		{
			Util.DebugLogWarning("FXScaler_EllipsoidParticleEmitter found on object " + this.name + " with no ParticleEmitter component!");
			return;
		}
	}
	
	//Update per scale call
	public override void UpdateScale(float pct)
	{
		// Start does not run outside play mode, so the emitter is fetched lazily here.
		if(!Application.isPlaying)
		{
			if(pe == null)
			{
				pe = this.GetComponent<ParticleEmitter>();
			}
		}
		
		// Past this check pct is squared and clamped: 0.5 becomes 0.25, -2 becomes 1, and emission
		// is switched off only when pct is exactly 0.
		if(pe == null)
			return;
		
		//square percentage for geometric increases in particle system
		pct = Mathf.Clamp((pct * pct), 0.0f, 1.0f);
		
		//turn particles off if pct is 0, on if not
		pe.emit = (pct > 0.0f);

		//increase/decrease particle visibility
		pe.minSize = Mathf.Lerp(min_minSize, max_minSize, pct);
		pe.maxSize = Mathf.Lerp(min_maxSize, max_maxSize, pct);
		
		//increase/decrease lifetime of particles
		pe.minEnergy = Mathf.Lerp(min_minEnergy, max_minEnergy, pct);
		// Energy is the particle lifetime range.
		pe.maxEnergy = Mathf.Lerp(min_maxEnergy, max_maxEnergy, pct);

		//increase/decrease particle amount
		pe.minEmission = Mathf.Lerp(min_minEmission, max_minEmission, pct);
		pe.maxEmission = Mathf.Lerp(min_maxEmission, max_maxEmission, pct);
		
		//World-Local-Random Emitter velocity
		pe.worldVelocity = Vector3.Lerp(min_worldVelocity, max_worldVelocity, pct);
		pe.localVelocity = Vector3.Lerp(min_localVelocity, max_localVelocity, pct);
		// Vector3.Lerp blends each axis separately with the same pct.
		pe.rndVelocity = Vector3.Lerp(min_rndVelocity, max_rndVelocity, pct);
		
		//Culmination of Vel & Ang vel
		pe.emitterVelocityScale = Mathf.Lerp(min_emitterVelocityScale, max_emitterVelocityScale, pct);
		pe.angularVelocity = Mathf.Lerp(min_angularVelocity, max_angularVelocity, pct);
		pe.rndAngularVelocity = Mathf.Lerp(min_rndAngularVelocity, max_rndAngularVelocity, pct);
	}
}
