using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Gameplay/Toggler")]
public class Toggler : MonoBehaviour
{
    public bool toggleAtStart = true;   // If true it's ON at the start
	public bool toggleAtEnd = false;    // If false it's ON at the end
	
	public bool localToggleOnly = false;	//whether the item should toggle on for all players or just the local player
	
	public List<Transform> objectsToToggle = new List<Transform>();
    public bool toggleChildren = false;

    public bool toggleCameraLevelOverride = false;
	public bool toggleCollision = false;
	public bool toggleEnabled = false;
	public bool toggleVisibility = false;
	
	// localy used flags for only triggering the toggle if it is supposed to be a local toggle
	private bool isPlayerInTrigger = false;
	private bool isDone = false;
	
	void OnTriggerEnter(Collider other)
	{
		// Triggers act only in local mode and only once: entering runs ToggleStart, leaving runs
		// ToggleEnd, and then isDone blocks both.
		if (!localToggleOnly || isDone) return;
		
		GameObject gameObject = other.gameObject;
		
		if (!isPlayerInTrigger && gameObject.CompareTag("Player"))
		{
			isPlayerInTrigger = true;
			ToggleStart();
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (!localToggleOnly || !isPlayerInTrigger || isDone) return;
		
		GameObject gameObject = other.gameObject;
		
		if (isPlayerInTrigger && gameObject.CompareTag("Player"))
		{
			isPlayerInTrigger = false;
			isDone = true;
			ToggleEnd();
		}
	}

    public void ToggleStart()
    {
		if (toggleAtStart)
		{
        	Toggle();
		}
    }

    public void ToggleEnd()
    {
		if (toggleAtEnd)
		{
        	Toggle();
		}
    }

	void Toggle()
	{
		if (localToggleOnly)
		{
			ToggleRPC();
		}
		else
		{
			ToggleRPC();
		}
	}
	
	[RPC]
	void ToggleRPC()
	{
		foreach (Transform t in objectsToToggle)
		{
			if (t == null)
			{
				continue;
			}
					
			ToggleTransform(t);
		}
	}
	
	void ToggleTransform(Transform t)
	{
		if (t == null)
		{
			return;
		}
						
		if (toggleCollision)
		{
			Collider c = t.GetComponent<Collider>();
			if (c != null)
			{
				// The collider is switched between solid and trigger, not disabled.
				c.isTrigger = !c.isTrigger;
			}
		}
		if (toggleEnabled)
		{
			if (t != null && t.gameObject != null)
			{
				t.gameObject.active = !t.gameObject.active;
			}
		}
		if (toggleVisibility)
		{
			Renderer r = t.GetComponent<Renderer>();
			if (r != null)
			{
				r.enabled = !r.enabled;
			}
		}
		// Every descendant is also flipped from its own current state, so an already inactive
		// child becomes active.
		if (toggleChildren)
		{
			foreach (Transform t2 in t)
			{
				ToggleTransform(t2);
			}			
		}
	}
}
