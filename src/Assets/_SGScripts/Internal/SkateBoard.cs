using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The SkateBoard Class
/// 
/// this class does the physics of the skateboard and related activities, like collision, grinding and terrain sensitive sounds
/// </summary>

public class SkateBoard : MonoBehaviour {
	/// <summary>
	/// Layer mask used by every raycast in this class.
	/// </summary>
	private const int noWheelMask = -16645;			// every layer the wheels collide with

	internal Skater skater;
	private float epsilonSpeed { get { return skater.riding.epsilonSpeed; } }
	internal Vector3 groundNormal;					// normal of the ground, pressed down by the wheels
	internal GameObject groundObject;
	internal GameObject grindObject;
	public bool collideDebug;
	public bool bDebugLines;
	internal Wheel[] wheel;
	public float bonkStepHeight = 0.1f;				// used to check if we hit at bonk angle or just go forward
	internal float bonkDot = -0.707f;					// above this we will always reflect or swerve depending on player input
	internal float airBonkDot = -0.866f;				// above this we will reflect, below this we will bonk
	public float reflectDot = 0.7f;					// steepnest we will reflect if we are also pressing a direction into the bonk
	internal float bounceSpeed = 3f;					// above this we will not reflect, but instead bail- expressed in units per second
	public float bounceSpeedToughnessLevel1 = 3f;
	public float bounceSpeedToughnessLevel100 = 12f;
	public float skaterToBoardLerp = 0.1f;			// how long to take to lerp skaters orientation to the board
	public float landingIdealRotLerp = 1f;			// how fast to lerp board when landing
	public float skaterToBoardPitchThreshold = 30f;	// if the skater is too way to far off the ground, we will override the slope and use vertical
	public float skaterFastSpeed = 9f;				// how fast we are going before we can pop a trick
	public float noReactReflectDot = 0.9f;			// too weird of an angle?  lets not try and learn how to hit it...
	internal float terrainPitch = 1f;				// slow things down on these here rough terrains
	public float grindGripBuffer = 2f;
	private Ray ray = new Ray();
	public float groundFollowingMaxAngleUpSlope = .5f;	// wheels need to agree on this much 60 degrees about where the ground surface is
	public float groundFollowingMaxAngleDownSlope = .86f; // 30 degrees

	/// <summary>
	/// each frame, we move the wheels out to a new proposed position
	/// we check for ground there, and if found, the wheels are set to that position
	/// we look at the vector between the wheels to determine how the board should be rotated
	/// </summary>
	private Vector3[] boardCorner = new Vector3[4];
	private Vector3[] localCorner = new Vector3[4];
	private Vector3 groundPoint;
	private RaycastHit hit = new RaycastHit();
	private RaycastHit hit1 = new RaycastHit();	// need 2 results for the wall check, so the second test writes to this one instead
	private Collider lastCollider;
	private float soundTimer = 0;					// allow occasional bail sounds but not more until timer expires
	public SkateAnimator legAnimator;
	private int wheelIteration = 0;
	private int wheelsColliding = 0;
	public bool buPing = false;
	private int wheelsCollidingWithNotWall = 0;
	public float skaterSlopeLerp = 5f;
	public float minTimeBetweenBails = 0.33f;	// everything time we bail, the sounds and sparks go off.. this is the minumum delay between them
	private bool canPlaySound = true;
	private Vector3 boardUp;					// the up of the board as we check vs the wheels
	/// <summary>
	/// Cleared at the start of each FixedUpdate.
	/// </summary>
	private List<GameObject> objectsCheckedForGrindThisFrame = new List<GameObject>();
	internal BoardAnimationSoundEvents boardSounds;
	private int frame = 0;						// created so we can debug and step through a curve
	private int counter = 0;                    // created so we can debug and step through a curve
	private Vector3 lastPelvisPos;              // used to put a ray cast between the old pelvis and new to make sure we don't pass into a wall
	private float safePosTimer = 0f;
	private Vector3[] wheelPenetration = new Vector3[4];
	private bool twoPassed = false;
	private bool twoBehind = false;
	
	private int grindIndex = 0;
	private int grindIndex2 = 0;
	
	// things passed around to indicate how to reset the board after a collision
	internal bool bBounce = false;
	internal bool bReflect = false;
	private bool bSlide = false;
	private bool bPenetrate = false;

	internal float probeLength;

	public float cornerCollisionSmackHelpUp = 0.05f;

	/// <summary>
	/// The half extents are 0.1, 0.04 and 0.6, so the top face is at y 0.065.
	/// </summary>
	internal Vector3 boxCenter = new Vector3(0f, 0.025f, 0f);
	internal Vector3 boxSize   = new Vector3(0.2f, 0.08f, 1.2f);	// board collision size

	private float ballRadius = 0.025f; // wheel radius

	private SplineRail grindSpline = null;

	public bool grindDebug = false;

	internal TerrainType wheelTerrain;
	internal TerrainType boardTerrain;
	internal TerrainType bodyTerrain;

	internal TerrainTypeCollider ttc = null;
	private Vector2 curLightmapCoord = Vector2.zero;

	public Transform myTransform;

	/// <summary>
	/// Returns this transform itself when it has no parent.
	/// </summary>
	private Transform GetTopParent()
	{
		Transform s = myTransform.parent;
		if (s == null)
			return myTransform;

		while (s.parent != null)
			s = s.parent;
		return s;
	}
	
	private void Awake()
	{
		myTransform = transform;
		wheel = GetComponentsInChildren<Wheel>();
		// Everything else indexes wheel[0..3] directly, so four Wheel children are required.
		if (wheel.Length != 4)
			Util.DebugLog("board needs 4 wheels");

		if (objectsCheckedForGrindThisFrame == null)
			objectsCheckedForGrindThisFrame = new List<GameObject>();
		
		groundObject = null;
	}
	
	internal Vector3 lastPos = new Vector3();
	internal Quaternion lastRot = new Quaternion();
	internal Vector3 boardVel = new Vector3();

	public void Reset() {
		// Every wheel collapses onto its current transform, so the next sweep has zero length.
		lastPos = myTransform.position;
		lastRot = myTransform.rotation;
		for (int i = 0; i < 4; i++) {
			wheel[i].curPos = wheel[i].myTransform.position;
			wheel[i].lastPos = wheel[i].myTransform.position;
			wheel[i].groundPos = wheel[i].myTransform.position;
			wheel[i].groundNorm = lastRot * Vector3.up;
			wheel[i].collidedThisFrame = false;
		}
		groundNormal = lastRot * Vector3.up;
		lastPelvisPos = skater.pelvis.position;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		// skater must be assigned before Start runs; the lines below use it.
		if (skater == null)
			Util.DebugLog("this board should only be created by a Skater");
		
		boardSounds = skater.GetComponentInChildren<BoardAnimationSoundEvents>();
		legAnimator = skater.GetComponentInChildren<SkateAnimator>();
		
		// Bottom-face corners around the outline: 0 (-0.1,0.025,0.6), 1 (0.1,0.025,0.6), 2
		// (0.1,0.025,-0.6), 3 (-0.1,0.025,-0.6). The loop order lets (i+1)%4 walk the edges.
		boardCorner[0] = boxCenter + boxSize / 2;
		boardCorner[0].y = boxCenter.y;
		boardCorner[1] = boardCorner[0];
		boardCorner[0].x -= boxSize.x;
		boardCorner[2] = boardCorner[1];
		boardCorner[2].z -= boxSize.z;
		boardCorner[3] = boardCorner[0];
		boardCorner[3].z -= boxSize.z;

		Reset();
		
		// Board stats come from the equipped inventory board when there is one.
		if (PersistentData.instance.theBoardItem != null)
		{
			BoardStatDetails sd = PersistentData.instance.theBoardItem.board;
			
			skater.stats.spinStat = sd.acrobatics;
			skater.stats.speedStat = sd.speed;
			skater.stats.toughStat = sd.toughness;
			skater.stats.airControlStat = sd.airControl;
			skater.stats.bigAirStat = sd.airTime;
		}
		else
		{
			Util.DebugLog("missing board inventory -- will use defaults");
		}
	}

	/// <summary>
	/// Fixed update is called by the skater to synch up.
	/// </summary>
	public void FixedUpdate()
	{
		objectsCheckedForGrindThisFrame.Clear();
		// Once the bail cooldown has started, the timer grows by the fixed timestep each step
		// until it reaches minTimeBetweenBails.
		if (canPlaySound == false)
			soundTimer += Time.deltaTime;

		if (soundTimer >= minTimeBetweenBails)
			canPlaySound = true;

		// Fallback bonk threshold from the toughness stat. For example, with level 1 = 3 and level
		// 100 = 12, stat 100 gives sqrt 10 / 10 = 1, so 12. Stat 1 gives 3 + 9 × 0.1 = 3.9, and
		// stat 0 gives 3. When the skater has stats, BonkSpeed() replaces this value.
		bounceSpeed = (bounceSpeedToughnessLevel1 + (bounceSpeedToughnessLevel100 - bounceSpeedToughnessLevel1)*Mathf.Sqrt(SkaterRPG.toughnessStat)/10.0f);
		if ((skater != null) && (skater.stats!=null))
			bounceSpeed = skater.stats.BonkSpeed();
	}
	
	public void LateReplay()
	{
		// Replay reuses the live collision path with the recorded velocity.
		boardVel = skater.velocity;
		Late();
	}

	/// <summary>
	/// Gets the wheel with the given number.
	/// </summary>
	public Wheel GetWheel(int wheelNum)
	{
		for (int i = 0; i < 4; i++)
		{
			if (wheel[i].num == wheelNum)
				return wheel[i];
		}
		return null;
	}

	public Vector3 GetGroundNormalFrontWheels()
	{
		return GetGroundNormalFromWheels(0, 1);
	}

	public Vector3 GetGroundNormalBackWheels()
	{
		return GetGroundNormalFromWheels(2, 3);
	}

	public Vector3 GetGroundNormal()
	{
		return GetGroundNormalFromWheels(0, 3);
	}

	/// <summary>
	/// Averages the ground normals of a range of wheels and stores the result as the ground normal
	/// </summary>
	public Vector3 GetGroundNormalFromWheels(int firstIndex, int lastIndex)
	{
		Vector3 sum = Vector3.zero;
		int count = 0;

		// While snapping through the air, average the wheels that did not touch; otherwise average
		// those that did.
		if ((skater.groundSnapping || skater.launching) && !skater.landing && skater.iAir &&
		    (skater.lState != Skater.Loco.PreFalling) && (skater.lState != Skater.Loco.VertPreFalling))
		{
			for (int i = firstIndex; i < lastIndex + 1; i++)
			{
				if (!wheel[i].collidedThisFrame)
				{
					count++;
					sum += wheel[i].groundNorm;
				}
			}
		}
		else
		{
			for (int i = firstIndex; i < lastIndex + 1; i++)
			{
				if (wheel[i].collidedThisFrame)
				{
					count++;
					sum += wheel[i].groundNorm;
				}
			}
		}

		// The average is not renormalised; two differing normals give a vector shorter than 1.
		// With no qualifying wheel the previous value is kept.
		if (count > 0)
			groundNormal = sum / count;

		return groundNormal;
	}

	/// <summary>
	/// Averages the wheel positions to find the ground point under the board
	/// </summary>
	public Vector3 GetGroundPoint()
	{
		Vector3 sum = Vector3.zero;
		int count = 0;

		if ((skater.groundSnapping || skater.launching) && !skater.landing && skater.iAir &&
		    (skater.lState != Skater.Loco.PreFalling) && (skater.lState != Skater.Loco.VertPreFalling))
		{
			for (int i = 0; i < 4; i++)
			{
				if (!wheel[i].collidedThisFrame)
				{
					count++;
					sum += wheel[i].curPos;
				}
			}
		}
		else
		{
			for (int i = 0; i < 4; i++)
			{
				if (wheel[i].collidedThisFrame)
				{
					count++;
					sum += wheel[i].curPos;
				}
			}
		}

		if (count > 0)
			return sum / count;

		// With no qualifying wheel, this falls back to the last probe hit point.
		return groundPoint;
	}

	public Vector2 GetGroundLightmapCoords()
	{
		if ((skater.groundSnapping || skater.launching) && !skater.landing && skater.iAir &&
		    (skater.lState != Skater.Loco.PreFalling) && (skater.lState != Skater.Loco.VertPreFalling))
		{
			return curLightmapCoord;
		}

		// The lightmap coordinate holds only after a wheel contact; otherwise it is zero.
		if (skater.iWheelCollided)
			return curLightmapCoord;

		return Vector2.zero;
	}

	private bool DismountingThisObject(GameObject obj)
	{
		if (skater.lState != Skater.Loco.Dismounting)
			return false;

		if (obj == skater.grindObj)
			return true;

		// The grind object and its direct children count, and only while dismounting.
		if (obj.transform.parent && (obj.transform.parent.gameObject == skater.grindObj))
			return true;

		return false;
	}
	
	/// <summary>
	/// Late this instance.  LateUpdate is called by the skater after setting up the skater's velocity
	/// </summary>
	public void Late()
	{
		// wait until done initializing to 
		if (!skater.ready)
			return;

		// we only do stuff if we have a good groundNormal
		if (groundNormal == Vector3.zero)
			return;

		// Seed boardVel from the skater. Collision responses overwrite it, and it is written back
		// below unless bailing.
		boardVel = skater.velocity;
		SynchBoardToSkater();
		// Cleared each frame; the grind checks during Wheels and TestAir set it again.
		skater.grindOn = false;

		// Core part - spin the wheels, put board and spin it, fit the wheels to any terrain If we are not bailing

		// if we are bailing, we ignore wheel collision and rotate as the board wants
		if (skater.lState != Skater.Loco.Bailing)
		{
			// Wheels must run after SynchBoardToSkater so the sweeps start from the animated pose.
			Wheels();

			// if we are bailing or grinding or 
			if (!skater.iGrind && !skater.iBail)
			{
				skater.boardBone.position = myTransform.position;
				skater.boardBone.rotation = myTransform.rotation;

				TestAir();
				
				SetSkaterIdealRot();
			}
		}

		if (!skater.iBail)
		{
			skater.velocity = boardVel;

			// SETUP for the next frame, we hold these to test if the board has moved through a hard surface
			if (buPing)
				Util.DebugLog("temp lastPos "+lastPos+" newPos "+myTransform.position);
			// These become next frame's sweep start. While bailing they stay at the last frame
			// without a bail.
			lastPos = myTransform.position;
			lastRot = myTransform.rotation;

			for (int i = 0; i < 4; i++)
			{
				wheel[i].lastPos = wheel[i].myTransform.position;
				if (buPing) Util.DebugLog(frame+" "+i+" lateDone wheel "+wheel[i].lastPos);
			}
		}
	}
	
	
	
