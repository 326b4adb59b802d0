// Plain stand-in for Unity's Input: the host sets touches, keys and tilt between frames (touch 0 is also the mouse).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		sealed class Finger
		{
			public Touch touch;
			public bool pendingEnd;
			public TouchPhase pendingPhase;
		}

		static readonly List<Finger> s_fingers = new List<Finger>();
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
		static Vector3 s_mouse;
		static Vector3 s_accel = new Vector3(0f, 0f, -1f);
		static string s_inputString = "";

		public static bool multiTouchEnabled { get; set; } = true;

		// ---- host side ----

		public static void SetTouch(int fingerId, TouchPhase phase, Vector2 position)
		{
			Finger f = s_fingers.Find(x => x.touch.m_FingerId == fingerId);
			if (f == null)
			{
				if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) return;
				f = new Finger();
				f.touch.m_FingerId = fingerId;
				f.touch.m_Position = position;
				f.touch.m_TapCount = 1;
				f.touch.m_Phase = TouchPhase.Began;
				s_fingers.Add(f);
			}
			else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
			{
				f.touch.m_PositionDelta = position - f.touch.m_Position;
				f.touch.m_Position = position;
				if (f.touch.m_Phase == TouchPhase.Began) { f.pendingEnd = true; f.pendingPhase = phase; }
				else f.touch.m_Phase = phase;
			}
			else
			{
				f.touch.m_PositionDelta = position - f.touch.m_Position;
				f.touch.m_Position = position;
				if (f.touch.m_Phase != TouchPhase.Began)
					f.touch.m_Phase = phase == TouchPhase.Began ? TouchPhase.Moved : phase;
			}
			f.touch.m_TimeDelta = Time.deltaTime;
			if (fingerId == 0 || s_fingers.Count == 1) s_mouse = new Vector3(position.x, position.y, 0f);
		}

		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				if (s_keys.Add(key))
				{
					s_down.Add(key);
					char c = KeyChar(key);
					if (c != '\0') s_inputString += c;
				}
			}
			else if (s_keys.Remove(key)) s_up.Add(key);
		}

		public static void SetAcceleration(Vector3 a) { s_accel = a; }

		// the mouse pointer without a press (touch 0 moves it too)
		public static void SetMousePosition(Vector3 p) { s_mouse = p; }

		static char KeyChar(KeyCode k)
		{
			if (k >= KeyCode.A && k <= KeyCode.Z) return (char)k;
			if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return (char)k;
			if (k == KeyCode.Space) return ' ';
			if (k == KeyCode.Backspace) return '\b';
			if (k == KeyCode.Return || k == KeyCode.KeypadEnter) return '\n';
			return '\0';
		}

		internal static void EndFrame()
		{
			s_down.Clear();
			s_up.Clear();
			s_inputString = "";
			for (int i = s_fingers.Count - 1; i >= 0; i--)
			{
				Finger f = s_fingers[i];
				f.touch.m_PositionDelta = Vector2.zero;
				if (f.pendingEnd) { f.pendingEnd = false; f.touch.m_Phase = f.pendingPhase; }
				else if (f.touch.m_Phase == TouchPhase.Ended || f.touch.m_Phase == TouchPhase.Canceled) s_fingers.RemoveAt(i);
				else f.touch.m_Phase = TouchPhase.Stationary;
			}
		}

		internal static void Reset()
		{
			s_fingers.Clear();
			s_keys.Clear();
			s_down.Clear();
			s_up.Clear();
			s_inputString = "";
			s_mouse = Vector3.zero;
			s_accel = new Vector3(0f, 0f, -1f);
			multiTouchEnabled = true;
		}

		// ---- touches and mouse ----

		public static int touchCount { get { return s_fingers.Count; } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_fingers.Count) throw new ArgumentException("Index out of bounds.");
			return s_fingers[index].touch;
		}

		static Finger MouseFinger()
		{
			Finger f = s_fingers.Find(x => x.touch.m_FingerId == 0);
			return f ?? (s_fingers.Count > 0 ? s_fingers[0] : null);
		}

		public static Vector3 mousePosition { get { return s_mouse; } }

		public static bool GetMouseButton(int button)
		{
			if (button != 0) return false;
			Finger f = MouseFinger();
			return f != null && f.touch.m_Phase != TouchPhase.Ended && f.touch.m_Phase != TouchPhase.Canceled;
		}

		public static bool GetMouseButtonDown(int button)
		{
			if (button != 0) return false;
			Finger f = MouseFinger();
			return f != null && f.touch.m_Phase == TouchPhase.Began;
		}

		public static bool GetMouseButtonUp(int button)
		{
			if (button != 0) return false;
			Finger f = MouseFinger();
			return f != null && (f.touch.m_Phase == TouchPhase.Ended || f.touch.m_Phase == TouchPhase.Canceled);
		}

		// ---- keys ----

		public static string inputString { get { return s_inputString; } }

		public static bool GetKey(KeyCode key) { return key == KeyCode.Mouse0 ? GetMouseButton(0) : s_keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Mouse0 ? GetMouseButtonDown(0) : s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return key == KeyCode.Mouse0 ? GetMouseButtonUp(0) : s_up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }

		static readonly Dictionary<string, KeyCode> s_names = new Dictionary<string, KeyCode>
		{
			{ "space", KeyCode.Space }, { "return", KeyCode.Return }, { "enter", KeyCode.KeypadEnter }, { "escape", KeyCode.Escape },
			{ "backspace", KeyCode.Backspace }, { "tab", KeyCode.Tab }, { "delete", KeyCode.Delete },
			{ "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
			{ "left shift", KeyCode.LeftShift }, { "right shift", KeyCode.RightShift },
			{ "left ctrl", KeyCode.LeftControl }, { "right ctrl", KeyCode.RightControl },
			{ "left alt", KeyCode.LeftAlt }, { "right alt", KeyCode.RightAlt },
			{ "[+]", KeyCode.KeypadPlus }, { "[-]", KeyCode.KeypadMinus }, { "[*]", KeyCode.KeypadMultiply }, { "[/]", KeyCode.KeypadDivide },
			{ "mouse 0", KeyCode.Mouse0 }, { "mouse 1", KeyCode.Mouse1 }, { "mouse 2", KeyCode.Mouse2 },
		};

		internal static KeyCode KeyFromName(string name)
		{
			if (string.IsNullOrEmpty(name)) return KeyCode.None;
			string n = name.ToLowerInvariant();
			KeyCode k;
			if (s_names.TryGetValue(n, out k)) return k;
			if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return (KeyCode)n[0];
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return (KeyCode)n[0];
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
			if (n.Length >= 2 && n[0] == 'f' && int.TryParse(n.Substring(1), out int fn) && fn >= 1 && fn <= 15) return KeyCode.F1 + (fn - 1);
			if (Enum.TryParse(name, true, out k)) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		// ---- axes and buttons (the default Input Manager's keys) ----

		static float Pair(KeyCode neg1, KeyCode neg2, KeyCode pos1, KeyCode pos2)
		{
			float v = 0f;
			if (s_keys.Contains(pos1) || s_keys.Contains(pos2)) v += 1f;
			if (s_keys.Contains(neg1) || s_keys.Contains(neg2)) v -= 1f;
			return v;
		}

		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return Pair(KeyCode.LeftArrow, KeyCode.A, KeyCode.RightArrow, KeyCode.D);
				case "Vertical": return Pair(KeyCode.DownArrow, KeyCode.S, KeyCode.UpArrow, KeyCode.W);
				case "Mouse X": case "Mouse Y": case "Mouse ScrollWheel": return 0f;
				default: return 0f;
			}
		}

		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

		static KeyCode[] ButtonKeys(string buttonName)
		{
			switch (buttonName)
			{
				case "Jump": return new[] { KeyCode.Space };
				case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
				case "Fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
				case "Fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
				case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space };
				case "Cancel": return new[] { KeyCode.Escape };
				case "Horizontal": return new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D };
				case "Vertical": return new[] { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.W, KeyCode.S };
				default: return new KeyCode[0];
			}
		}

		public static bool GetButton(string buttonName) { foreach (KeyCode k in ButtonKeys(buttonName)) if (GetKey(k)) return true; return false; }
		public static bool GetButtonDown(string buttonName) { foreach (KeyCode k in ButtonKeys(buttonName)) if (GetKeyDown(k)) return true; return false; }
		public static bool GetButtonUp(string buttonName) { foreach (KeyCode k in ButtonKeys(buttonName)) if (GetKeyUp(k)) return true; return false; }

		// ---- sensors ----

		public static Vector3 acceleration { get { return s_accel; } }
	}
}
