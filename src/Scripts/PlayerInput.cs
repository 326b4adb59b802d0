/*
 * Turns keyboard, mouse and touch input into the per-frame input flags of a Skater on the same
 * object. Update first clears the previous frame's flags, then reads the Jump and Tweak buttons
 * and runs UpdateTouch while input is enabled. UpdateTouch picks a board touch state, sets the
 * grab and tweak flags, and derives left and right carve values and touch velocities. It then maps
 * these to steering, carve, slide, jump and trick flags, based on whether the skater is airborne
 * and which touch state it is in. Carve values are pixel offsets from carveHandleY. Every
 * threshold scales from carveHandleMaxY, which, like grabTouched and landTouched, is only read
 * here.
 */
using UnityEngine;

//This requires the skater controller to be on the same game object
[RequireComponent (typeof(ActorBase))]
public class PlayerInput : MonoBehaviour 
{	
	/// <summary>
	/// Static, so it is shared by every instance. On multitouch devices, true makes carving use
	/// only touch 0's x position and makes air tricks follow the single-finger velocity rules.
	/// </summary>
	internal static bool singleFingerControls = false;
	
	/// <summary>
	/// The counter starts at 1, so one DecreaseInputEnable disables input and calls must be paired.
	/// For example, two decreases and one increase leave 0, which is still disabled.
	/// </summary>
	internal bool inputEnabled { 
		get {
			return inputEnabledCount > 0;
		}
	}
	
	internal void IncreaseInputEnable() {
		inputEnabledCount++;
	}

	internal void DecreaseInputEnable() {
		inputEnabledCount--;	
	}

	/// <summary>
	/// Not clamped, so it can go negative and then needs several increases to re-enable input.
	/// </summary>
	private int inputEnabledCount = 1;

	/// <summary>
	/// The jump thresholds are velocities in pixels per second at a 1024x768 reference and are
	/// scaled to the real screen. For example, 400 becomes 800 on a screen 2048 wide.
	/// </summary>
	public float touchJumpMinX = 400f;
	public float touchJumpMinY = 300f;
	public float touchJumpSpinMinY = 100f;
	/// <summary>
	/// Divisor that turns the horizontal distance from screen centre into a carve value. For
	/// example, at width 1024 with the pointer at x=612, leftCarve = -(512-612)/5 = 20 and
	/// rightCarve = -20.
	/// </summary>
	public float mouseXsimWidth = 5f;
	public bool simulateTouchWithMouseInX;
	public bool simulateTouchWithWASD = true;
	public float lineZ = 10f;

	/// <summary>
	/// Multipliers on 2*carveHandleMaxY. With carveHandleMaxY 40 the slide, carve and turn
	/// thresholds are 80, 60 and 40.
	/// </summary>
	public float slideTrigger = 1f;
	public float carveTrigger = 0.75f;	
	public float turnTrigger = 0.50f;
	
	internal Skater skater;
	
	internal bool usingMouse;

	private float dT;

	/// <summary>
	/// Per-side touch status. ClearLeftRightStatus resets all six at the start of every
	/// UpdateTouch.
	/// </summary>
	internal bool leftUp;
	internal bool leftDown;
	internal bool leftStill;
	internal bool rightUp;
	internal bool rightDown;
	internal bool rightStill;
	
	/// <summary>
	/// Crouch baselines, captured on entry to CROUCHING. While crouching, carve is measured from
	/// them instead of carveHandleY.
	/// </summary>
	internal Vector2 crouchLeftDownPos;
	internal Vector2 crouchRightDownPos;

	internal Vector2 glideLeftDownPos;
	internal Vector2 glideRightDownPos;
	
	public enum BoardTouchState {
		RIDING,
		CROUCHING,
		GLIDING,
		JUMPING,
		GRINDING,
	}
	
	internal BoardTouchState state;
	
	/// <summary>
	/// Six grab slots, copied to iGrab1..iGrab6 while airborne and cleared on every frame, airborne
	/// or not.
	/// </summary>
	internal bool[] grabTouched = new bool[]{false, false, false, false, false, false};
	/// <summary>
	/// Index 0 is the left side and 1 the right. Landing needs both; the jumping method consumes
	/// and resets them.
	/// </summary>
	internal bool[] landTouched = new bool[2];

	/// <summary>
	/// Three-sample velocity histories, index 0 newest. Each new sample shifts the older ones down.
	/// </summary>
	private Vector2[] touchVelLeft;
	private Vector2[] touchVelRight;
	
	internal Vector2 velLeftAvg;
	internal Vector2 velRightAvg;

	private Vector2 lastTouchPosLeft; 
	private Vector2 lastTouchPosRight;

	/// <summary>
	/// Vertical offset of the controlling touch from its baseline, positive above it. In the
	/// mouse-x and single-finger modes it comes from the horizontal position instead.
	/// </summary>
	internal float leftCarve;
	internal float rightCarve;

	/// <summary>
	/// Previous frame's down flags. Because DetermineTouchState reads these, GLIDING starts one
	/// frame after both sides go down.
	/// </summary>
	private bool lastLeftDown;
	private bool lastRightDown;

	internal int carveHandleY;
	internal int carveHandleMaxY;

	private bool tweakHeldLastFrame;
	
	private SkaterAnimationSoundEvents skaterSounds;
	
