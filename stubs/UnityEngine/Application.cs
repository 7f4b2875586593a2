// Stand-in for the Unity engine: Application (a release build on an Android phone), PlayerPrefs (a file), Screen, Time, Debug (standard output), QualitySettings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		static string dataDir;
		static Application() { ReadSettings(); }

		/// <summary>GAME_DATA_PATH, or a folder in the temp directory; created if missing.</summary>
		internal static void ReadSettings()
		{
			dataDir = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			if (string.IsNullOrEmpty(dataDir)) dataDir = Path.Combine(Path.GetTempPath(), "truckgame-data");
			Directory.CreateDirectory(dataDir);
		}

		public static string persistentDataPath { get { return dataDir; } }
		/// <summary>
		/// Always Android, unlike Unity, which reports the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		public static bool isPlaying { get { return true; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Only logs the address, whereas Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void ExternalCall(string functionName, params object[] args) { Debug.Log("Application.ExternalCall: " + functionName); }
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			// Only logs and sets Host.QuitRequested, so the process keeps running, whereas Unity
			// closes the player.
			Host.QuitRequested = true;
		}
		/// <summary>Writes a blank PNG of the screen's size (relative names go to persistentDataPath).</summary>
		public static void CaptureScreenshot(string filename, int superSize = 0)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(dataDir, filename);
			int f = Math.Max(1, superSize);
			File.WriteAllBytes(path, new Texture2D(Screen.width * f, Screen.height * f).EncodeToPNG());
			Debug.Log("Application.CaptureScreenshot: " + path);
		}
	}

	/// <summary>Kept in the file PlayerPrefs.txt in persistentDataPath, written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void DropCache() { prefs = null; }
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (!File.Exists(FilePath)) return prefs;
				foreach (string line in File.ReadAllLines(FilePath))
				{
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					string key = Encoding.UTF8.GetString(Convert.FromBase64String(p[1]));
					if (p[0] == "i") prefs[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
					else if (p[0] == "f") prefs[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
					else prefs[key] = Encoding.UTF8.GetString(Convert.FromBase64String(p[2]));
				}
				return prefs;
			}
		}
		static void Set(string key, object value) { Prefs[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue) { object v; return Prefs.TryGetValue(key, out v) && v is T t ? t : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var kv in Prefs)
			{
				string k = Convert.ToBase64String(Encoding.UTF8.GetBytes(kv.Key));
				if (kv.Value is int i) sb.Append("i\t").Append(k).Append('\t').Append(i.ToString(CultureInfo.InvariantCulture));
				else if (kv.Value is float f) sb.Append("f\t").Append(k).Append('\t').Append(f.ToString("R", CultureInfo.InvariantCulture));
				else sb.Append("s\t").Append(k).Append('\t').Append(Convert.ToBase64String(Encoding.UTF8.GetBytes((string)kv.Value)));
				sb.Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 until SetResolution is called, not the device's real screen size as
		/// in Unity.
		/// </summary>
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	/// <summary>Game time advanced by the Host: a fixed 1/60 s frame, scaled by timeScale.</summary>
	public static class Time
	{
		static double gameTime, realTime, fixedAcc;
		static float dt, udt;
		static bool inFixed;
		internal static double timeExact { get { return gameTime; } }
		internal static double unscaled { get { return realTime; } }

		public static float time { get { return (float)gameTime; } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
		public static float unscaledDeltaTime { get { return udt; } }
		public static float realtimeSinceStartup { get { return (float)realTime; } }
		public static float fixedDeltaTime { get; set; } = Host.FrameTime;
		public static int frameCount { get; private set; }
		static float scale = 1f;
		public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }

		internal static void Advance(float step)
		{
			frameCount++;
			udt = step;
			realTime += step;
			dt = step * scale;
			gameTime += dt;
			fixedAcc += dt;
		}
		internal static bool NextFixedStep()
		{
			if (fixedDeltaTime <= 0f || fixedAcc < fixedDeltaTime - 1e-7) return false;
			fixedAcc -= fixedDeltaTime;
			inFixed = true;
			return true;
		}
		internal static void EndFixedStep() { inFixed = false; }
		internal static void Reset()
		{
			gameTime = realTime = fixedAcc = 0;
			dt = udt = 0f;
			frameCount = 0;
			scale = 1f;
			inFixed = false;
			fixedDeltaTime = Host.FrameTime;
		}
	}

	/// <summary>Everything goes to standard output, one line each.</summary>
	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }
		static void Write(string prefix, object message)
		{
			string s = message == null ? "Null" : message.ToString();
			// Line breaks become " | " so each message stays on one line, while Unity keeps
			// multi-line messages as they are.
			Console.Out.WriteLine(prefix + s.Replace("\r", "").Replace("\n", " | "));
		}
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			// Only the first stack frame is kept, unlike Unity, which logs the whole stack trace.
			string at = exception.StackTrace == null ? "" : exception.StackTrace.Trim().Split('\n')[0].Trim();
			Write("Exception: ", exception.GetType().Name + ": " + exception.Message + (at.Length > 0 ? " (" + at + ")" : ""));
		}
		/// <summary>
		/// Does nothing, whereas Unity draws the ray in the editor's Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
	}

	public static class QualitySettings
	{
		static int level = 3;
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		/// <summary>
		/// Only stores the index clamped to 0–5 and no rendering setting changes, unlike Unity,
		/// which applies that level's settings.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, 5); }
		public static float shadowDistance { get; set; } = 40f;
	}
}
