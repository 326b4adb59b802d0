/*
 * Wraps legacy Animation playback on objectToAnimate for subclasses that sequence clips. Awake
 * caches each AnimationState by name. The Loop, PlaySingle and ThenPlay helpers start or
 * cross-fade a clip and count LocoTimer down by dT to tell when it has run its length. Looping
 * helpers raise the actor's iLocoLooped flag each time a full length passes, and ActorBase clears
 * that flag at the end of its tick. The ThenPlay helpers form a sequence: each call bumps
 * numLocoAnims, only the call whose position equals LocoCounter plays, and a finished step
 * advances LocoCounter.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimBase : MonoBehaviour {
	
	public GameObject objectToAnimate;
	
	/// <summary>
	/// Seconds left of the current clip, computed as clip length divided by the requested speed.
	/// </summary>
	protected float LocoTimer;
	protected int numLocoAnims;
	/// <summary>
	/// Neither counter is reset in this class. If a caller sets numLocoAnims to 0 before each pass
	/// and LocoCounter starts at 1, the first ThenPlay call plays; once it returns true,
	/// LocoCounter becomes 2 and the second call plays on the next pass.
	/// </summary>
	protected int LocoCounter;
	private ActorBase actor;
	/// <summary>
	/// Nothing in this class assigns dT, so the timers only advance if a subclass sets it.
	/// </summary>
	protected float dT;
	protected bool bStopped;
	
	internal Dictionary<string, AnimationState> animStateLookup = new Dictionary<string, AnimationState>();
	
	public virtual void Awake() {
		actor = GetComponent<ActorBase>();
		if (actor == null) {
			Util.DebugLog("Anim Base could not find Actor on Game Object");
		}
		
		// Iterating an Animation yields its states; a repeated name keeps the last state found.
		foreach (AnimationState animden in objectToAnimate.animation) {
			animStateLookup[animden.name] = animden;
		}
	}
	
	public virtual void Start() {}
	
	protected void LoopAnim(string animName) {
		LoopAnim(animName, 0.25f, 1f);
	}
	
	protected void LoopAnim(string animName, float trans, float speed) {
		var magicSlowdown = 1f;
		if(PersistentData.instance != null){
			magicSlowdown = PersistentData.instance.magicSlowDownTimeMult;
		}
		// The slowdown scales the playback speed, but LocoTimer below is computed from the
		// unscaled speed.
		animStateLookup[animName].speed = speed*magicSlowdown;
		if (!objectToAnimate.animation.IsPlaying(animName)) {
			// For example, a 1.5 s clip at speed 2 gives a timer of 0.75 s.
			LocoTimer = animStateLookup[animName].length/speed;
			// A zero transition plays the clip at once; otherwise it cross-fades over trans
			// seconds.
			if (trans == 0) {
				objectToAnimate.animation.Play(animName);
			} else {
				objectToAnimate.animation.CrossFade(animName,trans);
			}
		} else {
			LocoTimer -= dT;
			// Each time the timer passes zero, iLocoLooped is raised and the timer is rearmed for
			// another full length.
			if (LocoTimer < 0) {
				actor.iLocoLooped = true;
				LocoTimer = animStateLookup[animName].length/speed;
			}
		}		
	}
	
	/// <summary>
	/// Same as LoopAnim, except PlayMode.StopAll stops every other clip on the object when this one
	/// starts.
	/// </summary>
	protected void LoopAnimStopAll(string animName, float trans, float speed) {
		var magicSlowdown = 1f;
		if(PersistentData.instance != null){
			magicSlowdown = PersistentData.instance.magicSlowDownTimeMult;
		}
		animStateLookup[animName].speed = speed*magicSlowdown;
		if (!objectToAnimate.animation.IsPlaying(animName)) {
			LocoTimer = animStateLookup[animName].length/speed;
			if (trans == 0) {
				objectToAnimate.animation.Play(animName, PlayMode.StopAll);
			} else {
				objectToAnimate.animation.CrossFade(animName,trans, PlayMode.StopAll);
			}
		} else {
			LocoTimer -= dT;
			Util.DebugLog("Loop Anim called");
			if (LocoTimer < 0) {
				actor.iLocoLooped = true;
				Util.DebugLog("Loop Anim looped");
				LocoTimer = animStateLookup[animName].length/speed;
			}
		}		
	}
	
	protected void DebugLoopAnim(string animName) {
		DebugLoopAnim(animName, 0.25f, 1f);
	}
	
	/// <summary>
	/// Same as LoopAnim, with a log line for each play, cross-fade and update.
	/// </summary>
	protected void DebugLoopAnim(string animName, float trans, float speed) {
		var magicSlowdown = 1f;
		if(PersistentData.instance != null){
			magicSlowdown = PersistentData.instance.magicSlowDownTimeMult;
		}
		animStateLookup[animName].speed = speed*magicSlowdown;
		if (!objectToAnimate.animation.IsPlaying(animName)) {
			LocoTimer = animStateLookup[animName].length/speed;
			if (trans == 0) {
				objectToAnimate.animation.Play(animName);
				Util.DebugLog("play "+animName);
			} else {
				objectToAnimate.animation.CrossFade(animName,trans);
				Util.DebugLog("crossfade " + animName);
			}
		} else {
			Util.DebugLog("update " + animName);
			LocoTimer -= dT;
			if (LocoTimer < 0) {
				actor.iLocoLooped = true;
				LocoTimer = animStateLookup[animName].length/speed;
			}
		}		
	}
	
	protected bool PlaySingleLoco(string animName) {
		return PlaySingleLoco(animName, 0.25f, 1f);
	}
	
	protected bool PlaySingleLoco(string animName, float trans) {
		return PlaySingleLoco(animName, trans, 1f);
	}
	protected bool PlaySingleLocoThenLooped(string animName, float trans, float speed) {
		return PlaySingleLocoThenLooped(animName,trans,speed,0f);
	}
	

	/// <summary>
	/// Like PlaySingleLoco, but also raises iLocoLooped on the pass where the clip is reported
	/// finished.
	/// </summary>
	protected bool PlaySingleLocoThenLooped(string animName, float trans, float speed, float offset){
		if(PlaySingleLoco( animName, trans, speed, offset)){
			actor.iLocoLooped = true;
			return true;
		} else{
			return false;
		}
	}	
	protected void BoundPlayingAnim(string animName, float bound){
		if(!animStateLookup.ContainsKey(animName) || animStateLookup[animName] == null) {
			Util.DebugLogError("missing anim on " + objectToAnimate.name + " " + animName);
		}
		// Freezes the clip once its time reaches the given fraction of its length; for example,
		// bound 0.5 on a 2 s clip sets speed 0 from time 1 s onward. Otherwise speed is set to 1,
		// without the slowdown.
		if(animStateLookup[animName].time >= bound*animStateLookup[animName].length) {
		    animStateLookup[animName].speed = 0;
		} else{
			animStateLookup[animName].speed = 1f;
		}
	}
	
	protected bool PlaySingleLoco(string animName, float trans, float speed) {
		return PlaySingleLoco(animName, trans, speed, 0f);
	}
	
	protected bool PlaySingleLoco(string animName, float trans, float speed, float offset) {
		// The log does not stop the method; an absent name then throws KeyNotFoundException at the
		// lookup below.
		if(!animStateLookup.ContainsKey(animName) || animStateLookup[animName] == null) {
			Util.DebugLogError("missing anim on " + objectToAnimate.name + " " + animName);
		}
		var magicSlowdown = 1f;
		if(PersistentData.instance != null){
			magicSlowdown = PersistentData.instance.magicSlowDownTimeMult;
		}
		animStateLookup[animName].speed = speed*magicSlowdown;
		if (objectToAnimate.animation.IsPlaying(animName)) {
			animStateLookup[animName].speed = speed;
			LocoTimer -= dT;
			// Once the timer goes below zero, this returns true and latches bStopped, and it keeps
			// returning true while the clip is still playing.
			if (LocoTimer < 0) {
				bStopped = true;
				return true;
			}				
		} else {
			// After bStopped is latched and the clip has stopped, it is not restarted, and the
			// method returns false.
			if(bStopped == false){
				// The offset shortens the timer and skips the clip ahead. For example, length 2,
				// speed 1 and offset 0.5 give 1.5 s before dT is taken off, and playback starts at
				// 0.5 s.
				LocoTimer = animStateLookup[animName].length/speed - offset/speed;
				LocoTimer -= dT;
				if (trans == 0) {
					objectToAnimate.animation.Play(animName);
				} else {			
					objectToAnimate.animation.CrossFade(animName, trans);
				}
				if(offset > 0f){
					animStateLookup[animName].time = offset;
				}
				animStateLookup[animName].speed = speed;
			}
		}
		return false;
	}
	
	protected bool PlaySingleLocoStopAll(string animName, float trans, float speed, float offset) {
		if(!animStateLookup.ContainsKey(animName) || animStateLookup[animName] == null) {
			Util.DebugLogError("missing anim on " + objectToAnimate.name + " " + animName);
		}
		var magicSlowdown = 1f;
		if(PersistentData.instance != null){
			magicSlowdown = PersistentData.instance.magicSlowDownTimeMult;
		}
		animStateLookup[animName].speed = speed*magicSlowdown;
		if (objectToAnimate.animation.IsPlaying(animName)) {
			animStateLookup[animName].speed = speed;
			LocoTimer -= dT;
			if (LocoTimer < 0) {
				bStopped = true;
				return true;
			}				
		} else {
			if(bStopped == false){
				LocoTimer = animStateLookup[animName].length/speed - offset/speed;
				LocoTimer -= dT;
				if (trans == 0) {
					objectToAnimate.animation.Play(animName, PlayMode.StopAll);
				} else {			
					objectToAnimate.animation.CrossFade(animName, trans, PlayMode.StopAll);
				}
				if(offset > 0f){
					animStateLookup[animName].time = offset;
				}
				animStateLookup[animName].speed = speed;
			}
		}
		return false;
	}
	
	protected bool ThenPlayLoco(string animName) {
		return ThenPlayLoco(animName, 0.25f, 1f);
	}
	
	protected bool ThenPlayLoco(string animName, float trans, float speed) {
		numLocoAnims++;
		if (LocoCounter == numLocoAnims) {
			// The active step clears the latch on every call, so it can start; once it finishes,
			// LocoCounter moves on and this step is no longer called.
			bStopped = false;
			if (PlaySingleLoco(animName, trans, speed)) {
				LocoCounter++;
				return true;
			}
		}
		return false;
	}
	
	protected bool ThenPlayLocoStopAll(string animName, float trans, float speed) {
		numLocoAnims++;
		if (LocoCounter == numLocoAnims) {
			bStopped = false;
			if (PlaySingleLocoStopAll(animName, trans, speed, 0)) {
				LocoCounter++;
				return true;
			}
		}
		return false;
	}	
	
	protected bool ThenPlayLoco(string animName, float trans, float speed, float offset) {
		numLocoAnims++;
		if (LocoCounter == numLocoAnims) {
			bStopped = false;
			if (PlaySingleLoco(animName, trans, speed, offset)) {
				LocoCounter++;
				return true;
			}
		}
		return false;
	}
	
	
	/// <summary>
	/// This step returns true whenever it is current and never advances LocoCounter, so it ends the
	/// sequence and keeps looping.
	/// </summary>
	protected bool ThenPlayLocoLoop(string animName, float trans, float speed) {
		numLocoAnims++;
		if (LocoCounter == numLocoAnims) {
			LoopAnim(animName, trans, speed);
			return true;
		}
		return false;	
	}
	
	protected bool ThenPlayLocoLoopStopAll(string animName, float trans, float speed) {
		numLocoAnims++;
		if (LocoCounter == numLocoAnims) {
			LoopAnimStopAll(animName, trans, speed);
			return true;
		}
		return false;	
	}	
	
	protected void FinishLoco(string animName) {
		LocoTimer -= dT;
		// Stops the clip once less than one frame's dT remains; for example, with dT 0.02 it stops
		// when LocoTimer falls below 0.02.
		if (LocoTimer < dT) {
			objectToAnimate.animation.Stop(animName);
		}		
	}
	
	
}
