// Stand-in for UnityEngine.GameObject: a named node with a Transform, components and an active flag.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		static readonly List<GameObject> live = new List<GameObject>();
		static bool liveHasDestroyed;

		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		internal bool isAsset;        // built by Engine.BuildPrefab: in no scene, never awake, never updated
		internal int sceneHandle;     // meaningful on root objects: the scene the object belongs to
		Transform transformField;

		public GameObject(string name)
		{
			this.name = name;
			isAsset = Engine.prefabDepth > 0;
			if (!isAsset)
			{
				live.Add(this);
				sceneHandle = SceneManager.activeHandle;
			}
			transformField = new Transform();
			Attach(transformField);
		}

		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public Transform transform { get { return transformField; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfField; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transformField; (object)t != null; t = t.parentField)
					if (!t.gameObjectField.activeSelfField || t.gameObjectField.destroyed) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			activeSelfField = value;
			Engine.Refresh(this);
		}

		internal void Attach(Component c)
		{
			c.gameObjectField = this;
			components.Add(c);
		}

		// Unity swaps the Transform for a RectTransform when one is added.
		void UseRectTransform()
		{
			Transform old = transformField;
			RectTransform rt = new RectTransform();
			rt.gameObjectField = this;
			rt.localPositionField = old.localPositionField;
			rt.localRotationField = old.localRotationField;
			rt.localScaleField = old.localScaleField;
			rt.parentField = old.parentField;
			if ((object)old.parentField != null) old.parentField.children[old.parentField.children.IndexOf(old)] = rt;
			rt.children.AddRange(old.children);
			foreach (Transform child in rt.children) child.parentField = rt;
			components[components.IndexOf(old)] = rt;
			old.destroyed = true;
			transformField = rt;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform) && !(transformField is RectTransform)) { UseRectTransform(); return transformField; }
			if (typeof(Transform).IsAssignableFrom(componentType)) return transformField;
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
				throw new ArgumentException("AddComponent: " + componentType + " is not a component type");
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			Engine.Refresh(this);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			Collect(result, false, true);
			return result.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			Collect(result, includeInactive, false);
			return result.Count > 0 ? result[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			Collect(result, includeInactive, false);
			return result.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transformField; (object)t != null; t = t.parentField)
			{
				if (!t.gameObjectField.activeInHierarchy) continue;
				T found = t.gameObjectField.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		// Depth first: this object, then each child in order.
		void Collect<T>(List<T> result, bool includeInactive, bool selfOnly)
		{
			if (!includeInactive && !selfOnly && !activeInHierarchy) return;
			foreach (Component c in components)
				if (!c.destroyed && c is T) result.Add((T)(object)c);
			if (selfOnly) return;
			foreach (Transform child in transformField.children)
				child.gameObjectField.Collect(result, includeInactive, false);
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		// Calls methodName (public or not, 0 or 1 parameter) on every MonoBehaviour of this object.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					if (!(c is MonoBehaviour) || c.destroyed) continue;
					MethodInfo m = Messages.FindForMessage(c.GetType(), methodName, value != null);
					if (m == null) continue;
					received = true;
					ParameterInfo[] ps = m.GetParameters();
					object[] args = null;
					if (ps.Length == 1)
						args = new object[] { Messages.ConvertArgument(value, ps[0].ParameterType) };
					Messages.Invoke(m, c, args);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in AllLive())
			{
				if (!go.activeInHierarchy) continue;
				if (name.IndexOf('/') < 0 ? go.name == name : go.PathMatches(name)) return go;
			}
			return null;
		}

		bool PathMatches(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			Transform t = transformField;
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parentField)
				if ((object)t == null || t.gameObjectField.name != parts[i]) return false;
			return !path.StartsWith("/") || (object)t == null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			return new GameObject(type.ToString());
		}

		// Every non-destroyed GameObject of every loaded scene and of the DontDestroyOnLoad set, in creation order.
		internal static List<GameObject> AllLive()
		{
			if (liveHasDestroyed)
			{
				live.RemoveAll(g => g.destroyed);
				liveHasDestroyed = false;
			}
			return new List<GameObject>(live);
		}

		internal static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			liveHasDestroyed = true;
		}
	}
}
