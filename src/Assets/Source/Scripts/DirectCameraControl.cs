/*
 * Moves the camera in the mode chosen by the public mode field, which is read on each Update.
 * Mouse movement since the last frame is measured first. The first Update looks up the SkaterCam
 * on this object and takes its target. On a switch into orbit or fixed mode, the matching Enter
 * method captures the current offset and distance. The per-mode update then moves the camera.
 * Free, orbit and fixed modes cast a ray against the collision mask so the camera stops at
 * geometry instead of passing through it.
 */
using UnityEngine;

public class DirectCameraControl : MonoBehaviour
{
	public enum Mode
	{
		SkaterCam, 
		FreeCam, 
		OrbitCam, 
		FixedCam, 
        ProfileCam,	// camera at a fixed offset, watching the target
        NumModes 
    };
	
	/// <summary>
	/// Layer mask shared by the free, orbit and fixed collision raycasts.
	/// </summary>
	private const int cameraCollisionMask = -16645;
	
	/// <summary>
	/// lastDX and lastDY keep last frame's processed deltas, which the orbit mode averages with the
	/// new ones.
	/// </summary>
	private float lastMouseX, lastMouseY, lastDX, lastDY;

	public Mode mode;
	/// <summary>
	/// Starts at the enum default, SkaterCam, so a component that starts in OrbitCam or FixedCam
	/// runs that mode's Enter method on its first Update.
	/// </summary>
	internal Mode lastMode;
	
	public bool orbitMode;
	
	/// <summary>
	/// Mouse deltas under mouseThresh pixels are zeroed in free and orbit modes; mouseMaxThresh
	/// clamps larger deltas in orbit mode only.
	/// </summary>
	public int mouseThresh = 3;
	public int mouseMaxThresh = 10;
	
	private GameObject target;
	
	public float cameraMoveSpeed = 5.0f;
	
	public float pitchSpeed = 0.1f;
	public float yawSpeed = -0.1f;
	
	private bool firstFrame = true;
	
	public bool fixedMode;
	
	/// <summary>
	/// Local offset from the target to the point the camera aims at. Orbit rotates it by the
	/// target's rotation, fixed rotates it by the camera's, and profile overwrites it with a
	/// world-space offset.
	/// </summary>
	internal Vector3 targetOffset = Vector3.zero;
	
	private PlayerInput input;
	
	private float deltaX, deltaY;
	
	private SkaterCam skaterCam;
	
	void Start ()
	{
		lastMouseX = Input.mousePosition.x;
		lastMouseY = Input.mousePosition.y;
		lastDX=0;
		lastDY=0;

		targetOffset=Vector3.zero;

		firstFrame = true;
	}
	
	public float orbitPitchSpeed = -1.0f;
	public float orbitYawSpeed = -1.0f;
	private float orbitDistance;
	private RaycastHit hit;
	
	private float fixedDist = 2.0f;
	
	public float offset_forward = 2.0f;
	public float offset_up = 1.5f;
	
	public float offset_right = 0f;
	
	public float look_offset_up = 2.0f;
	public float look_offset_right = 0.7f;
	public float look_offset_forward = 0f;
	
	public void Update() 
	{
        if (input == null)
        {
            input = (PlayerInput)FindObjectOfType(typeof(PlayerInput));
        }

		deltaX = Input.mousePosition.x - lastMouseX;
		deltaY = Input.mousePosition.y - lastMouseY;
		
		// Mouse motion is ignored while the pointer is within 55 pixels of the top of the screen.
		if (Input.mousePosition.y > Screen.height-55)
		{
			deltaX = deltaY = 0f;
		}
		
		// This runs before the mode-switch check, so skaterCam and target are set before
		// OrbitEnter or FixedEnter read them. It also replaces any target given earlier through
		// SetTarget.
		if (firstFrame)
		{
			firstFrame = false;
			
			skaterCam = GetComponent<SkaterCam>();
			if (skaterCam)
			{
				target = skaterCam.target.gameObject;
			}
		}
		
		// Only orbit and fixed modes need an entry step; the other modes start from the camera's
		// current transform.
		if (mode != lastMode)
		{
			// state switch
			switch (mode)
			{
				case Mode.OrbitCam:				OrbitEnter();
					break;
				case Mode.FixedCam:				FixedEnter();
					break;
			}
		}
		
		switch (mode)
		{
			case Mode.SkaterCam:				skaterCam.LateTick();
				break;
			case Mode.FreeCam:					UpdateFreeCam();
				break;
			case Mode.OrbitCam:					UpdateOrbitCam();
				break;
			case Mode.FixedCam:					UpdateFixedCam();
				break;
			case Mode.ProfileCam:				UpdateProfileCam();
				break;
		}

		// The deltas stored here are the zeroed, clamped or smoothed values left by the mode that
		// ran, not the raw mouse movement.
		lastMode = mode;
		lastMouseX = Input.mousePosition.x;
		lastMouseY = Input.mousePosition.y;
		lastDX = deltaX;
		lastDY = deltaY;
	}
	
