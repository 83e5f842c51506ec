/*
 * Covers classic mode from the level list to the end of a level. The list tests seed prefs that
 * unlock levels and set stars and coins, then check the buttons and the move into the game scene.
 * The game tests load a level from its map data, then force a win by raising the dragon count to
 * the target, or a loss by draining the remaining shots, and follow the popups that come after.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelListTests : Play
{
	[Fact]
	public void OneButtonPerLevelOpenOnceUnlockedWithStarsAndClickStartsIt()
	{
		// Level 2 is unlocked and level 1 has two stars; level 3 is neither, so clicking it must
		// leave this scene in place.
		Start("SelectLevel", null, 1, ("CLASSIC_MODELevel-2", 1), ("CLASSIC_MODEStar-1", 2), ("Money", 1234));
		Do("wait 0.1");
		Assert.Equal(6, EngineHost.SceneObjects.Count(g => g.name.StartsWith("Level") && g.GetComponent<UnityEngine.UI.Button>() != null));
		Assert.Equal("1,234", TextOf("Coins"));
		var level1 = Find("Level1").transform;
		Assert.Equal(new[] { true, true, false }, new[] { 2, 3, 4 }.Select(i => level1.GetChild(i).gameObject.activeSelf));
		Assert.True(Find("Level3").transform.GetChild(1).gameObject.activeSelf);
		Do("click Level3");
		Assert.Equal("SelectLevel", EngineHost.ActiveScene);
		Do("click Level2", "wait 0.1");
		Assert.Equal("GameScene", EngineHost.ActiveScene);
		Assert.Equal(GlobalData.GameMode.CLASSIC_MODE, GlobalData.gameMode);
		Assert.Equal(2, GlobalData.currentLevel);
	}

	[Fact]
	public void GetFreeCoinsOpensOverTheListAndClosesBack()
	{
		Start("SelectLevel");
		Do("wait 0.1", "click GetFreeCoinsButton");
		Assert.True(Shown("ColPop"));
		Assert.True(Shown("GetFreeCoins"));
		Do("click GetFreeClose", "wait 1");
		Assert.False(Shown("ColPop"));
		Assert.False(Shown("ShopPanel"));
		Do("click ShopButton");
		Assert.True(Shown("Shop"));
	}
}

public class ClassicTests : Play
{
	/// <summary>
	/// Starts a classic level with the given prefs and runs its intro until a bubble is loaded.
	/// </summary>
	void Level(int level, params (string, int)[] prefs)
	{
		Start("GameScene", "CLASSIC_MODE", level, prefs);
		PlayOpen();
	}

	[Fact]
	public void LevelComesFromTheDataWithItsMovesAndDragons()
	{
		Start("GameScene", "CLASSIC_MODE", 6);
		Do("wait 1", "click Skip", "wait 0.1");
		Assert.Equal(GameplayController.botLimit, Board.Min(b => b.transform.position.y), 3);
		// The map list is zero-based, so level 6 is index 5, and a zero ID in a row is an empty
		// cell.
		var data = new MapData().LoadClassicMapData()[5];
		Assert.Equal(data.Sum(r => r.Count(id => id != 0)), Board.Count);
		Assert.Equal(data[0][0], Cell(0, 0).ID);
		// Data row 5 lands on board row -5, because classic rows count down from 0.
		Assert.Equal(data[5][9], Cell(9, -5).ID);
		Assert.Equal(4, GameManager.currentInstance.DragonTarget);
		PlayOpen();
		Assert.Contains(Board, b => !b.gameObject.activeSelf && b.transform.position.y > GameplayController.topWall);
		Assert.Equal("0/4", Game.txtTarget.text);
		Assert.Equal("55", Game.txtBubble.text);
		// The board spans one row height fewer than its data rows, and each row height is
		// BUBBLE_RADIUS plus ReduceY.
		Assert.Equal(Board.Max(b => b.transform.position.y) - (data.Count - 1) * (Bubble.BUBBLE_RADIUS + Game._board.ReduceY()), Board.Min(b => b.transform.position.y), 3);
	}

	[Fact]
	public void RescuingEveryDragonWinsStarsCoinsBestScoreAndTheNextLevel()
	{
		Level(6, ("Money", 100));
		// What is left on a won board drops, 120 points a bubble: 130 bubbles give 15600, two stars.
		Carve(b => b._positionY <= -13, b => b.ID);
		// One dragon short of the target must not end the game; the next increment must.
		GameManager.currentInstance.CurrentDragon = GameManager.currentInstance.DragonTarget - 1;
		Do("wait 0.5");
		Assert.False(Game.GameEnded);
		GameManager.currentInstance.CurrentDragon++;
		Do("wait 1");
		Assert.True(Game.GameEnded);
		// Polls for up to 40 seconds, because the leftover bubbles drop before the popup shows.
		for (int i = 0; i < 80 && !Shown("WinPopup"); i++) Do("wait 0.5");
		Do("wait 2");
		Assert.Empty(Board);
		Assert.True(Heard("exchange", 30));
		Assert.True(Shown("Star2"));
		Assert.False(Shown("Star3"));
		Assert.Equal(170, PlayerPrefs.GetInt("Money"));
		Assert.Equal("170", TextOf("WinCoins"));
		Assert.Equal(2, PlayerPrefs.GetInt("CLASSIC_MODEStar-6"));
		Assert.Equal(15600, PlayerPrefs.GetInt("CLASSIC_MODEHighScore-6"));
		Assert.Equal(1, PlayerPrefs.GetInt("CLASSIC_MODELevel-7"));
		Do("click Next", "wait 0.1");
		Assert.Equal("SelectLevel", EngineHost.ActiveScene);
	}

	void ShootAll()
	{
		// Shoots straight up at most ten times and stops as soon as ChanceToWin turns false.
		for (int i = 0; i < 10 && Game.ChanceToWin(); i++) Do("tap 0 3", "wait 1");
	}

	[Fact]
	public void NoShotLeftLosesAndAStoredContinueGivesNineMore()
	{
		Level(6, ("NumberPlayOn", 1));
		GameManager.currentInstance.RemainBubbleShoot = 1;
		ShootAll();
		Do("wait 2");
		Assert.True(Game.GameEnded);
		Assert.True(Shown("PlayOn"));
		// The stored continue is used at once: nine shots, and the pref drops to 0.
		Do("click PlayOn", "wait 0.5");
		Assert.False(Game.GameEnded);
		Assert.Equal("9", Game.txtBubble.text);
		Assert.Equal(0, PlayerPrefs.GetInt("NumberPlayOn"));
	}

	[Fact]
	public void PlayOnWithNoContinueOpensTheSupportShopWhichClosesToTheLoseFlow()
	{
		Level(6);
		// With no shots and no stored continue, PlayOn opens the support shop instead of
		// continuing.
		GameManager.currentInstance.RemainBubbleShoot = 0;
		ShootAll();
		Do("wait 2", "click PlayOn");
		Assert.True(Shown("SupportShop"));
		Assert.True(Game.GameEnded);
		Do("click SupportShopClose", "wait 1.5");
		Assert.False(Shown("SupportShop"));
		Assert.True(Shown("LosePopup"));
		Do("click LoseRestart", "wait 0.1");
		Assert.Equal(6, GlobalData.currentLevel);
		Assert.Equal("GameScene", EngineHost.ActiveScene);
	}
}
