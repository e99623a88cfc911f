using System.Collections;
using UnityEngine;

// The game's wrapper over the AppsFlyer SDK (attribution); purchases are tracked by IAPManager
public static class AppsFlyerManager
{
	public static DebugLogging logger = new DebugLogging(DebugLogging.DebugTypes.None);

	private const string DevKey = "YOUR_APPSFLYER_DEV_KEY";
	private const string AppID = "com.example.game";

	public static void Init()
	{
		logger.Log("AppsFlyerManager.Init()");
		AppsFlyer.setAppsFlyerKey(DevKey);
		AppsFlyer.setAppID(AppID);
		AppsFlyer.trackAppLaunch();
	}

	// The push-notification token that AppsFlyer's uninstall tracking needs comes from iOS only; Android has none to wait for
	public static IEnumerator getToken()
	{
		yield return null;
		logger.Log("AppsFlyerManager: no push token on this platform");
	}
}