	private void UpdateFreeCam()
	{
		// The position before this frame's movement is the start of the collision ray below.
		Vector3 lastPos = transform.position;

        if (Input.GetKey("w"))
		{
			transform.position += transform.forward * cameraMoveSpeed * Time.deltaTime;
		}
		if (Input.GetKey("s"))
		{
			transform.position -= transform.forward * cameraMoveSpeed * Time.deltaTime;
		}
		if (Input.GetKey("a"))
		{
			transform.position -= transform.right * cameraMoveSpeed * Time.deltaTime;
		}
		if (Input.GetKey("d"))
		{
			transform.position += transform.right * cameraMoveSpeed * Time.deltaTime;
		}
		if (Input.GetKey("q"))
		{
			transform.position += transform.up * cameraMoveSpeed * Time.deltaTime;
		}
		if (Input.GetKey("e"))
		{
			transform.position -= transform.up * cameraMoveSpeed * Time.deltaTime;
		}
		
		// Arrow keys strafe like a and d, so holding both pairs doubles the speed.
		if (Input.GetKey("left"))
		{
			transform.position -= transform.right * cameraMoveSpeed * Time.deltaTime;
		}
		if (Input.GetKey("right"))
		{
			transform.position += transform.right * cameraMoveSpeed * Time.deltaTime;
		}
		
		// prevent going through the geo
		if (Physics.Raycast(lastPos, (transform.position - lastPos).normalized, out hit, 
			(transform.position - lastPos).magnitude + 1.0f, cameraCollisionMask))
		{
			// The ray covers the move plus one extra unit. On a hit, the camera is put one unit
			// back from the hit point along the direction it moved.
			transform.position = hit.point - (transform.position - lastPos).normalized;
		}
		
		if (Input.GetMouseButton(0))
		{
			if (Mathf.Abs(deltaX) < mouseThresh)
			{
				deltaX=0f;
			}
			if (Mathf.Abs(deltaY) < mouseThresh)
			{
				deltaY=0f;
			}
			
			// Vertical mouse motion changes pitch and horizontal motion changes yaw, and roll is
			// forced to zero. For example, a 10 pixel move right with yawSpeed -0.1 turns the yaw
			// by -1 degree.
			transform.rotation=Quaternion.Euler
				(transform.rotation.eulerAngles.x + (deltaY * pitchSpeed), 
				 transform.rotation.eulerAngles.y + (deltaX * yawSpeed),
				 0f);
		}
	}
	
	public void OrbitEnter()
	{
		targetOffset = skaterCam.currentTargetOffset;
		
		// Distance is measured to the target's origin, not to the offset point, so the first orbit
		// frame may jump slightly.
		orbitDistance = (transform.position-target.transform.position).magnitude;
		
		Util.DebugLog ("target Offset "+targetOffset);
	}
	