	/// <summary>
	/// While true, DetermineTouchState returns CROUCHING whatever the fingers do.
	/// </summary>
	private bool moveToCrouchState;
	/// <summary>
	/// Accumulates seconds, not frames. Passing 0.1 s (mouse-x and single-finger modes) or 0.2 s
	/// (both carves raised while crouching) ends the crouch.
	/// </summary>
	private float unCrouchFrameCounter;
	
	internal bool canFlipAndRoll;
	
	/// <summary>
	/// Caches the Skater and the optional sound component. Update returns early while skater is
	/// null.
	/// </summary>
	void Awake() {
		skater = GetComponent<Skater>();
		state = BoardTouchState.RIDING;
		skaterSounds = skater.gameObject.GetComponentInChildren<SkaterAnimationSoundEvents>();
	}
	
	// Use this for initialization
	void Start () 
	{
		usingMouse = false;	
		
		// Zeroed histories make the first averages start from rest.
		touchVelLeft = new Vector2[3];
		touchVelRight = new Vector2[3];
		
		for(int i=0;i<3;i++) {
			touchVelLeft[i] = Vector2.zero;
			touchVelRight[i] = Vector2.zero;
		}
		
		leftCarve = 0f;
		rightCarve = 0f;
	}
	
	/// <summary>
	/// Previous frame's carve difference. The carve branches also test it, so carving lasts one
	/// extra frame after the difference drops.
	/// </summary>
	private float lastCarveAvg;
	private int lastFrame;
	
	public void Update () 
	{
		// Returning before the clear keeps last frame's flags while the skater is not ready.
		if(skater==null || !skater.ready) {
			return;			
		}

		// Every read below only sets flags to true. Without this clear, a released button would
		// still read as pressed.
		ClearFrameWiseInputs();
		
		// With input disabled the flags are still cleared, so the skater sees no input at all.
		if(skater==null || !inputEnabled) {
			return;
		}
		
		if(InputEx.GetButton("Jump")) {
			skater.iJumpHeld = true;
		}
		
		if(InputEx.GetButtonUp("Jump")) {
			skater.iJumpReleased = true;
		}
		
		// Runs after the Jump reads, so the crouching logic can override iJumpHeld. Tweak is read
		// after it and only adds to the touch tweak.
		UpdateTouch();
		
		if(InputEx.GetButton("Tweak")) {
			skater.iTweakHeld = true;
		}
		
		// Escape leaves full screen and saves the preference as off.
		if(InputEx.GetKey(KeyCode.Escape)) {
			if(Screen.fullScreen) {
				Screen.fullScreen = false;
			}
			PlayerPrefs.SetInt("Full Screen", 0); 
		}

		if(Input.GetKeyDown(KeyCode.G)) {
			skater.iSilver = true;
		}

	}
	
	/// <summary>
	/// Maps the left stick axes and WASD keys to the directional flags. The vertical axis marks
	/// flip input and the horizontal axis marks spin input.
	/// </summary>
	private void UpdateLocoStick() {
		
		float horz = InputEx.GetAxisRaw("LeftVertical");
		float spin = InputEx.GetAxisRaw("LeftHorizontal");
		
		if(horz>0) {
			skater.iLeftUp = true;
			skater.iFlipPressedThisState = true;
		}
		
		if(horz<0) {
			skater.iLeftDown = true;
			skater.iFlipPressedThisState = true;
		}
		
		if(spin>0) {
			skater.iRight = true;
			skater.iSpinHeldThisState = true;
		}
		
		if(spin<0) {
			skater.iLeft = true;
			skater.iSpinHeldThisState = true;
		}
		
		if(InputEx.GetKey(KeyCode.W)) {
			skater.iLeftUp = true;
			skater.iFlipPressedThisState = true;
		}
		
		if(InputEx.GetKey(KeyCode.S)) {
			skater.iLeftDown = true;
			skater.iFlipPressedThisState = true;
		}
		
		if(InputEx.GetKey(KeyCode.A)) {
			skater.iLeft = true;
			skater.iSpinHeldThisState = true;
		}
		
		// GetKeyDown marks the spin as pressed only on the frame the key goes down; GetKey keeps
		// the held flag.
		if(InputEx.GetKeyDown(KeyCode.A)) {
			skater.iSpinPressedThisState = true;
		}
		
		if(InputEx.GetKey(KeyCode.D)) {
			skater.iRight = true;
			skater.iSpinHeldThisState = true;
		}
		
		if(InputEx.GetKeyDown(KeyCode.D)) {
			skater.iSpinPressedThisState = true;
		}
		
		if(InputEx.GetKey(KeyCode.LeftShift)) {
			skater.iCarve = true;
		}
	}
	
