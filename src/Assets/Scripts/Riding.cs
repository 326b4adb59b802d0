/*
 * Ground-riding physics for a Unity skater: per-state Enter, Update and Exit handlers plus helpers
 * that rewrite the velocity, turn rate (facingSpeed) and target rotation held on the sibling
 * Skater component. Tuning values live here as fields, several blended between a level-1 and a
 * level-100 value by the square root of a SkaterRPG stat. Most handlers lean on BoardForward to
 * pick the heading the board rides along, then on DecelSkaterAlongBoard, AccelSkaterCappedBy,
 * PowerSlide or ManageSkid to reshape velocity around it. Turn eases turnCommitment toward input,
 * applies touch carving and slope roll to facingSpeed, then applies gravity.
 */
using UnityEngine;

public class Riding : MonoBehaviour {

	public bool debug;
    /// <summary>
    /// These properties forward reads and writes to fields of the Skater cached in Awake, so the
    /// values are shared with anything else using that Skater; none can be used before Awake has
    /// run.
    /// </summary>
    private Vector3 velocity {
        get { return skater.velocity; }
        set { skater.velocity = value; }
    }
    private SkateBoard board {
        get { return skater.board; }
        set { skater.board = value; }
    }
    private Skater.TrickType trickType {
        get { return skater.trickType; }
        set { skater.trickType = value; }
    }
    private Skater.Loco state {
        get { return skater.lState; }
        set { skater.lState = value; }
    }
    private float idealTurn { //turn magnitude (-1...1) from input (mobile should process filter dead zone elsewhere)
        get { return skater.idealTurn; }
        set { skater.idealTurn = value; }
    }

    /// <summary>
    /// dT is the step length in seconds; every acceleration and rate below is per second and gets
    /// multiplied by it.
    /// </summary>
    private float dT {
        get { return skater.dT; }
        set { skater.dT = value; }
    }
    /// <summary>
    /// timer and minTime mirror the skater's locomotion timer and the current state's minimum time;
    /// BrakingUpdate does nothing until timer passes minTime.
    /// </summary>
    private float timer {
        get { return skater.locoTimer; }
        set { skater.locoTimer = value; }
    }

    private float minTime {
        get { return skater.locoMinTime; }
        set { skater.locoMinTime = value; }
    }
    private float maxTime {
        get { return skater.locoMaxTime; }
        set { skater.locoMaxTime = value; }
    }

    private float gravity {
        get { return skater.gravity; }
        set { skater.gravity = value; }
    }
    private float facingSpeed {
        get { return skater.facingSpeed; }
        set { skater.facingSpeed = value; }
    }

    public enum FacingMode { LINEAR, SQRT, SQR }

    //units
    //kick boost
    public float kickBoostLevel1 = 10f;
    /// <summary>
    /// Each Level1/Level100 pair is blended by sqrt(stat)/10: stat 0 gives the Level1 value, 25
    /// gives halfway, 100 gives the Level100 value. For kickBoost, stat 25 gives 10 + 5 × 0.5 =
    /// 12.5.
    /// </summary>
    public float kickBoostLevel100 = 15f;
    /// <summary>
    /// kickBoost and glideSpeed are recomputed in Start and on every UpdateSenses call, where a
    /// present skater.stats replaces both with the same value.
    /// </summary>
    internal float kickBoost = 0;
    //kick terminal speed
    public float kickBoostSpeed = 20f;
    //coast terminal speed
    public float glideSpeedLevel1 = 7f;
    public float glideSpeedLevel100 = 12f;
    internal float glideSpeed = 0f;

    //deceleration
    public float coastAccel = -0.05f; //epsilon
    public float manualAccelLevel1 = -0.6f;
    public float manualAccelLevel100 = -0.1f;
    public float glideAccel = -0.05f;
    public float glideTurnAccel = -0.05f;
    public float brakeAccel = -7;
    public float carveAccel = -0.1f;
    public float bounceAccel = 2;
    public float powerCarveAccel = -5;
    public float skidAccel = -1;
    //
    public float quarterPipeBoostLevel1 = 0.1f;
    public float quarterPipeBoostLevel100 = 0.2f;

    internal float normalHighSpeedLevel1 = 20f;
    internal float crouchedHighSpeedLevel1 = 20f;
    internal float normalHighSpeedLevel100 = 35f;
    internal float crouchedHighSpeedLevel100 = 35f;
    internal float highSpeedTurnPercentage = .5f; //describes how much of maximum turning is sacrificed as velocity becomes too high to turn in regular states
    internal float downhillPowerslideHighSpeedTurnPercentage = .5f;


    //angular rate
    public float epsilonSpeed = 1.3f;
    public float idleTurnSpeed = 180f;
    public float manualTurnSpeed = 120f;
    public float kickTurnSpeed = 60f;
    public float glideTurnSpeed = 60f;
    public float subtleTurnSpeed = 15f;
    public float carveTurnSpeed = 90f;
    public float powerTurnSpeed = 180f;
    public float powerCarveMinSpeed = 5f;

    //input shaping sort of
    public float slideMinTime = 0.5f;
    public float slideTurnTime = 1f;
    public float powerSlideFactor = 0.9f;
    public float skidSlideFactor = 0.5f;
    public float slideFriction = 2f;
    public float slideAccel = -10f;


