/*
 * Runs a Skater's rail grinds: it snaps the skater onto the rail line, drives velocity along
 * grindVect with a stat-based slowdown, orients the board for each grind or slide trick, and
 * pushes the skater off sideways on dismount. An auto-assist jump takes a predicted landing spot,
 * searches nearby rail box colliders and splines for a point to land on, and replaces velocity
 * with a ballistic one that reaches it. grindVect, grindStartCorner, grindLeft and grindOn are
 * read by these methods but never assigned by them. Most motion state lives on Skater and is
 * reached through the forwarding properties. GrindStart and GrindExit must run as a pair because
 * each undoes the other's wheel and layer changes.
 */
using UnityEngine;

/// <summary>
/// Unity adds a Skater when this component is added, so the GetComponent call in Awake finds one.
/// </summary>
[RequireComponent(typeof(Skater))]
public class Grinding : MonoBehaviour {
	public bool debug = false;
	public Transform effectPrefab;
	/// <summary>
	/// Stays null when effectPrefab is unset, so every use of it checks for null first.
	/// </summary>
	ParticleEmitter sparksEmitter;

	/// <summary>
	/// Set by UpdateGrindAngle to the tilted board rotation, while idealRotation gets the upright
	/// facing.
	/// </summary>
	internal Quaternion originalRotation;	
	internal GameObject grindObj;
	internal Vector3 grindStartCorner;
	/// <summary>
	/// Treated as a unit direction: PointFromCurrentRail uses its dot product as a distance, and
	/// GrindRail sets speed by scaling it.
	/// </summary>
	internal Vector3 grindVect;
	internal bool grindLeft;
	internal bool grindOn;
	internal bool grindJump;
	internal bool killGrinding;
	internal bool dismounted;

	Skater skater;
	/// <summary>
	/// Blended by sqrt(grindStat)/10 in GrindRail. Stat 100 gives exactly accelLevel100, while stat
	/// 1 gives -2 + 1.5*0.1 = -1.85 rather than accelLevel1.
	/// </summary>
	public float accelLevel1 = -2f;
	public float accelLevel100 = -0.5f;
	public float grindGripBufferLevel100 = 2.5f;
	public float grindGripBufferLevel1 = 1.5f;
	public float minSpeed = 2f;
	public float dismountPopoffSpeed = 2f;
	public float dismountPopUpSpeed = 3f;
	public float changingAngleRotLerpSpeed = 0.5f;
	internal int splineNumOnGrindObj = 1; // number of splines on the current grindObj
	public float assistAngle = 30f;
	public float grindAssistMaxSide = 1f;
	/// <summary>
	/// GrindStart multiplies each wheel's local z by this value and GrindExit divides by it. With
	/// 0.75, a z of 0.4 becomes 0.3 and then 0.4 again, so the value must be nonzero and unchanged
	/// between the two calls.
	/// </summary>
	public float wheelPullInMult = 0.75f;

	/// <summary>
	/// Reset to 0 on every GetRotationFromVectAndBalance call and then set to +25 or -25 when the
	/// board is not on the rail.
	/// </summary>
	public float balanceAngle;
	internal bool curb;
	/// <summary>
	/// Set to locoMaxTime at the start of each auto-assist search.
	/// </summary>
	internal float noGravTime;

	#region Properties
	/// <summary>
	/// These properties read and write Skater's own fields, so every assignment here changes the
	/// shared skater state directly.
	/// </summary>
	Vector3 velocity { get { return skater.velocity; } set { skater.velocity = value; } }
	Quaternion idealRotation { get { return skater.idealRotation; } set { skater.idealRotation = value; } }
	SkateBoard board { get { return skater.board; } set { skater.board = value; } }
	Skater.TrickType trickType { get { return skater.trickType; } set { skater.trickType = value; } }
	float timer { get { return skater.locoTimer; } set { skater.locoTimer = value; } }
	float minTime { get { return skater.locoMinTime; } set { skater.locoMinTime = value; } }
	float maxTime { get { return skater.locoMaxTime; } set { skater.locoMaxTime = value; } }
	float dT { get { return skater.dT; } set { skater.dT = value; } }
	// maintain flips for backwards riding
	float turnCommitment {
		get { if (skater.fakey) {
				return -skater.riding.turnCommitment;
			} else {
				return skater.riding.turnCommitment;
			} 
		}
		set { if (skater.fakey) {
				skater.riding.turnCommitment = -value;
			} else {
				skater.riding.turnCommitment = value;
			}
		}
	}
	#endregion
	