	/// <summary>
	/// Held buttons set the grab flags; the press and release edges set trick events, which
	/// ClearFrameWiseInputs clears only once per skater frame.
	/// </summary>
	private void UpdateTrickStick() {
		// Grab all Input directions
		if(InputEx.GetButton("UpInput")) {
			skater.iGrab1 = true;
		}
		
		if(InputEx.GetButtonUp("UpInput")) {
			skater.iTrickUpReleased = true;
		}
		
		if (InputEx.GetButtonDown("UpInput")) {
			skater.iTrickUpPressed = true;
		}
		
		if(InputEx.GetButton("DownInput")) {
			skater.iGrab2 = true;
		}
		
		if(InputEx.GetButtonUp("DownInput")) {
			skater.iTrickDownReleased = true;
		}
		
		if (InputEx.GetButtonDown("DownInput")) {
			skater.iTrickDownPressed = true;
		}
		
		if(InputEx.GetButton("LeftInput")) {
			skater.iGrab3 = true;
		}
		
		if(InputEx.GetButtonUp("LeftInput")) {
			skater.iTrickLeftReleased = true;
		}
		
		if(InputEx.GetButton("RightInput")) {
			skater.iGrab4 = true;
		}
		
		if(InputEx.GetButtonUp("RightInput")) {
			skater.iTrickRightReleased = true;
		}
		
		// Pressing up while down is still held records a down-then-up sequence. The next check
		// clears it for the reverse order.
		if (InputEx.GetButtonDown("UpInput")) {
			if(InputEx.GetButton("DownInput")) {
				skater.iTrickDownThenUp = true;
			}
		}
		
		if (InputEx.GetButtonDown("DownInput")) {
			if(InputEx.GetButton("UpInput")) {
				skater.iTrickDownThenUp = false;
			}
		}
	}

	/// <summary>
	/// The order matters. State comes first so the carve code reads the current state and its
	/// crouch baselines. Grabs come before carve because the mouse-x and single-finger carve paths
	/// are skipped while any grab flag is set.
	/// </summary>
	private void UpdateTouch() 
	{
		ClearLeftRightStatus();
		
		BoardTouchState newState = DetermineTouchState();
		EnterTouchState(newState);

		DetermineGrabsFromTouch();
		DetermineCarveAndVelFromTouch();
		TranslateCarveStatusToSkaterInputs();
		
		// Velocity history is wiped after a teleport and on the frame of landing, so screen motion
		// from before does not trigger tricks on the next jump.
		if(skater.bTeleportedLastFrame) {
			touchVelRight[0] = touchVelRight[1] = touchVelRight[2] = touchVelLeft[0] = touchVelLeft[1] = touchVelLeft[2] = velLeftAvg = velRightAvg = Vector2.zero;
		}
		
		if(!skater.AirState(skater.lState) && skater.AirState(skater.lastFrameLstate)) {
			touchVelRight[0] = touchVelRight[1] = touchVelRight[2] = touchVelLeft[0] = touchVelLeft[1] = touchVelLeft[2] = velLeftAvg = velRightAvg = Vector2.zero;
		}
	}


	/// <summary>
	/// The left box is the left half of a bottom band of height carveHandleY + 1.5*carveHandleMaxY.
	/// With 100 and 40, y must lie in (0,160). The bounds are strict, so a point exactly at centre
	/// x is in neither box.
	/// </summary>
	private bool InBottomLeftCarveBox(Vector2 downPos) {
		if(downPos.y < carveHandleY + carveHandleMaxY*1.5f && downPos.y > 0) {
			if(downPos.x < Screen.width/2f && downPos.x > 0) {
				return true;	
			}
		}
		
		return false;
	}
	
	private bool InBottomRightCarveBox(Vector2 downPos) {
		if(downPos.y < carveHandleY + carveHandleMaxY*1.5f && downPos.y > 0) {
			if(downPos.x > Screen.width/2f && downPos.x < Screen.width) {
				return true;
			}
		}
		
		return false;
	}

	
	private void ClearLeftRightStatus() {
		leftUp = false;
		leftDown = false;
		leftStill = false;
		
		rightUp = false;
		rightDown = false;
		rightStill = false;
		
		// In WASD simulation the carves persist because they are smoothed across frames. Otherwise
		// they reset to 0, so a side with no finger reads zero.
		if (simulateTouchWithWASD && !InputEx.GetMouseButton(0) && !Input.multiTouchEnabled) {
		
		} else {
			leftCarve = 0f;
			rightCarve = 0f;
		}
	}
	
	/// <summary>
	/// Priority is crouch, then glide, then riding.
	/// </summary>
	private BoardTouchState DetermineTouchState() {
		if(moveToCrouchState) {
			return BoardTouchState.CROUCHING;
		}
		
		if(lastRightDown && lastLeftDown) {
			return BoardTouchState.GLIDING;	
		}
		
		return BoardTouchState.RIDING;
	}
	
	/// <summary>
	/// Runs only on a state change. On entry to CROUCHING it records the current position of any of
	/// the first five touches that began and remain in a box; a later match overwrites an earlier
	/// one.
	/// </summary>
	private void EnterTouchState(BoardTouchState newState) {
		if(newState != state) {
			if(newState == BoardTouchState.CROUCHING) {
				for(int i=0;i<5;i++) {
					Vector2 downPos = InputEx.GetTouchDownPos(i);
					Vector2 currentPos = InputEx.GetTouchPos(i);
					
					if(InputEx.GetTouchPressed(i)  && InBottomLeftCarveBox(downPos) && InBottomLeftCarveBox(currentPos)) {
						crouchLeftDownPos = currentPos;
					}
					
					if(InputEx.GetTouchPressed(i) && InBottomRightCarveBox(downPos) && InBottomRightCarveBox(currentPos)) {
						crouchRightDownPos = currentPos;
					}
				}
			}
			
			// Entering riding or gliding with a side idle pushes a zero sample, so old velocity
			// fades from the average.
			if(newState == BoardTouchState.RIDING || newState==BoardTouchState.GLIDING) {
				if(!leftDown && !leftUp && !leftStill) {
					touchVelLeft[2] = touchVelLeft[1];
					touchVelLeft[1] = touchVelLeft[0];
					
					touchVelLeft[0] = Vector2.zero;
				}
				
				if(!rightDown && !rightUp && !rightStill) {
					touchVelRight[2] = touchVelRight[1];
					touchVelRight[1] = touchVelRight[0];
					
					touchVelRight[0] = Vector2.zero;
				}
			}
		}
		
		state = newState;
	}
	
