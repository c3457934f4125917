// Stands in for the engine's view of the device (Screen, ScreenOrientation, SystemInfo, DeviceType,
// QualitySettings, ShadowQuality). The screen is a 1920x1080 landscape display that SetResolution can change;
// SystemInfo reports this machine (its processors, memory, operating system; a stable identifier derived from its
// machine id) and no graphics device; QualitySettings hold what the code sets.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo
	{
		private static string _id;

		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return ReadLine("/sys/class/dmi/id/product_name") ?? RuntimeInformation.OSArchitecture.ToString(); } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
		// In MHz, from the kernel's report of the first processor; 0 where it gives none.
		public static int processorFrequency
		{
			get
			{
				try
				{
					foreach (string line in File.ReadLines("/proc/cpuinfo"))
						if (line.StartsWith("cpu MHz")) return (int)double.Parse(line.Substring(line.IndexOf(':') + 1), System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (IOException) { }
				catch (UnauthorizedAccessException) { }
				return 0;
			}
		}
		// In MB.
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		// No graphics device is present.
		public static int graphicsMemorySize { get { return 0; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }

		// The same on every run on this machine.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (_id == null)
				{
					string seed = ReadLine("/etc/machine-id") ?? Environment.MachineName;
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
					var sb = new StringBuilder();
					foreach (byte b in hash) sb.Append(b.ToString("x2"));
					_id = sb.ToString();
				}
				return _id;
			}
		}

		private static string ReadLine(string path)
		{
			try { string s = File.Exists(path) ? File.ReadAllText(path).Trim() : null; return string.IsNullOrEmpty(s) ? null : s; }
			catch (IOException) { return null; }
			catch (UnauthorizedAccessException) { return null; }
		}
	}

	public enum ShadowQuality { Disable, HardOnly, All }

	public static class QualitySettings
	{
		public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
		public static float shadowDistance { get; set; } = 150f;
	}
}
