// Stand-in for UnityEngine.Object: the base of everything the engine owns; a destroyed object equals null.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int lastInstanceID;

		readonly int instanceID = ++lastInstanceID;
		string objectName = "";
		internal bool destroyed;

		public string name
		{
			get { Component c = this as Component; return c != null && (object)c.gameObjectField != null ? c.gameObjectField.name : objectName; }
			set { Component c = this as Component; if (c != null && (object)c.gameObjectField != null) c.gameObjectField.name = value; else objectName = value; }
		}

		internal static bool IsAlive(Object o) { return (object)o != null && !o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = !IsAlive(x), yNull = !IsAlive(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return IsAlive(exists); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public override int GetHashCode() { return instanceID; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Instantiate: see Cloner for the copy rules.
		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, true, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		// Destroyed at the end of the frame (or t seconds of game time later).
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (IsAlive(obj)) Engine.ScheduleDestroy(obj, Time.time + t); }

		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if (!IsAlive(go)) return;
			go.transform.root.gameObject.sceneHandle = SceneManagement.SceneManager.DontDestroyOnLoadHandle;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in GameObject.AllLive())
			{
				if (!go.activeInHierarchy) continue;
				if (go is T) found.Add(go as T);
				foreach (Component c in go.components)
					if (c is T && !c.destroyed) found.Add(c as T);
			}
			return found.ToArray();
		}
	}
}
