// Stand-in for Unity's static services: time, input, screen, logging, application, prefs,
// resources and WWW. Input and time are fed by the host (the player or a test) each frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public enum KeyCode { Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		internal static bool mouseDown, mouseHeld, mouseUp;
		internal static readonly List<Touch> touches = new List<Touch>();

		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
		public static int touchCount => touches.Count;
		public static Touch GetTouch(int index) => touches[index];
	}

	public static class Screen
	{
		public static int width => 720;
		public static int height => 1280;
		public static float dpi => 320;
	}

	public static class Debug
	{
		/// <summary>Unity writes these to the player's log file; this player keeps none.</summary>
		public static void Log(object message) { }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>The build index of the scene now loaded.</summary>
		public static int loadedLevel => EngineHost.SceneIndex(SceneManagement.SceneManager.active);

		/// <summary>The new scene is built at the end of this frame; the old one's objects are destroyed.</summary>
		public static void LoadLevel(string name)
		{
			EngineHost.Say($"scene: loading {name}");
			Runtime.pendingScene = name;
		}

		public static void Quit()
		{
			EngineHost.Say("quit");
			EngineHost.QuitHandler?.Invoke();
		}

		public static void OpenURL(string url) => EngineHost.Say($"url: {url}");
	}

	/// <summary>Kept in the file the host names (so coins and progress last between runs), else in memory.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;

		internal static void Open(string path)
		{
			file = path;
			values.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (var line in File.ReadAllLines(path))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
			}
		}

		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
		public static void SetInt(string key, int value) { values[key] = value.ToString(); Save(); }

		static void Save()
		{
			if (file != null) File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
		}

		internal static IEnumerable<KeyValuePair<string, string>> All => values.OrderBy(p => p.Key, StringComparer.Ordinal);
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		/// <summary>Reads Resources/path.* beside the program, as Unity reads a project's Resources folders.</summary>
		public static T Load<T>(string path) where T : Object
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null || typeof(T) != typeof(TextAsset)) return null;
			return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
		}
	}

	/// <summary>Reads file:// addresses and local paths; there is no network here, so others fail.</summary>
	public class WWW : IDisposable
	{
		public byte[] bytes { get; }
		public string error { get; }

		public WWW(string url)
		{
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			if (!Path.IsPathRooted(path)) path = Path.Combine(AppContext.BaseDirectory, path);
			try
			{
				if (url.Contains("://") && !url.StartsWith("file://")) throw new IOException("no network here");
				bytes = File.ReadAllBytes(path);
			}
			catch (Exception e) { error = $"{url}: {e.Message}"; }
		}

		public void Dispose() { }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		internal static string active = "";
		public static Scene GetActiveScene() => new Scene { name = active };
	}
}