	private void DetermineCarveAndVelFromTouch() {

		if(!Input.multiTouchEnabled) {
			
			// W, with neither or both of A and D, puts both sides down with zero offset, which
			// leads to gliding. W+A gives left -c/2 and right +c/2, so carveAvg = -c, a left
			// carve. S+A uses the slide offset: with carveHandleMaxY 40, left -40 and right +40, a
			// target difference of -80.
			if (simulateTouchWithWASD && !InputEx.GetMouseButton(0)) {
				bool forward = InputEx.GetKey(KeyCode.W);
				bool left = InputEx.GetKey(KeyCode.A);
				bool backward = InputEx.GetKey(KeyCode.S);
				bool right = InputEx.GetKey(KeyCode.D);
				
				float leftTwoFingerOffset = 0;
				float rightTwoFingerOffset = 0;
				
				if(forward) {
					if((left && right) || (!left && !right)) {
						leftDown = true;
						rightDown = true;
					}
					else if(left) {
						leftDown = true;
						rightDown = true;
						
						leftTwoFingerOffset = -GetCarveTouchOffset()/2;
						rightTwoFingerOffset = GetCarveTouchOffset()/2;
					}
					else if(right) {
						leftDown = true;
						rightDown = true;
						
						leftTwoFingerOffset = GetCarveTouchOffset()/2;
						rightTwoFingerOffset = -GetCarveTouchOffset()/2;
					}
				}
				else if(backward) {
					if(left) {
						leftDown = true;
						leftTwoFingerOffset = -GetSlideTouchOffset()/2;
						rightTwoFingerOffset = GetSlideTouchOffset()/2;
					}
					else if(right) {
						rightDown = true;
						
						leftTwoFingerOffset = GetSlideTouchOffset()/2;
						rightTwoFingerOffset = -GetSlideTouchOffset()/2;
					}
				}
				else {
					if(left) {
						leftDown = true;
						
						leftTwoFingerOffset = -GetCarveTouchOffset()/2;
						rightTwoFingerOffset = GetCarveTouchOffset()/2;
					}
					else if(right) {
						rightDown = true;
						
						leftTwoFingerOffset = GetCarveTouchOffset()/2;
						rightTwoFingerOffset = -GetCarveTouchOffset()/2;
					}
				}
				
				// Each frame moves halfway to the target: 0, -20, -30, -35 toward -40.
				leftCarve = Mathf.Lerp(leftCarve, leftTwoFingerOffset, 0.50f);
				rightCarve = Mathf.Lerp(rightCarve, rightTwoFingerOffset, 0.50f);
			}
			else if(simulateTouchWithMouseInX) {
				bool mouseCarving = false;
				
				if(InputEx.GetMouseButton(0)) {
					Vector3 pos = InputEx.mousePosition;
					
					// Only the lower half of the screen steers, and only while no grab is active.
					if(pos.y < Screen.height/2) {
						if(!skater.iGrab1 && 
											!skater.iGrab2 &&
											!skater.iGrab3 &&
											!skater.iGrab4 &&
											!skater.iGrab5 &&
											!skater.iGrab6) {
							Vector2 mousePos = InputEx.mousePosition;
							// A pointer more than half carveHandleMaxY below the handle keeps the
							// crouch by resetting the timer. Otherwise the timer runs and ends the
							// crouch after 0.1 s.
							if(carveHandleY - mousePos.y > GetCrouchTouchOffset()) {
								unCrouchFrameCounter = 0;
							}
							else if(moveToCrouchState) {
								unCrouchFrameCounter += Time.deltaTime;
								
								if(unCrouchFrameCounter > 0.1f) {
									moveToCrouchState = false;
								}
							}
							
							// rightCarve is always -leftCarve here, so the product is never
							// positive and carveAvg = 2*leftCarve.
							leftCarve = -(Screen.width/2 - mousePos.x)/mouseXsimWidth;
							leftDown = true;
							
							rightDown = true;
							
							rightCarve = -(mousePos.x - Screen.width/2)/mouseXsimWidth;
							
							touchVelLeft[2] = touchVelLeft[1];
							touchVelLeft[1] = touchVelLeft[0];
							
							// Velocity in pixels per second. The first sample after a gap measures
							// from the last stored position.
							touchVelLeft[0] = (mousePos - lastTouchPosLeft)/Time.deltaTime;
							
							lastTouchPosLeft = mousePos;
							mouseCarving = true;
						}
					}
				}
				
				// Releasing the button or grabbing ends the crouch in this mode.
				if(!mouseCarving) {
					moveToCrouchState = false;
				}
				
			}
			else if (InputEx.GetMouseButtonUp(1)) {
				// Release is tested before press. Each sets both carves to ±carveHandleMaxY, for
				// example ±40 when it is 40, so they reach the glide and crouch thresholds.
				leftCarve = rightCarve = GetCrouchTouchOffset()*2;
			}
			else if (InputEx.GetMouseButtonDown(1)) {
				leftCarve = rightCarve = -GetCrouchTouchOffset()*2;
				leftDown = true;
				rightDown = true;
			}
			else if (InputEx.GetMouseButton(0) || InputEx.GetMouseButton(1) || InputEx.GetMouseButton(2)) {
				
				Vector2 mousePos = InputEx.mousePosition;

				// The press height is replaced by carveHandleY, so both carves equal the pointer's
				// height above the handle line.
				Vector2 mouseDownPos = InputEx.mouseDownPos;
				mouseDownPos.y = carveHandleY;
				leftCarve = mousePos.y - mouseDownPos.y;
				leftDown = true;
				
				rightDown = true;
				
				rightCarve = mousePos.y - mouseDownPos.y;
				
				touchVelLeft[2] = touchVelLeft[1];
				touchVelLeft[1] = touchVelLeft[0];
				
				touchVelLeft[0] = (mousePos - lastTouchPosLeft)/Time.deltaTime;
				
				lastTouchPosLeft = mousePos;
			}
		}
		else if(!singleFingerControls) {
			// Checks up to five touches; each touch in a box overwrites that side's values, so the
			// last one wins.
			for(int i=0;i<5;i++) {
				Vector2 currentPos = InputEx.GetTouchPos(i);
				
				float yOffset = carveHandleY;

				if(InputEx.GetTouchPressed(i) && InBottomLeftCarveBox(currentPos)) {
					if(state==BoardTouchState.CROUCHING) {
						yOffset = crouchLeftDownPos.y;
					}
					
					leftCarve = currentPos.y - yOffset;
					
					leftDown = true;
					
					touchVelLeft[2] = touchVelLeft[1];
					touchVelLeft[1] = touchVelLeft[0];
					
					touchVelLeft[0] = (currentPos - lastTouchPosLeft)/Time.deltaTime;
					
					lastTouchPosLeft = currentPos;
				}
				
				if(InputEx.GetTouchPressed(i)  && InBottomRightCarveBox(currentPos)) {
					if(state==BoardTouchState.CROUCHING) {
						yOffset = crouchRightDownPos.y;
					}
					
					rightCarve = currentPos.y - yOffset;
					
					rightDown = true;
					
					touchVelRight[2] = touchVelRight[1];
					touchVelRight[1] = touchVelRight[0];
					
					touchVelRight[0] = (currentPos - lastTouchPosRight)/Time.deltaTime;
					
					lastTouchPosRight = currentPos;
				}
			}
		}
		else {
			// Only touch 0 is used, within the bottom band with no horizontal bound. The timer
			// advances by skater.dT.
			if(InputEx.GetTouchPressed(0)) {
				if(InputEx.GetTouchPos(0).y < carveHandleY + carveHandleMaxY*1.5f) {
					if(!skater.iGrab1 && 
										!skater.iGrab2 &&
										!skater.iGrab3 &&
										!skater.iGrab4 &&
										!skater.iGrab5 &&
										!skater.iGrab6) {
						Vector2 mousePos = InputEx.GetTouchPos(0);
						if(carveHandleY - mousePos.y > GetCrouchTouchOffset()) {
							unCrouchFrameCounter = 0;
						}
						else if(moveToCrouchState) {
							unCrouchFrameCounter += skater.dT;
							
							if(unCrouchFrameCounter > 0.1f) {
								moveToCrouchState = false;
							}
						}
						
						leftCarve = -(Screen.width/2 - mousePos.x)/mouseXsimWidth;
						leftDown = true;
						
						rightDown = true;
						
						rightCarve = -(mousePos.x - Screen.width/2)/mouseXsimWidth;
						
						touchVelLeft[2] = touchVelLeft[1];
						touchVelLeft[1] = touchVelLeft[0];
						
						touchVelLeft[0] = (mousePos - lastTouchPosLeft)/Time.deltaTime;
						
						lastTouchPosLeft = mousePos;
					}
				}
			}
		}
		
		// Set only to true here.
		if(leftDown && rightDown) {
			skater.pressingForward = true;	
		}
	}

	
	/// <summary>
	/// Airborne input always goes to the jumping mapping. The switch has no case for JUMPING or
	/// GRINDING. The down flags are stored after mapping for the next DetermineTouchState.
	/// </summary>
	private void TranslateCarveStatusToSkaterInputs() {
		
		if(skater.AirState()) {
			TranslateTouchAndVelToSkaterInputsWhileJumping();
		}
		else {
			switch(state) {
				case BoardTouchState.RIDING:
					TranslateCarveStatusToSkaterInputsWhileRiding();
					break;
				case BoardTouchState.GLIDING:
					TranslateCarveStatusToSkaterInputsWhileGliding();
					break;
				case BoardTouchState.CROUCHING:
					TranslateCarveStatusToSkaterInputsWhileCrouching();
					break;
			}
		}
	
		lastLeftDown = leftDown;
		lastRightDown = rightDown;
	}
	
