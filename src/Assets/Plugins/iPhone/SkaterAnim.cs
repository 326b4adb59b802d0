/*
 * Drives the skater's legacy Animation component each frame from the Skater component's locomotion
 * state (lState), current trick and steering input. Tick is the entry point: when the game is not
 * paused it reads the visual delta time and runs UpdateLoco. UpdateLoco fades and caps the
 * additive layer-2 clips, then sums a signed turn commitment from the four TurnSets. It resets the
 * base class's sequencing fields (LocoCounter, LocoTimer, bStopped) whenever the state leaves its
 * group, dispatches to a per-state handler, and finally stores this frame's state, trick and input
 * for the next frame's comparisons. Start must run before the TurnSets exist, and UpdateLoco
 * tolerates running earlier.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (Skater))]
public class SkaterAnim : AnimBase
{
	/// <summary>
	/// Assigned in Awake only when the component is enabled; while it stays null, Tick skips all
	/// updating.
	/// </summary>
	Skater skater;
	/// <summary>
	/// The lState seen by the previous UpdateLoco. Start sets it to NUM_STATES so the first frame
	/// compares unequal to any real state and starts a fresh sequence.
	/// </summary>
	Skater.Loco lastFrameState;
	/// <summary>
	/// The state held before the most recent change; it is updated only on the frame lState differs
	/// from lastFrameState, so it survives while a state lasts.
	/// </summary>
	Skater.Loco lastState;
	/// <summary>
	/// Reset to 0 on each state change and increased by dT on every frame the state is unchanged.
	/// </summary>
	float timeInState;
	/// <summary>
	/// Snapshot of animationTurnCommitment taken whenever the loco sequence restarts.
	/// TurnSet.Update reads its sign to decide whether the opposite lean must first be undone with
	/// a ReTurn clip.
	/// </summary>
	float enteringAnimationTurnCommitment;
	/// <summary>
	/// Weighted sum of turn-clip progress over all TurnSets, recomputed every frame; negative leans
	/// left and positive leans right.
	/// </summary>
	float animationTurnCommitment;
	/// <summary>
	/// True when any restart path ran during the current UpdateLoco; TurnSet.Update then stops its
	/// turn clips so they replay from the computed time.
	/// </summary>
	bool transitionedThisFrame;
	/// <summary>
	/// Input from the previous frame; in the crouch states a change in either value restarts the
	/// sequence.
	/// </summary>
	bool pressingLeftLastFrame;
	bool pressingRightLastFrame;
	
	/// <summary>
	/// Previous-frame values of Riding's speed and angle categories; a flip in any of them restarts
	/// the riding sequence.
	/// </summary>
	bool atHighAngleLastFrame;
	bool atSlowSpeedLastFrame;
	bool atHighSpeedLastFrame;
		
	/// <summary>
	/// Trick from the previous frame for TrickChanged. GrabIfApplicable also overwrites it on
	/// entering a new state group so the entry frame does not count as a change.
	/// </summary>
	Skater.TrickType lastFrameTrick;
	/// <summary>
	/// Grab whose release clip is playing while grabInTransition is set; NumTricks stands for none.
	/// </summary>
	Skater.TrickType outgoingTrick;
	/// <summary>
	/// True until the current grab's intro call returns true; a trick change before then jumps
	/// straight to the new grab instead of playing an outro.
	/// </summary>
	bool grabInIntro;
	bool grabInTransition;
	
	/// <summary>
	/// Names registered through InitializeAdditiveAnimList, in call order.
	/// </summary>
	internal List<string> additiveAnimNames = new List<string>();
	
	/// <summary>
	/// Built in Start. Each set wraps the turn, return, unturn and idle clips for one riding
	/// posture.
	/// </summary>
	TurnSet regularTurns;
	TurnSet ollieTurns;
	TurnSet tuckTurns;
	TurnSet downhillTurns;
	TurnSet lastTurnSet;
	
	/// <summary>
	/// Cache for _Spine, which fills it on first use.
	/// </summary>
	private Transform spine;

	/// <summary>
	/// Records the name in additiveAnimNames and then configures the clip as additive.
	/// </summary>
	public void InitializeAdditiveAnimList(string anim)
	{
		additiveAnimNames.Add(anim);
		InitializeAdditiveAnim(anim);
	}
	/// <summary>
	/// Configures the clip as additive without adding it to additiveAnimNames.
	/// </summary>
	public void InitializeAdditiveAnimNoList(string anim)
	{
		InitializeAdditiveAnim(anim);
	}
	/// <summary>
	/// Replaces a playing clip with another and carries over weight and time, so the new clip
	/// continues from the same point. The values must be read before Stop, because Unity's
	/// Animation.Stop rewinds the stopped state.
	/// </summary>
	public void SwitchAnim(string oldAnim, string newAnim)
	{
		float w 	= animStateLookup[oldAnim].weight;
		float time 	= animStateLookup[oldAnim].time;
			
		objectToAnimate.animation.Stop(oldAnim);
		objectToAnimate.animation.Play(newAnim);

		animStateLookup[newAnim].weight = w;
		animStateLookup[newAnim].time 	= time;

	}
	/// <summary>
	/// Puts the clip on layer 2 with additive blending, so its deltas are added on top of the base
	/// loco clips on lower layers instead of replacing them.
	/// </summary>
	public void InitializeAdditiveAnim(string anim)
	{
		if (!animStateLookup.ContainsKey(anim))
		{
			Util.DebugLog(" FAILED TO FIND: " + anim);
		}
		if(animStateLookup[anim] != null)
		{
			animStateLookup[anim].layer = 2;
			animStateLookup[anim].blendMode = AnimationBlendMode.Additive;		
		}
		else
		{
			Util.DebugLogWarning(objectToAnimate.name + " is missing anim: " + anim);
		}
	}
	
	/// <summary>
	/// Restricts the clip to the spine transform and its children through a mixing transform, then
	/// puts it on layer 2 so it overrides only the upper body.
	/// </summary>
	public void InitializePartialBodyAnim(string anim)
	{
		Transform spine = _Spine;
		if(animStateLookup[anim] != null)
		{
			animStateLookup[anim].AddMixingTransform(spine);
			animStateLookup[anim].layer = 2;
		}
		else
		{
			Util.DebugLogWarning(objectToAnimate.name + " is missing anim: " + anim);
		}
		
	}
	
	/// <summary>
	/// Only an enabled component looks up its Skater and registers the five additive clips.
	/// </summary>
	public override void Awake ()
	{
		base.Awake();
		
		if (enabled)
		{
			skater = GetComponent<Skater>();
	
			// The same five names are tested in IsAdditivePlaying and faded in
			// ManageAdditiveAnims, so a new additive clip has to be added in all three places.
			InitializeAdditiveAnimList("SlopeReact");
			InitializeAdditiveAnimList("SlopeReactUp");
			InitializeAdditiveAnimList("DownHillLandBSAdd");
			InitializeAdditiveAnimList("DownHillLandFSAdd");
			InitializeAdditiveAnimList("DownHillLandAdd");
		}
	}
	
	/// <summary>
	/// Resets the frame-to-frame tracking and builds the TurnSets. Each TurnSet constructor
	/// validates its clip names and reads their lengths, so every named clip must be present in
	/// animStateLookup by this point.
	/// </summary>
	public override void Start ()
	{
		base.Start();
		
		lastState 					= Skater.Loco.NUM_STATES;
		lastFrameState 				= Skater.Loco.NUM_STATES;
		timeInState 				= 0;
		enteringAnimationTurnCommitment = 0;
		animationTurnCommitment 	= 0;
		transitionedThisFrame 		= false;
		
		// An empty prefix gives plain names such as "TurnLeft" and "TurnRightIdle". The
		// "OllieCrouch" prefix gives "OllieCrouchTurnLeft" with the idle clip "OllieCrouchIdle".
		// tuckTurns and downhillTurns use identical names, so both wrap the same Downhill clips.
		regularTurns 				= new TurnSet(string.Empty, string.Empty, "SkatingIdle", objectToAnimate, animStateLookup);
		ollieTurns 					= new TurnSet("OllieCrouch", "OllieCrouch", "OllieCrouchIdle", objectToAnimate, animStateLookup);
		tuckTurns 					= new TurnSet("Downhill", string.Empty, "DownhillIdle", objectToAnimate, animStateLookup);
		downhillTurns 				= new TurnSet("Downhill", string.Empty, "DownhillIdle", objectToAnimate, animStateLookup);
		
		spine						= _Spine;
		
		// The result clips hold their last frame once they finish instead of looping or stopping,
		// so the end pose stays on screen during the result states.
		animStateLookup["SuccessGold"].wrapMode						= WrapMode.ClampForever;
		animStateLookup["SuccessSilver"].wrapMode					= WrapMode.ClampForever;
		animStateLookup["SuccessBronze"].wrapMode					= WrapMode.ClampForever;
		animStateLookup["Failure"].wrapMode							= WrapMode.ClampForever;
		
	}
	/// <summary>
	/// Searches the animated object's children for the transform named "SkaterSpine1" and caches
	/// the first match. If none is found it returns null and searches again on the next access.
	/// </summary>
	internal Transform _Spine
	{
		get { 
			if (spine != null) return spine;
			
			foreach(Transform tr in objectToAnimate.GetComponentsInChildren(typeof(Transform)))
			{
				if(tr.name == "SkaterSpine1")
				{
					spine = tr;
					break;
				}
			}
			return spine;			
		}
	}
	
	/// <summary>
	/// Returns true when the current state and the previous frame's state belong to the same group;
	/// UpdateLoco and GrabIfApplicable restart the sequence only when it returns false. In the air
	/// group, Ollie followed by Falling returns true. In the riding group, Coasting followed by
	/// TurningLeft returns true. Any other state counts as unchanged only if it equals
	/// lastFrameState.
	/// </summary>
	private bool IsMemberOfLastLocoSet(Skater.Loco state)
	{
		switch (state)
		{
		case Skater.Loco.PreFalling:
		case Skater.Loco.VertPreFalling:
		case Skater.Loco.Falling:
		case Skater.Loco.Ollie:
		case Skater.Loco.Nollie:
		case Skater.Loco.Prelanding:
		case Skater.Loco.VertLaunch:
		case Skater.Loco.VertAir:
		case Skater.Loco.VertPrelanding:
			// VertSwitchFeet appears only as a previous state here. Entering VertSwitchFeet
			// therefore restarts through the default case, while leaving it for VertAir does not.
			if (lastFrameState == Skater.Loco.PreFalling || 
				lastFrameState == Skater.Loco.VertPreFalling || 
				lastFrameState == Skater.Loco.Falling)
			{
				return true;
			}
			else if (lastFrameState == Skater.Loco.VertAir || 
				lastFrameState == Skater.Loco.VertLaunch)
			{
				return true;
			}
			else if (lastFrameState == Skater.Loco.VertSwitchFeet || 
				lastFrameState == Skater.Loco.VertPrelanding)
			{
				return true;
			}
			else if (lastFrameState == Skater.Loco.Ollie ||
				lastFrameState == Skater.Loco.Nollie ||
				lastFrameState == Skater.Loco.Prelanding)
			{
				return true;
			}
			else
			{
				return false;
			}
		case Skater.Loco.Idling:
		case Skater.Loco.Coasting:
		case Skater.Loco.Gliding:
		case Skater.Loco.TurningLeft:
		case Skater.Loco.TurningRight:
		case Skater.Loco.CarvingLeft:
		case Skater.Loco.CarvingRight:
		case Skater.Loco.StandTurningLeft:
		case Skater.Loco.StandTurningRight:
			// A previous state equal to the enum's zero value also counts as part of the riding
			// group.
			if (lastFrameState == Skater.Loco.TurningLeft ||
				lastFrameState == Skater.Loco.TurningRight ||
				lastFrameState == Skater.Loco.CarvingLeft ||
				lastFrameState == Skater.Loco.CarvingRight ||
				lastFrameState == Skater.Loco.StandTurningLeft || 
				lastFrameState == Skater.Loco.StandTurningRight || 
				lastFrameState == Skater.Loco.Gliding ||
				lastFrameState == Skater.Loco.Coasting ||
				lastFrameState == 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		default:
			return (skater.lState == lastFrameState);
		}
	}
	
	/// <summary>
	/// Physics turn commitment, negated while riding fakey.
	/// </summary>
	private float turnCommitment
	{
		get
		{
			if (skater.fakey)
			{
				return -skater.riding.turnCommitment;	
			}
			else
			{
				return skater.riding.turnCommitment;	
			}
		}
	}
	
	/// <summary>
	/// The negation in turnCommitment cancels the one here. With riding.turnCommitment at -0.3, the
	/// result is true both regular (-0.3 &lt; 0) and fakey (0.3 &gt; 0), so this is effectively
	/// riding.turnCommitment &lt; 0 in either stance.
	/// </summary>
	private bool turningLeft
	{
		get
		{
			if (skater.fakey)
			{
				return turnCommitment > 0;	
			}
			else
			{
				return turnCommitment < 0;	
			}
		}
	}
	
	private bool turningRight
	{
		get
		{
			if (skater.fakey)
			{
				return turnCommitment < 0;		
			}
			else
			{
				return turnCommitment > 0;	
			}
		}
	}
	
	/// <summary>
	/// Left and right input are swapped while fakey. The turn clips and the change detection
	/// therefore work in the rider's mirrored frame.
	/// </summary>
	private bool pressingLeft
	{
		get
		{
			if (!skater.fakey)
			{
				return skater.turnLeft;		
			}
			else
			{
				return skater.turnRight;	
			}
		}
	}
	
	private bool pressingRight
	{
		get
		{
			if (!skater.fakey)
			{
				return skater.turnRight;		
			}
			else
			{
				return skater.turnLeft;	
			}
		}
	}
	
	private float epsilonSpeed
	{
		get
		{
			return skater.riding.epsilonSpeed;		
		}
	}



	/// <summary>
	/// Called externally once per frame. It turns the Animation component on and advances the state
	/// machine only when a Skater is present and the game is not paused.
	/// </summary>
	public void Tick ()
	{
		if (skater != null && !PersistentData.IsGameStatePaused())
		{
			objectToAnimate.animation.enabled = true;
			// dT feeds the additive weight ramp and timeInState.
			dT = PersistentData.instance.GetDeltaVisualTime();
			UpdateLoco();
		}
		else if (PersistentData.gameState == GameState.Paused && !PersistentData.IsGameStatePaused())
		{
			objectToAnimate.animation.enabled = false;
		}
	}
	
	
	/// <summary>
	/// True while any of the five registered additive reactions is playing; landing and slope
	/// reactions check it so they do not start over one already running.
	/// </summary>
	public bool IsAdditivePlaying()
	{
		if (objectToAnimate.animation.IsPlaying("SlopeReact"))
		{
			return true;
		}
		
		if (objectToAnimate.animation.IsPlaying("SlopeReactUp"))
		{
			return true;
		}

		if (objectToAnimate.animation.IsPlaying("DownHillLandBSAdd"))
		{
			return true;
		}
		
		if (objectToAnimate.animation.IsPlaying("DownHillLandFSAdd"))
		{
			return true;
		}
		
		if (objectToAnimate.animation.IsPlaying("DownHillLandAdd"))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Only the three downhill landing reactions, without the slope reactions.
	/// </summary>
	public bool IsDownHillLandPlaying()
	{
		if (objectToAnimate.animation.IsPlaying("DownHillLandBSAdd"))
		{
			return true;
		}
		
		if (objectToAnimate.animation.IsPlaying("DownHillLandFSAdd"))
		{
			return true;
		}
		
		if (objectToAnimate.animation.IsPlaying("DownHillLandAdd"))
		{
			return true;
		}

		return false;
	}	
	
	/// <summary>
	/// Three passes per frame. The first fades finished additive clips. The second integrates
	/// maxAdditiveWeight with its acceleration, clamped at 0. The third caps the three DownHillLand
	/// clips to that maximum, except while switching feet or while coasting or carving at moderate
	/// speed on a shallow slope. The SlopeReact clips are never capped.
	/// </summary>
	void ManageAdditiveAnims()
	{
		StopAdditiveAnimIfStopped("SlopeReact");
		StopAdditiveAnimIfStopped("SlopeReactUp");
		StopAdditiveAnimIfStopped("DownHillLandBSAdd");
		StopAdditiveAnimIfStopped("DownHillLandFSAdd");
		StopAdditiveAnimIfStopped("DownHillLandAdd");

		// With maxAdditiveWeight at 1, acceleration at -2 and dT at 0.1, the cap drops to 0.8,
		// then 0.6, and stops at 0. Landing resets it to 1 with zero acceleration.
		skater.maxAdditiveWeight = Mathf.Max(0,skater.maxAdditiveWeight + skater.maxAdditiveWeightAcceleration * dT);
		
		float maxWeight = skater.maxAdditiveWeight;
		
		// SwitchFeet leaves the landing reactions uncapped.
		if (skater.lState == Skater.Loco.SwitchFeet)
		{
		
		} else
		if (skater.lState == Skater.Loco.Kicking)
		{
			ConstrainAdditiveAnim("DownHillLandBSAdd", maxWeight);
			ConstrainAdditiveAnim("DownHillLandFSAdd", maxWeight);
			ConstrainAdditiveAnim("DownHillLandAdd", maxWeight);
		}
		else
		if (skater.speed <= epsilonSpeed || 
			skater.speed > skater.riding.glideSpeedLevel1*2 || 
			skater.atHighAngle ||
			!(skater.lState == Skater.Loco.Coasting ||
			skater.lState == Skater.Loco.CarvingLeft ||
			skater.lState == Skater.Loco.CarvingRight))
		{
			ConstrainAdditiveAnim("DownHillLandBSAdd", maxWeight);
			ConstrainAdditiveAnim("DownHillLandFSAdd", maxWeight);
			ConstrainAdditiveAnim("DownHillLandAdd", maxWeight);
		}
		
		
	}
	
	/// <summary>
	/// Sums each TurnSet's contribution into animationTurnCommitment. The null check covers a Tick
	/// that arrives before Start has built the sets; the value is then 0.
	/// </summary>
	private void CalculateAnimationTurnCommitment()
	{
		if(regularTurns == null)
		{
			animationTurnCommitment = 0;
			Util.DebugLog("turns not inited from start yet?");
		}
		else
		{
			animationTurnCommitment 	= 0;
			animationTurnCommitment 	+= regularTurns.CalculateAnimationTurnCommitment(this);
			animationTurnCommitment 	+= ollieTurns.CalculateAnimationTurnCommitment(this);
			animationTurnCommitment 	+= tuckTurns.CalculateAnimationTurnCommitment(this);
			animationTurnCommitment 	+= downhillTurns.CalculateAnimationTurnCommitment(this);
		}
	} 
	
	/// <summary>
	/// Per-frame state machine. The additive and commitment updates run first, so a restart below
	/// snapshots this frame's commitment. The restart block puts the base sequencing back to its
	/// first step. The state switch then queues the clips, and the trailing assignments must stay
	/// last because every comparison above reads the previous frame's values.
	/// </summary>
	void UpdateLoco()
	{
		ManageAdditiveAnims();
		CalculateAnimationTurnCommitment();
		transitionedThisFrame = false;
				
		// Leaving the state group restarts the clip sequence from the first step, with no loco
		// timer.
		if ( !IsMemberOfLastLocoSet(skater.lState) )
		{
			bStopped = false;
			LocoCounter 	= 1;
			LocoTimer 		= -1;				
			enteringAnimationTurnCommitment = animationTurnCommitment;
			transitionedThisFrame = true;
		}
		
		// In the crouch states a change in pressed direction also restarts the sequence, so the
		// crouch turn clips re-enter from the current lean.
		if (skater.lState == Skater.Loco.OllieCrouch || 
			skater.lState == Skater.Loco.NollieCrouch || 
			skater.lState == Skater.Loco.FSGrabCrouch || 
			skater.lState == Skater.Loco.BSGrabCrouch || 
			skater.lState == Skater.Loco.DoubleGrabCrouch)
		{
			if(pressingLeftLastFrame != pressingLeft || 
				pressingRightLastFrame != pressingRight)
			{
				bStopped = false;
				LocoCounter 	= 1;
				LocoTimer 		= -1;				
				enteringAnimationTurnCommitment = animationTurnCommitment;
				transitionedThisFrame = true;
			}
		}
		
		if ( skater.lState != lastFrameState)
		{
			timeInState = 0;
		}
		
		
		// Only a real change moves lastFrameState into lastState, so lastState keeps naming the
		// state that came before the current one.
		if (skater.lState != lastFrameState)
		{
			lastState = lastFrameState;
		}
		else
		{
			timeInState += dT;
		}
		
		// Cleared before the handler queues this frame's clips.
		numLocoAnims = 0;
		
		switch(skater.lState)
		{

		case Skater.Loco.RunningOut:
			PlaySingleLocoThenLooped("RunOut", 0.1f, 1);
			break;
		case Skater.Loco.JumpingOut:
			PlaySingleLocoThenLooped("RunOutJump", 0.1f, 1);
			break;
		case Skater.Loco.Bailing:
			// Plays a slide bail only when one of the hard bail flags is set; with neither set, no
			// clip is queued this frame.
			if(skater.bailing.bailHardRightways)
			{
				PlaySingleLocoThenLooped("BailFSSlide", 0.05f, 1);			
			}
			else if(skater.bailing.bailHardLeftways)
			{
				PlaySingleLocoThenLooped("BailBSSlide", 0.05f, 1);
			}
			break;		
		case Skater.Loco.OllieCrouch:
			// Among the crouch states only OllieCrouch has its own case; the others reach the
			// default case.
			ollieTurns.Update(this);
			break;
		case Skater.Loco.Chatting:
			Chatting();
			break;
		case Skater.Loco.PowerCarvingLeft:
			// The power-carve handlers swap left and right while fakey, so the clip follows the
			// rider's stance.
			if(!skater.fakey)
			{
				PowerCarvingLeft();
			}
			else
			{
				PowerCarvingRight();
			}
			break;
		case Skater.Loco.PowerCarvingRight:	
			if(!skater.fakey)
			{
				PowerCarvingRight();
			}
			else
			{
				PowerCarvingLeft();
			}
			break;
		case Skater.Loco.PowerCarvingLeftPost:
			if(!skater.fakey)
			{
				PowerCarvingLeftPost();
			}
			else
			{
				PowerCarvingRightPost();
			}
			break;
		case Skater.Loco.PowerCarvingRightPost:	
			if(!skater.fakey)
			{
				PowerCarvingRightPost();
			}
			else
			{
				PowerCarvingLeftPost();
			}
			break;
		case Skater.Loco.SwitchFeet:
			// The switch-feet transitions start with no cross-fade, then hold their last clip as a
			// loop.
			PlaySingleLocoThenLooped("SkatingIdle2Fakey", 0f, 1f);
			break;	
		case Skater.Loco.AirSwitchFeet:
			PlaySingleLocoThenLooped("AirIdle2Fakey", 0f, 1f);
			break;	
		case Skater.Loco.VertSwitchFeet:
			PlaySingleLocoThenLooped("AirIdle2Fakey", 0f, 1f);
			break;
		case Skater.Loco.Idling:
		case Skater.Loco.Coasting:
		case Skater.Loco.Gliding:
		case Skater.Loco.TurningLeft:	
		case Skater.Loco.TurningRight:
		case Skater.Loco.CarvingLeft:		
		case Skater.Loco.CarvingRight:
		case Skater.Loco.StandTurningLeft:	
		case Skater.Loco.StandTurningRight:
			Riding();
			break;
		case Skater.Loco.StartRun:
			StartRun();
			break;
		case Skater.Loco.GoldRun:	
			GoldRun();
			break;
		case Skater.Loco.SilverRun:
			SilverRun();
			break;
		case Skater.Loco.BronzeRun:
			BronzeRun();
			break;
		case Skater.Loco.FailRun:
			FailRun();
			break;
		case Skater.Loco.OllieFromGrind:
			Falling();
			break;
		case Skater.Loco.Ollie:
			Falling();
			break;
		case Skater.Loco.NollieFromGrind:
			Falling();
			break;
		case Skater.Loco.Nollie:
			Falling();
			break;
		case Skater.Loco.AirBouncing:
			Falling();
			break;
		case Skater.Loco.Falling:
			Falling();
			break;
		case Skater.Loco.VertPreFalling:
			Falling();
			break;
		case Skater.Loco.PreFalling:
			// The air transition waits until the Skater's loco timer passes 0.25, so a short drop
			// keeps the riding pose.
			if(skater.locoTimer > 0.25f)
			{
				PlaySingleLocoThenLooped("Skating2AirIdle", 0.05f, 1f);
			}
			break;
		case Skater.Loco.VertLaunch:
			Falling();
			break;
		case Skater.Loco.VertAir:
			Falling();
			break;
		case Skater.Loco.VertLip:
			PlaySingleLocoThenLooped("LipStall", 0.25f, 1f);
			break;
		case Skater.Loco.VertLipDismount:
			PlaySingleLocoThenLooped("LipStallRelease", 0f, 1f);
			break;	
		case Skater.Loco.LandingGood:
			Landing();
			break;
		case Skater.Loco.LandingBad:
			PlaySingleLocoThenLooped("LandingSquirrely", 0.05f, 1f);
			break;
		case Skater.Loco.Prelanding:
			JumpTrickLand();
			break;
		case Skater.Loco.VertPrelanding:
			JumpTrickLand();
			break;
		case Skater.Loco.SkidLeft:
			// A skid clip plays only when the previous state was an air state, mirrored while
			// fakey; a skid entered from the ground shows SkatingIdle.
			if (skater.AirState(lastState))
            {
				if (!skater.fakey)
				{
					PlaySingleLocoThenLooped("SkidLeft", 0.05f, 1f);
				}
				else
				{
					PlaySingleLocoThenLooped("SkidRight", 0.05f, 1f);
				}
			}
			else
			{
				PlaySingleLocoThenLooped("SkatingIdle", 0.05f, 1f);	
			}
			break;
		case Skater.Loco.SkidRight:
			if (skater.AirState(lastState))
            {
				if (!skater.fakey)
				{
					PlaySingleLocoThenLooped("SkidRight", 0.05f, 1f);
				}
				else
				{
					PlaySingleLocoThenLooped("SkidLeft", 0.05f, 1f);
				}
			}
			else
			{
				PlaySingleLocoThenLooped("SkatingIdle", 0.05f, 1f);	
			}
			break;
		case Skater.Loco.Grinding:
			Grinding();
			break;
		case Skater.Loco.Dismounting:
			Dismounting();
			break;
		case Skater.Loco.CurbPop:
			// These reactions use the four-argument overload with a final argument of 0.
			PlaySingleLocoThenLooped("SkatingIdle", 0.025f, 1f, 0f);
			break;
		case Skater.Loco.ToeBouncing:
			PlaySingleLocoThenLooped("ToeSlam", 0.05f, 1f, 0f);
			break;
				
		case Skater.Loco.ChestBouncing:
			PlaySingleLocoThenLooped("WallReactFront", 0.05f, 1, 0);
			break;
		case Skater.Loco.ReflectBS:
			PlaySingleLocoThenLooped("WallReactBS", 0.05f, 1, 0);
			break;
		case Skater.Loco.ReflectFS:
			PlaySingleLocoThenLooped("WallReactFS", 0.05f, 1, 0);			
			break;
		// Any state without a case loops SkatingIdle and logs an error every frame it persists.
		default:
			LoopAnim("SkatingIdle");	
			Util.DebugLogError("missing anim -- check Dana's evil spelling");
			break;
		}

		// These run after the handler, so the next frame's change checks compare against this
		// frame.
		lastFrameState 				= skater.lState;
		lastFrameTrick 				= skater.trickType;
		// The slope-hit flags are cleared every frame, including frames where Riding did not run.
		// A hit is therefore seen only on the frame it is reported.
		skater.hitSlopeIn 			= false;
		skater.hitSlopeOut 			= false;
		pressingLeftLastFrame 		= pressingLeft;
		pressingRightLastFrame 		= pressingRight;
		
		
	}

	/// <summary>
	/// Above twice glideSpeedLevel1 the downhill slide clip is used. With glideSpeedLevel1 at 3,
	/// speeds above 6 pick DownhillSlideRight.
	/// </summary>
	void PowerCarvingRight()
	{
		bool downHill 			= skater.speed > skater.riding.glideSpeedLevel1*2;	
		if (downHill)
		{
			DownhillSlideRight();		
		}
		else
		{
			PowerSlideRight();	
		}
	}
	
	/// <summary>
	/// Coming straight from a power carve, the exit clip starts at the current LocoTimer so it
	/// continues from the slide's progress. From any other state it starts at 0, and SkatingIdle is
	/// queued after it.
	/// </summary>
	void PowerCarvingRightPost()
	{
		float time = 0.0f;
		
		if(lastFrameState == Skater.Loco.PowerCarvingLeft || lastFrameState == Skater.Loco.PowerCarvingRight)
		{
			time = LocoTimer;
		}
		
		ThenPlayLoco("PowerSlideRight2Idle", 0.1f, 1f, time);
		ThenPlayLoco("SkatingIdle", 0.05f, 1f);
	}
	
	void PowerCarvingLeft()
	{
		bool downHill 			= skater.speed > skater.riding.glideSpeedLevel1*2;	
		if (downHill)
		{
			DownhillSlideLeft();		
		}
		else
		{
			PowerSlideLeft();	
		}
	}
	
	void PowerCarvingLeftPost()
	{
		float time = 0.0f;
		
		if(lastFrameState == Skater.Loco.PowerCarvingLeft || lastFrameState == Skater.Loco.PowerCarvingRight)
		{
			time = LocoTimer;
		}
		
		ThenPlayLoco("PowerSlideLeft2Idle", 0.1f, 1f, time);
		ThenPlayLoco("SkatingIdle", 0.05f, 1f);
	}

	/// <summary>
	/// Raises the Skater's animFlag on frames where the play call reports true.
	/// </summary>
	void PowerSlideRight()
	{
		if (PlaySingleLocoThenLooped("PowerSlideRight", 0.2f, 1f))
		{
			skater.animFlag = true;
		}
	}

	void PowerSlideLeft()
	{
		if (PlaySingleLocoThenLooped("PowerSlideLeft", 0.2f, 1f))
		{
			skater.animFlag = true;
		}
	}

	void DownhillSlideRight()
	{
		if (PlaySingleLocoThenLooped("DownhillSlideRight", 0.2f, 1f))
		{
			skater.animFlag = true;
		}
	}

	void DownhillSlideLeft()
	{
		if (PlaySingleLocoThenLooped("DownhillSlideLeft", 0.2f, 1f))
		{
			skater.animFlag = true;
		}
	}
	
	/// <summary>
	/// After Chatting, IK is held off until the Chat2Kick call reports true; from any other state
	/// Kick plays instead. Either path ends in a KickLoop loop.
	/// </summary>
	void Kicking()
	{
		if (lastState == Skater.Loco.Chatting)
		{
			skater.stopIK = true;
			if (ThenPlayLocoStopAll("Chat2Kick", 0.05f, 1f))
			{
				skater.stopIK = false;
				skater.iLocoLooped = true;
			}
		}
		else
		{
			if (ThenPlayLocoStopAll("Kick", 0.1f, 1f))
			{
				skater.iLocoLooped = true;
			}
		}
		
		ThenPlayLocoLoop("KickLoop", 0.05f, 1f);
	}
	
	/// <summary>
	/// BrakeStart fades in over 0.3 and is followed by a looping BrakeIdle.
	/// </summary>
	void Braking()
	{
		ThenPlayLoco("BrakeStart", 0.3f, 1f);
		ThenPlayLocoLoop("BrakeIdle", 0, 1f);
	}
		
	/// <summary>
	/// Coming from RunningOut, the chat transition starts with no cross-fade; from other states it
	/// blends over 0.3.
	/// </summary>
	void Chatting()
	{
		if (lastFrameState == Skater.Loco.RunningOut)
		{
			ThenPlayLoco("Brake2ChatIdle", 0, 1f);
		}
		else
		{
			ThenPlayLoco("Brake2ChatIdle", 0.3f, 1f);
		}
		ThenPlayLocoLoop("ChatIdle", 0, 1f);
	}
	
	//
	// Convenience Funcs
	//
	
	void Stop(string anim)
	{
		if(objectToAnimate.animation.IsPlaying(anim))
			objectToAnimate.animation.Stop(anim);
	}
	
	/// <summary>
	/// Once a playing additive clip reaches normalizedTime 1, its weight drops by 5 times the
	/// physics delta per call; when the weight is no longer positive, it is zeroed and the clip
	/// stopped. With a 0.02 delta, weight 1 fades in about 10 calls. This uses physics time, while
	/// the cap in ManageAdditiveAnims uses visual dT.
	/// </summary>
	void StopAdditiveAnimIfStopped(string anim)
	{
		if(objectToAnimate.animation.IsPlaying(anim) && animStateLookup[anim].normalizedTime >= 1 )
		{
			if(animStateLookup[anim].weight > 0)
			{
				animStateLookup[anim].weight -= PersistentData.instance.GetDeltaPhysicsTime() * 5;
			}
			else
			{
				animStateLookup[anim].weight = 0;
				objectToAnimate.animation.Stop(anim);
			}
		}
	}
	
	/// <summary>
	/// Lowers a playing clip's weight to the cap and never raises it.
	/// </summary>
	void ConstrainAdditiveAnim( string anim, float weight)
	{
		if(objectToAnimate.animation.IsPlaying(anim) && animStateLookup[anim].weight > weight )
		{
			animStateLookup[anim].weight = weight;
		}
	}
	
	#region Turn Anims
	
	/// <summary>
	/// One posture's set of turn clips, read and driven through the owner's animStateLookup and
	/// animated object. The set converts clip progress into a signed commitment and, in the other
	/// direction, converts commitment into start times, so a new turn clip resumes from the current
	/// lean.
	/// </summary>
	class TurnSet
	{
		GameObject objectToAnimate;
		Dictionary<string, AnimationState> animStateLookup;
		
		string mEnter;
		string mIdle;
		string mTurnRight;	
		string mTurnLeft;	
		string mReturnRight;
		string mReturnLeft;	
		string mUnturnRight;
		string mUnturnLeft;	
		string mRightIdle;	
		string mLeftIdle;	
		
		/// <summary>
		/// Read from the left-hand clips and used for both directions.
		/// </summary>
		float mTurnAnimationLength;
		float mUnTurnAnimationLength;
		float mReTurnAnimationLength;
		
		/// <summary>
		/// Builds clip names from the prefix, validates them all, and then reads the left clips'
		/// lengths. The lookups index the dictionary directly, so a missing name throws after the
		/// error is logged.
		/// </summary>
		public TurnSet(string prefix, string enterName, string idleName, GameObject objectToAnimate, Dictionary<string, AnimationState> animStateLookup)
		{
			mIdle 		= idleName;
			mTurnRight 	= prefix + "TurnRight";
			mTurnLeft 	= prefix + "TurnLeft";
			mReturnRight = prefix + "ReTurnRight";
			mReturnLeft = prefix + "ReTurnLeft";
			mUnturnRight= prefix + "UnTurnRight";
			mUnturnLeft = prefix + "UnTurnLeft";
			mRightIdle 	= prefix + "TurnRightIdle";
			mLeftIdle	= prefix + "TurnLeftIdle";
			

			this.objectToAnimate 	= objectToAnimate;
			this.animStateLookup 	= animStateLookup;
			
			Validate();
			
			mTurnAnimationLength 	= animStateLookup[mTurnLeft].length;
			mUnTurnAnimationLength 	= animStateLookup[mUnturnLeft].length;
			mReTurnAnimationLength 	= animStateLookup[mReturnLeft].length;
		}
		
		/// <summary>
		/// Logs a missing clip name and, when breakOnError is set, pauses the editor through
		/// Debug.Break.
		/// </summary>
		private void ValidateAnim(GameObject objectToAnimate, string anim, bool breakOnError)
		{		
			if(!animStateLookup.ContainsKey(anim))
			{
				Util.DebugLogError("Can't find " + anim);
			
				if (breakOnError) 			
					Debug.Break();
			}
		}
		private void Validate()
		{
			ValidateAnim(objectToAnimate, mIdle, true);
			ValidateAnim(objectToAnimate, mTurnRight, true);
			ValidateAnim(objectToAnimate, mTurnLeft, true);
			ValidateAnim(objectToAnimate, mReturnRight, true);
			ValidateAnim(objectToAnimate, mReturnLeft, true);
			ValidateAnim(objectToAnimate, mUnturnRight, true);
			ValidateAnim(objectToAnimate, mUnturnLeft, true);
			ValidateAnim(objectToAnimate, mRightIdle, true);
			ValidateAnim(objectToAnimate, mLeftIdle, true);
		}

		/// <summary>
		/// Maps each enabled clip onto a -1 to +1 lean axis, scaled by its weight. TurnLeft goes
		/// from 0 to -1 as it plays, ReturnLeft and UnturnLeft go from -1 back to 0, and the idles
		/// are fixed at ±1. TurnLeft at normalizedTime 0.5 with weight 0.8 gives -0.4; ReTurnRight
		/// at 0.25 with weight 0.2 adds 0.15, for -0.25.
		/// </summary>
		public float CalculateAnimationTurnCommitment(SkaterAnim anim)
		{
			float v = 0;
			
			if (animStateLookup[mTurnLeft].enabled)
			{
				// normalizedTime is clamped to 1, so a clip held past its end contributes no more
				// than full lean.
				v += -Mathf.Min(animStateLookup[mTurnLeft].normalizedTime, 1) 	* animStateLookup[mTurnLeft].weight;
			}
			if (animStateLookup[mTurnRight].enabled)
			{
				v += Mathf.Min(animStateLookup[mTurnRight].normalizedTime, 1) 	* animStateLookup[mTurnRight].weight;
			}
			if (animStateLookup[mReturnLeft].enabled)
			{
				v += (Mathf.Min(animStateLookup[mReturnLeft].normalizedTime, 1)-1) * animStateLookup[mReturnLeft].weight;
			}
			if (animStateLookup[mReturnRight].enabled)
			{
				v += (1-Mathf.Min(animStateLookup[mReturnRight].normalizedTime, 1))* animStateLookup[mReturnRight].weight;
			}
			if (animStateLookup[mUnturnLeft].enabled)
			{
				v += (Mathf.Min(animStateLookup[mUnturnLeft].normalizedTime, 1)-1) 	* animStateLookup[mUnturnLeft].weight;
			}
			if (animStateLookup[mUnturnRight].enabled)
			{
				v += (1-Mathf.Min(animStateLookup[mUnturnRight].normalizedTime, 1)) * animStateLookup[mUnturnRight].weight;
			}
			if (animStateLookup[mLeftIdle].enabled)
			{
				v += -1 * animStateLookup[mLeftIdle].weight;		
			}
			if (animStateLookup[mRightIdle].enabled)
			{
				v += 1 * animStateLookup[mRightIdle].weight;	
			}

			return v;
		}
		
		/// <summary>
		/// Chooses the turn clips for the current input. Pressing one direction plays that side's
		/// turn clip from the matching lean. Pressing neither or both plays the idle or an unturn
		/// from the current lean.
		/// </summary>
		public void Update(SkaterAnim anim)
		{
			// if we are asking for an additional turn to the left...
			if (anim.pressingLeft && !anim.pressingRight)
			{
				anim.bStopped = false;
				// Resumes the left turn at the pose matching the current lean. With commitment
				// -0.5 and a 1.2-second clip, it starts at 0.6 seconds.
				float time = -anim.animationTurnCommitment * mTurnAnimationLength;
				
				if (anim.transitionedThisFrame)
				{
					objectToAnimate.animation.Stop(mReturnRight);
					objectToAnimate.animation.Stop(mTurnLeft);
					objectToAnimate.animation.Stop(mLeftIdle);
				}
							
				// if we're still playing the midpoint, we have to undo what we're currently playing
				if (anim.enteringAnimationTurnCommitment > 0)
				{
					// When the sequence started while leaning right, ReTurnRight first plays from
					// the point matching the lean, (1 - commitment) × length, and TurnLeft then
					// starts from 0.
					anim.ThenPlayLoco(mReturnRight, 0.3f, 1, (1-anim.animationTurnCommitment) * mReTurnAnimationLength);
					time = 0;
				}
				
				// now play the left animation
				anim.ThenPlayLoco(mTurnLeft, 0.4f, 1, time);
				// BoundPlayingAnim receives the physics-side commitment, negated for the left
				// clip, without the fakey flip.
				anim.BoundPlayingAnim(mTurnLeft, -anim.skater.riding.turnCommitment);

				// Only an exact physics commitment of -1 queues the looping left idle.
				if (anim.skater.riding.turnCommitment == -1)
				{
					anim.ThenPlayLocoLoop(mLeftIdle, 0.3f, 1f);
				}

			}
			else if (!anim.pressingLeft && anim.pressingRight)
			{
				anim.bStopped = false;
				float time = anim.animationTurnCommitment * mTurnAnimationLength;
				
				if (anim.transitionedThisFrame)
				{
					objectToAnimate.animation.Stop(mReturnLeft);
					objectToAnimate.animation.Stop(mTurnRight);
					objectToAnimate.animation.Stop(mRightIdle);
				}
				
				// if we're still playing the midpoint, we have to undo what we're currently playing
				if (anim.enteringAnimationTurnCommitment < 0)
				{
					anim.ThenPlayLoco(mReturnLeft, 0.3f, 1, (1+anim.animationTurnCommitment) * mReTurnAnimationLength);
					time = 0;
				}
				
				// now play the right animation
				anim.ThenPlayLoco(mTurnRight, 0.4f, 1, time);
				anim.BoundPlayingAnim(mTurnRight, anim.skater.riding.turnCommitment);

				if (anim.skater.riding.turnCommitment == 1)
				{
					anim.ThenPlayLocoLoop(mRightIdle, 0.3f, 1f);
				}
			}
			// otherwise we're asking for some form of the return/idle animation
			else 
			{
				// The sequencing counter is set back to its first step on every frame without
				// one-sided input.
				anim.LocoCounter = 1;
				float myC = anim.animationTurnCommitment;
				
				
				// The idle blends in over 0.3, or instantly when the Skater was bailing on the
				// previous frame.
				float idle2idleTime = 0.3f;
				
				if (anim.skater.lastFrameLstate == Skater.Loco.Bailing)
				{
					idle2idleTime = 0.0f;
				}
				
				if (myC == 0)
				{
					anim.LoopAnim(mIdle, idle2idleTime, 1f);	
				}
				else if (myC > 0)
				{
					// Unturning starts at the point matching the lean. With myC at 0.25 and a
					// 0.8-second clip, it starts at 0.75 × 0.8 = 0.6 seconds.
					float time = 1-myC;
					
					if (anim.transitionedThisFrame)
						objectToAnimate.animation.Stop(mUnturnRight);
					
					anim.PlaySingleLoco(mUnturnRight, 0.35f, 1, time * mUnTurnAnimationLength);
				}
				else
				{
					float time = 1+myC;
					
					if (anim.transitionedThisFrame)
						objectToAnimate.animation.Stop(mUnturnLeft);

					anim.PlaySingleLoco(mUnturnLeft, 0.35f, 1, time * mUnTurnAnimationLength);
				}
			}
		}

		/// <summary>
		/// Zeroes the weight of every turn clip in the set; the idle clip keeps its weight.
		/// </summary>
		public void ExitSet(SkaterAnim anim)
		{
			animStateLookup[mTurnLeft].weight = 0;
			animStateLookup[mTurnRight].weight = 0;
			animStateLookup[mReturnLeft].weight = 0;
			animStateLookup[mReturnRight].weight = 0;
			animStateLookup[mUnturnLeft].weight = 0;
			animStateLookup[mUnturnRight].weight = 0;
			animStateLookup[mLeftIdle].weight = 0;
			animStateLookup[mRightIdle].weight = 0;
		}
	}
	
	enum ManualState
	{
		Middle,
		MidToLow,
		LowToIdle,
		MidToHigh,
		HighToIdle,
		LowToMid,
		HighToMid
	};
	ManualState manualState;
	ManualState lastManualState;
	/// <summary>
	/// Persists across frames. Falling sets it when the air is entered without a jump, so AirIdle
	/// then starts with no cross-fade, and clears it whenever a flip, roll or rotate clip is
	/// queued.
	/// </summary>
	bool noTransitionTime;
	
	/// <summary>
	/// Handles all ground riding states. It restarts the sequence when a speed or angle category
	/// flips, then picks a TurnSet or a slow-speed clip from the input. Finally it starts a slope
	/// reaction if no additive reaction is already playing.
	/// </summary>
	void Riding ()
	{
		bool tooSlow 	= skater.speed <= skater.riding.epsilonSpeed;
		bool slowSpeed 	= skater.speed <= skater.riding.glideSpeedLevel1;
		// The downhill category here uses twice glideSpeedLevel100, not the glideSpeedLevel1
		// threshold used by the power-carve and landing code.
		bool downHill 	= skater.speed > skater.riding.glideSpeedLevel100*2;
		
		
		// A flip in high angle, the too-slow band, the downhill band, or entering or leaving
		// Gliding counts as a transition, just like a state-group change in UpdateLoco.
		if (skater.atHighAngle != atHighAngleLastFrame ||
			tooSlow != atSlowSpeedLastFrame ||
			downHill != atHighSpeedLastFrame ||
			((skater.lState == Skater.Loco.Gliding && lastFrameState != Skater.Loco.Gliding) ||
			((skater.lState != Skater.Loco.Gliding && lastFrameState == Skater.Loco.Gliding))))
		{
			bStopped = false;
			LocoCounter 	= 1;
			LocoTimer 		= -1;				
			enteringAnimationTurnCommitment = animationTurnCommitment;
			transitionedThisFrame = true;
		}

		atHighAngleLastFrame = skater.atHighAngle;
		atSlowSpeedLastFrame = tooSlow;
		atHighSpeedLastFrame = downHill;
		
		// Steering priority: tuck when pushing forward above glide speed, then downhill, then tuck
		// on a high angle, then regular turns.
		if (pressingLeft || pressingRight)
		{
			if (!tooSlow)
			{
				if (skater.pressingForward && !slowSpeed)
				{
					// tucking (run-through tuck)
					tuckTurns.Update(this);
				}
				else if (downHill)
				{
					// downhill power slide
					downhillTurns.Update(this);
				}
				else
				{
					// regular turn!
					if (skater.atHighAngle)
					{
						tuckTurns.Update(this);
					}
					else
					{
						regularTurns.Update(this);
					}
				}
			}
			else
			{
				// if you're too slow to turn properly but trying to turn, do the wiggle
				bStopped = false;
				// Pressing both directions while too slow matches neither branch, and no clip is
				// queued that frame.
				if (pressingLeft && !pressingRight)
				{
					if (skater.fakey)
					{
						LoopAnim("TurnRightSlow", 0.15f, 1f);
					}
					else
					{
						LoopAnim("TurnLeftSlow", 0.15f, 1f);
					}
				}		
				else if (!pressingLeft && pressingRight)
				{
					if (skater.fakey)
					{
						LoopAnim("TurnLeftSlow", 0.15f, 1f);
					}
					else
					{
						LoopAnim("TurnRightSlow", 0.15f, 1f);
					}
				}					
			}
		}
		
		// Without input: brake or hop when too slow, otherwise the same priority of sets, with
		// Gliding above glide speed taking the tuck set.
		if (!pressingLeft && !pressingRight)
		{
			
			if (tooSlow)
			{
				if(skater.pressingForward)
					LoopAnim("SlowHopForward", 0.15f, 1f);
				else
					LoopAnim("BrakeIdle", 0.15f, 1f);
			} 
			else if (skater.lState == Skater.Loco.Gliding && !slowSpeed)
			{
				tuckTurns.Update(this);	
			}
			else if (downHill)
			{
				// downhill power slide idle
				downhillTurns.Update(this);
			}
			else if (skater.atHighAngle)
			{
				// tuck idle
				tuckTurns.Update(this);	
			}
			else
			{
				// no turning
				regularTurns.Update(this);	
			}
		}
		
		// Slope reactions start only when no additive reaction is running. The flags they read are
		// cleared at the end of each UpdateLoco.
		if(!IsAdditivePlaying())
		{
		if (skater.hitSlopeIn)
			{
				objectToAnimate.animation.Play("SlopeReact");
			} 
			else if (skater.hitSlopeOut)
			{
				objectToAnimate.animation.Play("SlopeReactUp");
			}
		}
	}
		
	/// <summary>
	/// Grind states only log an error and queue no clip.
	/// </summary>
	void Grinding()
	{
		Util.DebugLogError("Grinding is disabled");
	}
	
	void Dismounting()
	{
		Util.DebugLogError("Grinding is disabled");
	}

	/// <summary>
	/// Only the Ollie state is handled. It plays Ollie and then loops AirIdle, returns true so
	/// Falling adds nothing, and raises iLocoLooped on frames where the Ollie call reports true.
	/// </summary>
	bool JumpTrick()
	{
		float weight = 1;
		
		if (skater.lState == Skater.Loco.Ollie)
		{
			if (ThenPlayLoco("Ollie", 0.05f, weight))
			{
				skater.iLocoLooped = true;
			}

			ThenPlayLocoLoop("AirIdle", 0f, 1f);
			return true	;
		}
		
		return false;
	}
	
	/// <summary>
	/// A grab trick at landing selects the squirrely landing at speed.
	/// </summary>
	bool shouldSloppyLand()
	{
		return skater.GrabTrick (skater.trickType);
	}
	
	/// <summary>
	/// Blocks leaving the landing only while LandingSquirrely is playing and has not reached its
	/// end.
	/// </summary>
	public bool CanExitLanding()
	{
		if (objectToAnimate.animation.IsPlaying("LandingSquirrely"))
		{
			if (animStateLookup["LandingSquirrely"].normalizedTime < 1)
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// The shorter hip-to-ankle distance is doubled, reduced by 0.4 and clamped to 0..1. At 0.5 it
	/// gives 0.6; at 0.2 or less it gives 0; at 0.7 or more it gives 1.
	/// </summary>
	private float calculateAdditiveWeight()
	{
		float footDistanceAhead = Mathf.Min((skater.ankleBoneL.position - skater.hipBoneL.position).magnitude,(skater.ankleBoneR.position - skater.hipBoneR.position).magnitude);

		return Mathf.Max(0,Mathf.Min(1,footDistanceAhead*2-0.4f));
	}
	
	/// <summary>
	/// Queues SkatingIdle as the base, then picks one landing reaction from speed, trick and
	/// alignment. It also resets the additive cap to 1 with no ramp, so ManageAdditiveAnims leaves
	/// the reaction at full weight.
	/// </summary>
	void Landing()
	{
		PlaySingleLocoThenLooped("SkatingIdle", 0.1f, 1f);		
		
		// Absolute cosine between board forward and travel direction, both projected onto the
		// ground plane: 1 when aligned and 0 when sliding sideways. The 0.95 threshold used below
		// is about 18 degrees off line.
		float blend 							= Mathf.Abs(Vector3.Dot (Util.ProjectOntoPlane(skater.riding.BoardForward(), skater.board.GetGroundNormal()),
																	Util.ProjectOntoPlane(skater.velocity.normalized, skater.board.GetGroundNormal())));
		float weight = skater.maxAdditiveWeight = 1;
		skater.maxAdditiveWeightAcceleration = 0;
		
		// Above twice glideSpeedLevel1, a grab lands squirrely, a misaligned landing plays a side
		// reaction when no additive is running, and anything else plays Landing.
		if (skater.speed > skater.riding.glideSpeedLevel1*2)
		{
			if (shouldSloppyLand())
			{
				PlaySingleLoco("LandingSquirrely");		
			}
			else if (blend < 0.95f && !IsAdditivePlaying())
			{
				// The sign of the cross product's vertical component picks the side: positive
				// gives LandingFS, otherwise LandingBS.
				Vector3 res = Vector3.Cross(skater.riding.BoardForward(), Util.ProjectOntoPlane(skater.velocity.normalized, skater.board.GetGroundNormal()));

				if (res.y > 0)
				{
					if (skater.fakey)
					{
						objectToAnimate.animation.Play("LandingFS");
						animStateLookup["LandingFS"].weight = weight;
					}
					else
					{
						objectToAnimate.animation.Play("LandingFS");
						animStateLookup["LandingFS"].weight = weight;
					}
				}
				else
				{
					if (skater.fakey)
					{
						objectToAnimate.animation.Play("LandingBS");
						animStateLookup["LandingBS"].weight = weight;
					}
					else
					{
						objectToAnimate.animation.Play("LandingBS");
						animStateLookup["LandingBS"].weight = weight;
					}
				}

			} else
			{
				objectToAnimate.animation.Play("Landing");
				animStateLookup["Landing"].weight = weight;
			}
		}
		else
		{
			// At lower speed the squirrely landing is skipped, and even the plain Landing waits
			// until no additive reaction is playing.
			if (blend < 0.95f && !IsAdditivePlaying())
			{
				Vector3 res = Vector3.Cross(skater.riding.BoardForward(), Util.ProjectOntoPlane(skater.velocity.normalized, skater.board.GetGroundNormal()));

				if (res.y > 0)
				{
					if (skater.fakey)
					{
						objectToAnimate.animation.Play("LandingFS");
						animStateLookup["LandingFS"].weight = weight;
					}
					else
					{
						objectToAnimate.animation.Play("LandingFS");
						animStateLookup["LandingFS"].weight = weight;
					}
				}
				else
				{
					if (skater.fakey)
					{
						objectToAnimate.animation.Play("LandingBS");
						animStateLookup["LandingBS"].weight = weight;
					}
					else
					{
						objectToAnimate.animation.Play("LandingBS");
						animStateLookup["LandingBS"].weight = weight;
					}
				}

			} else if (!IsAdditivePlaying())
			{
				objectToAnimate.animation.Play("Landing");
				animStateLookup["Landing"].weight = weight;
			}
		}
	}
	
	/// <summary>
	/// A grab takes priority. Otherwise the landing-ready pose is chosen by landAhoy, with no
	/// cross-fade when the Skater's previous state is an ollie state other than Prelanding.
	/// </summary>
	void JumpTrickLand()
	{
		if (!GrabIfApplicable())
		{
			float crossTime = 0.2f;

			// don't cross-fade if we're coming from a nollie
			if (skater.OllieState(skater.lastState) && skater.lastState != Skater.Loco.Prelanding)
				crossTime = 0;
			
			bStopped = false;
			if(skater.landAhoy)
				PlaySingleLocoThenLooped("OllieLandPrep", crossTime, 1f);
			else
				PlaySingleLocoThenLooped("LandingReadyIdle", crossTime, 1f);
		}
	}


	/// <summary>
	/// Air handler with three stages: the Ollie clip first, then any grab, then the generic air
	/// sequence. The generic sequence queues Skating2AirIdle followed by one clip chosen in the
	/// order flip, aerial, idle, then rotate by the sign of the fakey-corrected turnCommitment.
	/// </summary>
	void Falling ()
	{
		if (!JumpTrick())
		{
			if (!GrabIfApplicable())
			{
				// After a jump state, or when lastTrick lies from VertFlip up to but not including
				// GrabBS, the sequence counter moves to step 2 and the idle keeps its cross-fade.
				if (skater.JumpState(lastState) || ((skater.lastTrick >= Skater.TrickType.VertFlip) && (skater.lastTrick < Skater.TrickType.GrabBS)))
				{
					LocoCounter = 2;
					noTransitionTime = false;
				}
				else if (skater.lastFrameLstate != Skater.Loco.Falling)
				{
					noTransitionTime = true;
				}
				
				ThenPlayLoco("Skating2AirIdle", 0.2f, 1f);	
				
				if (skater.flipForward)
				{
					ThenPlayLoco("AirPitchForward", 0.2f, 1f);	
					noTransitionTime = false;
				}
				else if (skater.flipBack)
				{
					ThenPlayLoco("AirPitchBackward", 0.2f, 1f);	
					noTransitionTime = false;
				}
				else if (skater.aerialForward)
				{
					ThenPlayLoco("AirRollForward", 0.2f, 1f);	
					noTransitionTime = false;
				}
				else if (skater.aerialBack)
				{
					ThenPlayLoco("AirRollBackward", 0.2f, 1f);	
					noTransitionTime = false;
				}
				else if (turnCommitment == 0)
				{
					if (noTransitionTime)
					{
						ThenPlayLocoLoop("AirIdle", 0, 1f);
					}
					else
					{
						ThenPlayLocoLoop("AirIdle", 0.2f, 1f);
					}
				}
				else if (turnCommitment > 0)
				{
					ThenPlayLoco("AirRotateRight", 0.2f, 1f);	
					noTransitionTime = false;
				}
				else
				{
					ThenPlayLoco("AirRotateLeft", 0.2f, 1f);
					noTransitionTime = false;
				}
			}
		}
		else
		{
		}
	}
			
	/// <summary>
	/// Reports a trick change, except for switching between a grab and its Tweaked form in the
	/// pairs listed. Pressing or releasing a tweak therefore does not restart the grab animation.
	/// </summary>
	bool TrickChanged()
	{
		if (skater.trickType == lastFrameTrick)
		{
			return false;
		}
		
		if (skater.trickType == Skater.TrickType.GrabBSTweaked &&
			lastFrameTrick == Skater.TrickType.GrabBS)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabBS &&
			lastFrameTrick == Skater.TrickType.GrabBSTweaked)
		{
			return false;
		}
		
		if (skater.trickType == Skater.TrickType.GrabFSTweaked &&
			lastFrameTrick == Skater.TrickType.GrabFS)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabFS &&
			lastFrameTrick == Skater.TrickType.GrabFSTweaked)
		{
			return false;
		}
		
		if (skater.trickType == Skater.TrickType.GrabNoseTweaked &&
			lastFrameTrick == Skater.TrickType.GrabNose)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabNose &&
			lastFrameTrick == Skater.TrickType.GrabNoseTweaked)
		{
			return false;
		}
		
		if (skater.trickType == Skater.TrickType.GrabTailTweaked &&
			lastFrameTrick == Skater.TrickType.GrabTail)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabTail &&
			lastFrameTrick == Skater.TrickType.GrabTailTweaked)
		{
			return false;
		}
		
		if (skater.trickType == Skater.TrickType.GrabMuteTweaked &&
			lastFrameTrick == Skater.TrickType.GrabMute)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabMute &&
			lastFrameTrick == Skater.TrickType.GrabMuteTweaked)
		{
			return false;
		}

		if (skater.trickType == Skater.TrickType.GrabMelonTweaked &&
			lastFrameTrick == Skater.TrickType.GrabMelon)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabMelon &&
			lastFrameTrick == Skater.TrickType.GrabMelonTweaked)
		{
			return false;
		}
	
		if (skater.trickType == Skater.TrickType.GrabStaleFishTweaked &&
			lastFrameTrick == Skater.TrickType.GrabStaleFish)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabStaleFish &&
			lastFrameTrick == Skater.TrickType.GrabStaleFishTweaked)
		{
			return false;
		}
		
		if (skater.trickType == Skater.TrickType.GrabMethodTweaked &&
			lastFrameTrick == Skater.TrickType.GrabMethod)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabMethod &&
			lastFrameTrick == Skater.TrickType.GrabMethodTweaked)
		{
			return false;
		}
			
		if (skater.trickType == Skater.TrickType.GrabCrailTweaked &&
			lastFrameTrick == Skater.TrickType.GrabCrail)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabCrail &&
			lastFrameTrick == Skater.TrickType.GrabCrailTweaked)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabChickenSaladTweaked &&
			lastFrameTrick == Skater.TrickType.GrabChickenSalad)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabChickenSalad &&
			lastFrameTrick == Skater.TrickType.GrabChickenSaladTweaked)
		{
			return false;
		}

		if (skater.trickType == Skater.TrickType.GrabCanadianBaconTweaked &&
			lastFrameTrick == Skater.TrickType.GrabCanadianBacon)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabCanadianBacon &&
			lastFrameTrick == Skater.TrickType.GrabCanadianBaconTweaked)
		{
			return false;
		}
		
		if (skater.trickType == Skater.TrickType.GrabRoastBeefTweaked &&
			lastFrameTrick == Skater.TrickType.GrabRoastBeef)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabRoastBeef &&
			lastFrameTrick == Skater.TrickType.GrabRoastBeefTweaked)
		{
			return false;
		}
	
		if (skater.trickType == Skater.TrickType.GrabJapanAirTweaked &&
			lastFrameTrick == Skater.TrickType.GrabJapanAir)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabJapanAir &&
			lastFrameTrick == Skater.TrickType.GrabJapanAirTweaked)
		{
			return false;
		}
	
		if (skater.trickType == Skater.TrickType.GrabSuitCaseTweaked &&
			lastFrameTrick == Skater.TrickType.GrabSuitCase)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabSuitCase &&
			lastFrameTrick == Skater.TrickType.GrabSuitCaseTweaked)
		{
			return false;
		}

		if (skater.trickType == Skater.TrickType.GrabSlobTweaked &&
			lastFrameTrick == Skater.TrickType.GrabSlob)
		{
			return false;
		}
		if (skater.trickType == Skater.TrickType.GrabSlob &&
			lastFrameTrick == Skater.TrickType.GrabSlobTweaked)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Grab state machine used by both the air and landing handlers. It returns true whenever it
	/// has queued a grab intro, hold or release clip, which makes the caller skip its own clips,
	/// and false when no grab applies.
	/// </summary>
	bool GrabIfApplicable()
	{
		// On entering a new state group, the current trick is treated as already seen and the grab
		// starts in its intro phase with no outgoing trick.
		if ( !IsMemberOfLastLocoSet(skater.lState) )
		{
			lastFrameTrick = skater.trickType;
			grabInTransition 	= false;
			grabInIntro 		= true;
			outgoingTrick 		= Skater.TrickType.NumTricks;
		}
		
		if (TrickChanged() && !grabInTransition)
		{
			LocoCounter 	= 1;
			bStopped = true;
			
			// A changed trick plays the previous grab's release when its intro has already
			// finished or when the trick is now NumTricks; during the intro it switches straight
			// to the new grab.
			if (!grabInIntro || skater.trickType == Skater.TrickType.NumTricks)
			{
				// outro!
				grabInTransition = true;
				outgoingTrick = lastFrameTrick;
			}
			else
			{
				// go right into new trick!
			}
		}
		
		// While a release is playing it is the only clip queued. When PlaySingleLoco reports true,
		// the transition ends and the next grab starts in its intro phase.
		if (grabInTransition)
		{
			bStopped = false;
			switch (outgoingTrick)
			{
			case Skater.TrickType.GrabBS:
			case Skater.TrickType.GrabBSTweaked:
				if (PlaySingleLoco("BSGrabRelease"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}
				return true;
			case Skater.TrickType.GrabNose:
			case Skater.TrickType.GrabNoseTweaked:
				if (PlaySingleLoco("NoseGrabRelease"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}
				return true;
			case Skater.TrickType.GrabMelon:
			case Skater.TrickType.GrabMelonTweaked:
				if (PlaySingleLoco("MelonGrabRelease"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}
				return true;
			case Skater.TrickType.GrabMute:
			case Skater.TrickType.GrabMuteTweaked:
				if (PlaySingleLoco("MuteAirOutro"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}				
				return true;
			case Skater.TrickType.GrabNuclear:
			case Skater.TrickType.GrabNuclearTweaked:
				if (PlaySingleLoco("NuclearOutro"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}				
				return true;
			case Skater.TrickType.GrabFS:
			case Skater.TrickType.GrabFSTweaked:
				if (PlaySingleLoco("FrontsideGrabOutro"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}
				return true;
			case Skater.TrickType.GrabTail:
			case Skater.TrickType.GrabTailTweaked:
				if (PlaySingleLoco("TailGrabRelease"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}
				return true;
			case Skater.TrickType.GrabStaleFish:
			case Skater.TrickType.GrabStaleFishTweaked:
				if (PlaySingleLoco("StaleGrabRelease"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}
				return true;
			case Skater.TrickType.GrabMethod:
			case Skater.TrickType.GrabMethodTweaked:
				if (PlaySingleLoco("MethodGrabRelease"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}
				return true;
			case Skater.TrickType.GrabCrail:
			case Skater.TrickType.GrabCrailTweaked:
				if (PlaySingleLoco("CrailGrabOutro"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}
				return true;
			case Skater.TrickType.GrabChickenSalad:
			case Skater.TrickType.GrabChickenSaladTweaked:
				if (PlaySingleLoco("ChickenSaladOutro"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}
				return true;
			case Skater.TrickType.GrabCanadianBacon:
			case Skater.TrickType.GrabCanadianBaconTweaked:
				if (PlaySingleLoco("CanadianBaconGrabOutro"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}
				return true;
			case Skater.TrickType.GrabRoastBeef:
			case Skater.TrickType.GrabRoastBeefTweaked:
				if (PlaySingleLoco("RoastBeefOutro"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}
				return true;
			case Skater.TrickType.GrabJapanAir:
			case Skater.TrickType.GrabJapanAirTweaked:
				if (PlaySingleLoco("JapanAirOutro"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}
				return true;
			case Skater.TrickType.GrabSuitCase:
			case Skater.TrickType.GrabSuitCaseTweaked:
				if (PlaySingleLoco("SuitcaseOutro"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}
				return true;
			case Skater.TrickType.GrabSlob:
			case Skater.TrickType.GrabSlobTweaked:
				if (PlaySingleLoco("SlobGrabOutro"))
				{
					LocoCounter 		= 1;
					grabInTransition 	= false;
					grabInIntro 		= true;
				}
				return true;
			// An outgoing trick with no release clip ends the transition at once and falls through
			// to the current trick.
			default:
				LocoCounter 		= 1;
				grabInTransition 	= false;	
				break;
			}
		}
		
		switch (skater.trickType)
		{
		// Tweaked grabs play the intro and then the held grab clip, raising iLocoLooped when the
		// held call reports true. Plain grabs play only the intro.
		case Skater.TrickType.GrabBSTweaked:
			if (ThenPlayLoco("BSGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			if (ThenPlayLoco("BSGrab", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
		case Skater.TrickType.GrabBS:
			if (ThenPlayLoco("BSGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			break;

		case Skater.TrickType.GrabNose:
			if (ThenPlayLoco("NoseGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}

			break;
			
		case Skater.TrickType.GrabNoseTweaked:
			if (ThenPlayLoco("NoseGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			
			if (ThenPlayLoco("NoseGrab", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
			
		case Skater.TrickType.GrabMelon:
			if (ThenPlayLoco("MelonGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			
			break;
			
		case Skater.TrickType.GrabMelonTweaked:
			if (ThenPlayLoco("MelonGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			
			if (ThenPlayLoco("MelonGrab", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
			
		case Skater.TrickType.GrabMute:
			if (ThenPlayLoco("MuteAirIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			break;
		case Skater.TrickType.GrabMuteTweaked:
			if (ThenPlayLoco("MuteAirIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			if (ThenPlayLoco("MuteAir", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
		case Skater.TrickType.GrabNuclear:
			if (ThenPlayLoco("NuclearIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			break;
		case Skater.TrickType.GrabNuclearTweaked:
			if (ThenPlayLoco("NuclearIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			if (ThenPlayLoco("Nuclear", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
		case Skater.TrickType.GrabFS:
			if (ThenPlayLoco("FrontsideGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			break;
		case Skater.TrickType.GrabFSTweaked:
			if (ThenPlayLoco("FrontsideGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			if (ThenPlayLoco("FrontsideGrab", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
		case Skater.TrickType.GrabTail:
			if (ThenPlayLoco("TailGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			break;
		case Skater.TrickType.GrabTailTweaked:
			if (ThenPlayLoco("TailGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			if (ThenPlayLoco("TailGrab", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
		case Skater.TrickType.GrabStaleFish:
			if (ThenPlayLoco("StaleGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			break;
		case Skater.TrickType.GrabStaleFishTweaked:
			if (ThenPlayLoco("StaleGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			if (ThenPlayLoco("StaleGrab", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
		case Skater.TrickType.GrabMethod:
			if (ThenPlayLoco("MethodGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			break;
		case Skater.TrickType.GrabMethodTweaked:
			if (ThenPlayLoco("MethodGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			if (ThenPlayLoco("MethodGrab", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
		case Skater.TrickType.GrabCrail:
			if (ThenPlayLoco("CrailGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			break;
		case Skater.TrickType.GrabCrailTweaked:
			if (ThenPlayLoco("CrailGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			if (ThenPlayLoco("CrailGrab", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
		case Skater.TrickType.GrabChickenSalad:
			if (ThenPlayLoco("ChickenSaladIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			break;
		case Skater.TrickType.GrabChickenSaladTweaked:
			if (ThenPlayLoco("ChickenSaladIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			if (ThenPlayLoco("ChickenSalad", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
		case Skater.TrickType.GrabCanadianBacon:
			if (ThenPlayLoco("CanadianBaconGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			break;
		case Skater.TrickType.GrabCanadianBaconTweaked:
			if (ThenPlayLoco("CanadianBaconGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			if (ThenPlayLoco("CanadianBaconGrab", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
		case Skater.TrickType.GrabRoastBeef:
			if (ThenPlayLoco("RoastBeefIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			break;
		case Skater.TrickType.GrabRoastBeefTweaked:
			if (ThenPlayLoco("RoastBeefIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			if (ThenPlayLoco("RoastBeef", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
		case Skater.TrickType.GrabJapanAir:
			if (ThenPlayLoco("JapanAirIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			break;
		case Skater.TrickType.GrabJapanAirTweaked:
			if (ThenPlayLoco("JapanAirIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			if (ThenPlayLoco("JapanAir", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
		case Skater.TrickType.GrabSuitCase:
			if (ThenPlayLoco("SuitcaseIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			break;
		case Skater.TrickType.GrabSuitCaseTweaked:
			if (ThenPlayLoco("SuitcaseIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			if (ThenPlayLoco("Suitcase", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
		case Skater.TrickType.GrabSlob:
			if (ThenPlayLoco("SlobGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			break;
		case Skater.TrickType.GrabSlobTweaked:
			if (ThenPlayLoco("SlobGrabIntro", 0.1f, 1f))	
			{ 
				grabInIntro = false;
			}
			if (ThenPlayLoco("SlobGrab", 0f, 1f))
			{ 
				skater.iLocoLooped = true;
			}
			break;
		// Not a grab, so the caller plays its own air or landing clips.
		default:
			
			
			return false;
		}
		
		return true;
	}
	
	
	/// <summary>
	/// Returns 0 for any trick.
	/// </summary>
	float TimeInLastGrabTrickIntro(Skater.TrickType lastTrick)
	{
		return 0;
	}
	#endregion
	
#region run anims
	/// <summary>
	/// Before the rider is ready, WaitingIdle loops and iLocoLooped is kept false; once ready, the
	/// start transition plays and then holds.
	/// </summary>
	void StartRun()
	{
		if(skater.ready)
		{
			PlaySingleLocoThenLooped("WaitingIdle2Start", 0f, 1f);	
		}
		else
		{
			LoopAnim("WaitingIdle", 0f, 1f);
			skater.iLocoLooped = false;
		}
	}
	/// <summary>
	/// Brakes first, raising animFlag on frames where the brake call reports true, then plays the
	/// result clip, which Start set to ClampForever so its final pose holds. Silver, Bronze and
	/// Fail follow the same pattern.
	/// </summary>
	void GoldRun()
	{
		if (ThenPlayLoco("BrakeIdle", 0.15f, 1f))
		{
			skater.animFlag = true;
		}
		ThenPlayLocoLoop("SuccessGold", 0f, 1f);
	}
	void SilverRun()
	{
		if (ThenPlayLoco("BrakeIdle", 0.15f, 1f))
		{
			skater.animFlag = true;
		}
		ThenPlayLocoLoop("SuccessSilver", 0f, 1f);
	}
	void BronzeRun()
	{
		if (ThenPlayLoco("BrakeIdle", 0.15f, 1f))
		{
			skater.animFlag = true;
		}
		ThenPlayLocoLoop("SuccessBronze", 0f, 1f);	
	}
	void FailRun()
	{
		if (ThenPlayLoco("BrakeIdle", 0.15f, 1f))
		{
			skater.animFlag = true;
		}
		ThenPlayLocoLoop("Failure", 0f, 1f);	
	}
	
#endregion
}
