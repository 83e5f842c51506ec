/*
 * Walks the classic tutorial hints for levels one to five, each started with one of every booster.
 * Each test waits for a hint, checks that controls outside it are refused, then does what the hint
 * asks and checks that the hint closes and Help stops helping.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : Play
{
	static Help Help => Help.HelpGame;

	void Level(int level)
	{
		Start("GameScene", "CLASSIC_MODE", level, ("NumberRainbow", 1), ("NumberExtend", 1), ("NumberPencil", 1), ("NumberBomb", 1));
		Do("wait 1", "click Skip");
	}

	void Refused(string button)
	{
		// Clears the log first, because a click that plays no sound counts as refused.
		Said.Clear();
		Do("click " + button);
		Assert.DoesNotContain(Said, s => s.StartsWith("sound"));
	}

	[Fact]
	public void LevelOneShowsTheShootHintThenRuleOneAndRuleTwo()
	{
		Level(1);
		Until(() => Shown("HelpShootContent"));
		Assert.True(Help.isHelping);
		Do("tap 0 3", "wait 0.1");
		Assert.Single(Game._flyingBubble);
		Until(() => Shown("HelpRule"));
		// A tap right away leaves the rule shown; only a tap after a one-second wait closes it.
		Do("tap 0 3");
		Assert.True(Shown("HelpRule"));
		Do("wait 1", "tap 0 3", "wait 1");
		Assert.False(Shown("HelpRule"));
		Do("tap 0 3");
		Until(() => Shown("HelpRule2"));
		// During rule two the animal bubble sits at z −8.
		Assert.Equal(-8f, Board.First(b => b.ID == 50).transform.position.z);
		Do("wait 1", "tap 0 3", "wait 1");
		Assert.False(Shown("HelpRule2"));
		Assert.False(Help.isHelping);
		Do("tap 0 3", "wait 0.1");
		Assert.Single(Game._flyingBubble);
	}

	[Fact]
	public void LevelTwoShowsTheSwapHintThenTheShotsWarning()
	{
		Level(2);
		Until(() => Shown("HelpSwapContent"));
		Refused("Pause");
		var loaded = Loaded;
		Do("tap -1.3 -3.6", "wait 0.5");
		Assert.NotSame(loaded, Loaded);
		Until(() => Shown("HelpWarningContent"));
		Assert.True(Shown("Trans"));
		Do("tap 0 3", "wait 1");
		Assert.False(Shown("HelpWarning"));
		Assert.False(Help.isHelping);
		Do("click Pause");
		Assert.True(Game.GamePaused);
	}

	[Fact]
	public void LevelThreePointsAtRainbowThenExtend()
	{
		Level(3);
		Until(() => Shown("ArrowItem"));
		Refused("Bomb");
		Do("click Rainbow", "wait 1.3");
		Assert.Equal(60, Loaded.ID);
		Assert.True(Shown("HelpHand"));
		Do("tap 0 3");
		Assert.False(Shown("HelpHand"));
		Until(() => Shown("ArrowItem"));
		Refused("Rainbow");
		Do("click Extend");
		Assert.True(Game._arrowUpgrade);
		// Extend sets both the aim upgrade and Help's twoTime; a tap then finishes the hint.
		Assert.True(Help.twoTime);
		Do("wait 1", "tap 0 3");
		Assert.False(Shown("HelpHand"));
		Assert.False(Help.isHelping);
	}

	[Fact]
	public void LevelFourPointsAtThePencilThenTheBomb()
	{
		Level(4);
		Until(() => Shown("ArrowItem"));
		var target = Board.Where(b => b.ID >= 1 && b.ID <= 6).OrderBy(b => b.transform.position.y).First();
		// Pressing the mouse on the pencil's spot shows the pencil hint before any drag.
		EngineHost.Mouse(new Vector2(1.6f, -3.7f), true);
		Do("wait 0.05");
		Assert.True(Shown("HelpPencil"));
		Do(System.FormattableString.Invariant($"drag 1.6 -3.7 {target.transform.position.x} {target.transform.position.y}"));
		Until(() => Shown("ArrowItem"));
		Assert.False(Shown("HelpPencil"));
		Refused("Rainbow");
		Do("click Bomb", "wait 1.3");
		Assert.Equal(62, Loaded.ID);
		Do("tap 0 3");
		Assert.False(Shown("HelpHand"));
		Assert.False(Help.isHelping);
	}

	[Fact]
	public void LevelFiveStartsWithAFullGaugeAndTheSkillHint()
	{
		Level(5);
		Until(() => Shown("HelpSkillContent"));
		// Level five's gauge starts full, and using the skill empties part of it.
		Assert.Equal(1f, Game.imaSkillOn.fillAmount);
		Refused("Rainbow");
		Do("click Skill", "wait 1");
		Assert.False(Shown("HelpSkill"));
		Assert.False(Help.isHelping);
		Assert.True(Game.imaSkillOn.fillAmount < 1);
	}
}
