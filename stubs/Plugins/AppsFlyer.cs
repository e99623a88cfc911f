// Stand-in for the AppsFlyer Unity SDK: trackRichEvent logs the event and its values through Debug.Log.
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
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		string values = eventValues == null ? "" : string.Join(", ", eventValues.Select(kv => kv.Key + "=" + kv.Value));
		Debug.Log("AppsFlyer event " + eventName + " {" + values + "}");
	}
}
