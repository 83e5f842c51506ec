/*
 * Exercises the four boosters and the skill gauge in endless mode. Stocked starts with 3000 coins
 * and the same count of each booster. Tests then click a booster or the skill and check the loaded
 * bubble's ID, the stock in prefs, the shop opening when a booster has run out, the aim guide's
 * length, and what the skill removes from the board.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PowerTests : Play
{
	void Stocked(int each)
	{
		Start("GameScene", "ENDLESS_MODE", 1, ("Money", 3000), ("NumberRainbow", each), ("NumberExtend", each), ("NumberPencil", each), ("NumberBomb", each));
		PlayOpen();
	}

	[Fact]
	public void RainbowAndBombTurnTheLoadedBubbleAndSpendOne()
	{
		Stocked(1);
		// Rainbow turns the loaded ID to 60 once its 1.3-second animation ends, and it spends the
		// single stock.
		Do("click Rainbow", "wait 1.3");
		Assert.Equal(60, Loaded.ID);
		Assert.Equal(0, PlayerPrefs.GetInt("NumberRainbow"));
		Assert.True(Shown("RainbowPlus"));
		// Swapped back to waiting while a shot clears bubbles, the rainbow is kept, not rerolled.
		Do("tap -1.3 -3.6", "wait 0.5");
		// After the swap, Loaded is the former waiting bubble. Row 0 takes its ID and the rest
		// take the next one, so the shot clears row 0.
		Carve(b => true, b => b._positionY == 0 ? Loaded.ID : Loaded.ID % 6 + 1);
		ShootAt(Cell(4, 0).transform.position);
		Do("wait 0.1", "tap -1.3 -3.6", "wait 2.5");
		Assert.True(Heard("break"));
		Assert.Equal(60, Waiting.ID);
		Do("click Bomb", "wait 1.3");
		Assert.Equal(62, Loaded.ID);
		Assert.Equal(0, SupportBubbleController.supportButton.NumberBomb);
	}

	[Fact]
	public void PowerWithNoneLeftPausesAndOpensTheShop()
	{
		Stocked(0);
		Do("click Extend", "wait 0.5");
		Assert.True(Game.GamePaused);
		Assert.True(Shown("Shop"));
		Do("click BuyExtend", "wait 1");
		Assert.Equal("1", TextOf("ExtendCount"));
		Assert.Equal(1, SupportBubbleController.supportButton.NumberExtend);
		// 3000 less the 1000 that Extend costs.
		Assert.Equal("2000", TextOf("Coins"));
		Do("click ShopClose", "wait 1");
		Assert.False(Game.GamePaused);
		Assert.False(Shown("ShopPanel"));
	}

	[Fact]
	public void ExtendLengthensTheAimGuide()
	{
		Stocked(1);
		var dots = Game._shootArrow.Highlight.transform;
		// Collects the guide's active dots in child order.
		Transform[] Shown() => Enumerable.Range(0, dots.childCount).Select(dots.GetChild).Where(d => d.gameObject.activeSelf).ToArray();
		void Aim(float x, float y)
		{
			EngineHost.Mouse(new Vector2(x, y), true);
			Do("wait 0.1");
		}
		void Cancel()
		{
			EngineHost.Mouse(new Vector2(2.6f, -3f), false);
			Do("wait 0.1");
		}
		// A sideways aim shows 10 dots before Extend and 25 after, and all of them stay between
		// the walls because the guide turns back.
		Aim(-2.6f, -1.8f);
		Assert.Equal(10, Shown().Length);
		Cancel();
		Do("click Extend", "wait 1");
		Aim(0, 3);
		Assert.InRange(Shown().Length, 1, 24);
		// Aimed straight up, the extended guide ends at the board, so its last dot is below the
		// lowest bubble.
		Assert.True(Shown().Last().position.y < Board.Min(b => b.transform.position.y));
		Cancel();
		Aim(-2.6f, -1.8f);
		var guide = Shown();
		Assert.Equal(25, guide.Length);
		Assert.All(guide, d => Assert.InRange(d.position.x, GameplayController.leftWall, GameplayController.rightWall));
		Assert.True(guide.Last().position.x > guide.Min(d => d.position.x));
		Assert.Equal(0, PlayerPrefs.GetInt("NumberExtend"));
	}

	[Fact]
	public void PencilDraggedOntoABubbleRecoloursItsRow()
	{
		Stocked(1);
		var target = Board.Where(b => b._positionY == 0).OrderBy(b => b._positionX).ElementAt(4);
		// Drags from the pencil button's spot to the fifth bubble of row 0.
		Do(System.FormattableString.Invariant($"drag 1.6 -3.7 {target.transform.position.x} {target.transform.position.y}"), "wait 1.5");
		Assert.All(Board.Where(b => b._positionY == 0), b => Assert.Equal(target.ID, b.ID));
		Assert.Equal(0, PlayerPrefs.GetInt("NumberPencil"));
		Assert.Null(Find("Pencil(Clone)"));
	}

	[Fact]
	public void FullGaugeSkillsClearLowBubblesOrLoadALightBomb()
	{
		Stocked(0);
		Game.imaSkillOn.fillAmount = 1;
		GameManager.currentInstance.Skill = 0;
		Do("click Skill", "wait 2");
		// Skill 0 takes six low bubbles off the 100, leaving 94; a click with an empty gauge
		// changes nothing.
		Assert.Equal(94, Board.Count);
		Assert.Equal(0, Game.imaSkillOn.fillAmount);
		Do("click Skill", "wait 2");
		Assert.Equal(94, Board.Count);
		Game.imaSkillOn.fillAmount = 1;
		GameManager.currentInstance.Skill = 1;
		Do("click Skill", "wait 1.5");
		Assert.Equal(64, Loaded.ID);
		// With only animals in the low rows skill 0 takes none, and the game goes on.
		Carve(b => true, b => b._positionY <= 3 ? 50 : 1);
		int animals = Board.Count(b => b.ID == 50);
		Game.imaSkillOn.fillAmount = 1;
		GameManager.currentInstance.Skill = 0;
		// The click runs on a background thread with a ten-second Join, so a skill that never
		// returns fails the test instead of hanging it.
		var skill = new System.Threading.Thread(() => Do("click Skill")) { IsBackground = true };
		skill.Start();
		Assert.True(skill.Join(10000));
		Do("wait 2");
		Assert.Equal(animals, Board.Count(b => b.ID == 50));
	}

	[Fact]
	public void FingerSkillCollectsDraggedBubblesAndDropsThem()
	{
		Stocked(0);
		Game.imaSkillOn.fillAmount = 1;
		GameManager.currentInstance.Skill = 2;
		Do("click Skill");
		var row = Board.Where(b => b._positionY == 0).OrderBy(b => b._positionX).ToList();
		Vector3 a = row[1].transform.position, z = row[5].transform.position;
		// Dragging across row 0 from index 1 to index 5 collects five bubbles, leaving 95.
		Do(System.FormattableString.Invariant($"drag {a.x} {a.y} {z.x} {z.y}"), "wait 2");
		Assert.Equal(95, Board.Count);
		Assert.False(Shown("Finger"));
	}
}