	private void TranslateCarveStatusToSkaterInputsWhileRiding() {
		
		canFlipAndRoll = false;
		
		float carveAvg = leftCarve - rightCarve;
		
		// Same-sign carves only test for a glide: both at least half carveHandleMaxY above the
		// handle. Opposite signs, or a zero, fall to the carveAvg thresholds, tested from largest
		// to smallest. For example, with the defaults and carveHandleMaxY 40, left 35 and right
		// -30 give 65, a right carve.
		if(leftCarve * rightCarve > 0) {
			if(leftCarve >= GetGlideTouchOffset() && rightCarve >= GetGlideTouchOffset()) {
				skater.iLeftUp = true;
			}
		}
		else {
			if(carveAvg <= -GetSlideTouchOffset()) {
				skater.iLeftDown = true;
				skater.iLeft = true;
			}
			else if(carveAvg >= GetSlideTouchOffset()) {
				skater.iLeftDown = true;
				skater.iRight = true;
			}
			else if(carveAvg <= -GetCarveTouchOffset() || lastCarveAvg <= -GetCarveTouchOffset()) {
				skater.iLeft = true;
				skater.iCarve = true;
			}		
			else if(carveAvg >= GetCarveTouchOffset() || lastCarveAvg >= GetCarveTouchOffset()) {
				skater.iRight = true;
				skater.iCarve = true;
			}
			else if(carveAvg <= -GetTurnTouchOffset()) {
				skater.iLeft = true;
			}		
			else if(carveAvg >= GetTurnTouchOffset()) {
				skater.iRight = true;
			}
		}

		lastCarveAvg = carveAvg;

		// Weighted 3:2:1 toward the newest sample.
		velLeftAvg = (3*touchVelLeft[0] + 2*touchVelLeft[1] + touchVelLeft[2])/6;
		velRightAvg = (3*touchVelRight[0] + 2*touchVelRight[1] + touchVelRight[2])/6;

		// Both down keeps the timer at 0.05. With one side lifted it counts down in visual time,
		// and lifting both while it is still positive launches. Lifting both fingers together
		// therefore launches, while a slow lift one finger at a time does not.
		if(leftDown && rightDown) {
			//reset
			skater.jumping.postReleaseTimer = 0.05f;
		}
		else if(!leftDown && !rightDown) {
			if(skater.jumping.postReleaseTimer > 0) {
				skater.jumping.jumpLaunch = true;
				
				skater.jumping.postReleaseTimer = 0;
			}
		}
		else {			
			
			if(skater.jumping.postReleaseTimer > 0) {
				skater.jumping.postReleaseTimer -= PersistentData.instance.GetDeltaVisualTime();
			}
		}
	}
	
