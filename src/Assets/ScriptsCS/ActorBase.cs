/*
 * Runs the per-tick update for an actor on top of PhysicsBase. UpdateTick takes the physics delta
 * time and clears the pipe flags. It then calls the virtual hooks UpdateSenses, UpdateTransitions
 * and UpdateStates in that order, clears the per-frame flags, lets the base tick move the body
 * through MoveIt, and finally calls UpdatePostMove. The "i" boolean fields are the shared state
 * between these hooks and other components, and they are cleared on different schedules: most at
 * the end of each active tick, three only when the state changes, two at the start of each tick,
 * and the direction, jump, carve, grab and trick controls only by Reset.
 */
using UnityEngine;

public class ActorBase : PhysicsBase {
	// Prefab
	internal Transform prefabRef = null;
	
	// Cartesian (basically) Inputs
	internal bool iLeftUp;
	internal bool iLeftDown;
	internal bool iLeft;
	internal bool iRight;
	
	/// <summary>
	/// None of these control flags are touched by the per-tick clears; only Reset clears them, so
	/// whatever sets them also has to clear them.
	/// </summary>
	internal bool iJumpHeld;
	internal bool iJumpReleased;
	internal bool iCarve;
	internal bool iGrab1;
	internal bool iGrab2;
	internal bool iGrab3;
	internal bool iGrab4;
	internal bool iGrab5;
	internal bool iGrab6;
	internal bool iTrickUpReleased;
	internal bool iTrickDownReleased;
	internal bool iTrickLeftReleased;
	internal bool iTrickRightReleased;
	internal bool iTrickUpPressed;
	internal bool iTrickDownPressed;
	internal bool iTrickLeftPressed;
	internal bool iTrickRightPressed;
	/// <summary>
	/// No clearing method in this class resets this flag.
	/// </summary>
	internal bool iTrickDownThenUp;
	internal bool iPostCrouch;
	internal bool iBounce;
	internal bool iChestBounce;
	internal bool iCurbCollide;
	internal bool iBail;
	internal bool iRunOut;
	internal bool iGrind;
	internal bool iDismount;
	internal bool iLandAhoy;
	internal bool iLandTriggered;
	internal bool iWheelCollided;
	
	// Measurables
	internal bool iBackward;
	internal bool iSlightlyBackward;
	internal bool iSideways;
	internal bool iLeftways;
	internal bool iRightways;
	internal bool iHardLeftways;
	internal bool iHardRightways;
	internal bool iSoftLeftways;
	internal bool iSoftRightways;
	internal bool iLandExceeded;
	internal bool iUpward;
	internal bool iVert;
	
	internal bool iSlope;
	internal bool iReflectFS;
	internal bool iReflectBS;
	internal bool iSkim;
	internal bool iSteepRollLeft;
	internal bool iSteepRollRight;
	internal bool iStopped;
	internal bool iAir;
	internal bool iLocoLooped;
	
	internal bool iInternalCollision;
	
	/// <summary>
	/// These three are cleared only by Reset or ClearStatewiseInputs, so they accumulate across
	/// ticks while the actor stays in one state or in a set of related states.
	/// </summary>
	internal bool iSpinHeldThisState;
	internal bool iSpinPressedThisState;
	internal bool iFlipPressedThisState;
	internal bool iFlipTrick;
	
	/// <summary>
	/// Cleared at the start of each active tick, before UpdateSenses, and not at its end, so values
	/// sensed this tick stay readable in UpdatePostMove and until the next active tick.
	/// </summary>
	internal bool iPipeUp;
	internal bool iPipeDown;
	
	internal bool iLipApproach;
	internal bool iFrontWheelCollide;
	internal bool iTweakHeld;
	internal bool iFlipForward;
	internal bool iFlipBack;
	internal bool iAerialForward;
	internal bool iAerialBack;
	
	internal bool iReady;
	/// <summary>
	/// iFail, iGold, iSilver and iBronze are not reset by any clearing method in this class.
	/// </summary>
	internal bool iFail;
	internal bool iGold;
	internal bool iSilver;
	internal bool iBronze;
	
