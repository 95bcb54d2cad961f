// Stand-in for the game engine's runtime services: Time, Debug, Application, PlayerPrefs, Input,
// colliders and ScriptableObject. Settings come from environment variables (see README).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.Host;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }
		/// <summary>Real time since the player started.</summary>
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }

		internal static void Advance(float step)
		{
			frameCount++;
			deltaTime = step;
			time += deltaTime;
		}
		internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; }
	}

	public static class Debug
	{
		static void Write(string level, object message) { Console.Out.WriteLine("[" + level + "] " + message); Console.Out.Flush(); }
		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogException(Exception exception) { Write("Exception", exception); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		/// <summary>Kept only: the player paces frames at 30 per second.</summary>
		public static int targetFrameRate = -1;
		static string Folder(string setting, string fallback)
		{
			string path = Environment.GetEnvironmentVariable(setting);
			if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData", fallback);
			Directory.CreateDirectory(path);
			return path;
		}
		public static string persistentDataPath { get { return Folder("STUB_PERSISTENT_DATA_PATH", "persistent"); } }
		public static string temporaryCachePath { get { return Folder("STUB_TEMPORARY_CACHE_PATH", "cache"); } }
		/// <summary>The game's data folder: the folder that holds Assets/ (next to the binaries).</summary>
		public static string dataPath { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		/// <summary>STUB_OFFLINE=1 plays a device with no network.</summary>
		public static NetworkReachability internetReachability
		{
			get { return Environment.GetEnvironmentVariable("STUB_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}
		/// <summary>STUB_PLATFORM names the device the player plays (Android by default).</summary>
		public static RuntimePlatform platform
		{
			get
			{
				RuntimePlatform p;
				return Enum.TryParse(Environment.GetEnvironmentVariable("STUB_PLATFORM") ?? "", out p) ? p : RuntimePlatform.Android;
			}
		}
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static string loadedLevelName { get { return Engine.LoadedLevelName; } }
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadLevelAsync(name); }
	}

	/// <summary>Key-value saves, kept in PlayerPrefs.json under persistentDataPath; Save writes the file.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
					s_Values = File.Exists(FilePath)
						? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
						: new Dictionary<string, object>();
				return s_Values;
			}
		}
		internal static void Reload() { s_Values = null; }

		public static void SetString(string key, string value) { Values[key] = value; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		// Numbers read back from the file are long or double.
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static int GetInt(string key) { object v; return Values.TryGetValue(key, out v) && (v is int || v is long) ? Convert.ToInt32(v) : 0; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static float GetFloat(string key) { object v; return Values.TryGetValue(key, out v) && (v is float || v is double) ? Convert.ToSingle(v) : 0f; }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented)); }
	}

	public enum KeyCode { Escape = 27, Space = 32, P = 112, S = 115, Z = 122, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, RightShift = 303, LeftShift = 304 }

	/// <summary>Keys come from the Player's "key NAME" command: held for one frame, up the next.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static int s_Frame = -1;
		static int s_UpFrame = -1;
		public static void Press(KeyCode key)
		{
			if (s_Frame != Time.frameCount + 1) { s_Up.Clear(); s_Up.UnionWith(s_Down); s_UpFrame = s_Frame + 1; s_Down.Clear(); }
			s_Frame = Time.frameCount + 1;
			s_Down.Add(key);
		}
		public static bool GetKeyDown(KeyCode key) { return s_Frame == Time.frameCount && s_Down.Contains(key); }
		public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Frame + 1 == Time.frameCount && s_Down.Contains(key) || s_UpFrame == Time.frameCount && s_Up.Contains(key); }
		/// <summary>Where the pointer is: no device moves it (the Player delivers drags as deltas).</summary>
		public static Vector3 mousePosition;
		internal static void Reset() { s_Down.Clear(); s_Up.Clear(); s_Frame = -1; s_UpFrame = -1; }
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}
	public class BoxCollider : Collider
	{
		public bool isTrigger;
		public Vector3 size = Vector3.one;
	}
}

namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random s_Random = new System.Random();
		/// <summary>An int from min (included) to max (excluded).</summary>
		public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }
		/// <summary>A float from min to max, both included.</summary>
		public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }
		/// <summary>A float from 0 to 1.</summary>
		public static float value { get { return (float)s_Random.NextDouble(); } }
	}
}