	private void TranslateCarveStatusToSkaterInputsWhileGliding() {
		
		canFlipAndRoll = false;
		
		// Glide is the default. Pulling both carves below the crouch offset cancels it, and in the
		// neutral band losing either finger drops it.
		skater.iLeftUp = true;
		
		float carveAvg = leftCarve - rightCarve;
		
		if(leftCarve <= -GetCrouchTouchOffset() && rightCarve <= -GetCrouchTouchOffset()) {
			skater.iLeftUp = false;
		}
		else {			
			if(carveAvg <= -GetSlideTouchOffset()) {
				skater.iLeftDown = true;
				skater.iLeft = true;
			}
			else if(carveAvg >= GetSlideTouchOffset()) {
				skater.iLeftDown = true;
				skater.iRight = true;
			}
			else if(carveAvg <= -GetCarveTouchOffset() || lastCarveAvg <= -GetCarveTouchOffset()) {
				skater.iLeft = true;
				skater.iCarve = true;
			}		
			else if(carveAvg >= GetCarveTouchOffset() || lastCarveAvg >= GetCarveTouchOffset()) {
				skater.iRight = true;
				skater.iCarve = true;
			}
			else if(carveAvg <= -GetTurnTouchOffset()) {
				skater.iLeft = true;
			}		
			else if(carveAvg >= GetTurnTouchOffset()) {
				skater.iRight = true;
			}
			else {
				if(!leftDown || !rightDown) {
					skater.iLeftUp = false;
				}
			}
		}

		velLeftAvg = (3*touchVelLeft[0] + 2*touchVelLeft[1] + touchVelLeft[2])/6;
		velRightAvg = (3*touchVelRight[0] + 2*touchVelRight[1] + touchVelRight[2])/6;
		
		lastCarveAvg = carveAvg;
		
		if(leftDown && rightDown) {
			//reset
			skater.jumping.postReleaseTimer = 0.05f;
		}
		else if(!leftDown && !rightDown) {
			if(skater.jumping.postReleaseTimer > 0) {
				skater.jumping.jumpLaunch = true;
				
				skater.jumping.postReleaseTimer = 0;
			}
		}
		else {			
			
			if(skater.jumping.postReleaseTimer > 0) {
				skater.jumping.postReleaseTimer -= PersistentData.instance.GetDeltaVisualTime();
			}
		}
	}
	
