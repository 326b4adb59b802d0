/*
 * Runs the player skater as a state machine over Skater.Loco. UpdateSenses turns velocity, facing
 * and ground contact into i-prefixed flags, and UpdateTransitions walks a long priority chain of
 * those flags to pick the next lState. On a change, UpdateStates runs ExitLocoState and
 * EnterLocoState, and then UpdateLocoState applies gravity, turn speed and the per-state update.
 * Most of the movement itself lives in the Riding, Jumping, Grinding and Bailing components
 * fetched in Awake; this class chooses which of their hooks run and when. Each state has an
 * SkState entry built by InitializeStates, and properties such as groundSnapping, noGravity and
 * stopIK read and write flags on the current entry. After animation, LateUpdate mirrors the bone
 * pose while fakey is set and syncs the board, and the Teleport overloads drop the skater onto the
 * ground below a target and clear run state.
 */
using System;
using UnityEngine;

// Main character controller
public class Skater : ActorBase
{
    /// <summary>
    /// Layer mask with every bit set except layers 2, 8 and 14. The Teleport ground raycast and
    /// OffBoardLateTerrainFollowing pass it, so colliders on those three layers are never hit by
    /// them.
    /// </summary>
    internal const int collisionMask = ~((1 << 14) | (1 << 8) | (1 << 2));

    /// <summary>
    /// Locomotion states. InitializeStates sizes the SkState table with (int)NUM_STATES and indexes
    /// it by each value, so NUM_STATES must stay last. Any state that can become lState needs a
    /// table entry there, because most flag properties below read currentState without a null
    /// check.
    /// </summary>
    public enum Loco
    {
        Idling, Kicking, Coasting, Gliding, Braking, Chatting, TurningLeft, TurningRight, CarvingLeft, CarvingRight,
        PowerCarvingLeft, PowerCarvingRight, PowerCarvingLeftPost, PowerCarvingRightPost,
        StandTurningLeft, StandTurningRight, SkidLeft, SkidRight,
        PreFalling, VertPreFalling, Falling, FSGrabCrouch, BSGrabCrouch, DoubleGrabCrouch,
        OllieCrouch, NollieCrouch, Ollie, Nollie, OllieFromGrind, NollieFromGrind,
        Prelanding, LandingGood, LandingBad, RunningOut, JumpingOut,
        Bailing, ToeBouncing, ChestBouncing, ReflectFS, ReflectBS, CurbPop,
        Grinding, Dismounting,
        SwitchFeet, VertJumpPrep, VertLaunch, VertAir, VertLip, VertLipDismount, VertPrelanding, AirSwitchFeet, VertSwitchFeet,
        ManualHeel, ManualNose, ManualOutro,
        Revert, AirBouncing,
        StartRun, FailRun, GoldRun, SilverRun, BronzeRun,
        NUM_STATES
    }

    /// <summary>
    /// Trick identifiers whose numeric order carries meaning. GrindTrick accepts Grind50Frontside
    /// through BoardSlideBack, GrindTrucksTrick stops before BoardSlideFront, and GrabTrick accepts
    /// GrabBS up to but not including NumTricks. New grinds or grabs must be placed inside those
    /// ranges; VertFlip and Task0 sit after NumTricks and so fall outside all three.
    /// </summary>
    public enum TrickType
    {
        /// <summary>
        /// Starting at -1 makes Grind50Frontside equal 0, so the first six values (0 to 5) form the
        /// grind range.
        /// </summary>
        None = -1,
        Grind50Frontside,
        Grind50Backside,
        Grind50FrontsideReversed,
        Grind50BacksideReversed,
        BoardSlideFront,
        BoardSlideBack,
        Ollie,
        Air,
        GrabBS,
        GrabNose,
        GrabMelon,
        GrabMute,
        GrabNuclear,
        GrabFS,
        GrabTail,
        GrabBSTweaked,
        GrabNoseTweaked,
        GrabMelonTweaked,
        GrabMuteTweaked,
        GrabNuclearTweaked,
        GrabFSTweaked,
        GrabTailTweaked,
        GrabStaleFish,
        GrabMethod,
        GrabCrail,
        GrabChickenSalad,
        GrabCanadianBacon,
        GrabRoastBeef,
        GrabJapanAir,
        GrabSuitCase,
        GrabSlob,
        GrabStaleFishTweaked,
        GrabMethodTweaked,
        GrabCrailTweaked,
        GrabChickenSaladTweaked,
        GrabCanadianBaconTweaked,
        GrabRoastBeefTweaked,
        GrabJapanAirTweaked,
        GrabSuitCaseTweaked,
        GrabSlobTweaked,
        /// <summary>
        /// Serves as the 'no trick' value of trickType: it is the initial value and Prelanding exit
        /// restores it. The VertAir transition only allows a switch-feet turn while trickType still
        /// equals it, unless animFlag is set.
        /// </summary>
        NumTricks,
        VertFlip,
        Task0
    }

    public bool debug;
    public bool buPing;
    public bool bDebugLines;
	public Transform boardPrefab;

	/// <summary>
	/// Current state, written by the transition logic and by Teleport. lastFrameLstate is captured
	/// at the top of UpdateTransitions and lets UpdateStates detect a change. lastState changes
	/// only when a transition actually happens, so it keeps the state before the most recent change
	/// even across ticks with no change.
	/// </summary>
	internal Skater.Loco lState;
	internal Skater.Loco lastFrameLstate;
	internal Skater.Loco lastState;
    Skater.Loco NewLstate;
    /// <summary>
    /// Seconds spent in the current state, advanced by dT at the end of each UpdateLocoState.
    /// EnterLocoState zeroes it (except inside a shared turn/carve group) and sets locoMinTime and
    /// locoMaxTime through EnterLocoParams. States without a case there get 0 for both, so a test
    /// like locoMaxTime &lt; locoTimer passes as soon as the timer has advanced once.
    /// </summary>
    internal float locoTimer;
    internal float locoMinTime;
    internal float locoMaxTime;

	/// <summary>
	/// Toggled by TurnAround and AirTurnAround. While true, FixupBonePositions mirrors the whole
	/// animated skeleton left to right every LateUpdate.
	/// </summary>
	public bool fakey;
	/// <summary>
	/// Board instance created from boardPrefab in Awake rather than found in this object's
	/// hierarchy; OnDisable destroys it explicitly.
	/// </summary>
	internal SkateBoard board;
	internal Transform boardBone;
	internal Transform pelvis;
	internal Transform deck;
	internal Transform hipBoneL;
	internal Transform hipBoneR;
	internal Transform ankleBoneL;
	internal Transform ankleBoneR;
    internal Transform clearanceBone;
	internal Transform skaterRoot;
	internal Transform rotationNode;
    /// <summary>
    /// Cleared at the end of every UpdateLocoState, so it only has an effect when set again earlier
    /// in the same tick, before UpdateGravity runs. While set, the Spillway push in UpdateGravity
    /// is multiplied by losingRaceMultiplier, which at its default of 2 doubles it.
    /// </summary>
    internal bool losingRace;
    internal float losingRaceMultiplier = 2;
    public Transform girlTransform;
    Transform girlPelvis;

    BoneTable boneTable;

	/// <summary>
	/// Set by Teleport and cleared by RefreshStatus at the start of the next FixedUpdate, so it
	/// stays true for the rest of the tick in which the teleport happened. ShouldDrawTrail returns
	/// false while it is set.
	/// </summary>
	internal bool bTeleportedLastFrame;

	/// <summary>
	/// Gates StartRun: the skater only leaves it for Coasting once the start animation has looped
	/// and ready is true. Awake, Teleport with startRun, and EndRun set it false; nothing in this
	/// class sets it true.
	/// </summary>
	internal bool ready;
	internal bool finished;
	internal int build;
	/// <summary>
	/// Per-state flag sets indexed by (int)Loco and filled in InitializeStates. currentState points
	/// at the entry for lState and is swapped in EnterLocoState.
	/// </summary>
	internal SkState[] state;
	private SkState currentState;
    /// <summary>
    /// Set true in UpdateLocoState when the tick's velocity change, taken in local axes, has an up
    /// component above 1 (hitSlopeOut) or below -1 (hitSlopeIn). This class never sets them back to
    /// false.
    /// </summary>
    internal bool hitSlopeIn;
    internal bool hitSlopeOut;

	/// <summary>
	/// Normalized velocity, recomputed in UpdateLocoState after the per-state updates. UpdateSenses
	/// uses it for the backward test, so that test sees the value from the previous tick.
	/// </summary>
	internal Vector3 velNorm;
	private float postPumpTimer;
	/// <summary>
	/// Four-entry pose arrays. Start fills every slot with the starting position and rotation and
	/// zero velocity; Teleport overwrites slot 3 with the destination.
	/// </summary>
	public Vector3[] safePos;
	public Vector3[] safeVel;
	public Quaternion[] safeRot;


	/// <summary>
	/// Both reset to false on every state entry. animFlag is read by the VertAir switch-feet
	/// transition and by EndRun to decide when the end-of-run stop happens.
	/// </summary>
	internal bool interpBoardRot = false;
	internal bool animFlag = false;
	/// <summary>
	/// frame is incremented once per MoveIt call and appears in the buPing log; lastPos holds the
	/// position from before the latest move.
	/// </summary>
	public int frame;
	public Vector3 lastPos;
    internal float originalGravity;
    /// <summary>
    /// Derived at the end of UpdateSkaterTransitions: turnLeft is true only when left is held
    /// without right, and the reverse for turnRight, so holding both gives neither.
    /// UpdateLocoParams turns them into an idealTurn of -1 or 1.
    /// </summary>
    internal bool turnLeft;
    internal bool turnRight;
    internal bool pressingForward;

    /// <summary>
    /// Cleared at the top of UpdateSkaterTransitions and set again at its end from the matching
    /// sense flags, so each one holds only for the tick in which the input was sensed.
    /// </summary>
    internal bool flipForward = false;
    internal bool flipBack = false;
    internal bool aerialForward = false;
    internal bool aerialBack = false;
    internal bool landAhoy = false;
    /// <summary>
    /// Threshold in seconds for riding.wallRideSenseTimer. Once the timer exceeds it, and no
    /// earlier branch of the transition chain matched, the skater is moved into VertPreFalling.
    /// </summary>
    private float wallRideSenseTime = (float)0.5;
    internal bool atHighAngle;
    /// <summary>
    /// Rotation the skater is eased toward in UpdateLateRotation, by idealRotLerpSpeed * dT per
    /// call (Start sets the speed to 1). Turn-arounds and Teleport change it directly, and its up
    /// vector defines the plane that UpdateSenses projects velocity onto.
    /// </summary>
    internal Quaternion idealRotation;
    internal float idealRotLerpSpeed;
    internal float idealTurn;
    Quaternion lastRot;
    /// <summary>
    /// Cosine thresholds for how far facing may differ from travel in UpdateSenses. Facing 60
    /// degrees off travel gives a dot of 0.5, below sidewaysLanding (0.707, about 45 degrees),
    /// which sets a hard sideways flag. At 20 degrees off the dot is 0.94, between 0.707 and
    /// sidewaysSkid (0.99, about 8 degrees), which sets a soft one that leads to SkidLeft or
    /// SkidRight.
    /// </summary>
    public float sidewaysSkid = 0.99f;
    public float sidewaysLanding = 0.707f;
    public float sidewaysHardLanding = 0.34f;

    /// <summary>
    /// At the start of every UpdateLocoState, sliding is copied into slidingLastFrame and cleared,
    /// so it only reports sliding that was set during the current tick. A tick that starts with
    /// sliding false also clears slideCatching. slidingLastFrame makes UpdateLocoParams keep
    /// managing a skid for one more tick.
    /// </summary>
    internal bool sliding = false;
    internal bool slidingLastFrame;
    internal bool slideCatching;
    /// <summary>
    /// lastFrameTrick is copied from trickType at the end of LateUpdateMine.
    /// </summary>
    internal TrickType lastFrameTrick;
    internal TrickType lastTrick;
    internal TrickType trickType = TrickType.NumTricks;
    public float characterPitch = 1;

    // belongs in some sort of character stats thing, rather than here and the board boy parts
    internal float maxAdditiveWeight = 1.0f;
    internal float maxAdditiveWeightAcceleration;

    internal SkaterAnim animationComponent;
    SkaterAnimationSoundEvents skaterSounds;

    internal DebugSkater debugSkater;
    internal Bailing bailing;
    internal Grinding grinding;
    internal Jumping jumping;
    internal Riding riding;
    internal PlayerInput input;
    internal ResetFX resetFX;
    internal SkaterCam cam;
    internal AudioDistortionFilter distortion;
    internal TrickTracker tracker;
    internal BoardStats stats;
    internal SnowboardEffects effects;
    internal bool landLeft;
    internal bool landRight;

    public Transform myTransform;
    /// <summary>
    /// Copy of iAir taken as the last step of UpdateSkaterTransitions. InGroundContact and
    /// ShouldDrawTrail read it, so outside the Race and Profile game states it keeps its previous
    /// value.
    /// </summary>
    private bool airBorne;
    /// <summary>
    /// While ground-snapped, a ground normal whose y is below this counts as vertical in
    /// UpdateSenses. A value of 0.2 corresponds to a surface steeper than about 78 degrees; a
    /// normal with y 0.15, for example, sets iVert.
    /// </summary>
    public float groundVertDelimiter = 0.2f;

    // Properties that are either an animation or meta state change
    internal bool groundSnapping
    {
        // Unlike most flag properties here, this getter tolerates a null currentState (before
        // InitializeStates) and returns false; the setter has no such check.
        get
        {
            if (currentState == null)
                return false;

            return currentState.groundSnapping;
        }
        set
        {
            if (value)
                currentState.AddFlag(SkState.Flags.GROUND_SNAPPING);
            else
                currentState.RemoveFlag(SkState.Flags.GROUND_SNAPPING);
        }
    }

    /// <summary>
    /// The setters of these flag properties call AddFlag or RemoveFlag on the current state's
    /// SkState entry, so a change made through them is only seen until EnterLocoState switches
    /// currentState to another entry.
    /// </summary>
    internal bool onBackWheels
    {
        get
        {
            return currentState.onBackWheels;
        }
        set
        {
            if (value)
                currentState.AddFlag(SkState.Flags.ON_BACK_WHEELS);
            else
                currentState.RemoveFlag(SkState.Flags.ON_BACK_WHEELS);
        }
    }

    internal bool onFrontWheels
    {
        get
        {
            return currentState.onFrontWheels;
        }
        set
        {
            if (value)
                currentState.AddFlag(SkState.Flags.ON_FRONT_WHEELS);
            else
                currentState.RemoveFlag(SkState.Flags.ON_FRONT_WHEELS);
        }
    }

    /// <summary>
    /// Read-only views of flags fixed per state in InitializeStates; none of these getters checks
    /// for a null currentState.
    /// </summary>
    internal bool ignoreGroundSnapCollision
    {
        get
        {
            return currentState.ignoreGroundSnapCollision;
        }
    }

    internal bool noBoardRotFromColl
    {
        get
        {
            return currentState.noBoardRotFromColl;
        }
    }

    internal bool noBoardRotFromAnim
    {
        get
        {
            return currentState.noBoardRotFromAnim;
        }
    }

    internal bool launching
    {
        get
        {
            return currentState.launching;
        }
    }

    internal bool vert
    {
        get
        {
            return currentState.vertical;
        }
    }

    internal bool landing
    {
        get
        {
            return currentState.landing;
        }
    }

    internal bool grindingState
    {
        get
        {
            return currentState.grinding;
        }
    }

    internal bool headTracking
    {
        get
        {
            return currentState.torsoTracking;
        }
    }

    /// <summary>
    /// Returns true when no state is set yet, so CanTeleport refuses until InitializeStates has
    /// run.
    /// </summary>
    internal bool sNoGood
    {
        get
        {
            if (currentState == null)
                return true;

            return currentState.sNoGood;
        }
    }

    // Input
    internal bool noGravity
    {
        // When set, UpdateLocoParams skips UpdateGravity for the tick; RunningOut starts with it
        // set.
        get
        {
            return currentState.noGravity;
        }
        set
        {
            if (value)
                currentState.AddFlag(SkState.Flags.NO_GRAV);
            else
                currentState.RemoveFlag(SkState.Flags.NO_GRAV);
        }
    }

    /// <summary>
    /// When set, UpdateLocoParams forces idealTurn to 0 whatever turns are held. Grinding,
    /// Dismounting, both jumps from grinds, VertLaunch, StartRun and the four end-of-run states
    /// start with it set.
    /// </summary>
    internal bool noTurnInput
    {
        get
        {
            return currentState.noTurnInput;
        }

        set
        {
            if (value)
                currentState.AddFlag(SkState.Flags.NO_TURN);
            else
                currentState.RemoveFlag(SkState.Flags.NO_TURN);
        }
    }

    // Setting no rotate
    internal bool stopIK
    {
        // Kicking's exit hook clears this flag. Because ExitLocoState runs before EnterLocoState
        // swaps currentState, the flag is cleared on Kicking's own entry.
        get
        {
            return currentState.turnOffIK;
        }
        set
        {
            if (value)
                currentState.AddFlag(SkState.Flags.STOP_IK);
            else
                currentState.RemoveFlag(SkState.Flags.STOP_IK);
        }
    }