	/// <summary>
	/// Posts the anim setting the rotation and position of the skater.
	/// </summary>
	public void PostAnim()
	{
		if (skater.inShopMode)
			return;
		
		if (!skater.iBail && skater.ready)
		{
			skater.boardBone.position = myTransform.position;
			skater.boardBone.rotation = myTransform.rotation;

			SetSkaterIdealRot();
		}
		
		// Leg IK runs after the board bone has been placed.
		if (!skater.iBail && (legAnimator != null) && !skater.stopIK )
		{
			legAnimator.LateTick();
		}
	}
	
	/// <summary>
	/// Wheels the collisions -- loops CheckWheelCollisions() after setting up global vars
	/// </summary>
	private void Wheels()
	{
		// Contacts are rebuilt from scratch every frame.
		for (int i =0; i < 4; i++)
			wheel[i].collidedThisFrame = false;

		frame += 1;
		
		bool bGoodResult = false;

		counter = 0;
		int goodWheels = 0;
		int numBadPositions = 6;
		
		lastCollider = null;
		
		// Repeat the sweep-and-fit until two passes finish without a collision response, up to six
		// passes. Each pass starts from the wheel positions the previous pass produced.
		while (!bGoodResult && (counter < numBadPositions))
		{
			// initialize these global vars
			bBounce = false;
			bReflect = false;
			bSlide = false;
			bPenetrate = false;
			wheelIteration = counter;
			++counter;
						
			CheckWheelCollision();
			
			// at the end of this function, we assume our wheel position are good wrt collision. 
			// the part of the wheels that are supposed to suck into hills are in new positions and the cylinder part of the wheels 
			// are transformed down of they are hanging down or whatever
			WheelsToBoardRotationAndElevation();
			
			// A pass counts as clean only if none of the four response flags was set. The two
			// clean passes do not have to be consecutive.
			if (!bSlide && !bReflect && !bBounce && !bPenetrate)
				++goodWheels;
			
			if (goodWheels > 1)
				break;
		}
		
		// Using all six passes counts as a failure and bails the skater. This also happens when
		// the sixth pass was the second clean one, because the break still leaves counter at 6.
		if (counter == numBadPositions)
		{
			skater.iBail = true;
			if (collideDebug)
				Util.DebugLog("wheels tried too many collides");
		}
		
		// Check to see if the board is in the air and set iAir
		skater.iAir = false;
		TestAir();

		SetGroundTerrain(lastCollider);

	}

	/// <summary>
	/// Checks the wheel collision including nearby rail segments to the CheckObjectForGrind()
	/// This function also takes the wheel out of the ground and re-aligns the board to the wheels
	/// </summary>
	private void CheckWheelCollision()
	{
		wheelsColliding = 0;
		wheelsCollidingWithNotWall = 0;

		boardUp = myTransform.up;
		for (int i = 0; i < 4; i++)
		{
			wheelPenetration[i] = Vector3.zero;
			// Sweep each wheel from where it was at the end of last Late() to where it is now. The
			// ray starts one wheel radius above the contact point and is exactly as long as this
			// frame's travel, so only surfaces crossed this frame are found.
			ray.origin = wheel[i].lastPos + boardUp * ballRadius;

			ray.direction = (wheel[i].myTransform.position - wheel[i].lastPos);
			float checkDistance = (wheel[i].myTransform.position - wheel[i].lastPos).magnitude;


			if (Physics.Raycast(ray, out hit, checkDistance, noWheelMask))
			{
				if (bDebugLines)
					Debug.DrawLine(ray.origin, wheel[i].myTransform.position + boardUp * ballRadius ,Color.red);

				lastCollider = hit.collider;
				
				++wheelsColliding;
				if (!skater.iWheelCollided)
				{
					curLightmapCoord = Vector2.zero;
				}

				skater.iWheelCollided = true;

				// 0.5 accepts surfaces whose normal is within 60 degrees of the board's up.
				// Steeper hits fall through to the raised wall ray below.
				if (Vector3.Dot(hit.normal, boardUp) > groundFollowingMaxAngleUpSlope)
				{
					// dont snap to surfaces that are normal down
					if ((hit.normal.y > 0.01f)||(skater.groundSnapping))
					{
						if (!TagComponent.IsNoRideOrRoll(lastCollider.gameObject))
						{
							++wheelsCollidingWithNotWall;
							groundObject = lastCollider.gameObject;
							skater.iWheelCollided = true;

							wheel[i].collidedThisFrame = true;
							wheel[i].groundNorm = hit.normal;
							// The wheel centre sits one radius off the surface along the hit
							// normal.
							wheel[i].curPos = hit.point + (ballRadius * hit.normal);

							if (curLightmapCoord == Vector2.zero)
							{
								curLightmapCoord = hit.lightmapCoord;
							}
							
							if (bDebugLines)
								Debug.DrawLine(wheel[i].lastPos,wheel[i].curPos, Color.gray);
							
							// THIS IS THE WALL LETS GO THROUGH SOLUTION!  LOOK AT THE NUMBERS
							Vector3 pathTaken = (wheel[i].curPos - wheel[i].lastPos);
							// Travel left over after the hit is re-applied along the surface
							// plane, so the wheel slides on instead of stopping dead. For example,
							// a 0.3 move that hits after 0.1 slides the remaining 0.2 in-plane. A
							// ray straight into the surface has no in-plane part and gets no
							// slide.
							float capDist = checkDistance - pathTaken.magnitude;
							float distDotNorm = Vector3.Dot(ray.direction, hit.normal);
							Vector3 inPlane = ray.direction - distDotNorm * hit.normal;
							
							if (bDebugLines)
								Debug.DrawLine(wheel[i].curPos, wheel[i].curPos+inPlane.normalized*capDist, Color.gray);
							
							wheel[i].curPos += inPlane.normalized * capDist;
							// END OF THE WALL TEST

							if (skater.noBoardRotFromColl)
							{
								Vector3 delta = wheel[i].myTransform.position - wheel[i].lastPos;
								// Depth the wheel moved into the surface along the normal. A
								// positive value means it went in, and the wheel is pushed back
								// out by that much along the normal. The push is summed with the
								// other wheels after the loop.
								float displacement = Vector3.Dot(delta, -hit.normal);

								if (collideDebug) Util.DebugLog(frame+" : "+counter+" "+i+" collision displacement "+displacement+" norm "+hit.normal + " delta "+delta.x+" "+delta.y+" "+delta.z+" hitNorm "+hit.normal+" myUp "+boardUp);
								
								if (displacement < 0)
								{
									wheelPenetration[i] = -hit.normal * (displacement);
									Util.DebugLog("WTF WALL SUCKING!  What does it mean?");
								}
								else
								{
									wheelPenetration[i] = hit.normal * (displacement);
								}

								bSlide = true;
							}
						
							if (collideDebug) Util.DebugLog(frame+" : "+counter+" "+i+" - collision old->new - surface match "+wheel[i].curPos + " lastPos "+wheel[i].lastPos+" wheel "+i+" hit "+hit.point+" norm " +hit.normal + " slide "+inPlane.normalized*capDist);

							if (bDebugLines)
								Debug.DrawLine(hit.point, hit.point + boardUp * 0.05f, Color.magenta);
							
							if (bDebugLines)
								Debug.DrawLine(hit.point, hit.point - myTransform.right * 0.05f, Color.magenta);
						
							// This wheel is resolved, so skip the raised wall ray and the downward
							// ground probe for it.
							continue;
						}
					}
				}
				// Raise the sweep by cornerCollisionSmackHelpUp (0.05) to test whether the board
				// body, not just the wheel, meets the obstacle. If the raised ray misses, the
				// obstacle was a low edge, and board and skater are lifted by the same 0.05.
				ray.origin += boardUp * cornerCollisionSmackHelpUp;

				if (Physics.Raycast(ray, out hit1, checkDistance, noWheelMask))
				{
					if (bDebugLines)
						Debug.DrawLine(ray.origin, wheel[i].myTransform.position, Color.black);
					
					// -0.707 keeps hits up to 135 degrees from board up. Anything more upside down
					// is ignored.
					if (Vector3.Dot(hit1.normal, boardUp) > -0.707f)
					{
						// Only the first wheel that triggers a response in a pass calls
						// HandleBoardCollision. Later wheels in the same pass are only logged.
						if (!bBounce && !bReflect && !bSlide)
						{
							if (collideDebug) Util.DebugLog(frame+" : "+counter+" "+i+" - collision old->new - steep "+ hit1.normal+" wheel Pos "+wheel[i].myTransform.position+" pnt "+hit1.point+" last pnt "+wheel[i].lastPos+ " normDotskater "+Vector3.Dot(hit1.normal, skater.myTransform.up));
		
							HandleBoardCollision(hit1.normal, wheel[i].lastPos + boardUp * ballRadius, wheel[i].myTransform.position + boardUp * ballRadius, i);

							if (collideDebug && skater.iBail) Util.DebugLog("bail at "+hit.point+" landing point "+skater.jumping.landPos);
							
							if (bBounce || bReflect || bSlide || bPenetrate)
							{
								Vector3 displacement2 = wheel[i].myTransform.position - wheel[i].lastPos;
								float outDist = Vector3.Dot(displacement2, -hit1.normal);
								if (collideDebug) Util.DebugLog(frame+" : "+counter+" "+i+" collision displacement "+outDist+" norm "+hit1.normal);
								
								if (outDist < 0)
								{
									wheelPenetration[i] = -hit.normal * (outDist);
								}
								else
								{
									wheelPenetration[i] = hit.normal * (outDist);
								}
								
							}
						}
						else
						{
							if (collideDebug) Util.DebugLog(frame+" : "+counter+" wheel hits too stepp but already reflect or something "+hit1.normal+" idealUp "+skater.idealRotation * Vector3.up+" w "+i);
						}
						
					}
					else
					{
						if (collideDebug) Util.DebugLog(frame+" : "+counter+" : "+i+ " upside down hit prolly fuxing shite up "+skater.lState);
						if (collideDebug) Util.DebugLog(frame+ "- shite "+ hit1.normal+" wheel Pos "+wheel[i].myTransform.position+" pnt "+hit1.point+" last pnt "+wheel[i].lastPos+ " normDotskater "+Vector3.Dot(hit1.normal, skater.myTransform.up)+" w "+i);
					}

					if (collideDebug) Util.DebugLog(frame+" : "+counter+" wheel hitting wall");
				}
				else
				{
					myTransform.position += boardUp * cornerCollisionSmackHelpUp;
					skater.myTransform.position += boardUp * cornerCollisionSmackHelpUp;
					if (collideDebug) Util.DebugLog(frame+" : "+counter+" : "+i+ " wheel hit steep BUT board is ok ");
				}
				
				// board hit terrain
				if (bDebugLines)
					Debug.DrawLine(hit.point, hit.point + boardUp * 0.05f, Color.magenta);
				
				if (bDebugLines)
					Debug.DrawLine(hit.point, hit.point - myTransform.right * 0.05f, Color.magenta);
				
				continue;
			}

			// right got here we didn't hit a wall or a rail
			float length = 7f;
			// The probe starts 7 radii (0.175) above the wheel and runs 14 radii (0.35) down. It
			// therefore finds ground up to 0.175 below the wheel along the board's down axis.
			ray.origin = wheel[i].myTransform.position + boardUp * ballRadius * length;

			ray.direction = -boardUp;

			if (wheelIteration == 1)
			{
				if (bDebugLines)
					Debug.DrawLine(ray.origin, ray.origin +  ray.direction * ballRadius * 6f,Color.green);
				
				if (bDebugLines)
					Debug.DrawLine(wheel[i].myTransform.position, wheel[i].myTransform.position + myTransform.forward * 0.05f, Color.green);
				
				if (bDebugLines)
					Debug.DrawLine(wheel[i].myTransform.position, wheel[i].myTransform.position + myTransform.right * 0.05f, Color.green);
			}
			else
			{
				if (bDebugLines)
					Debug.DrawLine(ray.origin, ray.origin +  ray.direction * ballRadius * 6f, Color.yellow);
				
				if (bDebugLines)
					Debug.DrawLine(wheel[i].myTransform.position, wheel[i].myTransform.position + myTransform.forward * 0.05f, Color.yellow);
				
				if (bDebugLines)
					Debug.DrawLine(wheel[i].myTransform.position, wheel[i].myTransform.position + myTransform.right * 0.05f, Color.yellow);
			}
			bool ignoreGroundSnapping = skater.ignoreGroundSnapCollision;	// this flag is true right after an ollie
			// In a manual the lifted pair must not snap back down: wheels 0 and 1 on back wheels,
			// wheels 2 and 3 on front wheels.
			if ((skater.onBackWheels)&&((i == 0)||(i == 1)))
				ignoreGroundSnapping = true;
			if ((skater.onFrontWheels)&&((i == 2)||(i == 3)))
				ignoreGroundSnapping = true;

			if ((!ignoreGroundSnapping )&&(Physics.Raycast(ray, out hit, ballRadius * length * 2f, noWheelMask)))
			{
				if (bDebugLines)
					Debug.DrawLine(ray.origin, ray.origin - boardUp * ballRadius * length * 2f, Color.blue);
				
				++wheelsColliding;
				skater.iWheelCollided = true;
				
				if (Vector3.Dot(hit.normal, boardUp) > groundFollowingMaxAngleUpSlope)
				{
					// dont snap to surfaces that are normal down
					if ((hit.normal.y > 0.01f)||(skater.groundSnapping))
					{
						// UGGGGLY.  This is not going to be a robust solution.
						// However it seems to work on this level and the next
						// it fixes that if you fall off the back of a wall railing you hit the rover
						if ((boardUp.y < 0.25f)&&(hit.normal.y > 0.9f))
						{
							// We don't swap to back wheels
							// It seems to cause problems unless you come at a railing wall
							// very perpendicular.
						}
						else
						{						
							if (!TagComponent.IsNoRideOrRoll(hit.collider.gameObject))
							{
								++wheelsCollidingWithNotWall;
								groundObject = hit.collider.gameObject;
							}
							
							skater.iWheelCollided = true;
							
							wheel[i].collidedThisFrame = true;
														
							// Unlike the sweep branch, this offset follows the board's up rather
							// than the hit normal.
							wheel[i].curPos = hit.point + (ballRadius * boardUp);
							
							if (curLightmapCoord == Vector2.zero)
							{
								curLightmapCoord = hit.lightmapCoord;
							}

							if (bDebugLines)
								Debug.DrawLine(hit.point, hit.point + boardUp * 0.05f, Color.red);
							
							if (bDebugLines)
								Debug.DrawLine(hit.point, hit.point - myTransform.right * 0.05f, Color.red);
							
							wheel[i].groundNorm = hit.normal;
							lastCollider = hit.collider;	// doing this here will push the lastCollider array up by one after we stop hitting a wall all together
							continue;
						}
					}
				}

				// preLaunch and postLaunch - when the pelvis up is different from the board up, we are trying to learn the skater local neutral offset
				if ((skater.launching)||((wheelIteration == 0)&&(skater.groundSnapping)))
				{
					//initialize the wheel position if the wheel was hit anywhere
					Vector3 delta = wheel[i].myTransform.position - wheel[i].curPos;
					// While launching, or on the first pass while snapped, the wheel may only
					// slide within its last ground plane. Otherwise it takes its transform
					// position as is.
					Vector3 rampDelta = Util.ProjectOntoPlane(delta, wheel[i].groundNorm);
					wheel[i].curPos += rampDelta;
					if (collideDebug) Util.DebugLog("rampDelta "+rampDelta);
				}
				else
				{
					// yep this is the all so important reset
					wheel[i].curPos = wheel[i].myTransform.position;
				}
			}
			else
			{
				if (bDebugLines)
					Debug.DrawLine(ray.origin, ray.origin - boardUp * ballRadius * length * 2f, Color.red);

				// preLaunch and postLaunch - when the pelvis up is different from the board up, we are trying to learn the skater local neutral offset				
				if ((skater.launching)||((wheelIteration == 0)&&(skater.groundSnapping)))
				{
					//initialize the wheel position if the wheel was hit anywhere
					Vector3 delta = wheel[i].myTransform.position - wheel[i].curPos;
					Vector3 rampDelta = Util.ProjectOntoPlane(delta, wheel[i].groundNorm);

					wheel[i].curPos += rampDelta;
				}
				else
				{
					wheel[i].curPos = wheel[i].myTransform.position;
				}
			}
		}

		// Combine penetration pushes. A push is dropped when a later wheel pushes within about 25
		// degrees of the same direction (dot > 0.9) and at least as far. For example, wheels 0 and
		// 1 each pushed 0.02 along the same normal move the board 0.02, not 0.04.
		Vector3 total = Vector3.zero;
		for (int i = 0; i < 4; i++)
		{
			if (wheelPenetration[i] != Vector3.zero)
			{
				if (collideDebug) Util.DebugLog(frame+" : "+counter+" : "+i+"  "+wheelPenetration[i]);

				bool skipTwo = false;
				for (int j = i + 1; j < 4; j++)
				{
					if (Vector3.Dot(wheelPenetration[i].normalized, wheelPenetration[j].normalized) > 0.9f)
					{
						if (wheelPenetration[i].magnitude <= wheelPenetration[j].magnitude)
							skipTwo = true;
					}
				}

				if (!skipTwo)
					total += wheelPenetration[i];
			}
		}

		if (total != Vector3.zero)
		{
			// undo colliding scooch
			if (collideDebug) Util.DebugLog(frame+" : "+counter+" scooch "+total);
			// Skater and board get the same offset so the board stays in place relative to the
			// skater.
			skater.myTransform.position += total;
			myTransform.position += total;
		}

		if (buPing) Util.DebugLog("Wheels "+wheel[0].collidedThisFrame+" "+wheel[1].collidedThisFrame+" "+wheel[2].collidedThisFrame+" "+wheel[3].collidedThisFrame+" "+skater.onFrontWheels+" "+skater.onBackWheels);
		if (buPing) Util.DebugLog("Wheel 0 pos"+wheel[0].myTransform.position.y+" last "+wheel[0].curPos.y);
		if (buPing) Util.DebugLog("Wheel 1 pos"+wheel[1].myTransform.position.y+" last "+wheel[1].curPos.y);
		if (buPing) Util.DebugLog("Wheel 2 pos"+wheel[2].myTransform.position.y+" last "+wheel[2].curPos.y);
		if (buPing) Util.DebugLog("Wheel 3 pos"+wheel[3].myTransform.position.y+" last "+wheel[3].curPos.y);
		if (buPing) Util.DebugLog("coll up "+boardUp);
	}

