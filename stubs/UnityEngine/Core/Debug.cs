// Stands in for UnityEngine.Debug: every log line is printed to standard output (warnings prefixed "[Warning] ",
// errors "[Error] ", exceptions "[Exception] ", failed asserts "[Assert] ") and handed to
// Application.logMessageReceived. Lines drawn for the editor's scene view draw nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Always false in this stub, whereas Unity returns true in the editor and in development
		/// builds, so code guarded by this check never runs here.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Application.Emit(Format(message), LogType.Log, null); }
		/// <summary>
		/// The context object is dropped here and in every other context overload; in Unity it
		/// links the message to that object so the editor can highlight it.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }

		public static void LogWarning(object message) { Application.Emit(Format(message), LogType.Warning, null); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarning(string.Format(format, args)); }

		public static void LogError(object message) { Application.Emit(Format(message), LogType.Error, null); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }

		public static void LogException(Exception exception)
		{
			if (exception == null) return;
			Application.Emit(exception.GetType().FullName + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
		}

		public static void LogException(Exception exception, Object context) { LogException(exception); }

		public static void Assert(bool condition)
		{
			if (!condition) Application.Emit("Assertion failed", LogType.Assert, null);
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition) Application.Emit(Format(message), LogType.Assert, null);
		}

		public static void Assert(bool condition, object message, Object context) { Assert(condition, message); }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

		static string Format(object message)
		{
			if (message == null) return "Null";
			var o = message as Object;
			if (!ReferenceEquals(o, null) && o == null) return "null";
			return message.ToString();
		}
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public enum StackTraceLogType { None = 0, ScriptOnly = 1, Full = 2 }
}
