using System.Collections;
using UnityEngine;

// The game's wrapper over the AppsFlyer SDK (attribution); purchases are tracked by IAPManager
public static class AppsFlyerManager
{
	public static DebugLogging logger = new DebugLogging(DebugLogging.DebugTypes.None);

	public static void Init()
	{
		logger.Log("AppsFlyerManager.Init()");
	}

	// On a phone this waits for the push-notification token for AppsFlyer; there is none here
	public static IEnumerator getToken()
	{
		yield return null;
		logger.Log("AppsFlyerManager: no push token on this platform");
	}
}