	private void TranslateCarveStatusToSkaterInputsWhileCrouching() {
		
		// Jump stays held only while both sides are down.
		skater.iJumpHeld = true;
		canFlipAndRoll = true;
		
		float carveAvg = leftCarve - rightCarve;
		
		if(!leftDown || !rightDown) {
			skater.iJumpHeld = false;
		}

		// Both carves raised past the crouch offset for over 0.2 s releases the jump and leaves
		// the crouch. Only multitouch resets the timer in the else branch.
		if(leftCarve >= GetCrouchTouchOffset() && rightCarve >= GetCrouchTouchOffset()) {
			unCrouchFrameCounter += skater.dT;
			if(unCrouchFrameCounter > 0.20f) {
				skater.iJumpHeld = false;
				moveToCrouchState = false;
			}
		}
		else {
			if(Input.multiTouchEnabled) {
				unCrouchFrameCounter = 0;	
			}
			
			if(carveAvg <= -GetSlideTouchOffset()) {
				skater.iLeftDown = true;
				skater.iLeft = true;
			}
			else if(carveAvg >= GetSlideTouchOffset()) {
				skater.iLeftDown = true;
				skater.iRight = true;
			}
			else if(carveAvg <= -GetCarveTouchOffset() || lastCarveAvg <= -GetCarveTouchOffset()) {
				skater.iLeft = true;
				skater.iCarve = true;
			}		
			else if(carveAvg >= GetCarveTouchOffset() || lastCarveAvg >= GetCarveTouchOffset()) {
				skater.iRight = true;
				skater.iCarve = true;
			}
			else if(carveAvg <= -GetTurnTouchOffset()) {
				skater.iLeft = true;
			}		
			else if(carveAvg >= GetTurnTouchOffset()) {
				skater.iRight = true;
			}
		}
		
		lastCarveAvg = carveAvg;
		
		// && binds tighter than ||, so either side fully idle seeds the timer from
		// skater.locoTimer, and only when it is 0.
		if(!leftDown && !leftStill && !leftUp || !rightDown && !rightUp && !rightStill) {
			if(skater.jumping.postReleaseTimer == 0) {
				skater.jumping.postReleaseTimer = skater.locoTimer;
			}
		}
		
		// Plain three-sample mean, updated only for a side still active; an idle side keeps its
		// last average.
		if(leftDown || leftStill || leftUp) {
			velLeftAvg = ((touchVelLeft[0] + touchVelLeft[1] + touchVelLeft[2])/3);
		}
		
		if(rightDown || rightStill || rightUp) {
			velRightAvg = ((touchVelRight[0] + touchVelRight[1] + touchVelRight[2])/3);
		}
		
		// Everything released with Space not held ends the jump hold and the crouch.
		if(!leftDown && !rightDown && !leftUp && !rightUp && !leftStill && !rightStill && !Input.GetKey(KeyCode.Space)) {
			skater.iJumpReleased = true;
			skater.iJumpHeld = false;
			moveToCrouchState = false;
		}
		
	}
	
	private void TranslateTouchAndVelToSkaterInputsWhileJumping() {
		
		// Set here after a crouch or pre-fall state; the riding and gliding mappings clear it.
		if(skater.lastState==Skater.Loco.OllieCrouch || skater.lastState==Skater.Loco.PreFalling || skater.lastState==Skater.Loco.VertPreFalling) {
			canFlipAndRoll = true;
		}
		
		bool isSpin = false;
		bool isFlip = false;
		bool isRoll = false;
		
		// Which tricks can fire depends on the item names in theTrickItems.
		for(int i=0;i<PersistentData.instance.theTrickItems.Length;i++) {
			if(PersistentData.instance.theTrickItems[i].name=="Spin") {
				isSpin = true;
			}
			
			if(PersistentData.instance.theTrickItems[i].name=="Flip") {
				isFlip = true;
			}
			
			if(PersistentData.instance.theTrickItems[i].name=="Roll") {
				isRoll = true;
			}
		}
		
		//single finger dumbed down controls
		if(!Input.multiTouchEnabled || singleFingerControls) {
			// Single-finger mode uses only the left velocity: x drives spin and y drives flip.
			// Roll is not available.
			if(isSpin) {
				if(velLeftAvg.x > touchJumpMinX * Screen.width/1024) {
					skater.iRight = true;
					skater.iSpinHeldThisState = true;
				}
				
				if(velLeftAvg.x < -touchJumpMinX * Screen.width/1024) {
					skater.iLeft = true;
					skater.iSpinHeldThisState = true;
				}
			}
			
			if(isFlip) {
				if(velLeftAvg.y > touchJumpMinY * Screen.height/768) {
					skater.iFlipForward = true;
					skater.iFlipPressedThisState = true;
				}
				
				if(velLeftAvg.y < -touchJumpMinY * Screen.height/768) {
					skater.iFlipBack = true;
					skater.iFlipPressedThisState = true;
				}
			}
			
		} 
		else {
			// A spin needs exactly one side moving up fast. For example, on a screen 768 high,
			// left 150 and right 50 give iRight.
			if(isSpin) {
				float minSpinSelect = touchJumpSpinMinY * Screen.height/768;
				if(velLeftAvg.y > minSpinSelect && !(velRightAvg.y > minSpinSelect)) {
					skater.iRight = true;
					skater.iSpinHeldThisState = true;
				} 
				
				if(!(velLeftAvg.y > minSpinSelect) && velRightAvg.y > minSpinSelect) {
					skater.iLeft = true;
					skater.iSpinHeldThisState = true;
				}
			}
			
			if(isFlip) {
				float minVert = touchJumpMinY * Screen.height/768;
				if(velLeftAvg.y > minVert && velRightAvg.y > minVert) {
					skater.iFlipForward = true;
					skater.iFlipPressedThisState = true;
				}
				
				if(velLeftAvg.y < -minVert && velRightAvg.y < -minVert) {
					skater.iFlipBack = true;
					skater.iFlipPressedThisState = true;
				}
			}
			
			if(isRoll) {
				// Roll uses the sum of both horizontal velocities against the scaled x threshold.
				if(velLeftAvg.x + velRightAvg.x > touchJumpMinX * Screen.width/1024) {
					skater.iAerialBack = true;
					skater.iFlipPressedThisState = true;
				} 
				
				if(velLeftAvg.x + velRightAvg.x  < -touchJumpMinX * Screen.width/1024) {
					skater.iAerialForward = true;
					skater.iFlipPressedThisState = true;
				}
			}
		}
		
		if(Input.multiTouchEnabled) {
			if(landTouched[0] && landTouched[1] && skater.AirState(skater.lState)) {
				skater.iLandTriggered = true;
			}
		}
		else {
			// On desktop, S also triggers landing.
			if((landTouched[0] && landTouched[1] || InputEx.GetKey(KeyCode.S)) ) {
				if(skater.AirState(skater.lState)) {
					skater.iLandTriggered = true;
				}
			}
		}
		
		skater.landLeft = landTouched[0];
		skater.landRight = landTouched[1];
	
		// Consumed on every airborne frame, so a single land touch does not carry over to the next
		// frame.
		landTouched[0] = false;
		landTouched[1] = false;
		
	}
	