	/// <summary>
	/// Reset sets this true, but every active tick ends by setting it false, so something has to
	/// set it again each tick to keep it true.
	/// </summary>
	internal bool iCanSlide;
	
	internal CollisionFlags collisionFlags;
	
	internal bool inShopMode = false;
	
	//Item touch stuff
	protected GameObject useTarget = null;
	
	internal Rigidbody body;
	internal bool paused;
	
	private float curTime;
	private float oldTime;
	
	public override void Awake() {
		base.Awake();
		// MoveIt moves through this Rigidbody, so the actor needs one on the same GameObject.
		body = GetComponent<Rigidbody>();
		paused = false;
	}
	
	public virtual void Start() {
		oldTime = Time.realtimeSinceStartup;
	}
	
	public override void Reset() {
		base.Reset();
		collisionFlags = CollisionFlags.None;
		ClearAllInputs();
	}
	
	public void ActorKill() {
		audio.clip = null;
	}
	
	public override void UpdateTick() {
		// In shop mode the whole tick is skipped, including the base tick and UpdatePostMove, so
		// the actor does not move at all.
		if (inShopMode) return;
		if (!paused && !PersistentData.IsGameStatePaused()) {			
			dT = PersistentData.instance.GetDeltaPhysicsTime();
			
			bRotateThisFrame = true;
			// Order matters: the pipe flags are cleared before UpdateSenses can set them, senses
			// feed transitions, and transitions feed states.
			ClearSensedFramewiseInputs();
			UpdateSenses();
			UpdateTransitions();
			// Statewise flags are cleared only when UpdateStates returns true; the default returns
			// false, so they persist unless a subclass reports true.
			if (UpdateStates()) {
				ClearStatewiseInputs();
			}
			// Per-frame flags are cleared after the states have read them, so a flag set between
			// ticks, such as iLocoLooped from AnimBase, is visible to the next tick's senses,
			// transitions and states and then dropped.
			ClearFramewiseInputs();
		} else {
			// When paused, locally or by the game state, dT becomes 0 and no flags are cleared,
			// but the base tick and UpdatePostMove below still run with that zero delta.
			dT = 0;
		}
		base.UpdateTick();
		UpdatePostMove();
	}
	
	protected override void MoveIt(Vector3 move) {
		// Moves relative to the body's current position rather than to an absolute one.
		body.MovePosition(body.position + move);
	}
	
	// Called once each UpdateTick, before UpdateStates/LateTick.
	public virtual void UpdateSenses() {
	}
	
	public virtual void UpdatePostMove(){}
	
	// Called once each UpdateTick, after UpdateSenses()
	// and before UpdateState()
	// Use this for state transitions
	public virtual void UpdateTransitions() {}
	
	public virtual bool UpdateStates() {return false;}
	
	public override void LateTick() {
		base.LateTick();
	}
	
	/// <summary>
	/// Records an object tagged Mover only when the contact normal points almost straight up (y
	/// above 0.9, a surface tilted under about 26 degrees), so walls and the undersides of movers
	/// are ignored. The mover's position and rotation are stored only when it differs from
	/// lastMover, so repeated hits on the object already in lastMover leave the stored pose
	/// untouched.
	/// </summary>
	void OnControllerColliderHit(ControllerColliderHit hit) {
		if(hit.gameObject.tag == "Mover"){
			if(hit.normal.y > 0.9){
				mover = hit.gameObject;
				if(lastMover != hit.gameObject){
					lastMoverPos = hit.transform.position;
					lastMoverRot = hit.transform.rotation;
				}
			}
		}
	}
	
	public virtual bool GroundState() {
		return true;
	}
	
