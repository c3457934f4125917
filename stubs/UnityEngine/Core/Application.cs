// Stands in for UnityEngine.Application: the running player's facts (platform, paths, language, version), the log
// event, OpenURL (prints the address), LoadLevel (a scene load) and Quit (ends the run at the end of the frame).
// persistentDataPath is the folder named by GAME_DATA_DIR, else ~/.local/share/game-data; it is created if missing.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		static readonly Dictionary<LogType, StackTraceLogType> s_StackTraceTypes = new Dictionary<LogType, StackTraceLogType>();
		static int s_TargetFrameRate = -1;
		static int s_LogDepth;

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// These values are fixed here: platform, systemLanguage, version and internetReachability
		/// give the same answers on any machine. Unity reports the device actually running, the
		/// user's system language, the version set in the project's player settings and the current
		/// network state.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string version { get { return "1.0"; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static int targetFrameRate
		{
			get { return s_TargetFrameRate; }
			set { s_TargetFrameRate = value; }
		}

		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
				{
					string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
					if (string.IsNullOrEmpty(home)) home = Path.GetTempPath();
					dir = Path.Combine(home, ".local", "share", "game-data");
				}
				try { Directory.CreateDirectory(dir); } catch (Exception) { }
				return dir;
			}
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("[OpenURL] " + url);
		}

		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(string name)
		{
			SceneManager.LoadScene(name);
		}

		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(int index)
		{
			SceneManager.LoadScene(index);
		}

		public static void Quit()
		{
			EngineHost.RequestQuit();
		}

		public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType)
		{
			s_StackTraceTypes[logType] = stackTraceType;
		}

		static StackTraceLogType GetStackTraceLogType(LogType logType)
		{
			StackTraceLogType t;
			return s_StackTraceTypes.TryGetValue(logType, out t) ? t : StackTraceLogType.ScriptOnly;
		}

		// Prints a log line and raises the log events.
		internal static void Emit(string message, LogType type, string stackTrace)
		{
			string prefix = type == LogType.Warning ? "[Warning] " : type == LogType.Error ? "[Error] " : type == LogType.Exception ? "[Exception] " : type == LogType.Assert ? "[Assert] " : "";
			Console.Out.WriteLine(prefix + message);
			if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace)) Console.Out.WriteLine(stackTrace);
			var handler = logMessageReceived;
			if (handler == null) return;
			if (s_LogDepth > 4) return;
			if (stackTrace == null)
				stackTrace = GetStackTraceLogType(type) == StackTraceLogType.None ? "" : Environment.StackTrace;
			s_LogDepth++;
			try
			{
				handler(message, stackTrace, type);
			}
			catch (Exception e)
			{
				Console.Out.WriteLine("[Exception] " + e.GetType().FullName + ": " + e.Message);
			}
			finally { s_LogDepth--; }
		}

		internal static void ResetAll()
		{
			logMessageReceived = EngineHost.WithoutObjectHandlers(logMessageReceived);
			s_StackTraceTypes.Clear();
			s_TargetFrameRate = -1;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
		Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
		Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23,
		Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
		SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
		Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
