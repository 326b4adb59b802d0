// Plain stand-in for Unity's WWW, AssetBundle and Caching: local files are read, any network URL ends with an error, bundles hold nothing.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// Done at once (so busy-waits and yields end); a network URL or a bundle ends with an error.
	public sealed class WWW : IDisposable, IAsyncWait
	{
		readonly string m_url;
		byte[] m_bytes;
		string m_error;

		public WWW(string url)
		{
			m_url = url ?? "";
			string path = m_url;
			if (m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				path = Uri.UnescapeDataString(m_url.Substring(7));
				if (path.Length > 3 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
			}
			else if (m_url.IndexOf("://", StringComparison.Ordinal) >= 0)
			{
				m_error = "Could not resolve host (no network in the stand-in): " + m_url;
				return;
			}
			try
			{
				if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
				else m_error = "Couldn't open file " + path;
			}
			catch (Exception e) { m_error = e.Message; }
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW w = new WWW(url);
			if (w.m_error == null) w.m_error = "Asset bundles can't be loaded in the stand-in";
			return w;
		}

		public bool isDone { get { return true; } }
		bool IAsyncWait.Done { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get { return m_error; } }
		public byte[] bytes { get { return m_bytes ?? new byte[0]; } }
		public string text { get { return m_bytes == null ? "" : Encoding.UTF8.GetString(m_bytes); } }
		public AssetBundle assetBundle { get { return null; } }

		public AudioClip GetAudioClip(bool threeD) { return m_error != null ? null : Resources.MakeClip(Path.GetFileNameWithoutExtension(m_url), Length(m_bytes)); }
		public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD); }

		public void Dispose() { }

		// a sound file's length: an MP3's ID3 tag gives it in a TLEN frame (size, flags, text encoding, then milliseconds);
		// without one, its size at 128 kbit/s
		static float Length(byte[] b)
		{
			string s = Encoding.Latin1.GetString(b);
			int i = s.IndexOf("TLEN", StringComparison.Ordinal);
			int n = i >= 0 && i + 8 <= b.Length ? b[i + 4] << 24 | b[i + 5] << 16 | b[i + 6] << 8 | b[i + 7] : 0;
			float ms;
			if (n > 1 && i + 10 + n <= b.Length && float.TryParse(s.Substring(i + 11, n - 1).TrimEnd('\0'), NumberStyles.Float, CultureInfo.InvariantCulture, out ms))
				return ms / 1000f;
			return b.Length / 16000f;
		}
	}

	public sealed class AssetBundle : Object
	{
		public Object mainAsset { get { return null; } }
		public Object Load(string name, Type type) { return null; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public sealed class Caching
	{
		public static bool enabled { get; set; } = true;
		public static long spaceFree { get { return 4L * 1024 * 1024 * 1024; } }
		public static long spaceOccupied { get { return 0; } }
		public static bool Authorize(string name, string domain, long size, string signature) { return true; }
		public static bool Authorize(string name, string domain, long size, int expiration, string signature) { return true; }
		public static bool CleanCache() { return true; }
		public static bool IsVersionCached(string url, int version) { return false; }
	}
}
