using System;
using FyberPlugin;

// The game's wrapper over the Fyber SDK: rewarded videos that pay coins (UIWatchAdForCoins grants them).
public static class FyberManager
{
	private const string AppId = "YOUR_FYBER_APP_ID";

	private static bool Initialised;
	private static Ad RewardedVideo;

	public static void Init()
	{
		Fyber.Start(AppId);
		Initialised = true;
	}

	public static bool IsFyberInitialised()
	{
		return Initialised;
	}

	public static bool IsAdAvailable(AdFormat format)
	{
		return RewardedVideo != null;
	}

	public static void RequestRewardedVideoAd(Action onReady)
	{
		Fyber.RequestRewardedVideo(ad =>
		{
			RewardedVideo = ad;
			onReady();
		});
	}

	// A video watched to its end earns the reward
	public static void PlayRewardedVideoAd(Action onReward, Action onCancel)
	{
		Ad ad = RewardedVideo;
		RewardedVideo = null;
		ad.Start(completed =>
		{
			if (completed)
				onReward();
			else
				onCancel();
		});
	}
}
