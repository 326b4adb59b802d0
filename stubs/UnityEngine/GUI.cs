// Plain stand-in for Unity's immediate-mode GUI, Gizmos and Font (no drawing: calls return their inputs; Label, Button and Window keep their texts for the host, and a button answers the host's press), written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
	public enum TextClipping { Overflow = 0, Clip = 1 }

	public sealed class Font : Object
	{
		public Font() { }
	}

	[Serializable]
	public sealed class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	[Serializable]
	public sealed class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState();
		public Font font;
		public TextAnchor alignment;
		public bool wordWrap;
		public TextClipping clipping;
		public Vector2 contentOffset;
		public GUIStyle() { }
		public override string ToString() => "GUIStyle '" + name + "'";
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle box = new GUIStyle { name = "box" };
	}

	public sealed class GUILayoutOption { internal GUILayoutOption() { } }

	public class GUI
	{
		public delegate void WindowFunction(int id);
		static GUISkin s_skin;
		public static GUISkin skin { get => s_skin ?? (s_skin = ScriptableObject.CreateInstance<GUISkin>()); set => s_skin = value; }
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		// What the frame's OnGUI drew: the texts given to Label, Button and Window, in call order (the player loop clears
		// them before its OnGUI calls); and the text of the GUI button that the host presses, answered true in the next OnGUI.
		internal static readonly List<string> s_drawn = new List<string>();
		internal static string s_press;
		public static string[] DrawnTexts() => s_drawn.ToArray();
		public static void SetButtonPress(string text) { s_press = text; }
		internal static void Draw(string text) { if (!string.IsNullOrEmpty(text)) s_drawn.Add(text); }
		internal static bool Pressed(string text)
		{
			Draw(text);
			if (string.IsNullOrEmpty(text) || text != s_press) return false;
			s_press = null;   // one button takes the press
			return true;
		}
		// the window's title, then its contents: the window function runs in the OnGUI that calls Window
		internal static Rect DrawWindow(int id, Rect rect, WindowFunction func, string title)
		{
			Draw(title);
			func(id);
			return rect;
		}

		public static void Label(Rect position, string text) { Draw(text); }
		public static void Label(Rect position, string text, GUIStyle style) { Draw(text); }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static string TextField(Rect position, string text, GUIStyle style) => text;
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) => DrawWindow(id, clientRect, func, text);
		public static void DragWindow() { }
	}

	public class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
		public static bool Button(string text, params GUILayoutOption[] options) => GUI.Pressed(text);
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => value;
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
		public static void EndScrollView() { }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
