/*
 * Wraps Unity's Input so that touches, the mouse, on-screen virtual sticks and scripted button and
 * key presses are all read through one per-frame snapshot. UpdateInput runs at most once per
 * frame, on the first query, and fills a fixed array of touch slots from either multitouch or the
 * mouse. Virtual sticks then claim the touches that began in their bounds, and the first unclaimed
 * slot becomes the active touch that stands in for mouse button 0. The UI system gets a chance to
 * consume that touch, and the next free one is offered to it in turn. Consume and Send calls
 * change what the query methods report for the rest of the frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputEx : MonoBehaviour 
{
	public const int MAX_TOUCHES = 5;

	/// <summary>
	/// One slot per finger id, from 0 to MAX_TOUCHES-1; in mouse mode only slot 0 is written.
	/// </summary>
	static TouchInfo[] touches = new TouchInfo[MAX_TOUCHES];
	/// <summary>
	/// Pointer position after cursor-lock handling; while the cursor is locked it is moved by raw
	/// mouse deltas rather than read from Input.
	/// </summary>
	static Vector3 _mousePosition;
	/// <summary>
	/// Time.frameCount of the last UpdateInput run, used to keep it from refreshing twice in one
	/// frame.
	/// </summary>
	static int lastUpdateFrame;
	static List<VirtualStick> sticks = new List<VirtualStick>();
	/// <summary>
	/// Set by ConsumeMouseButtons and ConsumeMouseWheel, and cleared at the start of each frame's
	/// UpdateInput.
	/// </summary>
	static bool mouseConsumed;
	static bool wheelConsumed;

	/// <summary>
	/// Scripted input: the Down and Up lists last only until the next frame's UpdateInput clears
	/// them, while the Pressed lists persist until SendButtonUp, SendKeyUp or ClearButton removes
	/// an entry.
	/// </summary>
	static List<string> overrideButtonsDown = new List<string>();
	static List<string> overrideButtonsUp = new List<string>();
	static List<string> overrideButtonsPressed = new List<string>();
	static List<KeyCode> overrideKeysDown = new List<KeyCode>();
	static List<KeyCode> overrideKeysUp = new List<KeyCode>();
	static List<KeyCode> overrideKeysPressed = new List<KeyCode>();

	/// <summary>
	/// Key names removed from inputString this frame, stored in both letter cases by ConsumeKey.
	/// </summary>
	static List<string> keysConsumed = new List<string>();
	/// <summary>
	/// Slot that acts as mouse button 0, or -1 when every active touch was claimed by a stick or
	/// the UI.
	/// </summary>
	static int activeTouch = -1;

	/// <summary>
	/// When true, a touch consumed by the UI passes mouse duty to the next free touch, which is
	/// also offered to the UI.
	/// </summary>
	public static bool useMultitouchUI = true;
	public static Vector3 mousePosition {
		get {
			UpdateInput();
			// Falls back to slot 0 when no touch is active, so the last mouse or first-finger
			// position is still returned.
			if (activeTouch > -1)
				return touches[activeTouch].position;
			else
				return touches[0].position;
		}
	}

	/// <summary>
	/// Taken from the system mouse position, not the cursor-lock adjusted one, on the frame button
	/// 0 goes down.
	/// </summary>
	internal static Vector3 mouseDownPos;
	public static string inputString {
		get {
			UpdateInput();
			string inputs = Input.inputString;
			// Each consumed name truncates the string at its last occurrence, dropping it and
			// everything typed after it; e.g. with "abc" and consumed "B" and "b",
			// LastIndexOf("b") is 1 and "a" remains.
			foreach (string s in keysConsumed) {
				int i = inputs.LastIndexOf(s);
				if (i != -1) {
					inputs = inputs.Remove(i);
				}
			}
			return inputs;
		}
	}

	public static void UpdateInput()
	{
		// Runs at most once per frame; the mouse and axis queries call it first, so their results
		// do not depend on which caller runs first in a frame.
		if (lastUpdateFrame == Time.frameCount) return;
		lastUpdateFrame = Time.frameCount;
		mouseConsumed = false;
		wheelConsumed = false;
		keysConsumed.Clear();
		overrideButtonsDown.Clear();
		overrideButtonsUp.Clear();
		overrideKeysDown.Clear();
		overrideKeysUp.Clear();

		// Reset button states
		for (int i = 0; i < touches.Length; ++i) {
			// A slot stays active for one frame after release so that up can be reported, and is
			// deactivated on the next frame if nothing pressed it again; pressed must be set again
			// each frame by the polling below.
			touches[i].down = false;
			touches[i].up = false;
			if (!touches[i].pressed) {
				touches[i].active = false;
			}
			touches[i].handled = false;
			touches[i].pressed = false;
		}

		// Without browser focus no input is polled, and every slot is left unpressed.
		if (!bBrowserFocused) return;

		// Choose the pointer source: the real cursor when unlocked, the screen centre for a
		// shooter camera without a locked target, or, on the first locked frame, the last known
		// position so the virtual cursor does not jump.
		if (!Screen.lockCursor) {
			_mousePosition = Input.mousePosition;
		} else if (shooterCam && !camTargetLocked) {
			_mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		} else if (!lastCursorLocked && lastMousePos != -Vector2.one) {
			_mousePosition = lastMousePos;
		}

		// With a locked cursor, the virtual cursor moves by raw mouse deltas scaled by
		// mouseSensitivity and clamped to the screen; e.g. 30 × 0.5 moves it 15 pixels.
		if (!shooterCam || camTargetLocked) {
			if (Screen.lockCursor) {
				_mousePosition.x = Mathf.Clamp(_mousePosition.x + mouseSensitivity * Input.GetAxisRaw("Mouse X"), 0, Screen.width);
				_mousePosition.y = Mathf.Clamp(_mousePosition.y + mouseSensitivity * Input.GetAxisRaw("Mouse Y"), 0, Screen.height);
			}
		}
			
		// Kept for the next frame's first-locked-frame case above.
		lastMousePos = _mousePosition;
		lastCursorLocked = Screen.lockCursor;

		if (Input.GetMouseButtonDown(0)) {
			mouseDownPos = Input.mousePosition;
		}

		// Check touches
		if (Input.multiTouchEnabled) {
			for (int i = 0; i < Input.touchCount; ++i) {
				Touch touch = Input.GetTouch(i);
				// The finger id doubles as the slot index; ids of MAX_TOUCHES or more are logged
				// and dropped.
				int index = touch.fingerId;
				if (index >= touches.Length) {
					Util.DebugLog("touches > " + touches.Length + "?!");
					continue;
				}
	
				touches[index].position = touch.position; 
	
				// A touch that has just begun records where it started; virtual sticks match on
				// this down position.
				if (touch.phase == TouchPhase.Began) {
					if (!touches[index].pressed) {
						touches[index].down = true;
						touches[index].pressed = true;
						touches[index].active = true;
						touches[index].downPosition = touches[index].position;
					}
				} else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
					touches[index].pressed = true;
					touches[index].active = true;
				} else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) {
					// An ended touch stays active this frame so GetMouseButtonUp can report it;
					// the reset at the start of the next frame deactivates it.
					touches[index].pressed = false;
	
					touches[index].up = true;
				}
			}
		} else {
			// mouse 
			touches[0].position = new Vector2(_mousePosition.x, _mousePosition.y);
			// Outside the screen the button flags keep their reset value of false, so presses
			// off-window are ignored while the position still updates.
			if (!TouchOutOfBounds(touches[0].position)) {
				touches[0].down = Input.GetMouseButtonDown(0);
				touches[0].pressed = Input.GetMouseButton(0);
				touches[0].up = Input.GetMouseButtonUp(0);
				if (touches[0].down) {
					touches[0].downPosition = touches[0].position;
				}
			}
			touches[0].active = true;
		}

		// Check virtual sticks
		for (int i = 0; i < sticks.Count; ++i) {
			// Each stick starts the frame from its hardware axes, normalized to unit length, and
			// is overridden below only when a touch drives it.
			VirtualStick vs = sticks[i];
			float x = Input.GetAxisRaw(vs.xAxis);
			float y = Input.GetAxisRaw(vs.yAxis);
			vs.active = false;
			vs.curPosition = new Vector2(x, y).normalized;
		}

		// A touch that began inside a stick's bounds is claimed by that stick for its whole life,
		// even after it moves out, and is hidden from mouse emulation; a touch over overlapping
		// sticks drives each of them.
		for (int i = 0; i < touches.Length; ++i) {
			if (touches[i].active && !touches[i].handled) {
				for (int s = 0; s < sticks.Count; ++s) {
					if (sticks[s].bounds.Contains(touches[i].downPosition)) {
						touches[i].handled = true;
						if (touches[i].pressed) {
							Vector2 pos = ComputeStickAxes(sticks[s], touches[i]);
							sticks[s].curPosition = pos;
							sticks[s].active = true;
							// A floating stick recentres on the point where the finger landed.
							if (!sticks[s].stationary) {
								sticks[s].center = touches[i].downPosition;
							}
						}
					}
				}
			}
		}
		// Find our active touch
		activeTouch = -1;
		for (int i = 0; i < touches.Length; ++i) {
			if (touches[i].active && !touches[i].handled) {
				activeTouch = i;
				break;
			}
		}

		int uiIndex = 0;
		// The UI gets the active touch first, at index 0, and can call ConsumeMouseButtons to
		// claim it.
		if (UISystem.instance != null) {
			UISystem.instance.CheckInput (uiIndex);
			uiIndex ++;
		}


		// Give elements the opportunity to steal
		while (mouseConsumed && activeTouch > -1) {
			// mouseConsumed is not cleared in this loop, so with useMultitouchUI each further free
			// touch is offered to the UI at the next index and then marked handled as well; with
			// it off, only the consumed touch is skipped and the next free one becomes active.
			touches[activeTouch].handled = true;
			int currActiveTouch = activeTouch + 1;
			activeTouch = -1;
			for (int i = currActiveTouch; i < touches.Length; ++i) {
				if (touches[i].active && !touches[i].handled) {
					activeTouch = i;
					if (useMultitouchUI) {
						UISystem.instance.CheckInput (uiIndex);
						uiIndex ++;
					}
					break;
				}
			}
			if (!useMultitouchUI) break;
		}

	}


	/// <summary>
	/// Maps a touch that drives a stick to axis values. A stationary stick spans its bounds to
	/// -1..1; e.g. bounds x 100 and width 200 with the touch at 250 give 2*150/200-1 = 0.5. A
	/// floating stick divides the offset from the down position by size, without clamping, so 25
	/// pixels on a size of 50 gives 0.5.
	/// </summary>
	static Vector2 ComputeStickAxes(VirtualStick stick, TouchInfo touch) {
		Vector2 val;
		if (stick.stationary) {
			float x = touch.position.x - stick.bounds.x;
			float y = touch.position.y - stick.bounds.y;
			x = 2 * x / stick.bounds.width - 1;
			y = 2 * y / stick.bounds.height - 1;
			x = Mathf.Clamp(x, -1, 1);
			y = Mathf.Clamp(y, -1, 1);
			val = new Vector2(x, y);
		} else {
			float x = touch.position.x - touch.downPosition.x;
			float y = touch.position.y - touch.downPosition.y;
			val = new Vector2(x / stick.size.x, y / stick.size.y);
		}
		// Per axis, the hardware axis value already in curPosition wins when its magnitude is
		// larger.
		if (Mathf.Abs(stick.curPosition.x) > Mathf.Abs(val.x)) {
			val.x = stick.curPosition.x;
		}
		if (Mathf.Abs(stick.curPosition.y) > Mathf.Abs(val.y)) {
			val.y = stick.curPosition.y;
		}
		// Round corners pull a diagonal back onto the unit circle, e.g. (1,1) becomes about
		// (0.707,0.707).
		if (val.sqrMagnitude > 1 && stick.roundCorners) {
			val.Normalize();
		}
		return val;
	}

	/// <summary>
	/// Points exactly on the screen edges count as inside.
	/// </summary>
	static bool TouchOutOfBounds(Vector2 pos) {
		if (pos.x < 0 || pos.y < 0 || pos.x > Screen.width || pos.y > Screen.height) {
			return true;
		}
		return false;
	}

	static bool shooterCam;
	static bool camTargetLocked;
	public static void SetShooterCam(bool set) {
		shooterCam = set;
	}
	public static void SetCamTargetLocked(bool set) {
		camTargetLocked = set;
	}


	public static void ConsumeMouseButtons() {
		mouseConsumed = true;
	}

	public static void ConsumeMouseWheel() {
		wheelConsumed = true;
	}

	/// <summary>
	/// Stores the KeyCode name, plus the same name with the whole string's case flipped when it
	/// starts with a letter; e.g. "A" adds "A" and "a". Consumed names stop filtering at the next
	/// frame.
	/// </summary>
	public static void ConsumeKey(KeyCode keyCode) {
		string val = System.Convert.ToString(keyCode);
		if (!keysConsumed.Contains(val)) {
			keysConsumed.Add(val);
		}
		if (char.IsLetter(val[0])) {
			if (char.IsLower(val[0])) {
				val = val.ToUpper();
			} else {
				val = val.ToLower();
			}
			if (!keysConsumed.Contains(val)) {
				keysConsumed.Add(val);
			}
		}
	}


	/// <summary>
	/// Duplicates are kept, so two downs of one button need two ups before GetButton stops
	/// reporting it.
	/// </summary>
	public static void SendButtonDown(string button) {
		overrideButtonsDown.Add(button);
		overrideButtonsPressed.Add(button);
	}

	public static void SendButtonUp(string button) {
		overrideButtonsUp.Add(button);
		overrideButtonsPressed.Remove(button);
	}

	public static void SendKeyDown(KeyCode key) {
		overrideKeysDown.Add(key);
		overrideKeysPressed.Add(key);
	}

	public static void SendKeyUp(KeyCode key) {
		overrideKeysUp.Add(key);
		overrideKeysPressed.Remove(key);
	}


	public static void ClearVirtualSticks() {
		sticks.Clear();
	}

	/// <summary>
	/// Floating stick: size is the finger travel in pixels that maps to an axis value of 1.
	/// </summary>
	public static void AddVirtualStick(Rect bounds, Vector2 size, string xAxis, string yAxis, bool roundCorners) {
		VirtualStick vs = new VirtualStick();
		vs.bounds = bounds;
		vs.xAxis = xAxis;
		vs.yAxis = yAxis;
		vs.stationary = false;
		vs.size = size;
		vs.roundCorners = roundCorners;
		sticks.Add(vs);
	}

	public static void AddVirtualStickStationary(Rect bounds, string xAxis, string yAxis, bool roundCorners) {
		VirtualStick vs = new VirtualStick();
		vs.bounds = bounds;
		vs.xAxis = xAxis;
		vs.yAxis = yAxis;
		vs.stationary = true;
		// A stationary stick's size is half its bounds, and its centre is the middle of the
		// bounds.
		vs.size = new Vector2(bounds.width / 2, bounds.height / 2);
		vs.center = new Vector2(bounds.x + bounds.width / 2, bounds.y + bounds.height / 2);
		vs.roundCorners = roundCorners;
		sticks.Add(vs);
	}

	internal static int VirtualStickCount() {
		return sticks.Count;
	}

	/// <summary>
	/// i must be below VirtualStickCount.
	/// </summary>
	internal static VirtualStick GetVirtualStick(int i) {
		return sticks[i];
	}


	public static float mouseSensitivity = 30f;

	static Vector2 lastMousePos = -Vector2.one;
	static bool lastCursorLocked = false;

	/// <summary>
	/// Stick axis names shadow Unity axes of the same name, and the first registered stick wins; a
	/// consumed scroll wheel reads zero, and stick values get no smoothing.
	/// </summary>
	public static float GetAxis(string axisName) {
		UpdateInput();
		if (wheelConsumed == true && axisName == "Mouse ScrollWheel")
			return 0f;

		for (int i = 0; i < sticks.Count; ++i) {
			if (axisName == sticks[i].xAxis) {
				return sticks[i].curPosition.x;
			} else if (axisName == sticks[i].yAxis) {
				return sticks[i].curPosition.y;
			}
		}
		return Input.GetAxis(axisName);
	}
	public static float GetAxisRaw(string axisName) {
		UpdateInput();
		if (wheelConsumed == true && axisName == "Mouse ScrollWheel")
			return 0f;

		for (int i = 0; i < sticks.Count; ++i) {
			if (axisName == sticks[i].xAxis) {
				return sticks[i].curPosition.x;
			} else if (axisName == sticks[i].yAxis) {
				return sticks[i].curPosition.y;
			}
		}
		return Input.GetAxisRaw(axisName);
	}

	/// <summary>
	/// The button and key queries OR the scripted lists with Unity's input and, unlike the mouse
	/// and axis queries, do not call UpdateInput themselves.
	/// </summary>
	public static bool GetButton(string buttonName) {
		if (overrideButtonsPressed.Contains(buttonName)) return true;
		return Input.GetButton(buttonName);
	}
	
	public static bool GetButtonDown(string buttonName) {
		if (overrideButtonsDown.Contains(buttonName)) return true;
		return Input.GetButtonDown(buttonName);
	}

	public static bool GetButtonUp(string buttonName) {
		if (overrideButtonsUp.Contains(buttonName)) return true;
		return Input.GetButtonUp(buttonName);
	}

	public static void ClearButton(string buttonName) {
		if (overrideButtonsPressed.Contains(buttonName)) {
			overrideButtonsPressed.Remove(buttonName);
		}
	}

	public static bool GetKey(KeyCode key) {
		if (overrideKeysPressed.Contains(key)) return true;
		return Input.GetKey(key);
	}

	public static bool GetKeyDown(KeyCode key) {
		if (overrideKeysDown.Contains(key)) return true;
		return Input.GetKeyDown(key);
	}
	
	public static bool GetKeyUp(KeyCode key) {
		if (overrideKeysUp.Contains(key)) return true;
		return Input.GetKeyUp(key);
	}

	internal static bool bBrowserFocused = true;

	/// <summary>
	/// Button 0 reads the active touch, so a press claimed by a stick or consumed by the UI reports
	/// false; other buttons go straight to Unity.
	/// </summary>
	public static bool GetMouseButton(int button) {
		UpdateInput();
		if (button == 0) {
			if (activeTouch == -1) return false;
			return touches[activeTouch].pressed;
		}
		return Input.GetMouseButton(button);
	}
	public static bool GetMouseButtonDown(int button) {
		UpdateInput();
		if (button == 0) {
			if (activeTouch == -1) return false;
			return touches[activeTouch].down;
		}
		return Input.GetMouseButtonDown(button);
	}
	public static bool GetMouseButtonUp(int button) {
		UpdateInput();
		if (button == 0) {
			if (activeTouch == -1) return false;
			return touches[activeTouch].up;
		}
		return Input.GetMouseButtonUp(button);
	}

	/// <summary>
	/// Finger indices past the slot array return zero rather than throwing.
	/// </summary>
	public static Vector2 GetTouchPos(int finger) {
		if (finger >= touches.Length) return Vector2.zero;
		return touches[finger].position;
	}
	public static Vector2 GetTouchDownPos(int finger) {
		if (finger >= touches.Length) return Vector2.zero;
		return touches[finger].downPosition;
	}
	public static bool GetTouchPressed(int finger) {
		if (finger >= touches.Length) return false;
		return touches[finger].pressed;
	}
	public static bool GetTouchHandled(int finger) {
		if (finger >= touches.Length) return false;
		return touches[finger].handled;
	}
}