    public float curbBoardHeight = 0.025f;
    public float curbPredictTime = 0.1f;
    public float curbOverHeight = 0.1f;
    public float curbOverPredictTime = 0.2f;
    public float curbPopBoost = 0.1f;
    public float curbPopTime = 0.35f;
    public float curbPopReflectDot = 0.6f;

    public float turnLength = .5f; //not used by touch
    public float reTurnLength = .25f; //not used by touch
    public float unTurnLength = .25f; //not used by touch

    //force pushin along ground to balance on an axis
    public float dripPush = 2f;
    public float manualBalanceTime = .75f;

    //for later use:
    public FacingMode defaultFacingMode = FacingMode.SQR;
    internal FacingMode currentfacingMode = FacingMode.SQR;

    public float kickMinTime = 0.35f;
    public float kickMaxTime = 0.6f;
    public float kickInstantSpeed = 1f;



    public float vertLipDismountUpBoost = .75f;
    public float vertLipDismountOutBoost = .5f;

    public float powerCarveTimeToBrake = 0.4f;

    public float startRunSpeed = 5f;
    /// <summary>
    /// Shared by VertLipFind and StartRun; each overwrites it with its own raycast result.
    /// </summary>
    private RaycastHit hit;
    //
    public float manualSquirrelinessLevel1 = .75f;
    public float manualSquirrelinessLevel100 = .25f;

    internal float wallRideSenseTimer;

    /// <summary>
    /// Unity also calls a method named Reset when the component is reset in the editor, so this
    /// runs there as well as when called directly.
    /// </summary>
    public void Reset() {
        turnCommitment = 0;
    }
    /// <summary>
    /// Signed turn amount that Turn eases toward idealTurn and touch carving may overwrite with a
    /// value from -1 to 1; ManualUpdate reads its magnitude.
    /// </summary>
    internal float turnCommitment;
    /// <summary>
    /// Zeroed in Turn before UpdateRollInfluence may fill it, then added to facingSpeed scaled by
    /// glideTurnSpeed.
    /// </summary>
    internal float rollInfluence;
    /// <summary>
    /// Set to manualBalanceTime on ManualEnter and shrunk by ManualUpdate while the skater commits
    /// to a turn.
    /// </summary>
    internal float currentBalanceTime;

    /// <summary>
    /// Push chosen by PreFallEnter; as a field it keeps the last push chosen, which is added again
    /// when no wheel case matches on a later call.
    /// </summary>
    private Vector3 direction;

    private Skater skater;

    /// <summary>
    /// Every forwarding property dereferences this cached Skater.
    /// </summary>
    private void Awake() {
        skater = GetComponent<Skater>();
    }

    /// <summary>
    /// Same stat blend as UpdateSenses, so the values are set before the first UpdateSenses call.
    /// </summary>
    private void Start() {
        kickBoost = kickBoostLevel1 + (kickBoostLevel100 - kickBoostLevel1) * (Mathf.Sqrt(SkaterRPG.speedStat) / 10f);
        glideSpeed = glideSpeedLevel1 + (glideSpeedLevel100 - glideSpeedLevel1) * (Mathf.Sqrt(SkaterRPG.speedStat) / 10f);
    }

    /// <summary>
    /// Refreshes per-step derived values and input-driven flags; the three debug lines draw the
    /// board's facing, travel direction and ideal facing one unit above the skater.
    /// </summary>
    public void UpdateSenses() {
        if (debug) {
            Debug.DrawLine(transform.position + transform.up, transform.position + transform.up + transform.forward, Color.gray);
        }
        if (debug) {
            Debug.DrawLine(transform.position + transform.up, transform.position + transform.up + skater.velNorm, Color.yellow);
        }
        if (debug) {
            Debug.DrawLine(transform.position + transform.up, transform.position + transform.up + skater.idealRotation * Vector3.forward, Color.magenta);
        }
        Vector3 axis = skater.myTransform.up;
        // Recomputed every call so stat changes take effect at once; when skater.stats exists its
        // kick acceleration replaces both values.
        kickBoost = kickBoostLevel1 + (kickBoostLevel100 - kickBoostLevel1) * (Mathf.Sqrt(SkaterRPG.speedStat) / 10f);
        glideSpeed = glideSpeedLevel1 + (glideSpeedLevel100 - glideSpeedLevel1) * (Mathf.Sqrt(SkaterRPG.speedStat) / 10f);
        if (skater.stats != null) {
            kickBoost = skater.stats.SlowToFastAccelerationKick();
            glideSpeed = kickBoost;
        }
        skater.atHighAngle = false;


        // Speed is measured in the plane perpendicular to the skater's up axis, so falling or
        // climbing straight along that axis still counts as stopped; this code only ever sets the
        // flag to true.
        if (Util.ProjectOntoPlane(velocity, axis).magnitude <= epsilonSpeed) {
            skater.iStopped = true;
        }

        // Sliding is allowed only while left input is held and the board's nose points below
        // horizontal.
        if (skater.iLeftDown) {
            if (skater.board.myTransform.forward.y < 0) {
                skater.iCanSlide = true;
            }
        }
    }
    /// <summary>
    /// Returns a unit heading for "along the board": on one wheel pair it uses the skater's
    /// forward; after a good landing the skater's forward flattened onto the ground; while ground
    /// snapping or launching off vert the board's forward flattened onto the averaged normal of the
    /// wheel pair on the side the skater is travelling toward.
    /// </summary>
    public Vector3 BoardForward() {
        Vector3 forward = board.myTransform.forward;
        if (skater.onBackWheels || skater.onFrontWheels) {
            forward = skater.myTransform.forward;
        }
        else if (state == Skater.Loco.LandingGood) {
            forward = Util.ProjectOntoPlane(skater.myTransform.forward, board.GetGroundNormal());
        }
        else if (skater.groundSnapping || state == Skater.Loco.VertLaunch) {
            Vector3 axis = (board.wheel[0].groundNorm + board.wheel[1].groundNorm) / 2;
            // Moving against the board's forward swaps to the normals of wheels 2 and 3, so the
            // projection follows the ground the board is rolling onto.
            if (Vector3.Dot(velocity, forward) < 0) {
                axis = (board.wheel[2].groundNorm + board.wheel[3].groundNorm) / 2;
            }
            forward = Util.ProjectOntoPlane(forward, axis);
        }
        forward.Normalize();
        return forward;
    }

