/*
 * Drives an endless-mode loss and the branches that follow it. LoseWith sets a score and calls
 * Lose, and each test takes one path: the 2000-coin continue, the not-enough-coins path, a rating
 * prompt, a cached video ad offered before the coin continue, or the invite popup.
 */
using UnityEngine;
using Xunit;

public class EndlessLoseTests : Play
{
	void LoseWith(int money)
	{
		Start("GameScene", "ENDLESS_MODE", 1, ("Money", money));
		PlayOpen();
		// 1234 is checked later as the stored endless best score once the lose flow finishes.
		GameManager.currentInstance.CurrentScore = 1234;
		Game.Lose();
		Do("wait 1.5");
	}

	[Fact]
	public void PlayOnFor2000CoinsMovesTheBoardBackAndResumes()
	{
		LoseWith(2500);
		float y = Game._board.transform.position.y;
		Do("click PlayOnCoins");
		// 2500 less the 2000 the continue costs.
		Assert.Equal(500, PlayerPrefs.GetInt("Money"));
		Assert.False(Shown("PlayOnPopup"));
		Do("wait 4.5");
		Assert.False(Game.GameEnded);
		// The continue lifts the board by more than two units.
		Assert.True(Game._board.transform.position.y > y + 2);
	}

	[Fact]
	public void PlayOnWithoutEnoughCoinsShowsNotEnoughThenTheLoseFlow()
	{
		LoseWith(1000);
		Do("click PlayOnCoins", "wait 1");
		Assert.True(Shown("NotEnough"));
		Assert.Equal(1000, PlayerPrefs.GetInt("Money"));
		Do("click NotEnoughClose", "wait 1.5");
		Assert.True(Shown("LosePopup"));
		Assert.Contains("ad: interstitial shown", Said);
		Assert.Equal(1234, PlayerPrefs.GetInt("ENDLESS_MODE"));
	}

	[Fact]
	public void EverySecondLossWhileUnratedAsksForARating()
	{
		LoseWith(0);
		// One loss is already counted, so this one is the second.
		GlobalData.LoseCount = 1;
		Do("click PlayOnClose", "wait 1.5");
		Assert.True(Shown("RatePopup"));
		Assert.False(Shown("LosePopup"));
		Do("click NotNow", "wait 1");
		Assert.True(Shown("LosePopup"));
		Assert.False(Shown("RatePopup"));
	}

	void LoseWithAnAdCached()
	{
		Start("GameScene", "ENDLESS_MODE", 1, ("Money", 300));
		PlayOpen();
		// An available ad makes Lose show the video offer in place of the coin continue.
		Vungle.SetAdvertAvailable(true);
		Game.Lose();
		Do("wait 2");
		Assert.True(Shown("VideoPopup"));
		Assert.False(Shown("PlayOnPopup"));
	}

	[Fact]
	public void CachedAdOffersAVideoFirstThatContinuesTheGameWithoutCoins()
	{
		LoseWithAnAdCached();
		float y = Game._board.transform.position.y;
		Do("click WatchVideoAd", "wait 4.5");
		Assert.True(Game._board.transform.position.y > y + 2);
		Do("wait 3");
		Assert.False(Shown("VideoPopup") || Shown("PlayOnPopup") || Shown("LosePopup"));
		Assert.False(Game.GameEnded);
		Assert.Equal(300, PlayerPrefs.GetInt("Money"));
	}

	[Fact]
	public void UnwatchedVideoOfferRunsOutIntoTheLoseFlow()
	{
		LoseWithAnAdCached();
		// Fourteen seconds without a click lets the offer run out.
		Do("wait 14");
		Assert.False(Shown("VideoPopup"));
		Assert.True(Shown("LosePopup"));
	}

	[Fact]
	public void InviteFriendShowsAndHides()
	{
		LoseWith(0);
		Do("click PlayOnClose", "wait 1.5", "click Invite", "wait 1");
		Assert.True(Shown("InvitePopup"));
		Assert.False(Shown("LosePopup"));
		Do("click InviteClose", "wait 1");
		Assert.True(Shown("LosePopup"));
	}
}
