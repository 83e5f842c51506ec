using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts scenes with the player's own scene code and drives them through its commands.</summary>
public abstract class Play
{
	protected readonly List<string> Said = new List<string>();

	protected void Start(string scene, string mode = null, int level = 1, params (string key, int value)[] prefs)
	{
		GlobalData.VideoCount = GlobalData.LoseCount = GlobalData.RateCount = 0;
		VGAdsController.isFirstTime = true;
		CreateButton.StartPointIndex = -1;
		GameplayController.timeCount = 0;
		AudioController.SetGlobalVolume(1f);
		EngineHost.Output = Said.Add;
		Program.Start(scene, mode, level, 7, null, false);
		if (prefs.Length > 0)
		{
			foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
			EngineHost.LoadScene(scene);
		}
		Said.Clear();
	}

	protected static void Do(params string[] commands)
	{
		foreach (var c in commands) Program.Execute(c);
	}

	protected static GameplayController Game => GameplayController.Instance;
	protected static GameSceneController Scene => GameSceneController.instance;
	protected static List<Bubble> Board => Game._board.getBubbleList();
	protected static Bubble Loaded => (Bubble)typeof(GameplayController).GetField("_loadedBubble", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
	protected static Bubble Waiting => (Bubble)typeof(GameplayController).GetField("_waitingBubble", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);

	/// <summary>Runs the endless or classic intro until the first bubble is loaded and play is open.</summary>
	protected static void PlayOpen()
	{
		for (int i = 0; i < 40 && !(Game._canPower && Loaded != null); i++) Do("wait 0.5");
		Assert.NotNull(Loaded);
	}

	/// <summary>Runs frames until the condition holds (at most max seconds).</summary>
	protected static void Until(Func<bool> condition, float max = 20)
	{
		for (float t = 0; t < max && !condition(); t += 0.1f) Do("wait 0.1");
		Assert.True(condition());
	}

	protected static Bubble Cell(int x, int y) => Board.FirstOrDefault(b => b._positionX == x && b._positionY == y);

	/// <summary>Test setup: takes bubbles off the board (those keep rejects) and recolours the rest.</summary>
	protected static void Carve(System.Func<Bubble, bool> keep, System.Func<Bubble, int> colour)
	{
		foreach (var b in Board.ToList())
		{
			if (keep(b))
			{
				b.SetBubbleColor(colour(b));
				continue;
			}
			Game._board.RemoveBubble(b);
			b.DisconnectBubble(false);
			Object.Destroy(b.gameObject);
		}
	}

	/// <summary>Aims at a world point and shoots (a tap in the aim area).</summary>
	protected static void ShootAt(Vector3 p) => Do(FormattableString.Invariant($"tap {p.x} {p.y}"));

	protected static GameObject Find(string name) => EngineHost.SceneObjects.FirstOrDefault(g => g.name == name);
	protected static bool Shown(string name) => Find(name)?.activeInHierarchy == true;
	protected static string TextOf(string name) => Find(name)?.GetComponent<UnityEngine.UI.Text>()?.text;
	/// <summary>Whether a sound was played (at least times times) since the scene started.</summary>
	protected bool Heard(string sound, int times = 1) => Said.Count(s => s.StartsWith("sound: " + sound + " ")) >= times;

	protected static void NoErrors() => Assert.Empty(EngineHost.Errors);
}
