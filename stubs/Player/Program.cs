// The player: stands in for the Unity host program. It builds a scene (Scenes.cs), runs the frame
// loop at a fixed step, feeds mouse and keys from typed commands and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	const string Usage = "usage: Player [--seed N] [--prefs FILE] [--offline] [--ad] SCENE [MODE] [LEVEL]\n"
		+ "commands: wait SECONDS | tap X Y | drag X1 Y1 X2 Y2 | key escape | click NAME [N] | focus on|off | show | prefs | quit";

	static bool quit;

	public static int Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		int seed = Environment.TickCount;
		string prefs = "player.prefs";
		bool offline = false, ad = false;
		var rest = new List<string>();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--seed" && i + 1 < args.Length) seed = int.Parse(args[++i]);
			else if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
			else if (args[i] == "--offline") offline = true;
			else if (args[i] == "--ad") ad = true;
			else rest.Add(args[i]);
		}
		if (rest.Count == 0 || Array.IndexOf(EngineHost.SceneNames, rest[0]) < 1)
		{
			Console.Error.WriteLine(Usage);
			return 2;
		}
		Start(rest[0], rest.Count > 1 ? rest[1] : null, rest.Count > 2 ? int.Parse(rest[2]) : 1, seed, prefs, offline, ad);
		bool echo = Console.IsInputRedirected;
		string line;
		while (!quit && (line = Console.ReadLine()) != null)
		{
			if (echo && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
			Execute(line);
		}
		return 0;
	}

	/// <summary>Starts a scene as the app would: mode and level as the menus would have set them.</summary>
	public static void Start(string scene, string mode, int level, int seed, string prefsFile, bool offline, bool ad = false)
	{
		Scenes.Install();
		EngineHost.QuitHandler = () => quit = true;
		EngineHost.Reset(seed, prefsFile);
		Vungle.SetAdvertAvailable(ad);
		Application.internetReachability = offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
		if (mode != null) GlobalData.gameMode = (GlobalData.GameMode)Enum.Parse(typeof(GlobalData.GameMode), mode);
		GlobalData.currentLevel = level;
		quit = false;
		EngineHost.LoadScene(scene);
	}

	/// <summary>Runs one typed command; returns what it printed of its own (show, prefs, refusals).</summary>
	public static void Execute(string line)
	{
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
		try
		{
			switch (w[0])
			{
				case "wait": EngineHost.Run(F(1)); break;
				case "tap": Press(new Vector2(F(1), F(2)), new Vector2(F(1), F(2)), 0); break;
				case "drag": Press(new Vector2(F(1), F(2)), new Vector2(F(3), F(4)), 10); break;
				case "key" when w.Length > 1 && w[1] == "escape": EngineHost.KeyUp(KeyCode.Escape); EngineHost.Frame(); break;
				case "click": Click(w[1], w.Length > 2 ? int.Parse(w[2]) : 1); break;
				case "focus": EngineHost.Focus(w[1] == "on"); EngineHost.Frame(); break;
				case "show": Console.Write(Show()); break;
				case "prefs": foreach (var p in EngineHost.Prefs) Console.WriteLine($"{p.Key} = {p.Value}"); break;
				case "quit": quit = true; break;
				default: Console.WriteLine("? " + Usage); break;
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
		{
			Console.WriteLine("? " + Usage);
		}
	}

	/// <summary>Presses at a world point, moves in steps (one a frame) and releases at the end point.</summary>
	static void Press(Vector2 from, Vector2 to, int steps)
	{
		EngineHost.Mouse(from, true);
		EngineHost.Frame();
		for (int i = 1; i <= steps; i++)
		{
			EngineHost.Mouse(from + (to - from) * (i / (float)steps), true);
			EngineHost.Frame();
		}
		EngineHost.Mouse(to, false);
		EngineHost.Frame();
	}

	/// <summary>Why a button takes no click, or null when it does: it must be active, interactable
	/// and under no CanvasGroup that blocks raycasts.</summary>
	static string Refusal(Button b)
	{
		if (!b.gameObject.activeInHierarchy) return "not shown";
		if (!b.interactable) return "not interactable";
		for (var t = b.transform; t != null; t = t.parent)
		{
			var group = t.GetComponent<CanvasGroup>();
			if (group != null && !group.blocksRaycasts) return "blocked";
		}
		return null;
	}

	static IEnumerable<Button> Buttons() => EngineHost.SceneObjects.Select(g => g.GetComponent<Button>()).Where(b => b != null);

	static void Click(string name, int nth)
	{
		var matches = Buttons().Where(b => b.name == name).ToList();
		var open = matches.Where(b => Refusal(b) == null).ToList();
		if (open.Count < nth)
		{
			Console.WriteLine(matches.Count == 0 ? $"no button {name}" : $"{name}: {Refusal(matches[0]) ?? "no such one"}");
			return;
		}
		open[nth - 1].onClick.Invoke();
		EngineHost.Frame();
	}

	/// <summary>What the screen shows: scene, open panels, texts, buttons that take a click, the
	/// board as rows of IDs (top row first; shifted rows indented) and the shooter's bubbles.</summary>
	public static string Show()
	{
		var s = new StringBuilder();
		s.AppendLine($"== {EngineHost.ActiveScene} at {Time.time:F2} s ==");
		s.AppendLine("panels: " + string.Join(", ", Scenes.Panels.Where(p => p != null && p.activeInHierarchy).Select(p => p.name)));
		var live = EngineHost.SceneObjects.Where(g => g.activeInHierarchy).ToList();
		var texts = live.Select(g => (g.name, text: g.GetComponent<Text>()?.text ?? g.GetComponent<TextMesh>()?.text)).Where(t => !string.IsNullOrEmpty(t.text));
		s.AppendLine("texts: " + string.Join(" | ", texts.Select(t => $"{t.name} \"{t.text}\"")));
		s.AppendLine("buttons: " + string.Join(", ", Buttons().Where(b => Refusal(b) == null).Select(b => b.name)));
		var gameplay = GameplayController.Instance;
		if (gameplay != null && gameplay._board != null)
		{
			var board = gameplay._board;
			s.AppendLine($"board (x from {board.transform.GetChild(0).position.x:F3} by {Bubble.BUBBLE_RADIUS}, row pitch {Bubble.BUBBLE_RADIUS + board.ReduceY():F3}):");
			foreach (var row in board.getBubbleList().Where(b => b != null).GroupBy(b => b._positionY).OrderByDescending(g => g.Key))
			{
				float y = row.First().transform.position.y;
				bool flush = (row.Key % 2 == 0) == board.getMapData().isStartWithLeft;
				var cells = Enumerable.Range(0, 10).Select(x => row.FirstOrDefault(b => b._positionX == x)?.ID.ToString() ?? ".");
				s.AppendLine($"  row {row.Key,3} y {y,6:F2} |{(flush ? "" : "  ")}{string.Concat(cells.Select(c => c.PadLeft(4)))}");
			}
			string Id(string field) => (typeof(GameplayController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gameplay) as Bubble)?.ID.ToString() ?? "none";
			s.AppendLine($"loaded {Id("_loadedBubble")}, waiting {Id("_waitingBubble")}, flying {gameplay._flyingBubble.Count}");
		}
		return s.ToString();
	}
}
