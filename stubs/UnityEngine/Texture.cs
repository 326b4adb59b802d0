// Plain stand-in for Unity's textures (Texture, Texture2D, Cubemap), written from the game's calls.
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
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum CubemapFace { PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }

	public class Texture : Object
	{
		[SerializeField] internal int m_Width, m_Height;
		[SerializeField] internal FilterMode m_FilterMode = FilterMode.Bilinear;
		[SerializeField] internal TextureWrapMode m_WrapMode = TextureWrapMode.Repeat;
		public virtual int width { get => m_Width; set => m_Width = value; }
		public virtual int height { get => m_Height; set => m_Height = value; }
		public FilterMode filterMode { get => m_FilterMode; set => m_FilterMode = value; }
	}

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
		public Color[] GetPixels() => GetPixels(0);
		public Color[] GetPixels(int miplevel)
		{
			MipSize(m_Width, m_Height, miplevel, out int w, out int h);
			return GetPixels(0, 0, w, h, miplevel);
		}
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
		public void Compress(bool highQuality) { }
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
		public Color[] GetPixels(CubemapFace face, int miplevel)
		{
			Texture2D.MipSize(m_Width, m_Height, miplevel, out int w, out int h);
			var r = new Color[w * h];
			Array.Copy(Face(face, miplevel), Offset(miplevel), r, 0, r.Length);
			return r;
		}
		public void SetPixels(Color[] colors, CubemapFace face, int miplevel)
		{
			Texture2D.MipSize(m_Width, m_Height, miplevel, out int w, out int h);
			if (colors == null || colors.Length < w * h) { Debug.LogError("Cubemap.SetPixels: array too small"); return; }
			Array.Copy(colors, 0, Face(face, miplevel), Offset(miplevel), w * h);
		}
		public void Apply(bool updateMipmaps) => Apply(updateMipmaps, false);
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
	}
}
