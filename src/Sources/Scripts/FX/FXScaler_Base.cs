using UnityEngine;

//Typical FX scalers - get a reference of a piece of the particle system & adjust different attributes according to a percentage
//You're logic here can be as simple or complex as you wish
//using a percentage allows the designer to single-handedly alter component values from component to component

//You guys can add whatever you want to this, and then use it to control objects via code at runtime smoothly.
//Just create a new class that inherits from this

//IMPORTANT NOTE: If you're adding this as a component to an existing object in the
//project, you MUST ctrl-shift-s to save the SCENE so Unity knows that the
//object has been modified and this script will be stored in the object.

public class FXScaler_Base : MonoBehaviour 
{
	public bool isInitialized = false;
	
	/// <summary>
	/// Each enable in play mode resets the effect to its pct-0 state before anything scales it.
	/// </summary>
	void OnEnable()
	{
		if(Application.isPlaying)
		{
			UpdateScale(0.0f);
		}
	}
	
	//Update per scaling call
	public virtual void UpdateScale(float pct)
	{
	}
}