	#region Awake, Start
	void Awake() {
		// Cached here because every other method dereferences skater without checking it.
		skater = GetComponent<Skater>();
	}
	void Start() {
		if (effectPrefab != null) {
			Transform effectInstance = Pool.Instantiate(effectPrefab, transform.position, transform.rotation);
			// Parenting the effect makes the sparks follow the skater. Emission starts off and is
			// only switched on by GrindStart.
			effectInstance.parent = transform;
			sparksEmitter = effectInstance.GetComponentInChildren<ParticleEmitter>();
			sparksEmitter.emit = false;
		}
	}
	#endregion
	
	#region GrindStart
	public void GrindStart() {
		// Turn starts from zero after this, so its first push direction comes from grindLeft.
		turnCommitment = 0f;
		// GrindExit puts the object back on "Default", whatever layer it had before.
		skater.grindObj.layer = LayerMask.NameToLayer("Skater");
		
		// Assumes the board has at least four wheels.
		for (int i=0;i<4;i++) {
			Vector3 pos = board.wheel[i].transform.localPosition;
			pos.z *= wheelPullInMult;
			board.wheel[i].transform.localPosition = pos;
		}
		
		skater.idealRotLerpSpeed = 2f;
		// Sparks only appear for truck grinds above 5 units per second. GrindRail turns them off
		// once speed falls below 5.
		if (sparksEmitter != null && skater.GrindTrucksTrick(trickType) && skater.velocity.magnitude > 5f) {
			sparksEmitter.emit = true;
		}
	}
	#endregion
	#region Exit
	public void GrindExit() {
		// If the reference is gone, the layer is left as it is, but the wheel and spark reset
		// below still run.
		if (skater.grindObj == null) {
			Util.DebugLog("lost grind object, probably left its layer incorrect");
		} else {
			skater.grindObj.layer = LayerMask.NameToLayer("Default");
		}
		for (int i=0;i<4;i++) {
			Vector3 pos = board.wheel[i].transform.localPosition;
			// Dividing undoes the pull-in from GrindStart and restores the wheel positions.
			pos.z /= wheelPullInMult;
			board.wheel[i].transform.localPosition = pos;
		}
		
		if (sparksEmitter != null) {
			sparksEmitter.emit = false;
		}
	}
	#endregion
	#region UpdateGrindAngle
	public void UpdateGrindAngle() {
		Quaternion ideal;
		// The board gets the tilted rotation, and the upright facing becomes the rotation the
		// skater lerps toward.
		originalRotation = GetRotationFromVectAndBalance(0, out ideal);
		idealRotation = ideal;
	}
	#endregion
	#region Quaternion GetRotationFromVectAndBalance (float balance, out Quaternion ideal)
	public Quaternion GetRotationFromVectAndBalance (float balance, out Quaternion ideal) {
		// Builds a frame around the rail. orthoUp is perpendicular to grindVect, and right is
		// recomputed from it so that all three axes are mutually orthogonal.
		Vector3 right = Vector3.Cross(Vector3.up, grindVect);
		Vector3 orthoUp = Vector3.Cross(grindVect, right);
		right = Vector3.Cross (orthoUp, grindVect);
		ideal = Quaternion.identity;
		balanceAngle = 0f;
		// 50-50 grinds face along the rail (reversed ones along -grindVect), and board slides face
		// across it along ±right. On the rail, up follows the board's ground normal. Off the rail,
		// the board rolls 25 degrees about the rail toward the grindLeft side.
		switch (trickType) {
		case Skater.TrickType.Grind50Frontside:
		case Skater.TrickType.Grind50Backside:
			ideal = Quaternion.LookRotation(grindVect, Vector3.up);
			if (grindOn) {
				return Quaternion.LookRotation(grindVect, board.groundNormal);
			} else
			{
				if (grindLeft) {
					balanceAngle+=25;
				} else {
					balanceAngle-=25;
				}
				return Quaternion.LookRotation(grindVect, Quaternion.AngleAxis(balanceAngle, grindVect)*orthoUp);
			}
		case Skater.TrickType.Grind50FrontsideReversed:
		case Skater.TrickType.Grind50BacksideReversed:
			ideal = Quaternion.LookRotation(-grindVect, Vector3.up);
			
			if (grindOn) {
				return Quaternion.LookRotation(-grindVect, board.groundNormal);
			} else
			{
				if (grindLeft) {
					balanceAngle+=25;
				} else {
					balanceAngle-=25;
				}
				return Quaternion.LookRotation(-grindVect, Quaternion.AngleAxis(balanceAngle, grindVect)*orthoUp);
			}
			
		case Skater.TrickType.BoardSlideBack:
			ideal = Quaternion.LookRotation(-right, Vector3.up);
			if (grindOn) {
				Util.DebugLog("BoardSlideBack "+-right+" "+board.groundNormal);
				return Quaternion.LookRotation(-right, board.groundNormal);
			} else
			{
				if (grindLeft) {
					balanceAngle+=25;
				} else {
					balanceAngle-=25;
				}
				return Quaternion.LookRotation(Quaternion.AngleAxis(balanceAngle, grindVect)*-right, Quaternion.AngleAxis(balanceAngle, grindVect)*orthoUp);
			}
			
			
		case Skater.TrickType.BoardSlideFront:
			ideal = Quaternion.LookRotation(right, Vector3.up);
			if (grindOn) {
				Util.DebugLog("BoardSlideFront "+right+" "+board.groundNormal);
				return Quaternion.LookRotation(right, board.groundNormal);
			} else
			{
				if (grindLeft) {
					balanceAngle+=25;
				} else {
					balanceAngle-=25;
				}
				return Quaternion.LookRotation(Quaternion.AngleAxis(balanceAngle, grindVect)*right, Quaternion.AngleAxis(balanceAngle, grindVect)*orthoUp);
			}
		}
		// Any other trick type, including NumTricks, gets identity for both the returned and the
		// ideal rotation.
		return Quaternion.identity;
	}
	#endregion
	#region Vector3 PointFromCurrentRail (Vector3 point)
	public Vector3 PointFromCurrentRail (Vector3 point) {
		// With no rail direction, this returns the world origin instead of a projection.
		if (grindVect == Vector3.zero) {
			return Vector3.zero;
		}
		// Projects onto the rail line. For example, with corner (0,1,0), grindVect (1,0,0) and
		// point (3,1.5,0.4), dist is 3 and the result is (3,1,0) plus 0.02 along the board's up.
		Vector3 relativePos = point - grindStartCorner;
		float dist = Vector3.Dot(relativePos, grindVect);
		return grindStartCorner+dist*grindVect + board.transform.up*0.02f; // raise this up an inch so it can snap to the rail
	}
	#endregion
	#region GrindRail ()
	public void GrindRail (GameObject obj) {
			// For example, a grindStat of 25 gives -2 + 1.5*5/10 = -1.25 per second.
			float accel = accelLevel1+(accelLevel100-accelLevel1)*Mathf.Sqrt(SkaterRPG.grindStat)/10f;
			transform.position = PointFromCurrentRail(transform.position);
			
			// Averages total speed with its along-rail part. Velocity (4,0,3) on grindVect (1,0,0)
			// gives (5+4)/2 = 4.5, so speed lost to the turn onto the rail is split halfway.
			float velChange = Vector3.Dot(velocity, grindVect);
			float end = (velocity.magnitude+velChange)/2f;
			
			end += accel*skater.dT;
		
			// Removes every sideways and vertical component, so the skater moves strictly along
			// the rail.
			velocity = grindVect*end;
			
			UpdateGrindAngle();
			if (sparksEmitter!=null && skater.GrindTrucksTrick(trickType) && skater.velocity.magnitude < 5f) {sparksEmitter.emit = false;}
	}
	#endregion
	#region FindGrindAndAutoAssistJump
	/// <summary>
	/// Predicts where the jump would reach after locoMaxTime, collects colliders within that
	/// distance, and keeps the rail point best aligned with the travel direction. It then replaces
	/// velocity with one that lands on that point. It returns false, leaving velocity untouched,
	/// when nothing is found or horizontal speed is below minSpeed.
	/// </summary>
	public bool FindGrindAndAutoAssistJump (bool avoidCurrent) {
		noGravTime = skater.locoMaxTime;
		bool found = false;
		Vector3 point = Vector3.zero;
		float closest = 0;
		
		// simulate the jump as though it went tangent to the rest of the air test
		float time = skater.locoMaxTime;
		Vector3 crouchVect = board.GetGroundNormal()*skater.jumping.JumpThrustFromCrouchTime()*time;
		
		// Time to the apex, clamped to [0, time]. With originalGravity -9.8 and velocity.y 4, this
		// is about 0.408 s, and thrustVect becomes 1.633 - 0.816 ≈ 0.816 of rise.
		float thrustTime = Mathf.Min(Mathf.Max(0,-velocity.y/skater.originalGravity),time);
		float thrustVect = velocity.y*thrustTime+0.5f*skater.originalGravity*thrustTime*thrustTime;
		
		// On float ramps the vertical speed is kept for the whole time instead of decelerating.
		if (skater.jumping.floatRampJumps) {
			// for float ramps, preserve y vel over locomotive time
			thrustVect = time*velocity.y;
			thrustTime = 0;
		}
		
		// The predicted spot is never lower than the starting height.
		if (thrustVect<0) {thrustVect=0;}
		Vector3 vertMod = velocity*time;
		vertMod.y=0;
		Vector3 crouchEnd = transform.position+crouchVect+thrustVect*Vector3.up+vertMod;
		if (debug) {Util.DrawCross (crouchEnd, Color.blue);}
		Vector3 delta = crouchEnd - transform.position; 
		float range = (delta).magnitude;
		// Starting from -1 (all bits), subtracting 1<<2, 1<<8 and 1<<14 clears exactly those three
		// layers from the mask.
		Collider [] colliders = Physics.OverlapSphere(transform.position, range,(-1)-(1<<2)-(1<<8)-(1<<14));
		for (int i=0;i<colliders.Length;i++) {
			Vector3 candidate = Vector3.zero; 
			if (FindBestPointOnBestEdgeOnBestCollider (colliders[i].gameObject, out candidate, crouchEnd, transform.position, avoidCurrent)) {
				Vector3 candidateDelta = candidate - transform.position;
				// closest starts at 0, so only candidates ahead of the skater (dot above 0) can
				// become the target point.
				float dot = Vector3.Dot(candidateDelta.normalized, skater.velNorm);
				if (dot > closest) {
					closest = dot;
					point = candidate;
				}
				found = true;
			}
		}
		if (found) {
			delta = point - transform.position;
			float vertDelta = delta.y;
			Vector3 initVel = velocity;
			initVel.y = 0;
			float horizSpeed = initVel.magnitude;
			if (horizSpeed < minSpeed) {
				return false;
			}
			delta.y = 0; // flatten it so we can get the distance to travel
			initVel = delta.normalized*horizSpeed;
			// Solves vertDelta = vy*t + 0.5*g*t² for vy. For example, a flat distance of 6 at
			// speed 4 gives t = 1.5, and with vertDelta 0.5 and gravity -9.8, vy = 0.333 + 7.35 ≈
			// 7.68.
			float timeToImpact = delta.magnitude/horizSpeed;
			skater.noGravity = false;
			initVel.y = vertDelta/timeToImpact - 0.5f*skater.gravity*timeToImpact;
			// Offsets one frame of gravity on top of the ballistic solution.
			initVel.y -= skater.gravity * skater.dT;
			
			// Records the pre-jump velocity and the added velocity on the jumping component.
			skater.jumping.preJumpVel = velocity;
			
			skater.jumping.addedJumpVel = (initVel - velocity);
			if (debug) {
				Util.DebugLog("Auto Assist vel "+initVel+" from "+velocity+" point "+point+" me "+transform.position+" timeToImpact "+timeToImpact);
			}
			velocity = initVel;
		}
		return found;
	}
	#endregion
	#region bool FindBestPointOnBestEdgeOnBestCollider (GameObject obj, out Vector3 bestPoint, Vector3 sweetSpot, Vector3 currentPos, bool avoidCurrent)
	/// <summary>
	/// Only rail-tagged objects are tested. A box or spline candidate qualifies only if it lies
	/// below the sweet spot and at or above the skater's height, and it must also be within
	/// grindAssistMaxSide of the velocity line or pass the dot test.
	/// </summary>
	public bool FindBestPointOnBestEdgeOnBestCollider (GameObject obj, out Vector3 bestPoint, Vector3 sweetSpot, Vector3 currentPos, bool avoidCurrent) {
		bestPoint = Vector3.zero;
		if (!TagComponent.IsRail(obj)) {
			return false;
		}
		if (debug) {
			Util.DebugLog("found a rail to test for autoassist "+obj.name+obj.transform.position);
		}
		bool found = false;
		BoxCollider [] boxColliders = obj.GetComponents<BoxCollider>();
		
		Vector3 candidate;
		float dotMax = 0f;
			
		for (int i=0;i<boxColliders.Length;i++) {
			if (FindBestPointOnBestEdgeOnBox (boxColliders[i], out candidate, sweetSpot, currentPos, avoidCurrent)) {
				if (candidate.y < sweetSpot.y) {
					if (candidate.y >= transform.position.y) {
						Vector3 candidateDelta = candidate - transform.position;
						Vector3 candidateDir = candidateDelta.normalized;
						Vector3 vd = skater.velNorm;
						// Nearest point on the line through the skater along velNorm. For example,
						// with the skater at the origin, velNorm (0,0,1) and candidate
						// (0.5,0.2,3), the offset is (0.5,0.2,0), about 0.54, which is within the
						// default 1.
						Vector3 meToElevatorLine = transform.position+vd*Vector3.Dot(candidateDelta, vd);
						Vector3 sideDist = candidate-meToElevatorLine;
						float dot = Vector3.Dot (candidateDir.normalized, skater.velNorm);
						if (sideDist.magnitude < grindAssistMaxSide || dot > assistAngle) {
							// dotMax is never raised, so each qualifying candidate with a
							// non-negative dot replaces the previous one, and the last one checked
							// wins.
							if (dot >= dotMax) {
								bestPoint = candidate;
								found = true;
							}		
						}
					}
				}
			}
		}
		SplineRail [] splines = obj.GetComponents<SplineRail>();
		for (int i=0;i<splines.Length;i++) {
			if (FindBestPointOnBestEdgeOnSpline (splines[i], out candidate, sweetSpot, currentPos, avoidCurrent)) {
				if (candidate.y < sweetSpot.y && candidate.y >= transform.position.y) {
						Vector3 candidateDelta = candidate - transform.position;
						Vector3 candidateDir = candidateDelta.normalized;
						Vector3 vd = skater.velNorm;
						Vector3 meToElevatorLine = transform.position+vd*Vector3.Dot(candidateDelta, vd);
						Vector3 sideDist = candidate-meToElevatorLine;
						float dot = Vector3.Dot (candidateDir.normalized, skater.velNorm);
						if (sideDist.magnitude < grindAssistMaxSide || dot > assistAngle) {
							if (dot >= dotMax) {
								bestPoint = candidate;
								found = true;
							if (debug) {Util.DebugLog ("auto-assistgood ");}
								
							}		
						} else {
							if (debug) {
								Util.DebugLog("auto-assist failed because rail "+sideDist.magnitude+"m side and vel dot "+dot);
								Util.DebugLog("skater "+transform.position+" validPoint "+candidate+" sweetSpot "+sweetSpot);
							}
						}
				} else {
					if (debug) {
						Util.DebugLog("auto-assist failed because valid point too high or low");
						Util.DebugLog("skater "+transform.position+" sweetSpot "+sweetSpot);
					}
				}
			} else {
				if (debug) {
					Util.DebugLog("auto-assist failed because no spline point found");
					Util.DebugLog("skater "+transform.position+" sweetSpot "+sweetSpot);
				}
			}
		}
		return found;
	}
	#endregion
	#region bool FindBestPointOnBestEdgeOnBox (BoxCollider rail, out Vector3 bestPoint, Vector3 sweetSpot, Vector3 currentPos, bool avoidCurrent)
	public bool FindBestPointOnBestEdgeOnBox (BoxCollider rail, out Vector3 bestPoint, Vector3 sweetSpot, Vector3 currentPos, bool avoidCurrent) {
		bestPoint = Vector3.zero;
		Vector3 size = rail.size;
		Vector3 center = rail.center;
		Vector3 a,b,c,d;

		// These are the four top-face corners in collider space. a and b lie on the +z edge (a at
		// -x, b at +x), and d and c lie on the -z edge (d at -x, c at +x).
		a = center + size/2;
		a.x -= size.x;

		b = center + size/2;

		c = center + size/2;
		c.z -= size.z;

		d = center - size/2;
		d.y += size.y;

		Vector3 velDir = rail.transform.InverseTransformDirection(velocity);
		Vector3 posDir = rail.transform.InverseTransformPoint (transform.position);

		// The sweet spot is compared in collider space. Only the chosen point is converted back to
		// world space at the end.
		sweetSpot = rail.transform.InverseTransformPoint (sweetSpot);
		//find the right two points to compare by projecting onto the correct one and comparing the distance
		bool found = false;
		// The dominant local velocity axis picks the pair of edges parallel to it. Each segment is
		// passed origin-first in the direction of travel.
		if (Mathf.Abs(velDir.x) > Mathf.Abs(velDir.z)) {
			// Too slow along the dominant axis means no assist is offered on this box.
			if (Mathf.Abs(velDir.x) < minSpeed) {
				return false;
			}
			if (velDir.x > 0) {
				// When re-targeting the current rail, the edge opposite the one that starts at
				// grindStartCorner is chosen. The check is an exact equality on world points, so
				// if neither corner matches, found stays false.
				if (rail.gameObject == grindObj && avoidCurrent) {
					if (grindStartCorner == rail.transform.TransformPoint(a)) {
						found = FindBestPointOnSegment (d, c, out bestPoint, sweetSpot);
					} else if (grindStartCorner == rail.transform.TransformPoint(d)) {
						found = FindBestPointOnSegment (a, b, out bestPoint, sweetSpot);
					}
				} else {
					// The skater's side of the box picks the nearer edge: +z gives the a–b edge,
					// and otherwise the d–c edge.
					if (posDir.z > 0) {
						found = FindBestPointOnSegment (a, b, out bestPoint, sweetSpot);
					} else {
						found = FindBestPointOnSegment (d, c, out bestPoint, sweetSpot);
					}
				}
			} else {
				if (rail.gameObject == grindObj && avoidCurrent) {
					if (grindStartCorner == rail.transform.TransformPoint(b)) {
						found = FindBestPointOnSegment (c, d, out bestPoint, sweetSpot);
					} else if (grindStartCorner == rail.transform.TransformPoint(c)) {
						found = FindBestPointOnSegment (b, a, out bestPoint, sweetSpot);
					}
				} else {
					if (posDir.z > 0) {
						found = FindBestPointOnSegment (b, a, out bestPoint, sweetSpot);
					} else {
						found = FindBestPointOnSegment (c, d, out bestPoint, sweetSpot);
					}
				}
			}
		} else {
			if (Mathf.Abs(velDir.z) < minSpeed) {
				return false;
			}
			if (velDir.z > 0) {
				if (rail.gameObject == grindObj && avoidCurrent) {
					if (grindStartCorner == rail.transform.TransformPoint(d)) {
						found = FindBestPointOnSegment (c, b, out bestPoint, sweetSpot);
					} else if (grindStartCorner == rail.transform.TransformPoint(c)) {
						found = FindBestPointOnSegment (d, a, out bestPoint, sweetSpot);
					}
				} else {
					// For z-dominant travel, the side is chosen by local x: negative x gives the
					// d–a edge, and otherwise the c–b edge.
					if (posDir.x < 0) {
						found = FindBestPointOnSegment (d, a, out bestPoint, sweetSpot);
					} else {
						found = FindBestPointOnSegment (c, b, out bestPoint, sweetSpot);
					}
				}
			} else {
				if (rail.gameObject == grindObj && avoidCurrent) {
					if (grindStartCorner == rail.transform.TransformPoint(a)) {
						found = FindBestPointOnSegment (b, c, out bestPoint, sweetSpot);
					} else if (grindStartCorner == rail.transform.TransformPoint(b)) {
						found = FindBestPointOnSegment (a, d, out bestPoint, sweetSpot);
					}
				} else {
					if (posDir.x < 0) {
						found = FindBestPointOnSegment (a, d, out bestPoint, sweetSpot);
					} else {
						found = FindBestPointOnSegment (b, c, out bestPoint, sweetSpot);
					}
				}

			}
		}
		if (found) {
			bestPoint = rail.transform.TransformPoint(bestPoint);
		}
		return found;
	}
	#endregion
	#region Vector3 SetBestPoint (Vector3 bestPoint, Vector3 contestant)
	/// <summary>
	/// A zero bestPoint means nothing has been chosen yet, so the first contestant wins outright.
	/// </summary>
	Vector3 SetBestPoint (Vector3 bestPoint, Vector3 contestant) {
		if (debug) {Util.DrawCross(contestant, Color.red);}
		if (bestPoint == Vector3.zero) {
			return contestant;
		}
		Vector3 bestDir = bestPoint-transform.position;
		Vector3 contestantDir = contestant-transform.position;
		
		float contestantDot = Vector3.Dot(contestantDir.normalized, skater.velNorm);
		float bestDot = Vector3.Dot(bestDir.normalized, skater.velNorm);
		
		// A better facing wins. Within 0.05 of the best dot, the nearer point wins instead. For
		// example, a best point at dot 0.90 and 5 m loses to a contestant at dot 0.87 and 3 m.
		if (contestantDot > bestDot) {
			bestPoint = contestant;
		} else if (contestantDot > bestDot-0.05f) {
			// accept closeness as preferred over amount of facing
			if (contestantDir.magnitude < bestDir.magnitude) {
				bestPoint = contestant;
			}
		}
		return bestPoint;
	}
	#endregion
	#region FindBestPointOnBestEdgeOnSpline
	/// <summary>
	/// Starts from the spline point closest to the sweet spot and projects the sweet spot onto the
	/// adjacent segments. End points use their single segment, and interior points compare both
	/// neighbours.
	/// </summary>
	public bool FindBestPointOnBestEdgeOnSpline (SplineRail rail, out Vector3 bestPoint, Vector3 sweetSpot, Vector3 currentPos, bool avoidCurrent) {
		bool found = false;
		bestPoint = Vector3.zero;
		Vector3 point = Vector3.zero;
		int indexOfSweet;
		Vector3 find = sweetSpot - currentPos;
		find.y = 0;
		for (int i=0;i<1;i++) {
			int index = rail.GetClosestIndex(sweetSpot, out indexOfSweet);
			// Gives up when the flat offset to the sweet spot is longer than the distance from
			// currentPos to that closest spline point.
			if (find.magnitude>(rail.points[index]-currentPos).magnitude) {return false;}
			for (int j=0;j<2;j++) {
				if ((index == 0) || (rail.points.Length < 3)) {
					found = FindBestPointOnSegment (rail.points[0], rail.points[1], out point, sweetSpot);
					bestPoint = SetBestPoint (bestPoint, point);
				} else if (index == rail.points.Length-1) {
					found = FindBestPointOnSegment (rail.points[rail.points.Length-1], rail.points[rail.points.Length-2], out point, sweetSpot);
					bestPoint = SetBestPoint (bestPoint, point);
				} else {
					Vector3 pointAlpha = Vector3.zero;
					Vector3 pointBeta = Vector3.zero;
					FindBestPointOnSegment (rail.points[index], rail.points[index-1], out pointAlpha, sweetSpot);
					FindBestPointOnSegment (rail.points[index], rail.points[index+1], out pointBeta, sweetSpot);
					// A zero vector is the marker for "no projection" on either side.
					if (pointAlpha == Vector3.zero && pointBeta == Vector3.zero) {
						found = false;
					} else {found = true;}
					if (found) {
						if (pointAlpha == Vector3.zero) {
							bestPoint = SetBestPoint (bestPoint, pointBeta);
						} else if (pointBeta == Vector3.zero) {
							bestPoint = SetBestPoint (bestPoint, pointAlpha);
						} else if ((sweetSpot-pointAlpha).magnitude > (sweetSpot-pointBeta).magnitude) {
							bestPoint = SetBestPoint (bestPoint, pointBeta);
						} else {
							bestPoint = SetBestPoint (bestPoint, pointAlpha);
						}
					}
				}
				if (debug) {
					index = indexOfSweet;
				}
				if (index == -1) {break;}
			}

			if (i == 3) {
				break;
			} else if (i == 1) {
				sweetSpot += find;
			} else if (i == 2) {
				sweetSpot -= 2*find;
			}
		}
		if (found) {
			if (debug) {
				Util.DrawCross(bestPoint, Color.green);
			}
		}
		return found;
	}
	#endregion
	#region bool FindBestPointOnSegment (Vector3 o, Vector3 e, out Vector3 best, Vector3 sweetSpot)
	/// <summary>
	/// The success flag and the output point both come directly from Util.ProjectPointOnSegment.
	/// </summary>
	public bool FindBestPointOnSegment (Vector3 o, Vector3 e, out Vector3 best, Vector3 sweetSpot) {
		if (Util.ProjectPointOnSegment (sweetSpot, o, e, out best)) {
			return true;
		}
		return false;
	}
	#endregion

