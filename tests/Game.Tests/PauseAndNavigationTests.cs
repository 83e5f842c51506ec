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
		Do("key escape");
		Assert.False(Shown("PausePopup"));
		Do("focus off");
		Assert.True(Shown("PausePopup"));
	}

	[Theory]
	[InlineData("PauseRestart", "GameScene")]
	[InlineData("PauseHome", "HomeScene")]
	public void PausePopupRestartsOrGoesHome(string button, string scene)
	{
		Start("GameScene", "ENDLESS_MODE", 3);
		PlayOpen();
		Do("click Pause", "click " + button, "wait 0.1");
		Assert.Equal(scene, EngineHost.ActiveScene);
		Assert.Equal(scene == "GameScene" ? 1 : 3, GlobalData.currentLevel);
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
