// Stand-in for the maker's ads/analytics/cross-promotion/remote-config library (not served here).
// Its remote data comes from stubs/Plugins/vglib.json, the data its server would send; ads and
// analytics only print what they would do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

[Serializable]
public class InstallItem
{
	public int id;
	public string name;
	public string description;
	public int coin;
	public string installUrl;
	public string iconUrl;
}

public class VGLib
{
	public class Reward { public int coin; public string url; }
	public class RewardInfo { public Reward rate_reward; public Reward video_reward; }
	public class RateCondition { public string rate_condition; }
	public class DataInfo { public RateCondition number_level_passed_to_rate; }

	static VGLib instance;

	public RewardInfo rewardInfo;
	public DataInfo dataInfo;
	public List<InstallItem> InstallApp;
	public List<string> smartMoreApps;
	/// <summary>Icons loaded so far, by install item id; empty at start.</summary>
	public Sprite[] IconInstallAppList;

	public static VGLib vgLib
	{
		get
		{
			if (instance == null)
			{
				string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Plugins", "vglib.json"));
				instance = JsonSerializer.Deserialize<VGLib>(json, new JsonSerializerOptions { IncludeFields = true });
				int ids = 0;
				foreach (InstallItem item in instance.InstallApp) ids = Math.Max(ids, item.id + 1);
				instance.IconInstallAppList = new Sprite[ids];
			}
			return instance;
		}
	}

	public void ShowBanner() { EngineHost.Say("ad: banner shown"); }
	public void HideBanner() { EngineHost.Say("ad: banner hidden"); }
	public void ShowInterstitial() { EngineHost.Say("ad: interstitial shown"); }
	public void SendEvent(string action, string label, string category) { EngineHost.Say($"analytics: {category} / {label} / {action}"); }
	public void LogScreen(string screen) { EngineHost.Say($"analytics: screen {screen}"); }

	public void Rate()
	{
		Application.OpenURL(rewardInfo.rate_reward.url);
	}

	public bool IsInternetConnection()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