	#region Dismount ()
	/// <summary>
	/// Picks a side to leave on and adds push-off velocity. It then aligns with any predicted
	/// trajectory and decides whether turn input stays locked until DismountingUpdate.
	/// </summary>
	public void Dismount () {
		if (grindObj!=null && skater.iGrind) {
			// Horizontal vector perpendicular to the rail, negated below when leaving to the
			// right.
			Vector3 grindRight = Vector3.Cross(grindVect, Vector3.up);
			bool right = false;
			
			// A commitment above 0.9 forces right. Between -0.9 and 0.9, right input or no input
			// on a non-grindLeft grind picks right. At -0.9 or below, the side stays left unless
			// the wall-bounce rule applies.
			if (turnCommitment > 0.9f) {
				right = true;
			} else if (turnCommitment > -0.9f){
				if (skater.iRight) {right = true;}
				if (!skater.iLeft && !skater.iRight && !grindLeft) {right = true;}
			}
			// if bounced off wall
			if (skater.iWheelCollided && !grindLeft) {
				right = true;
			}
			if (right) {
				grindRight = -grindRight;
			}
			
			// A pop-up is added on curbs, or when right equals grindLeft.
			if (curb || ((right && grindLeft) || (!right && !grindLeft))) {
				skater.velocity+=Vector3.up*dismountPopUpSpeed;
			}
			
			
			float speed = velocity.magnitude;
			// Below 4*dismountPopoffSpeed (8 by default), a fixed sideways push is added. Above
			// it, with a horizontal unit grindVect and speed 10, the result is 9.66 forward plus
			// 2.588 sideways, which is about 10 in total, so speed is kept.
			if (speed < 4*dismountPopoffSpeed) {
				velocity+=grindRight*dismountPopoffSpeed;
			} else {
				velocity = velocity * 0.966f;
				velocity += grindRight*speed*0.2588f;
			}
		}
		// Aligning with a predicted trajectory doubles the lerp speed, and board slides double it
		// again, for up to four times.
		if (skater.jumping.TrajectoryPrediction (false, Vector3.zero)) {
			skater.jumping.AlignWithPredicted ();
			skater.idealRotLerpSpeed *= 2f;
		}
		if (trickType >= Skater.TrickType.BoardSlideFront && trickType <= Skater.TrickType.BoardSlideBack) {
			skater.idealRotLerpSpeed *= 2f;
		}
		// If the grind button is still held with a turn direction, dismounted is set. Otherwise
		// turn input is unlocked at once, and DismountingUpdate unlocks it later once both
		// directions are released.
		if (skater.iGrind && (skater.iLeft || skater.iRight)) {
			dismounted = true;
		} else {skater.noTurnInput = false;}
	}
	
