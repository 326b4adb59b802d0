// Plain stand-in for Unity's Mesh, MeshFilter, renderers, Material and Shader (data holders; nothing is drawn), written from the game's calls.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	[Serializable]
	public struct BoneWeight
	{
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public sealed class Mesh : Object
	{
		[SerializeField] internal Vector3[] m_Vertices = new Vector3[0];
		[SerializeField] internal Vector3[] m_Normals = new Vector3[0];
		[SerializeField] internal Vector4[] m_Tangents = new Vector4[0];
		[SerializeField] internal Vector2[] m_UV = new Vector2[0];
		[SerializeField] internal Vector2[] m_UV2 = new Vector2[0];
		[SerializeField] internal Color[] m_Colors = new Color[0];
		[SerializeField] internal BoneWeight[] m_BoneWeights = new BoneWeight[0];
		[SerializeField] internal List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
		[SerializeField] internal Bounds m_Bounds;

		public Mesh() { }
		internal override void OnEngineCloned(Object source)
		{
			if (source is Mesh m) { m_SubMeshes = new List<int[]>(); foreach (int[] t in m.m_SubMeshes) m_SubMeshes.Add((int[])t.Clone()); }
		}
		static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

		public Vector3[] vertices { get => Copy(m_Vertices); set => m_Vertices = Copy(value); }
		public Vector3[] normals { get => Copy(m_Normals); set => m_Normals = Copy(value); }
		public Vector4[] tangents { get => Copy(m_Tangents); set => m_Tangents = Copy(value); }
		public Vector2[] uv { get => Copy(m_UV); set => m_UV = Copy(value); }
		public Vector2[] uv2 { get => Copy(m_UV2); set => m_UV2 = Copy(value); }
		public Color[] colors { get => Copy(m_Colors); set => m_Colors = Copy(value); }
		public int vertexCount => m_Vertices.Length;
		public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

		// all sub-meshes' triangles; setting them makes one sub-mesh
		public int[] triangles
		{
			get { var l = new List<int>(); foreach (var s in m_SubMeshes) l.AddRange(s); return l.ToArray(); }
			set { m_SubMeshes = new List<int[]> { Copy(value) }; }
		}
		public int subMeshCount
		{
			get => m_SubMeshes.Count;
			set
			{
				value = Math.Max(0, value);
				while (m_SubMeshes.Count > value) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
			}
		}
		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0) return;
			if (submesh >= m_SubMeshes.Count) subMeshCount = submesh + 1;
			m_SubMeshes[submesh] = Copy(triangles);
		}
		public void SetTriangleStrip(int[] triangles, int submesh)
		{
			var l = new List<int>();
			if (triangles != null)
				for (int i = 0; i + 2 < triangles.Length; i++)
				{
					int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
					if (a == b || b == c || a == c) continue;
					if ((i & 1) == 0) { l.Add(a); l.Add(b); l.Add(c); } else { l.Add(b); l.Add(a); l.Add(c); }
				}
			SetTriangles(l.ToArray(), submesh);
		}

		public void Clear() => Clear(true);
		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0]; m_UV = new Vector2[0]; m_UV2 = new Vector2[0];
			m_Colors = new Color[0]; m_BoneWeights = new BoneWeight[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			m_Bounds = new Bounds();
		}
		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
			Vector3 mn = m_Vertices[0], mx = m_Vertices[0];
			foreach (Vector3 v in m_Vertices) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
			m_Bounds = new Bounds(); m_Bounds.SetMinMax(mn, mx);
		}
		public void RecalculateNormals()
		{
			var n = new Vector3[m_Vertices.Length];
			foreach (int[] tris in m_SubMeshes)
				for (int i = 0; i + 2 < tris.Length; i += 3)
				{
					int a = tris[i], b = tris[i + 1], c = tris[i + 2];
					if (a >= n.Length || b >= n.Length || c >= n.Length || a < 0 || b < 0 || c < 0) continue;
					Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
					n[a] += f; n[b] += f; n[c] += f;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			var v = new List<Vector3>(); var n = new List<Vector3>(); var t = new List<Vector4>(); var uv = new List<Vector2>(); var uv2 = new List<Vector2>(); var col = new List<Color>();
			var subs = new List<int[]>(); var merged = new List<int>();
			bool anyN = false, anyT = false, anyUV = false, anyUV2 = false, anyC = false;
			foreach (CombineInstance ci in combine ?? new CombineInstance[0]) { Mesh m = ci.mesh; if (m == null) continue; anyN |= m.m_Normals.Length > 0; anyT |= m.m_Tangents.Length > 0; anyUV |= m.m_UV.Length > 0; anyUV2 |= m.m_UV2.Length > 0; anyC |= m.m_Colors.Length > 0; }
			foreach (CombineInstance ci in combine ?? new CombineInstance[0])
			{
				Mesh m = ci.mesh;
				if (m == null) continue;
				Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
				if (useMatrices && mat == Matrix4x4.zero) mat = Matrix4x4.identity;
				int baseIndex = v.Count, count = m.m_Vertices.Length;
				for (int i = 0; i < count; i++)
				{
					v.Add(mat.MultiplyPoint3x4(m.m_Vertices[i]));
					if (anyN) n.Add(i < m.m_Normals.Length ? mat.MultiplyVector(m.m_Normals[i]).normalized : Vector3.up);
					if (anyT) { Vector4 tg = i < m.m_Tangents.Length ? m.m_Tangents[i] : new Vector4(1, 0, 0, 1); Vector3 d = mat.MultiplyVector(tg).normalized; t.Add(new Vector4(d.x, d.y, d.z, tg.w)); }
					if (anyUV) uv.Add(i < m.m_UV.Length ? m.m_UV[i] : Vector2.zero);
					if (anyUV2) uv2.Add(i < m.m_UV2.Length ? m.m_UV2[i] : Vector2.zero);
					if (anyC) col.Add(i < m.m_Colors.Length ? m.m_Colors[i] : Color.white);
				}
				int[] src = ci.subMeshIndex >= 0 && ci.subMeshIndex < m.m_SubMeshes.Count ? m.m_SubMeshes[ci.subMeshIndex] : new int[0];
				var tri = new int[src.Length];
				for (int i = 0; i < src.Length; i++) tri[i] = src[i] + baseIndex;
				if (mergeSubMeshes) merged.AddRange(tri); else subs.Add(tri);
			}
			m_Vertices = v.ToArray(); m_Normals = n.ToArray(); m_Tangents = t.ToArray(); m_UV = uv.ToArray(); m_UV2 = uv2.ToArray(); m_Colors = col.ToArray();
			m_SubMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : (subs.Count > 0 ? subs : new List<int[]> { new int[0] });
			RecalculateBounds();
		}
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] internal Mesh m_Mesh;
		internal Mesh m_Instance;
		public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
		// an instance of the shared mesh owned by this filter (a new empty mesh if there is none)
		public Mesh mesh
		{
			get
			{
				if (m_Mesh != null && (object)m_Mesh == (object)m_Instance) return m_Mesh;
				Mesh inst = m_Mesh == null ? new Mesh() : (Mesh)Object.Instantiate(m_Mesh);
				if (m_Mesh != null) inst.name = m_Mesh.name + " Instance";
				m_Mesh = m_Instance = inst;
				return inst;
			}
			set { m_Mesh = value; m_Instance = value; }
		}
	}

	public class Renderer : Component
	{
		[SerializeField] internal bool m_Enabled = true, m_CastShadows = true, m_ReceiveShadows = true;
		[SerializeField] internal Material[] m_Materials = new Material[0];
		[SerializeField] internal int m_LightmapIndex = -1;
		[SerializeField] internal Vector4 m_LightmapTilingOffset = new Vector4(1f, 1f, 0f, 0f);
		internal readonly HashSet<Material> m_Owned = new HashSet<Material>();

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public bool castShadows { get => m_CastShadows; set => m_CastShadows = value; }
		public bool receiveShadows { get => m_ReceiveShadows; set => m_ReceiveShadows = value; }
		public int lightmapIndex { get => m_LightmapIndex; set => m_LightmapIndex = value; }
		public Vector4 lightmapTilingOffset { get => m_LightmapTilingOffset; set => m_LightmapTilingOffset = value; }
		public bool isVisible => m_Enabled && (object)gameObject != null && gameObject.activeInHierarchy;
		internal override void OnEngineCloned(Object source) { m_Owned.Clear(); }

		Material Own(int i)
		{
			Material m = m_Materials[i];
			if (m == null || m_Owned.Contains(m)) return m;
			Material inst = new Material(m);
			inst.name = m.name + " (Instance)";
			m_Materials[i] = inst;
			m_Owned.Add(inst);
			return inst;
		}
		// the first material, copied for this renderer on first use (a default one if there is none)
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0 || m_Materials[0] == null)
				{
					var def = new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse (Instance)" };
					if (m_Materials.Length == 0) m_Materials = new Material[1];
					m_Materials[0] = def; m_Owned.Add(def);
				}
				return Own(0);
			}
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material sharedMaterial
		{
			get => m_Materials.Length > 0 ? m_Materials[0] : null;
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] materials
		{
			get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return (Material[])m_Materials.Clone(); }
			set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
		}
		public Material[] sharedMaterials
		{
			get => (Material[])m_Materials.Clone();
			set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		[SerializeField] internal Transform[] m_Bones = new Transform[0];
		[SerializeField] internal Mesh m_Mesh;
		public Transform[] bones { get => (Transform[])m_Bones.Clone(); set => m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
		public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
	}

	public sealed class LineRenderer : Renderer
	{
		[SerializeField] internal bool m_UseWorldSpace = true;
		[SerializeField] internal Vector3[] m_Positions = new Vector3[0];
		[SerializeField] internal Color m_StartColor = Color.white, m_EndColor = Color.white;
		public bool useWorldSpace { get => m_UseWorldSpace; set => m_UseWorldSpace = value; }
		public void SetVertexCount(int count) { Array.Resize(ref m_Positions, Math.Max(0, count)); }
		public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position; else Debug.LogError("LineRenderer.SetPosition index out of bounds!"); }
		public void SetColors(Color start, Color end) { m_StartColor = start; m_EndColor = end; }
	}

	public class Material : Object
	{
		[SerializeField] internal Shader m_Shader;
		[SerializeField] internal int m_CustomRenderQueue = -1;
		[SerializeField] internal string[] m_ShaderKeywords = new string[0];
		internal Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		internal Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		internal Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		internal Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		internal Dictionary<string, Matrix4x4> m_Matrices = new Dictionary<string, Matrix4x4>();
		internal Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		internal Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		// shader source: the shader takes the name in its 'Shader "name"' line
		public Material(string contents)
		{
			Match m = Regex.Match(contents ?? "", "Shader\\s*\"([^\"]*)\"");
			m_Shader = new Shader { name = m.Success ? m.Groups[1].Value : "" };
		}
		public Material(Shader shader) { m_Shader = shader; }
		public Material(Material source) { if (source != null) CopyFrom(source, true); }
		Material() { }

		void CopyFrom(Material s, bool withShader)
		{
			if (withShader) { m_Shader = s.m_Shader; name = s.name; m_CustomRenderQueue = s.m_CustomRenderQueue; m_ShaderKeywords = (string[])s.m_ShaderKeywords.Clone(); }
			m_Colors = new Dictionary<string, Color>(s.m_Colors); m_Floats = new Dictionary<string, float>(s.m_Floats);
			m_Textures = new Dictionary<string, Texture>(s.m_Textures); m_Vectors = new Dictionary<string, Vector4>(s.m_Vectors);
			m_Matrices = new Dictionary<string, Matrix4x4>(s.m_Matrices); m_Offsets = new Dictionary<string, Vector2>(s.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(s.m_Scales);
		}
		internal override void OnEngineCloned(Object source) { if (source is Material s) CopyFrom(s, false); }

		public Shader shader { get => m_Shader; set => m_Shader = value; }
		public int renderQueue { get => m_CustomRenderQueue >= 0 ? m_CustomRenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); set => m_CustomRenderQueue = value; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public void SetColor(string propertyName, Color color) => m_Colors[propertyName] = color;
		public Color GetColor(string propertyName) => m_Colors.TryGetValue(propertyName, out Color c) ? c : (propertyName == "_Color" ? Color.white : new Color(0, 0, 0, 0));
		public void SetFloat(string propertyName, float value) => m_Floats[propertyName] = value;
		public float GetFloat(string propertyName) => m_Floats.TryGetValue(propertyName, out float f) ? f : 0f;
		public void SetTexture(string propertyName, Texture texture) => m_Textures[propertyName] = texture;
		public Texture GetTexture(string propertyName) => m_Textures.TryGetValue(propertyName, out Texture t) ? t : null;
		public void SetMatrix(string propertyName, Matrix4x4 matrix) => m_Matrices[propertyName] = matrix;
		public void SetTextureOffset(string propertyName, Vector2 offset) => m_Offsets[propertyName] = offset;
		public Vector2 GetTextureOffset(string propertyName) => m_Offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero;
		public void SetTextureScale(string propertyName, Vector2 scale) => m_Scales[propertyName] = scale;
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_byName = new Dictionary<string, Shader>();
		internal static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();
		[SerializeField] internal int m_RenderQueue = 2000;
		public static int globalMaximumLOD { get; set; } = -1;
		public int renderQueue => m_RenderQueue;

		// every name is found (shaders are not loaded here); one Shader per name
		public static Shader Find(string name)
		{
			if (name == null) return null;
			if (!s_byName.TryGetValue(name, out Shader s) || s.m_destroyed) s_byName[name] = s = new Shader { name = name };
			return s;
		}
		public static void SetGlobalColor(string propertyName, Color color) => s_globals[propertyName] = color;
		public static void SetGlobalFloat(string propertyName, float value) => s_globals[propertyName] = value;
		public static void SetGlobalTexture(string propertyName, Texture tex) => s_globals[propertyName] = tex;
	}
}
