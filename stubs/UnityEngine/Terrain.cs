// Plain stand-in for Unity's Terrain and TerrainData (a height field, alphamaps as plain arrays), written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class TerrainData : Object
	{
		[SerializeField] internal int m_Resolution = 33;
		[SerializeField] internal Vector3 m_Size = new Vector3(1000f, 600f, 1000f);
		[SerializeField] internal float[] m_Heights;              // m_Resolution², row-major [y * res + x], normalized 0..1
		[SerializeField] internal int m_AlphaRes = 16, m_AlphaLayers = 1;
		[SerializeField] internal float[] m_Alphas;               // [(y * res + x) * layers + l]

		public int heightmapResolution
		{
			get => m_Resolution;
			set { m_Resolution = Math.Max(2, value); m_Heights = null; }
		}
		public Vector3 size { get => m_Size; set => m_Size = value; }
		float[] Heights => m_Heights ?? (m_Heights = new float[m_Resolution * m_Resolution]);

		int Clamp(int i) => i < 0 ? 0 : (i >= m_Resolution ? m_Resolution - 1 : i);
		public float GetHeight(int x, int y) => Heights[Clamp(y) * m_Resolution + Clamp(x)] * m_Size.y;
		// normalized coordinates 0..1
		public float GetInterpolatedHeight(float x, float y)
		{
			float fx = Mathf.Clamp01(x) * (m_Resolution - 1), fy = Mathf.Clamp01(y) * (m_Resolution - 1);
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			float h00 = GetHeight(x0, y0), h10 = GetHeight(x0 + 1, y0), h01 = GetHeight(x0, y0 + 1), h11 = GetHeight(x0 + 1, y0 + 1);
			return (h00 * (1 - tx) + h10 * tx) * (1 - ty) + (h01 * (1 - tx) + h11 * tx) * ty;
		}
		public Vector3 GetInterpolatedNormal(float x, float y)
		{
			float ex = 1f / (m_Resolution - 1), ey = ex;
			float dx = (GetInterpolatedHeight(x + ex, y) - GetInterpolatedHeight(x - ex, y)) / (2f * ex * m_Size.x);
			float dz = (GetInterpolatedHeight(x, y + ey) - GetInterpolatedHeight(x, y - ey)) / (2f * ey * m_Size.z);
			return new Vector3(-dx, 1f, -dz).normalized;
		}
		internal float HeightAtLocal(float lx, float lz) => GetInterpolatedHeight(m_Size.x > 0f ? lx / m_Size.x : 0f, m_Size.z > 0f ? lz / m_Size.z : 0f);

		public int alphamapResolution { get => m_AlphaRes; set { m_AlphaRes = Math.Max(1, value); m_Alphas = null; } }
		public int alphamapWidth => m_AlphaRes;
		public int alphamapHeight => m_AlphaRes;
		float[] Alphas => m_Alphas ?? (m_Alphas = new float[m_AlphaRes * m_AlphaRes * m_AlphaLayers]);
		public float[,,] GetAlphamaps(int x, int y, int width, int height)
		{
			var r = new float[height, width, m_AlphaLayers];
			float[] a = Alphas;
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
				{
					int xx = Math.Min(Math.Max(x + i, 0), m_AlphaRes - 1), yy = Math.Min(Math.Max(y + j, 0), m_AlphaRes - 1);
					for (int l = 0; l < m_AlphaLayers; l++) r[j, i, l] = a[(yy * m_AlphaRes + xx) * m_AlphaLayers + l];
				}
			return r;
		}
		// the layer count follows the array's third dimension
		public void SetAlphamaps(int x, int y, float[,,] map)
		{
			int layers = map.GetLength(2);
			if (layers != m_AlphaLayers) { m_AlphaLayers = layers; m_Alphas = null; }
			float[] a = Alphas;
			for (int j = 0; j < map.GetLength(0); j++)
				for (int i = 0; i < map.GetLength(1); i++)
				{
					int xx = x + i, yy = y + j;
					if (xx < 0 || yy < 0 || xx >= m_AlphaRes || yy >= m_AlphaRes) continue;
					for (int l = 0; l < layers; l++) a[(yy * m_AlphaRes + xx) * layers + l] = map[j, i, l];
				}
		}
	}

	public class Terrain : Behaviour
	{
		internal static readonly List<Terrain> s_live = new List<Terrain>();
		[SerializeField] internal TerrainData m_TerrainData;
		public float heightmapPixelError = 5f;
		public int lightmapIndex = -1;
		public TerrainData terrainData { get => m_TerrainData; set => m_TerrainData = value; }
		internal override void OnEngineAdded() { if (!s_live.Contains(this)) s_live.Add(this); }
		internal override void OnEngineRemoved() { s_live.Remove(this); }

		public static Terrain activeTerrain
		{
			get
			{
				for (int i = s_live.Count - 1; i >= 0; i--) { Terrain t = s_live[i]; if (!t.m_destroyed && t.isActiveAndEnabledInternal) return t; }
				return null;
			}
		}
		// height of the surface at the world position, relative to the terrain's position
		public float SampleHeight(Vector3 worldPosition)
		{
			if (m_TerrainData == null) return 0f;
			Vector3 p = GetPosition();
			return m_TerrainData.HeightAtLocal(worldPosition.x - p.x, worldPosition.z - p.z);
		}
		public Vector3 GetPosition() => transform.position;
	}
}
