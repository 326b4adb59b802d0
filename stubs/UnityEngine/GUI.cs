// Plain stand-in for Unity's immediate-mode GUI, GUI text/texture elements, Gizmos, Graphics, GL and Font (no drawing: calls return their inputs; Label, Box, Button and Window keep their texts for the host, and a button answers the host's press), written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
	public enum TextClipping { Overflow = 0, Clip = 1 }
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
	public enum ImagePosition { ImageLeft = 0, ImageAbove = 1, ImageOnly = 2, TextOnly = 3 }

	public sealed class Font : Object
	{
		public Material material;
		public string[] fontNames = new string[0];
		public Font() { }
		public Font(string name) { this.name = name; }
		public bool HasCharacter(char c) => true;
	}

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal => left + right;
		public int vertical => top + bottom;
		public Rect Add(Rect rect) => Rect.MinMaxRect(rect.xMin - left, rect.yMin - top, rect.xMax + right, rect.yMax + bottom);
		public Rect Remove(Rect rect) => Rect.MinMaxRect(rect.xMin + left, rect.yMin + top, rect.xMax - right, rect.yMax - bottom);
	}

	[Serializable]
	public sealed class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	[Serializable]
	public sealed class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState(),
			onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
		public RectOffset border = new RectOffset(), margin = new RectOffset(), padding = new RectOffset(), overflow = new RectOffset();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap, richText = true, stretchWidth = true, stretchHeight;
		public TextClipping clipping;
		public ImagePosition imagePosition;
		public Vector2 contentOffset;
		public float fixedWidth, fixedHeight;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
			richText = other.richText; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight; clipping = other.clipping; imagePosition = other.imagePosition;
			contentOffset = other.contentOffset; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
			normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
			onNormal = Copy(other.onNormal); onHover = Copy(other.onHover); onActive = Copy(other.onActive); onFocused = Copy(other.onFocused);
			border = CopyR(other.border); margin = CopyR(other.margin); padding = CopyR(other.padding); overflow = CopyR(other.overflow);
		}
		static GUIStyleState Copy(GUIStyleState s) => new GUIStyleState { background = s?.background, textColor = s?.textColor ?? Color.black };
		static RectOffset CopyR(RectOffset r) => r == null ? new RectOffset() : new RectOffset(r.left, r.right, r.top, r.bottom);
		public static GUIStyle none => new GUIStyle();
		public float lineHeight => fontSize > 0 ? fontSize * 1.2f : 16f;
		// rough metrics: half the font size per character
		public Vector2 CalcSize(GUIContent content)
		{
			string t = content?.text ?? "";
			float cw = (fontSize > 0 ? fontSize : 13) * 0.5f;
			int lines = 1, longest = 0, cur = 0;
			foreach (char c in t) { if (c == '\n') { lines++; cur = 0; } else { cur++; longest = Math.Max(longest, cur); } }
			return new Vector2(longest * cw + padding.horizontal, lines * lineHeight + padding.vertical);
		}
		public float CalcHeight(GUIContent content, float width) => CalcSize(content).y;
		public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth) { minWidth = maxWidth = CalcSize(content).x; }
		public static implicit operator GUIStyle(string str) => GUI.skin.GetStyle(str);
		public override string ToString() => "GUIStyle '" + name + "'";
	}

	[Serializable]
	public class GUIContent
	{
		public string text = "", tooltip = "";
		public Texture image;
		public static GUIContent none => new GUIContent("");
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
		public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }
		public GUIContent(GUIContent src) { if (src != null) { text = src.text; image = src.image; tooltip = src.tooltip; } }
	}

	public sealed class GUISkin : ScriptableObject
	{
		public Font font;
		public GUIStyle box = new GUIStyle { name = "box" }, label = new GUIStyle { name = "label" }, textField = new GUIStyle { name = "textfield" }, textArea = new GUIStyle { name = "textarea" },
			button = new GUIStyle { name = "button" }, toggle = new GUIStyle { name = "toggle" }, window = new GUIStyle { name = "window" },
			horizontalSlider = new GUIStyle { name = "horizontalslider" }, horizontalSliderThumb = new GUIStyle { name = "horizontalsliderthumb" },
			verticalSlider = new GUIStyle { name = "verticalslider" }, verticalSliderThumb = new GUIStyle { name = "verticalsliderthumb" },
			horizontalScrollbar = new GUIStyle { name = "horizontalscrollbar" }, verticalScrollbar = new GUIStyle { name = "verticalscrollbar" },
			scrollView = new GUIStyle { name = "scrollview" };
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUIStyle GetStyle(string styleName) => FindStyle(styleName) ?? new GUIStyle { name = styleName ?? "" };
		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle s in new[] { box, label, textField, textArea, button, toggle, window, horizontalSlider, horizontalSliderThumb, verticalSlider, verticalSliderThumb, horizontalScrollbar, verticalScrollbar, scrollView })
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			foreach (GUIStyle s in customStyles) if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return null;
		}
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
		public static bool changed { get; set; }
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static string tooltip { get; set; } = "";

		// What the frame's OnGUI drew: the texts given to Label, Box, Button and Window, in call order (the player loop clears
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
		public static void Label(Rect position, Texture image) { }
		public static void Label(Rect position, Texture image, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content) { Draw(content?.text); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Draw(content?.text); }
		public static void Box(Rect position, string text) { Draw(text); }
		public static void Box(Rect position, string text, GUIStyle style) { Draw(text); }
		public static void Box(Rect position, Texture image) { }
		public static void Box(Rect position, GUIContent content) { Draw(content?.text); }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { Draw(content?.text); }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { }
		public static bool Button(Rect position, string text) => Pressed(text);
		public static bool Button(Rect position, string text, GUIStyle style) => Pressed(text);
		public static bool Button(Rect position, Texture image) => false;
		public static bool Button(Rect position, Texture image, GUIStyle style) => false;
		public static bool Button(Rect position, GUIContent content) => Pressed(content?.text);
		public static bool Button(Rect position, GUIContent content, GUIStyle style) => Pressed(content?.text);
		public static bool RepeatButton(Rect position, string text) => false;
		public static bool RepeatButton(Rect position, string text, GUIStyle style) => false;
		public static bool RepeatButton(Rect position, GUIContent content, GUIStyle style) => false;
		public static bool Toggle(Rect position, bool value, string text) => value;
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) => value;
		public static bool Toggle(Rect position, bool value, GUIContent content) => value;
		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) => value;
		public static bool Toggle(Rect position, bool value, Texture image) => value;
		public static int Toolbar(Rect position, int selected, string[] texts) => selected;
		public static int Toolbar(Rect position, int selected, string[] texts, GUIStyle style) => selected;
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) => selected;
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style) => selected;
		public static string TextField(Rect position, string text) => text;
		public static string TextField(Rect position, string text, int maxLength) => text;
		public static string TextField(Rect position, string text, GUIStyle style) => text;
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) => text;
		public static string PasswordField(Rect position, string password, char maskChar) => password;
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength) => password;
		public static string TextArea(Rect position, string text) => text;
		public static string TextArea(Rect position, string text, int maxLength) => text;
		public static string TextArea(Rect position, string text, GUIStyle style) => text;
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) => value;
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) => value;
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue, GUIStyle slider, GUIStyle thumb) => value;
		public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue) => value;
		public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue) => value;
		public static void BeginGroup(Rect position) { }
		public static void BeginGroup(Rect position, string text) { }
		public static void BeginGroup(Rect position, GUIStyle style) { }
		public static void BeginGroup(Rect position, GUIContent content, GUIStyle style) { }
		public static void EndGroup() { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) => scrollPosition;
		public static void EndScrollView() { }
		public static void EndScrollView(bool handleScrollWheel) { }
		public static void ScrollTo(Rect position) { }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) => DrawWindow(id, clientRect, func, text);
		public static Rect Window(int id, Rect clientRect, WindowFunction func, Texture image) => DrawWindow(id, clientRect, func, null);
		public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content) => DrawWindow(id, clientRect, func, content?.text);
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) => DrawWindow(id, clientRect, func, text);
		public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent title, GUIStyle style) => DrawWindow(id, clientRect, func, title?.text);
		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }
		public static void FocusWindow(int windowID) { }
		public static void UnfocusWindow() { }
		public static void BringWindowToFront(int windowID) { }
		public static void BringWindowToBack(int windowID) { }
		public static void SetNextControlName(string name) { }
		public static string GetNameOfFocusedControl() => "";
		public static void FocusControl(string name) { }
	}

	public class GUILayout
	{
		static GUILayoutOption O() => new GUILayoutOption();
		public static GUILayoutOption Width(float width) => O();
		public static GUILayoutOption Height(float height) => O();
		public static GUILayoutOption MinWidth(float minWidth) => O();
		public static GUILayoutOption MaxWidth(float maxWidth) => O();
		public static GUILayoutOption MinHeight(float minHeight) => O();
		public static GUILayoutOption MaxHeight(float maxHeight) => O();
		public static GUILayoutOption ExpandWidth(bool expand) => O();
		public static GUILayoutOption ExpandHeight(bool expand) => O();
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Draw(text); }
		public static void Label(Texture image, params GUILayoutOption[] options) { }
		public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Draw(content?.text); }
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Draw(content?.text); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Draw(text); }
		public static void Box(GUIContent content, params GUILayoutOption[] options) { GUI.Draw(content?.text); }
		public static bool Button(string text, params GUILayoutOption[] options) => GUI.Pressed(text);
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Pressed(text);
		public static bool Button(Texture image, params GUILayoutOption[] options) => false;
		public static bool Button(GUIContent content, params GUILayoutOption[] options) => GUI.Pressed(content?.text);
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.Pressed(content?.text);
		public static bool RepeatButton(string text, params GUILayoutOption[] options) => false;
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => value;
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) => value;
		public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) => value;
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) => selected;
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) => selected;
		public static string TextField(string text, params GUILayoutOption[] options) => text;
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) => text;
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => text;
		public static string TextArea(string text, params GUILayoutOption[] options) => text;
		public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options) => password;
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => value;
		public static float VerticalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => value;
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, string text) { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void BeginArea(Rect screenRect, string text, GUIStyle style) { }
		public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style) => scrollPosition;
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) => scrollPosition;
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) => scrollPosition;
		public static void EndScrollView() { }
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) => GUI.DrawWindow(id, screenRect, func, text);
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, params GUILayoutOption[] options) => GUI.DrawWindow(id, screenRect, func, content?.text);
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) => GUI.DrawWindow(id, screenRect, func, text);
	}

	public class GUIElement : Behaviour
	{
		public bool HitTest(Vector3 screenPosition) => GetScreenRect().Contains(screenPosition);
		public bool HitTest(Vector3 screenPosition, Camera camera) => HitTest(screenPosition);
		public virtual Rect GetScreenRect() => new Rect(transform.position.x * Screen.width, transform.position.y * Screen.height, 0f, 0f);
		public Rect GetScreenRect(Camera camera) => GetScreenRect();
	}
	public sealed class GUIText : GUIElement
	{
		public string text = "";
		public Material material;
		public Font font;
		public Vector2 pixelOffset;
		public TextAlignment alignment;
		public TextAnchor anchor;
		public float lineSpacing = 1f, tabSize = 4f;
		public int fontSize;
		public FontStyle fontStyle;
		public bool richText = true;
		public Color color = Color.white;
	}
	public sealed class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
		public Rect pixelInset;
		public RectOffset border = new RectOffset();
		public override Rect GetScreenRect() => new Rect(transform.position.x * Screen.width + pixelInset.x, transform.position.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawRay(Ray r) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
		public static void DrawGUITexture(Rect screenRect, Texture texture) { }
		public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
	}

	public sealed class Graphics
	{
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera) { }
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera) { }
		public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
		public static void DrawTexture(Rect screenRect, Texture texture) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder) { }
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
		public static void Blit(Texture source, Material mat) { }
		public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
	}

	public sealed class GL
	{
		public const int TRIANGLES = 4, TRIANGLE_STRIP = 5, QUADS = 7, LINES = 1;
		public static bool wireframe { get; set; }
		public static Matrix4x4 modelview { get; set; } = Matrix4x4.identity;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadIdentity() { }
		public static void LoadOrtho() { }
		public static void LoadPixelMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
		public static void LoadProjectionMatrix(Matrix4x4 mat) { }
		public static void MultMatrix(Matrix4x4 mat) { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
		public static void Vertex(Vector3 v) { }
		public static void Color(Color c) { }
		public static void TexCoord2(float x, float y) { }
		public static void TexCoord(Vector3 v) { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void Viewport(Rect pixelRect) { }
		public static void SetRevertBackfacing(bool revertBackFaces) { }
		public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
	}
}
