using System;
using FyberPlugin;
using UnityEngine;

// The game's wrapper over the Fyber SDK: rewarded videos that pay coins.
// The stand-in network always has a video: a request makes one ready at once.
public static class FyberManager
{
	private static bool Initialised;
	private static bool RewardedVideoReady;

	public static void Init()
	{
		Initialised = true;
	}

	public static bool IsFyberInitialised()
	{
		return Initialised;
	}

	public static bool IsAdAvailable(AdFormat format)
	{
		return RewardedVideoReady;
	}

	public static void RequestRewardedVideoAd(Action onReady)
	{
		RewardedVideoReady = true;
		onReady();
	}

	// The video is watched to its end, which earns the reward
	public static void PlayRewardedVideoAd(Action onReward, Action onCancel)
	{
		RewardedVideoReady = false;
		Debug.Log("Fyber: rewarded video played");
		onReward();
	}
}