    /// <summary>
    /// Keeps the current speed, changes it by accel with extra effect at higher speed, caps it at
    /// skater.stats.SpeedCap(), then points all velocity along the board in whichever direction it
    /// was already going, discarding any sideways part.
    /// </summary>
    public void DecelSkaterAlongBoard(float accel) {
        float forward = Vector3.Dot(velocity, BoardForward());
        float speed = velocity.magnitude;

        if (speed > 0) {
            // The factor grows with speed squared: at speed 6 it doubles accel, so brakeAccel -7
            // with dT 0.02 removes 0.28 instead of 0.14.
            speed += accel * dT * (1 + (speed * speed / (6 * 6)));
        }
        if (speed > skater.stats.SpeedCap()) {
            speed = skater.stats.SpeedCap();
        }
        // The sign of the along-board component picks the direction, so rolling backward stays
        // backward after the rewrite.
        if (forward > 0f) {
            velocity = BoardForward() * speed;
        }
        else {
            velocity = -BoardForward() * speed;
        }
    }

    /// <summary>
    /// Adds accel·dT only while moving forward along the board and below toSpeed, never past
    /// toSpeed: speed 8, accel 10, dT 0.02 gives 8.2. Velocity is then re-aimed forward along the
    /// board at that speed in either case, so backward motion becomes forward motion of the same
    /// magnitude.
    /// </summary>
    private void AccelSkaterCappedBy(float accel, float toSpeed) {
        float forward = Vector3.Dot(velocity, BoardForward());
        float speed = velocity.magnitude;
        if (forward >= 0f) {
            if (speed < toSpeed) {
                speed = Mathf.Min(toSpeed, speed + accel * dT);
            }
        }
        velocity = BoardForward() * speed;
    }

    /// <summary>
    /// Blends the board heading with the current ground-plane travel direction, then scales by
    /// speed changed by accel and floored at zero, keeping the skater sliding partly sideways.
    /// </summary>
    private void PowerSlide(float accel, float slideFactor) {
        float speed = velocity.magnitude;
        Vector3 projVel = Util.ProjectOntoPlane(velocity, board.GetGroundNormal());
        bool oppositeSlide = Vector3.Dot(projVel, skater.myTransform.forward) < 0f;
        Vector3 dir = BoardForward();
        if (oppositeSlide) {
            dir *= -1f;
        }
        // With slideFactor 0.9 the new direction is 10% board heading and 90% current travel; the
        // blend of two unit vectors is not renormalized, so its length, and the resulting speed,
        // drops when the two directions differ.
        Vector3 newDir = dir * (1f - slideFactor) + projVel.normalized * slideFactor;

        speed = Mathf.Max(0, speed + accel * dT);
        projVel = newDir * speed;
        projVel = Util.ProjectOntoPlane(projVel, board.GetGroundNormal());
        skater.idealRotLerpSpeed = 5f;
        velocity = projVel;
    }

    /// <summary>
    /// Splits ground-plane velocity into the part along the board and the sideways part, damps only
    /// the sideways part, and so steers a skid back toward the board's heading.
    /// </summary>
    internal void ManageSkid() {
        Vector3 projVel = Util.ProjectOntoPlane(velocity, board.GetGroundNormal());
        bool oppositeSlide = Vector3.Dot(projVel, skater.myTransform.forward) < 0f;
        Vector3 dir = BoardForward();
        if (oppositeSlide) {
            dir *= -1f;
        }
        Vector3 velUp = Vector3.Project(projVel, dir);
        Vector3 velRight = projVel - velUp;
        float slideFactor = 1f;
        // Per-step damping fractions: 0.02 while still sliding nearly parallel, 0.1 once
        // slideCatching latches, 0.05 on the first skidding step; slideCatching stays true here
        // once set.
        if (skater.slidingLastFrame) {
            slideFactor = 1f - 0.9f;
            float parallelFactor = Mathf.Abs(Vector3.Dot(BoardForward(), Util.ProjectOntoPlane(velocity.normalized, board.GetGroundNormal())));
            if (parallelFactor > 0.5f && !skater.slideCatching) {
                slideFactor = 1f - 0.98f;
            }
            else {
                skater.slideCatching = true;
            }
        }
        else {
            slideFactor = 1f - 0.95f;
        }
        // The 60 scales the fraction to a 60 fps step: at dT 1/60 a factor of 0.1 keeps 90% of the
        // sideways velocity each step.
        float mulDrift = 1 - slideFactor * 60 * skater.dT;
        velRight = velRight * mulDrift;
        Vector3 oldVelocity = velocity;

        velocity = velUp + velRight;
        // While sliding continues the old speed is restored so only direction changes; on the
        // first step the lost sideways speed, and any velocity off the ground plane, is gone.
        if (skater.slidingLastFrame) {
            velocity = velocity.normalized * oldVelocity.magnitude;
        }
    }

