// Stand-in for UnityEngine.SceneManagement: scenes are registered builders (the player stand-in's); loading runs at the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly int handle;

		internal Scene(int handle) { this.handle = handle; }

		public string name { get { return SceneManager.Info(handle).name; } }
		public int buildIndex { get { return SceneManager.Info(handle).buildIndex; } }

		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in GameObject.AllLive())
				if ((object)go.transform.parentField == null && go.sceneHandle == handle) roots.Add(go);
			return roots.ToArray();
		}
		public override bool Equals(object other) { return other is Scene && ((Scene)other).handle == handle; }
		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		internal sealed class SceneInfo
		{
			public string name;
			public int buildIndex;
		}

		internal const int DontDestroyOnLoadHandle = 1;
		internal static readonly Dictionary<int, SceneInfo> loaded = new Dictionary<int, SceneInfo>();
		internal static int activeHandle;
		static readonly List<string> names = new List<string>();
		static readonly List<Action> builders = new List<Action>();
		static int lastHandle;
		static int pendingIndex = -1;

		static SceneManager() { Reset(); }

		// Build index = registration order; registering a name again replaces its builder.
		public static void RegisterScene(string name, Action build)
		{
			int index = names.IndexOf(name);
			if (index >= 0) { builders[index] = build; return; }
			names.Add(name);
			builders.Add(build);
		}

		public static Scene GetActiveScene() { return new Scene(activeHandle); }

		public static void LoadScene(string sceneName)
		{
			int index = names.IndexOf(sceneName);
			if (index < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
			else pendingIndex = index;
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= names.Count) Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
			else pendingIndex = sceneBuildIndex;
		}

		internal static SceneInfo Info(int handle)
		{
			SceneInfo info;
			return loaded.TryGetValue(handle, out info) ? info : new SceneInfo { name = "", buildIndex = -1 };
		}

		// At the start of a frame: destroy what is not kept, build the new scene, then wake its objects.
		internal static void LoadPending()
		{
			if (pendingIndex < 0) return;
			int index = pendingIndex;
			pendingIndex = -1;
			foreach (GameObject go in GameObject.AllLive())
				if ((object)go.transform.parentField == null && go.sceneHandle != DontDestroyOnLoadHandle) Engine.DestroyNow(go);
			loaded.Remove(activeHandle);
			activeHandle = ++lastHandle;
			loaded[activeHandle] = new SceneInfo { name = names[index], buildIndex = index };
			Engine.deferDepth++;
			try { builders[index](); }
			catch (Exception e) { Debug.LogException(e); }
			finally { Engine.deferDepth--; }
			foreach (GameObject go in GameObject.AllLive())
				if ((object)go.transform.parentField == null) Engine.Refresh(go);
		}

		internal static void Reset()
		{
			loaded.Clear();
			loaded[DontDestroyOnLoadHandle] = new SceneInfo { name = "DontDestroyOnLoad", buildIndex = -1 };
			lastHandle = DontDestroyOnLoadHandle + 1;
			activeHandle = lastHandle;
			loaded[activeHandle] = new SceneInfo { name = "", buildIndex = -1 };
			pendingIndex = -1;
		}
	}
}