	public void DismountingUpdate() {
		if (!skater.iLeft && !skater.iRight) {
			skater.noTurnInput = false;
		}
	}
	#endregion
	#region DismountExit ()
	public void DismountExit() {
		// NumTricks falls outside every case in GetRotationFromVectAndBalance, so later calls
		// return identity.
		trickType = Skater.TrickType.NumTricks;
	}
	#endregion
	#region UpdateSenses
	public void UpdateSenses () {
		// While killGrinding is set, every call clears the grind input.
		if (killGrinding) {
			skater.iGrind = false;
		}
		
		// Casts 0.1 forward along the rail from one unit above the skater, stepped back by one
		// frame of motion, using the same layer mask as the assist search.
		if (skater.grindingState && Physics.Raycast(transform.position+transform.up-velocity*skater.dT, grindVect, 0.1f, (-1)-(1<<2)-(1<<8)-(1<<14))) {
			skater.iChestBounce = true;
			if (debug) {Util.DebugLog("grinding chest coll");}
		}
	}
	#endregion
	#region Movement
	#region Turn ()
	
	/// <summary>
	/// Clears all rotation speeds, then moves turnCommitment toward ±1 while grinding. All changes
	/// go through the fakey-flipped property.
	/// </summary>
	public void Turn () {
		skater.facingSpeed = 0f;
		skater.pitchSpeed = 0f;
		skater.rollSpeed = 0f;
		float controlAccelRate = 0.5f;
		if (skater.grindingState) {
			// The rate ramps with time on the rail: none in the first 0.5 s, 0.5 per second at
			// locoTimer 1.5, and at most 1.5 per second, ten times that on curbs.
			controlAccelRate*=Mathf.Min(Mathf.Max(0,skater.locoTimer-0.5f), 3);
			if (curb) {controlAccelRate*=10f;}

			if ((!skater.iGrab3) && (!skater.iGrab4)) {
				// Without grabs, commitment keeps growing in its current sign. From zero it heads
				// positive unless grindLeft is set.
				if (turnCommitment > 0) {
					turnCommitment = Mathf.Min(1,turnCommitment+dT*controlAccelRate);
				} else if(turnCommitment < 0) {
					turnCommitment = Mathf.Max(-1,turnCommitment-dT*controlAccelRate);
				} else if (!grindLeft) {
					turnCommitment = Mathf.Min(1,turnCommitment+dT*controlAccelRate);
				} else {
					turnCommitment = Mathf.Max(-1,turnCommitment-dT*controlAccelRate);
				}
			} else if (skater.iGrab3 && skater.iGrab4) {
				// With both grabs held, the same drift runs at half the rate.
				controlAccelRate/=2;
				if (turnCommitment > 0) {
					turnCommitment = Mathf.Min(1,turnCommitment+dT*controlAccelRate);
				} else if(turnCommitment < 0) {
					turnCommitment = Mathf.Max(-1,turnCommitment-dT*controlAccelRate);
				} else if (!grindLeft) {
					turnCommitment = Mathf.Min(1,turnCommitment+dT*controlAccelRate);
				} else {
					turnCommitment = Mathf.Max(-1,turnCommitment-dT*controlAccelRate);
				}
			} else if ((skater.iGrab4 && !skater.fakey) || (skater.iGrab3 && skater.fakey)) {
				// A single grab pushes toward one side at a fixed 1 per second, or 5 on curbs,
				// with the side swapped when riding fakey.
				if (curb) {turnCommitment = Mathf.Min(1,turnCommitment+5f*dT);}
				else {turnCommitment = Mathf.Min(1,turnCommitment+1f*dT);}
			} else if ((skater.iGrab3 && !skater.fakey) || (skater.iGrab4 && skater.fakey) ) {
				if (curb) {turnCommitment = Mathf.Max(-1,turnCommitment-5f*dT);}
				else {turnCommitment = Mathf.Max(-1,turnCommitment-1f*dT);}
			}
			// A spin press with exactly one direction held moves commitment at 10 per second that
			// way.
			if (skater.iSpinPressedThisState) {
				if (skater.iLeft && !skater.iRight) {
					turnCommitment = Mathf.Max(-1,turnCommitment-10*dT);
				} else if (skater.iRight && !skater.iLeft) {
					turnCommitment = Mathf.Min(1,turnCommitment+10*dT);
				}
			}
		}
	}
	#endregion
	#endregion
}