	private void DetermineGrabsFromTouch() {
		if(skater.AirState(skater.lState)) {
			// Any touch moved more than 5 px from its down position counts as a tweak.
			for(int i=0;i<5;i++) {
				if(Input.multiTouchEnabled) {
					if(InputEx.GetTouchPressed(i)) {
						Vector3 dif = InputEx.GetTouchPos(i) - InputEx.GetTouchDownPos(i);	
						
						if(dif.magnitude > GetTweakOffset()) {
							skater.iTweakHeld = true;
						}
					}
				}
				else {
					if(Input.GetMouseButton(0)) {
						Vector2 dif =  InputEx.mousePosition - InputEx.mouseDownPos;
						
						if(dif.magnitude > GetTweakOffset()) {
							skater.iTweakHeld = true;
						}
					}
				}
			}
			
			// The sound plays on the rising edge. The Tweak button is read later in Update, so it
			// does not count toward this edge.
			if(skater.iTweakHeld && !tweakHeldLastFrame && skaterSounds != null) {
				skaterSounds.PlayBodyMovement(1.2f);
			}
			
			if(grabTouched[0]) {
				skater.iGrab1 = true;	
			}
			
			if(grabTouched[1]) {
				skater.iGrab2 = true;	
			}
			
			if(grabTouched[2]) {
				skater.iGrab3 = true;	
			}
			
			if(grabTouched[3]) {
				skater.iGrab4 = true;	
			}
			
			if(grabTouched[4]) {
				skater.iGrab5 = true;	
			}
			
			if(grabTouched[5]) {
				skater.iGrab6 = true;	
			}
			

		} 
		
		// On desktop, number keys set grabs even on the ground.
		if(!Input.multiTouchEnabled) {
			if(InputEx.GetKey(KeyCode.Alpha1)) {
				skater.iGrab1 = true;
			}
			
			if(InputEx.GetKey(KeyCode.Alpha2)) {
				skater.iGrab2 = true;
			}
			
			if(InputEx.GetKey(KeyCode.Alpha3)) {
				skater.iGrab3 = true;
			}
			
			if(InputEx.GetKey(KeyCode.Alpha4)) {
				skater.iGrab4 = true;
			}
			
			if(InputEx.GetKey(KeyCode.Alpha5)) {
				skater.iGrab5 = true;
			}
			
			if(InputEx.GetKey(KeyCode.Alpha6)) {
				skater.iGrab6 = true;
			}
		}

		// Cleared on every frame, so a grab touch registered on the ground is dropped.
		for(int i=0;i<6;i++) {
			grabTouched[i] = false;
		}
		
		if(skater.iTweakHeld) {
			tweakHeldLastFrame = true;	
		}
		else {
			tweakHeldLastFrame = false;
		}
	}
	
	/// <summary>
	/// The glide and crouch offsets are both half of carveHandleMaxY.
	/// </summary>
	public float GetGlideTouchOffset() {
		return carveHandleMaxY/2f;
	}
	
	public float GetCrouchTouchOffset() {
		return carveHandleMaxY/2f;
	}
	
	public float GetSlideTouchOffset() {
		return carveHandleMaxY * slideTrigger * 2;
	}
	
	public float GetCarveTouchOffset() {
		return carveHandleMaxY * carveTrigger * 2;
	}
	
	public float GetTurnTouchOffset() {
		return carveHandleMaxY * turnTrigger * 2;
	}
	
	public float GetTweakOffset() {
		return 5.0f;
	}
	
	public float GetDeadTouch() {
		return 4.0f;
	}
	
	private void ClearFrameWiseInputs() {
		skater.iJumpHeld = false;
		skater.iLeftUp = false;
		skater.iLeftDown = false;
		skater.iRight = false;
		skater.iLeft = false;
		skater.iCarve = false;
		
		skater.iLandTriggered = false;
		
		skater.iGrab3 = false;
		skater.iGrab4 = false;
		skater.iGrab5 = false;
		skater.iGrab6 = false;
		
		skater.iGrab1 = false;
		skater.iGrab2 = false;
		
		skater.iTweakHeld = false;
		
		//collect up events that happen once per frame
		if(skater.frame != lastFrame) {
			skater.iTrickDownReleased = false;
			skater.iTrickDownPressed = false;
			skater.iTrickUpReleased = false;
			skater.iTrickUpPressed = false;
			skater.iTrickRightReleased = false;
			skater.iTrickLeftReleased = false;
			
			skater.iJumpReleased = false;
		}
		lastFrame = skater.frame;
	}
		
}
