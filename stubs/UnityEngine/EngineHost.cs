// The host's side of the engine stand-in: what Unity's player does around the scripts. The player
// (stubs/Player) and the tests use it to build scenes, feed input and run frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FrameStep = 1f / 60f;
		/// <summary>Builds the named scene's objects; called with Awake/OnEnable held back until it returns.</summary>
		public static Action<string> SceneBuilder = _ => { };
		public static string[] SceneNames = { "Loading", "HomeScene", "SelectLevel", "GameScene" };
		public static Action QuitHandler;
		/// <summary>Where stand-in services say what they do (sound, ad, URL, scene load, quit).</summary>
		public static Action<string> Output = Console.WriteLine;
		public static Action<string> ErrorOutput = Console.Error.WriteLine;
		public static readonly List<string> Errors = new List<string>();
		static readonly List<Action> nextFrame = new List<Action>();

		public static void Say(string line) => Output?.Invoke(line);
		internal static int SceneIndex(string name) => Array.IndexOf(SceneNames, name);
		public static string ActiveScene => SceneManagement.SceneManager.active;
		public static IEnumerable<GameObject> SceneObjects => Runtime.sceneObjects.Where(g => !g.destroyed);

		/// <summary>Clears the scene and the engine's state, keeps prefs in memory unless a file is named.</summary>
		public static void Reset(int seed, string prefsFile = null)
		{
			Runtime.LoadScene("");
			Runtime.time = 0;
			Runtime.frame = 0;
			Runtime.pendingScene = null;
			Errors.Clear();
			nextFrame.Clear();
			Input.keysUp.Clear();
			Input.touches.Clear();
			Input.mouseDown = Input.mouseHeld = Input.mouseUp = false;
			Random.InitState(seed);
			PlayerPrefs.Open(prefsFile);
		}

		public static void LoadScene(string name) => Runtime.LoadScene(name);

		/// <summary>Objects made inside build are prefabs: they take no part in the frame loop.</summary>
		public static T Asset<T>(Func<T> build)
		{
			Runtime.creatingAssets++;
			try { return build(); }
			finally { Runtime.creatingAssets--; }
		}

		/// <summary>Runs an action at the start of the next frame (as a plug-in's callback comes back to the app).</summary>
		public static void NextFrame(Action action) => nextFrame.Add(action);

		public static void Frame()
		{
			var due = nextFrame.ToList();
			nextFrame.Clear();
			foreach (var action in due) action();
			Runtime.Frame(FrameStep);
			Input.keysUp.Clear();
			Input.mouseDown = Input.mouseUp = false;
			Input.touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < Input.touches.Count; i++) Input.touches[i] = new Touch { position = Input.touches[i].position, phase = TouchPhase.Stationary };
		}

		public static void Run(float seconds)
		{
			for (int i = 0, n = (int)Math.Round(seconds / FrameStep); i < n; i++) Frame();
		}

		public static void KeyUp(KeyCode key) => Input.keysUp.Add(key);

		/// <summary>Sets the mouse for the next frame at a world point: pressed, held or released.</summary>
		public static void Mouse(Vector2 world, bool pressed)
		{
			var cam = Camera.main;
			Input.mousePosition = cam != null ? cam.WorldToScreenPoint(new Vector3(world.x, world.y, cam.transform.position.z)) : (Vector3)world;
			Input.mouseDown = pressed && !Input.mouseHeld;
			Input.mouseUp = !pressed && Input.mouseHeld;
			Input.mouseHeld = pressed;
		}

		public static void Touch(Vector2 world, TouchPhase phase)
		{
			var cam = Camera.main;
			Input.touches.Clear();
			Input.touches.Add(new Touch { position = cam != null ? (Vector2)cam.WorldToScreenPoint(world) : world, phase = phase });
		}

		public static void Focus(bool focus)
		{
			foreach (var b in Runtime.behaviours.OfType<MonoBehaviour>().ToList())
				if (!b.destroyed && b.isActiveAndEnabled) Runtime.Send(b, "OnApplicationFocus", focus);
		}

		public static IEnumerable<KeyValuePair<string, string>> Prefs => PlayerPrefs.All;
	}
}
