// Stand-in for the Unity player loop: runs frames, calls the scripts' messages, destroys objects, loads scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		// Unscaled seconds per frame; one fixed step runs each frame.
		public static float FrameStep = 1f / 60f;

		// Set by Application.Quit.
		public static bool QuitRequested;

		internal static int prefabDepth;   // > 0 inside BuildPrefab: new GameObjects are assets
		internal static int deferDepth;    // > 0 while a scene or a copy is being built: Awake/OnEnable wait
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();

		// Builds a prefab: every GameObject made inside build is an asset, in no scene, never awake or updated;
		// Instantiate makes live copies of it.
		public static GameObject BuildPrefab(Func<GameObject> build)
		{
			prefabDepth++;
			try { return build(); }
			finally { prefabDepth--; }
		}

		public static void Frame()
		{
			Time.Advance(FrameStep);
			Input.BeginFrame();
			SceneManager.LoadPending();
			ForEachBehaviour(mb => !mb.started, mb =>
			{
				mb.started = true;
				IEnumerator routine = Messages.Call(mb, "Start") as IEnumerator;
				if (routine != null && mb.gameObjectField.activeInHierarchy) mb.StartCoroutine(routine);
			});
			ForEachBehaviour(mb => mb.started, mb => Messages.Call(mb, "FixedUpdate"));
			Coroutine.RunPhase(Coroutine.Phase.Fixed);
			ForEachBehaviour(mb => mb.started, mb => Messages.Call(mb, "Update"));
			Coroutine.RunPhase(Coroutine.Phase.Update);
			foreach (GameObject go in GameObject.AllLive())
				foreach (Component c in go.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null || b.destroyed || !b.enabled || !go.activeInHierarchy) continue;
					try { b.EngineUpdate(); }
					catch (Exception e) { Debug.LogException(e); }
				}
			ForEachBehaviour(mb => mb.started, mb => Messages.Call(mb, "LateUpdate"));
			Coroutine.RunPhase(Coroutine.Phase.EndOfFrame);
			DestroyPending();
		}

		// Runs frames until that much unscaled time has passed (stops early after Application.Quit).
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameStep - 0.001f);
			for (int i = 0; i < frames && !QuitRequested; i++)
				Frame();
		}

		// Destroys every object and clears time, input and the loop's state, so a test starts clean.
		// Registered scenes and Resources.Provider stay (registering a scene again replaces its builder).
		public static void Reset()
		{
			prefabDepth = 0;
			deferDepth = 0;
			foreach (GameObject go in GameObject.AllLive())
				if ((object)go.transform.parentField == null) DestroyNow(go);
			coroutines.Clear();
			pendingDestroys.Clear();
			SceneManager.Reset();
			Time.Reset();
			Input.Reset();
			Screen.width = 1080;
			Screen.height = 1920;
			Application.targetFrameRate = -1;
			QuitRequested = false;
		}

		static void ForEachBehaviour(Func<MonoBehaviour, bool> when, Action<MonoBehaviour> action)
		{
			foreach (GameObject go in GameObject.AllLive())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed || !mb.awoken || !mb.enabled || !when(mb) || !go.activeInHierarchy) continue;
					action(mb);
				}
			}
		}

		// Brings an object and its children up to date with their active flags:
		// Awake the first time an object is active, OnEnable/OnDisable as it turns on and off.
		internal static void Refresh(GameObject go)
		{
			if (go.isAsset || go.destroyed || deferDepth > 0) return;
			foreach (Component c in go.components.ToArray())
				Sync(c);
			foreach (Transform child in go.transform.children.ToArray())
				Refresh(child.gameObjectField);
		}

		internal static void Sync(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed || mb.gameObjectField.isAsset || deferDepth > 0) return;
			if (mb.gameObjectField.activeInHierarchy)
			{
				if (!mb.awoken)
				{
					mb.awoken = true;
					Messages.Call(mb, "Awake");
				}
				bool on = mb.enabled && !mb.destroyed && mb.gameObjectField.activeInHierarchy;
				if (on && !mb.enableCalled)
				{
					mb.enableCalled = true;
					Messages.Call(mb, "OnEnable");
				}
				else if (!on && mb.enableCalled)
				{
					mb.enableCalled = false;
					Messages.Call(mb, "OnDisable");
				}
			}
			else
			{
				mb.StopAllCoroutines();
				if (mb.enableCalled)
				{
					mb.enableCalled = false;
					Messages.Call(mb, "OnDisable");
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float time)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, time));
		}

		static void DestroyPending()
		{
			for (int i = 0; i < pendingDestroys.Count; i++)
			{
				if (pendingDestroys[i].Value > Time.time) continue;
				Object obj = pendingDestroys[i].Key;
				pendingDestroys.RemoveAt(i--);
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj)) return;
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				Disable(go);
				DestroyTree(go);
				Transform parent = go.transform.parentField;
				if ((object)parent != null) parent.children.Remove(go.transform);
				return;
			}
			Component c = obj as Component;
			if ((object)c != null)
			{
				DestroyComponent(c);
				c.gameObjectField.components.Remove(c);
				return;
			}
			obj.destroyed = true;
		}

		static void Disable(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!c.enableCalled || c.destroyed) continue;
				c.enableCalled = false;
				Messages.Call(c, "OnDisable");
			}
			foreach (Transform child in go.transform.children.ToArray())
				Disable(child.gameObjectField);
		}

		static void DestroyTree(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Component c in go.components.ToArray())
				DestroyComponent(c);
			foreach (Transform child in go.transform.children.ToArray())
				DestroyTree(child.gameObjectField);
			GameObject.MarkDestroyed(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.enableCalled)
				{
					mb.enableCalled = false;
					Messages.Call(mb, "OnDisable");
				}
				mb.StopAllCoroutines();
				if (mb.awoken) Messages.Call(mb, "OnDestroy");
			}
			c.destroyed = true;
		}
	}
}
