/*
 * Debug aid for a Skater: draws a short green line from its origin along its local forward axis
 * and prints its locomotion state as a label at its screen position each GUI pass.
 */
using UnityEngine;

[RequireComponent(typeof(Skater))]
public class SkaterDebug : MonoBehaviour
{
	Skater	skater;
	Camera	cam;
	
	LineRenderer debugLines;
	
	void Awake()
	{
		skater = GetComponent<Skater>();
	}
	
	
	public void Start()
	{
		debugLines = skater.gameObject.AddComponent<LineRenderer>();
		debugLines.useWorldSpace = false;
		debugLines.enabled = true;
		debugLines.SetVertexCount( 2 );
		debugLines.SetColors( Color.green, Color.green );
	}
	
	void LateUpdate () 
	{
		// Applying the rotation and then its inverse gives back Vector3.forward, so in local space
		// the line runs one unit ahead of the skater's origin.
		Vector3 dir = skater.gameObject.transform.rotation * Vector3.forward;
		dir = Quaternion.Inverse( skater.gameObject.transform.rotation ) * dir;
		debugLines.SetPosition( 0, new Vector3(0,0,0) );
		debugLines.SetPosition( 1, dir );
	}
	
	void OnGUI()
	{
		GUI.depth = 90;
		GUI.color = Color.black;
		
		// The label is centred on the skater's projected position in an 80 by 40 box.
		Vector3 modelScreenPos = Camera.main.WorldToScreenPoint( skater.gameObject.transform.position );
		
		Rect rec = new Rect( modelScreenPos.x-40, modelScreenPos.y-20, 80, 40 );

		GUI.Label( rec, skater.lState.ToString() );
	}
}
