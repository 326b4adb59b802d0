/*
 * Maps a scale percentage onto the frame rate of the Animating_Texture_Script on the same object.
 */
using UnityEngine;

[AddComponentMenu("FX/FXScaler - AnimatingTexture")]
public class FXScaler_AnimatingTexture : FXScaler_Base
{
	//COMPONENT REFERENCE
	Animating_Texture_Script ats;

	//SCALING VARS-----------
	//framesPerSecond
	public float min_framesPerSecond = 12.0f;
	public float max_framesPerSecond = 12.0f;
	//-----------------------
	
	//INITIALIZE
	//grab references
	void Start()
	{
		ats = this.GetComponent<Animating_Texture_Script>();
		if(ats == null)
		{			
			Util.DebugLogWarning("FXScaler_AnimatingTexture found on object " + this.name + " with no Animating_Texture_Script component!");
			return;
		}
	}
	
	//Update per scaling call
	public override void UpdateScale(float pct)
	{
		// Start does not run outside play mode, so the reference is looked up here instead.
		if(!Application.isPlaying)
		{
			if(ats == null)
			{
				ats = this.GetComponent<Animating_Texture_Script>();
			}
		}
		
		if(ats == null)
			return;
		
		//square percentage for geometric speed increase
		pct = Mathf.Clamp((pct * pct), 0.0f, 1.0f);

		// pct has been squared, so pct 0.5 lands a quarter of the way: with min 12 and max 24 that
		// gives 15 frames per second.
		ats.framesPerSecond = Mathf.Lerp(min_framesPerSecond, max_framesPerSecond, pct);
	}
}
