// Plain stand-in for Unity's Camera, Light, Projector, RenderSettings and lightmap settings, written from the game's calls.
// Camera projection math is real (Screen size, camera rect and transform); nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }
	[Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }
	public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2 }
	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
	public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
	public enum LightmapsMode { Single = 0, Dual = 1, Directional = 2 }
	public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }

	public sealed class Camera : Behaviour
	{
		internal static readonly List<Camera> s_live = new List<Camera>();
		[SerializeField] internal float m_FieldOfView = 60f, m_NearClip = 0.3f, m_FarClip = 1000f, m_OrthographicSize = 5f, m_Depth, m_Aspect = -1f;
		[SerializeField] internal bool m_Orthographic, m_UseOcclusionCulling = true, m_Hdr, m_LayerCullSpherical;
		[SerializeField] internal Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		[SerializeField] internal CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		[SerializeField] internal Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
		[SerializeField] internal int m_CullingMask = -1, m_EventMask = -1;
		[SerializeField] internal float[] m_LayerCullDistances = new float[32];
		[SerializeField] internal RenderTexture m_TargetTexture;
		[SerializeField] internal RenderingPath m_RenderingPath = RenderingPath.UsePlayerSettings;
		[SerializeField] internal DepthTextureMode m_DepthTextureMode;
		[SerializeField] internal TransparencySortMode m_TransparencySortMode;
		internal bool m_CustomProjection, m_CustomWorldToCamera;
		internal Matrix4x4 m_Projection, m_WorldToCamera;

		internal override void OnEngineAdded() { if (!s_live.Contains(this)) s_live.Add(this); }
		internal override void OnEngineRemoved() { s_live.Remove(this); }

		// the first enabled camera tagged "MainCamera"
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
		public static Camera mainCamera => main;
		public static Camera current => null;
		public static Camera[] allCameras
		{
			get { var l = new List<Camera>(); foreach (Camera c in s_live) if (!c.m_destroyed && c.isActiveAndEnabledInternal) l.Add(c); l.Sort((a, b) => a.m_Depth.CompareTo(b.m_Depth)); return l.ToArray(); }
		}
		public static int allCamerasCount => allCameras.Length;

		public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
		public float fov { get => m_FieldOfView; set => m_FieldOfView = value; }
		public float nearClipPlane { get => m_NearClip; set => m_NearClip = value; }
		public float near { get => m_NearClip; set => m_NearClip = value; }
		public float farClipPlane { get => m_FarClip; set => m_FarClip = value; }
		public float far { get => m_FarClip; set => m_FarClip = value; }
		public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
		public bool isOrthoGraphic { get => m_Orthographic; set => m_Orthographic = value; }
		public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
		public float depth { get => m_Depth; set => m_Depth = value; }
		public float aspect
		{
			get { if (m_Aspect > 0f) return m_Aspect; Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
			set => m_Aspect = value;
		}
		public void ResetAspect() { m_Aspect = -1f; }
		public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
		public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
		public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
		public int eventMask { get => m_EventMask; set => m_EventMask = value; }
		public float[] layerCullDistances
		{
			get => (float[])m_LayerCullDistances.Clone();
			set { if (value == null || value.Length != 32) { Debug.LogError("Array needs to contain exactly 32 floats for layerCullDistances."); return; } m_LayerCullDistances = (float[])value.Clone(); }
		}
		public bool layerCullSpherical { get => m_LayerCullSpherical; set => m_LayerCullSpherical = value; }
		public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
		public RenderingPath renderingPath { get => m_RenderingPath; set => m_RenderingPath = value; }
		public RenderingPath actualRenderingPath => m_RenderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : m_RenderingPath;
		public DepthTextureMode depthTextureMode { get => m_DepthTextureMode; set => m_DepthTextureMode = value; }
		public TransparencySortMode transparencySortMode { get => m_TransparencySortMode; set => m_TransparencySortMode = value; }
		public bool useOcclusionCulling { get => m_UseOcclusionCulling; set => m_UseOcclusionCulling = value; }
		public bool hdr { get => m_Hdr; set => m_Hdr = value; }
		public Vector3 velocity => Vector3.zero;

		public Rect rect { get => m_Rect; set => m_Rect = value; }
		public Rect pixelRect
		{
			get
			{
				float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width, h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
				float x0 = Mathf.Clamp01(m_Rect.xMin), x1 = Mathf.Clamp01(m_Rect.xMax), y0 = Mathf.Clamp01(m_Rect.yMin), y1 = Mathf.Clamp01(m_Rect.yMax);
				return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
			}
			set
			{
				float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width, h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
				m_Rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}
		public int pixelWidth => (int)pixelRect.width;
		public int pixelHeight => (int)pixelRect.height;

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_CustomProjection) return m_Projection;
				if (m_Orthographic) { float s = m_OrthographicSize, a = aspect; return Matrix4x4.Ortho(-s * a, s * a, -s, s, m_NearClip, m_FarClip); }
				return Matrix4x4.Perspective(m_FieldOfView, aspect, m_NearClip, m_FarClip);
			}
			set { m_Projection = value; m_CustomProjection = true; }
		}
		public void ResetProjectionMatrix() { m_CustomProjection = false; }
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (m_CustomWorldToCamera) return m_WorldToCamera;
				Transform t = transform;
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(t.position, t.rotation, Vector3.one).inverse;
			}
			set { m_WorldToCamera = value; m_CustomWorldToCamera = true; }
		}
		public void ResetWorldToCameraMatrix() { m_CustomWorldToCamera = false; }
		public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

		// viewport: (0,0) bottom left, (1,1) top right; z = distance in front of the camera (world units)
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
			float w = c.w;
			if (Math.Abs(w) < 1e-12f) w = 1e-12f;
			return new Vector3(c.x / w * 0.5f + 0.5f, c.y / w * 0.5f + 0.5f, -v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inv = projectionMatrix.inverse;
			float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
			Vector3 pn = inv.MultiplyPoint(new Vector3(nx, ny, -1f)), pf = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
			float dn = -pn.z, df = -pf.z;
			Vector3 view = Math.Abs(df - dn) < 1e-12f ? pn : pn + (pf - pn) * ((position.z - dn) / (df - dn));
			return cameraToWorldMatrix.MultiplyPoint3x4(view);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 a = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClip));
			Vector3 b = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClip + 1f));
			return new Ray(a, b - a);
		}
		public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

		public void Render() { }
		public void RenderWithShader(Shader shader, string replacementTag) { }
		public void SetReplacementShader(Shader shader, string replacementTag) { }
		public void ResetReplacementShader() { }
		public bool RenderToCubemap(Cubemap cubemap) => false;
		public bool RenderToCubemap(Cubemap cubemap, int faceMask) => false;
		public bool RenderToCubemap(RenderTexture cubemap) => false;
		public void CopyFrom(Camera other)
		{
			if (other == null) return;
			m_FieldOfView = other.m_FieldOfView; m_NearClip = other.m_NearClip; m_FarClip = other.m_FarClip; m_OrthographicSize = other.m_OrthographicSize;
			m_Depth = other.m_Depth; m_Aspect = other.m_Aspect; m_Orthographic = other.m_Orthographic; m_Rect = other.m_Rect; m_ClearFlags = other.m_ClearFlags;
			m_BackgroundColor = other.m_BackgroundColor; m_CullingMask = other.m_CullingMask; m_LayerCullDistances = (float[])other.m_LayerCullDistances.Clone();
			m_TargetTexture = other.m_TargetTexture; m_RenderingPath = other.m_RenderingPath;
			transform.position = other.transform.position; transform.rotation = other.transform.rotation;
		}
	}

	public sealed class Flare : Object { }

	public sealed class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = new Color(1f, 1f, 1f, 1f);
		public float intensity = 1f, range = 10f, spotAngle = 30f, shadowStrength = 1f, shadowBias = 0.05f, shadowSoftness = 4f, shadowSoftnessFade = 1f, cookieSize = 10f;
		public LightShadows shadows = LightShadows.None;
		public LightRenderMode renderMode = LightRenderMode.Auto;
		public Texture cookie;
		public Flare flare;
		public int cullingMask = -1;
		public Vector2 areaSize = Vector2.one;
	}

	public sealed class Projector : Behaviour
	{
		public float nearClipPlane = 0.1f, farClipPlane = 100f, fieldOfView = 60f, aspectRatio = 1f, orthographicSize = 10f;
		public bool orthographic;
		public int ignoreLayers;
		public Material material;
	}

	public sealed class RenderSettings
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; } = 0f;
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float haloStrength { get; set; } = 0.5f;
		public static float flareStrength { get; set; } = 1f;
		public static Material skybox { get; set; }
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar, lightmapNear;
	}

	public sealed class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
		public static LightmapsMode lightmapsMode { get; set; } = LightmapsMode.Single;
		public static ColorSpace bakedColorSpace { get; set; } = ColorSpace.Gamma;
	}
}
