using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("FX/FXScaler - Line Effect")]
public class FXScaler_LineEffect : FXScaler_Base 
{
	LineEffect le;
	//SCALING VARS----------------------
	//points
	public List<Vector3> min_fixedPoints = new List<Vector3>();			public List<Vector3> max_fixedPoints = new List<Vector3>();
	//width
	public float min_startWidth = 1.0f;				public float max_startWidth = 1.0f;
	public float min_endWidth = 1.0f;				public float max_endWidth = 1.0f;
	//color
	public Color min_startColor = Color.white;		public Color max_startColor = Color.white;
	public Color min_endColor = Color.white;		public Color max_endColor = Color.white;
	//numZigs
	public int min_numZigs;							public int max_numZigs;
	//zigScale
	public float min_minZigScale;					public float max_minZigScale;
	public float min_maxZigScale;					public float max_maxZigScale;
	//zigAmp
	public float min_minZigAmp;						public float max_minZigAmp;
	public float min_maxZigAmp;						public float max_maxZigAmp;
	//tracer
	public float min_minTracerLength = 1.0f;		public float max_minTracerLength = 1.0f;
	public float min_maxTracerLength = 1.0f;		public float max_maxTracerLength = 1.0f;
	//volume
	public float min_volume = 1.0f;					public float max_volume = 1.0f;
	//pitch
	public float min_minPitch = 1.0f;				public float max_minPitch = 1.0f;
	public float min_maxPitch = 1.0f;				public float max_maxPitch = 1.0f;
	//distance
	public float min_minDistance = 5.0f;			public float max_minDistance = 5.0f;
	public float min_maxDistance = 50.0f;			public float max_maxDistance = 50.0f;
	//------------------------
	
	//grab references
	void Start()
	{
		le = this.GetComponent<LineEffect>();
		if(le == null)
		{
			Util.DebugLogWarning("FXScaler_LineEffect found on object " + this.name + " with no LineEffect component!");
			return;
		}
	}
	
	//Update per scale call
	public override void UpdateScale(float pct)
	{
		// Start does not run in edit mode, so the LineEffect is fetched here instead.
		if(!Application.isPlaying)
		{
			if(le == null)
			{
				le = this.GetComponent<LineEffect>();
			}
		}
		
		if(le == null)
			return;
		
		//square percentage for geometric distribution
		pct = Mathf.Clamp((pct * pct), 0.0f, 1.0f);
		
		//Line effect points
		//only do this if the lists match up & there are items in the lists
		if(min_fixedPoints != null && max_fixedPoints != null &&
			min_fixedPoints.Count == max_fixedPoints.Count && max_fixedPoints.Count > 0)
		{
			//for each item in list of points
			for(int i = 0; i < max_fixedPoints.Count; i++)
			{
				//Lerp points each frame
				le.fixedPoints[i] = Vector3.Lerp(min_fixedPoints[i], max_fixedPoints[i], pct);
			}
		}
		//width
		le.lineStartWidth = Mathf.Lerp(min_startWidth, max_startWidth, pct);
		le.lineEndWidth = Mathf.Lerp(min_endWidth, max_endWidth, pct);
		//color
		le.lineStartColor = Color.Lerp(min_startColor, max_startColor, pct);
		le.lineEndColor = Color.Lerp(min_endColor, max_endColor, pct);
		//numzigs, need to cast as int, or lerp a float AS an int
		le.numZigs = Mathf.RoundToInt(Mathf.Lerp(min_numZigs, max_numZigs, pct));
		//zigScale
		le.minZigScale = Mathf.Lerp(min_minZigScale, max_minZigScale, pct);
		le.maxZigScale = Mathf.Lerp(min_maxZigScale, max_maxZigScale, pct);
		//zigAmp
		le.minZigAmp = Mathf.Lerp(min_minZigAmp, max_minZigAmp, pct);
		le.maxZigAmp = Mathf.Lerp(min_maxZigAmp, max_maxZigAmp, pct);
		//tracer
		le.minTracerLength = Mathf.Lerp(min_minTracerLength, max_minTracerLength, pct);
		le.maxTracerLength = Mathf.Lerp(min_maxTracerLength, max_maxTracerLength, pct);
		//volume
		le.lineVolume = Mathf.Lerp(min_volume, max_volume, pct);
		//pitch
		le.minPitch = Mathf.Lerp(min_minPitch, max_minPitch, pct);
		le.maxPitch = Mathf.Lerp(min_maxPitch, max_maxPitch, pct);
		//distance
		le.minDistance = Mathf.Lerp(min_minDistance, max_minDistance, pct);
		le.maxDistance = Mathf.Lerp(min_maxDistance, max_maxDistance, pct);
	}
}
