// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: parts of a GameObject; scripts get the engine's messages.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectField;

		// Lifecycle state, used for MonoBehaviours.
		internal bool awoken;
		internal bool enableCalled;
		internal bool started;

		public GameObject gameObject { get { return gameObjectField; } }
		public Transform transform { get { return (object)gameObjectField == null ? null : gameObjectField.transform; } }

		public T GetComponent<T>() { return gameObjectField.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObjectField.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObjectField.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectField.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return gameObjectField.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectField.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObjectField.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				if ((object)gameObjectField != null) Engine.Sync(this);
			}
		}

		public bool isActiveAndEnabled { get { return !destroyed && enabledField && gameObjectField.activeInHierarchy; } }

		// Called once a frame on every enabled Behaviour whose GameObject is active in hierarchy,
		// after all Update calls and before LateUpdate (Animator advances its clips here).
		internal virtual void EngineUpdate() { }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine); }

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines)
				if (ReferenceEquals(c.owner, this)) c.done = true;
		}
	}
}