    // Setting to hover at board position
    internal bool offBoard
    {
        // While set, LateUpdateMine skips board.Late and keeps the skater on the terrain with
        // OffBoardLateTerrainFollowing. Bailing, RunningOut and JumpingOut start with it set.
        get
        {
            return currentState.amOffBoard;
        }
        set
        {
            if (value)
                currentState.AddFlag(SkState.Flags.OFF_BOARD);
            else
                currentState.RemoveFlag(SkState.Flags.OFF_BOARD);
        }
    }

    /// <summary>
    /// This and the grind properties below forward to the Grinding component, so they need grinding
    /// to have been assigned in Awake.
    /// </summary>
    internal bool grindOn
    {
        get
        {
            return grinding.grindOn;
        }
        set
        {
            grinding.grindOn = value;
        }
    }

    internal bool grindLeft
    {
        get
        {
            return grinding.grindLeft;
        }
        set
        {
            grinding.grindLeft = value;
        }
    }

    internal bool killGrinding
    {
        get
        {
            return grinding.killGrinding;
        }
        set
        {
            grinding.killGrinding = value;
        }
    }

    internal bool grindJump
    {
        get
        {
            return grinding.grindJump;
        }
        set
        {
            grinding.grindJump = value;
        }
    }

    // grind state variables
    internal GameObject grindObj
    {
        get
        {
            return grinding.grindObj;
        }
        set
        {
            grinding.grindObj = value;
        }
    }

    internal Quaternion grindStartRot
    {
        get
        {
            return grinding.originalRotation;
        }
        set
        {
            grinding.originalRotation = value;
        }
    }

    internal float grindMinSpeed
    {
        get
        {
            return grinding.minSpeed;
        }
        set
        {
            grinding.minSpeed = value;
        }
    }

    internal Vector3 grindVect
    {
        get
        {
            return grinding.grindVect;
        }
        set
        {
            grinding.grindVect = value;
        }
    }

    internal Vector3 grindStartCorner
    {
        get
        {
            return grinding.grindStartCorner;
        }
        set
        {
            grinding.grindStartCorner = value;
        }
    }

	/// <summary>
	/// Forwards to Jumping. UpdateLocoState counts it down by dT to a floor of 0 every tick, and
	/// UpdateSenses sets iPostCrouch while it is positive.
	/// </summary>
	internal float postCrouchTimer
	{
		get
		{
			return jumping.postCrouchTimer;
		}

		set
		{
			jumping.postCrouchTimer = value;
		}
	}

	// Static
	
	public static Skater instance
	{
        // Backed by Singleton<Skater>, not by a field set in this class.
        get
        {
            return Singleton<Skater>.instance;
        }
	}

	/// <summary>
	/// Builds the skater's parts before Start runs. It caches the transform ahead of base.Awake,
	/// instantiates the board at the skater's pose and links it back, looks up bones by fixed
	/// hierarchy paths, and collects sibling components. Transform.Find returns null when a path no
	/// longer matches the rig's node names, so renaming rig nodes leaves the matching fields null.
	/// </summary>
	public override void Awake()
	{
		myTransform = this.transform;
		base.Awake();

		// The check only logs; execution continues to Instantiate either way.
		if(boardPrefab == null)
		{
			Util.DebugLog("NEED A BOARD PREFAB");
		}
		Transform boardObject = (Transform) UnityEngine.Object.Instantiate (boardPrefab, myTransform.position, myTransform.rotation);
        this.board = boardObject.GetComponent<SkateBoard>();
        this.board.skater = this;

        this.stats = boardObject.GetComponent<BoardStats>();

        // girlTransform must be assigned in the inspector, since Find is called on it directly.
        this.girlPelvis = girlTransform.Find("SkaterRoot/SkaterPelvis");

        this.pelvis = this.myTransform.Find("Skater/SkaterRoot/SkaterPelvis");
		this.deck = this.myTransform.Find("Skater/SkaterRoot/SkaterPelvis/SkaterBoardRoot/SkaterDeck");
        this.clearanceBone = this.myTransform.Find("Skater/SkaterRoot/SkaterPelvis/SkaterClearanceNode");
		this.boardBone = this.myTransform.Find("Skater/SkaterRoot/SkaterPelvis/SkaterBoardRoot");
		this.hipBoneL = this.myTransform.Find("Skater/SkaterRoot/SkaterPelvis/SkaterLLeg1");
		this.hipBoneR = this.myTransform.Find("Skater/SkaterRoot/SkaterPelvis/SkaterRLeg1");
		this.ankleBoneL = this.myTransform.Find("Skater/SkaterRoot/SkaterPelvis/SkaterLLeg1/SkaterLLeg2/SkaterLLegAnkle");
		this.ankleBoneR = this.myTransform.Find("Skater/SkaterRoot/SkaterPelvis/SkaterRLeg1/SkaterRLeg2/SkaterRLegAnkle");
		this.skaterRoot = this.myTransform.Find("Skater/SkaterRoot");
		this.rotationNode = this.myTransform.Find("Skater/SkaterRoot/SkaterPelvis/SkaterRotationNode");
        this.board.myTransform.position = myTransform.position;

        this.bailing = this.GetComponent<Bailing>();
        this.jumping = this.GetComponent<Jumping>();
        this.grinding = this.GetComponent<Grinding>();
        this.riding = this.GetComponent<Riding>();
        this.input = this.GetComponent<PlayerInput>();
        this.resetFX = this.GetComponent<ResetFX>();


        animationComponent = this.GetComponent<SkaterAnim>();

        // The bone pairs that MirrorBoneRotations walks come from the AnimMirrorData on the
        // animated object, and SetBoneTransforms binds them to that object's transforms.
        boneTable = animationComponent.objectToAnimate.GetComponent<AnimMirrorData>().BoneTable;
        boneTable.SetBoneTransforms(animationComponent.objectToAnimate.transform);

        // Sound events are searched for in child objects; the other components are taken from this
        // object only.
        skaterSounds = this.gameObject.GetComponentInChildren<SkaterAnimationSoundEvents>();
        debugSkater = this.GetComponent<DebugSkater>();
        distortion = this.GetComponent<AudioDistortionFilter>();
        tracker = this.GetComponent<TrickTracker>();
        effects = this.GetComponent<SnowboardEffects>();

        // The distortion filter starts disabled, and nothing in this class enables it.
        distortion.enabled = false;

        this.safePos = new Vector3[4];
        this.safeRot = new Quaternion[4];
        this.safeVel = new Vector3[4];

        // Start sets lState to StartRun again before InitializeStates, so the first SkState entry
        // chosen is StartRun's.
        this.ready = false;
        this.lState = Skater.Loco.StartRun;
	}

	/// <summary>
	/// Finishes setup after Awake. It resets motion, seeds idealRotation and originalGravity,
	/// builds the state table and enters StartRun, then makes the skater's own child colliders
	/// ignore each other and fills the pose slots. InitializeStates has to come before
	/// EnterLocoState, which indexes the state table by lState.
	/// </summary>
	public override void Start()
    {
		base.Start();
        Reset();

        this.idealRotation = myTransform.rotation;
        this.idealRotLerpSpeed = 1;

        this.originalGravity = gravity;

        this.lState = Skater.Loco.StartRun;

		this.InitializeStates();

		// No ExitLocoState call comes before this, so StartRun is entered without leaving a
		// previous state. lastState still holds its default, so InSharedStateGroup is false and
		// locoTimer starts at 0.
		this.EnterLocoState();
		// Every ordered pair of distinct child colliders is passed to IgnoreCollision, so each
		// pair is handled twice. With n colliders that is n*(n-1) calls, for example 90 calls for
		// 10 colliders.
		Collider[] cols = this.GetComponentsInChildren<Collider>();
		foreach (Collider col in cols)
        {
			foreach (Collider col2 in cols)
			{
				if(col != col2)
				{
					Physics.IgnoreCollision(col, col2);
				}
			}
		}
        for (int i = 0; i < 4; ++i)
        {
            this.safePos[i] = this.myTransform.position;
            this.safeRot[i] = this.myTransform.rotation;
			this.safeVel[i] = Vector3.zero;
		}

		// airBorne starts false, so InGroundContact reports contact until the first transition
		// pass.
		this.airBorne = false;
		this.finished = false;

        // cam stays null if the main camera has no SkaterCam, and LateUpdateMine checks for that.
        cam = Camera.mainCamera.GetComponent<SkaterCam>();

    }

