// Stand-in for the Upsight Unity SDK: each call logs the event and its values through Debug.Log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum UpsightLoggerLevel
{
	Verbose
}

public static class Upsight
{
	public static void init()
	{
		Debug.Log("Upsight init");
	}

	public static void setLoggerLevel(UpsightLoggerLevel level)
	{
		Debug.Log("Upsight logger level " + level);
	}

	public static void recordCustomEvent(string eventName, Dictionary<string, object> properties)
	{
		string values = properties == null ? "" : string.Join(", ", properties.Select(kv => kv.Key + "=" + kv.Value));
		Debug.Log("Upsight event " + eventName + " {" + values + "}");
	}

	public static void setUserAttributeInt(string key, int value)
	{
		Debug.Log("Upsight user attribute " + key + "=" + value);
	}
}
