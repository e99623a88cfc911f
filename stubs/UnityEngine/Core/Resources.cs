// Stand-in for UnityEngine.Resources: nothing is built in; Load asks Provider (set by the player stand-in) or returns null.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Func<string, Type, Object> Provider;

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance) { return Provider == null ? null : Provider(path, systemTypeInstance); }
	}
}
