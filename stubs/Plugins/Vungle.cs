// Stand-in for the Vungle ad SDK (a service not rebuilt here): no ad is cached unless a test or the
// player's --ad says so; playing one prints a line and, a frame later, reports it watched to its end.
using System;
using UnityEngine;

public static class Vungle
{
	const double AdLength = 15;
	static bool advertAvailable;

	public static event Action onCachedAdAvailableEvent;
	public static event Action onAdStartedEvent;
	/// <summary>The seconds watched and the ad's length.</summary>
	public static event Action<double, double> onAdViewedEvent;
	public static event Action onAdFinishedEvent;

	public static bool isAdvertAvailable()
	{
		return advertAvailable;
	}

	/// <summary>For tests: an ad becomes cached (or not); the SDK's event says so.</summary>
	public static void SetAdvertAvailable(bool available)
	{
		advertAvailable = available;
		if (available) onCachedAdAvailableEvent?.Invoke();
	}

	public static void playAd(bool incentivized, string user)
	{
		if (!advertAvailable) return;
		EngineHost.Say("ad: video ad played");
		EngineHost.NextFrame(() =>
		{
			onAdStartedEvent?.Invoke();
			onAdViewedEvent?.Invoke(AdLength, AdLength);
			onAdFinishedEvent?.Invoke();
		});
	}
}
