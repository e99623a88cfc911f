// Stand-in for the AppsFlyer Unity SDK: holds the key and app id it is started with, and logs the launch and each event with
// its values through Debug.Log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AFInAppEvents
{
	public const string PURCHASE = "af_purchase";
	public const string CURRENCY = "af_currency";
	public const string REVENUE = "af_revenue";
	public const string QUANTITY = "af_quantity";
}

public static class AppsFlyer
{
	private static string devKey;
	private static string appID;

	public static void setAppsFlyerKey(string key)
	{
		devKey = key;
	}

	public static void setAppID(string id)
	{
		appID = id;
	}

	public static void trackAppLaunch()
	{
		Debug.Log("AppsFlyer init " + appID + " (key " + devKey + "): launch tracked");
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		string values = eventValues == null ? "" : string.Join(", ", eventValues.Select(kv => kv.Key + "=" + kv.Value));
		Debug.Log("AppsFlyer event " + eventName + " {" + values + "}");
	}
}
