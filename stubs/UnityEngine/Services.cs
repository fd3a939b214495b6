// Stand-in for the Unity engine's services (UnityEngine: Time, Screen, PlayerPrefs, Resources,
// Application, Debug, Handheld). PlayerPrefs are kept in a file that the host names; Resources serve
// what the host registered, and blank art for any other art path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return Engine.FrameTime; } }
		public static float time { get { return (float)Engine.time; } }
		public static float timeSinceLevelLoad { get { return (float)(Engine.time - Engine.levelLoadTime); } }
	}

	public static class Screen
	{
		public static int width = 1536;
		public static int height = 2048;
		public static float dpi = 264f;
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string[]> values = new Dictionary<string, string[]>();
		static string path;
		static bool dirty;

		/// <summary>The file the prefs live in; setting it loads what the file holds (none: empty).</summary>
		public static string FilePath
		{
			get { return path; }
			set
			{
				path = value;
				values.Clear();
				if (path != null && File.Exists(path) && new FileInfo(path).Length > 0)
					foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path)))
						values[pair.Key] = pair.Value;
			}
		}

		public static IEnumerable<KeyValuePair<string, string>> All
		{
			get
			{
				List<string> keys = new List<string>(values.Keys);
				keys.Sort(StringComparer.Ordinal);
				foreach (string k in keys) yield return new KeyValuePair<string, string>(k, values[k][1]);
			}
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { dirty |= values.Remove(key); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string[] v;
			return values.TryGetValue(key, out v) && v[0] == "int" ? int.Parse(v[1]) : defaultValue;
		}
		public static string GetString(string key)
		{
			string[] v;
			return values.TryGetValue(key, out v) && v[0] == "string" ? v[1] : "";
		}
		public static void SetInt(string key, int value) { Set(key, "int", value.ToString()); }
		public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }
		static void Set(string key, string type, string value) { values[key] = new[] { type, value }; dirty = true; }

		public static void Save() { dirty = true; Flush(); }
		internal static void Flush()
		{
			if (!dirty || path == null) return;
			dirty = false;
			File.WriteAllText(path, JsonSerializer.Serialize(values));
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		/// <summary>For the host's scene setups: what Resources.Load serves under a path.</summary>
		public static void Register(string path, Object asset) { registry[path] = asset; }

		public static Object Load(string path) { Object o; return registry.TryGetValue(path, out o) ? o : null; }

		// Art that was not registered is a blank placeholder named after its path; a GameObject or a
		// component gives null.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = Load(path);
			if (o != null && systemTypeInstance.IsInstanceOfType(o)) return o;
			if (typeof(GameObject).IsAssignableFrom(systemTypeInstance) || typeof(Component).IsAssignableFrom(systemTypeInstance)) return null;
			o = (Object)Activator.CreateInstance(systemTypeInstance, true);
			o.name = path;
			return o;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public static class Application
	{
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		public static void OpenURL(string url)
		{
			Engine.Output("url " + url);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Output("log " + message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	public static class Handheld
	{
		public static bool activityIndicator;
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { activityIndicator = true; }
		public static void StopActivityIndicator() { activityIndicator = false; }
	}
}