    /// <summary>
    /// Only when the board is rolled more than about 30 degrees (right axis y beyond 0.5) does the
    /// skater's sideways tilt feed turning, subtracting transform.right.y.
    /// </summary>
    public void UpdateRollInfluence() {
        if (Mathf.Abs(board.myTransform.right.y) > 0.5f) {
            rollInfluence -= transform.right.y;
        }
    }

    /// <summary>
    /// Adds the slope-downhill part of gravity along the direction of travel, scaled by pumping
    /// input, then adds a sideways pull when the board is banked past 45 degrees.
    /// </summary>
    public void UpdateGravity() {
        float forward = Mathf.Abs(Vector3.Dot(BoardForward(), Util.ProjectOntoPlane(velocity.normalized, board.GetGroundNormal())));
        Vector3 direction = BoardForward();
        // The real ground-plane travel direction replaces the board heading when travel is more
        // than about 18 degrees off the board (cosine 0.95) above speed 2, or while sliding.
        if ((forward < 0.95f && velocity.magnitude > 2) || skater.slidingLastFrame) {
            direction = Util.ProjectOntoPlane(velocity.normalized, board.GetGroundNormal()).normalized;
        }

        float cosine = Vector3.Dot(direction, Vector3.up);
        float thisGravity = gravity;
        if (skater.iLeftUp || state == Skater.Loco.OllieCrouch || state == Skater.Loco.NollieCrouch) {
            // Same sqrt stat blend on airStat: stat 100 gives 0.2, so pumping up a pipe scales
            // gravity by 0.8 and pumping down by 1.2.
            float quarterPipeGravity = quarterPipeBoostLevel1 + (quarterPipeBoostLevel100 - quarterPipeBoostLevel1) * (Mathf.Sqrt(SkaterRPG.airStat)) / 10f;
            if (skater.iPipeUp) {
                thisGravity *= 1 - quarterPipeGravity;
            }
            else if (skater.iPipeDown) {
                thisGravity *= 1 + quarterPipeGravity;
            }
        }

		// cosine is the direction's vertical component, so flat ground adds nothing and a
		// 30-degree incline applies half the gravity value.
		velocity += direction * cosine * thisGravity * dT;
        //
        cosine = Vector3.Dot(board.myTransform.right, Vector3.up);

        // Only the bank beyond 0.707 counts: right.y 0.9 pushes along the board's right by 0.193 ×
        // gravity × dT.
        if (cosine > 0.707f) {
            cosine -= 0.707f;
            velocity += board.myTransform.right * cosine * gravity * dT;
        }
        else if (cosine < -0.707f) {
            cosine += 0.707f;
            velocity += board.myTransform.right * cosine * gravity * dT;
        }
    }

    /// <summary>
    /// Nudges a nearly stopped board off an edge it is catching on: slow forward or backward motion
    /// with the opposite wheel pair touching pushes along the board, and diagonal wheel contact
    /// pushes sideways.
    /// </summary>
    public void PreFallEnter() {
        float forwardness = Vector3.Dot(velocity, BoardForward());
        if (forwardness > 0 && forwardness < 1) {
            if (board.wheel[2].collidedThisFrame || board.wheel[3].collidedThisFrame) {
                direction = BoardForward() * dripPush;
            }
        }
        if (forwardness < 0 && forwardness > -1) {
            if (board.wheel[0].collidedThisFrame || board.wheel[1].collidedThisFrame) {
                direction = -BoardForward() * dripPush;
            }
        }

        // Diagonal checks come after the along-board ones, so they override them when both match.
        if (board.wheel[0].collidedThisFrame && board.wheel[3].collidedThisFrame) {
            direction = board.myTransform.right * dripPush;
        }
        if (board.wheel[1].collidedThisFrame && board.wheel[2].collidedThisFrame) {
            direction = -board.myTransform.right * dripPush;
        }

        // The push is skipped at speed 9 or more.
        if (velocity.magnitude < 9) {
            velocity += direction;
        }
    }

    /// <summary>
    /// NumTricks serves in this class as the no-trick value, as the exits and ManualOutroUpdate
    /// show.
    /// </summary>
    public void PrefallingUpdate() {
        skater.jumping.DetermineGrab(Skater.TrickType.NumTricks);
    }

    /// <summary>
    /// Turns the target rotation toward the direction of travel, keeping the board's up, before
    /// leaving vert.
    /// </summary>
    public void VertPrefallingUpdate() {
        skater.idealRotation = Quaternion.LookRotation(velocity, board.myTransform.up);
        skater.idealRotLerpSpeed = 2f;
        skater.jumping.DetermineGrab(Skater.TrickType.NumTricks);
    }

    /// <summary>
    /// On ground flatter than about 37 degrees (normal y above 0.8) brakes along the board; on
    /// steeper ground adds a fifth of gravity's slope component and caps speed at epsilonSpeed, so
    /// the skater only creeps.
    /// </summary>
    public void BrakingUpdate() {
        if (timer > minTime) {
            Vector3 norm = board.GetGroundNormal();
            if (norm.y > .8f) {
                DecelSkaterAlongBoard(brakeAccel);
            }
            else {
                Vector3 df = Vector3.up * gravity * dT;
                Vector3 proj = Util.ProjectOntoPlane(df, norm);
                velocity += proj / 5f;
                if (velocity.magnitude > epsilonSpeed) {
                    velocity *= epsilonSpeed / velocity.magnitude;
                }
            }
        }
    }

