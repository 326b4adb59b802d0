using UnityEngine;
using System.Collections.Generic;

// The rider's crash handler, beside Riding, Jumping and Grinding: bailing and getting back up,
// bouncing off what the board hit, running out on foot and hopping back on.
[RequireComponent(typeof(Skater))]
public class Bailing : MonoBehaviour {
	public float bounceMaxTime = 0.5f;
	public float runOutAccel = -5f;			// slowing down while running out on foot
	public Transform dollPrefab;			// optional ragdoll thrown in place of the rider by a hard bail
	public Transform bailBoardPrefab;		// optional loose board thrown with it
	
	internal bool inBail;
	internal bool inRagdoll;
	internal bool bailHardLeftways;
	internal bool bailHardRightways;
	internal Vector3 velocity;				// the speed the rider had when he went down
	
	private Skater skater;
	private Transform doll;
	private Transform bailBoard;
	private List<Renderer> hidden = new List<Renderer>();	// what ThrowDoll turned off, to turn back on
	
	private void Awake() {
		skater = GetComponent<Skater>();
	}
	
	// Enter Bailing (the rider's velocity is still that of the crash; the state zeroes it from now on)
	public void Bail() {
		inBail = true;
		velocity = skater.velocity;
		bailHardLeftways = false;
		bailHardRightways = false;
		inRagdoll = false;
		
		Vector3 flatVel = Util.ProjectOntoPlane(velocity, skater.myTransform.up);
		if (flatVel.magnitude > skater.riding.epsilonSpeed
			&& Mathf.Abs(Vector3.Dot(skater.myTransform.forward, flatVel.normalized)) < skater.sidewaysHardLanding) {
			// going sideways: slide out on the snow
			if (Vector3.Dot(skater.myTransform.right, flatVel) > 0) {
				bailHardRightways = true;
			} else {
				bailHardLeftways = true;
			}
		} else {
			ThrowDoll();
		}
		
		skater.riding.turnCommitment = 0;
		if (skater.resetFX != null) {
			skater.resetFX.Activate(ResetFXTypes.Bail);
		}
		Util.DebugLog("bail at " + velocity.magnitude.ToString("0.0") + " m/s"
			+ (bailHardRightways ? ", sliding frontside" : (bailHardLeftways ? ", sliding backside" : (inRagdoll ? ", ragdoll" : ""))));
	}
	
	// Exit Bailing: get back on the board at the oldest safe spot SkateBoard keeps (three to four seconds back, one a second)
	public void Recover() {
		HideDoll();
		HideBoard();
		RevealSkaterAndBoard();
		inBail = false;
		inRagdoll = false;
		bailHardLeftways = false;
		bailHardRightways = false;
		velocity = Vector3.zero;
		
		skater.Teleport(skater.safePos[0], skater.safeRot[0], skater.safeVel[0].magnitude);
		if (skater.resetFX != null) {
			skater.resetFX.Deactivate(ResetFXTypes.Bail);
		}
	}
	
	// Enter Toe/Chest/AirBouncing: the board has already turned the velocity back from what it hit
	public void Bounce() {
		skater.riding.turnCommitment = 0;
		skater.facingSpeed = 0;
		skater.pitchSpeed = 0;
		skater.rollSpeed = 0;
	}
	
	public void BounceUpdate() {
		// on the ground the riding state handles the rebound; off it nothing else pulls the rider down
		if (skater.lState == Skater.Loco.AirBouncing) {
			skater.UpdateGravity();
		}
	}
	
	// Running out on foot with the board in hand, slowing down along the ground
	public void RunOutEnter() {
		velocity = skater.velocity;
	}
	
	public void RunOutUpdate() {
		Vector3 flatVel = Util.ProjectOntoPlane(skater.velocity, skater.board.groundNormal);
		float speed = Mathf.Max(0, flatVel.magnitude + runOutAccel * skater.dT);
		skater.velocity = flatVel.normalized * speed;
		CarryBoard();
	}
	
	public void RunOutExit() {
		skater.board.Reset();
	}
	
	// Hopping back on the board
	public void JumpOutEnter() {
		skater.velocity += skater.myTransform.up * skater.jumping.JumpThrustFromCrouchTime();
	}
	
	public void JumpOutUpdate() {
		CarryBoard();
	}
	
	public void JumpOutExit() {
		skater.board.Reset();
	}
	
	public void HideBoard() {
		if (bailBoard != null) {
			bailBoard.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void HideDoll() {
		if (doll != null) {
			doll.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void RevealSkaterAndBoard() {
		foreach (Renderer r in hidden) {
			if (r != null) {
				r.enabled = true;
			}
		}
		hidden.Clear();
	}
	
	// Called when the rider goes away
	public void Cleanup() {
		if (doll != null) {
			Destroy(doll.gameObject);
			doll = null;
		}
		if (bailBoard != null) {
			Destroy(bailBoard.gameObject);
			bailBoard = null;
		}
	}
	
	// A hard bail: the rider and his board become a ragdoll and a loose board that fly on with the crash velocity
	private void ThrowDoll() {
		if (dollPrefab == null) {
			return;
		}
		
		inRagdoll = true;
		Transform pelvis = skater.pelvis != null ? skater.pelvis : skater.myTransform;
		doll = Place(doll, dollPrefab, pelvis.position, pelvis.rotation);
		Hide(skater.transform);
		
		if (bailBoardPrefab != null && skater.board != null) {
			bailBoard = Place(bailBoard, bailBoardPrefab, skater.board.myTransform.position, skater.board.myTransform.rotation);
			Hide(skater.board.transform);
		}
	}
	
	// Off the board nothing places it (board.Late does not run): keep it under the rider
	private void CarryBoard() {
		skater.board.myTransform.position = skater.myTransform.position;
		skater.board.myTransform.rotation = skater.myTransform.rotation;
	}
	
	private Transform Place(Transform instance, Transform prefab, Vector3 pos, Quaternion rot) {
		if (instance == null) {
			instance = (Transform)Instantiate(prefab, pos, rot);
		} else {
			instance.position = pos;
			instance.rotation = rot;
			instance.gameObject.SetActiveRecursively(true);
		}
		foreach (Rigidbody body in instance.GetComponentsInChildren<Rigidbody>()) {
			body.velocity = velocity;
		}
		return instance;
	}
	
	private void Hide(Transform root) {
		foreach (Renderer r in root.GetComponentsInChildren<Renderer>()) {
			if (r.enabled) {
				r.enabled = false;
				hidden.Add(r);
			}
		}
	}
}
