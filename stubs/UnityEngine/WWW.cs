// Plain stand-in for Unity's WWW, AssetBundle and Caching: local files are read, any network URL ends with an error, bundles hold nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW : IDisposable, IAsyncWait
	{
		readonly string m_url;
		byte[] m_bytes;
		string m_error;
		bool m_isBundle;

		public WWW(string url) : this(url, (byte[])null) { }

		public WWW(string url, byte[] postData)
		{
			m_url = url ?? "";
			Fetch();
		}

		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data) { }

		public WWW(string url, byte[] postData, System.Collections.Hashtable headers) : this(url, postData) { }

		void Fetch()
		{
			string path = null;
			if (m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				path = Uri.UnescapeDataString(m_url.Substring(7));
				if (path.Length > 3 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
			}
			else if (m_url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase) || m_url.IndexOf("://", StringComparison.Ordinal) >= 0)
			{
				m_error = "Could not resolve host: " + HostOf(m_url) + " (no network in the stand-in)";
				return;
			}
			else path = m_url;
			try
			{
				if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
				else m_error = "Couldn't open file " + path;
			}
			catch (Exception e) { m_error = e.Message; }
		}

		static string HostOf(string url)
		{
			int i = url.IndexOf("://", StringComparison.Ordinal);
			string rest = i >= 0 ? url.Substring(i + 3) : url;
			int j = rest.IndexOf('/');
			return j >= 0 ? rest.Substring(0, j) : rest;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW w = new WWW(url);
			w.m_isBundle = true;
			if (w.m_error == null) w.m_error = "The asset bundle can't be loaded in the stand-in";
			return w;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return LoadFromCacheOrDownload(url, version); }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s ?? ""); }

		public string url { get { return m_url; } }
		public bool isDone { get { return true; } }
		bool IAsyncWait.Done { get { return true; } }
		public float progress { get { return 1f; } }
		public float uploadProgress { get { return 1f; } }
		public int bytesDownloaded { get { return m_bytes == null ? 0 : m_bytes.Length; } }
		public string error { get { return m_error; } }
		public byte[] bytes { get { return m_bytes ?? new byte[0]; } }
		public int size { get { return bytes.Length; } }
		public string text { get { return m_bytes == null ? "" : Encoding.UTF8.GetString(m_bytes); } }
		public Dictionary<string, string> responseHeaders { get { return new Dictionary<string, string>(); } }
		public ThreadPriority threadPriority { get; set; }
		public AssetBundle assetBundle { get { return null; } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(1, 1);
				t.name = Path.GetFileNameWithoutExtension(m_url);
				return t;
			}
		}

		public AudioClip audioClip { get { return GetAudioClip(false); } }

		public AudioClip GetAudioClip(bool threeD) { return m_error != null ? null : Resources.MakeClip(Path.GetFileNameWithoutExtension(m_url), 1f); }
		public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD); }

		public void LoadImageIntoTexture(Texture2D tex) { }

		public void Dispose() { }
	}

	public sealed class WWWForm
	{
		readonly StringBuilder m_sb = new StringBuilder();
		public void AddField(string fieldName, string value) { if (m_sb.Length > 0) m_sb.Append('&'); m_sb.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { }
		public byte[] data { get { return Encoding.UTF8.GetBytes(m_sb.ToString()); } }
		public System.Collections.Hashtable headers { get { return new System.Collections.Hashtable(); } }
	}

	public sealed class AssetBundle : Object
	{
		public Object mainAsset { get { return null; } }
		public bool Contains(string name) { return false; }
		public Object Load(string name) { return null; }
		public Object Load(string name, Type type) { return null; }
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { m_done = true }; }
		public Object[] LoadAll() { return new Object[0]; }
		public Object[] LoadAll(Type type) { return Object.ToTypedArray(new List<Object>(), type); }
		public void Unload(bool unloadAllLoadedObjects) { }
		public static AssetBundle CreateFromFile(string path) { return null; }
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) { return new AssetBundleCreateRequest { m_done = true }; }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get { return null; } }
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get { return null; } }
	}

	public sealed class Caching
	{
		public static bool enabled { get; set; } = true;
		public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;
		public static long spaceFree { get { return maximumAvailableDiskSpace; } }
		public static long spaceOccupied { get { return 0; } }
		public static int expirationDelay { get; set; } = 150 * 24 * 3600;
		public static bool ready { get { return true; } }
		public static bool Authorize(string name, string domain, long size, string signature) { return true; }
		public static bool Authorize(string name, string domain, long size, int expiration, string signature) { return true; }
		public static bool Authorize(string name, string domain, int size, string signature) { return true; }
		public static bool Authorize(string name, string domain, int size, int expiration, string signature) { return true; }
		public static bool CleanCache() { return true; }
		public static bool IsVersionCached(string url, int version) { return false; }
		public static bool MarkAsUsed(string url, int version) { return false; }
	}
}
