// Stand-in for the Fyber SDK (namespace FyberPlugin): the ad network. Once started, a request for a rewarded video makes one
// available at once; the video played runs to its end and reports that it was completed.
using System;
using UnityEngine;

namespace FyberPlugin
{
	public enum AdFormat
	{
		REWARDED_VIDEO
	}

	public static class Fyber
	{
		private static bool started;

		public static void Start(string appId)
		{
			started = true;
			Debug.Log("Fyber start " + appId);
		}

		// onAvailable gets the video once the network has one
		public static void RequestRewardedVideo(Action<Ad> onAvailable)
		{
			if (started)
				onAvailable(new Ad());
		}
	}

	public class Ad
	{
		// onFinished(true) once the video has played to its end
		public void Start(Action<bool> onFinished)
		{
			Debug.Log("Fyber: rewarded video played");
			onFinished(true);
		}
	}
}