	/// <summary>
	/// Handles the board collision.  resolves bail or bounce
	/// </summary>
	/// <param name="norm">Norm.</param>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="wheelNum">Wheel number.</param>
	private void HandleBoardCollision(Vector3 norm, Vector3 start, Vector3 end, int wheelNum)
	{
		// ignore board collide if moving away or of the wheel
		if (Vector3.Dot(myTransform.forward, skater.velocity) > 0f)
		{
			// Moving along the board's forward, back wheels 2 and 3 cannot be leading, so their
			// hits are ignored. Moving backwards ignores 0 and 1. At exactly perpendicular
			// velocity neither check returns.
			if ((wheelNum == 2) || (wheelNum == 3))
				return;
		}
		
		if (Vector3.Dot(myTransform.forward, skater.velocity) < 0f)
		{
			if ((wheelNum == 0) || (wheelNum == 1))
				return;
		}
		
		// Travel direction flattened onto the skater's plane. Every angle test below uses it.
		Vector3 velNormProj = Util.ProjectOntoPlane(skater.velNorm, skater.myTransform.up).normalized;
		// Random sound intensity between the flattened direction's x and z sizes. Both bounds lie
		// in 0..1.
		float randY = UnityEngine.Random.Range(Mathf.Abs(velNormProj.x),Mathf.Abs(velNormProj.z));
		
		bBounce = false;
		bReflect = false;
		bSlide = false;
		bPenetrate = false;
		
		// Airborne or not snapped. bonkDot -0.707 means approaching within 45 degrees of head-on
		// into the surface.
		if (!skater.groundSnapping)
		{
			// if we are not grinding, we will bail the board if we run into surfaces at a sufficient angle
			if (Vector3.Dot(velNormProj, norm) < bonkDot)
			{
				start += boardUp * cornerCollisionSmackHelpUp;		// otherwise the board is right on top of the surface
				end += boardUp * cornerCollisionSmackHelpUp;

				// Re-sweep 0.05 higher. A hit there means the deck itself strikes; a miss means
				// the board only clipped a lip and is lifted instead.
				if (Physics.Raycast(start, (end - start).normalized, out hit, (end - start).magnitude, noWheelMask))
				{
					// In the air the bounce limit is a third of bounceSpeed; for example, 3 gives
					// 1 unit per second. Faster hits bail.
					if (skater.velocity.magnitude < bounceSpeed / 3)
					{
						bBounce = true;

						if (collideDebug) Util.DebugLog("air bounce");
					}
					else
					{
						if (collideDebug) Util.DebugLog("bail because speed > bounce and hitting at bonk angle vel "+velNormProj+" norm "+norm+" up "+skater.myTransform.up);
						// UGG - This is hacky.  But to reduce deck bonks inferring as front truck bail
						
						// we are testint the skater's z as well, because if the back is hitting and it's board up is mixed in
						// but otherwes straight off the board, we want to deckbail
						if (Vector3.Dot(skater.myTransform.forward, skater.velNorm) > 0.707)
						{
							// The skater faces within 45 degrees of the travel direction, so the
							// bail only happens if this wheel leads. Otherwise the deck bail below
							// is unconditional.
							BailOnFrontWheels( randY, wheelNum );
						}
						else
						{
							boardSounds.BoardBailDeck(randY);
							skater.iBail = true;
							if (collideDebug) Util.DebugLog("bail on board collision "+velNormProj+" norm "+norm);
						}
					}
				}
				else
				{
					myTransform.position += boardUp * cornerCollisionSmackHelpUp;
				}
			}
			else if (Vector3.Dot(velNormProj, Util.ProjectOntoPlane(norm, boardUp).normalized) < bonkDot)
			{
				// if we are moving against the board, and hitting into a shallow angle, just forget it.
				if (collideDebug) Util.DebugLog("shallow reversed board");
			} 
			else if (Mathf.Abs(norm.y) < 0.5f)
			{
				// Walls steeper than 60 degrees (normal y under 0.5). fDotY is the travel
				// component down the skater's up, and fDotZ is the component along the skater's
				// forward.
				float fDotY = -Vector3.Dot(skater.velNorm, skater.myTransform.up);
				float fDotZ =  Vector3.Dot(skater.velNorm, skater.myTransform.forward);

				// The wall normal lies mostly along the skater's right, so this is a side wall.
				// Moving more forward than vertically reflects; otherwise the board slides.
				if (Mathf.Abs(Vector3.Dot(Util.ProjectOntoPlane(norm, skater.myTransform.up).normalized, skater.myTransform.right)) > reflectDot)
				{
					if (Mathf.Abs(fDotZ) > Mathf.Abs(fDotY))
					{
						if (collideDebug) Util.DebugLog("board collide reflect norm "+norm.y);
						bReflect = true;
					}
					else if (fDotY > 0)
					{
						bSlide = true;
						if (collideDebug) Util.DebugLog("air skim "+wheelNum);

					}
					else
					{
						bSlide = true;
						if (collideDebug) Util.DebugLog("air slide"+wheelNum);
					}
				}
				else if (fDotY > Mathf.Abs(fDotZ))
				{
					bSlide = true;
					if (collideDebug) Util.DebugLog("air skim"+wheelNum);
				}
				else 
				{
					bSlide = true;
					if (collideDebug) Util.DebugLog("air slide "+skater.velocity+" "+norm+" w "+wheelNum+" vel "+velNormProj);
				}
			}
			else
			{
				if (collideDebug) Util.DebugLog(frame+":"+counter+" w"+wheelNum+" board collide bail ground "+norm.y+" skater "+skater.myTransform.up.y);
				BailOnFrontWheels( randY, wheelNum );
			}
		}
		else if (Vector3.Dot(Util.ProjectOntoPlane(norm, boardUp).normalized, velNormProj) < bonkDot)
		{
			// when the skater is grounded, he or she will bounce off if below bounce velocity threshold
			if (skater.velocity.magnitude < bounceSpeed)
			{
				// Grounded collisions test against the normal flattened into the board plane.
				// Below bounceSpeed the board bounces back; above it, the leading wheel bails.
				bBounce = true;
				
				if (collideDebug) Util.DebugLog("bounce "+norm+" ground "+myTransform.up+" vel "+velNormProj+" velocity "+skater.velocity+" up "+myTransform.up+" velNorm "+skater.velNorm);
			}
			else 
			{
				BailOnFrontWheels( randY, wheelNum );
				if (collideDebug) Util.DebugLog("slammed into something "+norm+" ground "+myTransform.up+" vel "+velNormProj+" velocity "+skater.velocity+" up "+myTransform.up+" velNorm "+skater.velNorm);
			}
		}
		else
		{
			if (collideDebug) Util.DebugLog("reflect "+norm+" ground "+myTransform.up);
			bReflect = true;
		}

		if (bReflect)
		{
			// Normal in board space. Above 0.707 the surface is within 45 degrees of the board's
			// up and is treated as ground. The method returns with bReflect still set and velocity
			// untouched, so the pass is not clean.
			Vector3 right = myTransform.InverseTransformDirection(norm);
			
			if (right.y > 0.707f)
			{
				if (collideDebug) Util.DebugLog("no reflect, too shallow");
				return;
			}

			// Strip off Y, this is a 2D reflect!
			Vector3 velocity = skater.velocity;
			// Only horizontal components are mirrored. If the wall normal has no horizontal part,
			// Normalize leaves it zero and the velocity is kept.
			velocity.y = 0.0f;
			Vector3 normal = norm;
			normal.y = 0.0f;
			normal.Normalize();
			
			// mirror the velocity about the wall normal
			float dot = Vector3.Dot(velocity, normal);
			// Mirror about the wall: r = v - 2n(v·n). For example, v = (1,0,-1) with n = (0,0,1)
			// gives dot -1 and r = (1,0,1).
			Vector3 direction = velocity - 2*normal * dot;
			
			// Skater being almost parallel to the board generates erratic rotations, so dumping all internal speeds
			skater.riding.turnCommitment = 0.0f;
			skater.facingSpeed = 0.0f;
			skater.pitchSpeed = 0.0f;
			skater.rollSpeed = 0.0f;
			
			// Reflect the skater direction accordingly
			if (direction.magnitude > 0.01f)
				{
					// The new heading is just past halfway (0.505) between the board's rotation
					// and the reflected direction. The ideal rotation is pinned to it so the lerp
					// toward ideal does not undo it.
					skater.myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.LookRotation(direction, skater.myTransform.up), 0.505f);
					skater.idealRotation = skater.myTransform.rotation;
					if (collideDebug) Util.DebugLog("reflect "+myTransform.rotation.eulerAngles);
					
					float yVel = skater.velocity.y;
					
					// Upward speed is halved; downward speed is kept.
					if (yVel > 0.0f)
						yVel = yVel / 2.0f;
					
					// The horizontal speed is set to the full 3D speed before y is overwritten, so
					// the total speed after a reflect can differ from before.
					boardVel = skater.myTransform.rotation * Vector3.forward * skater.velocity.magnitude;
					boardVel.y = yVel;
					
					// A grazing wall whose normal is within about 26 degrees of the board's right
					// (noReactReflectDot 0.9) raises no reflect flag. Otherwise the flag is chosen
					// by which side the wall is on.
					if (Mathf.Abs(Vector3.Dot(Util.ProjectOntoPlane(norm, boardUp).normalized, skater.myTransform.right)) < noReactReflectDot)
					{
						if (Vector3.Dot(myTransform.right, norm) > 0)
							skater.iReflectBS = true;
						else
							skater.iReflectFS = true;
					}
					
					boardSounds.BoardBounce(randY);
					return;
				}
		}
		else if (bBounce)
		{
			// Only a bounce while moving along board forward changes velocity. Moving backwards
			// leaves bBounce set and velocity unchanged.
			if (Vector3.Dot(myTransform.forward, skater.velocity) > 0f)
			{
				// Chest probe: the same sweep one unit higher along the skater's up, lengthened by
				// the board length.
				if (Physics.Raycast(start + skater.myTransform.up, (end-start).normalized, out hit, (end-start).magnitude + boxSize.z, noWheelMask))
				{
					skater.iChestBounce = true;
					SetBodyTerrain(hit.collider);
					if (skater.speed > 1.3)
						boardSounds.BoardBounce(randY);
				}

				// Reverse horizontal travel at 80%; for example, (5,0,0) becomes (-4,0,0). If the
				// result is slower than epsilonSpeed it is raised to epsilonSpeed along the same
				// direction. A zero vector stays zero.
				boardVel.x = -skater.velocity.x * 0.8f;
				boardVel.z = -skater.velocity.z * 0.8f;
				Vector3 outVelFlat = boardVel;
				outVelFlat.y = 0;
				float speedFlat = outVelFlat.magnitude;
				
				if (speedFlat < epsilonSpeed)
				{
					boardVel.x = epsilonSpeed * outVelFlat.normalized.x;
					boardVel.z = epsilonSpeed * outVelFlat.normalized.z;
				}
				
				boardVel.y = skater.velocity.y;
				skater.iBounce = true;
				if (collideDebug) Util.DebugLog("bounce boardVel "+boardVel);
				if (skater.speed > 1.4f)
					boardSounds.BoardBailDeck(randY);
				
				return;
			}
		}
		else if (bSlide)
		{
			skater.iBounce = true;
			// Slide removes only the velocity component going into the surface, and only when
			// approaching. For example, v = (2,-1,0) on n = (0,1,0) gives (2,0,0). Otherwise
			// boardVel keeps the value Late() seeded.
			float approachingVelMag = Vector3.Dot(skater.velocity, norm);
			if (approachingVelMag < 0)
			{
				boardVel = skater.velocity - 1f*norm*approachingVelMag;
			}
			
			if (collideDebug) Util.DebugLog("slide "+skater.lState + " new vel "+boardVel);
			
			boardSounds.BoardBounce(randY);
			return;
		}
		else
		{
			// No response matched. bPenetrate still marks the pass as not clean so Wheels() tries
			// again.
			bPenetrate = true;
			return;
		}
	}

	void SynchBoardToSkater()
	{
		// b-back = b-1 - this is a recursive loop, needs to be more explicit and FLAGGED better
		// (check holdover for the things the pelvis does with whole body animations)
		skater.animationComponent.objectToAnimate.animation.Sample();
		
		// Fakey mirrors the freshly sampled pose. The mirror and the 180-degree turns do not
		// commute, so their order is fixed.
		if (skater.fakey)
		{
			skater.pelvis.localRotation = Skater.MirrorRotation(skater.pelvis.localRotation, FlipAxis.XY);
			skater.pelvis.localPosition = Skater.MirrorPosition(skater.pelvis.localPosition, FlipAxis.XY);
			skater.pelvis.localRotation = Quaternion.AngleAxis(180, Vector3.up) * skater.pelvis.localRotation;
			
			skater.boardBone.localRotation = Quaternion.AngleAxis(180, Vector3.up) * skater.boardBone.localRotation;
			skater.boardBone.localPosition = Skater.MirrorPosition(skater.boardBone.localPosition, FlipAxis.XY);
			skater.boardBone.localRotation = Skater.MirrorRotation(skater.boardBone.localRotation, FlipAxis.XY);
			skater.boardBone.localRotation = Skater.MirrorRotation(skater.boardBone.localRotation, FlipAxis.XZ);
		}
		
		if (skater.grindingState)
		{
			myTransform.position = skater.boardBone.position;
			
			// The skater temporarily takes the grind rotation while boardBone.rotation is read.
			// The original rotation is restored right after.
			Quaternion rot = skater.myTransform.rotation;
			Quaternion offset = Quaternion.identity;
			skater.myTransform.rotation = skater.grinding.GetRotationFromVectAndBalance(-20*skater.riding.turnCommitment, out offset);
			
			Quaternion targetRot = skater.boardBone.rotation;
			// The board eases toward the bone at changingAngleRotLerpSpeed per second, scaled by
			// dT.
			myTransform.rotation = Quaternion.Lerp(myTransform.rotation, targetRot, skater.dT*skater.grinding.changingAngleRotLerpSpeed);
			skater.myTransform.rotation = rot;
			
			// Write the eased rotation back so the animation and the board agree this frame.
			skater.boardBone.rotation = myTransform.rotation;

			// OH HELL YES!  This keeps the wheels from turning into the grind when you turn around after bailing like a noob
			// Grindie to the EX
			for (int i = 0; i < 4; i++)
				wheel[i].curPos = wheel[i].myTransform.position;
			
			return;
		}
		
		// if the skater is grinding we do not move the board.
		if (skater.lState != Skater.Loco.Bailing)
		{
			if (skater.groundSnapping)
			{
				
				// Same pattern as grinding: align the skater to the ground normal, read the bone,
				// then restore rotOrig.
				Quaternion rotOrig = skater.myTransform.rotation;
				Vector3 gn = GetGroundNormal();
				
				if ((skater.onBackWheels)||(skater.onFrontWheels)||(!skater.groundSnapping)||(skater.launching)||
				    ((skater.lastState == Skater.Loco.Chatting)&&(skater.locoTimer < 0.5f)))
				{
					gn = GetGroundNormal();
				}
				else if (skater.velocity.magnitude < skater.jumping.vertLaunchSpeed)
				{
					gn = myTransform.up;
				}
				
				// Re-orthogonalise the skater's forward against the ground normal before building
				// the rotation.
				Vector3 flatFwd = skater.myTransform.forward;
				Vector3 skaterRgt = Vector3.Cross(gn, flatFwd);
				flatFwd = Vector3.Cross(skaterRgt, gn);
				
				skater.myTransform.rotation = Quaternion.LookRotation(flatFwd, gn);
				
				if (skater.noBoardRotFromAnim)
				{
					// do nothing
				}
				else
				{
					myTransform.rotation = skater.boardBone.rotation;
				}
				
				myTransform.position = skater.boardBone.position;
				skater.myTransform.rotation = rotOrig;
			}
			else if (skater.lState == Skater.Loco.Dismounting)
			{
				if (!skater.noBoardRotFromAnim)
				{
					myTransform.rotation = Quaternion.Lerp(myTransform.rotation, skater.boardBone.rotation, 2 * skater.dT);
				}
				
				myTransform.position = skater.boardBone.position;
			}
			else
			{
				if (skater.noBoardRotFromAnim)
				{
					// The animation may not rotate the board, so keep the rotation from the end of
					// last frame.
					myTransform.rotation = lastRot;
				}
				else if (skater.interpBoardRot)
				{
					myTransform.rotation = Quaternion.Lerp(myTransform.rotation, skater.boardBone.rotation, 5 * skater.dT);
				}
				else
				{
					myTransform.rotation = skater.boardBone.rotation;
				}
				
				myTransform.position = skater.boardBone.position;
			}
		}
	}
	
	/// <summary>
	/// Checks to see if the board is in a free state (skater is bailing or falling, or only one wheel is grounded)
	/// </summary>
	/// <returns><c>true</c>, if board was freed, <c>false</c> otherwise.</returns>
	private bool AdjustBoardRotBasedOnCollision()
	{
		// Test each edge of the deck's top face for geometry and tilt the board so the blocked
		// corner follows the surface. Returns true if any edge hit.
		bool response = false;
		
		Vector3 localStart;
		Vector3 world, world1, world2, world3;
		
		// Corner 0 is front-left, 1 front-right, 2 back-right and 3 back-left, all on the top
		// face. With the default box these are (∓0.1, 0.065, ±0.6).
		localStart = boxCenter;
		localStart.x -= boxSize.x / 2;
		localStart.y += boxSize.y / 2;
		localStart.z += boxSize.z / 2;
		world = myTransform.rotation * localStart + myTransform.position;
		
		localStart.x *= -1f;
		world1 = myTransform.rotation * localStart + myTransform.position;
		
		localStart.z *= -1f;
		world2 = myTransform.rotation * localStart + myTransform.position;
		
		localStart.x *= -1f;
		world3 = myTransform.rotation * localStart + myTransform.position;
		
		Vector3 newWorld = world;
		Vector3 newWorld1 = world1;
		Vector3 newWorld2 = world2;
		Vector3 newWorld3 = world3;
		
		Vector3 start;
		Vector3 end;
		bool done0 = false;
		bool done1 = false;
		bool done2 = false;
		bool done3 = false;
		bool boardCornerReversed = false;
		Vector3 outNewCorner = Vector3.zero;
		
		// Each edge is cast from its higher corner to its lower one. The back edge is only tried
		// if the front edge found nothing, and the right side only if the left found nothing.
		if (world.y > world1.y)
		{
			start = world;
			end = world1;
		}
		else
		{
			start = world1;
			end = world;
		}
		if (HandleSide(start, end, out boardCornerReversed, out outNewCorner, boxSize.x))
		{
			if (!boardCornerReversed)
			{
				if (world.y > world1.y)
				{
					newWorld1 = outNewCorner;
					newWorld2 += newWorld1 - world1;
				}
				else
				{
					newWorld = outNewCorner;
					newWorld3 += newWorld - world;
				}
			}
			else
			{
				if (world.y > world1.y)
				{
					newWorld = outNewCorner;
					newWorld3 += newWorld - world;
				}
				else
				{
					newWorld1 = outNewCorner;
					newWorld2 += newWorld1 - world1;
				}
			}
			
			response = true;
			done0 = true;
		}
		
		if (!done0)
		{
			if (world3.y > world2.y)
			{
				start = world3;
				end = world2;
			}
			else
			{
				start = world2;
				end = world3;
			}
			if (HandleSide(start, end, out boardCornerReversed, out outNewCorner, boxSize.x))
			{
				if (!boardCornerReversed)
				{
					if (world3.y > world2.y)
					{
						newWorld2 = outNewCorner;
						newWorld1 += newWorld2 - world2;
					}
					else
					{
						newWorld3 = outNewCorner;
						newWorld += newWorld3 - world3;
					}
				}
				else
				{
					if (world3.y > world2.y)
					{
						newWorld3 = outNewCorner;
						newWorld += newWorld3 - world3;
					}
					else
					{
						newWorld2 = outNewCorner;
						newWorld1 += newWorld2 - world2;
					}
				}
				
				response = true;
				done1 = true;
			}
		}
		
		if (world.y > world3.y)
		{
			start = world;
			end = world3;
		}
		else
		{
			start = world3;
			end = world;
		}
		if (HandleSide(start, end, out boardCornerReversed, out outNewCorner, boxSize.z))
		{
			if (!boardCornerReversed)
			{
				if (world.y > world3.y)
				{
					newWorld3 = outNewCorner;
					newWorld2 += newWorld3 - world3;
				}
				else
				{
					newWorld = outNewCorner;
					newWorld1 += newWorld - world;
				}
			}
			else
			{
				if (world.y > world3.y)
				{
					newWorld = outNewCorner;
					newWorld1 += newWorld - world;
				}
				else
				{
					newWorld3 = outNewCorner;
					newWorld2 += newWorld3 - world3;
				}
			}
						
			response = true;
			done2 = true;
		}
		
		if (!done2)
		{

			if (world1.y > world2.y)
			{
				start = world1;
				end = world2;
			}
			else
			{
				start = world2;
				end = world1;
			}
			if (HandleSide(start, end, out boardCornerReversed, out outNewCorner, boxSize.z))
			{
				if (!boardCornerReversed)
				{
					if (world1.y > world2.y)
					{
						newWorld2 = outNewCorner;
						newWorld3 += newWorld2 - world2;
					}
					else
					{
						newWorld1 = outNewCorner;
						newWorld += newWorld1 - world1;
					}
				}
				else
				{
					if (world1.y > world2.y)
					{
						newWorld1 = outNewCorner;
						newWorld += newWorld1 - world1;
					}
					else
					{
						newWorld2 = outNewCorner;
						newWorld3 += newWorld2 - world2;
					}
				}
							
				response = true;
				done3 = true;
			}
		}
		
		if (response)
		{
			// Despite the names, forward is the back edge (corner 3 to 2) and right is the right
			// side (corner 2 to 1). They are passed as (right, forward), so the side edge becomes
			// the board's forward.
			Vector3 forward = newWorld2 - newWorld3;
			Vector3 right = newWorld1 - newWorld2;
			
			// If corner 2 stayed put, build the frame from the front and left edges instead.
			if (newWorld2 == world2)
			{
				forward = newWorld1 - newWorld;
				right = newWorld - newWorld3;
			}
			
			Quaternion originalRot = myTransform.rotation;
			
			// this should not happen during a dismount
			if ((skater.lState != Skater.Loco.Dismounting)&&(!skater.noBoardRotFromColl))
				SetBoardRotFromForwardAndRightWithLimits(right, forward);

			Vector3 worldOffset = Vector3.zero;
			
			if (done0)
			{
				if (world == newWorld)
				{
					worldOffset -= boxSize.x / 2 * Vector3.right;
				}
				else
				{
					worldOffset += boxSize.x / 2 * Vector3.right;
				}
			}
			else if (done1)
			{
				if (world3 == newWorld3)
				{
					worldOffset -= boxSize.x / 2 * Vector3.right;
				}
				else
				{
					worldOffset += boxSize.x / 2 * Vector3.right;
				}
			}
			
			if (done2)
			{
				if (world == newWorld)
				{
					worldOffset += boxSize.z / 2 * Vector3.forward;
				}
				else
				{
					worldOffset -= boxSize.z / 2 * Vector3.forward;
				}
			}
			else if (done3)
			{
				if (world1 == newWorld1)
				{
					worldOffset += boxSize.z / 2 * Vector3.forward;
				}
				else
				{
					worldOffset -= boxSize.z / 2 * Vector3.forward;
				}
			}
			
			// Shift by (old rotation - new rotation) × offset. The point at that local offset, on
			// the side whose corner stayed, then keeps its world position, so the board pivots
			// there rather than about its centre. With no rotation change the shift is zero.
			worldOffset = originalRot * worldOffset - myTransform.rotation * worldOffset;
			
			myTransform.position += worldOffset;
			skater.myTransform.position += worldOffset;
			
			// Flags the internal collision and marks the wheels as in contact for this frame.
			skater.iInternalCollision = true;
			
			if (collideDebug) Util.DebugLog("internal collision corner0 "+world+" corner1 "+world1+" corner2 "+world2 +" corner3 "+world3+" newcorner0 "+newWorld +" newcorner1 "+newWorld1+" newcorner2 "+newWorld2+" newcorner3 "+newWorld3+" y "+myTransform.up.y);
			if (bDebugLines)
				Debug.DrawLine(newWorld, newWorld1, Color.red);
			if (bDebugLines)
				Debug.DrawLine(newWorld1, newWorld2, Color.red);
			if (bDebugLines)
				Debug.DrawLine(newWorld2, newWorld3, Color.red);
			if (bDebugLines)
				Debug.DrawLine(newWorld3, newWorld, Color.red);
			
			skater.iWheelCollided = true;
		}

		return response;
	}

	/// <summary>
	/// Tests the air.  If the wheels are colliding with anything send the boardground normal vector through the probe ray
	/// </summary>
	private void TestAir()
	{
		// Airborne when fewer than two wheels touch rideable ground, or two touch while nearly
		// stopped or only the trailing pair is down. In a manual, airborne means the grounded pair
		// is not touching.
		if ((wheelsCollidingWithNotWall < 2 && !skater.onBackWheels && !skater.onFrontWheels) ||
		    (wheelsCollidingWithNotWall == 2 && !skater.onBackWheels && !skater.onFrontWheels && skater.velocity.magnitude < epsilonSpeed) ||
			(wheelsCollidingWithNotWall == 2 && !skater.onBackWheels && !skater.onFrontWheels && Vector3.Dot(skater.velocity, myTransform.forward) > 0 && (!wheel[0].collidedThisFrame || !wheel[1].collidedThisFrame)) || //inverted
		    (wheelsCollidingWithNotWall == 2 && !skater.onBackWheels && !skater.onFrontWheels && Vector3.Dot(skater.velocity, myTransform.forward) < 0 && (!wheel[2].collidedThisFrame || !wheel[3].collidedThisFrame)) || //normal
		    (wheelsCollidingWithNotWall <= 2 && skater.onBackWheels && !wheel[2].collidedThisFrame && !wheel[3].collidedThisFrame) ||
		    (wheelsCollidingWithNotWall <= 2 && skater.onFrontWheels && !wheel[0].collidedThisFrame && !wheel[1].collidedThisFrame))
		{
			skater.iAir = true;
		}
	
		// if we didn't teleport last frame, we ray cast between last pelvis and current
		if (!skater.bTeleportedLastFrame)
		{
			// Any geometry between last frame's pelvis and this one means the body passed through
			// something, so bail.
			if (Physics.Raycast(lastPelvisPos, (skater.pelvis.position - lastPelvisPos).normalized, out hit, (skater.pelvis.position - lastPelvisPos).magnitude, noWheelMask))
			{
				skater.iBail = true;
				groundNormal = hit.normal;
				groundPoint = hit.point;
				lastPelvisPos = skater.pelvis.position;
				SetBodyTerrain(hit.collider);
				return;
			}
		}

			
			// wallCheck squash! squash the wheel through models or bail!
		if (!skater.bTeleportedLastFrame)
		{
			// Needs an active Terrain in the scene. Being more than 2 units below the terrain
			// surface bails.
			if (Terrain.activeTerrain.SampleHeight(skater.myTransform.position) + Terrain.activeTerrain.transform.position.y > skater.myTransform.position.y + 2f)
			{
				skater.iBail = true;
				lastPelvisPos = skater.pelvis.position;
				return;
			}
		}

		if (skater.iAir)
		{
			// if the board was just zapped in our direction, the pelvis could be in wrong place and we don't want to bail
			if (!skater.bTeleportedLastFrame)
			{
				// In the air, anything within 2 units above the pelvis along board up bails.
				if (Physics.Raycast(skater.pelvis.position, myTransform.up, out hit, 2f, noWheelMask))
				{
					skater.iBail = true;
					groundNormal = hit.normal;
					groundPoint = hit.point;
					return;
				}
			}

			// Probe from the midpoint of wheels 0 and 1, or of 2 and 3 when travelling against the
			// board's forward.
			Vector3 pos = (wheel[0].curPos + wheel[1].curPos) / 2;				// middle of the back wheels

			float frontBackDot = Vector3.Dot(myTransform.forward, skater.velNorm );
			
			if (frontBackDot < 0)
				pos = (wheel[2].curPos + wheel[3].curPos) / 2;					// middle of the front wheels
				
			if (skater.groundSnapping || skater.VertState(skater.lState))
			{
				probeLength = 0.5f;
			}
			else
			{
				probeLength = 1.5f;

				// falling fast toward the board's bottom, look further ahead
				float fallAhead = Vector3.Dot(skater.velocity, myTransform.up) * 0.4f;
				// Falling faster than 3.75 units per second toward the deck bottom (0.4 × speed
				// below -1.5) stretches the probe to 0.4 × that speed. For example, -10 gives a
				// 4-unit probe.
				if (fallAhead < -1.5f)
					probeLength = -fallAhead;
			}
				
			// check before to resolve how close to ground kick flip pops you up!
			if (Physics.Raycast(pos + myTransform.up * 0.1f, - myTransform.up, out hit, probeLength, noWheelMask))
			{
				groundNormal = hit.normal;
				groundPoint = hit.point;
				
				// We need to know if the board is frontside grinding a rail - should probably not be in air..
				if (CheckObjectForGrind(hit.collider.gameObject))
				{
					return;
				}
				if (bDebugLines)
					Debug.DrawLine(pos + myTransform.up * 0.1f, hit.point, Color.black);

				// UGLY -probably need to combine groundnorm and slopenorm REALLY QUICK!
				// I need to know if it's a landable surface or if
				// the board is hitting a back rail or something
				// not landable -  it's important to know that because
				// we will deck bail off it
				if (Vector3.Dot(hit.normal, myTransform.up) > 0.5f)
				{
					// Within 60 degrees of the board's up counts as landable. Steeper hits are
					// left to deck-bail handling.
					skater.iLandAhoy = true;
				}
			}
			else
			{
				// used to debug
				if (bDebugLines)
					Debug.DrawLine(pos + myTransform.up * 0.1f, pos + myTransform.up * 0.1f - myTransform.up * probeLength, Color.red);
				
				// Nothing in reach, so fall back to world up.
				groundNormal = Vector3.up; //if the raycast failed, because we are far above the floor
			}

		}
		else if ((skater.lState == Skater.Loco.Grinding)&&(skater.grindOn))
		{
			if (Physics.Raycast(myTransform.position + myTransform.up, - myTransform.up, out hit, 2f, noWheelMask))
			{
				groundNormal = hit.normal;
			}
		}
		// Stored for next frame's pelvis sweep. The early returns set it themselves, apart from
		// the air-bail one.
		lastPelvisPos = skater.pelvis.position;
	}
	
	// step 0 - internal collision..
	void InternalCollision()
	{
		if (skater.noBoardRotFromColl)
		{
			AdjustBoardPosBasedOnCollision();
		}
		else
		{
			AdjustBoardRotBasedOnCollision();
		}
	}

	/// <summary>
	/// Wheels to board rotation and elevation.  Called at the end of wheel collision to reset position
	/// </summary>
	void WheelsToBoardRotationAndElevation()
	{
		Vector3 currentWheel0, currentWheel1, currentWheel2;
		Vector3 forward = myTransform.forward;
		Vector3 right = myTransform.right;
		Vector3 orientation = myTransform.position;
		// This local hides the groundNormal field, though GetGroundNormal also updates the field.
		Vector3 groundNormal = GetGroundNormal();
		bool pairHandled = false;
		
		if (skater.iBail)
		{
			return;
		}
		
		// No wheel on rideable ground, so the board keeps its rotation and height.
		if (wheelsCollidingWithNotWall == 0)
		{
			return;
		}
		
		if (wheelsCollidingWithNotWall == 1 || wheelsCollidingWithNotWall == 2)
		{
			// This holds unless both manual flags are set together.
			if (!skater.onFrontWheels || !skater.onBackWheels)
			{
				if (skater.lState != Skater.Loco.Falling && skater.lState != Skater.Loco.VertAir && skater.lState != Skater.Loco.VertSwitchFeet)
				{
					// Wheel pairs here are looked up by their num field through GetWheel, not by
					// array index.
					if (GetWheel(1).collidedThisFrame && GetWheel(2).collidedThisFrame)
					{
						currentWheel0 = GetWheel(1).curPos;
						currentWheel1 = GetWheel(2).curPos;
						right = (currentWheel1 - currentWheel0).normalized;
						forward = Vector3.Cross(right, groundNormal);
						
						DetermineBoardRotFromForwardRight(forward, right);
						orientation = (GetWheel(1).curPos + GetWheel(2).curPos) / 2;
					}
					else if (GetWheel(3).collidedThisFrame && GetWheel(4).collidedThisFrame)
					{
						currentWheel0 = GetWheel(4).curPos;
						currentWheel1 = GetWheel(3).curPos;
						right = (currentWheel1 - currentWheel0).normalized;
						forward = Vector3.Cross(right, groundNormal);
						
						DetermineBoardRotFromForwardRight(forward, right);
						orientation = (GetWheel(4).curPos + GetWheel(3).curPos) / 2;
					}
					else if (GetWheel(1).collidedThisFrame && GetWheel(4).collidedThisFrame)
					{
						currentWheel0 = GetWheel(1).curPos;
						currentWheel1 = GetWheel(4).curPos;
						forward = (currentWheel0 - currentWheel1).normalized;
						right = Vector3.Cross(groundNormal, forward);
						
						DetermineBoardRotFromForwardRight(forward, right);
						orientation = (GetWheel(1).curPos + GetWheel(4).curPos) / 2;
					}
					else if (GetWheel(2).collidedThisFrame && GetWheel(3).collidedThisFrame)
					{
						currentWheel0 = GetWheel(2).curPos;
						currentWheel1 = GetWheel(3).curPos;
						forward = (currentWheel0 - currentWheel1).normalized;
						right = Vector3.Cross(groundNormal, forward);
						
						DetermineBoardRotFromForwardRight(forward, right);
						orientation = (GetWheel(2).curPos + GetWheel(3).curPos) / 2;
					}
					else
					{
						// A single grounded wheel gives only a height reference; the rotation is
						// left alone.
						for (int i = 0; i < 4; i++)
						{
							if (wheel[i].collidedThisFrame)
							{
								orientation = wheel[i].curPos;
								break;
							}
						}
					}
					
					pairHandled = true;
				}
			}
		}
		
		if (!pairHandled)
		{
			Wheel frontWheel = GetWheel(1);
			if (frontWheel.collidedThisFrame)
			{
				currentWheel0 = frontWheel.curPos;
				
				Wheel backWheel = GetWheel(3);
				if (backWheel.collidedThisFrame)
				{
					currentWheel1 = backWheel.curPos;
					
					Wheel otherBackWheel = GetWheel(4);
					if (otherBackWheel.collidedThisFrame)
					{
						currentWheel2 = otherBackWheel.curPos;
						
						right = (currentWheel1 - currentWheel2).normalized;
						forward = (currentWheel0 - currentWheel2).normalized;
						orientation = (currentWheel0 + currentWheel1) / 2;
					}
					else
					{
						currentWheel2 = GetWheel(2).curPos;
						
						right = (currentWheel2 - currentWheel0).normalized;
						forward = (currentWheel2 - currentWheel1).normalized;
						orientation = (currentWheel1 + currentWheel0) / 2;
					}
				}
				else
				{
					currentWheel1 = GetWheel(2).curPos;
					currentWheel2 = GetWheel(4).curPos;
					
					right = (currentWheel1 - currentWheel0).normalized;
					forward = (currentWheel0 - currentWheel2).normalized;
					orientation = (currentWheel1 + currentWheel2) / 2;
				}
			}
			else
			{
				currentWheel0 = GetWheel(2).curPos;
				currentWheel1 = GetWheel(3).curPos;
				currentWheel2 = GetWheel(4).curPos;
				
				right = (currentWheel1 - currentWheel2).normalized;
				forward = (currentWheel0 - currentWheel1).normalized;
				orientation = (currentWheel0 + currentWheel2) / 2;
			}
			
			DetermineBoardRotFromForwardRight(forward, right);
		}
		
		// The board origin sits one wheel radius below the wheel centres along board up. In a
		// manual only the grounded pair sets the height.
		float localOffset = ballRadius;
		if (skater.onBackWheels)
		{
			orientation = (wheel[2].curPos + wheel[3].curPos) / 2;
			orientation -= localOffset * myTransform.up;
		}
		else if (skater.onFrontWheels)
		{
			orientation = (wheel[0].curPos + wheel[1].curPos) / 2;
			orientation -= localOffset * myTransform.up;
		}
		else
		{
			orientation -= localOffset * myTransform.up;
		}
		
		DetermineBoardFromCenter(orientation);
	}

	/// <summary>
	/// Determines the orientation of the board based on forward and right flat vectors
	/// </summary>
	/// <param name="forward">Forward vector.</param>
	/// <param name="right">Right vector.</param>
	private void DetermineBoardRotFromForwardRight(Vector3 forward, Vector3 right)
	{
		// new spring. after going through several iterations of working on the problem in this function
		// I now believe this is the wrong place to be trying to achieve a good start slope
		// you should really do that in the collision rollback from the last piece
		if ((!skater.onBackWheels)&&(!skater.onFrontWheels)&&(!skater.noBoardRotFromColl))
		{
			// Only a board on all four wheels and with collision rotation allowed is rotated from
			// the wheel frame. PreFalling states re-level to the ground normal.
			SetBoardRotFromForwardAndRightWithLimits(forward, right);
		}
		else if ((skater.lState == Skater.Loco.PreFalling)||(skater.lState == Skater.Loco.VertPreFalling))
		{
			right = Vector3.Cross(myTransform.forward, GetGroundNormal());
			forward = Vector3.Cross(GetGroundNormal(), right);
			myTransform.rotation = Quaternion.LookRotation(forward, GetGroundNormal());
		}
	}

	/// <summary>
	/// Determines the board offset from the wheel average vector.
	/// </summary>
	/// <param name="center">Center.</param>
	private void DetermineBoardFromCenter(Vector3 center)
	{
		// Nothing was hit in this pass, so there is no height to fit.
		if (wheelsColliding == 0)
			return;

		// Only the offset along board up is applied; sideways differences between the wheel centre
		// and the board are ignored.
		float dotBoardUp = Vector3.Dot(center - myTransform.position, myTransform.up);
		myTransform.position += myTransform.up * dotBoardUp;
		skater.myTransform.position +=  myTransform.up * dotBoardUp;

		// remember safe positions while all wheels are on flat rideable ground
		if ((!skater.sNoGood)&&(!skater.iBail)&&(!skater.iBounce)&&(wheelsCollidingWithNotWall == 4)&&(!TagComponent.IsNoRide(groundObject))&&
		    (wheel[0].groundNorm.y > 0.86f)&&(wheel[1].groundNorm.y > 0.86f)&&(wheel[2].groundNorm.y > 0.86f)&&(wheel[3].groundNorm.y > 0.86f))
		{
			// Ring of four safe poses, oldest in slot 0. It records about once per second of dT,
			// and the first qualifying frame records at once because the timer starts at 0. It
			// requires all four wheels on ridable ground with normal y > 0.86 (within about 31
			// degrees of flat).
			if (safePosTimer <= 0)
			{
				for (int i = 0; i < 3; ++i)
				{
					skater.safePos[i] = skater.safePos[i+1];
					skater.safeRot[i] = skater.safeRot[i+1];
					skater.safeVel[i] = skater.safeVel[i+1];
				}
				safePosTimer = 1;
				skater.safePos[3] = myTransform.position;
				skater.safeRot[3] = myTransform.rotation;
				skater.safeVel[3] = skater.velocity;
			}
			else
			{
				safePosTimer = safePosTimer - skater.dT;
			}
		}
	}

	/// <summary>
	/// Handles the side.  this is used when we need to rotate the board from it's feet a bit to match up with a potential railing
	/// </summary>
	/// <returns><c>true</c>, if side was handled, <c>false</c> otherwise.</returns>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="reversed">If set to <c>true</c> reversed.</param>
	/// <param name="newBoardCorner">New board corner.</param>
	/// <param name="sideLength">Side length.</param>
	private bool HandleSide(Vector3 start, Vector3 end, out bool reversed, out Vector3 newBoardCorner, float sideLength)
	{
		// This local Vector3 hides the hit1 RaycastHit field inside this method.
		Vector3 hit1 = Vector3.zero;
		Vector3 hit2 = Vector3.zero;
		Vector3 normal = Vector3.zero;
		newBoardCorner = Vector3.zero;
		reversed = false;
		
		// Casting the edge both ways gives where geometry starts, plus its normal, and where it
		// ends.
		if (Physics.Raycast(start, (end - start).normalized, out hit, (start - end).magnitude, noWheelMask))
		{
			hit1 = hit.point;
			normal = hit.normal;
			
			// A rail or curb may start a grind as a side effect; it is not treated as an obstacle.
			if (CheckObjectForGrind(hit.collider.gameObject))
				return false;
			
			if (Physics.Raycast(end, (start - end).normalized, out hit, (start - end).magnitude, noWheelMask))
			{
				if (CheckObjectForGrind(hit.collider.gameObject))
					return false;
				
				hit2 = hit.point;
				
				// Move the exit point along the normal onto the plane of the entry hit.
				float dotWithLocalUp = Vector3.Dot(hit1 - hit2, normal);
				Vector3 newWorld = hit2 + dotWithLocalUp * normal;
				// The new corner lies on that plane at the edge's original length from start, so
				// the edge pivots about its higher corner.
				newBoardCorner = (newWorld - start).normalized * sideLength + start;
				if (collideDebug) Util.DebugLog("Internal side 2 "+hit.collider.gameObject);
				
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Adjusts the board position based on grind collision when the board can't be in two places at once
	/// </summary>
	private void AdjustBoardPosBasedOnCollision()
	{
		// Translation-only variant. The first edge that hits moves board and skater and returns;
		// later edges are not tested.
		Vector3 start;
		Vector3 end;
		
		Vector3 localStart;
		Vector3 world, world1, world2, world3;
		
		localStart = boxCenter;
		localStart.x -= boxSize.x / 2;
		localStart.y += boxSize.y / 2;
		localStart.z += boxSize.z / 2;
		world = myTransform.rotation * localStart + myTransform.position;
		
		localStart.x *= -1f;
		world1 = myTransform.rotation * localStart + myTransform.position;
		
		localStart.z *= -1f;
		world2 = myTransform.rotation * localStart + myTransform.position;
		
		localStart.x *= -1f;
		world3 = myTransform.rotation * localStart + myTransform.position;
		
		if (world.y > world1.y)
		{
			start = world;
			end = world1;
		}
		else
		{
			start = world1;
			end = world;
		}
		RaycastHit raycastHit1;
		RaycastHit raycastHit2;
		if (Physics.Raycast(start, (end - start).normalized, out raycastHit1, (start - end).magnitude, noWheelMask))
		{
			// The grind check runs for its side effects; its result does not stop the push.
			CheckObjectForGrind(raycastHit1.collider.gameObject);
			if (Physics.Raycast(end, (start - end).normalized, out raycastHit2, (start - end).magnitude, noWheelMask))
			{
				// Two hits: shift by the gap from the entry hit to the exit point moved onto the
				// entry plane.
				float multiplier = Vector3.Dot(raycastHit1.point - raycastHit2.point, raycastHit1.normal);
				Vector3 newWorld = raycastHit2.point + multiplier * raycastHit1.normal;
				Vector3 worldOffset = newWorld - raycastHit1.point;
				skater.myTransform.position += worldOffset;
				myTransform.position += worldOffset;
				return;
			}
			else
			{
				// One hit: push along the normal by how far the far end lies past the hit plane.
				Vector3 worldOffset = Vector3.Dot(raycastHit1.point - end, raycastHit1.normal) * raycastHit1.normal;
				skater.myTransform.position += worldOffset;
				myTransform.position += worldOffset;
				return;
			}
		}
		else if (Physics.Raycast(end, (start - end).normalized, out raycastHit2, (start - end).magnitude, noWheelMask))
		{
			Vector3 worldOffset = Vector3.Dot(raycastHit2.point - start, raycastHit2.normal) * raycastHit2.normal;
			skater.myTransform.position += worldOffset;
			myTransform.position += worldOffset;
			return;
		}
		
		if (world3.y > world2.y)
		{
			start = world3;
			end = world2;
		}
		else
		{
			start = world2;
			end = world3;
		}
		if (Physics.Raycast(start, (end - start).normalized, out raycastHit1, (start - end).magnitude, noWheelMask))
		{
			CheckObjectForGrind(raycastHit1.collider.gameObject);
			if (Physics.Raycast(end, (start - end).normalized, out raycastHit2, (start - end).magnitude, noWheelMask))
			{
				float multiplier = Vector3.Dot(raycastHit1.point - raycastHit2.point, raycastHit1.normal);
				Vector3 newWorld = raycastHit2.point + multiplier * raycastHit1.normal;
				Vector3 worldOffset = newWorld - raycastHit1.point;
				skater.myTransform.position += worldOffset;
				myTransform.position += worldOffset;
				return;
			}
			else
			{
				Vector3 worldOffset = Vector3.Dot(raycastHit1.point - end, raycastHit1.normal) * raycastHit1.normal;
				skater.myTransform.position += worldOffset;
				myTransform.position += worldOffset;
				return;
			}
		}
		else if (Physics.Raycast(end, (start - end).normalized, out raycastHit2, (start - end).magnitude, noWheelMask))
		{
			Vector3 worldOffset = Vector3.Dot(raycastHit2.point - start, raycastHit2.normal) * raycastHit2.normal;
			skater.myTransform.position += worldOffset;
			myTransform.position += worldOffset;
			return;
		}
		
		if (world.y > world3.y)
		{
			start = world;
			end = world3;
		}
		else
		{
			start = world3;
			end = world;
		}
		if (Physics.Raycast(start, (end - start).normalized, out raycastHit1, (start - end).magnitude, noWheelMask))
		{
			CheckObjectForGrind(raycastHit1.collider.gameObject);
			if (Physics.Raycast(end, (start - end).normalized, out raycastHit2, (start - end).magnitude, noWheelMask))
			{
				float multiplier = Vector3.Dot(raycastHit1.point - raycastHit2.point, raycastHit1.normal);
				Vector3 newWorld = raycastHit2.point + multiplier * raycastHit1.normal;
				Vector3 worldOffset = newWorld - raycastHit1.point;
				skater.myTransform.position += worldOffset;
				myTransform.position += worldOffset;
				return;
			}
			else
			{
				Vector3 worldOffset = Vector3.Dot(raycastHit1.point - end, raycastHit1.normal) * raycastHit1.normal;
				skater.myTransform.position += worldOffset;
				myTransform.position += worldOffset;
				return;
			}
		}
		else if (Physics.Raycast(end, (start - end).normalized, out raycastHit2, (start - end).magnitude, noWheelMask))
		{
			Vector3 worldOffset = Vector3.Dot(raycastHit2.point - start, raycastHit2.normal) * raycastHit2.normal;
			skater.myTransform.position += worldOffset;
			myTransform.position += worldOffset;
			return;
		}
		
		if (world1.y > world2.y)
		{
			start = world1;
			end = world2;
		}
		else
		{
			start = world2;
			end = world1;
		}
		if (Physics.Raycast(start, (end - start).normalized, out raycastHit1, (start - end).magnitude, noWheelMask))
		{
			CheckObjectForGrind(raycastHit1.collider.gameObject);
			if (Physics.Raycast(end, (start - end).normalized, out raycastHit2, (start - end).magnitude, noWheelMask))
			{
				float multiplier = Vector3.Dot(raycastHit1.point - raycastHit2.point, raycastHit1.normal);
				Vector3 newWorld = raycastHit2.point + multiplier * raycastHit1.normal;
				Vector3 worldOffset = newWorld - raycastHit1.point;
				skater.myTransform.position += worldOffset;
				myTransform.position += worldOffset;
				return;
			}
			else
			{
				Vector3 worldOffset = Vector3.Dot(raycastHit1.point - end, raycastHit1.normal) * raycastHit1.normal;
				skater.myTransform.position += worldOffset;
				myTransform.position += worldOffset;
				return;
			}
		}
		else if (Physics.Raycast(end, (start - end).normalized, out raycastHit2, (start - end).magnitude, noWheelMask))
		{
			Vector3 worldOffset = Vector3.Dot(raycastHit2.point - start, raycastHit2.normal) * raycastHit2.normal;
			skater.myTransform.position += worldOffset;
			myTransform.position += worldOffset;
			return;
		}
	}

	/// <summary>
	/// Setup a board from a forward and a right world vector, with limits to make sure correct orientation is kept
	/// </summary>
	/// <param name="forward">Forward vector.</param>
	/// <param name="right">Right vector.</param>
	private void SetBoardRotFromForwardAndRightWithLimits(Vector3 forward, Vector3 right)
	{
		// During a dismount the board's rotation is left untouched.
		if (skater.lState == Skater.Loco.Dismounting)
		{
			return;
		}
		
		// Cross(forward, right) gives up; for example, forward (0,0,1) and right (1,0,0) give
		// (0,1,0).
		Vector3 up = Vector3.Cross(forward, right);
		myTransform.rotation = Quaternion.LookRotation(forward, up);
	}

	/// <summary>
	/// controls where the skater matches up with the ground, if at all
	/// </summary>
	private void SetSkaterIdealRot()
	{
		Vector3 groundNormal = GetGroundNormal();
		
		if ((skater.onBackWheels)||(skater.onFrontWheels)||(!skater.groundSnapping)||(skater.launching)||
			((skater.lastState == Skater.Loco.Chatting)&&(skater.locoTimer < 0.5f)))
		{
			groundNormal = GetGroundNormal();
		}
		else if (skater.velocity.magnitude < skater.jumping.vertLaunchSpeed)
		{
			groundNormal = myTransform.up;
		}

		// Skim levels the board halfway toward the stored groundNormal field each call, not the
		// local one chosen above.
		if (skater.iSkim)
		{
			skater.idealRotLerpSpeed = 1;
			Vector3 forward = myTransform.forward;
			Vector3 right = Vector3.Cross(this.groundNormal, forward);
			forward = Vector3.Cross(right, this.groundNormal);

			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(forward, this.groundNormal), 0.5f);

			if (collideDebug) Util.DebugLog ("skim ");
		}
		else
		{				
			// this is important because dismount calls grind late late to end the grind, and it can't be overridden here
			if (skater.lState == Skater.Loco.Dismounting)
				return;

			// With no wheel contact this pass there is nothing to align to.
			if (wheelsColliding == 0)
				return;

			// when it really matters we snap fast - also when landing, we set idealRotLerpSpeed but this needs to set it again because the state changed
			if ((skater.launching)&&(!skater.jumping.acidDrop))
			{
				// Launch snaps fast, using the average normal under wheels 0 and 1, with up taken
				// from velocity.
				Vector3 wheelLerp = (wheel[0].groundNorm + wheel[1].groundNorm)/2;
				skater.idealRotation = Quaternion.LookRotation(skater.velocity, wheelLerp);
				skater.idealRotLerpSpeed = 10;
				return;
			}
			else if ((skater.onBackWheels)||(skater.onFrontWheels))
			{
				Vector3 localUp = groundNormal;
				Vector3 skaterRight = Vector3.Cross(localUp, skater.myTransform.forward);
				Vector3 skaterForward = Vector3.Cross(skaterRight, localUp);
				skater.idealRotation = Quaternion.LookRotation(skaterForward, localUp);
				skater.idealRotLerpSpeed = 10;
				return;
			}
			else if (skater.landing)
			{
				skater.idealRotLerpSpeed = landingIdealRotLerp;
			}
			else if (skater.iPipeUp || skater.iPipeDown)
			{
				// A constant 0.75 per frame; for example, dT 0.02 gives 37.5.
				skater.idealRotLerpSpeed = 0.75f / skater.dT;
			}
			else
			{
				skater.idealRotLerpSpeed = skaterSlopeLerp;
			}
		}
		
		//restrict max distance from vertical for board to skater alignment
		Quaternion groundToSurface = Quaternion.FromToRotation(Vector3.up, groundNormal);
		// Tilt the skater only by the part of the slope beyond skaterToBoardPitchThreshold. With
		// 30, a 20-degree slope leaves the skater upright and a 45-degree slope tilts them 15
		// degrees.
		float groundToSurfaceAngle = 0f;
		Vector3 groundToSurfaceAxis = Vector3.zero;
		groundToSurface.ToAngleAxis(out groundToSurfaceAngle, out groundToSurfaceAxis);
		groundToSurfaceAngle = Util.ClampAngle180(groundToSurfaceAngle);
		
		if (Mathf.Abs(groundToSurfaceAngle) < skaterToBoardPitchThreshold)
			groundNormal = Vector3.up;
		else if (groundToSurfaceAngle > 0)
		{
			groundToSurface = Quaternion.AngleAxis(groundToSurfaceAngle - skaterToBoardPitchThreshold, groundToSurfaceAxis);
			groundNormal = groundToSurface * Vector3.up;
		}
		else if (groundToSurfaceAngle < 0)
		{
			groundToSurface = Quaternion.AngleAxis(groundToSurfaceAngle + skaterToBoardPitchThreshold, groundToSurfaceAxis);
			groundNormal = groundToSurface * Vector3.up;
		}
		
		// Keep the ideal heading and replace only its up with the clamped normal.
		Vector3 localForward = skater.idealRotation * Vector3.forward;
		Vector3 localRight = Vector3.Cross(groundNormal, localForward);
		localForward = Vector3.Cross(localRight, groundNormal);
		skater.idealRotation = Quaternion.LookRotation(localForward, groundNormal);
	}
	
	/// <summary>
	/// determines if a wheel is front
	/// </summary>
	/// <returns><c>true</c>, if wheel is front wheel, <c>false</c> otherwise. 0 and 1 are front</returns>
	private bool FrontWheel( int num )
	{
		// A wheel counts as leading unless it is clearly trailing, beyond 60 degrees off the line
		// of travel. Sideways travel makes every wheel a front wheel.
		if (Vector3.Dot(myTransform.forward, skater.velocity.normalized) < -0.5)
		{
			if ((num == 0) || (num == 1))
				return false;
		}
		else if (Vector3.Dot(myTransform.forward, skater.velocity.normalized) > 0.5)
		{
			if ((num == 2) || (num == 3))
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// Determines if a bail needs to happen on this frontwheel collision, a back wheel collision will be ignored
	/// </summary>
	/// <param name="force">Force of the collision.</param>
	/// <param name="wheelNum">Wheel number.</param>
	private void BailOnFrontWheels( float force, int wheelNum )
	{
		// Only a leading wheel can deck-bail. A trailing one just marks the pass as not clean.
		if (FrontWheel( wheelNum ))
		{
			boardSounds.BoardBailDeck(force);
			skater.iBail = true;
			if (collideDebug) Util.DebugLog( "BailOnFrontWheels" );
		}
		else
		{
			bPenetrate = true;
			if (collideDebug) Util.DebugLog("back wheel hit, not front for bail, so we are not going to bail");
		}
	}

	/// <summary>
	/// Checks a potential grindObject for the whole board
	/// </summary>
	/// <returns><c>true</c>, if board is grinding it found that the object could go, <c>false</c> otherwise.</returns>
	/// <param name="obj">Object.</param>

	bool CheckObjectForGrind(GameObject obj)
	{
		return CheckObjectForGrind(obj,false);
	}
	
	bool CheckObjectForGrind(GameObject obj, bool fromColl)
	{
		// Only objects tagged as rail are grind candidates.
		if (!TagComponent.IsRail(obj))
		{
			return false;
		}

		// Each object is checked once per FixedUpdate; the list is cleared there. Collision
		// callers pass fromColl to bypass this.
		if ((objectsCheckedForGrindThisFrame.Contains(obj))&&(!fromColl))
		{
			return false;
		}

		objectsCheckedForGrindThisFrame.Add(obj);

		BoxCollider[] cols = obj.GetComponents<BoxCollider>();
		for (int i = 0; i < cols.Length; ++i)
		{
			Vector3 size = cols[i].size;
			Vector3 center = cols[i].center;

			// set a localWorld position in the rail box collider that is the leading corner of the skatedboards trajectory
			// allow user to set later to front corner of board for a yuck grind
			Vector3 testCorner = center + size / 2;		// now is top corner
			testCorner.x -= size.x;						// now is ref corner
			
			// Three more top edge corners in rail space: (+,+,+), (+,+,-) and (-,+,-). testCorner
			// is (-,+,+).
			Vector3 corner0 = center + size / 2;
			Vector3 corner1 = center + size / 2;
			corner1.z -= size.z;

			Vector3 corner2 = center - size / 2;
			corner2.y += size.y;

			bool ok = false;
			bool ok1;
			
			Vector3 velLocal = obj.transform.InverseTransformDirection(skater.velocity);
			// Test the box edges that run along the rail-local axis with the larger velocity. The
			// direction sign picks which end is the start and which side is left.
			if (Mathf.Abs(velLocal.x) > Mathf.Abs(velLocal.z))
			{
				// grinding on the x dir
				if (Mathf.Abs(velLocal.x) < skater.grindMinSpeed)
				{
					// Below grindMinSpeed the whole check fails at once, without trying the other
					// box colliders or any spline.
					return false;
				}
				else if (velLocal.x > 0)
				{
					ok = CheckLocalSegmentForGrind(obj, testCorner, corner0, true);
					ok1 = CheckLocalSegmentForGrind(obj, corner2, corner1, false);
				}
				else
				{
					ok = CheckLocalSegmentForGrind(obj, corner0, testCorner, false);
					ok1 = CheckLocalSegmentForGrind(obj, corner1, corner2, true);
				}
			}
			else
			{
				// grinding on the z dir
				if (Mathf.Abs(velLocal.z) < skater.grindMinSpeed)
				{
					return false;
				}
				else if (velLocal.z > 0)
				{
					ok = CheckLocalSegmentForGrind(obj, corner2, testCorner, true);
					ok1 = CheckLocalSegmentForGrind(obj, corner1, corner0, false);
				}
				else
				{
					ok = CheckLocalSegmentForGrind(obj, testCorner, corner2, false);
					ok1 = CheckLocalSegmentForGrind(obj, corner0, corner1, true);
				}
			}

			if (ok || ok1)
			{
				SetGroundTerrain(obj.collider);
				return true;
			}
		}

		bool success = false;
		SplineRail[] colliders = obj.GetComponents<SplineRail>();
		int j;
		int i1 = 0;
		
		for (j = 0; j < colliders.Length; ++j)
		{
			int receiveIndex = -1;
			
			// A spline already being ground keeps its stored index. Otherwise start from the
			// closest point.
			if ((skater.grindingState)&&(colliders[j] == grindSpline))
				i1 = grindIndex;
			else
				i1 = colliders[j].GetClosestIndex(myTransform.position, out receiveIndex);
			
			// Try the closest index, then receiveIndex; the second try is skipped when already
			// grinding this spline.
			for (int k = 0; k < 2; k++)
			{
				
				float dot0 = 0.0f;
				float dot1 = 0.0f;
				
				// A neighbour segment that does not exist keeps its dot at 0, which always fails
				// the 45-degree test.
				if (i1 > 0)
				{
					dot0 = Vector3.Dot(skater.velNorm, (colliders[j].points[i1] - colliders[j].points[i1 - 1]).normalized);
				}
				if (i1 < colliders[j].points.Length - 1)
				{
					dot1 = Vector3.Dot(skater.velNorm, (colliders[j].points[i1 + 1] - colliders[j].points[i1]).normalized);
				}
				
				// 0.707: a segment qualifies when it runs within 45 degrees of the travel
				// direction, either way.
				if ((Mathf.Abs(dot0) < 0.707f) && (Mathf.Abs(dot1) < 0.707f))
				{
					// neither neighbouring segment runs along our travel
				}
				else
				{
					
					int index0, index1;
					if (Mathf.Abs(dot0) < 0.707f)
					{
						// grind seg 1
						if (dot1 > 0f)
						{
							index0 = i1;
							index1 = i1 + 1;
							grindIndex2 = index1;
							if (CheckWorldSegmentForGrind(obj, colliders[j].points[index0], colliders[j].points[index1], true))
							{
								// When the board is nearer the segment's far end, the stored index
								// advances to that end.
								if ((skater.grindingState)&&(colliders[j] == grindSpline))
								{
									if ( (colliders[j].points[index0] - myTransform.position).magnitude >
									    (colliders[j].points[index1] - myTransform.position).magnitude)
									{
										i1 = index1;
										grindIndex2 = index0;
									}
								}
								success = true;
								break;
							}
						}
						// grind seg 0
						else
						{
							index0 = i1 + 1;
							index1 = i1;
							grindIndex2 = index0;
							if (CheckWorldSegmentForGrind(obj, colliders[j].points[index0], colliders[j].points[index1], false))
							{
								success = true;
								break;
							}
						}
					}
					else if (Mathf.Abs(dot1) < 0.707f)
					{
						// grind seg 0
						if (dot0 > 0f)
						{
							index0 = i1 - 1;
							index1 = i1;
							
							grindIndex2 = index0;
							if (CheckWorldSegmentForGrind(obj, colliders[j].points[index0], colliders[j].points[index1], true))
							{
								success = true;
								break;
							}
							
						}
						// grind seg 1
						else
						{
							index0 = i1;
							index1 = i1 - 1;
							grindIndex2 = index1;
							if (CheckWorldSegmentForGrind(obj, colliders[j].points[index0], colliders[j].points[index1], false))
							{
								if ((skater.grindingState)&&(colliders[j] == grindSpline))
								{
									if ( (colliders[j].points[index0] - myTransform.position).magnitude >
									    (colliders[j].points[index1] - myTransform.position).magnitude)
									{
										i1 = index1;
										grindIndex2 = index0;
									}
								}
								success = true;
								break;
							}
						}
					}
					else
					{
						if (dot1 > 0f)
						{
							// first try in grind direction
							index0 = i1;
							index1 = i1 + 1;
							grindIndex2 = index1;
							if (CheckWorldSegmentForGrind(obj, colliders[j].points[index0], colliders[j].points[index1], true))
							{
								if ((skater.grindingState)&&(colliders[j] == grindSpline))
								{
									if ( (colliders[j].points[index0] - myTransform.position).magnitude >
									    (colliders[j].points[index1] - myTransform.position).magnitude)
									{
										i1 = index1;
										grindIndex2 = index0;
									}
								}
								success = true;
								break;
							}
							index0 = i1 - 1;
							index1 = i1;
							grindIndex2 = index0;
							
							// then the opposite grind
							if (CheckWorldSegmentForGrind(obj, colliders[j].points[index0], colliders[j].points[index1], true))
							{
								success = true;
								break;
							}
						}
						else
						{
							index0 = i1;
							index1 = i1 - 1;
							grindIndex2 = index1;
							if (CheckWorldSegmentForGrind(obj, colliders[j].points[index0], colliders[j].points[index1], false))
							{
								if ((skater.grindingState)&&(colliders[j] == grindSpline))
								{
									if ( (colliders[j].points[index0] - myTransform.position).magnitude >
									    (colliders[j].points[index1] - myTransform.position).magnitude)
									{
										i1 = index1;
										grindIndex2 = index0;
									}
								}
								success = true;
								break;
							}
							
							index0 = i1 + 1;
							index1 = i1;
							grindIndex2 = index0;
							if (CheckWorldSegmentForGrind(obj, colliders[j].points[index0], colliders[j].points[index1], false))
							{
								success = true;
								break;
							}
						}
					}
					
					
				}

				if (((skater.grindingState)||(skater.iGrind))&&(colliders[j] == grindSpline))
					break; // done if we are grinding this spline
				
				i1 = receiveIndex;
			}
			
			if (success)
				break;
		}
		
		if (success)
		{
			// j still points at the matching spline because the loop was left by break before ++j.
			skater.grindOn = colliders[j].top;
			if (colliders[j].reverse)
				skater.grindLeft = !skater.grindLeft;
			skater.grinding.splineNumOnGrindObj = colliders[j].num;
			grindSpline = colliders[j];
			grindIndex = i1;
			
			CheckForBoardStraddlingSegments();
			
			// Grind speed along grindVect below grindMinSpeed turns the grind into a dismount.
			if (Vector3.Dot(skater.velocity, skater.grindVect) < skater.grindMinSpeed)
			{
				skater.iGrind = false;
				skater.iDismount = true;
			}
			
			SetGroundTerrain(obj.collider);
		}
		
		return success;
	}
	
	/// <summary>
	///  Checks the local segment of a box collider to see if the board corner does into it - moves grind vect once connected
	/// </summary>
	/// <returns><c>true</c>, if segment for grind matches the convention for a half pipe or rail grind, <c>false</c> otherwise.</returns>
	/// <param name="obj">Object.</param>
	/// <param name="localStart">Local start.</param>
	/// <param name="localEnd">Local end.</param>
	/// <param name="bLeftSide">If set to <c>true</c> b left side.</param>
	private bool CheckLocalSegmentForGrind(GameObject obj, Vector3 localStart, Vector3 localEnd, bool bLeftSide)
	{
		float multiplerX = 1.5f;
		float multiplerZ = 1;
		
		if (skater.grindingState)
		{
			// Grip widens with the grind stat, the same curve as bounceSpeed: sqrt(stat)/10
			// reaches the level-100 value at stat 100.
			float grindGripBufferLevel = skater.grinding.grindGripBufferLevel1 +
				(skater.grinding.grindGripBufferLevel100 - skater.grinding.grindGripBufferLevel1) * Mathf.Sqrt(SkaterRPG.grindStat)/10.0f;
			
			multiplerX *= grindGripBufferLevel;
		}

		// Board corners widened 1.5 times across, more when already grinding, then moved through
		// boardBone into rail space.
		for (int i = 0; i < 4; i++)
		{
			localCorner[i] = boardCorner[i];
			localCorner[i].x *= multiplerX;
			localCorner[i].z *= multiplerZ;
			localCorner[i] = skater.boardBone.TransformPoint(localCorner[i]);
		}
		
		for (int i = 0; i < 4; i++)
		{
			if (grindDebug)
				Debug.DrawLine(localCorner[i], localCorner[(i + 1) % 4], Color.blue);
		}
		
		if (bDebugLines)
			Debug.DrawLine(obj.transform.TransformPoint(localStart), obj.transform.TransformPoint(localEnd), Color.red);
		
		for (int i = 0; i < 4; i++)
		{
			localCorner[i] = obj.transform.InverseTransformPoint(localCorner[i]);
		}
		
		// shaft creation
		Vector3 relVector = localEnd - localStart;
		float length = relVector.magnitude;
		relVector.Normalize();
		
		// Sideways normal of the edge. Corners with a positive offset count as right.
		Vector3 relUp = Vector3.Cross(relVector, skater.myTransform.up);
		
		if (bLeftSide)
			relUp *= -1;
		
		// decision making process
		
		int numInside = 0;
		int numAbove = 0;
		int numRight = 0;
		
		for (int i = 0; i < 4; i++)
		{
			Vector3 relPos = localCorner[i] - localStart;

			float outPath = Vector3.Dot(relPos, relVector);
			if ((outPath >= 0) && (outPath <= length))
				++numInside;
			
			Vector3 onLine = localStart + outPath * relVector;
			Vector3 offLine = localCorner[i] - onLine;
			
			float outDist = Vector3.Dot(relUp, offLine);
			if (outDist > 0)
				++numRight;
			
			// Edge height at this corner's position along the edge. A corner higher than a board
			// length (1.2) above it, scaled by the rail's y scale, fails the whole test.
			float compareY = localStart.y + (localEnd.y - localStart.y) * outPath / length;
			if (localCorner[i].y > compareY + boxSize.z*multiplerZ / Mathf.Abs(obj.transform.localScale.y))
			{
				if (grindDebug) Util.DebugLog (i+" Failed grind on "+obj.name+" too high "+localCorner[i].y+" "+compareY+" "+boxSize.z + " "+multiplerZ+" "+myTransform.position.y+" "+skater.myTransform.position.y+" local start "+localStart+" local end "+localEnd+" dist "+outPath+" edge "+length+" boardbone "+skater.boardBone.position);
				
				return false;
			}
			
			// A corner counts as above when it is no lower than one deck thickness under the edge.
			if (localCorner[i].y > compareY - boxSize.y / Mathf.Abs(obj.transform.localScale.y))
				++numAbove;
		}
		
		//care about everythingn right and inside, and if a grinding allow everything
		// THIS HAPPENS WHEN YOU ARE IN THE MIDDLE OF A JIB GRIND
		
		if (numRight == 1 || numRight == 2 || numRight == 3)
		{
			// The board must straddle the edge (one to three corners across), have two corners
			// within its length and have one corner on top.
			if (numInside >= 2 && numAbove > 0)
			{
				// This is the iGrind condition cascade - it samples corners, and sees if we should change wich wedge is wedging grind
				// or if it should stay the same.  I need something else to happen that adds up each wedge - like the highest or the average
				// CONSIDER averaging the sums of sign*relUP for each one. or majority wins etc..
				if (skater.iGrind && (skater.grindObj == obj) && bLeftSide != skater.grindLeft)
				{
					// The same rail matched from the other side, so the grind direction and start
					// are averaged instead of replaced.
					skater.grindVect = (skater.grindVect + obj.transform.TransformDirection(relVector).normalized)/2f;
					skater.grindStartCorner = (skater.grindStartCorner + obj.transform.TransformPoint(localStart))/2f;
					skater.grindOn = true;
				}
				else
				{
					skater.iGrind = true;
					if (TagComponent.IsCurb(obj))
					{
						skater.grinding.curb = true;
					}
					else
					{
						skater.grinding.curb = false;
					}
					skater.grindVect = obj.transform.TransformDirection(relVector).normalized;
					skater.grindStartCorner = obj.transform.TransformPoint(localStart);
					skater.grindObj = obj;
					skater.grindLeft = bLeftSide;
				}
				
				return true;
			}
		}
		
		if (grindDebug) Util.DebugLog("Failed grind with "+numInside+" inside and "+numAbove+" above "+numRight+" right "+obj.name);
		
		return false;
	}

	/// <summary>
	/// Checks world segment for grind placing  grig start and vect straight on correct vector
	/// </summary>
	/// <returns><c>true</c>, if world segment for grind matches the convention for a half pipe or rail grind, <c>false</c> otherwise.</returns>
	/// <param name="obj">Object.</param>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="bLeftSide">If set to <c>true</c> b left side.</param>
	private bool CheckWorldSegmentForGrind(GameObject obj, Vector3 start, Vector3 end, bool bLeftSide)
	{
		float multiplerX = 1.5f;
		float multiplerZ = 1;
		
		Vector3 touchPoint;
		// The point 0.2 ahead of the board centre must project onto the segment within a board
		// length.
		if (!Util.ProjectPointOnSegment(myTransform.position + myTransform.forward * 0.2f, start, end, out touchPoint, boxSize.z))
		{
			return false;
		}
		
		if (skater.grindingState)
		{
			float grindGripBufferLevel = skater.grinding.grindGripBufferLevel1 +
				(skater.grinding.grindGripBufferLevel100 - skater.grinding.grindGripBufferLevel1) * Mathf.Sqrt(SkaterRPG.grindStat)/10.0f;
			
			multiplerX *= grindGripBufferLevel;
		}
		
		for (int i = 0; i < 4; i++)
		{
			localCorner[i] = boardCorner[i];
			localCorner[i].x *= multiplerX;
			localCorner[i].z *= multiplerZ;
			localCorner[i] = skater.board.myTransform.TransformPoint(localCorner[i]);
		}
		
		for (int i = 0; i < 4; i++)
		{
			if (grindDebug)
				Debug.DrawLine(localCorner[i], localCorner[(i + 1) % 4], Color.blue);
		}
		
		// shaft creation
		Vector3 relVector = end - start;
		float length = relVector.magnitude;
		relVector.Normalize();
		
		Vector3 relUp = Vector3.Cross(relVector, skater.myTransform.up);
		
		if (bLeftSide)
			relUp *= -1;
		
		// decision making process
		
		int numInside = 0;
		int numAbove = 0;
		int numRight = 0;
		int numBehind = 0;
		int numAhead = 0;
		
		for (int i = 0; i < 4; i++)
		{
			Vector3 relPos = localCorner[i] - start;
			
			float outPath = Vector3.Dot(relPos, relVector);
			
			// Each corner is classed as ahead of, behind or within the segment by its projection.
			if (outPath > length)
				++numAhead;
			else if (outPath < 0)
				++numBehind;
			else
				++numInside;
			
			Vector3 onLine = start + outPath * relVector;
			Vector3 offLine = localCorner[i] - onLine;
			
			float outDist = Vector3.Dot(relUp, offLine);
			if (outDist > 0)
				++numRight;
			
			float compareY = start.y + (end.y - start.y) * outPath / length;
			// Here the height test uses world units with no rail scale; the numAbove test below
			// still divides by it.
			if (localCorner[i].y > compareY + boxSize.z*multiplerZ)
			{
				if (grindDebug) Util.DebugLog("Failed grind too high ");
				if (bDebugLines)
					Debug.DrawLine(start, end, Color.red);
				
				return false;
			}
			
			if (localCorner[i].y > compareY - boxSize.y / Mathf.Abs(obj.transform.localScale.y))
				++numAbove;
		}
		
		if (numRight == 1 || numRight == 2 || numRight == 3)
		{
			// YOW! gets complicated if the railing is really rocky
			//care about everythingn right and inside, and if a grinding allow everything
			// THIS HAPPENS WHEN YOU ARE IN THE MIDDLE OF A JIB GRIND
			if (numInside >= 2 || (numBehind > 0 && numAhead > 0))
			{
				// A segment shorter than the board also passes when corners lie both before and
				// past it.
				if (numAbove > 0)
				{
					skater.iGrind = true;
					if (TagComponent.IsCurb(obj))
					{
						skater.grinding.curb = true;
					}
					else
					{
						skater.grinding.curb = false;
					}
					skater.grindVect = relVector.normalized;
					skater.grindStartCorner = start;
					skater.grindObj = obj;
					SplineRail splRail = skater.grindObj.GetComponent<SplineRail>();
					if ((splRail != null)&&(splRail.top))
					{
						skater.grindOn = true;
					}
					skater.grindLeft = bLeftSide;
					
					// Two corners past either end means the board spans the next or previous
					// segment; CheckForBoardStraddlingSegments uses this.
					twoPassed = false;
					twoBehind = false;
					
					//SegMod - check for board placed on more than one segment
					if (numAhead >= 2)
						twoPassed = true;
					if (numBehind >= 2)
						twoBehind = true;
					
					// SegMod End
					// HERE is the best spot to setup variables for rigth vect span
					if (grindDebug) Util.DebugLog(frame+" suceed grind with "+numInside+" inside and "+numAbove+" above  numRight "+numRight+" grindCorner "+skater.grinding.grindStartCorner+" start "+start+" end "+end);
					if (grindDebug)
						Debug.DrawLine(start, end, Color.green);
					
					return true;
				}
			}
		}
		
		if (grindDebug) Util.DebugLog(frame+" fail grind with "+numInside+" inside and "+numAbove+" above  numRight "+numRight+" grindCorner "+skater.grinding.grindStartCorner+" start "+start+" end "+end);
		if (grindDebug)
			Debug.DrawLine(start, end, Color.red);
		
		return false;
	}

	/// <summary>
	/// Checks for board straddling segments - used to correctly orient the board if it is pivoting around two points in a rail
	/// </summary>
	private void CheckForBoardStraddlingSegments()
	{
		//CHECK FOR STRADDLEING SEGMENT passed state OR back state!
		// if we are straddling the bet twiceween the last and next gri nd we need to correct the orientation
		if (!twoBehind && !twoPassed)
			return;
		
		//get the startPoint
		Vector3 frontPoint = skater.myTransform.position + skater.grindVect.normalized * boxSize.z/2;
		// Grind-line points half a board length ahead of and behind the skater.
		Vector3 backPoint = skater.myTransform.position - skater.grindVect.normalized * boxSize.z/2;
		
		// find the segment's end points in order
		int i1 = grindIndex;
		int i2 = grindIndex2;
		
		// Order the indices so that i1 < i2.
		if (grindIndex2 < grindIndex)
		{
			i1 = grindIndex2;
			i2 = grindIndex;
		}
		
		//set guides towards how to look
		float segMag = (grindSpline.points[i2] - grindSpline.points[i1]).magnitude;
		Vector3 secVect = (grindSpline.points[i2] - grindSpline.points[i1]).normalized;
		float secXDir = Vector3.Dot(skater.velNorm, secVect);
		
		//get the points in the boardWorldSpace
		int j = 0;
		Vector3[] twoCorners0 = new Vector3[2];
		Vector3[] twoCorners1 = new Vector3[2];
		int numInFront = 0;
		int numBehind = 0;
		
		// Split corners into front and back by projection on the segment. Once a side holds two,
		// further corners go to the other array.
		for (j = 0; j < 4; ++j)
		{
			localCorner[j] = boardCorner[j];
			localCorner[j] = myTransform.TransformPoint(localCorner[j]);
			
			//project onto the segment tangent
			float sumOut = Vector3.Dot(localCorner[j] - myTransform.position, grindSpline.points[i2] - grindSpline.points[i1]);
			
			//compare with direction of travel
			if ((secXDir > 0 && sumOut > 0) || (secXDir < 0 && sumOut < 0))
			{
				if (numInFront >= 2)
				{
					twoCorners1[numBehind] = localCorner[j];
					++numBehind;
				}
				else
				{
					// sort them in order
					twoCorners0[numInFront] = localCorner[j];
					++numInFront;
				}
			}
			if ((secXDir > 0 && sumOut < 0) || (secXDir < 0 && sumOut > 0))
			{
				if (numBehind >= 2)
				{
					twoCorners0[numInFront] = localCorner[j];
					++numInFront;
				}
				else
				{
					twoCorners1[numBehind] = localCorner[j];
					++numBehind;
				}
			}
		}
		
		// Continues even without a two-and-two split.
		if (numInFront != 2 || numBehind != 2) 
			Util.DebugLog("board doesn't have 2 corners in front and back on grind");
		
		// for both front and back - check to see if we are passed and if so we need to re-orient the board
		bool passed = false;

		Vector3 frVect = skater.grindVect;
		Vector3 bkVect = skater.grindVect;
		
		// front
		if (twoPassed)
		{
			// Front corners still over this segment mean nothing has been passed.
			for (j = 0; j < 2; ++j)
			{
				Vector3 prj = twoCorners0[j] - grindSpline.points[i1];
				float passProj = Vector3.Dot(prj, secVect);
				
				if (passProj <= segMag && passProj > 0)
				{
					twoPassed = false;
				}
			}
			
			if (twoPassed)
			{
				// Walk up to eight segments ahead for one within 45 degrees of travel that the
				// front corner pair crosses.
				for (j = 0; j < 8; ++j)
				{
					float altNewDot = 0f;
					if (secXDir > 0 && ((i2 + 1) < grindSpline.points.Length))
					{
						++i1;
						++i2;
						frVect = (grindSpline.points[i2] - grindSpline.points[i1]).normalized;
						altNewDot = Vector3.Dot(skater.velNorm, frVect);
					}
					else if (secXDir < 0 && i1 > 0)
					{
						--i1;
						--i2;
						frVect = (grindSpline.points[i1] - grindSpline.points[i2]).normalized;
						altNewDot = Vector3.Dot(skater.velNorm, frVect);
					}
					else
					{
						break;
					}
					
					if (altNewDot > 0.707)
					{
						float lerp2 = 0f;
						Vector3 newCorner = Util.IntersectSegments2D(twoCorners0[0], twoCorners0[1], grindSpline.points[i1], grindSpline.points[i2], out lerp2);
						if (lerp2 >= 0 && lerp2 <= 1)
						{
							frontPoint = newCorner;
							passed = true;
							break;
						}
					}
					else
					{
						// The front search skips misaligned segments; the back search stops at the
						// first one.
						continue;
					}
				}
				if (j == 8)
				{
					Util.DebugLog("grind segments are way too small front");
				}
			}
		}
		// back - passed and if so correct
		// segMag is the length of the segment
		if (twoBehind)
		{
			i1 = grindIndex;
			i2 = grindIndex2;
			if (grindIndex2 < grindIndex)
			{
				i1 = grindIndex2;
				i2 = grindIndex;
			}
			for (j = 0; j < 2; ++j)
			{
				Vector3 prj = twoCorners1[j] - grindSpline.points[i1];
				float passProj = Vector3.Dot(prj, secVect);
				
				if (passProj <= segMag && passProj > 0)
				{
					twoBehind = false;
				}
			}
			
			if (twoBehind)
			{
				for (j = 0; j < 8; ++j)
				{
					float altNewDot = 0f;
					if (secXDir < 0 && ((i2 + 1) < grindSpline.points.Length))
					{
						++i1;
						++i2;
						bkVect = (grindSpline.points[i1] - grindSpline.points[i2]).normalized;
						altNewDot = Vector3.Dot(skater.velNorm, bkVect);
					}
					else if (secXDir > 0 && i1 > 0)
					{
						--i1;
						--i2;
						bkVect = (grindSpline.points[i2] - grindSpline.points[i1]).normalized;
						altNewDot = Vector3.Dot(skater.velNorm, bkVect);
					}
					else
					{
						break;
					}
					
					if (altNewDot > 0.707)
					{
						float lerp2 = 0f;
						Vector3 newCorner1 = Util.IntersectSegments2D(twoCorners1[0], twoCorners1[1], grindSpline.points[i1], grindSpline.points[i2], out lerp2);
						if (lerp2 >= 0 && lerp2 <= 1)
						{
							backPoint = newCorner1;
							passed = true;
							break;
						}
					}
					else
					{
						break;
					}
				}
			}
		}
		
		//re-establish a local grind frame out of the new corner positions
		if (passed && frVect.y >= bkVect.y)
		{
			// Rebuild the grind line from the corrected end points, only when the front segment
			// rises at least as much as the back.
			skater.grindVect = (frontPoint - backPoint).normalized;
			skater.grindStartCorner = backPoint;
			
			if (grindDebug) Util.DebugLog("temp strattle "+skater.frame+" grindVect "+skater.grindVect+" orig "+
			                              skater.grindStartRot*Vector3.forward+" current "+myTransform.forward);
			skater.grinding.UpdateGrindAngle();
		}
		// end segment correction
	}
	
	/// <summary>
	/// Gets the type of the terrain from terrain alpha.
	/// </summary>
	/// <returns>The terrain type from terrain alpha.</returns>
	/// <param name="terrain">Terrain.</param>
	public TerrainType GetTerrainTypeFromTerrainAlpha(Terrain terrain)
	{
		// The first alpha layer under the board picks Rock; otherwise Powder. No samples gives
		// Default.
		float[] tileStats = GetTerrainAlpha.Point(terrain, myTransform.position.x, myTransform.position.z);
		if (tileStats.Length == 0)
			return TerrainType.Default;
		
		if (tileStats[0] > 0)
		{
			return TerrainType.Rock;
		}
		else
		{
			return TerrainType.Powder;
		}
	}

	/// <summary>
	/// Sets the ground terrain.
	/// </summary>
	/// <param name="coll">Coll.</param>
	public void SetGroundTerrain(Collider coll)
	{
		// A null collider leaves the terrain type unchanged.
		if (coll == null)
			return;
		
		Terrain t = coll.gameObject.GetComponent<Terrain>();
		if (t != null)
		{
			wheelTerrain = GetTerrainTypeFromTerrainAlpha(t);
		}
		else
		{
			// The component is also cached in ttc. terrainPitch only changes for colliders that
			// carry one, never on Terrain.
			ttc = (TerrainTypeCollider)coll.gameObject.GetComponentInChildren(typeof(TerrainTypeCollider));
			if (ttc != null)
			{
				wheelTerrain = ttc.terrainType;
				terrainPitch = ttc.terrainPitch;
			}			 
		}
	}

	/// <summary>
	/// Gets the type of the ground terrain.
	/// </summary>
	/// <returns>The ground terrain.</returns>
	public TerrainType GetGroundTerrain()
	{
		return wheelTerrain;
	}
	
	/// <summary>
	/// Sets the board terrain.
	/// </summary>
	/// <param name="coll">Coll.</param>
	private void SetBoardTerrain(Collider coll)
	{
		// Callers must pass a non-null collider; there is no null guard here.
		Terrain t = coll.gameObject.GetComponent<Terrain>();
		if (t != null)
		{
			boardTerrain = GetTerrainTypeFromTerrainAlpha(t);
		}
		else
		{
			TerrainTypeCollider tType = (TerrainTypeCollider)coll.gameObject.GetComponentInChildren(typeof(TerrainTypeCollider));
			if (tType != null)
			{
				boardTerrain = tType.terrainType;
				terrainPitch = tType.terrainPitch;
			}			 
		}
	}
	
	/// <summary>
	/// Sets the body terrain.
	/// </summary>
	/// <param name="coll">Coll.</param>
	public void SetBodyTerrain(Collider coll)
	{
		// Callers must pass a non-null collider; there is no null guard here.
		Terrain t = coll.gameObject.GetComponent<Terrain>();
		if (t != null)
		{
			bodyTerrain = GetTerrainTypeFromTerrainAlpha(t);
		}
		else
		{
			TerrainTypeCollider tType = (TerrainTypeCollider)coll.gameObject.GetComponentInChildren(typeof(TerrainTypeCollider));
			if (tType != null)
			{
				bodyTerrain = tType.terrainType;
				terrainPitch = tType.terrainPitch;
			}			 
		}
	}
}
