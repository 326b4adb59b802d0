// Plain stand-in for Unity's Application (an Android player), written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback s_logCallback;
		static bool s_inLog;
		internal static string s_loadedLevelName = "";
		internal static int s_loadedLevel;
		internal static string s_pendingLevel;
		internal static AsyncOperation s_pendingAsync;
		internal static readonly List<string> s_levelNames = new List<string>();

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string persistentDataPath
		{
			get
			{
				string p = EngineLoop.DataPath;
				try { if (!Directory.Exists(p)) Directory.CreateDirectory(p); } catch (Exception) { }
				return p;
			}
		}
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string absoluteURL { get { return ""; } }
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.NotReachable;
		public static string loadedLevelName { get { return s_loadedLevelName; } }

		public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }

		internal static void ClearLogCallback() { s_logCallback = null; }

		internal static void EmitLog(string message, string stackTrace, LogType type)
		{
			string line;
			switch (type)
			{
				case LogType.Warning: line = "[Warning] " + message; break;
				case LogType.Error: case LogType.Assert: line = "[Error] " + message; break;
				case LogType.Exception: line = "[Exception] " + message + FirstLines(stackTrace, 4); break;
				default: line = message; break;
			}
			Console.Out.WriteLine(line);
			LogCallback cb = s_logCallback;
			if (cb == null || s_inLog) return;
			s_inLog = true;
			try { cb(message, stackTrace, type); }
			catch (Exception e) { Console.Out.WriteLine("[Exception] in log callback: " + e.Message); }
			finally { s_inLog = false; }
		}

		static string FirstLines(string s, int n)
		{
			if (string.IsNullOrEmpty(s)) return "";
			string[] lines = s.Split('\n');
			string r = "";
			for (int i = 0; i < lines.Length && i < n; i++) r += "\n  " + lines[i].Trim();
			return r;
		}

		internal static int LevelIndex(string name)
		{
			int i = s_levelNames.IndexOf(name);
			if (i < 0) { s_levelNames.Add(name); i = s_levelNames.Count - 1; }
			return i;
		}

		public static void LoadLevel(string name)
		{
			s_pendingLevel = name;
		}

		public static bool CanStreamedLevelBeLoaded(string levelName) { return true; }
		public static float GetStreamProgressForLevel(string levelName) { return 1f; }
	}
}