    public void ChatUpdate() {
        velocity = Vector3.zero;
    }

    /// <summary>
    /// Convenience overload that reports only whether a lip edge was bracketed.
    /// </summary>
    public bool VertLipFind() {
        Vector3 norm;
        Vector3 pos;
        return VertLipFind(out norm, out pos);
    }

    /// <summary>
    /// Binary-searches the height of a wall's top edge in front of the skater, casting horizontally
    /// along the board's flattened up axis from half a board length ahead.
    /// </summary>
    private bool VertLipFind(out Vector3 norm, out Vector3 pos) {
        float height = 0f;
        Vector3 ray = Util.ProjectOntoPlane(board.myTransform.up, Vector3.up).normalized * board.boxSize.z;
        bool found = true;
        int level = 1, maxLevel = 8;
        bool found1 = false, found0 = false;

        pos = skater.myTransform.position;
        norm = skater.myTransform.up;
        while (level < maxLevel) {
            Vector3 py = skater.myTransform.position + ray * 0.5f + Vector3.up * height;
            // A hit on a surface steeper than 45 degrees raises the probe by boxSize.z/2, then /4,
            // down to /128 over seven steps; any other outcome lowers it, converging on the lip.
            if (Util.Raycast(py, py - ray, out hit, -16645, debug)) { //watch out, only rides ground layer!
                if (hit.normal.y < 0.707f) {
                    height += board.boxSize.z * Mathf.Pow(0.5f, (float)level);
                    found1 = true;
                    norm = Util.ProjectOntoPlane(hit.normal, Vector3.up).normalized;
                    // The ledge point is pushed out from the wall by an eighth of the board length
                    // along the wall's horizontal normal.
                    pos = hit.point + norm * (board.boxSize.z / 8f);
                }
                else {
                    height -= board.boxSize.z * Mathf.Pow(0.5f, (float)level);
                    found0 = true;
                }
            }
            else {
                height -= board.boxSize.z * Mathf.Pow(0.5f, (float)level);
                found0 = true;
            }
            level++;
        }
        // Success needs at least one wall hit and one miss, proving the search bracketed an edge;
        // otherwise pos and norm keep the last values set, starting from the skater's position and
        // up.
        if (!found0 || !found1) {
            found = false;
            Util.DebugLog("temp lip could find edge");
        }
        return found;
    }

    /// <summary>
    /// Places skater and board just above the found lip and faces them into the wall; the success
    /// flag is not checked.
    /// </summary>
    public void VertLipEnter() {
        Vector3 norm;
        Vector3 pos;
        VertLipFind(out norm, out pos);
        if (debug) {
            Util.DrawCross(pos, Color.magenta);
        }
        skater.idealRotation = Quaternion.LookRotation(-norm, Vector3.up);
        skater.idealRotLerpSpeed = 5f;

        // Both transforms are moved together so the board stays under the skater.
        skater.myTransform.position = pos + Vector3.up * 0.08f;
        board.myTransform.position = pos + Vector3.up * 0.08f;
    }

    public void VertLipUpdate() {
        velocity = Vector3.zero;
    }

    /// <summary>
    /// Dismount boost: upward along the skater's up and backward away from the wall.
    /// </summary>
    public void VertLipExit() {
        velocity += skater.myTransform.up * vertLipDismountUpBoost;
        velocity -= skater.myTransform.forward * vertLipDismountOutBoost;
    }

    /// <summary>
    /// Predicted trajectory alignment runs only if a prediction is found; pending trick input is
    /// cleared in either case.
    /// </summary>
    public void VertLipDismountEnter() {
        skater.TurnAround();
        if (skater.jumping.TrajectoryPrediction(false, Vector3.zero)) {
            skater.jumping.AlignWithPredicted();
        }
        skater.jumping.FlushTrickInputs();
    }

    public void CoastEnter() {
    }

    public void CoastExit() {
    }

    /// <summary>
    /// Turning is stopped below epsilonSpeed; holding left up keeps kicking while coasting.
    /// </summary>
    public void CoastUpdate() {
        DetermineGroundGrab();
        if (skater.speed < epsilonSpeed) {
            facingSpeed = 0;
        }
        if (skater.iLeftUp) {
            KickUpdate();
        }

    }

    public void KickEnter() {
    }

    /// <summary>
    /// Kicks only during the middle 20–80% of each hop animation loop and only below
    /// kickBoostSpeed; above it the skater glides and slows.
    /// </summary>
    public void KickUpdate() {
        if (skater.speed < kickBoostSpeed) { //should not modify negative velocity, keep it subtractive, it feels right
            float normTime = skater.animationComponent.animStateLookup["SlowHopForward"].normalizedTime;
            // normalizedTime counts whole loops, so the integer part is removed to get the
            // position within the current loop.
            normTime -= (int)normTime;
            if (normTime > 0.2f && normTime < 0.8f) {
                skater.animFlag = true;
            }
            else {
                skater.animFlag = false;
            }
            if (skater.animFlag) {
                // With the nose pointing up more than 30 degrees the stat-based kick is replaced
                // by a fixed 10, capped at speed 10.
                if (board.myTransform.forward.y > 0.5) {
                    AccelSkaterCappedBy(10, 10);
                }
                else {
                    AccelSkaterCappedBy(kickBoost, glideSpeed);
                }
            }
            else if (Vector3.Dot(velocity, board.myTransform.forward) < 0) {
                velocity = Vector3.zero;
            }
        }
        else if (velocity.magnitude < kickInstantSpeed) {
            AccelSkaterCappedBy(kickBoost, glideSpeed);
        }
        else {
            DecelSkaterAlongBoard(glideAccel);
        }
    }

