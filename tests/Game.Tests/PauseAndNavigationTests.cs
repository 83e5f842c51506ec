/*
 * Checks pausing and leaving a game. The pause button, escape and focus loss each open the pause
 * popup, which stops shots and board movement, and the buttons on the pause and win popups load
 * the expected scene with the expected level.
 */
using UnityEngine;
using Xunit;

public class PauseAndNavigationTests : Play
{
	[Fact]
	public void PauseButtonEscapeAndFocusLossPauseAndPauseBlocksPlay()
	{
		Start("GameScene", "ENDLESS_MODE");
		PlayOpen();
		Do("click Pause");
		Assert.True(Shown("PausePopup"));
		float y = Game._board.transform.position.y;
		Do("tap 0 3", "wait 1");
		Assert.Empty(Game._flyingBubble);
		Assert.Equal(y, Game._board.transform.position.y);
		Do("click Resume");
		Assert.False(Game.GamePaused);
		Do("key escape");
		Assert.True(Game.GamePaused);
		// Escape toggles, so a second press closes the popup again.
		Do("key escape");
		Assert.False(Shown("PausePopup"));
		Do("focus off");
		Assert.True(Shown("PausePopup"));
	}

	[Theory]
	[InlineData("PauseRestart", "ENDLESS_MODE", "GameScene", 1)]
	[InlineData("PauseHome", "ENDLESS_MODE", "HomeScene", 6)]
	[InlineData("PauseHome", "CLASSIC_MODE", "SelectLevel", 6)]
	public void PausePopupRestartsOrGoesHome(string button, string mode, string scene, int level)
	{
		// In endless mode, Restart comes back at level 1; Home keeps level 6 and leads home in
		// endless mode or to the level list in classic mode.
		Start("GameScene", mode, 6);
		PlayOpen();
		Do("click Pause", "click " + button, "wait 0.1");
		Assert.Equal(scene, EngineHost.ActiveScene);
		Assert.Equal(level, GlobalData.currentLevel);
	}

	[Theory]
	[InlineData("WinHome", "HomeScene")]
	[InlineData("WinLevels", "SelectLevel")]
	public void WinPopupLeadsHomeOrToTheLevels(string button, string scene)
	{
		Start("GameScene", "ENDLESS_MODE");
		PlayOpen();
		GameManager.currentInstance.CurrentScore = GameManager.SCORE_EACH_LEVEL;
		Do("wait 2", "click " + button, "wait 0.1");
		Assert.Equal(scene, EngineHost.ActiveScene);
	}
}
