// Plain stand-in for Unity's Debug: every line goes to standard output and through Application.RegisterLogCallback.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Application.EmitLog(Str(message), "", LogType.Log); }
		public static void LogWarning(object message) { Application.EmitLog(Str(message), "", LogType.Warning); }
		public static void LogError(object message) { Application.EmitLog(Str(message), "", LogType.Error); }

		public static void LogException(Exception exception)
		{
			if (exception == null) return;
			Application.EmitLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void Break() { }

		static string Str(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