	/// <summary>
	/// Unlike the per-frame clear, this also resets the held control flags and sets iCanSlide to
	/// true; it runs from Reset.
	/// </summary>
	private void ClearAllInputs() {
		iLeftUp = false;
		iLeftDown = false;
		iLeft = false;
		iRight = false;		
		iCarve = false;
		iStopped = false;
		iAir = false;			
		iLocoLooped = false;

		iJumpHeld = false;
		iJumpReleased = false;
		iGrab1 = false;
		iGrab2 = false;
		iGrab3 = false;
		iGrab4 = false;
		iGrab5 = false;
		iGrab6 = false;
		iTrickUpReleased = false;
		iTrickDownReleased = false;
		iTrickLeftReleased = false;
		iTrickRightReleased = false;
		iTrickUpPressed = false;
		iTrickDownPressed = false;
		iTrickLeftPressed = false;
		iTrickRightPressed = false;
		iPostCrouch = false;
		iBounce = false;
		iChestBounce = false;
		iCurbCollide = false;
		iBail = false;		
		iReady = false;
		iRunOut = false;
		iGrind = false;
		iDismount = false;
		iLandAhoy = false;		
		iLandTriggered = false;
		iWheelCollided = false;
		
		iBackward = false;			
		iSlightlyBackward = false;	
		iSideways = false;			
		iLeftways = false;			
		iRightways = false;			
		iHardLeftways = false;		
		iHardRightways = false;		
		iSoftLeftways = false;		
		iSoftRightways = false;		
		iLandExceeded = false;		
		iUpward = false;
		iVert = false;
				
		iSlope = false;				
		iSkim = false;				
		iReflectFS = false;			
		iReflectBS = false;			
		iSteepRollLeft = false;		
		iSteepRollRight = false;	
		
		iInternalCollision = false;	
		
		iSpinHeldThisState = false;	
		iSpinPressedThisState = false;	
		iFlipPressedThisState = false;
		iFlipTrick = false;

		iPipeUp = false;
		iPipeDown = false;
		
		iLipApproach = false;
		iFrontWheelCollide = false;
		iTweakHeld = false;
		iFlipForward = false;		
		iFlipBack = false;
		iAerialForward = false;
		iAerialBack = false;
		
		iCanSlide = true;
		
	}
	
	
	// These inputs should change on a framewise basis. For the Actor these are all conditional statements and can be handled in constructing the state machine state.
	private void ClearFramewiseInputs() {
		iStopped = false;
		iAir = false;			
		iLocoLooped = false;

		iPostCrouch = false;
		iBounce = false;
		iChestBounce = false;
		iCurbCollide = false;
		iBail = false;		
		iReady = false;
		iRunOut = false;
		iGrind = false;
		iDismount = false;
		iLandAhoy = false;			
		iWheelCollided = false;
				
		iBackward = false;			
		iSlightlyBackward = false;	
		iSideways = false;			
		iLeftways = false;			
		iRightways = false;			
		iHardLeftways = false;		
		iHardRightways = false;		
		iSoftLeftways = false;		
		iSoftRightways = false;		
		iLandExceeded = false;		
		iUpward = false;
		iVert = false;
		
		iSlope = false;				
		iReflectFS = false;			
		iReflectBS = false;			
		iSkim = false;				
		iSteepRollLeft = false;		
		iSteepRollRight = false;	
		
		iInternalCollision = false;	
		
		iFlipTrick = false;

		iLipApproach = false;
		iFrontWheelCollide = false;
		iFlipForward = false;		
		iFlipBack = false;
		iAerialForward = false;
		iAerialBack = false;
		
		iCanSlide = false;
	}
	
	/// <summary>
	/// The default false means the three statewise flags are cleared every time UpdateStates
	/// returns true.
	/// </summary>
	public virtual bool isThisStateInSetWithLast() {
		return false;
	}
	
	private void ClearStatewiseInputs() {
		if (!isThisStateInSetWithLast()) {
			iSpinHeldThisState = false;
			iFlipPressedThisState = false;
			iSpinPressedThisState = false;
		}
	}
	
	private void ClearSensedFramewiseInputs() {
		iPipeUp = false;
		iPipeDown = false;
	}
}
