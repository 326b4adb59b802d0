/*
 * Drives a third-person follow camera around a target transform, usually a skater. Each LateTick
 * measures how far the target moved and calls UpdateParamsFromState, which picks a Mode from the
 * skater's locomotion state and eases the current look-point and camera offsets toward per-state
 * ideals. SetPositionAndRotation then builds an ideal look point and camera position for the
 * active mode. It corrects them in a fixed order: target-to-offset blockage, floor pitch search,
 * wall yaw search. Finally it aims the camera and writes the transform. pullbackRot,
 * lastCamTarget, wallCollisionTimer and wallCollisionBetweenTargetAndOffset carry state from frame
 * to frame, and SetTarget resets that state.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("Third Person Camera/SkaterCam")]
class SkaterCam : MonoBehaviour {
  /// <summary>
  /// Every Physics.Raycast in this class passes this layer mask, so all probes ignore the same
  /// layers.
  /// </summary>
  const int collisionMask = -16645;

  public bool debug = false;
  /// <summary>
  /// When false, a VertLaunch sends the camera to FALL_MODE instead of VERT_MODE.
  /// </summary>
  public bool bVertMode = true;
  /// <summary>
  /// Checked first in CalculateVertBasePos: the pullback takes its yaw from the flat velocity and
  /// its pitch from leadPitch; bVertHalfPitch matters only when this is false.
  /// </summary>
  public bool bVertNoPitch = true;
  public bool bVertHalfPitch = true;
  public bool bVertRightOffset = true;
  /// <summary>
  /// Enables Debug.DrawLine traces of the collision probes: magenta for the initial probe, green
  /// for clear tries, yellow for blocked floor or wall refine tries, red for a one-sided wall hit.
  /// </summary>
  public bool bDebugLines = false;
  /// <summary>
  /// Only read together with bOllieTargetUpBaseFloor: lastOllieOffset is added to the base when
  /// this is false and that one is true.
  /// </summary>
  public bool bOllieTargetFloor = true;
  /// <summary>
  /// Read by UpdateIdealRot: in ground modes the camera's up axis follows the board's up instead of
  /// its own.
  /// </summary>
  public bool bGroundPitchAndRoll = false;
  public bool bVertAirPitchAndRoll = false;
  public bool bOllieTargetUpBaseFloor = false;

  internal Transform target;
  Skater skater;

  /// <summary>
  /// Added to the base offset, scaled by how far speed lies between slow and fast; see the speed
  /// block in UpdateParamsFromState.
  /// </summary>
  public Vector3 speedBaseOffset = new Vector3(0, -0.1f, -0.7f);
  public Vector3 phoneBaseOffset = new Vector3(0, 0, -0.5f);
  /// <summary>
  /// slow and fast are the speeds at which speed scaling starts and saturates.
  /// </summary>
  public float slowFOV = 60.0f, fastFOV = 70.0f, slow = 7.0f, fast = 10.0f;
  /// <summary>
  /// Look-point offset from the target, rotated by the camera's rotation; eased toward
  /// idealTargetOffset every tick at targetBaseLerp.
  /// </summary>
  internal Vector3 currentTargetOffset;
  /// <summary>
  /// The x component is the sideways shift; UpdateParamsFromState mirrors it for left turns, fakey
  /// and left grinds.
  /// </summary>
  public Vector3 rollingTargetOffset = new Vector3(0.75f, 0.9f, 0f);
  public Vector3 crouchingTargetOffset = new Vector3(0.5f, 0.3f, 0f);
  public Vector3 airTargetOffset = new Vector3(0, 0.4f, 0f);
  public Vector3 grindingTargetOffset = new Vector3(0.75f, 0.4f, 0f);
  /// <summary>
  /// The positive z places the camera ahead along the pullback direction rather than behind it.
  /// </summary>
  public Vector3 endRunBaseOffset = new Vector3(0.75f, 0, 3f);
  public Vector3 rollingBaseOffset = new Vector3(0, 0, -2f);
  public Vector3 crouchingBaseOffset = new Vector3(0, 0, -2f);
  public Vector3 kickingTargetOffset = new Vector3(0.75f, 0.8f, 0f);
  public Vector3 manualTargetOffset = new Vector3(0, 0.25f, 0f);

  public Vector3 vertTargetOffset = new Vector3(0, 0.4f, 0f);
  public Vector3 vertBaseOffset = new Vector3(1.4f, 0, -1.4f);

  public Vector3 kickingBaseOffset = new Vector3(0, 0, -2.5f);
  public Vector3 ollieBaseOffset = new Vector3(0, 0, -2.5f);
  public Vector3 manualBaseOffset = new Vector3(1, 0.25f, -1.5f);

  /// <summary>
  /// The z component is overwritten on each qualifying big-air frame from the height above terrain.
  /// </summary>
  public Vector3 bigAirOffset = new Vector3(0.5f, 0.5f, -10);

  /// <summary>
  /// Eased toward idealBaseOffset each tick; idealBaseOffset and idealTargetOffset are rebuilt from
  /// the rolling defaults every tick.
  /// </summary>
  private Vector3 currentBaseOffset;
  private Vector3 idealTargetOffset;
  private Vector3 idealBaseOffset;

  /// <summary>
  /// Cleared while grinding and added to the drag base only under the ollie flag combination.
  /// </summary>
  private Vector3 lastOllieOffset = Vector3.zero;

  /// <summary>
  /// Snapshot of the inspector value so per-state overrides of targetBaseLerp are undone at the
  /// start of every tick.
  /// </summary>
  private float originalTargetBaseLerp;
  /// <summary>
  /// A LandingGood with landingImpact above this arms landingTimer.
  /// </summary>
  public float landingImpactToJogCamera = 5.0f;
  public float targetBaseLerp = 1.0f;         // lerper for translating both positions during state transition
  public float landingTargetBaseLerp = 10f;
  /// <summary>
  /// Rate per second; each tick moves Min(1, rate * dT) of the way, e.g. 5 * 0.02 = 10%.
  /// </summary>
  public float ollieTargetBaseLerp = 5f;
  public float crouchTargetBaseLerp = 0.25f;
  /// <summary>
  /// Seconds the skater must stay in a crouch state before the crouch offsets and rates take over.
  /// </summary>
  public float crouchToCameraDuckDelay = 2.0f;
  internal float crouchingTimer = 0.0f;
  public float ollieRayDist = 1.8f;

  /// <summary>
  /// Rotation written to the camera each frame; it also serves as the orientation frame when there
  /// is no skater and for LEAD_MODE grind states.
  /// </summary>
  Quaternion qrot = Quaternion.identity;
  /// <summary>
  /// Distance kept from the target in RAGDOLL_MODE, measured once in SetTarget.
  /// </summary>
  float ragDollDist = 0;

  /// <summary>
  /// Horizontal distance ahead of the look point at which CalculateLeadPitch samples the floor.
  /// </summary>
  public float targetLead = 10.0f;
  /// <summary>
  /// Hysteresis pair in degrees for pullback yaw: rotation starts when the error exceeds the start
  /// angle and is kept while it exceeds the stop angle.
  /// </summary>
  internal float currentStartRotAngle = 30f;
  internal float currentStopRotAngle = 10f;
  internal float currentRotLerp = 0.25f;
  public float vertOutRotLerp = 5f;
  /// <summary>
  /// Rate for easing leadPitch toward the sampled slope pitch; one miss case uses 1 instead.
  /// </summary>
  internal float pitchLeadLerpRate = 2f;
  public float rollingRotAngle = 30f;
  /// <summary>
  /// Quaternion.Angle never exceeds 180, so while the start angle is 360 the "greater than start
  /// angle" branches in CalculateDragBasePos cannot fire.
  /// </summary>
  public float airRotAngle = 360f;
  public float standingTurnRotAngle = 60f;
  public float carvingRotAngle = 60f;
  float crouchingRotAngle = 60f;
  public float powerSlideRotAngle = 120f;

  public float rollingRotLerp = 1f;
  public float turningRotLerp = 3f;
  public float crouchingRotLerp = 3f;

  /// <summary>
  /// Rotation that carries currentBaseOffset from the look point to the camera. It persists across
  /// frames and has its x angle rewritten from leadPitch each drag frame.
  /// </summary>
  internal Quaternion pullbackRot = Quaternion.identity;
  /// <summary>
  /// Hysteresis latch: set when a large yaw error begins a rotation, cleared once the error is
  /// small and turnCommitment is below 1.
  /// </summary>
  private bool shouldRotLerp = false;

  /// <summary>
  /// Reset when OLLIE_MODE is entered and accumulated while in OLLIE_MODE or FALL_MODE.
  /// </summary>
  private float timeInAir = 0;
  /// <summary>
  /// Physics step taken from PersistentData at the start of each LateTick and used for all easing
  /// in the tick.
  /// </summary>
  private float dT;

  float transitionTime = 0;
  private float timeIntoCurrentTransition = 0;
  private bool inTransition = false;
  bool grindingLastFrame = false;

  public float collsionRadius = 0.25f;
  /// <summary>
  /// Length of the short probe from the look point and of the drop below the base in the floor "L"
  /// test.
  /// </summary>
  public float floorCollisionTargetOffset = .1f;
  public float floorCollisionBaseOffset = .1f;
  /// <summary>
  /// The floor pitch search starts at half of this (24 degrees by default). It is also the rate,
  /// per second, at which floorPitchOffset decays.
  /// </summary>
  public float floorCollisionMaxPitchAdust = 48f;
  /// <summary>
  /// The floor pitch search stops when its step falls to this. With 24 and 0.01 the steps run 24,
  /// 12, 6, ..., about 0.0117, which is 12 tries.
  /// </summary>
  public float floorCollisionMinPitchAdjust = .01f;
  public int numArrows = 16;

  /// <summary>
  /// Sideways reach of the wall "L" probes at the look point and at the base.
  /// </summary>
  public float wallCollisionTargetOffset = 0.2f;
  public float wallCollisionBaseOffset = 0.5f;
  /// <summary>
  /// Coarse wall yaw step; 180 / 15 gives 12 coarse tries covering up to 180 degrees.
  /// </summary>
  public float wallCollisionMaxYawFirstStep = 15;
  public float wallCollisionMaxYawAdjust = 180f;
  /// <summary>
  /// The wall refine steps run 7.5, 3.75, ..., about 0.117, which is 7 tries, before falling below
  /// this.
  /// </summary>
  public float wallCollisionMinYawAdjust = .1f;

  /// <summary>
  /// Value given to landingTimer on a hard landing.
  /// </summary>
  public float landingTime = .25f;
  public float landingDip = .5f;

  /// <summary>
  /// Read from skater stats each tick; a negative value disables the big-air branches.
  /// </summary>
  internal int numBigAirTypes = 0;

  /// <summary>
  /// UpdateParamsFromState has no transition into LEAD_MODE or RAGDOLL_MODE; those come from the
  /// mode handed to SetTarget.
  /// </summary>
  public enum Mode {
    LEAD_MODE,
    RAGDOLL_MODE,
    DRAG_MODE,
    GRIND_MODE,
    VERT_MODE,
    OLLIE_MODE,
    FALL_MODE,
  }
  internal Mode mode = Mode.DRAG_MODE;

  /// <summary>
  /// Target position at the end of the previous tick, used to compute deltaSkater.
  /// </summary>
  Vector3 lastTargetPosition = Vector3.zero;
  /// <summary>
  /// Look point chosen last frame; the smoothing in the Calculate*TargetPos methods starts from it.
  /// </summary>
  Vector3 lastCamTarget = Vector3.zero;
  /// <summary>
  /// Predicted ground slope ahead in radians, positive uphill; SetPositionAndRotation's drag and
  /// vert paths turn it into pullback pitch.
  /// </summary>
  float leadPitch = 0;

  /// <summary>
  /// Shared hit record; each raycast with an out hit overwrites it, so its contents are valid only
  /// right after the call that filled them.
  /// </summary>
  RaycastHit hit = new RaycastHit();
  /// <summary>
  /// A nonzero value makes UpdateGroundCollision return a level base early; it decays toward 0
  /// every call.
  /// </summary>
  float floorPitchOffset = 0;

  bool wallCollisionLastFrame = false;

  /// <summary>
  /// True from SetTarget until the end of the next successful LateTick; while true, target and base
  /// smoothing is skipped so the camera snaps straight to the new target.
  /// </summary>
  bool firstFrameWithThisTarget = true;

  /// <summary>
  /// Selects SetPositionAndRotationCameraFirst instead of the mode-based placement.
  /// </summary>
  public bool experimentalCameraDirectMode = false;

  float landingTimer = 0;

  bool crouching = false;

  /// <summary>
  /// Target movement since the last tick. Its y is zeroed during ollie states, so smoothing that
  /// carries the last look point or camera position along does not follow the hop vertically.
  /// </summary>
  Vector3 deltaSkater;

  float turnCommitment { get { return skater.riding.turnCommitment; } }

  /// <summary>
  /// pullbackRot as it was before this frame's drag update; CalculateDragBasePos uses it to carry
  /// the old base through the rotation change.
  /// </summary>
  Quaternion oldPullbackRot;

  /// <summary>
  /// Seconds during which smoothing and drag pullback updates are suspended. Bounce and vert-lip
  /// states set it to 1, a one-sided wall hit sets it to 0.5, and it counts down only while the
  /// skater moves faster than epsilonSpeed.
  /// </summary>
  float wallCollisionTimer = 0;
  /// <summary>
  /// Set in UpdateTargetToOffsetCollision (and by the wall fallback) when the look point had to be
  /// pulled out of geometry; next frame's smoothing checks it before it is recomputed.
  /// </summary>
  bool wallCollisionBetweenTargetAndOffset = false;
  /// <summary>
  /// Set by the two-sided wall fallback; makes SetPositionAndRotation rebuild the look point from
  /// the skater position.
  /// </summary>
  bool uglyTargetOverride = false;

  Transform myTransform;

  /// <summary>
  /// 1 while the big-air camera is active, else 0; reset at the start of each
  /// UpdateParamsFromState.
  /// </summary>
  internal float bigAirScale;

  /// <summary>
  /// Latched at takeoff from numBigAirTypes; CalculateDragBasePos treats 1 as a mirrored side view
  /// and 2 as a view from the landing spot.
  /// </summary>
  private int bigAirType = 0;

  /// <summary>
  /// Caches the transform early so calls that arrive before Start already have it.
  /// </summary>
  void Awake() {
    myTransform = transform;
  }

  // Use this for initialization
  void Start() {
    myTransform = transform;
    mode = Mode.DRAG_MODE;

    // Later ticks restore targetBaseLerp from this snapshot.
    originalTargetBaseLerp = targetBaseLerp;

    // Only the camera's yaw is kept, so the first pullback is level.
    pullbackRot = Quaternion.Euler(new Vector3(0, myTransform.rotation.eulerAngles.y, 0));

    floorPitchOffset = 0;
    wallCollisionTimer = 0;

    currentBaseOffset = rollingBaseOffset;
    currentTargetOffset = rollingTargetOffset;

    // Seeds the delta so the first deltaSkater is not the full world position.
    if (target != null) {
      lastTargetPosition = target.position;
    }
  }

  public void RestoreDefaults() {

  }

  /// <summary>
  /// Per-frame entry point; it is not a Unity message name, so it runs only when something calls
  /// it. It does nothing without an active target, while paused or while disabled. deltaSkater is
  /// measured before the state update and lastTargetPosition is saved after placement, so each tick
  /// sees exactly one frame of movement.
  /// </summary>
  public void LateTick() {
    if (target != null && target.gameObject.active && !PersistentData.IsGameStatePaused() && enabled) {
      dT = PersistentData.instance.GetDeltaPhysicsTime();

      deltaSkater = target.position - lastTargetPosition;
      // Ollie states drop vertical motion from the delta; see the deltaSkater field.
      if (skater != null && skater.OllieState(skater.lState)) {
        deltaSkater.y = 0;
      }
      UpdateParamsFromState();

      if (experimentalCameraDirectMode) {
        SetPositionAndRotationCameraFirst();
      } else {
        SetPositionAndRotation();
      }

      lastTargetPosition = target.position;

      // From the second tick on, the smoothing paths may start from lastCamTarget.
      firstFrameWithThisTarget = false;
    }
  }

  /// <summary>
  /// Runs in two passes. First it moves mode along its transitions from the current mode. Then it
  /// resets the ideal offsets and rates to the rolling defaults and lets the locomotion state
  /// override them. Speed scaling and x mirroring come next. Finally the current offsets are eased
  /// toward the ideals. The second pass can overwrite the mode chosen by the first (Bailing,
  /// RunningOut, Grinding).
  /// </summary>
  void UpdateParamsFromState() {
    if (skater == null) {
      return;
    }

    bigAirScale = 0;

    numBigAirTypes = skater.stats.BigAirTypes();
    // The slow-motion multiplier is reset every tick and raised again only by the big-air branch
    // below, unless the skater is in debug.
    if (!skater.debug) {
      PersistentData.instance.magicSlowDownTimeMult = 1;
    }
    // Detects the first air frame (air now, not air last frame) and latches the big-air type for
    // the whole jump.
    if (numBigAirTypes >= 0 && skater.AirState() && !skater.AirState(skater.lastFrameLstate)) {
      bigAirType = numBigAirTypes;
    }

    switch (mode) {

      case Mode.DRAG_MODE:
        // From ground: a vert launch goes to VERT_MODE unless it is an acid drop or vert mode is
        // turned off. Other air states become OLLIE_MODE for an ollie with under 2 s of air time
        // and FALL_MODE otherwise.
        if (skater.lState == Skater.Loco.VertLaunch) {
          if (!skater.jumping.acidDrop && bVertMode) {
            mode = Mode.VERT_MODE;
          } else {
            mode = Mode.FALL_MODE;
          }
        }
        else if (skater.AirState(skater.lState)) {
          if (skater.OllieState(skater.lState) && skater.jumping.airTime < 2f) {
            mode = Mode.OLLIE_MODE;
            timeInAir = 0;
          } else {
            mode = Mode.FALL_MODE;
          }
        }
        break;

      case Mode.VERT_MODE:
        // VERT_MODE ends when the skater snaps back to ground; an acid drop hands over to
        // FALL_MODE.
        if (skater.groundSnapping) {
          mode = Mode.DRAG_MODE;
        } else if (skater.jumping.acidDrop) {
          mode = Mode.FALL_MODE;
        }
        break;

      case Mode.GRIND_MODE:
        if (skater.lState == Skater.Loco.Dismounting) {
          mode = Mode.FALL_MODE;
        }
        if (skater.lState == Skater.Loco.OllieFromGrind || skater.lState == Skater.Loco.NollieFromGrind) {
          mode = Mode.OLLIE_MODE;
        }
        break;

      case Mode.OLLIE_MODE:
      // Both air modes return to DRAG_MODE as soon as the locomotion state is no longer an air
      // state.
      case Mode.FALL_MODE:
        timeInAir += dT;
        if (!skater.AirState(skater.lState)) {
          mode = Mode.DRAG_MODE;
        }

        break;
    }

    // Defaults for this tick; any state below that doesn't set an offset or rate leaves the
    // rolling values in place.
    targetBaseLerp = originalTargetBaseLerp;
    idealBaseOffset = rollingBaseOffset;
    idealTargetOffset = rollingTargetOffset;
    crouching = false;
    switch (skater.lState) {

      // These states force DRAG_MODE whatever the first pass decided.
      case Skater.Loco.RunningOut:
      case Skater.Loco.Bailing:
        mode = Mode.DRAG_MODE;
        break;
      // Bounces suspend smoothing for a second so the camera doesn't lag behind the sudden motion.
      case Skater.Loco.ToeBouncing:
      case Skater.Loco.ChestBouncing:
      case Skater.Loco.AirBouncing:
        wallCollisionTimer = 1;
        break;

      case Skater.Loco.VertLip:
      case Skater.Loco.VertLipDismount:
        wallCollisionTimer = 1;
        // With a 360 start angle the yaw hysteresis can't trigger (see airRotAngle).
        currentStartRotAngle = airRotAngle;
        shouldRotLerp = false;
        break;

      case Skater.Loco.StandTurningLeft:
      case Skater.Loco.StandTurningRight:
        currentStartRotAngle = standingTurnRotAngle;
        currentRotLerp = turningRotLerp;
        break;

      // crouching is set on every crouch frame so crouchingTimer grows; the duck offsets apply
      // only after the delay, e.g. on a frame where the timer reads 2.1 s against the 2.0 s
      // default.
      case Skater.Loco.FSGrabCrouch:
      case Skater.Loco.BSGrabCrouch:
      case Skater.Loco.DoubleGrabCrouch:
      case Skater.Loco.OllieCrouch:
      case Skater.Loco.NollieCrouch:
        if (crouchingTimer > crouchToCameraDuckDelay) {
          idealTargetOffset = crouchingTargetOffset;
          idealBaseOffset = crouchingBaseOffset;
          currentStartRotAngle = crouchingRotAngle;
          currentRotLerp = crouchingRotLerp;
          targetBaseLerp = crouchTargetBaseLerp;
        }
        crouching = true;
        break;

      case Skater.Loco.CarvingLeft:
      case Skater.Loco.CarvingRight:
        currentStartRotAngle = carvingRotAngle;
        currentRotLerp = turningRotLerp;
        break;

      case Skater.Loco.PowerCarvingLeft:
      case Skater.Loco.PowerCarvingRight:
        currentStartRotAngle = powerSlideRotAngle;
        currentRotLerp = turningRotLerp;
        break;

      case Skater.Loco.Falling:
      case Skater.Loco.Ollie:
      case Skater.Loco.Nollie:
      case Skater.Loco.OllieFromGrind:
      case Skater.Loco.NollieFromGrind:
      case Skater.Loco.Prelanding:
      case Skater.Loco.Dismounting:
      case Skater.Loco.VertLaunch:
      case Skater.Loco.VertAir:
      case Skater.Loco.VertPrelanding:
      case Skater.Loco.AirSwitchFeet:
      case Skater.Loco.VertSwitchFeet:
        // Acid drops and transfers use the vert look offset. Other air states keep the rolling
        // sideways shift with the air height and depth, or no sideways shift while a spin is held.
        if (skater.jumping.acidDrop || skater.jumping.transferOut) {
          idealTargetOffset = vertTargetOffset;
          shouldRotLerp = false;
        } else {
          idealTargetOffset.y = airTargetOffset.y;
          idealTargetOffset.z = airTargetOffset.z;
          if (skater.iSpinHeldThisState) {
            idealTargetOffset.x = 0;
          }

          idealBaseOffset = ollieBaseOffset;

          // Big air needs a long enough jump and the current air time inside a buffer from both
          // ends. With airTime 5 and buffer 1 it is active only while airTimer is between 1 and 4.
          if (numBigAirTypes >= 0
              && skater.jumping.airTime > skater.stats.BigAirMin()
              && skater.tracker.airTimer > skater.stats.BigAirBuffer()
              && skater.tracker.airTimer < skater.jumping.airTime - skater.stats.BigAirBuffer()) {
            // Terrain.activeTerrain is sampled under the skater; the branch runs only where that
            // height exceeds 20.
            float height = Terrain.activeTerrain.SampleHeight(skater.myTransform.position);
            if (height > 20) {
              // Pull-back distance is the clearance above terrain divided by 10, capped at
              // BigAirMin and floored at BigAirBuffer. With buffer 1, min 3 and a pelvis 50 above
              // terrain: min(3, 5) = 3, max(1, 3) = 3, so z = -3.
              bigAirOffset.z = -Mathf.Max(skater.stats.BigAirBuffer(), Mathf.Min(skater.stats.BigAirMin(), (skater.pelvis.position.y - height) / 10));
              idealBaseOffset = bigAirOffset;
              bigAirScale = 1;
              targetBaseLerp = 5;
              if (!skater.debug) {
                PersistentData.instance.magicSlowDownTimeMult = skater.stats.BigAirSlowMoMult();
              }
            } else {
              bigAirScale = 0;
              Util.DebugLog("height " + height);
            }
          }

          currentRotLerp = turningRotLerp;
          currentStartRotAngle = airRotAngle;
          shouldRotLerp = false;
        }
        break;

      case Skater.Loco.LandingGood:
        targetBaseLerp = landingTargetBaseLerp;

        // Hard landings arm landingTimer; soft ones clear it.
        if (skater.jumping.landingImpact > landingImpactToJogCamera) {
          landingTimer = landingTime;
        } else {
          landingTimer = 0;
        }

        break;

      // Grinding mirrors the sideways shift for left grinds and forces GRIND_MODE directly, even
      // from air modes.
      case Skater.Loco.Grinding:
        idealTargetOffset = grindingTargetOffset;
        if (skater.grindLeft) {
          idealTargetOffset.x *= -1;
        }
        idealBaseOffset = crouchingBaseOffset;
        targetBaseLerp = 1f;
        mode = Mode.GRIND_MODE;

        break;

      case Skater.Loco.FailRun:
      case Skater.Loco.GoldRun:
      case Skater.Loco.SilverRun:
      case Skater.Loco.BronzeRun:
        idealBaseOffset = endRunBaseOffset;
        break;
      default:
        currentRotLerp = rollingRotLerp;
        currentStartRotAngle = rollingRotAngle;
        break;
    }

    // Speed is clamped to [0, fast]; above slow it maps to a 0..1 fraction. With slow 7, fast 10
    // and speed 8.5 the fraction is 0.5. The base then gains speedBaseOffset * 0.5, and a start
    // angle of 30 becomes 0.5 * 30 + 0.5 = 15.5.
    float refSpeed = Mathf.Max(0, Mathf.Min(fast, skater.speed));
    if (!skater.AirState(skater.lState)) {
      if (refSpeed > slow) {
        refSpeed = Mathf.Min(1, (refSpeed - slow) / (fast - slow));

        idealBaseOffset += speedBaseOffset * refSpeed;
        currentStartRotAngle = (1 - refSpeed) * currentStartRotAngle + refSpeed;
      }
    } else {

    }
    // Outside grinds (which set their own sign above), carving widens the shift by 1 +
    // |turnCommitment|. A full left commitment (-1) and fakey each flip its sign, so both together
    // cancel.
    if (skater.lState != Skater.Loco.Grinding) {
      if (skater.IsCarving(skater.lState) || skater.IsPowerSliding(skater.lState)) {
        idealTargetOffset.x *= 1 + Mathf.Abs(turnCommitment);
      }
      if (turnCommitment == -1) {
        idealTargetOffset.x *= -1;
      }
      if (skater.fakey) {
        idealTargetOffset.x *= -1;
      }
    }

    if (crouching) {
      crouchingTimer += dT;
    } else {
      crouchingTimer = 0;
    }
    // Min(1, ...) keeps the blend factor within range when rate * dT exceeds 1. At rate 1 and dT
    // 0.02 each tick closes 2% of the gap.
    currentBaseOffset = Vector3.Lerp(currentBaseOffset, idealBaseOffset, Mathf.Min(1, targetBaseLerp * dT));
    currentTargetOffset = Vector3.Lerp(currentTargetOffset, idealTargetOffset, Mathf.Min(1, targetBaseLerp * dT));
  }

  /// <summary>
  /// Works out the ideal look point and base for the current mode and then corrects them in
  /// sequence: first the target-to-offset blockage (which may move both points), then the floor
  /// pitch search, then the wall yaw search. Each pass works on the result of the one before.
  /// During Bailing the camera transform is left untouched for the frame.
  /// </summary>
  void SetPositionAndRotation() {

    if (skater != null && skater.lState == Skater.Loco.Bailing) {
      return;
    }
    // ++++++++ start position ++++++++
    uglyTargetOverride = false;
    Vector3 idealBase = Vector3.zero;
    Vector3 idealTarget = Vector3.zero;

    // The wall timer only runs down while the skater is moving, so a skater stopped against a wall
    // keeps smoothing suspended.
    if (skater && skater.velocity.magnitude > skater.riding.epsilonSpeed) {
      wallCollisionTimer = Mathf.Max(0, wallCollisionTimer - dT);
    }
    Quaternion idealRot = Quaternion.identity;
    switch (mode) {
      case Mode.LEAD_MODE:
        // In grind-related states LEAD_MODE offsets the base with last frame's camera rotation
        // instead of the skater's orientation.
        if (skater && (skater.lState == Skater.Loco.Grinding
                       || skater.lState == Skater.Loco.Dismounting
                       || skater.lState == Skater.Loco.OllieFromGrind
                   )) {
          idealBase = target.position + qrot * currentBaseOffset;
          idealTarget = target.position;
        } else {
          // track the skater orientation
          if (skater != null)
              qrot = target.rotation;

          // set the targ to the ideal offset from the skater
          idealTarget = CalculateLeadTargetPos();
          idealBase = CalculateLeadBasePos(idealTarget);
        }
        break;
      case Mode.GRIND_MODE:
        idealTarget = CalculateGrindTargetPos();
        idealBase = CalculateGrindBasePos(idealTarget);
        break;
      case Mode.DRAG_MODE:
      case Mode.OLLIE_MODE:
      case Mode.FALL_MODE:

        idealTarget = CalculateDragTargetPos();
        // leadPitch must be updated before the base is built, because CalculateDragBasePos and
        // CalculateVertBasePos turn it into pullback pitch.
        CalculateLeadPitch(idealTarget);
        idealBase = CalculateDragBasePos(idealTarget);
        break;
      case Mode.VERT_MODE:

        idealTarget = CalculateDragTargetPos();
        CalculateLeadPitch(idealTarget);
        idealBase = CalculateVertBasePos(idealTarget);
        break;

      case Mode.RAGDOLL_MODE:
        idealTarget = target.position;
        // Ragdoll keeps the camera on the line from its current position to the target, at the
        // distance recorded in SetTarget.
        idealRot = Quaternion.LookRotation(idealTarget - myTransform.position);
        idealBase = idealTarget - idealRot * Vector3.forward * ragDollDist;
        break;
    }


    // ++++++++ correct for collisions ++++++++

    // adjust base offset by targ to offset X collision
    idealBase = UpdateTargetToOffsetCollision(idealTarget, idealBase, out idealTarget);

    // adjust base offset by ground collision
    idealBase = UpdateGroundCollision(idealTarget, idealBase);

    // adjust base offset by wall collision
    idealBase = UpdateWallCollision(idealTarget, idealBase);

    // After the two-sided wall fallback the look point is rebuilt from the skater position plus
    // only the vertical part of the target offset, dropping any sideways shift.
    if (uglyTargetOverride) {
      Vector3 realOffset = Vector3.zero;
      realOffset.y = currentTargetOffset.y;
      idealTarget = target.position + skater.myTransform.rotation * realOffset;
    }
    // ++++++++ orientation ++++++++
    idealRot = UpdateIdealRot(idealTarget, idealBase);
    qrot = idealRot;
    // Saved for next frame's look-point smoothing.
    lastCamTarget = idealTarget;

    // ++++++++ done ++++++++

    myTransform.position = idealBase;
    myTransform.rotation = qrot;
  }

  /// <summary>
  /// Estimates the slope ahead and eases leadPitch toward it. It first casts a ray targetLead units
  /// ahead, horizontally from camera to look point; if that ray hits, the pitch is 0. Otherwise it
  /// drops 8-unit rays below the lead point and below the camera (moved by this frame's
  /// deltaSkater) and takes atan2 of the height difference over the horizontal distance. Example:
  /// lead floor 2 lower over 10 horizontal gives atan2(-2, 10) ≈ -0.197 rad. The result is clamped
  /// to [-π/3, π/3], or [-0.45π, π/3] while ground snapping.
  /// </summary>
  private void CalculateLeadPitch(Vector3 idealTarget) {
    float rotPitch;
    float leadPitchLerpRate = pitchLeadLerpRate;
    if (target) {
      Vector3 upDir = Vector3.up;
      Vector3 forwardDir = Util.ProjectOntoPlane(idealTarget - myTransform.position, upDir).normalized;
      Vector3 forwardPoint = idealTarget + forwardDir * targetLead;

      // we should be colliding with something then....
      if (Physics.Raycast(idealTarget, (forwardPoint - idealTarget).normalized, out hit, (forwardPoint - idealTarget).magnitude, collisionMask)) {
        rotPitch = 0;
      } else {
        if (Physics.Raycast(forwardPoint, -upDir, out hit, 8, collisionMask)) {
          if (debug) {
            Util.DebugLog("temp camera pitch predict forward point " + hit.point);
          }
          if (debug) {
            Util.DrawCross(hit.point, Color.magenta);
          }

          Vector3 leadPos = hit.point;
          if (Physics.Raycast(myTransform.position + deltaSkater, -upDir, out hit, 8, collisionMask)) {
            Vector3 ourPos = hit.point;

            Vector3 deltaPos = leadPos - ourPos;
            float deltaHeight = deltaPos.y;
            deltaPos.y = 0;
            float deltaDist = deltaPos.magnitude;
            rotPitch = Mathf.Atan2(deltaHeight, deltaDist);
            if (skater.groundSnapping) {
              rotPitch = Mathf.Max(-Mathf.PI * 0.45f, rotPitch);
            } else {
              rotPitch = Mathf.Max(-Mathf.PI / 3, rotPitch);
            }
            rotPitch = Mathf.Min(Mathf.PI / 3, rotPitch);

            if (debug) {
              Util.DebugLog("temp camera pitch predict under point " + ourPos + " pitch " + rotPitch);
            }

            if (debug) {
              Util.DrawCross(ourPos, Color.cyan);
            }
          } else {
            if (debug) {
              Util.DebugLog("temp camera pitch predict under point MISSES");
            }
            // A floor ahead but none under the camera gives a fixed upward pitch of π/6.
            rotPitch = Mathf.PI / 6;
          }
        } else {
          // miss, there is no floor in front of the skater


          if (debug) {
            Util.DebugLog("temp camera pitch predict forward point MISSES");
          }

          // With no floor ahead, air states tip further down the longer they fly. Up to 1 s the
          // pitch is -π/6; from 1 s to 3 s it falls linearly to -π/3 (at 2 s, -π/6 - π/12 = -π/4);
          // after 3 s it stays at -π/3.
          if (skater.lState == Skater.Loco.Ollie
              || skater.lState == Skater.Loco.Falling
              || skater.lState == Skater.Loco.VertAir) {
            if (skater.tracker.airTimer > 1) {
              if (skater.tracker.airTimer > 3) {
                rotPitch = -Mathf.PI / 3;
              } else {
                float timeFrac = (skater.tracker.airTimer - 1) / 2;
                rotPitch = -Mathf.PI / 6 - (timeFrac * Mathf.PI * (1f / 6));
              }
            } else {
              rotPitch = -Mathf.PI / 6;
            }
          } else {
            // Grounded with no floor ahead (for example at a drop) the pitch aims fully down but
            // eases in at the slower rate 1.
            rotPitch = -Mathf.PI / 3;

            leadPitchLerpRate = 1;
          }
        }

        leadPitch = Mathf.Lerp(leadPitch, rotPitch, dT * leadPitchLerpRate);
      }
    }
  }

  /// <summary>
  /// Alternative placement. While ground snapping, the camera yaw turns by the carve input
  /// difference divided by GetSlideTouchOffset, times facingSpeed and the physics step, in degrees.
  /// The position is then target plus the base and target offsets, both rotated by the camera's own
  /// rotation.
  /// </summary>
  void SetPositionAndRotationCameraFirst() {
    // offset by horizontal mouse position if snapping - if not this is handled with ik
    if (skater.groundSnapping) {
      float guideVal = (skater.input.leftCarve - skater.input.rightCarve) / skater.input.GetSlideTouchOffset();
      myTransform.rotation = Quaternion.AngleAxis(guideVal * skater.facingSpeed * PersistentData.instance.GetDeltaPhysicsTime(), Vector3.up) * myTransform.rotation;
    }
    myTransform.position = myTransform.rotation * currentBaseOffset + target.position + myTransform.rotation * currentTargetOffset;
  }

  /// <summary>
  /// Look point is the target plus the offset in the camera's current frame. When smoothing is
  /// allowed, it moves 3 * dT of the way (6% at dT 0.02) from last frame's look point carried by
  /// deltaSkater.
  /// </summary>
  Vector3 CalculateLeadTargetPos() {
    Vector3 idealTarget = target.position;
    idealTarget += myTransform.rotation * currentTargetOffset;
    if (firstFrameWithThisTarget == false && wallCollisionTimer <= 0 && wallCollisionBetweenTargetAndOffset == false) {
      Vector3 idealTargetBasedOnLast = lastCamTarget + deltaSkater;
      idealTarget = Vector3.Lerp(idealTargetBasedOnLast, idealTarget, 3 * dT);
    }

    return idealTarget;
  }

  /// <summary>
  /// Same smoothing as the lead target, but the height is restored from the unsmoothed point, so
  /// only horizontal motion lags.
  /// </summary>
  Vector3 CalculateDragTargetPos() {
    Vector3 idealTarget = target.position;
    if (myTransform == null) {
      idealTarget += transform.rotation * currentTargetOffset;
    } else {
      idealTarget += myTransform.rotation * currentTargetOffset;
    }
    Vector3 idealTargCheck = idealTarget;
    if (firstFrameWithThisTarget == false && wallCollisionTimer <= 0 && wallCollisionBetweenTargetAndOffset == false) {
      Vector3 idealTargetBasedOnLast = lastCamTarget + deltaSkater;
      idealTarget = Vector3.Lerp(idealTargetBasedOnLast, idealTarget, 3 * dT);
      idealTarget.y = idealTargCheck.y;
    } else {
    }
    return idealTarget;
  }

  /// <summary>
  /// The offset is rotated into the rail direction, and the result is always smoothed at 2 * dT,
  /// even on the first frame with a target.
  /// </summary>
  Vector3 CalculateGrindTargetPos() {
    Vector3 idealTarget = target.position + Quaternion.LookRotation(skater.grindVect) * currentTargetOffset;
    Vector3 idealTargetBasedOnLast = lastCamTarget;
    idealTargetBasedOnLast += deltaSkater;
    Vector3 actualTarget = Vector3.Lerp(idealTargetBasedOnLast, idealTarget, 2 * dT);
    lastOllieOffset = Vector3.zero;
    return actualTarget;
  }

  /// <summary>
  /// Uses only the skater's yaw, so board pitch and roll never tilt the base offset.
  /// </summary>
  Vector3 CalculateLeadBasePos(Vector3 idealTarget) {
    Vector3 idealBase = idealTarget;
    if (skater != null) {
      idealBase += Quaternion.Euler(0, skater.myTransform.rotation.eulerAngles.y, 0) * currentBaseOffset;
    } else {
      idealBase += qrot * currentBaseOffset;
    }
    return idealBase;
  }

  /// <summary>
  /// Builds the base from pullbackRot. When allowed (not snapped to a near-vertical surface, wall
  /// timer exactly 0), the yaw is slerped toward a preferred heading. That heading is the landing
  /// direction when prelanding and the flat travel direction when moving; in big air it is a
  /// side-on view, and it stays unchanged below 1 unit/s. leadPitch is then written in as pitch,
  /// and the base is smoothed from last frame's camera position.
  /// </summary>
  Vector3 CalculateDragBasePos(Vector3 idealTarget) {
    Vector3 idealBase = idealTarget;

    // hopefully to bring back the up movement of the camera from the ollie

    if (!bOllieTargetFloor && bOllieTargetUpBaseFloor) {
      idealBase += lastOllieOffset;
    }

    // Captured before any change, so the smoothing below can move the old base through this
    // frame's rotation change.
    oldPullbackRot = pullbackRot;

    if (skater != null) {
      // Skips the yaw update when snapped to a surface whose normal is almost horizontal (|y| ≤
      // 0.01), i.e. a near-vertical wall.
      if (Mathf.Abs(skater.board.GetGroundNormal().y) > 0.01f || !skater.groundSnapping) {
        if (wallCollisionTimer == 0) {
          Quaternion idealPullbackRot = Quaternion.Euler(0, skater.myTransform.rotation.eulerAngles.y, 0);

          if (skater.lState == Skater.Loco.Prelanding || skater.lState == Skater.Loco.VertPrelanding) {
            Vector3 flatLandForward = skater.jumping.landForward;
            flatLandForward.y = 0;
            idealPullbackRot = Quaternion.LookRotation(flatLandForward);
          } else {
            if (skater.velocity.magnitude > skater.riding.epsilonSpeed || bigAirScale > 0) {

              Vector3 flatVelocity = skater.velocity;
              flatVelocity.y = 0;

              if (skater.AirState()) {
                // While the jump is being blown sideways, the heading uses the unblown velocity so
                // the camera doesn't swing with the push.
                if (skater.jumping.blowLeft || skater.jumping.blowRight) {
                  flatVelocity = skater.jumping.unblownVel;
                  flatVelocity.y = 0;
                }
              }

              if (flatVelocity.magnitude > 1) {
                if (bigAirScale > 0) {

                  // Big air looks across the flight path: velocity crossed with up gives a
                  // sideways heading, and type 1 takes the opposite side.
                  idealPullbackRot = Quaternion.LookRotation(Vector3.Cross(-flatVelocity.normalized, Vector3.up));
                  if (bigAirType == 1) {
                    idealPullbackRot = Quaternion.LookRotation(Vector3.Cross(flatVelocity.normalized, Vector3.up));
                  }

                } else if (flatVelocity.magnitude > 0) {
                  idealPullbackRot = Quaternion.LookRotation(flatVelocity, Vector3.up);
                }
              } else {
                idealPullbackRot = pullbackRot;
              }
            }
          }
          float rotAngleFromIdeal = Quaternion.Angle(pullbackRot, idealPullbackRot);

          // Branches are tried in order: big air and prelanding snap quickly at 10; a pitched
          // pullback uses vertOutRotLerp; then yaw hysteresis. With rolling start 30 and stop 10,
          // a 20° error starts nothing but continues a rotation already under way, and a 35° error
          // starts one.
          float rotLerp = 0;
          if (bigAirScale > 0) {
            rotLerp = 10;
            shouldRotLerp = true;
          } else if (skater.lState == Skater.Loco.Prelanding
                     || skater.lState == Skater.Loco.VertPrelanding) {
            rotLerp = 10;
            shouldRotLerp = true;
          } else if (Mathf.Abs(pullbackRot.eulerAngles.x) > 0.1f) {
            rotLerp = vertOutRotLerp;
          } else if (Mathf.Abs(Util.ClampAngle180(rotAngleFromIdeal)) > currentStartRotAngle && Mathf.Abs(turnCommitment) >= 0.99f) {
            rotLerp = currentRotLerp;
            shouldRotLerp = true;
          } else if (Mathf.Abs(Util.ClampAngle180(rotAngleFromIdeal)) > currentStartRotAngle) {
            rotLerp = rollingRotLerp;
            shouldRotLerp = true;
          } else if (Mathf.Abs(Util.ClampAngle180(rotAngleFromIdeal)) > currentStopRotAngle) {
            if (shouldRotLerp) {
              rotLerp = currentRotLerp;
            } else {
              rotLerp = 0;
            }
          } else if (Mathf.Abs(turnCommitment) < 1) {
            shouldRotLerp = false;
            rotLerp = 0;
          }

          // Convert the per-second rate into this tick's slerp fraction, capped at 1.
          rotLerp = Mathf.Min(1, rotLerp * dT);
          if (Mathf.Abs(pullbackRot.eulerAngles.x) >= 90 && Mathf.Abs(pullbackRot.eulerAngles.x) <= 270
              || Mathf.Abs(pullbackRot.eulerAngles.z) >= 90 && Mathf.Abs(pullbackRot.eulerAngles.z) <= 270) {
            Util.DebugLog("potential for camera fuck up, rot of " + pullbackRot.eulerAngles);
          }


          // break x rotation, keep y
          pullbackRot = Quaternion.Euler(0, pullbackRot.eulerAngles.y, 0);

          pullbackRot = Quaternion.Slerp(pullbackRot, idealPullbackRot, rotLerp);
        } else {
        }
      }
      if (bigAirScale <= 0) {
        // Pitch is written in degrees with the sign inverted. A positive leadPitch (uphill ahead)
        // gives a negative x angle, which raises the forward axis; a base offset with negative z
        // then drops the camera lower behind the look point.
        pullbackRot = Quaternion.Euler(-leadPitch * 180 / Mathf.PI, pullbackRot.eulerAngles.y, 0);
      }
      idealBase += pullbackRot * currentBaseOffset;
    } else {
      idealBase += qrot * currentBaseOffset;
    }
    // Smoothing starts from where the camera was, moved by the skater's motion and by the
    // old-to-new rotation of the base offset, and then closes 2 * dT of the gap to the ideal base.
    Vector3 actualBase = idealBase;
    if (firstFrameWithThisTarget == false && wallCollisionTimer <= 0 && wallCollisionBetweenTargetAndOffset == false) {
      Vector3 idealBaseBasedOnLast = myTransform.position;
      if (skater != null) {
        idealBaseBasedOnLast += deltaSkater;
        idealBaseBasedOnLast += (oldPullbackRot * -currentBaseOffset + pullbackRot * currentBaseOffset);
      }

      actualBase = Vector3.Lerp(idealBaseBasedOnLast, idealBase, 2 * dT);
      Vector3 actualDir = actualBase - idealTarget;
      actualDir.y = 0;
      if (actualDir.magnitude < currentBaseOffset.z) {
        actualDir = actualDir.normalized * currentBaseOffset.z;
        actualBase = idealTarget + actualDir;
        if (debug) {
          Util.DebugLog("Push cam back to " + currentBaseOffset.z);
        }
      }
      // Height is never smoothed, so the camera tracks vertical motion directly.
      actualBase.y = idealBase.y;
    }

    // Big-air type 2 moves the camera to one unit along the landing normal above the landing
    // point, provided the view from the target to it is unobstructed. It is then kept within 7
    // units of the target; a landing spot 12 away is pulled in to 7 along the same line.
    if (bigAirType == 2 && bigAirScale > 0) {
      if (!Physics.Raycast(target.position, (skater.jumping.landPos + skater.jumping.landNorm) - target.position, (skater.jumping.landPos + skater.jumping.landNorm - target.position).magnitude, collisionMask)) {
        actualBase = skater.jumping.landPos + skater.jumping.landNorm;
        if ((target.position - actualBase).magnitude > 7) {
          actualBase = target.position + (actualBase - target.position).normalized * 7;
        }
      }
    }

    return actualBase;
  }

  /// <summary>
  /// Eases pullbackRot toward a vert heading at 4 * dT. That heading is flat velocity yaw plus lead
  /// pitch, or a half blend of flat velocity rotation and skater rotation. During a transfer it is
  /// slerped toward a side-on view, and nothing changes while the wall timer is above 0.
  /// </summary>
  Vector3 CalculateVertBasePos(Vector3 idealTarget) {
    Vector3 idealBase = idealTarget;

    oldPullbackRot = pullbackRot;

    if (skater != null) {
      if (wallCollisionTimer == 0) {

        bool skaterCrouching = skater.jumping.acidDrop || skater.jumping.transferOut;

        bool done = false;
        Quaternion idealPullbackRot = skater.myTransform.rotation;
        if (skater.velocity.magnitude > 0) {
          Quaternion.LookRotation(skater.velocity, skater.myTransform.up);
        }
        if (bVertNoPitch) {
          Vector3 flatVelocity = Util.ProjectOntoPlane(skater.velocity, Vector3.up);
          // With no horizontal velocity, the board's forward supplies the heading.
          if (flatVelocity == Vector3.zero) {
            flatVelocity = skater.myTransform.forward;
          }
          idealPullbackRot = Quaternion.LookRotation(flatVelocity, Vector3.up);
          idealPullbackRot = Quaternion.Euler(-leadPitch * 180 / Mathf.PI, idealPullbackRot.eulerAngles.y, 0);
        } else if (bVertHalfPitch) {
          Vector3 flatVelocity = skater.velNorm;
          flatVelocity.y = 0;
          if (flatVelocity == Vector3.zero) {
            // Without horizontal velocity the half-pitch option leaves pullbackRot unchanged this
            // frame.
            done = true;
          } else {
            Quaternion flatVelocityRot = Quaternion.LookRotation(flatVelocity);
            idealPullbackRot = Quaternion.Lerp(flatVelocityRot, idealPullbackRot, 0.5f);

          }
        }

        Vector3 toTarg = idealTarget - myTransform.position;
        // Horizontal axis across the board. If the board's up is vertical the cross product is
        // zero and the board's right is used instead.
        Vector3 rightVectorCheck = Vector3.Cross(skater.myTransform.up, Vector3.up);
        if (rightVectorCheck == Vector3.zero) {
          rightVectorCheck = skater.myTransform.right;
        }
        // The sign is chosen so that -rightVectorCheck points horizontally the same way as
        // camera-to-target, keeping the view on the side the camera already occupies.
        if (Vector3.Dot(rightVectorCheck, toTarg) > 0) {
          rightVectorCheck *= -1;
        }
        // looking at the wall as much as possible
        Quaternion targetPullbackRot = Quaternion.LookRotation(-rightVectorCheck, skater.myTransform.up);

        if (Mathf.Abs(skater.jumping.transferTime) == 0) {
          if (!done) {
            pullbackRot = Quaternion.Lerp(pullbackRot, idealPullbackRot, 4 * dT);
          }
        } else {
          // Transfer blend ramps 0 to 1 over the first half and back to 0 over the second. With
          // transferTime 2: at 0.5 s it is 0.5, at 1 s it is 1, at 1.5 s (2 - 1.5) * 2 / 2 = 0.5.
          // Acid drops and transfer-outs hold it at 0.
          float transRot = skater.jumping.timeInTransfer * 2 / skater.jumping.transferTime;
          if (transRot > 1) {
            transRot = (skater.jumping.transferTime - skater.jumping.timeInTransfer) * 2 / skater.jumping.transferTime;
          }
          if (skaterCrouching) {
            transRot = 0;
          }
          transRot = Mathf.Max(0, transRot);
          Quaternion actualPullbackRot = Quaternion.Slerp(idealPullbackRot, targetPullbackRot, transRot);
          if (!done) {
            pullbackRot = Quaternion.Lerp(pullbackRot, actualPullbackRot, 4 * dT);
          }
        }
      } else {
      }

      idealBase += pullbackRot * currentBaseOffset;
    } else {
      idealBase += qrot * currentBaseOffset;
    }

    return idealBase;
  }

  /// <summary>
  /// Both pullbackRot and oldPullbackRot are set to the rail direction, so drag smoothing after the
  /// grind starts from this heading. The base is smoothed at 2 * dT from the last camera position
  /// moved by deltaSkater.
  /// </summary>
  Vector3 CalculateGrindBasePos(Vector3 idealTarget) {
    Quaternion grindRot = Quaternion.LookRotation(skater.grindVect);
    pullbackRot = Quaternion.LookRotation(skater.grindVect);
    oldPullbackRot = grindRot;
    Vector3 idealBase = idealTarget + grindRot * currentBaseOffset;
    Vector3 idealBaseBasedOnLast = myTransform.position + deltaSkater;
    return Vector3.Lerp(idealBaseBasedOnLast, idealBase, 2 * dT);
  }


  /// <summary>
  /// Casts from the skater position (raised by the target offset's height in the skater's frame)
  /// toward the ideal look point, reaching 0.1 past it. On a hit the look point moves to 0.1 off
  /// the surface along its normal, and the base moves with it so the base-to-target vector is
  /// unchanged. The flag is set so next frame's smoothing is skipped.
  /// </summary>
  Vector3 UpdateTargetToOffsetCollision(Vector3 idealTarget, Vector3 idealBase, out Vector3 modifiedIdealTarget) {
    Vector3 realOffset = Vector3.zero;
    modifiedIdealTarget = idealTarget;

    Vector3 retVal = idealBase;

    realOffset.y = currentTargetOffset.y;

    wallCollisionBetweenTargetAndOffset = false;
    if (skater) {
      Vector3 realTarget = target.position + skater.myTransform.rotation * realOffset;
      Vector3 dir = idealTarget - realTarget;
      if (Physics.Raycast(realTarget, dir.normalized, out hit, dir.magnitude + 0.1f, collisionMask)) {
        Vector3 diff = idealBase - idealTarget;
        idealTarget = hit.point + hit.normal * 0.1f;
        modifiedIdealTarget = idealTarget;
        retVal = idealTarget + diff;
        wallCollisionBetweenTargetAndOffset = true;
      } else {
      }
    }

    return retVal;
  }

  /// <summary>
  /// Checks the floor with an "L" of two rays: a short one from the look point along the view's up
  /// axis, and one between points floorCollision*Offset below the look point and below the base. If
  /// either hits, a binary search on pitch looks for the blocked/clear boundary. The base is then
  /// rebuilt at the same distance and yaw. If no tried pitch is clear, the ideal base is returned
  /// unchanged.
  /// </summary>
  Vector3 UpdateGroundCollision(Vector3 idealTarget, Vector3 idealBase) {
    Quaternion idealRot = UpdateIdealRot(idealTarget, idealBase);
    Quaternion rotPart = Quaternion.Euler(0, idealRot.eulerAngles.y, 0);

    Vector3 ourVect = idealTarget - idealBase;
    float distToTarget = ourVect.magnitude;

    // move from just above target offset then a vector straight down to compare against base offset as proxy for the floor
    Vector3 aboveProxyFloorPt = idealTarget - idealRot * Vector3.up * floorCollisionTargetOffset;
    Vector3 belowProxyFloorPt = idealBase - idealRot * Vector3.up * floorCollisionBaseOffset;
    if (bDebugLines) {
      Debug.DrawLine(idealTarget, aboveProxyFloorPt, Color.magenta);
    }
    if (bDebugLines) {
      Debug.DrawLine(aboveProxyFloorPt, belowProxyFloorPt, Color.magenta);
    }
    // Decays by the max pitch rate per second, using Time.deltaTime rather than dT.
    floorPitchOffset = Mathf.Max(0, floorPitchOffset - Time.deltaTime * floorCollisionMaxPitchAdust);

    float floorCollisionPitchSoFar = idealRot.eulerAngles.x;

    if (!Physics.Raycast(idealTarget, idealRot * Vector3.up, floorCollisionTargetOffset, collisionMask)) {
      if (!Physics.Raycast(aboveProxyFloorPt, (belowProxyFloorPt - aboveProxyFloorPt).normalized, (belowProxyFloorPt - aboveProxyFloorPt).magnitude, collisionMask)) {
        // No floor contact but a pending floorPitchOffset: the base is rebuilt level at the same
        // distance and yaw.
        if (floorPitchOffset > 0) {

          floorCollisionPitchSoFar += idealRot.eulerAngles.x + floorPitchOffset;
          return idealTarget - rotPart * Vector3.forward * distToTarget;

        } else {
          return idealBase;
        }
      }
    }

    int pitchAdjustmentsAttempted = 0;

    // Binary search: the step starts at half the max and halves each try, and its sign flips
    // whenever the result changes between blocked and clear. firstRotDir starts as "last try
    // blocked", so a first clear try reverses direction. Example from pitch 10: +24 reaches 34 and
    // is clear, so the next step is -12 to 22, and so on toward the boundary.
    float amountToRotate = floorCollisionMaxPitchAdust / 2;
    bool firstRotDir = true;
    bool useIdeal = true;

    for (; Mathf.Abs(amountToRotate) > floorCollisionMinPitchAdjust; amountToRotate /= 2) {
      ++pitchAdjustmentsAttempted;
      floorCollisionPitchSoFar += amountToRotate;
      rotPart = Quaternion.Euler(floorCollisionPitchSoFar, idealRot.eulerAngles.y, 0);
      Vector3 tryBase = idealTarget - rotPart * Vector3.forward * distToTarget;

      aboveProxyFloorPt = idealTarget - rotPart * Vector3.up * floorCollisionTargetOffset;
      belowProxyFloorPt = tryBase - rotPart * Vector3.up * floorCollisionBaseOffset;

      if (!Physics.Raycast(idealTarget, rotPart * Vector3.up, floorCollisionTargetOffset, collisionMask)) {
        if (!Physics.Raycast(aboveProxyFloorPt, (belowProxyFloorPt - aboveProxyFloorPt).normalized, (belowProxyFloorPt - aboveProxyFloorPt).magnitude, collisionMask)) {
          if (bDebugLines) {
            Debug.DrawLine(idealTarget, aboveProxyFloorPt, Color.green);
          }
          if (bDebugLines) {
            Debug.DrawLine(aboveProxyFloorPt, belowProxyFloorPt, Color.green);
          }

          if (firstRotDir) {
            amountToRotate *= -1;
          }
          firstRotDir = false;
          useIdeal = false;
          continue;
        }
      }
      if (bDebugLines) {
        Debug.DrawLine(idealTarget, aboveProxyFloorPt, Color.yellow);
      }
      if (bDebugLines) {
        Debug.DrawLine(aboveProxyFloorPt, belowProxyFloorPt, Color.yellow);
      }

      if (!firstRotDir) {
        amountToRotate *= -1;
      }
      firstRotDir = true;
    }

    // useIdeal stays true only if no pitch tried was clear.
    if (useIdeal) {
      return idealBase;
    }

    // Applies the final step once more, since the loop exits after halving and before using it.
    floorCollisionPitchSoFar += amountToRotate;
    rotPart = Quaternion.Euler(floorCollisionPitchSoFar, idealRot.eulerAngles.y, 0);

    return idealTarget - rotPart * Vector3.forward * distToTarget;
  }

  /// <summary>
  /// Same "L" test, but the search moves both points along the view's up axis instead of pitching.
  /// amountMoved starts at 1 and steps by 1, 0.5, 0.25, ..., 1/128 over 8 tries, flipping direction
  /// on each change between blocked and clear. The out look point is the input unless the shift is
  /// applied at the end.
  /// </summary>
  Vector3 UpdateGroundCollision2(out Vector3 idealTarget, Vector3 iT, Vector3 idealBase) {
    idealTarget = iT;

    Quaternion idealRot = UpdateIdealRot(idealTarget, idealBase);
    Quaternion rotPart = Quaternion.Euler(0, idealRot.eulerAngles.y, 0);
    // move from just above target offset then a vector straight down to compare against base offset as proxy for the floor

    Vector3 aboveProxyFloorPt = idealTarget - idealRot * Vector3.up * floorCollisionTargetOffset;
    Vector3 belowProxyFloorPt = idealBase - idealRot * Vector3.up * floorCollisionBaseOffset;
    if (bDebugLines) {
      Debug.DrawLine(idealTarget, aboveProxyFloorPt, Color.magenta);
    }
    if (bDebugLines) {
      Debug.DrawLine(aboveProxyFloorPt, belowProxyFloorPt, Color.magenta);
    }
    if (!Physics.Raycast(idealTarget, idealRot * Vector3.up, floorCollisionTargetOffset, collisionMask)) {
      if (!Physics.Raycast(aboveProxyFloorPt, (belowProxyFloorPt - aboveProxyFloorPt).normalized, (belowProxyFloorPt - aboveProxyFloorPt).magnitude, collisionMask)) {
        return idealBase;
      }
    }

    float amountToBreakLoopAndMove = 1;
    bool firstRotDir = true;
    bool useIdeal = true;

    int powOf2 = 0;
    bool moveUp = true;
    float amountMoved = amountToBreakLoopAndMove;

    for (; powOf2 < 8; powOf2++) {
      if (moveUp) {
        amountMoved += Mathf.Pow(0.5f, powOf2) * amountToBreakLoopAndMove;
      } else {
        amountMoved -= Mathf.Pow(0.5f, powOf2) * amountToBreakLoopAndMove;
      }

      aboveProxyFloorPt = idealTarget - idealRot * Vector3.up * (floorCollisionTargetOffset - amountMoved);
      belowProxyFloorPt = idealBase - idealRot * Vector3.up * (floorCollisionBaseOffset - amountMoved);

      if (!Physics.Raycast(idealTarget, rotPart * Vector3.up, floorCollisionTargetOffset, collisionMask)) {
        if (!Physics.Raycast(aboveProxyFloorPt, (belowProxyFloorPt - aboveProxyFloorPt).normalized, (belowProxyFloorPt - aboveProxyFloorPt).magnitude, collisionMask)) {
          if (bDebugLines) {
            Debug.DrawLine(idealTarget, aboveProxyFloorPt, Color.green);
          }
          if (bDebugLines) {
            Debug.DrawLine(aboveProxyFloorPt, belowProxyFloorPt, Color.green);
          }

          if (firstRotDir) {
            moveUp = !moveUp;
          }
          firstRotDir = false;
          useIdeal = false;
          continue;
        }
      }
      if (bDebugLines) {
        Debug.DrawLine(idealTarget, aboveProxyFloorPt, Color.yellow);
      }
      if (bDebugLines) {
        Debug.DrawLine(aboveProxyFloorPt, belowProxyFloorPt, Color.yellow);
      }

      if (!firstRotDir) {
        moveUp = !moveUp;
      }
      firstRotDir = true;
    }

    // When no try was clear, both points are shifted up by the final amountMoved and the shifted
    // base is returned; otherwise the input base comes back.
    if (useIdeal) {
      idealTarget = idealTarget + idealRot * Vector3.up * amountMoved;
      idealBase = idealBase + idealRot * Vector3.up * amountMoved;
      return idealBase;
    }

    return idealBase;
  }

  /// <summary>
  /// Checks each side with an "L": a ray from the look point sideways by wallCollisionTargetOffset,
  /// then from there to the base's matching side point. With neither side or both sides blocked, no
  /// yaw search runs. A one-sided hit turns the yaw away from that side in 15° steps until all four
  /// rays are clear, then refines by binary search. The resulting yaw is written into pullbackRot,
  /// and the base is rebuilt at the same distance and pitch.
  /// </summary>
  Vector3 UpdateWallCollision(Vector3 idealTarget, Vector3 idealBase) {
    bool leftEdgeColLastFrame = false;
    bool rightEdgeColLastFrame = false;
    Quaternion idealRot = UpdateIdealRot(idealTarget, idealBase);
    Quaternion rotPart = Quaternion.Euler(0, idealRot.eulerAngles.y, 0);

    float distToTarget = (idealTarget - idealBase).magnitude;

    Vector3 leftEdgeTargetPt = idealTarget - idealRot * Vector3.right * wallCollisionTargetOffset;
    Vector3 rightEdgeTargetPt = idealTarget + idealRot * Vector3.right * wallCollisionTargetOffset;
    Vector3 leftEdgeBasePt = idealBase - idealRot * Vector3.right * wallCollisionBaseOffset;
    Vector3 rightEdgeBasePt = idealBase + idealRot * Vector3.right * wallCollisionBaseOffset;

    leftEdgeColLastFrame = false;
    rightEdgeColLastFrame = false;
    if (Physics.Raycast(idealTarget, (leftEdgeTargetPt - idealTarget).normalized, (leftEdgeTargetPt - idealTarget).magnitude, collisionMask)
        || Physics.Raycast(leftEdgeTargetPt, (leftEdgeBasePt - leftEdgeTargetPt).normalized, (leftEdgeBasePt - leftEdgeTargetPt).magnitude, collisionMask)) {
      leftEdgeColLastFrame = true;
    }

    if (Physics.Raycast(idealTarget, (rightEdgeTargetPt - idealTarget).normalized, (rightEdgeTargetPt - idealTarget).magnitude, collisionMask)
        || Physics.Raycast(rightEdgeTargetPt, rightEdgeBasePt - rightEdgeTargetPt, (rightEdgeBasePt - rightEdgeTargetPt).magnitude, collisionMask)) {
      rightEdgeColLastFrame = true;
    }

    if ((!leftEdgeColLastFrame && !rightEdgeColLastFrame)
        || (leftEdgeColLastFrame && rightEdgeColLastFrame)) {
      if (bDebugLines) {
        Debug.DrawLine(idealTarget, leftEdgeTargetPt, Color.magenta);
      }
      if (bDebugLines) {
        Debug.DrawLine(leftEdgeTargetPt, leftEdgeBasePt, Color.magenta);
      }

      if (bDebugLines) {
        Debug.DrawLine(idealTarget, rightEdgeTargetPt, Color.magenta);
      }
      if (bDebugLines) {
        Debug.DrawLine(rightEdgeTargetPt, rightEdgeBasePt, Color.magenta);
      }

      // Both sides blocked: once per frame (guarded by the flag, which is set before recursing),
      // the look point is rebuilt from the skater position and the base is moved with it. The test
      // then reruns from there, and a second two-sided hit returns the base as is.
      if (leftEdgeColLastFrame && rightEdgeColLastFrame) {
        Util.DebugLog("camera collision failed - left and right Ls collided");

        if (!wallCollisionBetweenTargetAndOffset) {
          Vector3 diff = idealBase - idealTarget;
          Vector3 realOffset = Vector3.zero;
          realOffset.y = currentTargetOffset.y;
          idealTarget = target.position + skater.myTransform.rotation * realOffset;
          idealBase = idealTarget + diff;
          wallCollisionBetweenTargetAndOffset = true;
          uglyTargetOverride = true;
          return UpdateWallCollision(idealTarget, idealBase);
        }
      }

      return idealBase;

    } else {
      if (bDebugLines) {
        Debug.DrawLine(idealTarget, leftEdgeTargetPt, Color.red);
      }
      if (bDebugLines) {
        Debug.DrawLine(leftEdgeTargetPt, leftEdgeBasePt, Color.red);
      }

      if (bDebugLines) {
        Debug.DrawLine(idealTarget, rightEdgeTargetPt, Color.red);

      }
      if (bDebugLines) {
        Debug.DrawLine(rightEdgeTargetPt, rightEdgeBasePt, Color.red);
      }

      // A one-sided hit suspends smoothing and pullback updates for half a second.
      wallCollisionTimer = .5f;
    }

    float rotSoFar = idealRot.eulerAngles.y;

    int attempts = (int)(wallCollisionMaxYawAdjust / wallCollisionMaxYawFirstStep);
    bool useIdeal = true;

    // Coarse search: a left-side hit decreases yaw and a right-side hit increases it, 15° per try
    // for up to 12 tries. The first fully clear yaw ends it; if none is clear the ideal base is
    // returned.
    for (int attemptIndex = 0; attemptIndex < attempts; attemptIndex++) {
      if (leftEdgeColLastFrame) {
        rotSoFar -= wallCollisionMaxYawFirstStep;
      } else {
        rotSoFar += wallCollisionMaxYawFirstStep;
      }

      rotPart = Quaternion.Euler(idealRot.eulerAngles.x, rotSoFar, 0);

      Vector3 tryBase = idealTarget - rotPart * Vector3.forward * distToTarget;

      leftEdgeTargetPt = idealTarget - rotPart * Vector3.right * wallCollisionTargetOffset;
      rightEdgeTargetPt = idealTarget + rotPart * Vector3.right * wallCollisionTargetOffset;
      leftEdgeBasePt = tryBase - rotPart * Vector3.right * wallCollisionBaseOffset;
      rightEdgeBasePt = tryBase + rotPart * Vector3.right * wallCollisionBaseOffset;



      if (!Physics.Raycast(idealTarget, (leftEdgeTargetPt - idealTarget).normalized, (leftEdgeTargetPt - idealTarget).magnitude, collisionMask)
          && !Physics.Raycast(leftEdgeTargetPt, (leftEdgeBasePt - leftEdgeTargetPt).normalized, (leftEdgeBasePt - leftEdgeTargetPt).magnitude, collisionMask)
          && !Physics.Raycast(idealTarget, (rightEdgeTargetPt - idealTarget).normalized, (rightEdgeTargetPt - idealTarget).magnitude, collisionMask)
          && !Physics.Raycast(rightEdgeTargetPt, (rightEdgeBasePt - rightEdgeTargetPt).normalized, (rightEdgeBasePt - rightEdgeTargetPt).magnitude, collisionMask)) {
        if (bDebugLines) {
          Debug.DrawLine(idealTarget, leftEdgeTargetPt, Color.green);
        }
        if (bDebugLines) {
          Debug.DrawLine(leftEdgeTargetPt, leftEdgeBasePt, Color.green);
        }

        if (bDebugLines) {
          Debug.DrawLine(idealTarget, rightEdgeTargetPt, Color.green);

        }
        if (bDebugLines) {
          Debug.DrawLine(rightEdgeTargetPt, rightEdgeBasePt, Color.green);
        }

        useIdeal = false;
        break;

      } else {
        if (bDebugLines) {
          Debug.DrawLine(idealTarget, leftEdgeTargetPt, Color.magenta);
        }
        if (bDebugLines) {
          Debug.DrawLine(leftEdgeTargetPt, leftEdgeBasePt, Color.magenta);
        }

        if (bDebugLines) {
          Debug.DrawLine(idealTarget, rightEdgeTargetPt, Color.magenta

          );
        }
        if (bDebugLines) {
          Debug.DrawLine(rightEdgeTargetPt, rightEdgeBasePt, Color.magenta);
        }

      }


    }

    if (useIdeal) {
      return idealBase;
    }

    bool edgeUsedLastFrame = false;
    // Refine search starts by stepping 7.5° back toward the blocked side and halves each try. The
    // sign flips on each change between clear and blocked, converging on the yaw just clear of the
    // wall.
    float amountToRotate = -wallCollisionMaxYawFirstStep / 2;
    for (; Mathf.Abs(amountToRotate) > wallCollisionMinYawAdjust; amountToRotate /= 2) {
      attempts++;
      if (leftEdgeColLastFrame) {
        rotSoFar -= amountToRotate;
      } else {
        rotSoFar += amountToRotate;
      }

      rotPart = Quaternion.Euler(idealRot.eulerAngles.x, rotSoFar, 0);

      Vector3 tryBase = idealTarget - rotPart * Vector3.forward * distToTarget;

      leftEdgeTargetPt = idealTarget - rotPart * Vector3.right * wallCollisionTargetOffset;
      rightEdgeTargetPt = idealTarget + rotPart * Vector3.right * wallCollisionTargetOffset;
      leftEdgeBasePt = tryBase - rotPart * Vector3.right * wallCollisionBaseOffset;
      rightEdgeBasePt = tryBase + rotPart * Vector3.right * wallCollisionBaseOffset;

      if (!Physics.Raycast(idealTarget, (leftEdgeTargetPt - idealTarget).normalized, (leftEdgeTargetPt - idealTarget).magnitude, collisionMask)
          && !Physics.Raycast(leftEdgeTargetPt, (leftEdgeBasePt - leftEdgeTargetPt).normalized, (leftEdgeBasePt - leftEdgeTargetPt).magnitude, collisionMask)
          && !Physics.Raycast(idealTarget, (rightEdgeTargetPt - idealTarget).normalized, (rightEdgeTargetPt - idealTarget).magnitude, collisionMask)
          && !Physics.Raycast(rightEdgeTargetPt, (rightEdgeBasePt - rightEdgeTargetPt).normalized, (rightEdgeBasePt - rightEdgeTargetPt).magnitude, collisionMask)) {
        if (bDebugLines) {
          Debug.DrawLine(idealTarget, leftEdgeTargetPt, Color.green);
        }
        if (bDebugLines) {
          Debug.DrawLine(leftEdgeTargetPt, leftEdgeBasePt, Color.green);
        }

        if (bDebugLines) {
          Debug.DrawLine(idealTarget, rightEdgeTargetPt, Color.green);

        }
        if (bDebugLines) {
          Debug.DrawLine(rightEdgeTargetPt, rightEdgeBasePt, Color.green);
        }

        if (edgeUsedLastFrame) {
          amountToRotate *= -1;
        }
        edgeUsedLastFrame = false;
        useIdeal = false;

        continue;
      }

      if (bDebugLines) {
        Debug.DrawLine(idealTarget, leftEdgeTargetPt, Color.yellow);
      }
      if (bDebugLines) {
        Debug.DrawLine(leftEdgeTargetPt, leftEdgeBasePt, Color.yellow);
      }

      if (bDebugLines) {
        Debug.DrawLine(idealTarget, rightEdgeTargetPt, Color.yellow);

      }
      if (bDebugLines) {
        Debug.DrawLine(rightEdgeTargetPt, rightEdgeBasePt, Color.yellow);
      }

      if (!edgeUsedLastFrame) {
        amountToRotate *= -1;
      }
      edgeUsedLastFrame = true;
    }

    // correct rot soFar for the last edge that we should have used
    rotSoFar += amountToRotate;

    // pullbackRot is overwritten here, so next frame's base calculations start from the
    // wall-cleared yaw.
    pullbackRot = Quaternion.Euler(idealRot.eulerAngles.x, rotSoFar, 0);

    return idealTarget - pullbackRot * Vector3.forward * distToTarget;
  }


  /// <summary>
  /// LookRotation from base to look point, with up taken from the board only when the matching
  /// pitch-and-roll flag is on for the current mode. Identical points (a zero direction) or no
  /// skater fall back to the camera's current rotation.
  /// </summary>
  Quaternion UpdateIdealRot(Vector3 idealTarget, Vector3 idealBase) {
    if (idealTarget != idealBase && skater != null) {
      if (mode == Mode.VERT_MODE && bVertAirPitchAndRoll) {
        // pitch and roll with the board, local forward
        return Quaternion.LookRotation(idealTarget - idealBase, skater.myTransform.up);
      } else if (mode != Mode.VERT_MODE && mode != Mode.OLLIE_MODE && mode != Mode.FALL_MODE && bGroundPitchAndRoll) {
        // pitch and roll with the board, local forward
        return Quaternion.LookRotation(idealTarget - idealBase, skater.myTransform.up);
      } else {
        return Quaternion.LookRotation(idealTarget - idealBase, myTransform.up);
      }
    } else {
      return myTransform.rotation;
    }
  }

  /// <summary>
  /// Returns the first hit point on the segment from start to end, with true; with no hit it
  /// returns end and false.
  /// </summary>
  bool UpdateHardCollision(Vector3 end, Vector3 start, out Vector3 idealBase) {
    if (Physics.Raycast(start, (end - start).normalized, out hit, (end - start).magnitude, collisionMask)) {
      idealBase = hit.point;
      return true;
    }

    idealBase = end;
    return false;
  }

  public void SetTarget(Transform t) {
    SetTarget(t, Mode.DRAG_MODE);
  }
  /// <summary>
  /// Resets smoothing state for a new target; the next tick snaps instead of easing. Ragdoll
  /// records the current camera distance and clears skater, so skater-dependent paths fall back to
  /// qrot. Otherwise the Skater is looked up on t itself, and qrot (from t when it has one) seeds
  /// pullbackRot. target is cleared first and assigned last.
  /// </summary>
  public void SetTarget(Transform t, Mode m) {
    firstFrameWithThisTarget = true;

    target = null;
    // Armed so the first pullback update may keep rotating through the stop-angle band.
    shouldRotLerp = true;
    mode = m;
    if (t != null) {
      lastTargetPosition = t.position;
    }
    if (t != null) {
      lastCamTarget = t.position;
    }

    if (m == Mode.RAGDOLL_MODE) {
      ragDollDist = (t.position - myTransform.position).magnitude;
      skater = null;
    } else {
      skater = t.GetComponent<Skater>();
      if (skater) {
        qrot = t.rotation;
      }
      lastTargetPosition = t.position;
      wallCollisionTimer = 0;
      pullbackRot = qrot;
    }

    if (null == target) {
      target = t;
    }
  }

  /// <summary>
  /// Walks from t up the parent chain and returns the first Skater component found, or null at the
  /// root.
  /// </summary>
  private Skater GetSkaterInParents(Transform t) {
    while (t != null) {
      Skater foundSkater = t.GetComponent<Skater>();
      if (foundSkater) {
        return foundSkater;
      }
      t = t.parent;
    }
    return null;
  }
}