    public void CrouchEnter() {
        skater.jumping.jumpLaunch = false;
    }

    /// <summary>
    /// Any chosen trick is kept only when leaving into a vert launch.
    /// </summary>
    public void CrouchExit() {
        if (state != Skater.Loco.VertLaunch) {
            trickType = Skater.TrickType.NumTricks;
        }
        skater.jumping.jumpLaunch = false;
        skater.jumping.postReleaseTimer = 0f;
    }
    /// <summary>
    /// Builds jump charge and detects the trick-button release that launches the jump.
    /// </summary>
    public void CrouchUpdate() {
        // Charge rises at 2 per second, capped by the airStat-blended jump thrust, so stat 0 holds
        // the cap at jumpThrustLevel1.
        float cap = skater.jumping.jumpThrustLevel1 + (skater.jumping.jumpThrustLevel100 - skater.jumping.jumpThrustLevel1) * (Mathf.Sqrt(SkaterRPG.airStat)) / 10f;
        skater.jumping.postCrouchTimer = Mathf.Min(cap, skater.jumping.postCrouchTimer + dT * 2f);
        // jumpFrame keeps the release step from also processing releases; from the next frame on
        // UpdateTrickReleases runs.
        if (skater.jumping.jumpLaunch && jumpFrame != skater.frame) {
            skater.jumping.UpdateTrickReleases();
        }
        else if (skater.iTrickDownReleased || skater.iTrickUpReleased) {
            skater.jumping.jumpLaunch = true;
            jumpFrame = skater.frame;
            // The time spent crouched when the button was let go is kept for the jump.
            skater.jumping.postReleaseTimer = timer;
            skater.jumping.FlushTrickInputs();
        }
    }
    /// <summary>
    /// Frame number of the release that set jumpLaunch.
    /// </summary>
    private int jumpFrame;

    //
    public bool welnedexHatesSlopeRollInfluence;
    /// <summary>
    /// Picks the left or right turn animation, swapped when riding fakey, and turns only during its
    /// middle 30–70%; outside that window the skater stops turning and brakes.
    /// </summary>
    public void StandTurnUpdate() {
        float normTime = 0f;
        if ((state == Skater.Loco.StandTurningLeft && !skater.fakey) || (state == Skater.Loco.StandTurningRight && skater.fakey)) {
            normTime = skater.animationComponent.animStateLookup["TurnLeftSlow"].normalizedTime;
            normTime -= (int)normTime;
            if (normTime > 0.3f && normTime < 0.7f) {
                skater.animFlag = true;
            }
            else {
                skater.animFlag = false;
            }
        }
        if ((state == Skater.Loco.StandTurningLeft && skater.fakey) || (state == Skater.Loco.StandTurningRight && !skater.fakey)) {
            normTime = skater.animationComponent.animStateLookup["TurnRightSlow"].normalizedTime;
            normTime -= (int)normTime;
            if (normTime > 0.3f && normTime < 0.7f) {
                skater.animFlag = true;
            }
            else {
                skater.animFlag = false;
            }
        }
        if (!skater.animFlag) {
            facingSpeed = 0f;
            DecelSkaterAlongBoard(-5);
        }
        else {
            facingSpeed = idleTurnSpeed;
            // Creeps forward to at most 90% of epsilonSpeed while turning.
            AccelSkaterCappedBy(epsilonSpeed, epsilonSpeed * 0.9f);
        }
    }

    public void PowerCarveEnter() {
    }
    /// <summary>
    /// For the first powerCarveTimeToBrake seconds the board slides with 90% of travel kept;
    /// afterwards the skater turns at carve speed and brakes along the board.
    /// </summary>
    public void PowerCarveUpdate() {
        if (skater.locoTimer > powerCarveTimeToBrake) {
            facingSpeed = carveTurnSpeed;
            DecelSkaterAlongBoard(powerCarveAccel);
        }
    else {
            PowerSlide(carveAccel, powerSlideFactor);
        }
    }
    /// <summary>
    /// Moves velocity halfway toward the board heading at the same length, softening the exit from
    /// the slide.
    /// </summary>
    public void PowerCarveExit() {
        velocity = Vector3.Lerp(velocity, BoardForward() * velocity.magnitude, 0.5f);
    }

    /// <summary>
    /// Faces the direction of travel with a slow rotation lerp.
    /// </summary>
    public void PowerCarvePostEnter() {
        skater.idealRotation = Quaternion.LookRotation(skater.velocity, skater.myTransform.up);
        skater.idealRotLerpSpeed = 1f;
    }
    public void PowerCarvePostUpdate() {
        PowerSlide(powerCarveAccel, powerSlideFactor);
        facingSpeed = 0;
    }
    public void PowerCarvePostExit() {
    }
    public void LandUpdate() {
        // Any soft sideways input during landing cancels the chosen trick.
        if (skater.iSoftLeftways || skater.iSoftRightways) {
            trickType = Skater.TrickType.NumTricks;
        }
    }
    public void LandingExit() {
        skater.idealRotation = skater.myTransform.rotation;
    }


