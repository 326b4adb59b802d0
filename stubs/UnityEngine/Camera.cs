// Plain stand-in for Unity's Camera, Light, RenderSettings and lightmap settings, written from the game's calls.
// Camera projection math is real (Screen size, camera rect and transform); nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }
	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

	public sealed class Camera : Behaviour
	{
		internal static readonly List<Camera> s_live = new List<Camera>();
		[SerializeField] internal float m_FieldOfView = 60f, m_NearClip = 0.3f, m_FarClip = 1000f, m_OrthographicSize = 5f, m_Depth, m_Aspect = -1f;
		[SerializeField] internal bool m_Orthographic;
		[SerializeField] internal Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		[SerializeField] internal CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		[SerializeField] internal int m_CullingMask = -1;
		[SerializeField] internal float[] m_LayerCullDistances = new float[32];
		[SerializeField] internal RenderingPath m_RenderingPath = RenderingPath.UsePlayerSettings;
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

		public float nearClipPlane { get => m_NearClip; set => m_NearClip = value; }
		public float farClipPlane { get => m_FarClip; set => m_FarClip = value; }
		public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
		public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
		public float depth { get => m_Depth; set => m_Depth = value; }
		public float aspect
		{
			get { if (m_Aspect > 0f) return m_Aspect; Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
			set => m_Aspect = value;
		}
		public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
		public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
		public float[] layerCullDistances
		{
			get => (float[])m_LayerCullDistances.Clone();
			set { if (value == null || value.Length != 32) { Debug.LogError("Array needs to contain exactly 32 floats for layerCullDistances."); return; } m_LayerCullDistances = (float[])value.Clone(); }
		}
		public RenderingPath renderingPath { get => m_RenderingPath; set => m_RenderingPath = value; }

		public Rect rect { get => m_Rect; set => m_Rect = value; }
		public Rect pixelRect
		{
			get
			{
				float w = Screen.width, h = Screen.height;
				float x0 = Mathf.Clamp01(m_Rect.xMin), x1 = Mathf.Clamp01(m_Rect.xMax), y0 = Mathf.Clamp01(m_Rect.yMin), y1 = Mathf.Clamp01(m_Rect.yMax);
				return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
			}
			set
			{
				float w = Screen.width, h = Screen.height;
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
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 a = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClip));
			Vector3 b = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClip + 1f));
			return new Ray(a, b - a);
		}
		public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
	}

	public sealed class Flare : Object { }

	public sealed class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public float intensity = 1f, shadowStrength = 1f;
		public Flare flare;
	}

	public sealed class RenderSettings
	{
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogStartDistance { get; set; } = 0f;
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public sealed class LightmapData
	{
	}

	public sealed class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
	}
}
