// Stand-in for the Vungle ad SDK (a service not rebuilt here): no ad is ever cached unless a test
// says so; playing one only prints a line.
using System;
using UnityEngine;

public static class Vungle
{
	static bool advertAvailable;

	public static event Action onCachedAdAvailableEvent;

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
		EngineHost.Say("ad: video ad played");
	}
}