    public void DetermineGroundGrab() {
    }

    /// <summary>
    /// Slows the skid harder the more the travel direction departs from the board, keeps travel
    /// direction, and turns the skater slowly to face it.
    /// </summary>
    public void SkidUpdate() {

        Vector3 projVel = Util.ProjectOntoPlane(velocity, board.GetGroundNormal());
        bool oppositeSlide = Vector3.Dot(projVel, skater.myTransform.forward) < 0f;
        Vector3 dir = BoardForward();
        if (oppositeSlide) {
            dir *= -1f;
        }
        float parallelFactor = Vector3.Dot(dir, projVel.normalized);
        // Fully parallel travel gives only coastAccel -0.05; travel at 90 degrees adds skidAccel
        // -1, and moving opposite the chosen heading adds up to -2.
        float decel = coastAccel + skidAccel * (1 - parallelFactor);
        float newMag = Mathf.Max(0f, projVel.magnitude + decel * dT);
        velocity = newMag * projVel.normalized;
        skater.idealRotation = Quaternion.LookRotation(velocity, board.GetGroundNormal());
        skater.idealRotLerpSpeed = 1f;
    }

    /// <summary>
    /// Resets turn commitment, registers the landing, switches to square-root facing and restores
    /// full balance time.
    /// </summary>
    public void ManualEnter() {
        turnCommitment = 0;
        skater.jumping.Landing();
        currentfacingMode = FacingMode.SQRT;
        currentBalanceTime = manualBalanceTime;
    }

    public void ManualUpdate() {
        // The groundTrickStat blend runs from 0.75 down to 0.25, so higher stats drain balance
        // more slowly.
        float manualSquirreliness = manualSquirrelinessLevel1 + (manualSquirrelinessLevel100 - manualSquirrelinessLevel1) * (Mathf.Sqrt(SkaterRPG.groundTrickStat)) / 10f;
        if (Mathf.Abs(turnCommitment) > 0.1f) {
            // Drains only while |turnCommitment| exceeds 0.1, floored at a quarter: with balance
            // 0.75 and squirreliness 0.75 it loses 0.140625 per second and hits 0.1875 after 4
            // seconds.
            currentBalanceTime = Mathf.Max(manualBalanceTime / 4f, currentBalanceTime - (dT * manualBalanceTime * manualSquirreliness / 4f));
        }
    }

    public void ManualExit() {
        trickType = Skater.TrickType.NumTricks;
        // A looped manual resets the combo as after a bail and loses a quarter of the speed.
        if (skater.iLocoLooped) {
            skater.tracker.ResetComboFromBail();
            velocity *= 0.75f;
        }
    }

    public void ManualOutroEnter() {
    }

    public void ManualOutroUpdate() {
        // After 0.05 seconds with a trick chosen, a jump release is forced and the state
        // re-evaluated; locoTimer is put back to its value before FindNewState.
        if (skater.locoTimer > 0.05f && trickType != Skater.TrickType.NumTricks) {
            skater.iJumpReleased = true;
            float time = skater.locoTimer;
            skater.FindNewState();
            skater.locoTimer = time;
        }
    }

    /// <summary>
    /// While the skater is ready, aligns it to the ground under it and, once, launches it forward;
    /// animFlag marks the launch as done.
    /// </summary>
    public void StartRun() {
        if (skater.ready) {
            // Casts from 100 above down 200, so ground within 100 units above or below the skater
            // is found.
            if (Physics.Raycast(skater.myTransform.position + Vector3.up * 100, Vector3.down, out hit, 200, -16645)) {
                // The two cross products keep the skater's heading but lay it flat on the ground
                // normal.
                Vector3 tan = Vector3.Cross(skater.myTransform.forward, hit.normal);
                Vector3 forward = Vector3.Cross(hit.normal, tan);
                skater.idealRotation = Quaternion.LookRotation(forward, hit.normal);
                skater.idealRotLerpSpeed = 5f;
                if (skater.myTransform.position.y < hit.point.y) {
                    skater.myTransform.position = hit.point;
                }
            }
            else {
                Util.DebugLog("startrace way underground or in the sky?");
            }
            // The first pass sets speed startRunSpeed plus one unit up and enables snapping; later
            // passes only apply gravity.
            if (!skater.animFlag) {
                skater.animFlag = true;
                velocity = skater.idealRotation * Vector3.forward * startRunSpeed + skater.idealRotation * Vector3.up;
                skater.groundSnapping = true;
            }
            else {
                skater.UpdateGravity();
            }
        }
    }