	private void UpdateOrbitCam()
	{
		// w and s change the orbit distance. The other keys move the pivot along the target's
		// local axes at one unit per second.
		if (Input.GetKey("w"))
		{
			orbitDistance -= cameraMoveSpeed * Time.deltaTime;
		}
		if (Input.GetKey("s"))
		{
			orbitDistance += cameraMoveSpeed * Time.deltaTime;
		}
		if (Input.GetKey("a"))
		{
			targetOffset.z -= Time.deltaTime;
		}
		if (Input.GetKey("d"))
		{
			targetOffset.z += Time.deltaTime;
		}
		if (Input.GetKey("up"))
		{
			targetOffset.y -= Time.deltaTime;
		}
		if (Input.GetKey("down"))
		{
			targetOffset.y += Time.deltaTime;
		}
		if (Input.GetKey("left"))
		{
			targetOffset.x -= Time.deltaTime;
		}
		if (Input.GetKey("right"))
		{
			targetOffset.x += Time.deltaTime;
		}
		// Toggles the time multiplier between 1 and 0; any value other than 1 becomes 1.
		if (Input.GetKeyDown("p"))
		{
			if (PersistentData.instance.magicSlowDownTimeMult == 1f)
			{
				PersistentData.instance.magicSlowDownTimeMult=0f;
			}
			else
			{
				PersistentData.instance.magicSlowDownTimeMult=1f;
			}
		}
		
		// the point we orbit around
		Vector3 base_pos = target.transform.position + 
					target.transform.rotation * targetOffset;

		if (Input.GetMouseButton(0))
		{
			if (Mathf.Abs(deltaX) < mouseThresh)
			{
				deltaX=0f;
			}
			if (Mathf.Abs(deltaY) < mouseThresh)
			{
				deltaY=0f;
			}
			
			// Example: a raw deltaX of 20 is clamped to 10, then averaged with a lastDX of 4 to
			// give 7.
			if (Mathf.Abs(deltaX) > mouseMaxThresh)
			{
				deltaX = mouseMaxThresh * Mathf.Sign(deltaX);
			}
			if (Mathf.Abs(deltaY) > mouseMaxThresh)
			{
				deltaY = mouseMaxThresh * Mathf.Sign(deltaY);
			}
			
			// smoothing attempt
			if (deltaX != 0)
			{
				deltaX = (deltaX+lastDX)/2;
			}
			if (deltaY != 0)
			{
				deltaY = (deltaY+lastDY)/2;
			}
			
			// The camera is put orbitDistance behind the pivot along its current forward. It is
			// then moved sideways and up by amounts scaled by that distance, so the turn rate
			// stays similar at any range. Finally it is aimed back at the pivot. The next frame
			// resets the distance, so sideways drift does not add up.
			transform.position=base_pos -	(transform.rotation * Vector3.forward * orbitDistance);
			
			Vector3 toTarget = base_pos - transform.position;
			
			fixedDist = toTarget.magnitude;
			
			transform.position+=transform.right * deltaX * orbitYawSpeed * Time.deltaTime * fixedDist;
			transform.position+=transform.up * deltaY * orbitPitchSpeed * Time.deltaTime * fixedDist;
			
			toTarget = (base_pos - transform.position);
			
			transform.rotation=Quaternion.LookRotation(toTarget.normalized);
		}
		else
		{	
			// With no mouse drag, only the distance and pivot change; the viewing direction is
			// kept.
			transform.position=base_pos -	(transform.rotation * Vector3.forward * orbitDistance);
		}
		
		// prevent going through the geo
		if (Physics.Raycast(base_pos, (transform.position - base_pos).normalized, out hit, 
			(transform.position - base_pos).magnitude, cameraCollisionMask))
		{
			// orbitDistance shrinks to the hit distance and keeps that value, so the camera stays
			// close after the obstacle is gone.
			transform.position = hit.point;
			orbitDistance = (base_pos - transform.position).magnitude;
		}
	}
	
	public void FixedEnter()
	{
		targetOffset = skaterCam.currentTargetOffset;

		// Unlike OrbitEnter, this measures to the offset point. The value is stored in fixedDist,
		// which orbit mode also overwrites.
		fixedDist = (target.transform.position + target.transform.rotation*targetOffset - transform.position).magnitude;
	}
	
	private void UpdateFixedCam()
	{
		// The camera's rotation never changes in this mode, so it follows the target from a fixed
		// direction and distance.
		transform.position = target.transform.position + 
			transform.rotation*targetOffset - 
			(transform.rotation * Vector3.forward * fixedDist);

		if (Physics.Raycast(target.transform.position+transform.rotation*targetOffset, (transform.position - (target.transform.position+transform.rotation*targetOffset)).normalized, 
			out hit, (transform.position - (target.transform.position+transform.rotation*targetOffset)).magnitude, cameraCollisionMask))
		{
			// Only the position is pulled in; fixedDist is unchanged, so the camera moves back out
			// once the line is clear.
			transform.position = hit.point;
		}
	}
	
	private void UpdateProfileCam()
	{
		// The camera and the look point are both placed along the target's own axes, so the view
		// turns with the target.
		targetOffset = 	target.transform.forward * offset_forward +
						offset_up * target.transform.up +
						offset_right * target.transform.right;

		transform.position = target.transform.position + targetOffset;

		Vector3 lookTarget = 
			target.transform.position + 
			look_offset_up * target.transform.up + 
			look_offset_right * target.transform.right +
			look_offset_forward * target.transform.forward;

		Vector3 lookDir = (lookTarget - transform.position);
	
		transform.rotation = Quaternion.LookRotation(lookDir.normalized);
	}
	
	public void SetTarget(Transform t)
	{
		// MainStage calls this through SendMessage after spawning; the first Update still replaces
		// it with the SkaterCam target.
		target=t.gameObject;
	}
}
