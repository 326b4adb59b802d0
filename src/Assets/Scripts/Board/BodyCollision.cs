/*
 * Handles collisions of a skater's body collider. On each contact it moves the skater back to its
 * previous position, nudged along the summed contact normals, then bounces, bails or deflects the
 * skater depending on impact angle and speed. Velocity, rotation and event flags are written
 * directly on the Skater found among this object's ancestors, and the board's thresholds choose
 * the branch.
 */
using UnityEngine;

public class BodyCollision : MonoBehaviour {
	Skater skater;
	public bool debug = false;

	/// <summary>
	/// Walks up the hierarchy starting above the immediate parent and keeps the first ancestor that
	/// has a Skater; without one, collisions are ignored.
	/// </summary>
	void Awake() {
		Transform parent = gameObject.transform.parent;
		while (parent != null){
			parent = parent.parent;
			if (parent != null && parent.GetComponent<Skater>()){
				skater = parent.GetComponent<Skater>();
				break;
			}
		}
	}
	
	void OnCollisionEnter( Collision coll){

		Vector3 collNormal = Vector3.zero;
		
		if(!skater){
			return;
		}
		if (!skater.board){
			return;
		}
	
		// Sums the contact normals; the sum is normalized for direction below before being divided
		// into an average.
		for (int i = 0; i < coll.contacts.Length; i++){
			collNormal += coll.contacts[i].normal;
			Util.DrawCross(coll.contacts[i].point,Color.red);
			if (debug){
				Util.DebugLog("body collision point " + coll.contacts[i].point);
			}
		}

		// Resets to the last recorded position, nudged 0.05 along the summed normal.
		skater.transform.position = skater.lastPos + collNormal * 0.05f;
		// Both vectors are flattened onto the skater's up plane, so the angle test ignores
		// vertical motion.
		Vector3 velNorm = Util.ProjectOntoPlane(skater.velNorm, skater.transform.up).normalized;
		Vector3 normallized = Util.ProjectOntoPlane(collNormal, skater.transform.up).normalized;
		collNormal /= coll.contacts.Length;
		
		if (debug){	
			Util.DebugLog("temp skater body collision " + coll.collider.gameObject.name + " " + name + " norm " +  collNormal + " vel " + skater.velocity);
		}
		// A dot below bonkDot means a head-on hit; moving straight into a wall gives a dot near
		// -1.
		if (Vector3.Dot(velNorm, normallized) < skater.board.bonkDot){
			// Slow hits bounce and faster hits bail. On the ground a hit counts as slow below
			// bounceSpeed or while locoTimer is under 0.1; in the air it must be below a third of
			// bounceSpeed.
			if ( (skater.groundSnapping && (skater.velocity.magnitude < skater.board.bounceSpeed || skater.locoTimer < 0.1f))
				|| (!skater.groundSnapping && skater.velocity.magnitude < skater.board.bounceSpeed/3f)) {	
				// Reverses and halves horizontal velocity while keeping vertical velocity, so (4,
				// 1, -2) becomes (-2, 1, 1).
				Vector3 temp = skater.velocity;
				temp.x = -skater.velocity.x/2f;
				temp.z = -skater.velocity.z/2f;
				
				Vector3 tempFlat = temp;
				tempFlat.y = 0;
				float mag = tempFlat.magnitude;
				if (mag < 0.2f){
					temp.x *= tempFlat.normalized.x *0.2f;
					temp.z *= tempFlat.normalized.z *0.2f;
				}
				temp.y = skater.velocity.y;
				skater.velocity = temp;
				skater.iBounce = true;
				
				if (mag > 0.4f){
					skater.board.boardSounds.BoardBailDeck(skater.speed);
				}
				
				if (debug){
					Util.DebugLog("body air bounce");
				}
			} else {
				Util.DebugLog("body bail because speed > bounce and hitting at bonk angle");
				skater.iBail = true;
				if (skater.board.boardSounds){
					skater.board.boardSounds.BoardBailDeck(skater.speed);
				}
			}
		}	else if (velNorm.magnitude > 0) {
			skater.riding.turnCommitment = 0;
			skater.facingSpeed = 0;
			skater.pitchSpeed = 0;

			Vector3 ref1 = Vector3.Reflect(velNorm,normallized);
			skater.transform.rotation = Quaternion.Lerp(skater.transform.rotation, Quaternion.LookRotation(ref1, skater.transform.up), 0.6f);
			
			skater.idealRotation = skater.transform.rotation;
			skater.board.transform.rotation = skater.boardBone.rotation;
		
			if (debug){
				Util.DebugLog("reflect " + skater.transform.rotation.eulerAngles + " reflect " + ref1);
			}
			
			// Halves upward speed and keeps downward speed, and redirects the full speed along the
			// new facing.
			float usevel = skater.velocity.y;
			if (usevel > 0){
				usevel /= 2f;
			}
			Vector3 newvel = skater.transform.rotation * Vector3.forward * skater.velocity.magnitude;
			newvel.y = usevel;
			skater.velocity = newvel;
			
			// A reflect flag is raised only when the normal's sideways component is below
			// noReactReflectDot; this collider's right vector picks which flag.
			if (Mathf.Abs(Vector3.Dot(collNormal, skater.transform.right)) < skater.board.noReactReflectDot){
				if(Vector3.Dot(transform.right, collNormal) > 0){
					skater.iReflectBS = true;
				} else {
					skater.iReflectFS = true;
				}
			}
			
			if (skater.board.boardSounds){
				skater.board.boardSounds.BoardBounce(skater.speed);
			}
		}
		
		skater.board.SetBodyTerrain(gameObject.collider);
	}
	
	/// <summary>
	/// Repeats the full response every physics step while contact persists.
	/// </summary>
	void OnCollisionStay(Collision coll) {
		OnCollisionEnter(coll);
	}

	/// <summary>
	/// Zeroes this body's rigidbody motion each step, so physics contacts cannot push or spin it on
	/// their own.
	/// </summary>
	public void FixedUpdate() {
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
	}
}
