using UnityEngine;

public class UIPieSprite : UIImageSprite
{
	public float angle; //angle of the pie in radians
	public int totalSlices; //number of slices for the pie, must be 8 or more
	/// <summary>
	/// SetPieAngle sets this to floor(angle / 2π × totalSlices); the vertex and UV code read angle
	/// instead.
	/// </summary>
	public int currentSlice; //the current slice based on the angle
	
	public float angleOffset; //rotates the pie by this angle, in radians.
	public bool clockwise = true;
	
	public UIPieSprite()
	{		
	}
}
