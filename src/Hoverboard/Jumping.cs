/*
 * Drives a skater's airborne movement: ground, grind and curb-pop jumps, quarter-pipe (vert)
 * launches, falling, landing, air control and grab selection. The Enter/Update/Exit methods are
 * state callbacks that read and write the sibling Skater's fields through the forwarding
 * properties, so the skater's locomotion state, timer and velocity are shared by every method
 * here. Launch paths call TrajectoryPrediction, DetermineTransfer or LookForDrop to fill landPos,
 * landNorm, landForward and transferTime. Later air and prelanding updates use those values to
 * steer velocity toward the predicted landing and to align the board. Awake must run before any
 * other member, because every property dereferences the cached skater.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Requires a Skater component on the same GameObject; Awake looks it up there.
/// </summary>
public class Jumping : MonoBehaviour {
	#region Local Vars - Inits
	/// <summary>
	/// Only two uses here: VertLaunchUpdate requires a value above 0.1 before a late jump release
	/// counts, and OllieUpdate zeroes it once the ollie passes minTime; nothing here increases it.
	/// </summary>
	internal float postCrouchTimer = 0f;
	internal bool trickAdded = false;
	public bool debug = false;
	public bool bDebugLines = false;
	/// <summary>
	/// Zeroed by Reset and again at the start of every OllieUpdate.
	/// </summary>
	internal float flipAngle = 0f;
	internal bool flipping = false;
	internal bool flippable = false;
	internal Vector3 preJumpVel = Vector3.zero;
	internal Vector3 addedJumpVel = Vector3.zero;
	/// <summary>
	/// Set by DetermineTransfer when a vert launch finds neither an acid drop nor a steep back
	/// landing; it then suppresses spins and flips in Turn and the landing pull in
	/// VertPrelandingUpdate. UpdateSenses clears it on every grounded frame.
	/// </summary>
	internal bool transferOut = false;

	/// <summary>
	/// True while velocity is being steered toward a landPos found by LookForDrop or
	/// DetermineTransfer; AcidDrop reads it every air update.
	/// </summary>
	internal bool acidDrop = false;
	/// <summary>
	/// Holds the acidDrop value from the grounded frame before it is cleared, so other code can
	/// still see that a drop just ended.
	/// </summary>
	internal bool acidDropLastFrame = false;
	internal bool transferAccident = false;
	internal bool vertAirBack = false;
	/// <summary>
	/// Predicted flight time for the current transfer, compared with timeInTransfer (seconds
	/// elapsed since the prediction) to get the time left when steering toward landPos.
	/// </summary>
	internal float transferTime = 0f;
	internal float timeInTransfer = 0f;
	/// <summary>
	/// Predicted touchdown point, surface normal and in-plane travel direction, written by
	/// TrajectoryPrediction, DetermineTransfer or LookForDrop and read by the alignment and
	/// steering code.
	/// </summary>
	internal Vector3 landPos;
	internal Vector3 landNorm;
	internal Vector3 landForward;
	internal float airTime = 0f;
	/// <summary>
	/// Cleared by most state entries here; no code in this class sets it to true.
	/// </summary>
	internal bool jumpLaunch = false;
	internal float postReleaseTimer = 0f;
	/// <summary>
	/// Marks a vert jump input taken on the lip; postVertReleaseTimer counts down the window in
	/// which extra trick releases are still latched.
	/// </summary>
	internal bool vertJumpLaunch = false;
	internal float postVertReleaseTimer = 0f;

	/// <summary>
	/// Direction of the extra launch offset: OllieUpdate moves the rider along it and
	/// TrajectoryPrediction adds it while predicting ollie states. VertLaunchUpdate also uses it to
	/// hold a velocity difference.
	/// </summary>
	internal Vector3 stateVector = Vector3.zero;

	Skater skater;

	/// <summary>
	/// Latched trick-direction releases. UpdateTrickReleases sets them and they stay set until
	/// FlushTrickInputs or JumpFromGrind clears them.
	/// </summary>
	internal bool bTrickReleasedUp = false;
	internal bool bTrickReleasedDown = false;
	internal bool bTrickReleasedLeft = false;
	internal bool bTrickReleasedRight = false;

	public float aerialDrag = 0.001f;
	public bool floatRampJumps = true;

	/// <summary>
	/// Returned unchanged by JumpThrustFromCrouchTime; vert launches add half of it.
	/// </summary>
	public float jumpLaunchSpeedY = 2.25f;
	public float vertJumpPreWindow = 0.3f;
	public float vertJumpTrickWindow = 0.2f;
	public float vertLaunchSpeed = 5f;
	/// <summary>
	/// Level1/Level100 pairs are blended as L1 + (L100 - L1) * sqrt(stat) / 10, so stat 0 gives L1,
	/// stat 100 gives L100 and stat 25 gives halfway (here 10 + 20 * 0.5 = 20).
	/// </summary>
	public float maxVertSpeedLevel1 = 10f;
	public float maxVertSpeedLevel100 = 30f;
	public float jumpThrustLevel1 = 1f;
	public float jumpThrustLevel100 = 4f;

	public float airTurnSpeed = 200f;
	public float ollieTurnSpeed = 400f;
	public float vertTurnSpeed = 180f;

	private Vector3 lastGroundPos;
	internal float ollieMinTime = 0.2f; // Time not accepting grabs and no flip
	internal float ollieMaxTime = 0.46f; // Max time allowed for trick of any kind
	public float shoveItMaxTime = 0.3f; // Max time for shove its windows
	/// <summary>
	/// Turn overwrites this with skater.stats.FlipSpeed() whenever stats exist, so the inspector
	/// value only matters without stats.
	/// </summary>
	public float flipRate = 180f;
	public float flipTrickCrouchTime = 0.2f;
	public float trickDebounceTime = 0.2f;
	public float maxLandingSpeedLevel1 = 15f;
	public float maxLandingSpeedLevel100 = 60f;

	/// <summary>
	/// How far ahead, in seconds of horizontal travel, LookForDrop places its first downward probe.
	/// </summary>
	public float acidDropPredictTime = 1f;

	public float spinMultiplierLevel1 = 0.8f;
	public float spinMultiplierLevel100 = 1.2f;

	/// <summary>
	/// Edge-trigger flags for the sideways air-control nudge: a nudge is applied once when the
	/// input starts and undone once when it stops.
	/// </summary>
	internal bool blowLeft = false;
	internal bool blowRight = false;
	internal float landingImpact = 0f;

	/// <summary>
	/// Reused for every Ollie analytics event and cleared before each fill, so no keys remain from
	/// an earlier jump.
	/// </summary>
	private Dictionary<string, string> jumpParams = new Dictionary<string, string>();

	/// <summary>
	/// Horizontal velocity saved at the start of a sideways nudge, restored with the current
	/// vertical speed when the nudge input is released.
	/// </summary>
	internal Vector3 unblownVel;

	/// <summary>
	/// Rays and hits reused by the probe methods to avoid new allocations; each raycast overwrites
	/// hit or hit1, so a value read after another probe is that probe's result.
	/// </summary>
	private Ray probeDown;
	private Ray probeParallel;
	private Ray probeAcross;
	private RaycastHit hit;
	private RaycastHit hit1;

	/// <summary>
	/// Layer mask passed to most raycasts in this class.
	/// </summary>
	private const int terrainMask = -16645;
	#endregion

	#region Editor Vars
	/// <summary>
	/// Extra length added to edge probes, and the depth below a hit surface that cross probes aim
	/// for.
	/// </summary>
	public float edgeDownSeek = 0.5f;
	/// <summary>
	/// Lower bound, as a fraction of the distance the current horizontal speed covers in the drop
	/// time, that LookForDrop accepts for the distance to the drop landing.
	/// </summary>
	public float acidDropVelModTolerance = 0.75f;
	#endregion

	#region Properties
	/// <summary>
	/// These properties forward to the skater's fields, so setting one here changes shared skater
	/// state at once rather than a local copy.
	/// </summary>
	Skater.TrickType trickType { get { return skater.trickType; } set { skater.trickType = value; } }
	Skater.TrickType lastTrick { get { return skater.lastTrick; } set { skater.lastTrick = value; } }
	Vector3 velocity { get { return skater.velocity; } set { skater.velocity = value; } }
	Quaternion idealRotation { get { return skater.idealRotation; } set { skater.idealRotation = value; } }
	bool turnLeft { get { return skater.turnLeft; } set { skater.turnLeft = value; } }
	bool turnRight { get { return skater.turnRight; } set { skater.turnRight = value; } }
	bool grindJump { get { return skater.grindJump; } set { skater.grindJump = value; } }
	SkateBoard board { get { return skater.board; } set { skater.board = value; } }
	Skater.Loco state { get { return skater.lState; } set { skater.lState = value; } }
	float timer { get { return skater.locoTimer; } set { skater.locoTimer = value; } }
	float minTime { get { return skater.locoMinTime; } set { skater.locoMinTime = value; } }
	float maxTime { get { return skater.locoMaxTime; } set { skater.locoMaxTime = value; } }
	float gravity { get { return skater.gravity; } set { skater.gravity = value; } }
	float originalGravity { get { return skater.originalGravity; } }
	float dT { get { return skater.dT; } set { skater.dT = value; } } // deltaTime
	bool iTrickUpReleased { get { return skater.iTrickUpReleased;} set { skater.iTrickUpReleased = value; } }
	bool iTrickDownReleased { get { return skater.iTrickDownReleased;} set { skater.iTrickDownReleased = value; } }
	bool iTrickLeftReleased { get { return skater.iTrickLeftReleased;} set { skater.iTrickLeftReleased = value; } }
	bool iTrickRightReleased { get { return skater.iTrickRightReleased;} set { skater.iTrickRightReleased = value; } }
	bool iJumpHeld { get { return skater.iJumpHeld; } set { skater.iJumpHeld = value; } }
	bool iTweakHeld { get { return skater.iTweakHeld; } set { skater.iTweakHeld = value; } }
	bool iJumpReleased {get { return skater.iJumpReleased;} set { skater.iJumpReleased = value;} }
	bool iSpinPressedThisState { get { return skater.iSpinHeldThisState; } set{ skater.iSpinHeldThisState = value; } }
	float facingSpeed { get { return skater.facingSpeed; } set { skater.facingSpeed = value; } }
	float pitchSpeed { get { return skater.pitchSpeed; } set { skater.pitchSpeed = value; } }
	float rollSpeed { get { return skater.rollSpeed; } set { skater.rollSpeed = value; } }
	#endregion
	
	#region State Events Collector
	/// <summary>
	/// Caches the Skater; every property and state method depends on it, so nothing here may run
	/// before Awake.
	/// </summary>
	void Awake () {
		skater = GetComponent<Skater>();
	}

	// Use this for initialization
	void Start () {
	}
	
	
	public void Reset()
	{
		
		flipAngle = 0;
		
	}
	
	/// <summary>
	/// Per-frame sensing. On the ground it runs the vert jump window and clears all transfer and
	/// grind-jump flags. In the air it flags a collision on whichever wheel pair leads the
	/// direction of travel.
	/// </summary>
	public void UpdateSenses()
	{
		if(skater.groundSnapping)
		{
			//jumplaunch timing stuff
			if(vertJumpLaunch)
			{
				if(postVertReleaseTimer > 0)
				{
					if(postVertReleaseTimer < vertJumpTrickWindow - .05f)
					{
						UpdateTrickReleases();
					}

					postVertReleaseTimer -= dT;
				}
				else
				{
					// The window ends at zero or below; both fields reset so the next lip approach
					// can open a new one.
					postVertReleaseTimer = 0;
					vertJumpLaunch = false;
				}
			}
			else if(iJumpReleased || (iTrickDownReleased))
			{

				// A jump or trick-down release only opens a vert window when approaching a lip
				// while moving upward; the trick is marked Ollie at once.
				if(skater.iLipApproach && skater.iUpward)
				{
					vertJumpLaunch = true;
					postVertReleaseTimer = vertJumpTrickWindow;
					trickType = Skater.TrickType.Ollie;
				}
			}

			transferOut = false;
			// Copy the flag before clearing it so acidDropLastFrame reflects the frame just before
			// landing.
			acidDropLastFrame = acidDrop;
			acidDrop = false;
			transferAccident = false;
			timeInTransfer = 0;
			vertAirBack = false;
			grindJump = false;

			skater.grinding.dismounted = false;
		}
		else
		{
			//see if we've hit the front wheels
			if(Vector3.Dot(velocity, skater.myTransform.forward) >= 0)
			{
				if(board.wheel[0].collidedThisFrame || 
	               board.wheel[1].collidedThisFrame)
				{
					skater.iFrontWheelCollide = true;
				}
			}
			else
			{
				if(board.wheel[2].collidedThisFrame || 
	               board.wheel[3].collidedThisFrame)
				{
					skater.iFrontWheelCollide = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Every jump impulse in this class goes through this method; vert launches add half of its
	/// result.
	/// </summary>
	public float JumpThrustFromCrouchTime() {
		return jumpLaunchSpeedY;
	}
	
	/// <summary>
	/// Clears flip and trick flags so nothing carries over from the previous air state.
	/// </summary>
	public void StateEnter() {
		flippable = false;
		flipping = false;
		trickAdded = false;
		jumpLaunch = false;
	}
	
	/// <summary>
	/// Ground jump. Sets the trick unless the skater came from ManualOutro, adds the upward impulse
	/// unless this is a grind jump, predicts the landing, then runs the common ollie setup. The
	/// grindJump test must come before OllieEnterCommon, which clears that flag.
	/// </summary>
	public void JumpFromGround(Skater.TrickType jump) {
		//prevent manual to ollie exploit
		if(skater.lastState != Skater.Loco.ManualOutro)
		{
			trickType = jump;
		}
		if(!grindJump)
			velocity += skater.myTransform.up * JumpThrustFromCrouchTime();
		
		stateVector = skater.myTransform.up;
		// The result is not checked; on success landPos, landNorm, landForward and transferTime
		// are refreshed, and on failure they keep their previous values.
		if(TrajectoryPrediction(true, Vector3.zero))
		{
		}

		OllieEnterCommon(false);
	}
	
	/// <summary>
	/// Grind jump. turnVect is the horizontal perpendicular to the rail: with grindVect along +z,
	/// Cross(up, z) gives +x. A left turn subtracts it, so a velocity of (0,0,10) becomes
	/// (-1,0,1)/sqrt(2) * 10, turned 45 degrees with its speed kept.
	/// </summary>
	public void JumpFromGrind(Skater.TrickType jump) {
		trickType = jump;
		
		Vector3 turnVect = Vector3.Cross(Vector3.up, skater.grinding.grindVect);
		
		if(turnLeft)
		{
			float velMag = velocity.magnitude;
			velocity = (velocity.normalized - turnVect).normalized * velMag;
		}
		if(turnRight)
		{
			float velMag = velocity.magnitude;
			velocity = (velocity.normalized + turnVect).normalized * velMag;
		}

		// stateVector is only reset on a fresh thrust; otherwise it keeps whatever value it last
		// had.
		if(!grindJump)
		{
			velocity += Vector3.up * JumpThrustFromCrouchTime();
			stateVector = Vector3.up;
		}

		// Clears all latched and raw trick releases so inputs from the grind do not start an air
		// trick.
		bTrickReleasedUp = false;
		bTrickReleasedDown = false;
		bTrickReleasedLeft = false;
		bTrickReleasedRight = false;
		iTrickDownReleased = false;
		iTrickUpReleased = false;
			
		if(TrajectoryPrediction(false, Vector3.zero))
		{
		}

		OllieEnterCommon(turnLeft || turnRight);
	}
	
	/// <summary>
	/// Shared ollie setup. Ends the grind-jump flag, records lastGroundPos (LookForDrop's fallback
	/// ground point) and reports an Ollie analytics event with the run name ("null" when no level
	/// is selected) and a bucketed speed.
	/// </summary>
	public void OllieEnterCommon(bool b) { //called with ollie enter
		grindJump = false;
		iTrickDownReleased = false;
		iTrickUpReleased = false;
		skater.interpBoardRot = true;
		if(debug)
			Util.DebugLog("jump with vel " + velocity + " timer " + postCrouchTimer + " norm " + board.GetGroundNormal());
		// Releases latched in the same frame as the jump are dropped so the jump press itself does
		// not trigger a trick.
		if(iJumpReleased) {
			FlushTrickInputs(); //clear tricks in frame of jump
		}
		
		lastGroundPos = skater.myTransform.position;
		
		jumpLaunch = false;
		
		jumpParams.Clear();
		if(MountainSelectPage.selectedLevelData == null) jumpParams.Add("Run", "null");
		else jumpParams.Add("Run", MountainSelectPage.selectedLevelData.name);
		jumpParams.Add("speed", Analytics.FiveBucketRange(velocity.magnitude, 70));
		Analytics.Event("Ollie", jumpParams);
		blowLeft = false;
		blowRight = false;
	}
	
	/// <summary>
	/// Trick values ordered before Ollie are reset to NumTricks, which DetermineGrab also uses as
	/// its no-trick value; later values survive into the next state. Gravity goes back to its
	/// original value.
	/// </summary>
	public void OllieExit() {
		if((int)trickType < (int)Skater.TrickType.Ollie)
			trickType = Skater.TrickType.NumTricks;
		gravity = skater.originalGravity;
		
		FlushTrickInputs();
		
		skater.stopIK = false;
	}
	
	public void OllieUpdate() {
		flipAngle = 0;
		
		// After minTime the board stops interpolating toward its ideal rotation and the crouch
		// timer is zeroed; a wheel collision stops interpolation early.
		if(timer > minTime) {
			skater.interpBoardRot = false;
			postCrouchTimer = 0;
		}
		if(skater.iWheelCollided) {
			skater.interpBoardRot = false;
		}

		if(timer > minTime) {
			if(state == Skater.Loco.Ollie || state == Skater.Loco.OllieFromGrind)
				DetermineGrab(Skater.TrickType.Ollie);
		}
		
		// Moves the rider so the total extra offset at time t is stateVector * sqrt(2t), by
		// removing the previous frame's offset and adding the current one. With t = 0.08 and dT =
		// 0.02 it moves sqrt(0.16) - sqrt(0.12), about 0.054, along stateVector.
		if(!grindJump && timer < maxTime)
		{
			float lastTime = timer - dT;
			//fixes frame rate bug(math bug)
			if(lastTime > 0)
			{
				skater.myTransform.position -= stateVector * Mathf.Sqrt(lastTime * 2);
			}
			skater.myTransform.position += stateVector * Mathf.Sqrt(timer * 2);
		}

		// noTurnInput is cleared only once both turn inputs are released.
		if(!skater.iLeft && !skater.iRight)
		{
			skater.noTurnInput = false;
		}

		// AcidDrop runs before air control so a sideways nudge starts from the steered velocity.
		AcidDrop();
		UpdateAirControl();
	}
	
	/// <summary>
	/// Curb pop. Adds the pop boost along up, then enforces at least 3 units of speed in the board
	/// plane while keeping vertical speed; a planar speed of 1.5 is doubled to 3. A planar speed of
	/// exactly zero stays zero.
	/// </summary>
	public void CurbPopEnter() {
		velocity += skater.myTransform.up * skater.riding.curbPopBoost;
		Vector3 v = Util.ProjectOntoPlane(velocity, skater.myTransform.up);
		if(v.magnitude < 3) {
			v = v.normalized * 3;
			v.y = velocity.y;
			velocity = v;
		}
		jumpLaunch = false;
		
		skater.onBackWheels = true;
	}
	
	public void CurbPopUpdate() {
		// Once timer passes maxTime, each call subtracts the pop boost plus gravity * maxTime
		// along up.
		if(timer > maxTime && !jumpLaunch) {
			velocity -= skater.myTransform.up * (skater.riding.curbPopBoost + gravity * maxTime);
		}
	}

	/// <summary>
	/// Blends the upward speed cap with airStat (10 at stat 0, 20 at stat 25, 30 at stat 100) and
	/// caps only the y component; downward and horizontal speed are untouched.
	/// </summary>
	public void CapVertByStat()
	{
		Vector3 v = velocity;
		float f = maxVertSpeedLevel1 + (maxVertSpeedLevel100-maxVertSpeedLevel1)*Mathf.Sqrt(SkaterRPG.airStat)/10;
		v.y = Mathf.Min(f, velocity.y);
		velocity = v; 
	}

	/// <summary>
	/// Faces the board along its velocity before the fall, with a slow lerp speed of 2, then
	/// restricts velocity to the plane of the ramp face.
	/// </summary>
	public void VertPreFallEnter() {
		idealRotation = Quaternion.LookRotation(velocity, board.myTransform.up);
		skater.idealRotLerpSpeed = 2;

		ConvertVelocityToVertical();

	}

	/// <summary>
	/// Lip launch. Adds half the jump impulse if the vert window is still open, restricts velocity
	/// to the ramp plane, caps upward speed by stat, then raises it to at least vertLaunchSpeed.
	/// The floor is applied after the cap, so it wins if set higher. DetermineTransfer then chooses
	/// the landing.
	/// </summary>
	public void VertLaunch(){
		skater.animFlag = false;
		jumpLaunch = false;

		if(vertJumpLaunch && postVertReleaseTimer > 0)
		{
			velocity += skater.myTransform.up * JumpThrustFromCrouchTime()/2;
			if(debug)
				Util.DebugLog("VERT JUMP START Launch " + trickType);
		}
		else if(debug)
			Util.DebugLog("VERT Launch no jump " + vertJumpLaunch + " timer " + postVertReleaseTimer);
		
		ConvertVelocityToVertical();

		CapVertByStat();
		Vector3 v = velocity;
		v.y = Mathf.Max(vertLaunchSpeed, velocity.y);
		velocity = v;

		if(debug)
			Util.DebugLog("VERT Launch pretransfer " + velocity);
		DetermineTransfer();
		
		if(transferOut)
		{
			if(debug)
				Util.DebugLog("VERT Launch transfer out " + velocity + " normY " + landNorm.y);
		}
		else
		{
			if(debug)
				Util.DebugLog("VERT Launch ! transfer out " + velocity);
		}
	}
	
	/// <summary>
	/// Three cases: inside an open window, latch releases after the first 0.05 s and count down.
	/// With no window, a jump or trick-down release (after 0.1 s of postCrouchTimer) starts a late
	/// vert jump. Otherwise the grab input is read.
	/// </summary>
	public void VertLaunchUpdate() {
		//allow double key release longer in vert jump - pre release both keys and then release second key to trigger
		if(vertJumpLaunch && postVertReleaseTimer > 0) {
			if(postVertReleaseTimer < vertJumpTrickWindow - .05f)
			{
				UpdateTrickReleases();
			}
			
			postVertReleaseTimer -= dT;
		}
		else
		{
			if((iJumpReleased || iTrickDownReleased) && postCrouchTimer > .1f)
			{
				vertJumpLaunch = true;
				FlushTrickInputs();
				if(debug)
					Util.DebugLog("temp - Jump released in vert launch");
				postVertReleaseTimer = vertJumpTrickWindow;

				velocity += skater.myTransform.up * JumpThrustFromCrouchTime() / 2;

				CapVertByStat();

				DetermineTransfer();
				if(transferOut) {
					if(debug)
						Util.DebugLog("temp - Jump released in vert launch - transfer out");
					// The prediction starts 0.1 along the ground normal so the first segment does
					// not start inside the ramp.
					if(TrajectoryPrediction(false, board.groundNormal * .1f)) {
						
					}
				}
				else
				{
					if(debug)
						Util.DebugLog("temp - Jump released in vert launch - ! transfer out");
					// stateVector holds the velocity before minus after ConvertVelocityToVertical;
					// if iLeftUp is false no conversion runs and it ends as zero.
					stateVector = velocity;
					if(skater.iLeftUp)
						ConvertVelocityToVertical();			
					stateVector -= velocity;
				}


				trickType = Skater.TrickType.Ollie;
			}
			else {
				
				DetermineGrab(trickType);
			}
		}
		// Counts elapsed transfer time every call, whichever branch ran.
		timeInTransfer += dT;
	}
	
	public void VertLaunchExit() {
	}
	
	/// <summary>
	/// Runs its setup only when entering straight from VertLaunch. A transferTime of 0.1 or less is
	/// replaced by 1.1 so the pull toward landPos does not divide by a tiny time.
	/// </summary>
	public void VertAirEnter() {
		jumpLaunch = false;
		if(skater.lastFrameLstate == Skater.Loco.VertLaunch) {
			blowLeft = false;
			blowRight = false;

			if(transferTime <= .1f)
			{
				transferTime = 1.1f;
			}

			if(transferAccident) {
			}
			else if(transferOut)
			{
				if(debug)
				{
					Util.DebugLog("TEMP - vert air enter transferout add vel " + velocity);
				}
			}
			else {
 				if(debug)
 				{
 					Util.DebugLog("TEMP - vert air enter !transferout suck to landpotin " + velocity);
				}
				// Horizontal velocity is set to cover the offset to landPos in transferTime while
				// vertical speed is kept: 4 m away with transferTime 2 gives 2 m/s. The 0.1 floor
				// guards against division by zero.
				Vector3 targetVel = landPos - skater.myTransform.position;
				targetVel /= Mathf.Max(.1f, transferTime);
				targetVel.y = velocity.y;
				velocity = targetVel;
				
				stateVector = velocity;
			}
			skater.interpBoardRot = true;
		}
	}
	
	public void VertAirUpdate() {
		// The result only decides whether IK is re-enabled; a grab keeps the current IK setting.
		if(skater.GrabTrick(trickType)) {
			
		}
		else
		{
			skater.stopIK = false;
		}
		// NumTricks is the fallback, so with no grab input the trick is cleared.
		DetermineGrab(Skater.TrickType.NumTricks);
		
		if(debug)
			Util.DrawCross(landPos, Color.blue);
		
		// After 0.2 s of a launch from the lip the board stops interpolating its rotation.
		if(timer > .2f && skater.lastState == Skater.Loco.VertLaunch)
		{
			skater.interpBoardRot = false;
		}
		if(skater.iWheelCollided)
		{
			skater.stopIK = false;
		}
		
		//Sets the ideal rot of the board while not spinning/flipping in the air
		if(!skater.iSpinHeldThisState && !skater.iFlipPressedThisState)
		{
			skater.idealRotation = Quaternion.LookRotation(velocity, landNorm);
		}
		
		AcidDrop();
		UpdateAirControl();
	}
	
	public void VertAirExit() {
		// The trick is kept when passing into Falling or VertSwitchFeet, so a grab can continue
		// across those states.
		if(state != Skater.Loco.Falling && state != Skater.Loco.VertSwitchFeet)
			trickType = Skater.TrickType.NumTricks;
		FlushTrickInputs();
	}
	
	/// <summary>
	/// Aligns to the predicted landing surface and speeds up the rotation lerp for touchdown.
	/// </summary>
	public void VertPrelandingEnter() {
		AlignWithPredicted();
		skater.idealRotLerpSpeed = 5;
	}
	
	public void VertPrelandingUpdate() {
		if(!transferOut){
			// Only on the way down. The horizontal direction to landPos is normalized before
			// dividing, so horizontal speed becomes 1 / time left: 0.5 s left gives 2 m/s whatever
			// the distance, capped at 10 m/s by the 0.1 floor.
			if(velocity.y <= 0) {
				Vector3 targetVel = landPos - skater.myTransform.position;
				targetVel.y = 0;
				targetVel.Normalize();
				targetVel /= Mathf.Max(.1f, transferTime - timeInTransfer);
				Vector3 v = velocity;
				v.x = targetVel.x;
				v.z = targetVel.z;
				velocity = v;
				if(debug)
					Util.DebugLog("temp move to land pos " + landPos + " me " + transform.position + " vel " + v + " time " + (transferTime - timeInTransfer));
			}
		}
		AcidDrop();
	}
	
	public void VertPrelandingExit() {
		// Quarter-pipe boost blended by airStat, then velocity is scaled by 1 + multiplier; a
		// multiplier of 0.2 turns 10 m/s into 12 m/s.
		float multiplier = skater.riding.quarterPipeBoostLevel1 + (skater.riding.quarterPipeBoostLevel100-skater.riding.quarterPipeBoostLevel1)*Mathf.Sqrt(SkaterRPG.airStat)/10;
		velocity *= 1+multiplier;
		trickType = Skater.TrickType.NumTricks;
		FlushTrickInputs();
	}
	
	public void FallEnter() {
		// Counts the open vert window down once more on entry.
		if(vertJumpLaunch && postVertReleaseTimer > 0) {
			postVertReleaseTimer -= dT;
		}
		
		// Predicts the landing only when the previous state was not airborne; air-to-air changes
		// keep the existing prediction.
		if(!skater.AirState(skater.lastState))
		{
			blowLeft = false;
			blowRight = false;
			
			if(TrajectoryPrediction(false, Vector3.zero)) {
			}
		}
		jumpLaunch = false;
	}

	public void FallingUpdate() {
		if(debug)
			Util.DrawCross(landPos, Color.blue);
		
		// Grabs are read once past minTime, or at any time when killGrinding is false.
		if(minTime < timer || !skater.killGrinding){
			DetermineGrab(skater.trickType);
		}
		
		// Rising during an acid drop without iLeftUp cancels the drop and faces along horizontal
		// velocity; the zero check avoids LookRotation on a zero vector when moving straight up.
		if(velocity.y > 0 && acidDrop && !skater.iLeftUp) {
			acidDrop = false;
			Vector3 v = velocity;
			v.y = 0;
			if(v != Vector3.zero) {
				idealRotation = Quaternion.LookRotation(v, Vector3.up);
			}
		}

		AcidDrop();
		
		if(skater.iWheelCollided)
		{
			skater.stopIK = false;
		}
		
		UpdateAirControl();
	}
	
	public void FallingExit() {
		// The trick is kept only when going on to VertAir.
		if(state != Skater.Loco.VertAir)
			trickType = Skater.TrickType.NumTricks;
		FlushTrickInputs();
	}
	
	/// <summary>
	/// landingImpact is the speed into the ground and the normal component is removed: velocity
	/// (0,-5,3) on flat ground gives impact 5 and leaves (0,0,3). Trick values at or after Ollie
	/// are cleared.
	/// </summary>
	public void Landing(){
		landingImpact = Vector3.Dot(velocity, -board.GetGroundNormal());
		velocity = Util.ProjectOntoPlane(velocity, board.GetGroundNormal());
		
		
		
		if(debug)
			Util.DebugLog("Landing vel " + velocity + " boardNorm " + board.GetGroundNormal() + " state " + state);
		if((int)trickType >= (int)Skater.TrickType.Ollie)
			trickType = Skater.TrickType.NumTricks;
	}
	
	/// <summary>
	/// Acts only on the frame after an air state; it records the impact the same way as Landing but
	/// keeps half of the planar velocity.
	/// </summary>
	public void BadLanding(){
		if(skater.AirState(skater.lastFrameLstate))
		{
			landingImpact = Vector3.Dot(velocity, -board.GetGroundNormal());
			Vector3 tempVelocity = velocity;
			velocity = Util.ProjectOntoPlane(velocity, board.GetGroundNormal())/2;
			
			if(debug)
				Util.DebugLog("Landing vel " + velocity + " last " + tempVelocity + " boardNorm " + board.GetGroundNormal() + " state " + state + " impact "  + landingImpact);
			if((int)trickType >= (int)Skater.TrickType.Ollie)
				trickType = Skater.TrickType.NumTricks;
		}
	}
	
	public void PrelandingEnter() {
		// Zeroes the averaged stick velocities so input from the air does not carry into the
		// landing.
		skater.input.velLeftAvg = skater.input.velRightAvg = Vector2.zero;

		if(TrajectoryPrediction(false, Vector3.zero))
		{
			if(!AlignWithPredicted())
				Util.DebugLog("preland could not align with predicted landing normal");
		}
	}
	
	public void PrelandingUpdate() {
		
	}
	#endregion

	#region Transition Helper Functions
	/// <summary>
	/// Predicts the landing by stepping a ballistic path in 0.1 s steps for up to 20 s (200
	/// segments), raycasting each segment. velocity itself is not changed. In ollie states the
	/// launch offset is added while t &lt; ollieMaxTime. Returns false on a NoRide hit, leaving the
	/// landing fields untouched, and also when nothing is hit.
	/// </summary>
	public bool TrajectoryPrediction(bool notVelBased, Vector3 offset) {
		bool accel = false;
		if(skater.OllieState(state))
		{
			accel = true;
		}
		Vector3 curVel = velocity;
		// Starts 0.1 above the current ground so the first ray does not begin inside it.
		Vector3 x0 = skater.myTransform.position + offset + board.GetGroundNormal() * .1f;
		Vector3 x = x0;
		float t = 0;
		float dt = .1f;
		bool first = true;
		while(t < 20) {
			if(accel && t < ollieMaxTime) {
				x += stateVector * 2 * dt;
			}
			x += curVel * dt;
			if(debug)
				Debug.DrawLine(x0, x);
			RaycastHit hit;
			if(Physics.Raycast(x0, (x - x0).normalized, out hit, (x - x0).magnitude, terrainMask)) {
				if(TagComponent.IsNoRide(hit.collider.gameObject))
					return false;
				
				if(debug)
					Debug.DrawLine(x0, x, Color.red);
				// On a hit the landing point, normal and time are recorded; t is the start of the
				// hitting segment, so a hit on the third segment gives transferTime 0.2.
				landPos = hit.point;
				landNorm = hit.normal;
				
				Vector3 projVelocity = Util.ProjectOntoPlane(curVel, landNorm);
				// Below 0.5 of speed along the surface the travel direction is unstable, so the
				// skater's projected facing is used instead.
				if(projVelocity.magnitude > 0.5f) {
					landForward = projVelocity.normalized;
				}
				else {
					landForward = Util.ProjectOntoPlane(skater.myTransform.forward, landNorm);
				}
				
				airTime = t;
				timeInTransfer = 0;
				transferTime = t;
				// A hit on the very first segment means the path starts inside a surface, so the
				// board's own ground normal is kept as landNorm.
				if(first) {
					landNorm = board.GetGroundNormal();
					if(debug)
						Util.DebugLog("temp trajectory first segment in wall " + hit.collider.name);
				}
				
				return true;
			}
			t += dt;
			curVel += gravity * dt * Vector3.up;
			x0 = x;
			first = false;
		}
		Util.DebugLog("Trajectory fail " + airTime);
		return false;
	}
	
	/// <summary>
	/// Builds a landing rotation from landNorm and landForward and sets it as idealRotation.
	/// Returns false only during a grind jump, where nothing is changed.
	/// </summary>
	public bool AlignWithPredicted() {
		if(!grindJump) {
			Vector3 heading = Util.ProjectOntoPlane(skater.myTransform.forward, landNorm).normalized;
			Vector3 projVelocity = landForward;
			// If the skater faces against the travel direction, the landing forward is flipped so
			// the board keeps its current heading.
			if(Vector3.Dot(heading, landForward) < 0) {
				projVelocity *= -1;
			}
			// Two cross products rebuild a forward that lies exactly in the landing plane and is
			// perpendicular to landNorm, whatever small error landForward has.
			Vector3 side = Vector3.Cross(landNorm, projVelocity);
			Vector3 forward = Vector3.Cross(side, landNorm);
			Quaternion newRot = Quaternion.LookRotation(forward, landNorm);
			
			float angle = 0f;
			
			
			if(angle < 0) {
				acidDrop = true;
				transferAccident = false;
				transferOut = false;
				idealRotation = Quaternion.LookRotation(skater.myTransform.forward, Vector3.up);
				if(debug) {
					Util.DebugLog("AlignWithPredicted ideal Rot set " + idealRotation.eulerAngles + " newRot " + newRot.eulerAngles + " landNorm " + landNorm.y);
				}
				if(debug) {
					Util.DebugLog("AlignWithPredicted Failed! ideal Rot set " + idealRotation.eulerAngles + " newRot " + newRot.eulerAngles + " landNorm " + landNorm.y);
				}
			}
			else {
				if(debug) {
					Util.DebugLog("AlignWithPredicted ideal Rot set " + idealRotation.eulerAngles + " newRot " + newRot.eulerAngles + " landNorm " + landNorm.y);
				}
				idealRotation = newRot;
				skater.idealRotLerpSpeed = 5;
			}
			return true;
		}
		return false;
	}
	#endregion
	
	/// <summary>
	/// Maps a control slot to a trick. With no trick items, a fixed table covers only the single
	/// and tweaked slots, and every double slot gives NumTricks. With items, the first item whose
	/// slot matches wins, and NumTricks means no match.
	/// </summary>
	internal Skater.TrickType TrickInInventory(TrickSlot controlSlot)
	{
		//For our levels
		if(PersistentData.instance.theTrickItems == null)
		{
			switch(controlSlot)
			{
			case TrickSlot.L3:
				return Skater.TrickType.GrabNose;
			case TrickSlot.L2:
				return Skater.TrickType.GrabMelon;
			case TrickSlot.L1:
				return Skater.TrickType.GrabMute;
			case TrickSlot.R3:
				return Skater.TrickType.GrabNuclear;
			case TrickSlot.R2:
				return Skater.TrickType.GrabFS;
			case TrickSlot.R1:
				return Skater.TrickType.GrabTail;

			case TrickSlot.L3_Tweaked:
				return Skater.TrickType.GrabNoseTweaked;
			case TrickSlot.L2_Tweaked:
				return Skater.TrickType.GrabMelonTweaked;
			case TrickSlot.L1_Tweaked:
				return Skater.TrickType.GrabMuteTweaked;
			case TrickSlot.R3_Tweaked:
				return Skater.TrickType.GrabNuclearTweaked;
			case TrickSlot.R2_Tweaked:
				return Skater.TrickType.GrabFSTweaked;
			case TrickSlot.R1_Tweaked:
				return Skater.TrickType.GrabTailTweaked;
			default:
				return Skater.TrickType.NumTricks;
			}
		}
		else
		{
			for(int i = 0; i < PersistentData.instance.theTrickItems.Length; i++) 
			{
				if(PersistentData.instance.theTrickItems[i].trick.trickSlot == controlSlot) 
				{
					return PersistentData.instance.theTrickItems[i].trick.trickType;
				}
			}
		}
		return Skater.TrickType.NumTricks;
	}
	
	//Sets the trickType var
	public void DetermineGrab(Skater.TrickType t)
	{

		// Runs only in the Goals game state; in any other state trickType is left unchanged.
		// iGrab1..3 map to L3, L2, L1 and iGrab4..6 to R3, R2, R1.
		if(PersistentData.gameState == GameState.Goals)
		{
			Skater.TrickType temp = Skater.TrickType.NumTricks;
			
			
			
			// Tiers are tried from most to least specific: tweaked doubles, doubles, tweaked
			// singles, singles. A lower tier runs only when the higher one gave NumTricks, so
			// iGrab2 + iGrab6 + tweak with no Double_L2_R1_Tweaked in inventory falls to
			// Double_L2_R1.
			if(skater.iGrab1 && skater.iGrab4 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.Double_L3_R3_Tweaked);
			}
			else if(skater.iGrab1 && skater.iGrab5 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.Double_L3_R2_Tweaked);
				
			}
			else if(skater.iGrab1 && skater.iGrab6 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.Double_L3_R1_Tweaked);
				
			}
			else if(skater.iGrab2 && skater.iGrab4 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.Double_L2_R3_Tweaked);
				
			}
			else if(skater.iGrab2 && skater.iGrab5 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.Double_L2_R2_Tweaked);
				
			}
			else if(skater.iGrab2 && skater.iGrab6 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.Double_L2_R1_Tweaked);
				
			}
			else if(skater.iGrab3 && skater.iGrab4 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.Double_L1_R3_Tweaked);
				
			}
			else if(skater.iGrab3 && skater.iGrab5 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.Double_L1_R2_Tweaked);
			}
			else if(skater.iGrab3 && skater.iGrab6 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.Double_L1_R1_Tweaked);
				
			}
			
			if(temp != Skater.TrickType.NumTricks)
			{
				trickType = temp;
				
				return;
			}
			
			if(skater.iGrab1 && skater.iGrab4)
			{
				temp = TrickInInventory(TrickSlot.Double_L3_R3);
			}
			else if(skater.iGrab1 && skater.iGrab5)
			{
				temp = TrickInInventory(TrickSlot.Double_L3_R2);
				
			}
			else if(skater.iGrab1 && skater.iGrab6)
			{
				temp = TrickInInventory(TrickSlot.Double_L3_R1);
				
			}
			else if(skater.iGrab2 && skater.iGrab4)
			{
				temp = TrickInInventory(TrickSlot.Double_L2_R3);
				
			}
			else if(skater.iGrab2 && skater.iGrab5)
			{
				temp = TrickInInventory(TrickSlot.Double_L2_R2);
				
			}
			else if(skater.iGrab2 && skater.iGrab6)
			{
				temp = TrickInInventory(TrickSlot.Double_L2_R1);
				
			}
			else if(skater.iGrab3 && skater.iGrab4)
			{
				temp = TrickInInventory(TrickSlot.Double_L1_R3);
				
			}
			else if(skater.iGrab3 && skater.iGrab5)
			{
				temp = TrickInInventory(TrickSlot.Double_L1_R2);
			}
			else if(skater.iGrab3 && skater.iGrab6)
			{
				temp = TrickInInventory(TrickSlot.Double_L1_R1);
				
			}
			
			if(temp != Skater.TrickType.NumTricks)
			{
				trickType = temp;
				
				return;
			}
			
			if(skater.iGrab1 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.L3_Tweaked);
			}
			else if(skater.iGrab2 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.L2_Tweaked);
				
			}
			else if(skater.iGrab3 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.L1_Tweaked);
				
			}
			else if(skater.iGrab4 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.R3_Tweaked);
				
			}
			else if(skater.iGrab5 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.R2_Tweaked);
				
			}
			else if(skater.iGrab6 && iTweakHeld)
			{
				temp = TrickInInventory(TrickSlot.R1_Tweaked);
			}
			
			if(temp != Skater.TrickType.NumTricks)
			{
				trickType = temp;
				
				return;
			}
			
			if(skater.iGrab1)
			{
				temp = TrickInInventory(TrickSlot.L3);
			}
			else if(skater.iGrab2)
			{
				temp = TrickInInventory(TrickSlot.L2);
				
			}
			else if(skater.iGrab3)
			{
				temp = TrickInInventory(TrickSlot.L1);
				
			}
			else if(skater.iGrab4)
			{
				temp = TrickInInventory(TrickSlot.R3);
				
			}
			else if(skater.iGrab5)
			{
				temp = TrickInInventory(TrickSlot.R2);
				
			}
			else if(skater.iGrab6)
			{
				temp = TrickInInventory(TrickSlot.R1);
			}
			
			if(temp != Skater.TrickType.NumTricks)
			{
				trickType = temp;
				
				return;
			}
			// With no grab input, a passed value from Ollie up to (not including) Task0 clears the
			// trick; any other value is stored as given.
			if(t >= Skater.TrickType.Ollie && t < Skater.TrickType.Task0) {
				trickType = Skater.TrickType.NumTricks;
			}
			else {
				trickType = t;
			}
		}
	}
	
	/// <summary>
	/// Sets the air spin, flip and roll rates. Stats, when present, supply the spin and flip
	/// speeds; otherwise facingSpeed is scaled by the spin-stat multiplier. Pitch and roll start at
	/// zero each call.
	/// </summary>
	public void Turn() {
		if(skater.stats != null)
		{
			facingSpeed = skater.stats.SpinSpeed();
			flipRate = skater.stats.FlipSpeed();
		}
		else
		{
			facingSpeed *= (spinMultiplierLevel1 + (spinMultiplierLevel100-spinMultiplierLevel1)*Mathf.Sqrt(SkaterRPG.spinStat)/10);

		}
		skater.riding.turnCommitment = skater.idealTurn;
		
		pitchSpeed = 0f;
		rollSpeed = 0f;
		// During an acid drop or transfer out, facingSpeed is left at its stat value and pitch and
		// roll stay zero.
		if(!acidDrop && !transferOut) {
			if (skater.grinding.dismounted) {
				facingSpeed = 0;
			}
			else if (state != Skater.Loco.Prelanding) {	
				// Spin is scaled by the turn input; flipForward or flipBack and aerialForward or
				// aerialBack set pitch and roll to plus or minus flipRate.
				facingSpeed *= skater.idealTurn;
				
				if(skater.flipForward){
					pitchSpeed = flipRate;
				}
				else if(skater.flipBack){
					pitchSpeed = -flipRate;
				}
				
				if(skater.aerialForward){
					rollSpeed = flipRate;
				}
				else if(skater.aerialBack){
					rollSpeed = -flipRate;
				}
			}
			else {
				facingSpeed = 0;
			}
			
		}
	}

	/// <summary>
	/// Sideways air nudging from device tilt or the A/D keys. It runs only with a camera whose
	/// bigAirScale is 0, and not when both landLeft and landRight are set.
	/// </summary>
	void UpdateAirControl() {

		if(skater.cam != null && skater.cam.bigAirScale == 0)
		{
			if(skater.landLeft && skater.landRight)
				return;
			// The nudge axis is horizontal and perpendicular to travel: moving along +z gives
			// (-1,0,0), so a right nudge pushes toward +x. When travel is nearly vertical,
			// landForward supplies the direction.
			Vector3 rotAxis = Vector3.Cross(velocity.normalized, Vector3.up);
			if(rotAxis.magnitude < .1f)
			{
				rotAxis = Vector3.Cross(landForward, Vector3.up);
			}
			rotAxis.Normalize();
			
			bool shouldBlowRight = false;
			bool shouldBlowLeft = false;
			// Tilt beyond 0.3 either way on the accelerometer's y axis counts as a right or left
			// input; keys give the same result.
			if(Input.acceleration.y < -.3f)
			{
				shouldBlowRight = true;
			}
			else if(Input.acceleration.y > .3f)
			{
				shouldBlowLeft = true;
			}
			
			if(shouldBlowRight || Input.GetKey(KeyCode.D)) {
				// On the first frame of a right input, a sideways push proportional to horizontal
				// speed is added and the speed is restored, so only direction changes: speed 10
				// with boost 0.5 turns about 26.6 degrees. The landing is then re-predicted.
				if(!blowRight) {
					blowRight = true;
					
					
					unblownVel = velocity;
					unblownVel.y = 0;
					
					float height = velocity.y;
					Vector3 horVelocity = unblownVel;
					float magnitude = horVelocity.magnitude;
					
					if (skater.speed < 100f)
					{
						horVelocity += Util.ProjectOntoPlane(-rotAxis, Vector3.up) * skater.stats.GetAirControlVelBoost() * horVelocity.magnitude;
						horVelocity = horVelocity.normalized * magnitude;
						velocity = horVelocity + height * Vector3.up;
						TrajectoryPrediction(false, Vector3.zero);
					}
				}
			}
			else {
				// When the input ends, the saved horizontal velocity is restored under the current
				// vertical speed and the landing is re-predicted.
				if(blowRight) {
					blowRight = false;
					float height = velocity.y;
					velocity = unblownVel + height * Vector3.up; //unblownVel should already be horizontal
					
					TrajectoryPrediction(false, Vector3.zero);			}
			}
			
			if(shouldBlowLeft || Input.GetKey(KeyCode.A)) {
				// Same as the right nudge with the axis reversed; here the landing is re-predicted
				// even when the speed gate skips the nudge.
				if(!blowLeft) {
					blowLeft = true;
					
					unblownVel = velocity;
					unblownVel.y = 0;

					float height = velocity.y;
					Vector3 horVelocity = unblownVel;
					float magnitude = horVelocity.magnitude;
					
					if (skater.speed < 100f)
					{
						horVelocity += Util.ProjectOntoPlane(rotAxis, Vector3.up) * skater.stats.GetAirControlVelBoost() * horVelocity.magnitude;
						horVelocity = horVelocity.normalized * magnitude;
						velocity = horVelocity + height * Vector3.up;
						
					}

					TrajectoryPrediction(false, Vector3.zero);			}
			}
			else {
				if(blowLeft) {
					blowLeft = false;

					float height = velocity.y;
					velocity = unblownVel + height * Vector3.up; //unblownVel should already be horizontal
					
					TrajectoryPrediction(false, Vector3.zero);			}
			}
		}
	}


	/// <summary>
	/// Copies this frame's release inputs into the latched flags; a latched flag stays true until
	/// FlushTrickInputs, so releases from different frames combine.
	/// </summary>
	public void UpdateTrickReleases()
	{

		if(iTrickLeftReleased)
			bTrickReleasedLeft = true;
		if(iTrickRightReleased)
			bTrickReleasedRight = true;
		if(iTrickDownReleased)
			bTrickReleasedDown = true;
		if(iTrickUpReleased)
			bTrickReleasedUp = true;

		if(debug)
		{
			if(bTrickReleasedLeft || bTrickReleasedRight || bTrickReleasedDown || bTrickReleasedUp)
				Util.DebugLog("UpdateTrickReleases timer " + timer + " " + bTrickReleasedDown + " " + bTrickReleasedLeft + " " + bTrickReleasedUp + " " + bTrickReleasedRight + " state " + state);
		}
	}

	public void FlushTrickInputs()
	{
		bTrickReleasedUp = false;
		bTrickReleasedDown = false;
		bTrickReleasedLeft = false;
		bTrickReleasedRight = false;
	}

	/// <summary>
	/// Advances the transfer clock on every call, then steers an active acid drop toward landPos.
	/// </summary>
	private void AcidDrop() {
		timeInTransfer += dT;
		if(acidDrop){
			Vector3 targetVel = landPos - skater.myTransform.position;
			targetVel.y = 0;
			
			// While landPos is still ahead, horizontal velocity is set to cover the offset in the
			// remaining time with 10% extra: 3 m with 1.5 s left gives 2.2 m/s.
			if(Vector3.Dot(targetVel, velocity) >= 0)
			{
				float topY = Mathf.Max(.1f, transferTime - timeInTransfer);
				targetVel *= 1.1f / topY;
				
				Vector3 v = velocity;
				v.x = targetVel.x;
				v.z = targetVel.z;
				velocity = v;
			}
			else
			{
				// Once landPos is behind, horizontal speed is halved and that halved speed is also
				// taken off vertical speed: (4,2,0) becomes (2,0,0).
				Vector3 v = velocity / 2;
				v.y = 0;
				v.y = velocity.y - v.magnitude;
				
				velocity = v;
			}
		}
		else if(skater.iLeftUp && !acidDrop && !skater.iVert) {
		}
	}
	
	/// <summary>
	/// Averages the front wheels' ground normals and flattens the result to a horizontal vector
	/// facing out from the ramp. It nudges the rider 0.01 along that vector, then projects velocity
	/// against it so the launch keeps only motion along the ramp face. velNorm is refreshed to
	/// match.
	/// </summary>
	private void ConvertVelocityToVertical() {
		Vector3 targetVel = velocity;
		Vector3 normVect = (board.wheel[0].groundNorm + board.wheel[1].groundNorm)/2;
		normVect.y = 0;
		normVect.Normalize();

		skater.myTransform.position += .01f*normVect;

		targetVel = Util.ProjectOntoPlane(velocity, normVect);
		
		
		float magnitude = targetVel.magnitude;

		velocity = targetVel.normalized * magnitude;
		skater.velNorm = velocity.normalized;
	}
	
	/// <summary>
	/// Chooses the landing for a lip launch: an acid drop over a far edge, a landing back on a
	/// steep surface, or a plain transfer out.
	/// </summary>
	private void DetermineTransfer()
	{
		transferOut = false;
		acidDrop = false;
		
		// With originalGravity negative, a rising launch gets a positive apex time: vy 10 and
		// gravity -20 give 0.5 s and an apex 2.5 above the launch point plus half a second of
		// horizontal travel.
		float timeToApex = -velocity.y / originalGravity;
		
		//x0 + v0t + .5at^2
		Vector3 apex = timeToApex * velocity + .5f * timeToApex * timeToApex * originalGravity * Vector3.up;
		
		Vector3 apexPosition = skater.myTransform.position + apex;
		
		if(debug)
			Util.DrawCross(apexPosition, Color.cyan);
		
		// Acid-drop branch, only with iLeftUp during a vert jump. If no far edge is found acidDrop
		// is cleared and control falls through to transfer out, without trying the back-landing
		// test.
		if(skater.iLeftUp && vertJumpLaunch)
		{
			Util.DebugLog("should never see this in snowboarding");
			acidDrop = true;

			Vector3 side = Vector3.Cross(board.GetGroundNormal(), skater.velNorm);
			Vector3 heading = -Vector3.Cross(skater.velNorm, side);
			heading *= -1;
			heading.y = 0;
			heading.Normalize();
			if(debug)
				Util.DebugLog("Transfer Over apex " + apexPosition + " vel " + velocity);

			//vert jump acid drop
			if(DetectFarEdge2(skater.myTransform.position, apexPosition, out landPos, out landNorm))
			{
				// Flight time is rise time plus fall time from apex height to the edge: with apex
				// 2.5 above landPos and gravity -20, sqrt(5/20) = 0.5, so 1.0 s in total.
				transferTime = timeToApex + Mathf.Sqrt(2 * (apexPosition.y - landPos.y) / -originalGravity);
				
				timeInTransfer = 0;
				// Moves landPos back by half the board length, horizontally along the board's up,
				// so the board lands fully on the surface.
				landPos -= board.boxSize.z/2 * Util.ProjectOntoPlane(skater.myTransform.up, Vector3.up);

				
				// landForward takes travel direction with its vertical part reversed, then two
				// cross products flatten it into the landing plane.
				landForward = skater.velNorm;
				landForward.y *= -1;
				
				
				Vector3 outtaMyLane = Vector3.Cross(landNorm, landForward);
				landForward = Vector3.Cross(outtaMyLane, landNorm);

				if(debug)
				{
					Util.DrawCross(landPos, Color.blue);
				}
				return;
			}
			if(debug)
				Util.DebugLog("timeToApex " + timeToApex);
			acidDrop = false;
			
		}
		else if(TrajectoryPrediction(false, board.groundNormal * .1f) && landNorm.y < .86f){
			vertAirBack = true;
			landPos += board.boxSize.z/2 * Util.ProjectOntoPlane(skater.myTransform.up, Vector3.up);

			
			return;
		}
		
		//This is all for falling now....
		vertAirBack = false;
		transferOut = true;
		// With no landing found, the flight is treated as symmetric, rising and falling back to
		// launch height in twice the apex time.
		transferTime = timeToApex * 2;
		
	}
	
	/// <summary>
	/// Looks for the top edge of a pipe wall. A probe from 0.25 below startPos along probeAt must
	/// hit a near-flat top; a parallel probe raised by distanceOffset must be clear; a cross probe
	/// aimed just below the flat hit must then meet a steep face (normal y below 0.5), which gives
	/// the edge.
	/// </summary>
	private bool DetectPipeTopEdge(Vector3 startPos, Vector3 probeAt, Vector3 probeUp, out Vector3 edgePos, out Vector3 edgeNorm) {
		edgePos = Vector3.zero;
		edgeNorm = Vector3.zero;
		
		float probeDistance = probeAt.magnitude;
		
		float distanceOffset = probeDistance * .1f;
		// The raised probe height is 10% of the probe length but at least 1: a 6-unit probe gives
		// 1 and a 20-unit probe gives 2.
		distanceOffset = Mathf.Max(1, distanceOffset);
		
		probeDown.origin = startPos - probeUp * .25f;
		probeDown.direction = probeAt.normalized;
		if(Physics.Raycast(probeDown, out hit, probeDistance, terrainMask)) {
			if(hit.normal.y > 0.86) {
				probeDistance = ((hit.point) - probeDown.origin).magnitude - Vector3.Dot(hit.normal, probeUp) * distanceOffset + edgeDownSeek;
				
				if(bDebugLines) {
					Debug.DrawLine(probeDown.origin, probeDown.origin + probeAt, Color.cyan);
				}
				
				probeParallel.origin = startPos + probeUp * distanceOffset;
				probeParallel.direction = probeDown.direction;
				
				// If the raised probe hits something, a higher wall blocks the way and no edge is
				// reported.
				if(Physics.Raycast(probeParallel, out hit1, probeDistance, terrainMask)) {
					if(debug)
						Util.DebugLog("DetectPipeTopEdge -- Paralell probe hit probeUp " + probeUp + " dsit " + distanceOffset);
					if(bDebugLines) {
						Debug.DrawLine(probeParallel.origin, probeParallel.origin + probeParallel.direction * probeDistance, Color.yellow);
					}
					return false;
				}
				
				if(bDebugLines) {
					Debug.DrawLine(probeParallel.origin, probeParallel.origin + probeParallel.direction * probeDistance, Color.red);
				}
				probeAcross.origin = probeParallel.origin + probeParallel.direction * probeDistance;
				
				Vector3 otherPoint = hit.point - hit.normal * edgeDownSeek;
				Vector3 myPoint = probeParallel.origin + probeParallel.direction * probeDistance;
				
				probeAcross.direction = otherPoint - myPoint;
				if(Physics.Raycast(probeAcross, out hit1, (otherPoint - myPoint).magnitude, terrainMask)) {
					if(hit1.normal.y < 0.5f) {
						if(bDebugLines) {
							Debug.DrawLine(probeAcross.origin, probeAcross.origin + probeAcross.direction * (otherPoint - myPoint).magnitude, Color.yellow);
						}
						
						edgePos = hit1.point;
						edgeNorm = hit1.normal;
						
						return true;
					}
				}
				if(bDebugLines) {
					Debug.DrawLine(probeAcross.origin, probeAcross.origin + probeAcross.direction * (otherPoint - myPoint).magnitude, Color.green);
				}
				if(debug) {
					Util.DebugLog("Crossbar missed " + hit.normal.y);
				}
				return false;
			}
		}
		if(bDebugLines) {
			Debug.DrawLine(probeDown.origin, probeDown.origin + probeAt, Color.red);
		}
		if(debug)
			Util.DebugLog("DetectPipeTopEdge -- probeDown missed probeUp " + probeUp + " dsit " + distanceOffset);
		return false;
	}
	
	/// <summary>
	/// Edge search from apex height. It walks horizontally against the board's up in quarter-unit
	/// steps, up to 8 times, until a down probe finds flat ground (the first post). It then checks
	/// the step is clear and looks for where the flat ground ends.
	/// </summary>
	private bool DetectFarEdge(Vector3 startPos, Vector3 apex, out Vector3 edgePos, out Vector3 edgeNorm) {
		edgePos = Vector3.zero;
		edgeNorm = Vector3.zero;
		
		float probeDistance = apex.y - startPos.y + 1;
		startPos.y = apex.y;
		
		probeDown.origin = startPos;
		probeDown.direction = Vector3.down;
		
		int iter = 0;
		
		Vector3 step = -skater.myTransform.up;
		step.y = 0;
		step = step.normalized/4;
		
		while(iter < 8) {
			if(Physics.Raycast(probeDown, out hit, probeDistance, terrainMask)) {
				if(hit.normal.y > 0.86) {
					if(bDebugLines) {
						Debug.DrawLine(probeDown.origin, probeDown.origin + probeDown.direction * probeDistance, Color.cyan);
					}
					// Returns false if the next horizontal step would pass into a wall.
					if(Physics.Raycast(probeDown.origin, step.normalized, step.magnitude,terrainMask)) {
						Util.DebugLog("transfering into wall");
						return false;
					}
					step *= 1.1f;
					if(acidDrop) {
						// In the acid-drop case the search keeps walking forward, each step 10%
						// longer, for up to min(total / step, 64) steps. The first down probe that
						// misses triggers a cross probe back toward the ground for a steep face.
						float total = probeDistance/1.5f;
						probeDown.origin += step;
						probeDistance = ((hit.point) - probeDown.origin).magnitude - Vector3.Dot(hit.normal, step) + edgeDownSeek;
						float gogo = Mathf.Min(total/step.magnitude, 64);
						iter = 0;
						while(iter < (int)gogo) {
							if(!Physics.Raycast(probeDown, out hit, probeDistance, terrainMask)) {
								if(bDebugLines) {
									Debug.DrawLine(probeDown.origin, probeDown.origin + probeDown.direction * probeDistance, Color.red);
								}
								probeAcross.origin = probeDown.origin + probeDown.direction * probeDistance;
								probeAcross.direction = -step;
								if(Physics.Raycast(probeAcross, out hit1, step.magnitude, terrainMask)) {
									if(hit1.normal.y < 0.5f) {
										if(bDebugLines) {
											Debug.DrawLine(probeAcross.origin, probeAcross.origin - step, Color.yellow);
										}
										edgePos = hit1.point;
										edgeNorm = hit1.normal;
										return true;
									}
								}
								if(bDebugLines) {
									Debug.DrawLine(probeAcross.origin, probeAcross.origin - step, Color.green);
								}
								if(debug) {
									Util.DebugLog("Crossbar missed " + hit.normal.y);
								}
								return false;
							}
							
							probeDown.origin += step;
							iter++;
						}
					}
					else {
						// Otherwise it steps back once and probes down; a miss leads to a cross
						// probe forward for the face, and a hit ends the search with false.
						probeDown.origin -= step;
						probeDistance = ((hit.point) - startPos).magnitude - Vector3.Dot(hit.normal, step) + edgeDownSeek;
						if(!Physics.Raycast(probeDown, out hit, probeDistance,terrainMask)) {
							if(bDebugLines) {
								Debug.DrawLine(probeDown.origin, probeDown.origin + probeDown.direction * probeDistance, Color.red);
							}
							probeAcross.origin = probeDown.origin + probeDown.direction * probeDistance;
							probeAcross.direction = step;
							if(Physics.Raycast(probeAcross, out hit1, step.magnitude, terrainMask)) {
								if(hit1.normal.y < 0.5f) {
									if(bDebugLines) {
										Debug.DrawLine(probeAcross.origin, probeAcross.origin + step, Color.yellow);
									}
									edgePos = hit1.point;
									edgeNorm = hit1.normal;
									return true;
								}
							}
							if(bDebugLines) {
								Debug.DrawLine(probeAcross.origin, probeAcross.origin + step, Color.green);
							}
							if(debug) {
								Util.DebugLog("Crossbar missed " + hit.normal.y);
							}
							return false;
						}
						else {
							return false;
						}
					}
					if(debug) {
						Util.DebugLog("failed to find second post - step " + step + " acid " + acidDrop);
					}
					return false;
				}
			}
			if(bDebugLines) {
				Debug.DrawLine(probeDown.origin, probeDown.origin + probeDown.direction * probeDistance, Color.red);
			}
			probeDown.origin += step;
			iter++;
		}
		if(debug) {
			Util.DebugLog("failed to find first post");
		}
		return false;
	}
	
	/// <summary>
	/// Finds the far wall for an acid drop. From apex height it steps 0.5 at a time horizontally
	/// against the board's up, probing straight down up to 100. Success needs a steep (normal y
	/// below 0.5), rideable face whose horizontal normal is more than 120 degrees from the board's
	/// flattened up. Any probe that hits nothing returns false.
	/// </summary>
	private bool DetectFarEdge2(Vector3 startPos, Vector3 apex, out Vector3 edgePos, out Vector3 edgeNorm) {
		edgePos = Vector3.zero;
		edgeNorm = Vector3.zero;

		//start pos is at original position, raise to apex
		float probeDistance = apex.y - startPos.y + 1;
		startPos.y = apex.y;
		
		probeDown.origin = startPos;
		probeDown.direction = Vector3.down;

		float stepSize = .5f;

		Vector3 stepDir = -skater.myTransform.up;
		stepDir.y = 0;
		stepDir = stepDir.normalized * stepSize;

		// The step count follows the rise: a rise of 4 gives probeDistance 5 and 10 steps covering
		// 4.5 units.
		int iterations = (int)(probeDistance/stepSize);

		bool edgeFound = false;

		for(int i = 0; i < iterations; i++)
		{
			probeDown.origin = startPos + stepDir * i;
			if(Physics.Raycast(probeDown, out hit, 100, terrainMask)) {
				if(hit.normal.y < 0.5f && !TagComponent.IsNoRide(hit.collider.gameObject)) {
					if(Vector3.Dot(Util.ProjectOntoPlane(skater.myTransform.up, Vector3.up).normalized, Util.ProjectOntoPlane(hit.normal, Vector3.up).normalized) < -.5f)
					{
						edgeFound = true;
						edgePos = hit.point;
						edgeNorm = hit.normal;
						
						if(bDebugLines) {
							Debug.DrawLine(probeDown.origin, hit.point, Color.green);
						}
						break;
					}
					
					if(bDebugLines) {
						Debug.DrawLine(probeDown.origin, hit.point, Color.magenta);
					}
				}
				else
				{
					if(bDebugLines) {
						Debug.DrawLine(probeDown.origin, hit.point, Color.gray);
					}
					
					
					//get the loop off the ground
					if(hit.point.y < skater.myTransform.position.y - 1)
					{
						// After a shallow hit more than 1 below the skater, the probe is retried
						// 0.25 back (stepDir times stepSize) in case the wall sits between
						// samples.
						probeDown.origin -= stepDir * stepSize;
						
						if(Physics.Raycast(probeDown, out hit, 100, terrainMask)) {
							if(hit.normal.y < 0.5) {
								if(Vector3.Dot(Util.ProjectOntoPlane(skater.myTransform.up, Vector3.up).normalized, Util.ProjectOntoPlane(hit.normal, Vector3.up).normalized) < -.5f)
								{
									edgeFound = true;
									edgePos = hit.point;
									edgeNorm = hit.normal;
									
									if(bDebugLines) {
										Debug.DrawLine(probeDown.origin, hit.point, Color.green);
									}
									break;
								}
								
								
								if(bDebugLines) {
									Debug.DrawLine(probeDown.origin, hit.point, Color.magenta);
								}
							}
							else
							{
								if(bDebugLines) {
									Debug.DrawLine(probeDown.origin, hit.point, Color.white);
								}
							}
							
						}
						else {	
							if(bDebugLines) {
								Debug.DrawLine(probeDown.origin, probeDown.origin + probeDown.direction * 100, Color.red);
							}
							return false;	
						}
					}
					
				}
			}
			else {			
				if(bDebugLines) {
					Debug.DrawLine(probeDown.origin, probeDown.origin + probeDown.direction * 100, Color.red);
				}
				return false;
			}

		}
		
		
		
		if(edgeFound)
		{
			bool dir = true;
			
			// Refines the found edge by moving the probe 0.25, 0.125, 0.0625 and 0.03125 along the
			// step direction. It keeps moving back while hits are steeper matching faces, and
			// turns around after a miss or a non-matching hit. It keeps the steepest face found.
			for(int i = 0; i < 4; i++)
			{
				if(dir)
				{
					probeDown.origin -= stepDir * Mathf.Pow(.5f, i + 1);
				}
				else
				{
					probeDown.origin += stepDir * Mathf.Pow(.5f, i + 1);
				}
				
				
				
				if(Physics.Raycast(probeDown, out hit, 100, terrainMask)) {
					if(hit.normal.y < edgeNorm.y && Vector3.Dot(Util.ProjectOntoPlane(skater.myTransform.up, Vector3.up).normalized, Util.ProjectOntoPlane(hit.normal, Vector3.up).normalized) < -.5f) {
						
						edgePos = hit.point;
						edgeNorm = hit.normal;
						
						if(bDebugLines) {
							Debug.DrawLine(probeDown.origin, hit.point, Color.green);
						}
					}
					else
					{
						if(bDebugLines) {
							Debug.DrawLine(probeDown.origin, hit.point, Color.grey);
						}
						
						dir = !dir;
					}
				}
				else
				{
					dir = !dir;
				}
			}
			
			
			
			
			return true;
		}
		else {	
			return false;	
		}
	}



	/// <summary>
	/// Looks ahead for a downhill slope to drop onto. It samples where horizontal travel reaches
	/// after acidDropPredictTime, then searches further and refines the edge. A drop is accepted
	/// only if the fall time gives a landing distance within tolerance; the velocity is then
	/// reshaped to reach it.
	/// </summary>
	public void LookForDrop() {
		int max = 4;
		int iter = 1;
		float tInt = acidDropPredictTime; //time interval
		bool isRight = false;
		Vector3 vel = velocity;
		vel.y = 0;
		probeDown.origin = skater.myTransform.position + vel * tInt;
		probeDown.direction = Vector3.down;

		Vector3 lastHitPoint = lastGroundPos;
		// A first probe that hits nothing returns at once, leaving acidDrop and the landing fields
		// unchanged.
		if(!Physics.Raycast(probeDown, out hit, 100f, terrainMask)) {
			//Due to Skater crossing landing spot - skip search
			if(debug)
				Debug.DrawLine(probeDown.origin, hit.point, Color.green);
			if(debug)
				Util.DebugLog("Drop probe failed no collision " + iter);
			return;
		}
		// A match needs a slope steeper than 45 degrees (normal y below 0.707), facing along the
		// travel direction so it falls away ahead, and not tagged NoRide.
		if(hit.normal.y < .707f && Vector3.Dot(vel,hit.normal) > 0 && !TagComponent.IsNoRide(hit.collider.gameObject)) {
			if(debug)
				Debug.DrawLine(probeDown.origin, hit.point, Color.red);
			// we don't break yet because we need to make sure we are outside of most shallow region
			isRight = true;
			landPos = hit.point;
			landNorm = hit.normal;
		}
		else {
			if(debug)
				Debug.DrawLine(probeDown.origin, hit.point, Color.blue);
			lastHitPoint = hit.point; //store the lowest ground point to avoid negative difference in timeDiff calc
		}

		bool pos = false;
		while (!isRight && iter < max)
		{
			// Each further sample moves a quarter of the predict time further: with 1 s the
			// samples sit at 1, 1.25, 1.5 and 1.75 s of travel.
			tInt += acidDropPredictTime / max;
			probeDown.origin = skater.myTransform.position + vel * tInt;
			probeDown.direction = Vector3.down;
			if(!Physics.Raycast(probeDown, out hit, 100f, terrainMask))
			{
				if(debug)
					Debug.DrawLine(probeDown.origin, hit.point, Color.green);
				if(debug)
					Util.DebugLog("Drop probe failed no collision " + iter);
				break;
			}
			if(hit.normal.y < .707f && Vector3.Dot(vel,hit.normal) > 0 && !TagComponent.IsNoRide(hit.collider.gameObject)) 
			{
				if(debug)
					Debug.DrawLine(probeDown.origin, hit.point, Color.red);
				landPos = hit.point;
				landNorm = hit.normal;
				isRight = true;
			}
			else
			{
				if(debug)
					Debug.DrawLine(probeDown.origin, hit.point, Color.blue);
				lastHitPoint = hit.point;
			}               
			iter++;
		}

		if(isRight)
		{
			// Three refinement steps of 0.125, 0.0625 and 0.03125 of the predict time (for 1 s)
			// move back while steeper matching slopes are found and forward otherwise; a probe
			// that hits nothing stops refinement.
			for (iter = 1; iter < max; iter++) 
			{
				if(pos == true)
				{
					tInt += acidDropPredictTime / max * Mathf.Pow (0.5f, iter);
				}
				else
				{
					tInt -= acidDropPredictTime / max * Mathf.Pow (0.5f, iter);
				}

				probeDown.origin = skater.myTransform.position + vel * tInt;
				probeDown.direction = Vector3.down;
				if(!Physics.Raycast(probeDown, out hit, 100f, terrainMask)) 
				{
					if(debug)
						Debug.DrawLine(probeDown.origin, hit.point, Color.green);
					if(debug)
						Util.DebugLog("Drop probe failed no collision " + iter);
					break;

				}

				if(hit.normal.y < landNorm.y && Vector3.Dot(vel,hit.normal) > 0) 
				{
					if(debug)
						Debug.DrawLine(probeDown.origin, hit.point, Color.red);
					pos = false;
					landPos = hit.point;
					landNorm = hit.normal;
				}
				else 
				{
					if(debug)
						Debug.DrawLine(probeDown.origin, hit.point, Color.blue);
					pos = true;
					lastHitPoint = hit.point;
				}               

			}
		}

		Vector3 targetVel = landPos - skater.myTransform.position;


		if(isRight) 
		{
			// droppedHeight is measured from the last non-matching ground hit, or from
			// lastGroundPos if every sample matched.
			float droppedHeight = skater.myTransform.position.y - lastHitPoint.y;
			float predictApex = -velocity.y / gravity;
			float predictLandDist = (predictApex * velocity.y) + droppedHeight; // sum of droppedHeight and distance travelled in predicted landing time
			targetVel.y = 0;

			if(targetVel.magnitude > predictLandDist) //if predicted land dist is smaller than distance of landpos
			{
				isRight = false;
				if(debug)
					Util.DebugLog("Drop probe failed -- further than high " + targetVel.magnitude + " " + predictLandDist + " " + predictLandDist);
			}
			else
			{
				float acidDropCalcHeight = skater.myTransform.position.y - landPos.y;
				float sqrtInner = velocity.y * velocity.y - 2 * gravity * acidDropCalcHeight;
				if(sqrtInner < 0)
					isRight = false;
				else
				{
					// Fall time comes from solving the ballistic equation for the drop height: vy
					// 5, gravity -20 and a landing 3 below give sqrt(145) about 12.04 and (-5 -
					// 12.04) / -20 about 0.85 s. The landing must lie between
					// acidDropVelModTolerance and 1 times the distance current horizontal speed
					// covers in that time.
					transferTime = (-velocity.y - Mathf.Sqrt(sqrtInner)) / gravity;
					Vector3 testvel = velocity * transferTime;
					testvel.y = 0;
					// Only compensate for reasonably "deficient" distances. Prevent super long acid drops.
					if(targetVel.magnitude < testvel.magnitude * acidDropVelModTolerance || targetVel.magnitude > testvel.magnitude) {
						isRight = false;
					}
					else {
						// Horizontal velocity becomes exactly what reaches landPos in the fall
						// time; vertical speed is kept so the jump height does not change.
						Vector3 dropVel = targetVel / transferTime;
						dropVel.y = velocity.y; //new height velocity is computed from jump height
						velocity = dropVel;
					}
				}
			}
		}

		if(isRight) 
		{
			acidDrop = true;
			transferOut = false;
			if(debug)
			{
				Util.DrawCross(landPos, Color.magenta);
			}

			//Line up forward for landing
			Vector3 ortho;
			// landForward is Cross(n, Cross(n, up)) = n * n.y - up, which points down the slope
			// within the landing plane.
			ortho = Vector3.Cross(landNorm,Vector3.up);
			
			landForward = Vector3.Cross(landNorm, ortho);
			landForward.Normalize();
			// landPos moves half a board length along the slope's horizontal normal, so the board
			// lands fully on the slope.
			landPos += board.boxSize.z/2 * Util.ProjectOntoPlane(landNorm, Vector3.up);
			if(debug)
				Util.DebugLog("temp - acid drop found tt " + transferTime + " velY " + velocity.y + " y " + targetVel.y + "gravity " + gravity);
			timeInTransfer = 0;
			if(debug)
				Util.DebugLog("temp - acid drop found " + landPos + " norm " + landNorm + " landing " + landForward + " tt " + transferTime + " forward " + transform.forward);
		}
		else 
		{
			if(debug)
				Util.DebugLog("Drop probe failed -- too much steep or flat found");
			acidDrop = false;
		}       
	}
	
	/// <summary>
	/// Older drop search: steps along horizontal velocity in fifths of one second of travel, up to
	/// 10 times. On flat ground it walks forward up to 10 more steps, stopping at any wall within 1
	/// unit, until a down probe misses. A cross probe back then looks for a face with normal y
	/// below 0.86.
	/// </summary>
	private void LookForDropDEPRACATED() {
		Vector3 origin = skater.myTransform.position;
		Vector3 move = velocity;
		move.y = 0;
		
		Vector3 step = move/5;
		float length = 100;
		
		probeDown.origin = origin;
		probeDown.direction = Vector3.down;
		
		for(int i = 0; i < 10; i++) {
			if(Physics.Raycast(probeDown, out hit, length, terrainMask)) {
				if(hit.normal.y > 0.86) {
					probeDown.origin += step;
					length = ((hit.point) - probeDown.origin).magnitude - Vector3.Dot(hit.normal, step) + .5f;
					int	iter = 0;
					while(iter < 10) {
						probeParallel.origin = probeDown.origin - step;
						probeParallel.direction = step;
						if(Physics.Raycast(probeParallel, 1f, terrainMask)) {
							if(debug) {
								Debug.DrawLine(probeParallel.origin, probeParallel.origin + step, Color.red);
							}
							return;
						}
						else {
							if(debug) {
								Debug.DrawLine(probeParallel.origin, probeParallel.origin + step, Color.green);
							}
						}
						if(!Physics.Raycast(probeDown, out hit, length, terrainMask)) {
							if(debug) {
								Debug.DrawLine(probeDown.origin, probeDown.origin + probeDown.direction * length, Color.red);
							}
							probeAcross.origin = probeDown.origin + probeDown.direction * length;
							probeAcross.direction = -step;
							if(Physics.Raycast(probeAcross, out hit1, step.magnitude, terrainMask)) {
								if(hit1.normal.y < 0.86f) {
									if(debug) {
										Debug.DrawLine(probeAcross.origin, probeAcross.origin - step, Color.yellow);
									}
									landPos = hit1.point;
									landNorm = hit1.normal;
									Vector3 outtaMyLane = Vector3.Cross(Vector3.down, landNorm);
									landForward = Vector3.Cross(landNorm, outtaMyLane);
									
									
									
									float height = landPos.y - transform.position.y;
									// Fall time to the face from the ballistic equation;
									// timeInTransfer is added so transferTime counts from the
									// start of the transfer.
									float astart = velocity.y/gravity + Mathf.Sqrt(velocity.y*velocity.y/(gravity*gravity) + 2*height/gravity);
									transferTime = astart + timeInTransfer;
									acidDrop = true;
									transferOut = false;
									return;
								}
							}
							if(debug) {
								Debug.DrawLine(probeAcross.origin, probeAcross.origin - step, Color.green);
							}
							if(debug) {
								Util.DebugLog("Crossbar missed " + hit.normal.y);
							}
							return;
						}
						else {
							if(debug) {
								Debug.DrawLine(probeDown.origin, probeDown.origin + probeDown.direction * length, Color.yellow);
							}
						}
						
						probeDown.origin += step;
						iter++;
					}
					return;
				}
			}
			if(debug) {
				Debug.DrawLine(probeDown.origin, probeDown.origin + probeDown.direction * length, Color.red);
			}
			probeParallel.origin = probeDown.origin;
			probeParallel.direction = step;
			if(Physics.Raycast(probeParallel, 1f, terrainMask)) {
				if(debug) {
					Debug.DrawLine(probeParallel.origin, probeParallel.origin + step, Color.red);
				}
				return;
			}
			else {
				if(debug) {
					Debug.DrawLine(probeParallel.origin, probeParallel.origin + step, Color.green);
				}
			}
			probeDown.origin += step;
		}
		
	}
	
	//THIS FUNCTION WAS USED FOR CHECKING AND CORRECTING PIPE RIDE..NOT USED ANYMORE
	private void AlignWithPipe() {
		// Adjusts velocity only while descending. A ray along velocity must hit a near-flat
		// surface (normal y above 0.9), a raised parallel ray must be clear, and a down probe past
		// the hit must meet a steep face. Velocity is then retargeted to 0.1 above that face point
		// at the same speed, but only if the turn is under 30 degrees.
		if(velocity.y > 0)
			return;
		Vector3 curVelocity = velocity;
		Vector3 origin = skater.myTransform.position - skater.myTransform.up * .25f;
		float length = curVelocity.magnitude;
		RaycastHit hit;
		
		float posOffset = .2f;
		
		
		if(bDebugLines)
			Debug.DrawLine(origin,origin+curVelocity,Color.cyan);
		if(Physics.Raycast(origin, curVelocity.normalized, out hit, length, terrainMask)) {
			if(hit.normal.y > .9f) {
				length = ((hit.point) - origin).magnitude + .05f;
				
				float distOffset = Mathf.Max(1, length * posOffset);
				
				Vector3 ridePoint = origin + length * curVelocity.normalized + transform.up * distOffset;
				
				if(bDebugLines) {	
					Debug.DrawLine(origin + transform.up * distOffset, ridePoint, Color.cyan);
				}
				
				if(Physics.Raycast(origin + skater.myTransform.up * distOffset, curVelocity.normalized, length, terrainMask))
				{
					Util.DebugLog("Align with pipe no escape ");
					return;
				}
				
				if(bDebugLines) {
					Debug.DrawLine(ridePoint, ridePoint - skater.myTransform.up * distOffset, Color.cyan);
				}
				
				if(Physics.Raycast(ridePoint, -skater.myTransform.up, out hit, distOffset, -261) && hit.normal.y < 0.5f) {
					float magnit = velocity.magnitude;

					Vector3 targetPoint = hit.point + skater.myTransform.up * .1f;
					Vector3 targetVel = magnit * (targetPoint - skater.myTransform.position).normalized;

					if(Mathf.Abs(Util.ClampAngle180(Vector3.Angle(velocity, targetVel))) < 30) {
						velocity = targetVel;
						Util.DebugLog("Align with pipe vel " + velocity + " distance " + length);
					}
					else {
						Util.DebugLog("Align failed -- > 30 " + velocity + " distance " + length);
					}
				}
				else {
					Util.DebugLog("Align with pipe escape but no landing point");
				}
				return;
			}
		}
		Util.DebugLog("Flying free");
	}
}
