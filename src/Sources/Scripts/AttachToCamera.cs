/*
 * Looks up an object by name at Start and pins it to the main camera's position by parenting it at
 * local origin, re-applying this every frame while a main camera exists.
 */
using UnityEngine;

public class AttachToCamera : MonoBehaviour
{
	public GameObject ObjToAttach;
	public string Objname;
	// Use this for initialization
	void Start ()
	{
	
		ObjToAttach = GameObject.Find(Objname);
		if(Camera.main != null)
		{
			ObjToAttach.transform.parent = Camera.main.transform;
		}
		ObjToAttach.transform.localPosition = new Vector3(0,0,0);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Camera.main == null)
		{
			// With no main camera the object instead copies this object's world position, keeping
			// whatever parent it last had.
			ObjToAttach.transform.position = gameObject.transform.position;
		} else {
			if(Camera.main != null)
			{
				ObjToAttach.transform.parent = Camera.main.transform;
			}
			ObjToAttach.transform.localPosition = new Vector3(0,0,0);
		}
	}
}
