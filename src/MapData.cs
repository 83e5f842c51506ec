using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A board's layout data. Endless rows are random, so their only data is the row alignment.
/// Classic levels come from Resources/ClassicLevels: per level its moves and its rows from the top.
/// </summary>
public class MapData
{
	/// <summary>Whether row 0 sits flush left (rows of the other parity are shifted half a bubble).</summary>
	public bool isStartWithLeft;
	/// <summary>Moves by level number; index 0 is unused.</summary>
	public int[] moveData = new int[0];

	public void LoadEndlessMapData()
	{
		this.isStartWithLeft = true;
	}

	/// <summary>
	/// Reads every classic level; returns their rows (levels[0] is level 1) and fills moveData.
	/// A level starts with a line "level N moves M", then one line a row, ten IDs, 0 for empty.
	/// </summary>
	public List<List<int[]>> LoadClassicMapData()
	{
		List<List<int[]>> levels = new List<List<int[]>>();
		List<int> moves = new List<int> { 0 };
		TextAsset data = Resources.Load<TextAsset>("ClassicLevels");
		foreach (string raw in data.text.Split('\n'))
		{
			string[] cells = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (cells.Length == 0 || cells[0].StartsWith("#"))
			{
				continue;
			}
			if (cells[0] == "level")
			{
				levels.Add(new List<int[]>());
				moves.Add(int.Parse(cells[3]));
				continue;
			}
			levels[levels.Count - 1].Add(Array.ConvertAll(cells, int.Parse));
		}
		this.isStartWithLeft = true;
		this.moveData = moves.ToArray();
		return levels;
	}
}
