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

		// Preload, so the first visit to the shop finds a video
		RequestRewardedVideoAd(null);
	}

	public static bool IsFyberInitialised()
	{
		return Initialised;
	}

	public static bool IsAdAvailable(AdFormat format)
	{
		return format == AdFormat.REWARDED_VIDEO && RewardedVideoReady;
	}

	public static void RequestRewardedVideoAd(Action onReady)
	{
		RewardedVideoReady = true;
		if (onReady != null)
		{
			onReady();
		}
	}

	// The video is watched to its end, which earns the reward
	public static void PlayRewardedVideoAd(Action onReward, Action onCancel)
	{
		if (!RewardedVideoReady)
		{
			if (onCancel != null)
			{
				onCancel();
			}
			return;
		}

		RewardedVideoReady = false;
		Debug.Log("Fyber: rewarded video played");
		onReward();
	}
}