    /// <summary>
    /// Clears pitch and roll rates, eases turnCommitment, overrides it with touch carving, adds
    /// slope roll to facingSpeed, applies gravity unless disabled, and uses a pending teleport
    /// speed once ground contact exists.
    /// </summary>
    public void Turn() { 
        skater.pitchSpeed = 0;
        skater.rollSpeed = 0;

        //adjust turn commitment to ideal turn
        if (idealTurn == 0f) {
            //unturn
            if (turnCommitment > 0f) {
                // Rates are 1/length per second: unturning at 0.25 moves 4 per second toward zero,
                // and the Min/Max keeps it from passing idealTurn.
                turnCommitment = Mathf.Max(idealTurn, turnCommitment-dT/unTurnLength);
            }
            else {
                turnCommitment = Mathf.Min(idealTurn, turnCommitment+dT/unTurnLength);
            }
        }
        else if (idealTurn * turnCommitment >= 0f) { //turn, equal sign regardless of direction
            if (idealTurn < 0f) {
                turnCommitment = Mathf.Max(idealTurn, turnCommitment-dT/turnLength);
            }
            else {
                turnCommitment = Mathf.Min(idealTurn, turnCommitment+dT/turnLength);
            }
        }
        else { //retrun, if negative
            if (idealTurn < 0f) {
                turnCommitment = Mathf.Max(idealTurn, turnCommitment-dT/reTurnLength);
            }
            else {
                turnCommitment = Mathf.Min(idealTurn, turnCommitment+dT/reTurnLength);
            }
        }
        
        // Runs after the easing, so in riding, carving or power-sliding states touch input
        // overwrites the eased commitment.
        TouchTurningByState();
        rollInfluence = 0f;
        if (skater.groundSnapping && !welnedexHatesSlopeRollInfluence) {
            UpdateRollInfluence();
        }
        facingSpeed += rollInfluence * glideTurnSpeed;
        if (!skater.noGravity) {
            UpdateGravity ();
        }

        // Pending teleport speed is applied once along the skater's forward and then cleared.
        if (skater.InGroundContact() && skater.teleportSpeed > 0) {
            skater.velocity = skater.myTransform.forward * skater.teleportSpeed;
            skater.teleportSpeed = 0f;
        }
    }

    /// <summary>
    /// Outside riding, carving and power-sliding states, facingSpeed is scaled by idealTurn; inside
    /// them it and turnCommitment come from how far the left and right carve values differ, in
    /// bands set by the input's dead, turn, carve and slide offsets.
    /// </summary>
    void TouchTurningByState() {
        if (!skater.IsRiding(skater.lState) && !skater.IsCarving(skater.lState) && !skater.IsPowerSliding (skater.lState)) {
            facingSpeed *= idealTurn;
        } else {
            facingSpeed = 0;
            // Positive diff means more left carve than right.
            float diff = skater.input.leftCarve - skater.input.rightCarve;
            // A single held side gives a base ±subtleTurnSpeed (15), plus a share of the extra 45
            // up to glideTurnSpeed while diff is between the dead zone and the turn offset.
            if ((skater.input.leftDown && !skater.input.rightDown) || (!skater.input.leftDown && skater.input.rightDown)) {
                facingSpeed = subtleTurnSpeed;
                if (skater.input.leftDown) {
                    facingSpeed = -subtleTurnSpeed;
                }
                if (Mathf.Abs (diff) >= skater.input.GetDeadTouch() && Mathf.Abs (diff) < skater.input.GetTurnTouchOffset()) {
                    facingSpeed += (glideTurnSpeed - subtleTurnSpeed) * Mathf.Abs (diff) / (float)(skater.input.GetTurnTouchOffset());
                }
            }
            // The band formulas below replace the single-side value whenever diff falls in one of
            // them.
            if (Mathf.Abs (diff) >= skater.input.GetDeadTouch() && Mathf.Abs (diff) < skater.input.GetTurnTouchOffset() && skater.input.leftDown && skater.input.rightDown) {
                facingSpeed = subtleTurnSpeed * diff / (float)(skater.input.GetTurnTouchOffset());
            } else if (Mathf.Abs (diff) >= skater.input.GetTurnTouchOffset() && Mathf.Abs (diff) < skater.input.GetCarveTouchOffset()) {
                facingSpeed = (glideTurnSpeed - subtleTurnSpeed) * diff / (skater.input.GetCarveTouchOffset() - skater.input.GetTurnTouchOffset());
            } else if (Mathf.Abs (diff) >= skater.input.GetCarveTouchOffset() && Mathf.Abs (diff) < skater.input.GetSlideTouchOffset()) {
                facingSpeed = (carveTurnSpeed - glideTurnSpeed) * diff / (skater.input.GetSlideTouchOffset() - skater.input.GetCarveTouchOffset());
            } else if (Mathf.Abs (diff) > skater.input.GetSlideTouchOffset()) {
                facingSpeed = powerTurnSpeed * Mathf.Sign(diff);
            }
            if (Mathf.Abs (diff) < skater.input.GetTurnTouchOffset()) {
                turnCommitment = 0f;
            } else if (diff > skater.input.GetCarveTouchOffset()) {
                turnCommitment = 1f;
            } else if (diff < -skater.input.GetCarveTouchOffset()) {
                turnCommitment = -1f;
            } else if (diff > skater.input.GetTurnTouchOffset()) {
                // Commitment ramps linearly from 0 at the turn offset to 1 at the carve offset:
                // offsets 0.2 and 0.6 with diff 0.4 give 0.5.
                turnCommitment = (diff - skater.input.GetTurnTouchOffset()) / (skater.input.GetCarveTouchOffset () - skater.input.GetTurnTouchOffset());
            } else if (diff < -skater.input.GetTurnTouchOffset()) {
                turnCommitment = (diff + skater.input.GetTurnTouchOffset()) / (skater.input.GetCarveTouchOffset () - skater.input.GetTurnTouchOffset());
            }

            // Riding fakey reverses which way commitment points.
            if (skater.fakey) {
                turnCommitment *= -1f;
            }
        }
    }
}
