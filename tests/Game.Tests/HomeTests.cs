/*
 * Tests the home scene. A first start hides the banner and opens the more-games popup with sound
 * muted, and escape closes one popup per press before it quits. The shop and free-coins panels
 * sell boosters and pay coins for rating, for a watched video and for installing listed apps. Side
 * effects are read from Said, the log of engine output lines.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests : Play
{
	[Fact]
	public void FirstStartOpensMoreGamesMutedAndClosingItRestoresVolume()
	{
		Start("HomeScene");
		Do("wait 0.1");
		Assert.Contains("ad: banner hidden", Said);
		Assert.True(Shown("MoreGamesButton"));
		Assert.True(Shown("MoreGames"));
		// Playing a probe sound writes the current volume to the log: 0 while more-games is open,
		// and 1 after it closes.
		AudioController.Play("probe");
		Assert.Contains("sound: probe (volume 0)", Said);
		Do("click MoreGamesClose");
		AudioController.Play("probe");
		Assert.Contains("sound: probe (volume 1)", Said);
		// Reloading the scene no longer opens more-games on its own.
		EngineHost.LoadScene("HomeScene");
		Do("wait 0.1");
		Assert.False(Shown("MoreGames"));
		var promoted = VGLib.vgLib.smartMoreApps.ToList();
		// With no promoted apps the more-games button is hidden; the list is put back afterwards,
		// so later uses of VGLib.vgLib see it again.
		VGLib.vgLib.smartMoreApps.Clear();
		EngineHost.LoadScene("HomeScene");
		Do("wait 0.1");
		VGLib.vgLib.smartMoreApps.AddRange(promoted);
		Assert.False(Shown("MoreGamesButton"));
	}

	[Fact]
	public void EscapeClosesOnePopupAPressThenQuits()
	{
		Start("HomeScene");
		Do("wait 0.1", "key escape");
		Assert.False(Shown("MoreGames"));
		Do("click ShopButton", "key escape", "wait 1");
		Assert.False(Shown("Shop"));
		Do("click GetFreeCoinsButton", "key escape", "wait 1");
		Assert.False(Shown("GetFreeCoins"));
		Assert.DoesNotContain("quit", Said);
		// With no popup left open, this escape quits.
		Do("key escape");
		Assert.Contains("quit", Said);
	}

	[Fact]
	public void RateOpensTheStorePageAndTellsAnalytics()
	{
		Start("HomeScene");
		Do("wait 0.1", "click Rate");
		Assert.Contains("url: " + VGLib.vgLib.rewardInfo.rate_reward.url, Said);
		Assert.Contains("analytics: Rating / Click / Home Rating", Said);
	}

	[Fact]
	public void ShopSellsEachBoosterFor1000AndSaysWhenCoinsRunShort()
	{
		Start("HomeScene", null, 1, ("Money", 4500));
		Do("wait 0.1", "click MoreGamesClose", "click ShopButton");
		Assert.Equal("4,500", TextOf("ShopCoins"));
		// Right after one buy the coin text reads 4,400 rather than the final total, so it counts
		// toward that total over the following second.
		Do("click BuyRainbow");
		Assert.Equal("4,400", TextOf("ShopCoins"));
		Do("wait 1", "click BuyExtend", "click BuyPencil", "click BuyBomb", "wait 1");
		// Four buys at 1000 each: 4500 − 4000 = 500.
		Assert.Equal("500", TextOf("ShopCoins"));
		Assert.Equal(500, PlayerPrefs.GetInt("Money"));
		Assert.All(new[] { "NumberRainbow", "NumberExtend", "NumberPencil", "NumberBomb" }, k => Assert.Equal(1, PlayerPrefs.GetInt(k)));
		Assert.Equal("1", TextOf("BombStock"));
		// 500 coins cannot pay for a fifth booster, so the not-enough popup replaces the shop and
		// the stock stays at 1.
		Do("click BuyBomb", "wait 1");
		Assert.True(Shown("NotEnough"));
		Assert.False(Shown("Shop"));
		Assert.Equal(1, PlayerPrefs.GetInt("NumberBomb"));
		Do("click NotEnoughClose", "wait 1");
		Assert.True(Shown("Shop"));
		Do("click ShopClose", "wait 1");
		Assert.False(Shown("ShopPanel"));
	}

	[Fact]
	public void RateRewardNeedsTheNetworkAndIsPaidOnce()
	{
		Start("HomeScene");
		// Offline the rate reward pays nothing; online, only the first of two clicks pays 500.
		Application.internetReachability = NetworkReachability.NotReachable;
		Do("wait 0.1", "click GetFreeCoinsButton", "click RateApp", "wait 1");
		Assert.Equal(0, PlayerPrefs.GetInt("Money"));
		Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		Do("click RateApp", "wait 1", "click RateApp", "wait 1");
		Assert.Equal(500, PlayerPrefs.GetInt("Money"));
		Assert.Equal("500", TextOf("FreeCoins"));
		EngineHost.LoadScene("HomeScene");
		Do("wait 0.1", "click GetFreeCoinsButton");
		Assert.False(Shown("RateApp"));
	}

	[Fact]
	public void VideoButtonWaitsForACachedAdAndPaysOnceWhenWatched()
	{
		Start("HomeScene", null, 1, ("Money", 50));
		Do("wait 0.1");
		EngineHost.LoadScene("HomeScene"); // the earlier scene's shop must not pay too
		Do("wait 0.1", "click GetFreeCoinsButton");
		var video = Find("WatchVideo").GetComponent<Button>();
		Assert.False(video.interactable);
		// Setting availability enables the button without waiting for a frame.
		Vungle.SetAdvertAvailable(true);
		Assert.True(video.interactable);
		Do("click WatchVideo");
		Assert.Contains("ad: video ad played", Said);
		Do("wait 3");
		// 50 plus 100 for the watched video.
		Assert.Equal(150, PlayerPrefs.GetInt("Money"));
		Assert.Equal("150", TextOf("FreeCoins"));
	}

	[Fact]
	public void InstallOffersListUninstalledAppsWithCoinsAndPayOnInstall()
	{
		VGLib.vgLib.IconInstallAppList[0] = null;
		Start("HomeScene", null, 1, ("Money", 100));
		Do("wait 0.1", "click GetFreeCoinsButton", "wait 1");
		var items = EngineHost.SceneObjects.Where(g => g.GetComponent<InstallAppItem>() != null).Select(g => g.GetComponent<InstallAppItem>()).ToList();
		Assert.Equal(new[] { "Puzzle Garden", "Road Racer" }, items.Select(i => i.appname.text));
		// The first item's icon has loaded and it has no loading object; the second still has one.
		Assert.Equal(64, items[0].icon.sprite.texture.width);
		Assert.True(items[0].Loading == null);
		Assert.True(items[1].Loading != null);
		Do("click Install", "wait 1");
		Assert.Contains("url: https://store.example/app/puzzle-garden", Said);
		// 100 plus 300 for the install.
		Assert.Equal(400, PlayerPrefs.GetInt("Money"));
		Assert.Equal("400", TextOf("FreeCoins"));
		Assert.False(items[0].GetButton.interactable);
		EngineHost.LoadScene("HomeScene");
		Do("wait 0.1", "click GetFreeCoinsButton");
		// After a reload, the installed app is no longer offered.
		Assert.Equal(new[] { "Road Racer" }, EngineHost.SceneObjects.Where(g => g.GetComponent<InstallAppItem>() != null).Select(g => g.GetComponent<InstallAppItem>().appname.text));
	}
}
