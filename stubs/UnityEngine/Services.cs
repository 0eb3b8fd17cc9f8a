// Stand-in for the game engine's scripting API (UnityEngine): Application, Time, Screen, Debug, PlayerPrefs, Input,
// Random, LayerMask. State only; the simulated clock is Engine's.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Application
	{
		internal static string loadedLevelNameValue = "";
		internal static int loadedLevelValue = -1;

		public static string loadedLevelName { get { return loadedLevelNameValue; } }

		// The scene is loaded at the end of the current frame.
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		public static void Quit() { Engine.QuitRequested = true; }

		// The folder named by GAME_DATA, else ./data; created on demand.
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA");
				if (string.IsNullOrEmpty(dir)) dir = "data";
				dir = Path.GetFullPath(dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		// The game's own data folder: the start's output folder, where StreamingAssets are copied.
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.FrameTime * Engine.timeScale; } }
		public static float fixedDeltaTime { get { return Engine.FrameTime; } set { } }
		public static float realtimeSinceStartup { get { return (float)Engine.unscaledTime; } }
	}

	public static class Screen
	{
		static int s_width = 1024;
		static int s_height = 768;

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		public static bool fullScreen { get; set; }
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_width = width;
			s_height = height;
			fullScreen = fullscreen;
		}
	}

	public static class Debug
	{
		static TextWriter Out { get { return Engine.Log ?? Console.Out; } }
		static TextWriter Err { get { return Engine.ErrorLog ?? Console.Error; } }
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Out.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Out.WriteLine(Text(message)); }
		public static void LogError(object message) { Err.WriteLine(Text(message)); }
		public static void LogException(Exception exception) { Err.WriteLine(exception.ToString()); }
	}

	// Kept in PlayerPrefs.json under persistentDataPath; written on every change.
	public static class PlayerPrefs
	{
		static JObject s_prefs;
		static string s_file;

		static JObject Prefs
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (s_prefs == null || file != s_file)
				{
					s_file = file;
					s_prefs = new JObject();
					if (File.Exists(file))
					{
						try { s_prefs = JObject.Parse(File.ReadAllText(file)); }
						catch (JsonException) { s_prefs = new JObject(); }
					}
				}
				return s_prefs;
			}
		}
		internal static void Reload() { s_prefs = null; }

		public static void SetInt(string key, int value) { Prefs[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Prefs[key] = (double)value; Save(); }
		public static void SetString(string key, string value) { Prefs[key] = value ?? ""; Save(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			JToken t = Prefs[key];
			return t != null && t.Type == JTokenType.Integer ? (int)t : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			JToken t = Prefs[key];
			return t != null && t.Type == JTokenType.Float ? (float)t : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			JToken t = Prefs[key];
			return t != null && t.Type == JTokenType.String ? (string)t : defaultValue;
		}
		public static void Save() { File.WriteAllText(s_file ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), Prefs.ToString()); }
	}

	// The input of one frame, set by the start (or a test) before Engine.Step; Engine clears it after the frame.
	public static class Input
	{
		static readonly HashSet<string> s_held = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static readonly HashSet<string> s_down = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static readonly HashSet<string> s_up = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static readonly HashSet<string> s_releaseNext = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static Vector3 s_mouse;

		// A key and the virtual button it drives.
		static readonly Dictionary<string, string> s_alias = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "escape", "Cancel" }, { "Cancel", "escape" }, { "return", "Submit" }, { "Submit", "return" }, { "space", "Jump" }, { "Jump", "space" },
		};

		static string Mouse(int button) { return "mouse " + button; }

		// ---- stand-in API for the start and the tests
		/// <summary>Moves the mouse (screen pixels, origin bottom left).</summary>
		public static void SetMousePosition(Vector3 position) { s_mouse = position; }
		/// <summary>Presses a key or button (e.g. "Cancel", "Space", "escape", "mouse 0") this frame; held until Release.</summary>
		public static void Press(string name)
		{
			foreach (string n in Names(name))
			{
				if (s_held.Add(n)) s_down.Add(n);
				s_releaseNext.Remove(n);
			}
		}
		/// <summary>Releases a key or button this frame.</summary>
		public static void Release(string name)
		{
			foreach (string n in Names(name))
				if (s_held.Remove(n)) s_up.Add(n);
		}
		/// <summary>Held for one frame: down (and held) this frame, up the next frame.</summary>
		public static void Tap(string name)
		{
			Press(name);
			foreach (string n in Names(name)) s_releaseNext.Add(n);
		}
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed) Press(Mouse(button)); else Release(Mouse(button));
		}
		internal static void EndFrame()
		{
			s_down.Clear();
			s_up.Clear();
			foreach (string n in s_releaseNext)
				if (s_held.Remove(n)) s_up.Add(n);
			s_releaseNext.Clear();
		}
		internal static void Clear()
		{
			s_held.Clear(); s_down.Clear(); s_up.Clear(); s_releaseNext.Clear();
			s_mouse = Vector3.zero;
		}
		static IEnumerable<string> Names(string name)
		{
			yield return name;
			string other;
			if (s_alias.TryGetValue(name, out other)) yield return other;
		}

		// ---- the engine's API
		public static Vector3 mousePosition { get { return s_mouse; } }
		public static bool GetMouseButton(int button) { return s_held.Contains(Mouse(button)); }
		public static bool GetMouseButtonDown(int button) { return s_down.Contains(Mouse(button)); }
		public static bool GetMouseButtonUp(int button) { return s_up.Contains(Mouse(button)); }
		public static bool GetButtonUp(string buttonName) { return s_up.Contains(buttonName); }
		public static bool anyKey { get { return s_held.Count > 0; } }
	}

	public static class Random
	{
		static System.Random s_random = new System.Random();

		public static int seed { set { s_random = new System.Random(value); } }
		// Max exclusive for ints, inclusive for floats.
		public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
	}

	public struct LayerMask
	{
		static readonly string[] s_names = new string[32];
		static LayerMask()
		{
			s_names[0] = "Default"; s_names[1] = "TransparentFX"; s_names[2] = "Ignore Raycast"; s_names[4] = "Water"; s_names[5] = "UI";
		}

		int m_Mask;
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }
		public static int NameToLayer(string layerName) { return Array.IndexOf(s_names, layerName); }
	}
}