	/// <summary>
	/// Clears the rotation rates on top of the base reset so no turn carries over; Start calls it
	/// before seeding idealRotation.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		this.facingSpeed = 0;
		this.pitchSpeed = 0;
		this.rollSpeed = 0;
	}
	
	public override String GetGameName()
	{
		return "Skater";
	}

    /// <summary>
    /// The board was instantiated as a separate object in Awake, so it is destroyed here
    /// explicitly. bailing.Cleanup also runs when the Bailing component is present.
    /// </summary>
    void OnDisable()
    {
        if (board)
        {
            Destroy(board.gameObject);
        }
        if (bailing)
        {
            bailing.Cleanup();
        }
    }
	// State info

	public bool AirState(Skater.Loco s)
	{
		// States counted as airborne. UpdateLocoState applies aerial drag only in these, and
		// CanGrab and CanTeleport key off them. The set is JumpState plus Dismounting and
		// VertLipDismount; VertLaunch, PreFalling, VertPreFalling and the bouncing states are not
		// included.
		switch(s)
		{
			case Skater.Loco.Falling:
			case Skater.Loco.Ollie:
			case Skater.Loco.Nollie:
			case Skater.Loco.OllieFromGrind:
			case Skater.Loco.NollieFromGrind:
			case Skater.Loco.Prelanding:
			case Skater.Loco.Dismounting:
			case Skater.Loco.VertAir:
			case Skater.Loco.VertLipDismount:
			case Skater.Loco.VertPrelanding:
			case Skater.Loco.AirSwitchFeet:
			case Skater.Loco.VertSwitchFeet:
				return true;
			default:
				return false;
		}
	}

	public bool AirState()
	{
        return AirState(this.lState);
	}

	public bool IsStandTurning(Skater.Loco s)
	{
		switch(s)
		{
			case Skater.Loco.StandTurningLeft:
			case Skater.Loco.StandTurningRight:
				return true;
			default:
				return false;
		}
	}

	public bool IsRiding(Skater.Loco s)
	{
		// Only the four plain riding states; carving, power carving and stand turns have their own
		// helpers.
		switch(s)
		{
			case Skater.Loco.Coasting:
			case Skater.Loco.Gliding:
			case Skater.Loco.TurningLeft:
			case Skater.Loco.TurningRight:
				return true;
			default:
				return false;
		}
	}
	
	public bool IsCarving(Skater.Loco s)
	{
		switch(s)
		{
			case Skater.Loco.CarvingLeft:
			case Skater.Loco.CarvingRight:
				return true;
			default:
				return false;
		}
	}

	public bool IsPowerSliding(Skater.Loco s)
	{
		switch(s)
		{
			case Skater.Loco.PowerCarvingLeft:
			case Skater.Loco.PowerCarvingRight:
				return true;
			default:
				return false;
		}
	}

	public bool IsGrinding(Skater.Loco s)
	{
		switch (s)
		{
			case Skater.Loco.Grinding:
				return true;
			default:
				return false;
		}	
	}

	public bool CanGrab()
	{
        // Grabs open up only after more than half a second of tracked air time in an air state;
        // airTimer 0.4 in Falling, for example, returns false.
        if (AirState(this.lState) && (this.tracker.airTimer > 0.5f))
        {
            return true;
        }
        return false;
	}

	public bool VertAirState(Skater.Loco s)
	{
		// Same three states as VertState below.
		switch(s)
		{
		case Skater.Loco.VertAir:
		case Skater.Loco.VertPrelanding:
		case Skater.Loco.VertSwitchFeet:
				return true;
			default:
				return false;
		}
	}

	public bool JumpState(Skater.Loco s)
	{
		// UpdateLocoState uses this to pick jumping.Turn for states that are not ground-snapping;
		// see AirState for how the two sets differ.
		switch(s)
		{
		case Skater.Loco.Falling:
		case Skater.Loco.Ollie:
		case Skater.Loco.Nollie:
		case Skater.Loco.OllieFromGrind:
		case Skater.Loco.NollieFromGrind:
		case Skater.Loco.Prelanding:
		case Skater.Loco.VertAir:
		case Skater.Loco.VertPrelanding:
		case Skater.Loco.AirSwitchFeet:
		case Skater.Loco.VertSwitchFeet:
				return true;
			default:
				return false;
		}
	}

	public bool VertState(Skater.Loco s)
	{
		switch(s)
		{
		case Skater.Loco.VertAir:
		case Skater.Loco.VertPrelanding:
		case Skater.Loco.VertSwitchFeet:
				return true;
			default:
				return false;
		}
	}

	public bool  OllieState(Skater.Loco s)
	{
		// Any ollie or nollie, from the ground or from a grind, plus Prelanding.
		switch(s)
		{
		case Skater.Loco.Ollie:
		case Skater.Loco.Nollie:
		case Skater.Loco.OllieFromGrind:
		case Skater.Loco.NollieFromGrind:
		case Skater.Loco.Prelanding:
				return true;
			default:
				return false;
		}
	}

	public bool OllieFromGroundState(Skater.Loco s)
	{
		// Like OllieState but without the from-grind variants.
		switch(s)
		{
		case Skater.Loco.Ollie:
		case Skater.Loco.Nollie:
		case Skater.Loco.Prelanding:
				return true;
			default:
				return false;
		}
	}

	public bool JumpFromGrind()
	{
		// Reads lState directly instead of taking a state argument.
		switch(this.lState)
		{
		case Skater.Loco.OllieFromGrind:
		case Skater.Loco.NollieFromGrind:
				return true;
			default:
				return false;
		}
	}

	public bool LaunchState(Skater.Loco s)
	{
		// Ollie, Nollie and PreFalling; VertLaunch is not included.
		switch(s)
		{
		case Skater.Loco.Ollie:
		case Skater.Loco.Nollie:
		case Skater.Loco.PreFalling:
				return true;
			default:
				return false;
		}
	}

	public bool GrindTrick(Skater.TrickType t)
	{
		// Inclusive range 0 to 5: the four 50-50 variants and both board slides. None (-1) and
		// every grab fall outside it.
		if((t >= TrickType.Grind50Frontside) && (t <= TrickType.BoardSlideBack))
		{
			return true;
		}
		return false;
	}

	public bool GrindTrucksTrick(Skater.TrickType t)
	{
		// Half-open range 0 to 3, so the board slides (4 and 5) are excluded.
		if((t >= TrickType.Grind50Frontside) && (t < TrickType.BoardSlideFront))
		{
			return true;
		}
		return false;
	}

	public bool CanTeleport()
	{
		// Starts true, and each check can only clear it. The result is false while in an air
		// state, while trickType is a grind trick, and while sNoGood is set, which includes having
		// no state yet.
		bool retVal = true;
		if (this.AirState(this.lState))
		{
			retVal = false;
		}
		if (this.GrindTrick(this.trickType))
		{
			retVal = false;
		}
		if (this.sNoGood)
		{
			retVal = false;
		}
        return retVal;
	}

	public bool GrabTrick(Skater.TrickType t)
	{
        // Has two gates. t must lie in GrabBS..GrabSlobTweaked, and the value from
        // tracker.GetGrabTime() must exceed tracker.trickDebounceTime. With no TrickTracker the
        // method logs and returns false.
        if ((t >= TrickType.GrabBS) && (t < TrickType.NumTricks))
        {
            if (this.tracker != null)
            {
                float timeOfLastGrab = this.tracker.GetGrabTime();
                if (timeOfLastGrab > this.tracker.trickDebounceTime)
                {
                    return true;
                }
            }
            else
            {
                Util.DebugLog("skater missing tricktracker");
            }
        }
		return false;
	}

	public bool  InGroundContact()
	{
		// Based on airBorne, which only updates at the end of UpdateSkaterTransitions, so it
		// reflects the last completed transition pass.
		return !this.airBorne;
	}

	public bool ShouldDrawTrail()
	{
		// Starts true, and any of these clears it: a teleport this tick; any of three animation
		// states, looked up by name, enabled with positive weight; rock terrain under the board;
		// or being airborne. The final && repeats the airborne test because the terrain lookup is
		// skipped in the air.
		bool retVal = true;
		if (this.bTeleportedLastFrame)
		{
			retVal = false;
		}
		if(this.animationComponent.animStateLookup["TurnLeftSlow"].enabled == true
				&& this.animationComponent.animStateLookup["TurnLeftSlow"].weight > 00.0f)
		{
			retVal = false;
		}
		if(this.animationComponent.animStateLookup["TurnRightSlow"].enabled == true
				&& this.animationComponent.animStateLookup["TurnRightSlow"].weight > 00.0f)
		{
			retVal = false;
		}
		if(this.animationComponent.animStateLookup["SlowHopForward"].enabled == true
				&& this.animationComponent.animStateLookup["SlowHopForward"].weight > 00.0f)
		{
			retVal = false;
		}
        if (!airBorne)
        {
            TerrainType tempT = board.GetGroundTerrain();
            if (tempT == TerrainType.Rock)
            {
                retVal = false;
            }
        }
        return retVal && !airBorne;
	}

	// Sensing
	public override void UpdateSenses()
	{
		// Derives sense flags from velocity, facing and the ground before the sub-components and
		// the base class add theirs. This method only ever sets flags to true, and it returns
		// early until InitializeStates has provided a current state.
		if (this.currentState == null)
			return;

        // Adjust vert detector value if we're immune to it
		Vector3 directionOfTravel = Util.ProjectOntoPlane(this.velocity, idealRotation * Vector3.up);
        if (this.postCrouchTimer > 0)
        {
            this.iPostCrouch = true;
        }
		// While ground-snapped, vertical means the ground normal's y is under groundVertDelimiter.
		// Otherwise it means the skater's own up has a y under 0.5, that is, tilted more than 60
		// degrees from world up.
		if (this.groundSnapping)
		{
            if (Mathf.Abs(board.GetGroundNormal().y) < groundVertDelimiter)
            {
                this.iVert = true;
            }
		}
        else if (Mathf.Abs(this.myTransform.up.y) < 0.5f)
        {
            this.iVert = true;
        }
        // Set when facing is more than 90 degrees away from the planar travel direction.
        if (Vector3.Dot(this.myTransform.forward, directionOfTravel) < 0)
        {
            this.iSlightlyBackward = true;
        }
        // Backward needs facing more than 135 degrees from velNorm (a dot below -0.707); on a
        // vertical surface any facing past 90 degrees counts. For example, facing 150 degrees from
        // travel gives a dot of about -0.87, which sets iBackward and skips the sideways tests.
        if ((Vector3.Dot(this.myTransform.forward, velNorm) < -0.707f) || (this.iVert && (Vector3.Dot(this.myTransform.forward, velNorm) < 0)))
        {
			this.iBackward = true;
        }
        else if (directionOfTravel.magnitude > 0)
        {
            // The sideways tests only run when there is planar motion. They flatten the skater's
            // forward and right onto the same plane as the travel direction before comparing.
            Vector3 projForward = Util.ProjectOntoPlane(myTransform.forward, idealRotation * Vector3.up).normalized;
            Vector3 projRight = Util.ProjectOntoPlane(myTransform.right, idealRotation * Vector3.up).normalized;
            
            // A dot below sidewaysLanding (0.707) is the hard sideways case. Its sign against the
            // flattened right axis picks the side: positive means travel toward the skater's
            // right.
            if (Mathf.Abs(Vector3.Dot(projForward, directionOfTravel.normalized))
                     < sidewaysLanding)
            {
                if (Vector3.Dot(projRight, directionOfTravel.normalized) > 0)
                {
                    this.iRightways = true;
                }
                else
                {
                    this.iLeftways = true;
                }
            }
            else
            {
                // A dot between sidewaysLanding and sidewaysSkid (0.707 to 0.99) is the soft
                // sideways case, which the transition chain turns into SkidLeft or SkidRight when
                // the skater is not stopped.
                if (Mathf.Abs(Vector3.Dot(projForward, directionOfTravel.normalized))
                         < sidewaysSkid)
                {
                    if (Vector3.Dot(projRight, directionOfTravel.normalized) > 0)
                    {
                        this.iSoftRightways = true;
                    }
                    else
                    {
                        this.iSoftLeftways = true;
                    }
                }
            }
        }
        if (velocity.y > 0)
        {
            this.iUpward = true;
        }
        
        // The sub-component senses run after the flags above are set, and the base class's senses
        // run last.
        riding.UpdateSenses();
        grinding.UpdateSenses();
        jumping.UpdateSenses();
		base.UpdateSenses();
    }

    /// <summary>
    /// True only in Prelanding.
    /// </summary>
    public override bool isThisStateInSetWithLast()
    {
        if (lState == Loco.Prelanding)
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// Snapshots lState into lastFrameLstate, runs the transition chain only in the Race and
	/// Profile game states, and records lastState when the state changed. UpdateStates relies on
	/// lastFrameLstate to detect a change. The recursive calls inside UpdateSkaterTransitions do
	/// not take the snapshot again, so it stays the state from the start of the tick.
	/// </summary>
	public override void UpdateTransitions()
	{
		this.lastFrameLstate = this.lState;
        if ((PersistentData.gameState == GameState.Race) || (PersistentData.gameState == GameState.Profile))
		{
            UpdateSkaterTransitions();
        }
		if(this.lastFrameLstate != this.lState)
		{
			this.lastState = this.lastFrameLstate;
		}
	}

    /// <summary>
    /// Picks the next lState from the sense flags through one long if/else-if chain in which the
    /// first matching branch wins, so each branch's position is its priority. The branches for
    /// StartRun, Bailing, JumpingOut and RunningOut sit above the generic iBail test, so bail input
    /// reaches those states only through their own checks; every state below can be interrupted by
    /// a bail. A few branches hold two independent ifs, where the later one overrides the earlier,
    /// and a few re-enter this method to settle a second transition in the same tick. After the
    /// chain it refreshes the per-tick turn, flip and aerial flags and airBorne.
    /// </summary>
    private void UpdateSkaterTransitions()
    {
        this.turnLeft = false;
        this.turnRight = false;
        this.flipForward = false;
        this.flipBack = false;
        this.aerialForward = false;
        this.aerialBack = false;


        // Board pitch from its euler x, passed through Util.ClampAngle180. Several branches treat
        // an absolute value over 60 as too steep to grind or to keep riding out. With no board it
        // stays 0, so those tests pass.
        float boardEulerAngle = 0;

        if (this.board != null)
        {
            Quaternion newTilt = board.myTransform.rotation;

            Vector3 vec3Skater = newTilt.eulerAngles;
            boardEulerAngle = Util.ClampAngle180(vec3Skater.x);
        }

        // End-of-run states clear iBail, set aerialDrag to 1 and zero the input velocity averages
        // on every tick. This is a separate if, so the chain below still runs, and with iBail
        // cleared the generic bail branch cannot fire.
        if ((this.lState == Loco.GoldRun) || (this.lState == Loco.SilverRun)
            || (this.lState == Loco.BronzeRun) || (this.lState == Loco.FailRun))
        {
            iBail = false;
            this.jumping.aerialDrag = 1;
            input.velLeftAvg = input.velRightAvg = Vector3.zero;
        }

		if(this.lState == Skater.Loco.StartRun)
		{
			// Leaves the start only when the start animation has looped and ready has been set by
			// other code.
			if(this.iLocoLooped && this.ready == true)
			{
				this.lState = Skater.Loco.Coasting;
			}
		}
		else if(this.lState == Skater.Loco.Bailing)
		{
			// EnterLocoParams gives Bailing a window of 0 to 2.5 seconds. After 2.5 seconds the
			// skater stands up on its own, and because the minimum is 0, a jump release stands up
			// at once.
			if(this.locoTimer > this.locoMaxTime)
			{
				this.lState = Skater.Loco.Idling; // try to stand back up
			}
			else if(this.locoTimer > this.locoMinTime && iJumpReleased)
			{
				this.lState = Skater.Loco.Idling; // pop right up
			}
		}
		else if(this.lState == Skater.Loco.JumpingOut)
		{
			// JumpingOut has a 0/0 window, so it ends on its animation loop or on bail or bounce
			// input.
			if(this.iLocoLooped)
			{
				this.lState = Skater.Loco.PreFalling; // this and Prefalling should really be one state.
			}
			else if(this.iBail || this.iBounce)
			{
				this.lState = Skater.Loco.Bailing;
			}
		}
		else if(this.lState == Skater.Loco.RunningOut)
		{
			// RunningOut checks, in order: the animation loop, air with jump held, pitch beyond 60
			// degrees, loss of wheel contact, bail input, then any jump or trick release. The
			// first one that is true decides.
			if(this.iLocoLooped)// should make direct transition to jumpingout, instad of recycling back into runningout
			{
				this.lState = Skater.Loco.Coasting;
			}
			else if(this.iAir && this.iJumpHeld)
			{
				this.lState = Skater.Loco.JumpingOut;// must define a turn limit, players shouldn't be able to spin around and get a boost, which we're not doing with runningout anymore..
			}
			else if(Mathf.Abs(boardEulerAngle) > 60)
			{
				this.lState = Skater.Loco.Bailing;
			}
            else if (!this.iWheelCollided)
            {
                this.lState = Skater.Loco.Bailing;
            }
			else if(this.iBail)//right now the player takes no damage for running out of snow, as is appropriate
			{
				this.lState = Skater.Loco.Bailing;
			}
			else if(this.iJumpReleased || this.iTrickDownReleased || this.iTrickUpReleased)
			{
				this.lState = Skater.Loco.JumpingOut;
			}
		}
		else if(this.iBail)//this transition is the most likely to need to be overridden in all states.
		{
			// Generic bail, reached by every state not handled above, so bail input overrides all
			// of the state-specific logic below it.
			this.lState = Skater.Loco.Bailing;
		}
		else if(this.lState == Skater.Loco.Grinding)// want to make sure your min time is no shorter than your grindjump min times, statewise..
		{
			// Jump release and trick-down both pop an OllieFromGrind, and trick-up pops a
			// NollieFromGrind. The bounce and dismount checks wait for locoMinTime, which is 0.05
			// seconds for Grinding.
			if(this.iJumpReleased)
			{
				this.lState = Skater.Loco.OllieFromGrind;
			}
			else if(this.iTrickUpReleased)
			{
				this.lState = Skater.Loco.NollieFromGrind;
			}
            else if (this.iTrickDownReleased)
            {
                this.lState = Skater.Loco.OllieFromGrind;
            }
			else if(this.locoTimer > this.locoMinTime && iBounce)
			{
				this.lState = Skater.Loco.Bailing;
			}
			else if(this.locoTimer > this.locoMinTime)
			{
                // After the minimum time, the grind ends when iDismount is set, no rail is sensed,
                // or the wheels touch something.
                if (this.iDismount || !this.iGrind || this.iWheelCollided)
                {
                    Util.DebugLog("DoNotDelete balance or speed: " + this.iDismount + " found a rail: " + this.iGrind + " wheel collided: " + this.iWheelCollided);
                    this.lState = Skater.Loco.Dismounting;
                }
			}
		}
		else if(this.lState == Skater.Loco.Dismounting)
		{
			// Two separate ifs. Once the internal collision clears, being out of the air leads to
			// Coasting, but after locoMinTime (0.25 seconds) the second test replaces that with
			// Falling, even on the ground.
			if(!this.iInternalCollision && !this.iAir)
            {
                this.lState = Skater.Loco.Coasting;
            }
			if(!this.iInternalCollision && this.locoTimer > this.locoMinTime)
			{
				this.lState = Skater.Loco.Falling;
			}
		}
        else if (this.lState == Skater.Loco.AirBouncing)
        {
            // Two separate ifs with the ground check last, so ground contact gives Coasting even
            // after locoMinTime (0.1 seconds) has passed.
            if (this.locoTimer > this.locoMinTime)
            {
                this.lState = Skater.Loco.Falling;
            }
            if (!this.iAir)
            {
                this.lState = Skater.Loco.Coasting;
            }
        }
		else if(this.lState == Skater.Loco.Ollie || this.lState == Skater.Loco.Nollie)// critically, the faceplant situation must have looping states that lead back to a plant detector to make sure the player stays on the rail/obstruction
		{
			// Ollie and Nollie priority: bounce, touching down, or wheel contact after the minimum
			// time. In the air the options are catching a grind (pitch under 60 degrees and no
			// flip), front-wheel contact after the maximum time, the animation loop ending, a
			// switch-feet turn when facing backward, or Prelanding once the landing trigger fires
			// while falling.
			if(this.iBounce)
			{
				this.lState = Skater.Loco.AirBouncing;
			}
			else if(!this.iAir)
			{
				this.lState = LandOrBail();
			}
			else if(this.iWheelCollided && this.locoTimer > this.locoMinTime)
			{
				this.lState = LandOrBail();
			}
			else
			{
				if(this.iGrind && Mathf.Abs(boardEulerAngle) < 60 && !iFlipTrick)
				{
					this.lState = Skater.Loco.Grinding;
				}
				else if(this.iFrontWheelCollide && this.locoMaxTime < this.locoTimer)
				{
					this.lState = LandOrBail();
				}
				else if(this.iLocoLooped)
				{
                    // At the end of the ollie animation, the landing trigger decides between
                    // preparing to land and free fall.
                    if (iLandTriggered)
                    {
                        this.lState = Loco.Prelanding;
                    }
                    else
                    {
                        this.lState = Skater.Loco.Falling;
                    }
				}
                else if (!iFlipPressedThisState && !iFlipTrick && iBackward && locoTimer > locoMinTime && !iVert)
                {
                    lState = Loco.AirSwitchFeet;
                }
                else if (iLandTriggered && locoMaxTime < locoTimer && velocity.y <= jumping.jumpLaunchSpeedY && !iWheelCollided)
                {
                    // Prelanding needs the ollie maximum time to have passed, no wheel contact,
                    // and a vertical speed no higher than jumping.jumpLaunchSpeedY.
                    lState = Loco.Prelanding;
                }
			}
		}
		else if(this.lState == Skater.Loco.OllieFromGrind || this.lState == Skater.Loco.NollieFromGrind)// when grinding, getting air, and being press ollie, two sets of jumps can be added on..does this really work now?
		{
			if(this.iBounce)
			{
				this.lState = Skater.Loco.AirBouncing;
			}
			else if (!this.iAir && locoMaxTime < this.locoTimer)
			{
				// Here touch-down only counts once locoMaxTime has passed, unlike the ground ollie
				// branch above, which lands at once.
				this.lState = LandOrBail();
			}
			else if(this.iGrind && Mathf.Abs(boardEulerAngle) < 60 && this.locoMaxTime < this.locoTimer && !iFlipTrick)
			{
				this.lState = Skater.Loco.Grinding;
			}
			else if(this.iFrontWheelCollide && this.locoMaxTime < this.locoTimer)
			{
				this.lState = LandOrBail();
			}
			else if(this.iLocoLooped)
			{
                if (iLandTriggered)
                {
                    this.lState = Loco.Prelanding;
                }
                else
                {
                    this.lState = Skater.Loco.Falling;
                }
			}
            // This check sits after the else-if chain, so when it passes it replaces whatever the
            // chain chose above, including AirBouncing and a LandOrBail result.
            if (iLandTriggered && locoMaxTime < locoTimer && velocity.y <= jumping.jumpLaunchSpeedY && !iWheelCollided)
            {
                lState = Loco.Prelanding;
            }
        }
        else if (this.lState == Skater.Loco.VertSwitchFeet && this.iLocoLooped)
        {
            // Only reached after the animation loops. Until then, VertSwitchFeet falls through to
            // the VertAir branch below, which handles it together with VertAir.
            if (this.iBounce)
            {
                this.lState = Skater.Loco.AirBouncing;
            }
            else
            {
                this.lState = Skater.Loco.VertAir;
            }
        }
        else if (this.lState == Skater.Loco.AirSwitchFeet && this.iLocoLooped)
        {
            // Likewise, AirSwitchFeet is handled by the Falling branch below until its animation
            // loops, and then it becomes Falling.
            this.lState = Skater.Loco.Falling;
        }
        else if (this.lState == Skater.Loco.VertLaunch)
        {
            // Leaves for VertAir once wheel contact is gone after locoMinTime (0.1 seconds).
            // Otherwise it turns around if facing backward, or drops back to Coasting if it is no
            // longer in the air.
            if (!this.iWheelCollided && locoTimer > locoMinTime)
            {
                this.lState = Skater.Loco.VertAir;
            }
            else if (this.iBackward)
            {
                this.lState = Skater.Loco.VertSwitchFeet;
            }
            else if (!this.iAir && locoTimer >locoMinTime)
			{
				this.lState = Skater.Loco.Coasting;
			}
		}
		else if(this.lState == Skater.Loco.VertAir || this.lState == Skater.Loco.VertSwitchFeet)
		{
            if (this.iBounce)
            {
                this.lState = Skater.Loco.AirBouncing;
            }
            else if (iWheelCollided && !iUpward)
            {
                // Wheel contact while not rising counts as a landing, and LandOrBail decides which
                // kind.
                lState = LandOrBail();
            }
			else if((this.iLandAhoy || (iLandTriggered && lState != Loco.VertSwitchFeet)) && this.velocity.y <= 0)
			{
	                // Descending with either the land-ahoy sense or the landing trigger moves to
	                // VertPrelanding; the trigger alone is ignored during VertSwitchFeet.
	                this.lState = Skater.Loco.VertPrelanding;
			}
            else if (this.iBackward && !iStopped && !iSpinHeldThisState && !iFlipPressedThisState
                && (this.trickType == Skater.TrickType.NumTricks || this.animFlag))
            {
                // Turns around in the air when facing backward, not stopped, with no spin or flip
                // input in this state, and with no trick in progress unless animFlag is set.
                this.lState = Skater.Loco.VertSwitchFeet;
            }
			else if (Mathf.Abs(Vector3.Dot(myTransform.up, Vector3.up)) > 0.707f)
			{
				// Once the skater's up is within 45 degrees of world up (an absolute dot over
				// 0.707), vert air becomes ordinary Falling; a 30 degree tilt, for example, gives
				// 0.87.
				this.lState = Skater.Loco.Falling;
			}
		}
		else if(this.lState == Skater.Loco.Falling || this.lState == Skater.Loco.AirSwitchFeet)
		{
			if(this.iBounce)
			{
				this.lState = Skater.Loco.AirBouncing;
			}
			else if(!this.iAir)
			{
				this.lState = LandOrBail();
			}
			else if(this.iGrind && Mathf.Abs(boardEulerAngle) < 60)
			{
				this.lState = Skater.Loco.Grinding;
			}
			else if(this.iVert)
			{
				// A vertical surface while falling hands control to VertAir.
				this.lState = Loco.VertAir;
			}
            else if(this.velocity.y <= jumping.jumpLaunchSpeedY && !this.iWheelCollided && !grindJump && !jumping.acidDrop)
				{
                // Switch-feet and Prelanding are only considered when vertical speed is no higher
                // than jumpLaunchSpeedY, there is no wheel contact, and neither a grind jump nor
                // an acid drop is in progress. The switch-feet turn also needs no left or right
                // input, and Prelanding is not entered from AirSwitchFeet here.
                if (!iFlipTrick && !iFlipPressedThisState && !iSpinHeldThisState && !iLeft && !iRight && iBackward)
                {
                    lState = Loco.AirSwitchFeet;
                }
                else if (iLandTriggered && lState != Loco.AirSwitchFeet)
                {
                    this.lState = Skater.Loco.Prelanding;
                }
			}
		}
        else if (this.lState == Skater.Loco.Prelanding || this.lState == Skater.Loco.VertPrelanding)
        {
            if(this.iBounce)
            {
                this.lState = Skater.Loco.AirBouncing;
            }
            else if (iWheelCollided)
            {
                // Touching a vertical surface from ordinary Prelanding leads to VertAir instead of
                // a landing; from VertPrelanding it lands.
                if (iVert && lState != Skater.Loco.VertPrelanding)
                {
                    lState = Skater.Loco.VertAir;
                }
                else
                {
                    lState = LandOrBail();
                }
            }
            else if (!iLandTriggered)
            {
                // Losing the landing trigger before contact returns to Falling.
                lState = Skater.Loco.Falling;
            }
            else if(!iFlipPressedThisState && !iFlipTrick && iBackward && locoTimer > locoMinTime && !iVert)
            {
                lState = Loco.AirSwitchFeet;
                Util.DebugLog("AirSwitchFeet " + iBackward);
            }
            else if (!iFlipPressedThisState && !iFlipTrick && iBackward && locoTimer > locoMinTime && iVert)
            {
                lState = Loco.VertSwitchFeet;
            }
            // Separate if after the chain, so a grind catch overrides every result chosen above
            // for the prelanding states, including AirBouncing.
            if (iGrind && Mathf.Abs(boardEulerAngle) < 60)
            {
                lState = Loco.Grinding;
            }
        }
		else if(iCurbCollide && velocity.magnitude > 3)// lead back into its state later
		{
            // A curb hit above speed 3 preempts every state handled below this point; the crouch
            // states are left as they are.
            if (lState != Loco.OllieCrouch && lState != Loco.NollieCrouch)
            {
                this.lState = Skater.Loco.CurbPop;
            }
		}
        else if (this.lState == Skater.Loco.LandingGood)
        {
            // Nothing changes until the animation allows leaving the landing. After 0.25 seconds
            // the default is Coasting, and before that a backward skater switches feet, but when
            // the skater is not even slightly backward the block below can override either choice.
            if (animationComponent.CanExitLanding())
            {
                if (locoTimer > 0.25f)
                {
                    this.lState = Loco.Coasting;
                }
                else if (!iStopped && iBackward)
                {
                    this.lState = Skater.Loco.SwitchFeet;
                }
                if (!iSlightlyBackward)
                {
                    if (!iWheelCollided && locoMinTime < locoTimer)
                    {
                        this.lState = Skater.Loco.Falling;
                    }
                    else if (iAir && locoMinTime < locoTimer)
                    {
                        this.lState = Skater.Loco.PreFalling;
                    }
                    else if (locoTimer > 0.25f && iLeft && !iStopped && iCarve)
                    {
                        this.lState = Skater.Loco.CarvingLeft;
                    }
                    else if (locoTimer > 0.25f && iRight && !iStopped && iCarve)
                    {
                        this.lState = Skater.Loco.CarvingRight;
                    }
                    else if (locoTimer > 0.25f && iLeft && !iStopped)
                    {
                        this.lState = Skater.Loco.TurningLeft;
                    }
                    else if (locoTimer > 0.25f && iRight && !iStopped)
                    {
                        this.lState = Skater.Loco.TurningRight;
                    }
                    else if (iGrind && Mathf.Abs(boardEulerAngle) < 60)
                    {
                        this.lState = Skater.Loco.Grinding;
                    }
                }
            }
        }
		else if(this.lState == Skater.Loco.LandingBad)
		{
			// Two ifs again. The loop and backward checks come last, so they override any Falling
			// or PreFalling choice made just above.
			if(!this.iWheelCollided && locoMinTime < locoTimer)
			{
				this.lState = Skater.Loco.Falling;
			}
			else if(this.iAir && locoMinTime < locoTimer)
			{
				this.lState = Skater.Loco.PreFalling;
			}
			if(this.iLocoLooped)//should be a conditional turn around, to formalize switch stance facility for all turn-arounds
			{
		        this.lState = Skater.Loco.Coasting;
			}
			else if(!this.iStopped && this.iBackward)
			{
		        this.lState = Skater.Loco.SwitchFeet;
			}
		}
		else if(this.lState == Skater.Loco.PreFalling)
		{
            // From PreFalling, a jump or trick-down release still pops an Ollie and a trick-up
            // release pops a Nollie.
            if (this.iJumpReleased)
            {
                this.lState = Skater.Loco.Ollie;
            }
            else if (iTrickDownReleased)
            {
                this.lState = Loco.Ollie;
            }
            else if (iTrickUpReleased)
            {
                this.lState = Loco.Nollie;
            }
            else if (!this.iAir)
            {
                // Landing back on the ground reruns the whole transition pass from Coasting at
                // once, so a ground state can be chosen in this same tick. lastFrameLstate is not
                // taken again, so UpdateStates still sees the change from PreFalling.
                this.lState = Skater.Loco.Coasting;
                this.UpdateSkaterTransitions();
            }
			else if(this.locoTimer > this.locoMinTime && !this.iWheelCollided && this.iVert)
			{
				this.lState = Skater.Loco.VertAir;
			}
            else if (this.locoTimer > this.locoMinTime && !this.iWheelCollided)
            {
                lState = Loco.Falling;
            }
			else if(this.iGrind && Mathf.Abs(boardEulerAngle) < 60)//this transition belongs elsewhere
			{
				this.lState = Skater.Loco.Grinding;
			}
		}
		else if(this.lState == Skater.Loco.VertPreFalling)
		{
			// Vert prefall leaves for VertAir only after locoMinTime (0.15 seconds) without wheel
			// contact on vert. When it is out of the air it goes to Coasting and reruns the
			// transitions.
			if(this.locoTimer > this.locoMinTime && !this.iWheelCollided && this.iVert)
			{
				this.lState = Skater.Loco.VertAir;
			}
			else if(!this.iAir)
			{
		        this.lState = Skater.Loco.Coasting;
	        	this.UpdateSkaterTransitions();
			}
		}
		else if(this.iGrind && Mathf.Abs(boardEulerAngle) < 60)
		{
			// Grind catch for any state not handled above.
			this.lState = Skater.Loco.Grinding;
		}
		else if (this.lState == Skater.Loco.ReflectBS || this.lState == Skater.Loco.ReflectFS || this.lState == Skater.Loco.CurbPop)
		{
			// Reflects and curb pops end when their animation loops, then immediately rerun the
			// transitions from Coasting.
			if(this.iLocoLooped)
			{
				this.lState = Skater.Loco.Coasting;
				this.UpdateSkaterTransitions();
			}
		}
		else if(this.lState == Skater.Loco.VertLip)
		{
            // VertLip has a 0 to 1 second window, and past 1 second it dismounts. Before that, a
            // pending jumping.jumpLaunch pops off once locoTimer passes postReleaseTimer + 0.05,
            // and so does a jump or trick release.
            if (this.locoTimer > this.locoMaxTime)
            {
                this.lState = Loco.VertLipDismount;
            }
			else if(jumping.jumpLaunch && locoTimer > jumping.postReleaseTimer + 0.05f)
			{
				this.lState = Loco.Ollie;
			}
            else if (iJumpReleased || iTrickDownReleased)
            {
                this.lState = Loco.Ollie;
            }
            else if (iTrickUpReleased)
            {
				this.lState = Loco.Nollie;
            }
		}
		else if(this.lState == Skater.Loco.VertLipDismount)
		{
			// The dismount ends on its animation loop and offers the same pops as VertLip.
			if(this.iLocoLooped)
			{
				this.lState = Skater.Loco.Coasting;
			}
			else if(jumping.jumpLaunch && locoTimer > jumping.postReleaseTimer + 0.05f)
			{
				this.lState = Loco.Ollie;
			}
            else if (iJumpReleased || iTrickDownReleased)
            {
               this.lState = Loco.Ollie;
            }
            else if (iTrickUpReleased)
            {
				this.lState = Loco.Nollie;
            }
		}
        else if (iFail)
        {
            // Run results are checked in the order fail, gold, silver, bronze, so a fail flag wins
            // over any medal.
            this.lState = Skater.Loco.FailRun;
        }
        else if (iGold)
        {
            this.lState = Skater.Loco.GoldRun;
        }
        else if (iSilver)
        {
            this.lState = Skater.Loco.SilverRun;
        }
        else if (iBronze)
        {
            this.lState = Skater.Loco.BronzeRun;
        }
        else if (this.iAir && this.iWheelCollided)
        {
            // In the air but still touching with the wheels. Rising on a vertical surface launches
            // when upward speed beats jumping.vertLaunchSpeed, forward is pressed (iLeftUp), or a
            // jump launch is pending; otherwise it becomes a lip or a vert prefall.
            if (this.iVert && this.iUpward)
            {
                if (this.velocity.y > jumping.vertLaunchSpeed || iLeftUp || jumping.jumpLaunch)
                {
                    this.lState = Loco.VertLaunch;
                }
                else
                {
					// A board forward y over 0.9 means the board points within about 26 degrees of
					// straight up, and only then is a lip searched for with riding.VertLipFind.
					if(board.myTransform.forward.y > 0.9f)//fingerpopping at shallow angle can cause wall ride, instead of pitch snap to verticality
					{//doesnt need to be cute, if it were any other way we'd only need to debounce once, and all states would receive the same treatment
						if(riding.VertLipFind())
						{
							this.lState = Loco.VertLip;
						}
						else
						{
							this.lState = Skater.Loco.VertPreFalling;
						}
					}
					else
					{
						this.lState = Skater.Loco.VertPreFalling;
					}
                }
            }
            else if (this.iVert)
            {
                this.lState = Skater.Loco.VertPreFalling;
            }
            else if (!this.iLandAhoy)
            {
                // Only taken when land-ahoy is not sensed. With it set, no branch here assigns
                // lState and the current state is kept.
                this.lState = Skater.Loco.PreFalling;
            }

        }
        else if (this.iAir)
        {
            // Fully airborne: on a ground-snapped vertical surface, rising launches and anything
            // else vert-prefalls; everywhere else the state is Falling.
            if (this.groundSnapping && this.iVert)
            {
                if (this.iUpward)
                {
                    this.lState = Skater.Loco.VertLaunch;
                }
                else
                {
                    this.lState = Skater.Loco.VertPreFalling;
                }
            }
            else
            {
                this.lState = Skater.Loco.Falling;
            }
        }
        else if (this.riding.wallRideSenseTimer > this.wallRideSenseTime)
        {
            // Only reached out of the air, since every airborne case matched above. Wall-ride time
            // over wallRideSenseTime (0.5 seconds) drops into VertPreFalling.
            this.lState = Skater.Loco.VertPreFalling;
		}
		else if (this.lState == Skater.Loco.ToeBouncing || this.lState == Skater.Loco.ChestBouncing)
        {
            // Bounces end on the animation loop or after 1 second, turning around if the skater is
            // moving and facing backward.
            if (this.iLocoLooped || this.locoTimer > 1.0f)
            {
                if (!this.iStopped && this.iBackward)
                {
                    this.lState = Skater.Loco.SwitchFeet;
                }
                else
                {
                    this.lState = Skater.Loco.Coasting;
                }
            }
        }
        else if (this.iBounce && this.iChestBounce)
        {
            this.lState = Loco.ChestBouncing;
        }
        else if (this.iBounce && this.lState != Skater.Loco.CurbPop && !this.iPipeDown && !this.iPipeUp)
        {
            // A toe bounce is not started from a curb pop or while the pipe-down or pipe-up senses
            // are set.
            this.lState = Skater.Loco.ToeBouncing;

        }
		else if(this.iReflectBS)
		{
			this.lState = Skater.Loco.ReflectBS;
		}
		else if(this.iReflectFS)
		{
			this.lState = Skater.Loco.ReflectFS;
		}
		else if((this.iJumpReleased && !this.iLipApproach && (!this.iLeft || !this.iRight)) || this.jumping.jumpLaunch && !this.iJumpHeld)//when not holding, no more air spins, mutual exclusive with spins? allows top velocity/height combo for pictures sake
		{//pre fall time added, for now, before adding 'flatspin' condition below - 130255 This minimized some annoyance of tapping journey and throwing spinning air
            // Ollie on jump release unless a lip is near or both turns are held, or when a pending
            // jump launch finds the jump button no longer held. && binds tighter than ||, so the
            // second half stands on its own.
            this.lState = Skater.Loco.Ollie;
		}
		else if(iLeftDown && iLeft && this.speed > riding.powerCarveMinSpeed && iCanSlide)
		{
			// A power carve needs iLeftDown, a turn direction, speed above
			// riding.powerCarveMinSpeed and iCanSlide. These entry branches come before the
			// power-carve states' own exit checks, so while the conditions hold, the same state is
			// simply chosen again.
			this.lState = Skater.Loco.PowerCarvingLeft;
		}
        else if (iLeftDown && iRight && this.speed > riding.powerCarveMinSpeed && iCanSlide)
        {
			this.lState = Skater.Loco.PowerCarvingRight;
        }
		else if(this.lState == Skater.Loco.PowerCarvingLeft)
		{
			// Any lapse in the entry conditions, a stop, or the animation loop drops back to a
			// normal carve in the same direction.
			if(!iLeftDown || !iLeft || iStopped || iLocoLooped || !iCanSlide)
			{
				this.lState = Skater.Loco.CarvingLeft;
			}
		}
		else if(this.lState == Skater.Loco.PowerCarvingRight)
		{
			if(!iLeftDown || !iRight || iStopped || iLocoLooped || !iCanSlide)
			{
				this.lState = Skater.Loco.CarvingRight;
			}
		}
		else if(this.lState == Skater.Loco.PowerCarvingLeftPost)
		{
			// The post states end after their 0.3 second maximum.
			if(locoTimer > locoMaxTime)
			{
				this.lState = Skater.Loco.Coasting;
			}
		}
		else if(this.lState == Skater.Loco.PowerCarvingRightPost)
		{
			if(locoTimer > locoMaxTime)
			{
				this.lState = Skater.Loco.Coasting;
			}
		}
		else if(iSoftLeftways && !iStopped)
		{
			// Soft sideways travel turns into a skid for every state handled below this point,
			// including Braking and the riding states.
			this.lState = Skater.Loco.SkidLeft;
        }
        else if (iSoftRightways && !iStopped)
		{
			this.lState = Skater.Loco.SkidRight;
		}
		else if(this.lState == Skater.Loco.Braking)
		{
			// Braking ends once iLeftDown is released. While it is still held, it ends as soon as
			// the skater stops on non-vertical ground, where it becomes Chatting.
			if (!iLeftDown)
			{
                if (iStopped && !iVert)
                {
                    this.lState = Skater.Loco.Chatting;
                }
                else
                {
                    this.lState = Skater.Loco.Coasting;
                }
			}
            else if (iStopped && !iVert)
            {
                this.lState = Skater.Loco.Chatting;
            }
        }
        else if (this.lState == Skater.Loco.SwitchFeet)
        {
            // SwitchFeet runs until its animation loops.
            if (this.iLocoLooped)
            {
                this.lState = Skater.Loco.Coasting;
            }
        }
        else if (!this.iStopped && this.iBackward)
        {
            // Any remaining state that is moving and facing backward turns around.
            this.lState = Skater.Loco.SwitchFeet;
        }
        else if (this.lState == Skater.Loco.OllieCrouch)
        {
            // A pending jump launch pops an Ollie once locoTimer passes postReleaseTimer + 0.05,
            // unless a lip is near. With no launch pending and the jump released by that time, the
            // crouch is dropped for Coasting.
            if (!iLipApproach && jumping.jumpLaunch && locoTimer > jumping.postReleaseTimer + 0.05f)
            {
                this.lState = Loco.Ollie;
            }
            if (!this.jumping.jumpLaunch && this.locoTimer > jumping.postReleaseTimer + 0.05f && !iJumpHeld)
            {
                this.lState = Skater.Loco.Coasting;
            }
        }
        else if (this.lState == Skater.Loco.Gliding)
        {
            // Gliding checks the crouch first, then a carve over a plain turn in each direction,
            // and returns to Coasting once forward (iLeftUp) is released.
            if (this.iJumpHeld)
            {
                this.lState = Skater.Loco.OllieCrouch;
            }
            else if (this.iLeft && this.iCarve)
            {
                this.lState = Skater.Loco.CarvingLeft;
            }
            else if (this.iRight && this.iCarve)
            {
                this.lState = Skater.Loco.CarvingRight;
            }
            else if (this.iLeft)
            {
                this.lState = Skater.Loco.TurningLeft;
            }
            else if (this.iRight)
            {
                this.lState = Skater.Loco.TurningRight;
            }
            else if (!this.iLeftUp)
            {
                this.lState = Skater.Loco.Coasting;
            }
        }
        else if (this.lState == Skater.Loco.Coasting)
        {
            if (this.iJumpHeld)//player is building up to an impulse by holding the loft input
            {
                this.lState = Skater.Loco.OllieCrouch;
            }
            else if(this.iLeftUp && !iLeft && !iRight)
            {
                this.lState = Skater.Loco.Gliding;
            }
            else if (!this.iStopped)//player likes his ski, lets do some more skiing
            {
                if (this.iLeft && this.iCarve)//all equally weighted
                {
                    this.lState = Skater.Loco.CarvingLeft;
                }
                else if (this.iRight && this.iCarve)
                {
                    this.lState = Skater.Loco.CarvingRight;
                }
                else if (this.iLeft)
                {
                    this.lState = Skater.Loco.TurningLeft;
                }
                else if (this.iRight)
                {
                    this.lState = Skater.Loco.TurningRight;
                }
                else
                {
                    this.lState = Skater.Loco.Coasting;
                }
            }
            else if(this.iLeft && !iRight && iCarve)//LEFT skater is fixated in a direction that isnt the one his ski is pointing, while not coluding before (cant believe I used the word "coluding")
            {//balanced desire and player displeasure, one wonders where does the player want skatr to be heading?
                this.lState = Skater.Loco.StandTurningLeft;
            }
            else if (this.iRight && !iLeft && iCarve)
            {
                this.lState = Skater.Loco.StandTurningRight;
            }
        }
        else if (this.iLeft && !this.iRight && !this.iStopped && iCarve)//left
		{
			// Catch-all for states not handled above. With exactly one direction held and the
			// skater moving, it carves when iCarve is set and otherwise makes a plain turn.
			this.lState = Skater.Loco.CarvingLeft;
		}
		else if(this.iRight && !this.iLeft && !this.iStopped && iCarve)//right
		{
			this.lState = Skater.Loco.CarvingRight;
		}
		else if(this.iLeft && !this.iRight && !this.iStopped)//left
		{
			this.lState = Skater.Loco.TurningLeft;
		}
        else if (this.iRight && !this.iLeft && !this.iStopped)//right
		{
			this.lState = Skater.Loco.TurningRight;
		}
		else if(this.iStopped && this.iJumpHeld && !animationComponent.IsDownHillLandPlaying())//robbed him of idle crouch
		{
			// A stopped skater holding jump crouches, unless the downhill landing animation is
			// still playing.
			this.lState = Skater.Loco.OllieCrouch;
		}
        else if (this.iStopped && !iVert)
        {
            // Stopped on non-vertical ground: one direction held turns on the spot, and anything
            // else gives Coasting.
            if (this.iLeft && !iRight)
            {
                this.lState = Skater.Loco.StandTurningLeft;
            }
            else if (this.iRight && !iLeft)
            {
                this.lState = Skater.Loco.StandTurningRight;
            }
            else
            {
                this.lState = Skater.Loco.Coasting;
            }
        }
        else
        {
			// Fallback when nothing else matched, for example when moving with both turns held.
			this.lState = Skater.Loco.Coasting;
		}


        // Holding both directions sets neither flag, so UpdateLocoParams leaves idealTurn at 0.
        if (this.iLeft && !this.iRight)
        {
            this.turnLeft = true;
        }
        if (this.iRight && !this.iLeft)
        {
            this.turnRight = true;
        }

        if (this.iLeftUp)
        {
            this.pressingForward = true;
        }
        else
        {
            this.pressingForward = false;
        }

        if (this.iFlipForward)
        {
            this.flipForward = true;
        }
        if (this.iFlipBack)
        {
            this.flipBack = true;
        }
        if (this.iAerialForward)
        {
            this.aerialForward = true;
        }
        if (this.iAerialBack)
        {
            this.aerialBack = true;
        }
        if (this.iLandAhoy)
        {
            this.landAhoy = true;
        }
        else
        {
            this.landAhoy = false;
        }
        // airBorne is taken last, so InGroundContact reflects this pass's air sense.
        this.airBorne = this.iAir;
    }

    /// <summary>
    /// Static scratch vectors used by MirrorRotation and MirrorPosition; each call overwrites them.
    /// </summary>
    static Vector3 rotationFlipApplyEuler;
    static Vector3 positionSign;

    /// <summary>
    /// Chooses the touch-down state. The result is Bailing when speed into the ground exceeds the
    /// allowed landing speed, SkidLeft or SkidRight when the board lies too far across the
    /// direction of travel, LandingBad for a hard but straight landing, and LandingGood otherwise.
    /// </summary>
    Skater.Loco LandOrBail()
    {
        // The allowed landing speed grows with the square root of the toughness stat. The factor
        // sqrt(stat)/10 is 0.1 at stat 1, 0.5 at 25 and 1.0 at 100, giving Level1 + factor *
        // (Level100 - Level1). A BoardStats component replaces this with its own value.
        float maxLanding = jumping.maxLandingSpeedLevel1
            + (jumping.maxLandingSpeedLevel100 - jumping.maxLandingSpeedLevel1)
            * Mathf.Sqrt(SkaterRPG.toughnessStat) / 10;
        if (stats != null)
        {
            maxLanding = stats.MaxLandingSpeed();
        }
        // Rock ground allows only a fifth of that speed.
        if (board.GetGroundTerrain() == TerrainType.Rock)
        {
            maxLanding = maxLanding / 5;//*1.5 at level 100
        }
        // Velocity along the ground normal is negative when moving into the surface. For example,
        // falling at (0, -12, 5) onto flat ground gives -12, and with maxLanding 10 the skater
        // bails.
        float impact = Vector3.Dot(velocity, board.groundNormal);
        if (-impact > maxLanding)
        {
            Util.DebugLog("splat impact " + impact + " maxLanding " + maxLanding + " vel " + velocity + " board normal " + board.groundNormal);
            return Skater.Loco.Bailing;
        }
        Vector3 projVel = Util.ProjectOntoPlane(velocity, board.groundNormal).normalized;
        Vector3 projBoardForward = Util.ProjectOntoPlane(myTransform.forward, board.groundNormal).normalized;
        // forwardness is the cosine between the flattened board forward and the flattened travel.
        // Any value between -0.9 and 0.9, that is more than about 26 degrees off the line in
        // either direction, gives a skid, so a board lined up backward along travel does not skid.
        float forwardness = Vector3.Dot(projBoardForward.normalized, projVel.normalized);
        // The sign against the skater's right picks the skid side; positive means travel toward
        // the right.
        float horiz = Vector3.Dot(myTransform.right, projVel);
        if (forwardness < 0.9f && forwardness > -0.9f)
        {
            if (horiz > 0.0f)
            {
                return Skater.Loco.SkidRight;
            }
            return Skater.Loco.SkidLeft;
        }
        else if(lState != Loco.Prelanding || iVert)
        {
            // The hard-landing check is skipped only for a non-vertical Prelanding. From any other
            // state, or on vert, speed into the ground over 10 gives LandingBad.
            if (-impact > 10)
            {
                return Skater.Loco.LandingBad;
            }
        }
        return Skater.Loco.LandingGood;
    }

	/// <summary>
	/// Builds the per-state flag table and finally points currentState at the entry for the current
	/// lState. Entries not assigned here stay null, and only groundSnapping and sNoGood check for a
	/// null currentState, so every state that can be entered needs a line here.
	/// </summary>
	void InitializeStates()
	{
		this.state = new SkState[(int)Skater.Loco.NUM_STATES];
		// The bail, run-out and jump-out states stop IK and mark the skater off the board;
		// RunningOut also turns gravity off.
		this.state[(int)Skater.Loco.Bailing] = new SkState(SkState.Flags.STOP_IK |
															SkState.Flags.OFF_BOARD);
		this.state[(int)Skater.Loco.RunningOut] = new SkState(SkState.Flags.STOP_IK |
                                                            SkState.Flags.NO_GRAV |
															SkState.Flags.OFF_BOARD);
		this.state[(int)Skater.Loco.JumpingOut] = new SkState(SkState.Flags.STOP_IK |
															SkState.Flags.OFF_BOARD);
		this.state[(int)Skater.Loco.ToeBouncing] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.ChestBouncing] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.ReflectFS] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.ReflectBS] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.CurbPop] = new SkState(SkState.Flags.ON_BACK_WHEELS);
		this.state[(int)Skater.Loco.Braking] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.Chatting] = new SkState(SkState.Flags.ON_BACK_WHEELS |
															SkState.Flags.STOP_IK);
		this.state[(int)Skater.Loco.CarvingLeft] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.CarvingRight] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.SkidLeft] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.SkidRight] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.Coasting] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.FSGrabCrouch] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.BSGrabCrouch] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.DoubleGrabCrouch] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.OllieCrouch] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.StartRun] = new SkState(SkState.Flags.LANDING |
															SkState.Flags.NO_TURN);
		this.state[(int)Skater.Loco.FailRun] = new SkState(SkState.Flags.GROUND_SNAPPING |
                                                            SkState.Flags.NO_TURN |
                                                            SkState.Flags.STOP_IK);
		this.state[(int)Skater.Loco.GoldRun] = new SkState(SkState.Flags.GROUND_SNAPPING |
                                                            SkState.Flags.NO_TURN |
                                                            SkState.Flags.STOP_IK);
		this.state[(int)Skater.Loco.SilverRun] = new SkState(SkState.Flags.GROUND_SNAPPING |
                                                            SkState.Flags.NO_TURN |
                                                            SkState.Flags.STOP_IK);
		this.state[(int)Skater.Loco.BronzeRun] = new SkState(SkState.Flags.GROUND_SNAPPING |
                                                            SkState.Flags.NO_TURN |
                                                            SkState.Flags.STOP_IK);
		this.state[(int)Skater.Loco.Dismounting] = new SkState(SkState.Flags.TORSO_TRACKING |
															SkState.Flags.NO_TURN);
		// A flag value of 0 means no special behaviour. Falling and AirSwitchFeet then turn
		// through jumping.Turn by way of JumpState, while AirBouncing, which is outside that set,
		// gets zero rotation speeds.
		this.state[(int)Skater.Loco.AirBouncing] = new SkState(0);
		this.state[(int)Skater.Loco.Falling] = new SkState(0);
		this.state[(int)Skater.Loco.AirSwitchFeet] = new SkState(0);
        this.state[(int)Skater.Loco.Gliding] = new SkState(SkState.Flags.GROUND_SNAPPING);
		// Grinding ignores board rotation from collisions and ignores turn input, while tracking
		// the torso.
		this.state[(int)Skater.Loco.Grinding] = new SkState(SkState.Flags.GRINDING |
															SkState.Flags.NO_BOARD_ROT_FROM_COLL |
															SkState.Flags.TORSO_TRACKING |
															SkState.Flags.NO_TURN);
		this.state[(int)Skater.Loco.Idling] = new SkState(SkState.Flags.GROUND_SNAPPING |
															SkState.Flags.LANDING);
		this.state[(int)Skater.Loco.Kicking] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.LandingGood] = new SkState(SkState.Flags.GROUND_SNAPPING |
															SkState.Flags.LANDING);
		this.state[(int)Skater.Loco.LandingBad] = new SkState(SkState.Flags.GROUND_SNAPPING |
															SkState.Flags.LANDING);
		// Only Ollie also ignores ground-snap collision; Nollie has just the first two flags.
		this.state[(int)Skater.Loco.Ollie] = new SkState(SkState.Flags.NO_BOARD_ROT_FROM_COLL |
															SkState.Flags.LAUNCHING | SkState.Flags.IGNORE_GROUND_SNAP_COLLISION);
		this.state[(int)Skater.Loco.Nollie] = new SkState(SkState.Flags.NO_BOARD_ROT_FROM_COLL |
															SkState.Flags.LAUNCHING);
		this.state[(int)Skater.Loco.OllieFromGrind] = new SkState(SkState.Flags.TORSO_TRACKING |
															SkState.Flags.NO_TURN);
		this.state[(int)Skater.Loco.NollieFromGrind] = new SkState(SkState.Flags.TORSO_TRACKING |
															SkState.Flags.NO_TURN);
		this.state[(int)Skater.Loco.PowerCarvingLeft] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.PowerCarvingRight] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.PowerCarvingLeftPost] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.PowerCarvingRightPost] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.PreFalling] = new SkState(SkState.Flags.TORSO_TRACKING |
															SkState.Flags.IGNORE_GROUND_SNAP_COLLISION);
		this.state[(int)Skater.Loco.VertPreFalling] = new SkState(SkState.Flags.TORSO_TRACKING |
															SkState.Flags.IGNORE_GROUND_SNAP_COLLISION);
		this.state[(int)Skater.Loco.Prelanding] = new SkState(SkState.Flags.LANDING);
		this.state[(int)Skater.Loco.VertPrelanding] = new SkState(SkState.Flags.LANDING);
		this.state[(int)Skater.Loco.StandTurningLeft] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.StandTurningRight] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.ManualHeel] = new SkState(SkState.Flags.GROUND_SNAPPING |
															SkState.Flags.ON_BACK_WHEELS |
															SkState.Flags.STOP_IK);
		this.state[(int)Skater.Loco.ManualNose] = new SkState(SkState.Flags.GROUND_SNAPPING |
															SkState.Flags.ON_FRONT_WHEELS |
															SkState.Flags.STOP_IK);
		this.state[(int)Skater.Loco.ManualOutro] = new SkState(SkState.Flags.GROUND_SNAPPING |
															SkState.Flags.LANDING);
		this.state[(int)Skater.Loco.SwitchFeet] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.VertSwitchFeet] = new SkState(SkState.Flags.VERTICAL);
		this.state[(int)Skater.Loco.TurningLeft] = new SkState(SkState.Flags.GROUND_SNAPPING);
		this.state[(int)Skater.Loco.TurningRight] = new SkState(SkState.Flags.GROUND_SNAPPING);
		// VertAir counts as a landing state as well as a vertical one, while VertLaunch ignores
		// turn input and ground-snap collision.
		this.state[(int)Skater.Loco.VertAir] = new SkState(SkState.Flags.LANDING |
															SkState.Flags.VERTICAL |
															SkState.Flags.TORSO_TRACKING);
		this.state[(int)Skater.Loco.VertLaunch] = new SkState(SkState.Flags.LAUNCHING |
															SkState.Flags.VERTICAL |
															SkState.Flags.TORSO_TRACKING |
															SkState.Flags.NO_TURN |
															SkState.Flags.IGNORE_GROUND_SNAP_COLLISION);
		this.state[(int)Skater.Loco.VertLip] = new SkState(SkState.Flags.NO_BOARD_ROT_FROM_COLL |
															SkState.Flags.VERTICAL |
															SkState.Flags.TORSO_TRACKING);
		this.state[(int)Skater.Loco.VertLipDismount] = new SkState(SkState.Flags.LANDING);

        this.currentState = this.state[(int)this.lState];
	}

	/// <summary>
	/// When lState differs from lastFrameLstate, runs the old state's exit hook and then the new
	/// state's entry hook, followed by the per-state update; it returns true when the state
	/// changed. ExitLocoState keys on lastFrameLstate and EnterLocoState on lState, so both fields
	/// must be as UpdateTransitions left them.
	/// </summary>
	public override bool UpdateStates()
	{
		bool retVal = false;
		if(this.lState != this.lastFrameLstate)// state has just changed
		{
			this.ExitLocoState();
			this.EnterLocoState();
            // A switch between Falling and VertAir, in either direction, still runs exit and entry
            // but returns false and skips UpdateLocoState for that tick.
            if (this.lState == Skater.Loco.Falling || this.lState == Skater.Loco.VertAir)
            {
                if(this.lastFrameLstate == Skater.Loco.Falling || this.lastFrameLstate == Skater.Loco.VertAir)
                {
					return false;// better not go any further though
                }
            }
			retVal = true;
		}
		this.UpdateLocoState();//for animation reasons, the proper time for skate to do his looping state stuff is at enterloco or exitloco state functions, not update

		return retVal;
	}

    // Checks the last state and the current state to see if we're in the same animation group 
    // i.e. if we need to maintain the animation time of the last state, TurnLeft <-> CarveLeft
    bool InSharedStateGroup()
    {
        // Compares lastState with lState. TurningLeft with CarvingLeft, or TurningRight with
        // CarvingRight, in either order or as the same state, counts as one group, and
        // EnterLocoState then keeps locoTimer running; TurningLeft to CarvingLeft, for example,
        // continues the timer instead of restarting it at 0.
        switch (this.lastState)
        {
            case Skater.Loco.TurningLeft:
            case Skater.Loco.CarvingLeft:
                switch (this.lState)
                {
                    case Skater.Loco.TurningLeft:
                    case Skater.Loco.CarvingLeft:
                        return true;
                    default:
                        return false;
                }
            case Skater.Loco.TurningRight:
            case Skater.Loco.CarvingRight:
                switch (this.lState)
                {
                    case Skater.Loco.TurningRight:
                    case Skater.Loco.CarvingRight:
                        return true;
                    default:
                        return false;
                }
            default:
                break;
        }
        return false;
    }

    //timer transition
	private void EnterLocoState()//once, when a new hub state is entered
	{
		// Runs once per entry: swaps currentState to the new state's entry, sets the state's time
		// window, and calls the sub-component's entry hook. currentState has to be swapped before
		// groundSnapping is read below, because that property reads the new entry.
		this.riding.currentfacingMode = riding.defaultFacingMode;
        if (this.debug == true)
        {
            Util.DebugLog("Enter state " + this.lState + " boardY " + this.board.GetGroundNormal().y + " lastTimer " + this.locoTimer + " vel " + this.velocity);
        }
        this.currentState = this.state[(int)this.lState];
        this.locoMinTime = 0.0f;
        this.locoMaxTime = 0.0f;
        if (!InSharedStateGroup())
        {
            this.locoTimer = 0.0f;
        }
        this.animFlag = false;
		this.interpBoardRot = false;
        // New ground-snapping states clear the grinding kill flag.
        if (groundSnapping)
        {
            this.killGrinding = false;
        }
		// The first switch sets (locoMinTime, locoMaxTime). States without a case, such as the
		// plain turns and carves, keep 0 and 0.
		switch(this.lState)
		{
            case Skater.Loco.Kicking:
                // Kicking and power carving read their windows from Riding, the ollies from
                // Jumping, and the bounce states from Bailing, so tuning those values changes
                // transition timing here.
                this.EnterLocoParams(riding.kickMinTime, riding.kickMaxTime);
                break;
            case Skater.Loco.PreFalling:
                this.EnterLocoParams(0.15f, 0);
                break;
            case Skater.Loco.VertPreFalling:
                this.EnterLocoParams(0.15f, 0);
                break;
            case Skater.Loco.Falling:
                this.EnterLocoParams(0.4f, 0);
                break;
			case Skater.Loco.Prelanding:
				this.EnterLocoParams(0, 0.25f);
				break;
			case Skater.Loco.VertPrelanding:
				this.EnterLocoParams(0, 0.25f);
				break;
            case Skater.Loco.LandingGood:
                this.EnterLocoParams(0.25f, 0.25f);
                break;
            case Skater.Loco.LandingBad:
                this.EnterLocoParams(0.25f, 0.25f);
                break;
            case Skater.Loco.Grinding:
                this.EnterLocoParams(0.05f, 0);
                break;
            case Skater.Loco.Braking:
                this.EnterLocoParams(0.3f, 0);
                break;
            case Skater.Loco.Chatting:
                this.EnterLocoParams(0.3f, 0);
                break;
            case Skater.Loco.TurningLeft:
                break;
            case Skater.Loco.TurningRight:
                break;
            case Skater.Loco.CarvingLeft:
                break;
            case Skater.Loco.CarvingRight:
                break;
            case Skater.Loco.PowerCarvingLeft:
                this.EnterLocoParams(riding.slideMinTime, riding.slideTurnTime);
                break;
            case Skater.Loco.PowerCarvingRight:
                this.EnterLocoParams(riding.slideMinTime, riding.slideTurnTime);
                break;
            case Skater.Loco.PowerCarvingLeftPost:
                this.EnterLocoParams(0, 0.3f);
                break;
            case Skater.Loco.PowerCarvingRightPost:
                this.EnterLocoParams(0, 0.3f);
                break;
            case Skater.Loco.StandTurningLeft:
                this.EnterLocoParams(0.3f, 0);
                break;
            case Skater.Loco.StandTurningRight:
                this.EnterLocoParams(0.3f, 0);
                break;
            case Skater.Loco.SkidLeft:
				this.EnterLocoParams(0, 0);
				break;
			case Skater.Loco.SkidRight:
				this.EnterLocoParams(0, 0);
				break;
            case Skater.Loco.FSGrabCrouch:
                this.EnterLocoParams(0.2f, 0);
                break;
            case Skater.Loco.BSGrabCrouch:
                this.EnterLocoParams(0.2f, 0);
                break;
            case Skater.Loco.DoubleGrabCrouch:
                this.EnterLocoParams(0.2f, 0);
                break;
            case Skater.Loco.OllieCrouch:
                this.EnterLocoParams(0.2f, 0);
                break;
            case Skater.Loco.NollieCrouch:
                this.EnterLocoParams(0.2f, 0);
                break;
            case Skater.Loco.OllieFromGrind:
                this.EnterLocoParams(this.jumping.ollieMinTime, this.jumping.ollieMaxTime);
                break;
            case Skater.Loco.Ollie:
                this.EnterLocoParams(this.jumping.ollieMinTime, this.jumping.ollieMaxTime);
                break;
            case Skater.Loco.CurbPop:
                this.EnterLocoParams(0, this.riding.curbPopTime);
                break;
            case Skater.Loco.NollieFromGrind:
                this.EnterLocoParams(this.jumping.ollieMinTime, this.jumping.ollieMaxTime);
                break;
            case Skater.Loco.Nollie:
                this.EnterLocoParams(this.jumping.ollieMinTime, this.jumping.ollieMaxTime);
                break;
            case Skater.Loco.Bailing:
                this.EnterLocoParams(0, 2.5f);//no more constant, provide 'enough time' to find your way out of the ragdoll state-top magnitude and charge up?
                break;
            case Skater.Loco.RunningOut:
                this.EnterLocoParams(0, 0);//no more constant, provide 'enough time' to find your way out of the ragdoll state-top magnitude and charge up?
                break;
            case Skater.Loco.JumpingOut:
                this.EnterLocoParams(0, 0);//no more constant, provide 'enough time' to find your way out of the ragdoll state-top magnitude and charge up?
                break;
            case Skater.Loco.AirBouncing:
                this.EnterLocoParams(0.1f, 0);
                break;
            case Skater.Loco.ToeBouncing:
                this.EnterLocoParams(0, this.bailing.bounceMaxTime);
                break;
            case Skater.Loco.ChestBouncing:
                this.EnterLocoParams(0, this.bailing.bounceMaxTime);
                break;
            case Skater.Loco.Dismounting:
                this.EnterLocoParams(0.25f, 0.5f);//super dooper
                break;
            case Skater.Loco.VertLaunch:
                this.EnterLocoParams(0.1f, 0);
                break;
            case Skater.Loco.VertAir:
                this.EnterLocoParams(0.5f, 0);
                break;
            case Skater.Loco.VertLip:
                this.EnterLocoParams(0, 1);//add to transitions?
                break;
            case Skater.Loco.VertLipDismount:
                this.EnterLocoParams(0, 1);//fixed
                break;
            case Skater.Loco.ManualNose:
                this.EnterLocoParams(0, 1);//fixed
                break;
            case Skater.Loco.ManualHeel:
                this.EnterLocoParams(0, 1);//fixed
                break;
            case Skater.Loco.ManualOutro:
                this.EnterLocoParams(0.01f, 0.2f);
                break;
            case Skater.Loco.Gliding:
                this.EnterLocoParams(0, 0.2f);
                break;
		}
		// The second switch calls each state's entry hook on the owning component; states without
		// a case have none.
		switch(this.lState)
		{
            case Skater.Loco.VertPreFalling:
                this.jumping.VertPreFallEnter();
                break;
            case Skater.Loco.PreFalling:
                riding.PreFallEnter();
                break;
            case Skater.Loco.LandingGood:
				this.jumping.Landing();
                break;
            case Skater.Loco.LandingBad:
                jumping.BadLanding();
                break;
            case Skater.Loco.SkidLeft:
				jumping.BadLanding();
				break;
			case Skater.Loco.SkidRight:
				jumping.BadLanding();
				break;
            case Skater.Loco.Grinding:
                this.grinding.GrindStart();
                break;
            case Skater.Loco.OllieFromGrind:
                this.jumping.JumpFromGrind(Skater.TrickType.Ollie);
                break;
            case Skater.Loco.Ollie:
                this.jumping.JumpFromGround(Skater.TrickType.Ollie);
                break;
            case Skater.Loco.Falling:
                jumping.FallEnter();
                break;
			case Skater.Loco.Prelanding:
				this.jumping.PrelandingEnter();
				break;
            case Skater.Loco.CurbPop:
                jumping.CurbPopEnter();
                break;
            case Skater.Loco.Bailing:
                this.bailing.Bail();
                break;
            case Skater.Loco.RunningOut:
                this.bailing.RunOutEnter();
                break;
            case Skater.Loco.JumpingOut:
                this.bailing.JumpOutEnter();
                break;
            case Skater.Loco.ToeBouncing:
            case Skater.Loco.ChestBouncing:
                this.bailing.Bounce();
                break;
            case Skater.Loco.AirBouncing:
                this.bailing.Bounce();//brilliant
                break;
            case Skater.Loco.Dismounting:
                grinding.Dismount();
                break;
            case Skater.Loco.VertAir://Same for pre-fall...
				this.jumping.VertAirEnter();
				break;
            case Skater.Loco.VertLaunch:
                this.jumping.VertLaunch();
                break;
            case Skater.Loco.VertLip:
                this.riding.VertLipEnter();
                break;
            case Skater.Loco.VertLipDismount:
                this.riding.VertLipDismountEnter();
                break;
            case Skater.Loco.VertPrelanding:
                this.jumping.PrelandingEnter();
                break;
            case Skater.Loco.AirSwitchFeet:
            case Skater.Loco.VertSwitchFeet:
                // Switch-feet in the air turns about the skater's own up (AirTurnAround), while on
                // the ground it turns about the ideal up (TurnAround); both toggle fakey.
                this.AirTurnAround();
                break;
            case Skater.Loco.SwitchFeet:
                this.TurnAround();
                break;
            case Skater.Loco.OllieCrouch:
            case Skater.Loco.NollieCrouch:
                this.riding.CrouchEnter();
                break;
            case Skater.Loco.Gliding:
                break;
            case Skater.Loco.StandTurningLeft:
            case Skater.Loco.StandTurningRight:
                break;
            case Skater.Loco.Chatting:
                // Sets ON_BACK_WHEELS on Chatting's entry, which InitializeStates already gives
                // it.
                this.onBackWheels = true;
                break;
            case Skater.Loco.Coasting:
                this.riding.CoastEnter();
                break;
            case Skater.Loco.PowerCarvingLeft:
                this.riding.PowerCarveEnter();
                break;
            case Skater.Loco.PowerCarvingRight:
                this.riding.PowerCarveEnter();
                break;
            case Skater.Loco.PowerCarvingLeftPost:
                this.riding.PowerCarvePostEnter();
                break;
            case Skater.Loco.PowerCarvingRightPost:
                this.riding.PowerCarvePostEnter();
                break;
        }
	}
	
    //timer transition
    // once, upon hub state change, exit the current state
	private void ExitLocoState()
	{
		// Keyed on lastFrameLstate, the state at the start of the tick. It runs before
		// EnterLocoState, so the old entry is still currentState; that is why the stopIK = false
		// for Kicking lands on Kicking's flags.
		switch(this.lastFrameLstate)
		{
            case Skater.Loco.Grinding:
                this.grinding.GrindExit();
                break;
            case Skater.Loco.FSGrabCrouch:
            case Skater.Loco.BSGrabCrouch:
            case Skater.Loco.DoubleGrabCrouch:
            case Skater.Loco.OllieCrouch:
            case Skater.Loco.NollieCrouch:
                this.riding.CrouchExit();
                break;
            case Skater.Loco.VertLip:
                this.riding.VertLipExit();
                break;
            case Skater.Loco.Bailing:
                this.bailing.Recover();
                break;
            case Skater.Loco.RunningOut:
                this.bailing.RunOutExit();
                break;
            case Skater.Loco.JumpingOut:
                this.bailing.JumpOutExit();
                break;
			case Skater.Loco.Falling:
				this.jumping.FallingExit();
				break;
			case Skater.Loco.VertAir:
				this.jumping.VertAirExit();
				break;
            case Skater.Loco.VertLaunch:
				this.jumping.VertLaunchExit();
				break;
            case Skater.Loco.Ollie:
            case Skater.Loco.Nollie:
            case Skater.Loco.OllieFromGrind:
            case Skater.Loco.NollieFromGrind:
                this.jumping.OllieExit();
                break;
			case Skater.Loco.Prelanding:
                // should tie animation end times into resetting the tricktype
                this.trickType = Skater.TrickType.NumTricks;
				break;
            case Skater.Loco.Chatting:
                this.ChatExit();
                break;
            case Skater.Loco.Dismounting:
                this.grinding.DismountExit();
                break;
            case Skater.Loco.LandingGood:
                this.riding.LandingExit();
                break;
            case Skater.Loco.LandingBad:
                this.riding.LandingExit();
                break;
			case Skater.Loco.VertPrelanding:
                this.jumping.VertPrelandingExit();//might need breaking apart too.. then again an altered prelanding really should belong to the 'jump(trick)exit' function, the label is a little off
				break;
			case Skater.Loco.ManualHeel:
                this.riding.ManualExit();
				break;
			case Skater.Loco.ManualNose:
                this.riding.ManualExit();
				break;
            case Skater.Loco.Kicking:
                this.stopIK = false;// seems safe enough
                break;
            case Skater.Loco.PowerCarvingLeft:
            case Skater.Loco.PowerCarvingRight:
                this.riding.PowerCarveExit();
                break;
            case Skater.Loco.PowerCarvingLeftPost:
            case Skater.Loco.PowerCarvingRightPost:
                this.riding.PowerCarvePostExit();
                break;
            case Skater.Loco.Coasting:
                this.riding.CoastExit();
                break;
        }
	}
	
	//your hub state's update function
	private void UpdateLocoState()// this functionality should be absorbed into vector3.slerp as much as possible into the state update...
	{
        // The crouch and pump timers both count down by dT and stop at 0.
        this.postCrouchTimer = Mathf.Max(0.0f, this.postCrouchTimer - this.dT);
        this.postPumpTimer = Mathf.Max(0.0f, this.postPumpTimer - this.dT);


        // idealTurn and facingSpeed start from neutral values each tick; UpdateLocoParams and the
        // carve cases below overwrite them.
        this.idealTurn = 0.0f;
        this.facingSpeed = riding.idleTurnSpeed;

		// Manual acceleration scales with the square root of the ground-trick stat, like the
		// landing limit: the factor is 0.1 at stat 1, 0.5 at 25 and 1.0 at 100.
		float manualSpeed = riding.manualAccelLevel1 + (riding.manualAccelLevel100 - riding.manualAccelLevel1)
			* Mathf.Sqrt(SkaterRPG.groundTrickStat) / 10;
        // slideCatching is cleared when the previous tick did not slide; sliding is then copied to
        // slidingLastFrame and cleared for this tick.
        if (sliding)
        {
        }
        else
        {
            this.slideCatching = false;
        }
        this.slidingLastFrame = sliding;
        this.sliding = false;
		// The first switch calls UpdateLocoParams with each state's acceleration argument and turn
		// speed. Bailing and any state without a case skip it, which also skips gravity for them.
		switch(this.lState)
		{
            case Skater.Loco.Idling:
                this.UpdateLocoParams(riding.coastAccel, riding.idleTurnSpeed);
                break;
            case Skater.Loco.OllieCrouch:
                this.UpdateLocoParams(riding.glideAccel, riding.carveTurnSpeed);
                break;
            case Skater.Loco.TurningLeft:
                this.UpdateLocoParams(riding.glideTurnAccel, riding.glideTurnSpeed);
                break;
            case Skater.Loco.TurningRight:
                this.UpdateLocoParams(riding.glideTurnAccel, riding.glideTurnSpeed);
                break;
            case Skater.Loco.StandTurningLeft:
                this.UpdateLocoParams(riding.glideTurnAccel, riding.idleTurnSpeed);
                break;
            case Skater.Loco.StandTurningRight:
                this.UpdateLocoParams(riding.glideTurnAccel, riding.idleTurnSpeed);
                break;
			case Skater.Loco.CarvingLeft:
				this.UpdateLocoParams(riding.carveAccel, riding.carveTurnSpeed);
				break;
			case Skater.Loco.CarvingRight:
				this.UpdateLocoParams(riding.carveAccel, riding.carveTurnSpeed);
				break;
			case Skater.Loco.SkidLeft:
				this.UpdateLocoParams(1.0f, riding.carveTurnSpeed);
				break;
			case Skater.Loco.SkidRight:
				this.UpdateLocoParams(1.0f, riding.carveTurnSpeed);
				break;
            case Skater.Loco.PowerCarvingLeft:
                this.UpdateLocoParams(1.0f, riding.powerTurnSpeed);
                break;
            case Skater.Loco.PowerCarvingRight:
                this.UpdateLocoParams(1.0f, riding.powerTurnSpeed);
                break;
            case Skater.Loco.PowerCarvingLeftPost:
                this.UpdateLocoParams(1.0f, riding.powerTurnSpeed);
                break;
            case Skater.Loco.PowerCarvingRightPost:
                this.UpdateLocoParams(1.0f, riding.powerTurnSpeed);
                break;
            case Skater.Loco.Gliding:
                this.UpdateLocoParams(riding.glideAccel, riding.glideTurnSpeed);
                break;
			case Skater.Loco.Prelanding:
				this.UpdateLocoParams(1, 0.0f);
				break;
			case Skater.Loco.VertPrelanding:
                this.UpdateLocoParams(1, this.jumping.airTurnSpeed);
				break;
            case Skater.Loco.LandingGood:
				this.UpdateLocoParams(1, riding.carveTurnSpeed);
                break;
            case Skater.Loco.LandingBad:
				this.UpdateLocoParams(1, riding.carveTurnSpeed);
                break;
            case Skater.Loco.Coasting:
                this.UpdateLocoParams(riding.coastAccel, riding.glideTurnSpeed);
                break;
            case Skater.Loco.SwitchFeet:
                this.UpdateLocoParams(riding.coastAccel, riding.glideTurnSpeed);
                break;
            case Skater.Loco.Braking:
                this.UpdateLocoParams(1, riding.glideTurnSpeed);
                break;
            case Skater.Loco.Chatting:
                this.UpdateLocoParams(0, 0);
                break;
            case Skater.Loco.Grinding:
                this.UpdateLocoParams(1, 180);// can also be 0 to make stupid easy
                break;
            case Skater.Loco.OllieFromGrind:
                this.UpdateLocoParams(1, this.jumping.airTurnSpeed);
                break;
            case Skater.Loco.NollieFromGrind:
                this.UpdateLocoParams(1, this.jumping.airTurnSpeed);
                break;
            case Skater.Loco.Ollie:
            case Skater.Loco.Nollie:
                this.UpdateLocoParams(1, this.jumping.ollieTurnSpeed);
                break;
            case Skater.Loco.Bailing:
                break;
            case Skater.Loco.RunningOut:
                this.UpdateLocoParams(1, this.jumping.airTurnSpeed);
                break;
            case Skater.Loco.JumpingOut:
                this.UpdateLocoParams(1, this.jumping.airTurnSpeed);
                break;
            case Skater.Loco.CurbPop:
                this.UpdateLocoParams(1, riding.glideTurnSpeed);
                break;
            case Skater.Loco.ToeBouncing:
                this.UpdateLocoParams(riding.coastAccel, riding.glideTurnSpeed);
                break;
            case Skater.Loco.ChestBouncing:
                this.UpdateLocoParams(riding.coastAccel, riding.glideTurnSpeed);
                break;
            case Skater.Loco.ReflectBS:
                this.UpdateLocoParams(riding.coastAccel, riding.glideTurnSpeed);
                break;
            case Skater.Loco.ReflectFS:
                this.UpdateLocoParams(riding.coastAccel, riding.glideTurnSpeed);
                break;
            case Skater.Loco.PreFalling:
                this.UpdateLocoParams(1, this.jumping.airTurnSpeed);
                break;
            case Skater.Loco.VertPreFalling:
                this.UpdateLocoParams(1, this.jumping.airTurnSpeed);
                break;
            case Skater.Loco.Falling:
                this.UpdateLocoParams(1, this.jumping.airTurnSpeed);
                break;//these arent the times you should use to set some special wallride up the wall going max speed state
            case Skater.Loco.AirSwitchFeet:
                this.UpdateLocoParams(1, this.jumping.airTurnSpeed);
                break;//these arent the times you should use to set some special wallride up the wall going max speed state
            case Skater.Loco.VertSwitchFeet:
                this.UpdateLocoParams(1, this.jumping.vertTurnSpeed);
                break;
            case Skater.Loco.Dismounting:
                this.UpdateLocoParams(1, 180);
                break;
            case Skater.Loco.VertLaunch:
				this.UpdateLocoParams(1,0.0f);
                break;
            case Skater.Loco.VertAir:
                this.UpdateLocoParams(1, this.jumping.vertTurnSpeed);
                break;
			case Skater.Loco.VertLip:
				this.UpdateLocoParams(1, 0.0f);
				break;
			case Skater.Loco.VertLipDismount:
				this.UpdateLocoParams(1, 0.0f);
				break;
			case Skater.Loco.ManualNose:
				this.UpdateLocoParams(manualSpeed, riding.manualTurnSpeed);
				break;
			case Skater.Loco.ManualHeel:
				this.UpdateLocoParams(manualSpeed, riding.manualTurnSpeed);
				break;
			case Skater.Loco.ManualOutro:
				this.UpdateLocoParams(manualSpeed, riding.manualTurnSpeed);
				break;
			case Skater.Loco.GoldRun:
                this.UpdateLocoParams(riding.powerCarveAccel, 0);
                break;
            case Skater.Loco.SilverRun:
                this.UpdateLocoParams(riding.powerCarveAccel, 0);
                break;
            case Skater.Loco.BronzeRun:
                this.UpdateLocoParams(riding.powerCarveAccel, 0);
                break;
            case Skater.Loco.FailRun:
                this.UpdateLocoParams(riding.powerCarveAccel, 0);
                break;
        }
		// The second switch runs each state's per-tick update on the owning component.
		switch (this.lState)
		{
            case Skater.Loco.Braking:
                this.riding.BrakingUpdate();
                break;
            case Skater.Loco.Chatting:
                this.riding.ChatUpdate();
                break;
            case Skater.Loco.Idling:
                this.riding.CoastUpdate();
                break;
            case Skater.Loco.Gliding:
                this.riding.CoastUpdate();
                break;
            case Skater.Loco.Coasting:
                this.riding.CoastUpdate();
                break;
            case Skater.Loco.Kicking:
                this.riding.KickUpdate();
                break;
            case Skater.Loco.FSGrabCrouch:
                this.riding.CoastUpdate();
                break;
            case Skater.Loco.BSGrabCrouch:
                this.riding.CoastUpdate();
                break;
            case Skater.Loco.DoubleGrabCrouch:
                this.riding.CoastUpdate();
                break;
            case Skater.Loco.StandTurningLeft:
                this.riding.StandTurnUpdate();
                break;
            case Skater.Loco.StandTurningRight:
                this.riding.StandTurnUpdate();
                break;
            case Skater.Loco.PowerCarvingLeft:
                this.riding.PowerCarveUpdate();
                break;
            case Skater.Loco.PowerCarvingRight:
                this.riding.PowerCarveUpdate();
                break;
            case Skater.Loco.PowerCarvingLeftPost:
                this.riding.PowerCarvePostUpdate();
                break;
            case Skater.Loco.PowerCarvingRightPost:
                this.riding.PowerCarvePostUpdate();
                break;
            case Skater.Loco.SkidLeft:
                this.riding.SkidUpdate();
                break;
            case Skater.Loco.SkidRight:
                this.riding.SkidUpdate();
                break;
            case Skater.Loco.CarvingLeft:
                // Carving forces a full turn, replacing the input-derived idealTurn that
                // UpdateLocoParams set above.
                this.idealTurn = -1.0f;
                break;
            case Skater.Loco.CarvingRight:
                this.idealTurn = 1.0f;
                break;
            case Skater.Loco.Prelanding:
                this.jumping.PrelandingUpdate();
                break;
			case Skater.Loco.VertPrelanding:
				this.jumping.PrelandingUpdate();
				break;
            case Skater.Loco.Grinding:
                this.grinding.GrindRail(this.grindObj);
                break;
            case Skater.Loco.Nollie:
                this.jumping.OllieUpdate();
                break;
            case Skater.Loco.NollieFromGrind:
                this.jumping.OllieUpdate();
                break;
            case Skater.Loco.OllieFromGrind:
                this.jumping.OllieUpdate();
                break;
            case Skater.Loco.Ollie:
                this.jumping.OllieUpdate();
                break;
            case Skater.Loco.CurbPop:
                this.jumping.CurbPopUpdate();
                break;
            case Skater.Loco.Bailing:
                // Bailing hands the current velocity to the Bailing component and zeroes the
                // skater's own on every tick of the bail.
                this.bailing.velocity = this.velocity;//no mistaking this as a pre-send datatransfer, post-rec datatransfer
                this.velocity = Vector3.zero;
                break;
            case Skater.Loco.RunningOut:
                this.bailing.RunOutUpdate();
                break;
            case Skater.Loco.JumpingOut:
                this.bailing.JumpOutUpdate();
                break;
            case Skater.Loco.ToeBouncing:
            case Skater.Loco.ChestBouncing:
            case Skater.Loco.AirBouncing:
                this.bailing.BounceUpdate();//brilliant
                break;
            case Skater.Loco.LandingGood:
                this.riding.LandUpdate();
                break;
            case Skater.Loco.LandingBad:
                this.riding.LandUpdate();
                break;
            case Skater.Loco.PreFalling:
                this.riding.PrefallingUpdate();
                break;
            case Skater.Loco.VertPreFalling:
                this.riding.VertPrefallingUpdate();
                break;
            case Skater.Loco.Falling:
                this.jumping.FallingUpdate();
                break;//these arent the times you should use to set some special wallride up the wall going max speed state
            case Skater.Loco.Dismounting:
                this.grinding.DismountingUpdate();
                break;
            case Skater.Loco.VertAir:
                this.jumping.VertAirUpdate();
                break;
            case Skater.Loco.VertSwitchFeet:
                this.jumping.VertAirUpdate();
                break;
            case Skater.Loco.VertLaunch:
                this.jumping.VertLaunchUpdate();
                break;
            case Skater.Loco.VertLip:
                this.riding.VertLipUpdate();
                break;
            case Skater.Loco.OllieCrouch:
            case Skater.Loco.NollieCrouch:
                this.riding.CrouchUpdate();
                break;
            case Skater.Loco.ManualOutro:
                this.riding.ManualOutroUpdate();
                break;
			case Skater.Loco.ManualNose:
				this.riding.ManualUpdate();
				break;
			case Skater.Loco.ManualHeel:
				this.riding.ManualUpdate();
				break;
            case Skater.Loco.StartRun:
                this.riding.StartRun();
                // start run
                break;
            // Each end-of-run state calls EndRun on every tick it is active.
            case Skater.Loco.GoldRun:
                // end run
                this.EndRun();
                break;
            case Skater.Loco.SilverRun:
                // end run
                this.EndRun();
                break;
            case Skater.Loco.BronzeRun:
                // end run
                this.EndRun();
                break;
            case Skater.Loco.FailRun:
                // end run
                this.EndRun();
                break;
        }

        // Rotation is driven by Riding when ground-snapped, by Jumping in jump states, and by
        // Grinding while grinding. Any other state, such as Bailing or AirBouncing, gets zero
        // facing, pitch and roll speeds.
        if(this.groundSnapping)
        {
            this.riding.Turn();
        }
        else if(JumpState(this.lState))
		{
            this.jumping.Turn();
        }
        else if(this.lState == Skater.Loco.Grinding)
        {
            this.grinding.Turn();
        }
        else
        {
            this.facingSpeed = 0;
            this.pitchSpeed = 0;
            this.rollSpeed = 0;
        }

        this.velNorm = this.velocity.normalized;
		// Quadratic air drag: speed drops by aerialDrag * speed^2 * dT. For example, speed 20 with
		// aerialDrag 0.001 and dT 0.02 loses 0.008, leaving 19.992. The end-of-run states set
		// aerialDrag to 1.
		if(this.AirState(this.lState))
		{
            float velocityMagnitude = this.velocity.magnitude;
			float drag = this.jumping.aerialDrag * velocityMagnitude * velocityMagnitude;
			velocityMagnitude -= drag * dT;
			this.velocity = this.velNorm * velocityMagnitude;
		}
		// Velocity change since oldVelocity, expressed in the skater's local axes. A local up
		// component above 1 sets hitSlopeOut, and one below -1 sets hitSlopeIn.
		Vector3 predictedImpulseVec = myTransform.worldToLocalMatrix.MultiplyVector(this.velocity - oldVelocity);

        if (predictedImpulseVec.y > 1.0f)
        {
            this.hitSlopeOut = true;
        }
        else if (predictedImpulseVec.y < -1.0f)
        {
            this.hitSlopeIn = true;
        }

        if (this.buPing)
        {
            Util.DebugLog(this.frame + " idealRotation " + this.idealRotation.eulerAngles + " rot " + this.myTransform.rotation.eulerAngles + " time " + this.idealRotLerpSpeed);
        }
        this.losingRace = false;

		// Advanced last, so after the entry tick the timer equals one dT.
		this.locoTimer += this.dT;
	}

	private void EnterLocoParams(float min, float max)
	{
		// Zero is a meaningful value here: transitions that compare against a 0 bound pass as soon
		// as locoTimer is positive.
		this.locoMinTime = min;
		this.locoMaxTime = max;
	}

	/// <summary>
	/// Applies gravity unless noGravity is set, converts turnLeft/turnRight into idealTurn unless
	/// noTurnInput is set, and sets facingSpeed. The acceleration argument only matters when it is
	/// 0 or below, where it chooses between skid handling and deceleration along the board.
	/// </summary>
	private void UpdateLocoParams(float decel, float facing)
	{
        if (!noGravity)
        {
            this.UpdateGravity();
        }
		
		if(!this.noTurnInput)
		{
			if(this.turnLeft)
			{
				this.idealTurn = -1.0f;
			}
			if(this.turnRight)
			{
				this.idealTurn = 1.0f;
			}
		}
        else
        {
            this.idealTurn = 0;
        }
		if(decel <= 0)
		{
            // Measures how well the board lines up with travel on the ground plane: 1 when
            // straight, the cosine of the angle otherwise.
            float directionOfForces = Mathf.Abs(Vector3.Dot(riding.BoardForward(), Util.ProjectOntoPlane(velocity.normalized, board.GetGroundNormal())));

            // Skids are managed when the board is more than about 18 degrees off travel (below
            // 0.95) at a speed over 2, or when the skater slid last tick, except right after
            // LandingGood. A board 30 degrees off gives 0.87, for example, and a skid.
            if (this.lastFrameLstate != Skater.Loco.LandingGood
                && (((directionOfForces < 0.95f) && (this.velocity.magnitude > 2))
                    || this.slidingLastFrame))
            {
                this.riding.ManageSkid();
            }
            else
            {
                this.riding.DecelSkaterAlongBoard(decel);
            }
        }
		this.facingSpeed = facing;
    }

	/// <summary>
	/// Reruns the transitions on demand and enters the new state if it changed; unlike
	/// UpdateStates, it calls no exit hook and no per-state update.
	/// </summary>
	public void FindNewState()
	{
		Skater.Loco previous = this.lState;
		this.UpdateTransitions();
		if(previous == this.lState)
		{
			Util.DebugLog("Hub state did not change");
		}
		else
		{
			this.EnterLocoState();
		}
	}

    /// <summary>
    /// Clears the teleport flag, runs the base tick, then the late work, so a Teleport made during
    /// the tick stays flagged until the next fixed step begins.
    /// </summary>
    public void FixedUpdate()
    {
        RefreshStatus();
        UpdateTick();
        LateTick();
    }

    /// <summary>
    /// Ticks the animation after movement and, when the debug component is enabled, stores its
    /// animation state.
    /// </summary>
    public override void UpdatePostMove()
    {
        animationComponent.Tick();
        if (debugSkater.enabled)
        {
            debugSkater.StoreDebugAnimationStatesInfo(animationComponent);
        }
    }

    /// <summary>
    /// Skips all late work in shop mode, including the camera tick.
    /// </summary>
    public override void LateTick()
    {
        if (inShopMode)
        {
            return;
        }

		this.LateUpdateMine();
    }

    void RefreshStatus()
    {
		this.bTeleportedLastFrame = false;
	}

    // Copy bone poses from |that| over to |this|
    // Matches joints by name, does a recurisve copy
    static void CopyBonePositions(Transform mine, Transform theirs)
    {
        // Lets not copy the 'SkaterPelvis' and 'SkaterBoardRoot' tranforms as it should never matter what the mirror
        // skatr is doing, It's our friend, but it's not US.
        // Doing this however lets us have the new mirrors layout for translations and rotatoins, but avoids animation sync errors
        if (!(mine.name == "SkaterPelvis" || mine.name == "SkaterBoardRoot"))
        {
            mine.localPosition = theirs.localPosition;
        }
        if (mine.name != "SkaterBoardRoot")
        {
            // Children are matched by name and the first match wins, so the cost grows with the
            // product of the two child counts.
            for (int m = 0; m < mine.GetChildCount(); ++m)
            {
                for (int t = 0; t < theirs.GetChildCount(); ++t)
                {
                    if (mine.GetChild(m).name == theirs.GetChild(t).name)
                    {
                        CopyBonePositions(mine.GetChild(m), theirs.GetChild(t));
                        break;
                    }
                }
            }
        }
    }

    // Similar to GetSymmetricBonePair in an editor PIM script
    static public Quaternion MirrorRotation(Quaternion rot, FlipAxis rotationMirrorAxis)
    {
        // Mirrors a rotation across the plane named by the FlipAxis: the angle is kept and the
        // axis components lying in that plane are negated. For example, 90 degrees about +Y
        // mirrored across YZ becomes 90 degrees about -Y, the opposite turn.
        rotationFlipApplyEuler.x = (rotationMirrorAxis == FlipAxis.YZ ? 1.0f : -1.0f);
        rotationFlipApplyEuler.y = (rotationMirrorAxis == FlipAxis.XZ ? 1.0f : -1.0f);
        rotationFlipApplyEuler.z = (rotationMirrorAxis == FlipAxis.XY ? 1.0f : -1.0f);

        float flipAngle;
        Vector3 flipAxis;
        rot.ToAngleAxis(out flipAngle, out flipAxis);
        flipAxis = Vector3.Scale(flipAxis, rotationFlipApplyEuler);
        return Quaternion.AngleAxis(flipAngle, flipAxis);
    }

    // Similar to GetSymmetricBonePair in an editor PIM script
    static public Vector3 MirrorPosition(Vector3 pos, FlipAxis positionMirrorAxis)
    {
        // Negates the single component normal to the mirror plane, so (1, 2, 3) mirrored across YZ
        // gives (-1, 2, 3).
        positionSign.x = (positionMirrorAxis == FlipAxis.YZ) ? -1 : 1;
        positionSign.y = (positionMirrorAxis == FlipAxis.XZ) ? -1 : 1;
        positionSign.z = (positionMirrorAxis == FlipAxis.XY) ? -1 : 1;

        return Vector3.Scale(pos, positionSign);
    }

    /// <summary>
    /// Mirrors the animated pose left to right in place. Entries whose left and right bones are the
    /// same get a self-mirror, with the pelvis, board root and deck handled specially. Paired
    /// entries swap poses, with each side mirrored into the other.
    /// </summary>
    void MirrorBoneRotations(Transform trans)
    {
        for (int i = 0; i < boneTable.GetNumElements(); ++i)
        {
            // Special case non-symmetric bones (the pelvis)
            if (boneTable[i].BoneLeft == boneTable[i].BoneRight)
            {
                var bone = boneTable[i].BoneLeft;
                // The pelvis is mirrored across XY and then turned 180 degrees about up; the board
                // root takes the half turn first and then two rotation mirrors.
                if (bone == pelvis)
                {
                    bone.localRotation = MirrorRotation(bone.localRotation, FlipAxis.XY);
                    bone.localPosition = MirrorPosition(bone.localPosition, FlipAxis.XY);

                    // Since we use standard facing semantics the pelvis needs to always flip for viewing
                    bone.localRotation = Quaternion.AngleAxis(180.0f, Vector3.up) * bone.localRotation;
                }
                else if (bone == boardBone)
                {
                    // Since we use standard facing semantics the pelvis needs to always flip for viewing
                    bone.localRotation = Quaternion.AngleAxis(180.0f, Vector3.up) * bone.localRotation;
                    bone.localPosition = MirrorPosition(bone.localPosition, FlipAxis.XY);

                    bone.localRotation = MirrorRotation(bone.localRotation, FlipAxis.XY);
                    bone.localRotation = MirrorRotation(bone.localRotation, FlipAxis.XZ);
                }
                else if (bone == deck)
                {
                    // Mirroring across XY and then XZ scales the rotation axis by (-1,-1,1) and
                    // then by (-1,1,-1), a net (1,-1,-1), which is the same as a single YZ mirror.
                    bone.localRotation = MirrorRotation(bone.localRotation, FlipAxis.XY);
                    bone.localRotation = MirrorRotation(bone.localRotation, FlipAxis.XZ);
                }
                else
                {
                    bone.localRotation = MirrorRotation(bone.localRotation, boneTable[i].LeftToRightFlipRotation);
                    bone.localPosition = MirrorPosition(bone.localPosition, boneTable[i].LeftToRightFlipPosition);
                }
            }
            else
            {
                var right = boneTable[i].BoneRight;
                var left = boneTable[i].BoneLeft;
                // The temporaries hold the left pose so that it is not lost when left is
                // overwritten before right reads it.
                Quaternion tempLeft = left.localRotation;
                left.localRotation = MirrorRotation(right.localRotation, boneTable[i].LeftToRightFlipRotation);
                right.localRotation = MirrorRotation(tempLeft, boneTable[i].RightToLeftFlipRotation);
                Vector3 tempPos = left.localPosition;
                left.localPosition = MirrorPosition(right.localPosition, boneTable[i].LeftToRightFlipPosition);
                right.localPosition = MirrorPosition(tempPos, boneTable[i].RightToLeftFlipPosition);
            }
        }
    }

    /// <summary>
    /// Mirrors the pose only while fakey is set; otherwise the animation's pose is left as it is.
    /// </summary>
    internal void FixupBonePositions()
    {
        if (this.fakey == true)
        {
            MirrorBoneRotations(this.animationComponent.objectToAnimate.transform);
        }
    }

    /// <summary>
    /// Runs after animation every frame except while paused: mirrors the pose if needed, then lets
    /// the board do its post-animation work.
    /// </summary>
    public void LateUpdate()
    {
        if (PersistentData.gameState == GameState.Paused)
        {
            return;
        }
        FixupBonePositions();
        this.board.PostAnim();
    }

    /// <summary>
    /// In Race and Profile, runs the base late tick, then either the board's late update or
    /// off-board terrain following, then eases the rotation. The camera tick and the lastFrameTrick
    /// update happen in every game state.
    /// </summary>
    void LateUpdateMine()
    {
        if ((PersistentData.gameState == GameState.Race) || (PersistentData.gameState == GameState.Profile))
        {
            base.LateTick();
            {
                // offBoard comes from the current state's flags, so the bail and run-out states
                // follow the terrain instead of the board.
                if (!this.offBoard)
                {
                    this.board.Late();
                }
                else
                {
                    OffBoardLateTerrainFollowing();
                }
            }

            UpdateLateRotation();
        }

        // If we have a camera, let it update too
        if (cam != null)
            cam.LateTick();

        lastFrameTrick = trickType;
    }

    /// <summary>
    /// Eases the transform toward idealRotation unless the skater is spinning in the air (pitch or
    /// roll speed nonzero while iAir is set). With idealRotLerpSpeed 1 and dT 0.02, for example,
    /// the slerp covers 2 percent of the remaining angle per call. Outside grinding, the board bone
    /// is snapped to the board's pose.
    /// </summary>
    void UpdateLateRotation()//not really a late update, has some kind of input into the animationupdate functions, which is what THIS file should really be up to
    {
        if ((this.pitchSpeed != 0.0f || this.rollSpeed != 0.0f) && this.iAir)
        {
            // do nothing about vert to forward regardless of state transition, for the sake to enable spinning out of vert state
        }
        else
        {
            this.myTransform.rotation = Quaternion.Slerp(this.myTransform.rotation, this.idealRotation, this.idealRotLerpSpeed * this.dT);
        }
        if (!this.grindingState)
        {
            this.boardBone.position = this.board.myTransform.position;
            this.boardBone.rotation = this.board.myTransform.rotation;
        }
    }


    /// <summary>
    /// Turns 180 degrees about the ideal up, applying the same half turn to idealRotation, the
    /// skater and the board so that all three stay aligned, and toggles fakey.
    /// </summary>
    public void TurnAround()
	{
		Quaternion halfSpin = Quaternion.AngleAxis(180.0f, this.idealRotation * Vector3.up);
		this.idealRotation = halfSpin * this.idealRotation;
		this.myTransform.rotation = (halfSpin * this.myTransform.rotation);
        this.board.myTransform.rotation = (halfSpin * this.board.myTransform.rotation);
		this.fakey = !this.fakey;
	}
	
    /// <summary>
    /// Same as TurnAround, but about the skater's current up, which differs from the ideal up while
    /// tilted in the air or on vert.
    /// </summary>
    public void AirTurnAround()//for vertical ground-lock surface instability, we need an air turnaround to dont change our flip settings with our normals
    {
        Quaternion halfSpin = Quaternion.AngleAxis(180.0f, this.myTransform.up);
        this.idealRotation = halfSpin * this.idealRotation;
        this.myTransform.rotation = (halfSpin * this.myTransform.rotation);
        this.board.myTransform.rotation = (halfSpin * this.board.myTransform.rotation);
        this.fakey = !this.fakey;
    }

	/// <summary>
	/// Moves by the given offset through the rigidbody when there is one and through the transform,
	/// then copies the transform position back to the body. frame counts the calls, and lastPos
	/// keeps the position from before the move.
	/// </summary>
	protected override void MoveIt(Vector3 move)// player physical movement functionality restriction phyul
	{
		this.frame++;
		this.lastPos = this.myTransform.position;
		if(this.body != null)
		{
			this.body.MovePosition(this.body.position + move);
		}
		this.myTransform.position += move;// redundant, there is also rigidbody.MovePosition
		if(this.body != null)
		{
			 this.body.position = this.myTransform.position;
		}
	}

    /// <summary>
    /// Teleports, optionally restarting the run. Setting lState directly means the next
    /// UpdateTransitions takes StartRun as its starting state, so no exit or entry hook runs for
    /// this change; that is why an active bail is undone here by hand.
    /// </summary>
    public void Teleport(Transform t, bool startRun)
    {
        if (startRun)
        {
            // If we're bailing, we need to reverse that too
            if (this.lState == Skater.Loco.Bailing)
            {
                // Reverses the bail's visual swap: shows the skater and board, hides the ragdoll
                // and its board, and clears the bail flags.
                bailing.RevealSkaterAndBoard();
                bailing.HideDoll();
                bailing.HideBoard();

                bailing.inRagdoll = false;
                bailing.inBail = false;
            }

            lState = Skater.Loco.StartRun;
            ready = false;
            paused = true;
        }

        Teleport(t);
    }

    /// <summary>
    /// Uses the SpawnPoint's speed when the target has one and 0 otherwise; a null target only logs
    /// an error.
    /// </summary>
    public void Teleport(Transform t)
    {
        if (t == null)
        {
            Util.DebugLogError("Teleporting to missing transform");
            return;
        }

		SpawnPoint sp = (SpawnPoint)(t.GetComponent(typeof(SpawnPoint)));

		if(null != sp)
		{
			this.Teleport(t.position, t.rotation, sp.speed);
		}
		else
		{
			this.Teleport(t.position, t.rotation, 0.0f);
		}
    }

	/// <summary>
	/// Shared hit result for the raycasts in Teleport and OffBoardLateTerrainFollowing.
	/// </summary>
	RaycastHit hit;

	/// <summary>
	/// Spawn speed scaled by stats.RecoverSpeedPercent in Teleport.
	/// </summary>
	internal float teleportSpeed=0;

	/// <summary>
	/// Places the skater on the ground below pos: the ray starts 100 units above and runs 200 down,
	/// so ground within 100 units either way is found. It then syncs the board and board bone,
	/// writes slot 3 of safePos and safeRot, resets the combo, bonus gates, velocity and jump
	/// flags, and retargets the camera. stats must be set, since it is read without a check.
	/// </summary>
	public void Teleport(Vector3 pos, Quaternion rot, float speed)
	{
		if (Physics.Raycast(pos + ( Vector3.up * 100f ), Vector3.down, out this.hit, 200f, collisionMask))
		{
            pos = this.hit.point;
			// Dont set our ground normal up when we startrun, we're going to slam down soon enough and snapp to a real ground normal
			if (this.lState != Skater.Loco.StartRun)
			{
                // Re-aims rot onto the ground. Forward crossed with the normal gives a sideways
                // axis, and the normal crossed with that axis is forward flattened onto the
                // ground. For example, flat ground (0,1,0) and forward (0,0,1) give (-1,0,0) and
                // then (0,0,1), so the heading is kept.
                Vector3 crossLeft = Vector3.Cross(rot * Vector3.forward, hit.normal);
				Vector3 newForward = Vector3.Cross(hit.normal, crossLeft);
				rot = Quaternion.LookRotation(newForward, hit.normal);
				// Marks ground contact directly, since the pose has just been placed on the hit
				// point.
				this.iWheelCollided = true;
				this.iAir = false;
			}
		}
		else
		{
			// With no hit, pos and rot are used unchanged.
			Util.DebugLog("spawn way underground or in the sky?");
		}
		myTransform.position = pos;
		myTransform.rotation = rot;

		this.idealRotation = rot;
		if(this.board != null)
		{
			this.board.myTransform.position = pos;
		}
		if(this.board != null)
		{
			this.board.myTransform.rotation = rot;
		}
		if(this.board != null)
		{
			this.board.Reset();
		}
		if(this.boardBone != null)
		{
			this.boardBone.position = pos;
		}
		if(this.boardBone != null)
		{
			this.boardBone.rotation = rot;
		}
		this.safePos[3] = pos;
		this.safeRot[3] = rot;
        this.bTeleportedLastFrame = true;
        // The combo is reset for mid-run teleports but not when restarting into StartRun.
        if(this.tracker != null && this.lState != Skater.Loco.StartRun)
        {
            this.tracker.InstantComboReset(true);
        }
		this.teleportSpeed = speed * stats.RecoverSpeedPercent();
		Camera.main.SendMessage("SetTarget", myTransform);
        
        // Every BonusGate in the scene is re-armed.
        BonusGate[] bonusGates = (BonusGate[])UnityEngine.Object.FindObjectsOfType(typeof(BonusGate));
        for (int gate = 0; gate < bonusGates.Length; ++gate)
        {
            bonusGates[gate].triggered = false;
        }
		this.velocity = Vector3.zero;
		this.jumping.blowRight = false;
		this.jumping.blowLeft = false;
		this.jumping.jumpLaunch = false;
		ActorStats.instance.SetMaterialsNormal();
        Analytics.Screen(PersistentData.instance.nextLevel + "_" + PersistentData.instance.nextProgression);
        GC.Collect();
    }

	/// <summary>
	/// Adds gravity * dT to velocity.y whenever the skater is not both ground-snapped and in
	/// contact. On the level named Spillway it also adds a push along riding.BoardForward, signed
	/// by -gravity and scaled by gravity * dT * min(combo, 1000) / 2000. That is 0.2 of gravity *
	/// dT at a combo of 400, capped at 0.5 from 1000 on, and doubled while losingRace is set with
	/// the default multiplier.
	/// </summary>
	public void UpdateGravity()// extremely responsive and functional in current skater speed implementation
	{
		if(!this.groundSnapping || !this.InGroundContact())
		{
			this.velocity.y += gravity * this.dT;//clarify the naming convention on y, doesnt have to be world up and no guarantee here
            if (Util.GetLoadedLevelName() == "Spillway")
            {
                Vector3 freeSpeed = -(riding.BoardForward() * gravity * dT * (Mathf.Min(tracker.currentComboScore, 1000) / 2000f));
                if (losingRace)
                {
                    freeSpeed = freeSpeed * losingRaceMultiplier;
                }
                this.velocity = this.velocity + freeSpeed;
            }
        }
	}

    void ChatExit()
    {
    }

    /// <summary>
    /// Called on every tick of an end-of-run state. Each call lowers the input enable, and once
    /// animFlag is set while the skater is on the ground, it stops the skater and clears ready.
    /// </summary>
    void EndRun()
    {
        this.input.DecreaseInputEnable();
        
        if (this.animFlag && this.InGroundContact())
        {
            this.velocity = Vector3.zero;
            this.ready = false;
        }
    }

    /// <summary>
    /// Keeps an off-board skater on the terrain by casting 1.75 units along -up from 1 unit above,
    /// which reaches 0.75 below the feet. A hit with normal y above 0.01 on a collider that is not
    /// NoRide updates the ground normal and terrain, and moves the skater to the hit point when
    /// that point is above, or at most 0.1 below, the current height. Anything else sets iAir.
    /// </summary>
    void OffBoardLateTerrainFollowing()
    {
        if (Physics.Raycast(myTransform.position + (1 * myTransform.up), -myTransform.up, out this.hit, 1.75f, collisionMask))
        {
            if(this.hit.normal.y > 0.01 && !TagComponent.IsNoRide(this.hit.collider.gameObject))
            {
                if(this.hit.point.y > myTransform.position.y - 0.1f)
                {
                    this.myTransform.position = this.hit.point;
                    this.iWheelCollided = true;
                }
                this.board.groundNormal = this.hit.normal;
                this.board.SetGroundTerrain(this.hit.collider);
            }
            else
            {
                this.iAir = true;
            }
        }
        else
        {
            this.iAir = true;
        }
    }
}
