/*
 * Holds one wheel's contact state: a collision flag, ground normal and position, current and
 * previous positions, and a probe created in Awake.
 */
using UnityEngine;

public class Wheel : MonoBehaviour 
{
	public int			num;	//0-3

	internal bool			collidedThisFrame = false;
	internal float			highY = 0;
	internal Vector3		groundNorm = Vector3.zero;
	internal Vector3		groundPos = Vector3.zero;
	internal Vector3		curPos;
	internal Vector3		lastPos;
	
	internal Probe			probe;
	public Transform		myTransform;

	void Awake()
	{
		myTransform = transform;

		probe = new Probe( -16645 );		
	}
}
