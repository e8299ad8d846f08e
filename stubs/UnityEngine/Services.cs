// Stand-ins for the engine's services: Time, Debug, PlayerPrefs (kept in memory, loaded and saved
// by the host), Application, Input, Resources, Screen, SystemInfo and AndroidJavaClass (one
// stand-in phone), WWW's escaping, the remote-config server (RemoteSettings: values from a local
// file) and Analytics (prints its events).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		/// <summary>
		/// Always equals time here; in Unity fixedTime is the start time of the latest fixed-step
		/// update and moves in fixed steps.
		/// </summary>
		public static float fixedTime { get { return time; } }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			deltaTime = dt;
			time += dt;
			frameCount++;
		}

		internal static void Reset() { deltaTime = 0; time = 0; frameCount = 0; }
	}

	public static class Debug
	{
		/// <summary>The player's release build.</summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Host.Output.WriteLine(message); }

		public static void LogError(object message) { Host.Output.WriteLine("Error: " + message); }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void DeleteAll() { values.Clear(); }

		/// <summary>Reads the file the host keeps them in: a line a key, "kind key value" with tabs.</summary>
		public static void Load(string file)
		{
			if (!File.Exists(file)) { return; }
			foreach (string line in File.ReadAllLines(file)) {
				string[] p = line.Split('\t');
				if (p.Length < 3) { continue; }
				string value = Uri.UnescapeDataString(p[2]);
				if (p[0] == "int") { values[p[1]] = int.Parse(value, CultureInfo.InvariantCulture); }
				if (p[0] == "float") { values[p[1]] = float.Parse(value, CultureInfo.InvariantCulture); }
				if (p[0] == "string") { values[p[1]] = value; }
			}
		}

		public static void Save(string file)
		{
			File.WriteAllLines(file, values.Select(kv => (kv.Value is int ? "int" : kv.Value is float ? "float" : "string") + "\t" + kv.Key + "\t"
				+ Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
		}
	}

	public enum RuntimePlatform { Android, IPhonePlayer }

	public enum UserAuthorization { WebCam, Microphone }

	public static class Application
	{
		internal static bool quitRequested;

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static string identifier { get { return "com.example.app"; } }
		/// <summary>
		/// The process's working directory, where Unity gives the player's own data folder.
		/// </summary>
		public static string dataPath { get { return Directory.GetCurrentDirectory(); } }
		/// <summary>Set once a script has asked to quit; the host ends its run.</summary>
		public static bool QuitRequested { get { return quitRequested; } }

		/// <summary>
		/// Only prints a line to the host's output and opens nothing, where Unity hands the link to
		/// the system.
		/// </summary>
		public static void OpenURL(string url) { Host.Output.WriteLine("[open url] " + url); }

		public static void Quit() { quitRequested = true; }

		public static bool HasUserAuthorization(UserAuthorization mode) { return true; }
	}

	public enum KeyCode { None, Space, Escape }

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

		/// <summary>The host presses a key: it is down and up in the next frame.</summary>
		public static void Press(KeyCode key) { pressed.Add(key); }

		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }

		public static bool GetKeyDown(string name) { return Enum.TryParse(name, true, out KeyCode key) && pressed.Contains(key); }

		/// <summary>
		/// Reports the same keys as GetKeyDown in the same frame, where Unity's GetKeyUp is true
		/// only in the frame the key is let go.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return pressed.Contains(key); }

		internal static void Reset() { pressed.Clear(); }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>The host registers what the project's Resources folder holds.</summary>
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject go) { Host.MarkAsset(go); }
			assets[path] = asset;
		}

		public static Object Load(string path) { return assets.TryGetValue(path, out Object o) ? o : null; }

		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) { return go.GetComponent(type); }
			return type.IsInstanceOfType(o) ? o : null;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static int width { get { return 750; } }
		public static int height { get { return 1334; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Phone"; } }
		public static string operatingSystem { get { return "Android OS 11 / API-30"; } }
	}

	/// <summary>The stand-in phone's Java classes: only android.os.Build$VERSION.</summary>
	public class AndroidJavaClass : IDisposable
	{
		readonly string className;

		public AndroidJavaClass(string className) { this.className = className; }

		public T GetStatic<T>(string field)
		{
			if (className == "android.os.Build$VERSION" && field == "SDK_INT") { return (T)(object)30; }
			throw new UnityException("java.lang.NoSuchFieldError: " + className + "." + field);
		}

		public void Dispose() { }
	}

	public class WWW
	{
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }

		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace("+", " ")); }
	}

	/// <summary>The remote-config server's values: the key=value lines of a file that the host reads.</summary>
	public static class RemoteSettings
	{
		internal static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public static void Load(string file)
		{
			if (!File.Exists(file)) { return; }
			foreach (string line in File.ReadAllLines(file)) {
				int eq = line.IndexOf('=');
				if (eq > 0 && !line.StartsWith("#")) { values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim(); }
			}
		}

		public static void Set(string key, string value) { values[key] = value; }

		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue; }
		public static bool GetBool(string key, bool defaultValue = false) { return values.TryGetValue(key, out string v) && bool.TryParse(v, out bool b) ? b : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out string v) ? v : defaultValue; }
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	/// <summary>Prints each event with its parameters.</summary>
	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string name) { return CustomEvent(name, null); }

		public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data)
		{
			string args = data == null ? "" : " " + string.Join(", ", data.Select(kv => kv.Key + "=" + kv.Value));
			Host.Output.WriteLine("[analytics] " + name + args);
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
		/// <summary>
		/// Always the same one instance, where Unity's current is null until an EventSystem is
		/// active and can be set.
		/// </summary>
		public static EventSystem current { get; } = new EventSystem();

		/// <summary>Nothing is selected by touch on the stand-in phone, so there is nothing to keep.</summary>
		public void SetSelectedGameObject(GameObject selected) { }
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>Named by a using directive only; the host loads the one scene.</summary>
	public static class SceneManager { }
}
