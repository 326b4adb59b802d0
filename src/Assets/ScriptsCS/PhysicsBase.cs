using UnityEngine;

// Base of the actors: holds the motion state the subclasses set up each tick (velocity, turn rates)
// and integrates it in UpdateTick. Gravity is not integrated here: the rider applies it in its states.
public class PhysicsBase : MonoBehaviour {
	// Time step of the current tick (0 while paused), set by ActorBase.UpdateTick
	internal float dT;
	
	// World space, metres per second
	internal Vector3 velocity;
	internal Vector3 oldVelocity;
	public float gravity = -9.81f;
	internal float speed;
	internal float lastSpeed;
	
	// Degrees per second about the actor's up (positive turns right), right (positive pitches the nose down) and forward
	internal float facingSpeed;
	internal float pitchSpeed;
	internal float rollSpeed;
	internal bool bRotateThisFrame;
	
	// Moving platform the actor stands on (found by ActorBase.OnControllerColliderHit)
	internal GameObject mover;
	internal GameObject lastMover;
	internal Vector3 lastMoverPos;
	internal Quaternion lastMoverRot = Quaternion.identity;
	
	public virtual void Awake() {
		velocity = Vector3.zero;
		oldVelocity = Vector3.zero;
		speed = 0;
		lastSpeed = 0;
	}
	
	public virtual void Reset() {
		velocity = Vector3.zero;
		oldVelocity = Vector3.zero;
		speed = 0;
		lastSpeed = 0;
		facingSpeed = 0;
		pitchSpeed = 0;
		rollSpeed = 0;
		bRotateThisFrame = false;
		mover = null;
		lastMover = null;
	}
	
	// Called after the subclass has set velocity and turn rates for this tick
	public virtual void UpdateTick() {
		if (dT > 0) {
			Vector3 carry = CarryWithMover();
			if (bRotateThisFrame) {
				RotateIt();
				bRotateThisFrame = false;
			}
			MoveIt(carry + velocity * dT);
		}
		lastSpeed = speed;
		speed = velocity.magnitude;
		oldVelocity = velocity;
	}
	
	protected virtual void MoveIt(Vector3 move) {
		transform.position += move;
	}
	
	public virtual void LateTick() {
	}
	
	public virtual string GetGameName() {
		return GetType().Name;
	}
	
	// Follow the platform's motion since the last tick: turn with it and return the displacement about its pivot
	private Vector3 CarryWithMover() {
		Vector3 carry = Vector3.zero;
		if (mover != null) {
			// lastMoverPos/Rot: the platform's pose at the last tick, or at first contact (ActorBase.OnControllerColliderHit)
			Transform moverTransform = mover.transform;
			Quaternion deltaRot = moverTransform.rotation * Quaternion.Inverse(lastMoverRot);
			Vector3 carried = moverTransform.position + deltaRot * (transform.position - lastMoverPos);
			transform.rotation = deltaRot * transform.rotation;
			Skater skater = this as Skater;
			if (skater != null) {
				skater.idealRotation = deltaRot * skater.idealRotation;
			}
			carry = carried - transform.position;
			lastMover = mover;
			lastMoverPos = moverTransform.position;
			lastMoverRot = moverTransform.rotation;
		} else {
			lastMover = null;
		}
		mover = null;
		return carry;
	}
	
	// Turn by this tick's facing, pitch and roll rates, in the actor's own frame
	private void RotateIt() {
		float yaw = facingSpeed * dT;
		float pitch = pitchSpeed * dT;
		float roll = rollSpeed * dT;
		if (yaw == 0 && pitch == 0 && roll == 0) {
			return;
		}
		transform.rotation = transform.rotation * Quaternion.AngleAxis(yaw, Vector3.up)
			* Quaternion.AngleAxis(pitch, Vector3.right) * Quaternion.AngleAxis(roll, Vector3.forward);
		
		// the rider's heading lives in idealRotation, which the body is pulled back to every LateTick
		Skater skater = this as Skater;
		if (skater != null && yaw != 0) {
			skater.idealRotation = skater.idealRotation * Quaternion.AngleAxis(yaw, Vector3.up);
		}
	}
}
