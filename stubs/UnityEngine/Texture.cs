// Plain stand-in for Unity's textures (Texture, Texture2D, Cubemap, RenderTexture), written from the game's calls.
// Pixel arrays are real (allocated on first write); nothing is uploaded or drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
		PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36,
		PVRTC_2BPP_RGB = 30, PVRTC_2BPP_RGBA = 31, PVRTC_4BPP_RGB = 32, PVRTC_4BPP_RGBA = 33
	}
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
	public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum CubemapFace { PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }

	public class Texture : Object
	{
		[SerializeField] internal int m_Width, m_Height;
		[SerializeField] internal FilterMode m_FilterMode = FilterMode.Bilinear;
		[SerializeField] internal TextureWrapMode m_WrapMode = TextureWrapMode.Repeat;
		[SerializeField] internal int m_AnisoLevel = 1;
		[SerializeField] internal float m_MipMapBias;
		public static int masterTextureLimit { get; set; }
		public static AnisotropicFiltering anisotropicFiltering { get; set; }
		public virtual int width { get => m_Width; set => m_Width = value; }
		public virtual int height { get => m_Height; set => m_Height = value; }
		public FilterMode filterMode { get => m_FilterMode; set => m_FilterMode = value; }
		public TextureWrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }
		public int anisoLevel { get => m_AnisoLevel; set => m_AnisoLevel = value; }
		public float mipMapBias { get => m_MipMapBias; set => m_MipMapBias = value; }
		public Vector2 texelSize => new Vector2(m_Width > 0 ? 1f / m_Width : 0f, m_Height > 0 ? 1f / m_Height : 0f);
		public int GetNativeTextureID() => GetInstanceID();
		public IntPtr GetNativeTexturePtr() => new IntPtr(GetInstanceID());
	}
	public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }

	public sealed class Texture2D : Texture
	{
		[SerializeField] internal TextureFormat m_Format = TextureFormat.RGBA32;
		[SerializeField] internal bool m_MipMap = true, m_Linear;
		[SerializeField] internal Color[] m_Pixels;   // all mip levels one after another; null until written
		internal static readonly Color s_Blank = new Color(0.8039216f, 0.8039216f, 0.8039216f, 0.8039216f);

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			m_Width = Math.Max(0, width); m_Height = Math.Max(0, height); m_Format = format; m_MipMap = mipmap; m_Linear = linear;
		}
		Texture2D() { }

		public TextureFormat format => m_Format;
		public int mipmapCount => MipCount(m_Width, m_Height, m_MipMap);
		internal static int MipCount(int w, int h, bool mip) { if (!mip) return 1; int n = 1, s = Math.Max(w, h); while (s > 1) { s >>= 1; n++; } return n; }
		internal static void MipSize(int w, int h, int mip, out int mw, out int mh) { mw = Math.Max(1, w >> mip); mh = Math.Max(1, h >> mip); }
		int MipOffset(int mip) { int o = 0; for (int i = 0; i < mip; i++) { MipSize(m_Width, m_Height, i, out int w, out int h); o += w * h; } return o; }
		int TotalPixels => MipOffset(mipmapCount);
		Color[] Pixels
		{
			get
			{
				if (m_Pixels == null || m_Pixels.Length != TotalPixels)
				{
					m_Pixels = new Color[TotalPixels];
					for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = s_Blank;
				}
				return m_Pixels;
			}
		}
		int Wrap(int v, int size) => m_WrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(v, 0, size - 1) : ((v % size) + size) % size;

		public void SetPixel(int x, int y, Color color)
		{
			if (m_Width == 0 || m_Height == 0) return;
			Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)] = color;
		}
		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) return s_Blank;
			if (m_Pixels == null) return s_Blank;
			return Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];
		}
		public Color GetPixelBilinear(float u, float v)
		{
			if (m_Width == 0 || m_Height == 0) return s_Blank;
			float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			return Color.Lerp(Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx), Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx), ty);
		}
		public Color[] GetPixels() => GetPixels(0);
		public Color[] GetPixels(int miplevel)
		{
			MipSize(m_Width, m_Height, miplevel, out int w, out int h);
			return GetPixels(0, 0, w, h, miplevel);
		}
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) => GetPixels(x, y, blockWidth, blockHeight, 0);
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
		{
			var r = new Color[Math.Max(0, blockWidth) * Math.Max(0, blockHeight)];
			if (miplevel < 0 || miplevel >= mipmapCount) { Debug.LogError("Invalid mip level"); return r; }
			MipSize(m_Width, m_Height, miplevel, out int w, out int h);
			if (x < 0 || y < 0 || x + blockWidth > w || y + blockHeight > h) { Debug.LogError("Texture rectangle is out of bounds"); }
			if (m_Pixels == null) { for (int i = 0; i < r.Length; i++) r[i] = s_Blank; return r; }
			Color[] p = Pixels; int o = MipOffset(miplevel);
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
				{
					int xx = Mathf.Clamp(x + i, 0, w - 1), yy = Mathf.Clamp(y + j, 0, h - 1);
					r[j * blockWidth + i] = p[o + yy * w + xx];
				}
			return r;
		}
		public void SetPixels(Color[] colors) => SetPixels(colors, 0);
		public void SetPixels(Color[] colors, int miplevel)
		{
			MipSize(m_Width, m_Height, miplevel, out int w, out int h);
			SetPixels(0, 0, w, h, colors, miplevel);
		}
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) => SetPixels(x, y, blockWidth, blockHeight, colors, 0);
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
		{
			if (colors == null || miplevel < 0 || miplevel >= mipmapCount) { Debug.LogError("SetPixels: invalid arguments"); return; }
			if (colors.Length < blockWidth * blockHeight) { Debug.LogError("Array size must be at least width*height"); return; }
			MipSize(m_Width, m_Height, miplevel, out int w, out int h);
			Color[] p = Pixels; int o = MipOffset(miplevel);
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
				{
					int xx = x + i, yy = y + j;
					if (xx < 0 || yy < 0 || xx >= w || yy >= h) continue;
					p[o + yy * w + xx] = colors[j * blockWidth + i];
				}
		}
		public Color32[] GetPixels32() => GetPixels32(0);
		public Color32[] GetPixels32(int miplevel) { Color[] c = GetPixels(miplevel); var r = new Color32[c.Length]; for (int i = 0; i < c.Length; i++) r[i] = c[i]; return r; }
		public void SetPixels32(Color32[] colors) => SetPixels32(colors, 0);
		public void SetPixels32(Color32[] colors, int miplevel) { if (colors == null) return; var c = new Color[colors.Length]; for (int i = 0; i < c.Length; i++) c[i] = colors[i]; SetPixels(c, miplevel); }

		// updateMipmaps: each level is the 2x2 box average of the one above
		public void Apply() => Apply(true, false);
		public void Apply(bool updateMipmaps) => Apply(updateMipmaps, false);
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
			if (!updateMipmaps || m_Pixels == null || mipmapCount < 2) return;
			Color[] p = Pixels;
			for (int m = 1; m < mipmapCount; m++)
			{
				MipSize(m_Width, m_Height, m - 1, out int pw, out int ph);
				MipSize(m_Width, m_Height, m, out int w, out int h);
				int po = MipOffset(m - 1), o = MipOffset(m);
				for (int y = 0; y < h; y++)
					for (int x = 0; x < w; x++)
					{
						int x0 = Math.Min(2 * x, pw - 1), x1 = Math.Min(2 * x + 1, pw - 1), y0 = Math.Min(2 * y, ph - 1), y1 = Math.Min(2 * y + 1, ph - 1);
						p[o + y * w + x] = (p[po + y0 * pw + x0] + p[po + y0 * pw + x1] + p[po + y1 * pw + x0] + p[po + y1 * pw + x1]) * 0.25f;
					}
			}
		}
		public bool Resize(int width, int height) { m_Width = Math.Max(0, width); m_Height = Math.Max(0, height); m_Pixels = null; return true; }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { m_Format = format; m_MipMap = hasMipMap; return Resize(width, height); }
		public void Compress(bool highQuality) { }
		// nothing is rendered: the screen reads as black
		public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			int w = (int)source.width, h = (int)source.height;
			var c = new Color[Math.Max(0, w * h)];
			for (int i = 0; i < c.Length; i++) c[i] = Color.black;
			SetPixels(destX, destY, w, h, c, 0);
		}
		public Rect[] PackTextures(Texture2D[] textures, int padding) => PackTextures(textures, padding, 2048, false);
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize) => PackTextures(textures, padding, maximumAtlasSize, false);
		// shelf packing, rows left to right, bottom to top
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
		{
			int n = textures?.Length ?? 0;
			var rects = new Rect[n];
			var pos = new int[n, 2];
			int x = 0, y = 0, rowH = 0, wMax = 0;
			for (int i = 0; i < n; i++)
			{
				Texture2D t = textures[i]; int tw = t != null ? t.width : 0, th = t != null ? t.height : 0;
				if (x > 0 && x + tw > maximumAtlasSize) { x = 0; y += rowH + padding; rowH = 0; }
				pos[i, 0] = x; pos[i, 1] = y;
				x += tw + padding; rowH = Math.Max(rowH, th); wMax = Math.Max(wMax, x - padding);
			}
			int W = Mathf.NextPowerOfTwo(Math.Max(1, wMax)), H = Mathf.NextPowerOfTwo(Math.Max(1, y + rowH));
			Resize(W, H);
			for (int i = 0; i < n; i++)
			{
				Texture2D t = textures[i]; if (t == null) continue;
				SetPixels(pos[i, 0], pos[i, 1], t.width, t.height, t.GetPixels(), 0);
				rects[i] = new Rect((float)pos[i, 0] / W, (float)pos[i, 1] / H, (float)t.width / W, (float)t.height / H);
			}
			Apply();
			return rects;
		}

		// PNG, 8-bit RGBA, rows bottom-up in the texture and top-down in the file
		public byte[] EncodeToPNG()
		{
			var ms = new MemoryStream();
			ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new MemoryStream();
			WriteBE(ihdr, m_Width); WriteBE(ihdr, m_Height); ihdr.WriteByte(8); ihdr.WriteByte(6); ihdr.WriteByte(0); ihdr.WriteByte(0); ihdr.WriteByte(0);
			Chunk(ms, "IHDR", ihdr.ToArray());
			var raw = new MemoryStream();
			Color32[] px = GetPixels32(0);
			for (int y = m_Height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < m_Width; x++) { Color32 c = px[y * m_Width + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) { byte[] r = raw.ToArray(); zs.Write(r, 0, r.Length); }
			Chunk(ms, "IDAT", z.ToArray());
			Chunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}
		// reads PNG (8-bit grey/RGB/grey-alpha/RGBA, not interlaced) into pixels; other images give their size only
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[0] != 137 || data[1] != 80) return false;
			int pos = 8, w = 0, h = 0, depth = 0, ctype = 0, inter = 0;
			var idat = new MemoryStream();
			while (pos + 8 <= data.Length)
			{
				int len = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				if (pos + 12 + len > data.Length) break;
				if (type == "IHDR") { w = ReadBE(data, pos + 8); h = ReadBE(data, pos + 12); depth = data[pos + 16]; ctype = data[pos + 17]; inter = data[pos + 20]; }
				else if (type == "IDAT") idat.Write(data, pos + 8, len);
				else if (type == "IEND") break;
				pos += 12 + len;
			}
			if (w <= 0 || h <= 0) return false;
			Resize(w, h);
			int ch = ctype == 0 ? 1 : ctype == 2 ? 3 : ctype == 4 ? 2 : ctype == 6 ? 4 : 0;
			if (depth != 8 || inter != 0 || ch == 0) return true;
			byte[] raw;
			try { using (var zs = new ZLibStream(new MemoryStream(idat.ToArray()), CompressionMode.Decompress)) { var o = new MemoryStream(); zs.CopyTo(o); raw = o.ToArray(); } }
			catch (Exception) { return true; }
			int stride = w * ch;
			if (raw.Length < h * (stride + 1)) return true;
			var prev = new byte[stride]; var cur = new byte[stride];
			var px = new Color[w * h];
			for (int y = 0; y < h; y++)
			{
				int f = raw[y * (stride + 1)];
				for (int i = 0; i < stride; i++)
				{
					int a = i >= ch ? cur[i - ch] : 0, b = prev[i], c = i >= ch ? prev[i - ch] : 0, v = raw[y * (stride + 1) + 1 + i];
					switch (f)
					{
						case 1: v += a; break;
						case 2: v += b; break;
						case 3: v += (a + b) / 2; break;
						case 4: { int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c); v += pa <= pb && pa <= pc ? a : pb <= pc ? b : c; break; }
					}
					cur[i] = (byte)v;
				}
				for (int x = 0; x < w; x++)
				{
					int k = x * ch;
					byte r = cur[k], g = ch >= 3 ? cur[k + 1] : r, bb = ch >= 3 ? cur[k + 2] : r, al = ch == 4 ? cur[k + 3] : ch == 2 ? cur[k + 1] : (byte)255;
					px[(h - 1 - y) * w + x] = new Color32(r, g, bb, al);
				}
				var t = prev; prev = cur; cur = t;
			}
			SetPixels(px);
			Apply();
			return true;
		}
		static void WriteBE(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
		static int ReadBE(byte[] d, int p) => (d[p] << 24) | (d[p + 1] << 16) | (d[p + 2] << 8) | d[p + 3];
		static void Chunk(Stream s, string type, byte[] body)
		{
			WriteBE(s, body.Length);
			byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
			s.Write(t, 0, 4); s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte[] part in new[] { t, body })
				foreach (byte b in part) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1; }
			WriteBE(s, (int)(crc ^ 0xFFFFFFFF));
		}
	}

	public sealed class Cubemap : Texture
	{
		[SerializeField] internal TextureFormat m_Format;
		[SerializeField] internal bool m_MipMap;
		internal Color[][] m_Faces = new Color[6][];
		public Cubemap(int size, TextureFormat format, bool mipmap) { m_Width = m_Height = Math.Max(0, size); m_Format = format; m_MipMap = mipmap; }
		Cubemap() { }
		public TextureFormat format => m_Format;
		public int mipmapCount => Texture2D.MipCount(m_Width, m_Height, m_MipMap);
		internal override void OnEngineCloned(Object source) { if (source is Cubemap c) for (int i = 0; i < 6; i++) m_Faces[i] = (Color[])c.m_Faces[i]?.Clone(); }
		Color[] Face(CubemapFace face, int mip)
		{
			int f = (int)face, total = 0;
			for (int m = 0; m < mipmapCount; m++) { Texture2D.MipSize(m_Width, m_Height, m, out int w, out int h); total += w * h; }
			if (m_Faces[f] == null || m_Faces[f].Length != total) { m_Faces[f] = new Color[total]; for (int i = 0; i < total; i++) m_Faces[f][i] = Texture2D.s_Blank; }
			return m_Faces[f];
		}
		int Offset(int mip) { int o = 0; for (int m = 0; m < mip; m++) { Texture2D.MipSize(m_Width, m_Height, m, out int w, out int h); o += w * h; } return o; }
		public Color[] GetPixels(CubemapFace face) => GetPixels(face, 0);
		public Color[] GetPixels(CubemapFace face, int miplevel)
		{
			Texture2D.MipSize(m_Width, m_Height, miplevel, out int w, out int h);
			var r = new Color[w * h];
			Array.Copy(Face(face, miplevel), Offset(miplevel), r, 0, r.Length);
			return r;
		}
		public void SetPixels(Color[] colors, CubemapFace face) => SetPixels(colors, face, 0);
		public void SetPixels(Color[] colors, CubemapFace face, int miplevel)
		{
			Texture2D.MipSize(m_Width, m_Height, miplevel, out int w, out int h);
			if (colors == null || colors.Length < w * h) { Debug.LogError("Cubemap.SetPixels: array too small"); return; }
			Array.Copy(colors, 0, Face(face, miplevel), Offset(miplevel), w * h);
		}
		public Color GetPixel(CubemapFace face, int x, int y) => Face(face, 0)[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)];
		public void SetPixel(CubemapFace face, int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Face(face, 0)[y * m_Width + x] = color; }
		public void Apply() => Apply(true, false);
		public void Apply(bool updateMipmaps) => Apply(updateMipmaps, false);
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public void SmoothEdges() { }
		public void SmoothEdges(int smoothRegionWidthInPixels) { }
	}

	public sealed class RenderTexture : Texture
	{
		[SerializeField] internal int m_Depth;
		[SerializeField] internal RenderTextureFormat m_Format;
		[SerializeField] internal bool m_IsCubemap, m_UseMipMap, m_IsPowerOfTwo;
		internal bool m_Created;
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { m_Width = width; m_Height = height; m_Depth = depth; m_Format = format; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
		RenderTexture() { }
		public int depth { get => m_Depth; set => m_Depth = value; }
		public RenderTextureFormat format { get => m_Format; set => m_Format = value; }
		public bool isCubemap { get => m_IsCubemap; set => m_IsCubemap = value; }
		public bool useMipMap { get => m_UseMipMap; set => m_UseMipMap = value; }
		public bool isPowerOfTwo { get => m_IsPowerOfTwo; set => m_IsPowerOfTwo = value; }
		public bool Create() { m_Created = true; return true; }
		public void Release() { m_Created = false; }
		public bool IsCreated() => m_Created;
		public void DiscardContents() { }
		public void SetGlobalShaderProperty(string propertyName) { }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default) => new RenderTexture(width, height, depthBuffer, format);
		public static void ReleaseTemporary(RenderTexture temp) { }
		public static bool SupportsStencil(RenderTexture rt) => false;
	}
}
