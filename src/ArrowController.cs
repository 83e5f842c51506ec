using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The aim guide: dots along the path a shot would take at the arrow's angle, bouncing off the
/// side walls, up to the first bubble met. The extend power lengthens it.
/// </summary>
public class ArrowController : MonoBehaviour
{
	const float DOT_SPACING = 0.35f;

	public GameObject DotPrefab;
	/// <summary>Parent of the dots; hidden while the player is not aiming.</summary>
	public GameObject Highlight;
	public int DotCount = 10;
	public int UpgradeDotCount = 25;
	/// <summary>Dot looks: one per colour slot as BubblePrefabManager rotates them, then the specials' one.</summary>
	public Sprite[] DotColors;

	readonly List<GameObject> dots = new List<GameObject>();

	public void CreateDots()
	{
		while (this.dots.Count < this.UpgradeDotCount)
		{
			GameObject dot = Instantiate(this.DotPrefab);
			dot.transform.SetParent(this.Highlight.transform, false);
			dot.SetActive(false);
			this.dots.Add(dot);
		}
	}

	public void UpdateArrow(bool upgrade)
	{
		float angle = this.transform.eulerAngles.z * Mathf.Deg2Rad;
		Vector2 step = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * DOT_SPACING;
		Vector3 p = this.transform.position;
		float left = GameplayController.leftWall + Bubble.BUBBLE_RADIUS / 2;
		float right = GameplayController.rightWall - Bubble.BUBBLE_RADIUS / 2;
		int count = upgrade ? this.UpgradeDotCount : this.DotCount;
		bool met = false;
		for (int i = 0; i < this.dots.Count; i++)
		{
			if (!met && i < count)
			{
				p += (Vector3)step;
				if (p.x < left || p.x > right)
				{
					p.x = p.x < left ? 2 * left - p.x : 2 * right - p.x;
					step.x = -step.x;
				}
				met = GameplayController.Instance._board.MeetAnyBubble(p);
			}
			this.dots[i].transform.position = p;
			this.dots[i].SetActive(!met && i < count);
		}
	}

	public void UpdateDotColor(int id)
	{
		Sprite look = this.DotColors[id >= (int)BUBBLE_TYPE.BLUE && id <= (int)BUBBLE_TYPE.GREEN ? (id + BubblePrefabManager._instance.colorWarp) % 6 : 6];
		foreach (GameObject dot in this.dots)
		{
			dot.GetComponent<SpriteRenderer>().sprite = look;
		}
	}

	public void SetHighlightVisible(bool visible)
	{
		this.Highlight.SetActive(visible);
	}
}
