// Stand-in for UnityEngine.Debug: one line per message on Console.Out, and an event that tests can listen to.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Warning,
		Log,
		Exception
	}

	public static class Debug
	{
		public static event Action<string, LogType> LogMessage;

		public static void Log(object message) { Write(message, LogType.Log, ""); }
		public static void LogWarning(object message) { Write(message, LogType.Warning, "Warning: "); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write(message, LogType.Error, "Error: "); }
		public static void LogException(Exception exception) { Write(exception, LogType.Exception, ""); }

		static void Write(object message, LogType type, string prefix)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(prefix + text);
			Action<string, LogType> listeners = LogMessage;
			if (listeners != null) listeners(text, type);
		}
	}
}
