// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction): runtime listeners plus serialized persistent calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public enum PersistentListenerMode { EventDefined, Object, Int, Float, String, Bool }

	// One call wired "in the inspector": a target object, a method name and an optional fixed argument.
	// Serialized (Object reference + plain fields) so that Instantiate copies it and re-points the target.
	[Serializable]
	public sealed class PersistentCall
	{
		public Object target;
		public string methodName;
		public PersistentListenerMode mode;
		public Object objectArgument;
		public int intArgument;
		public float floatArgument;
		public string stringArgument;
		public bool boolArgument;

		internal bool TryGetArgument(out object argument)
		{
			switch (mode)
			{
				case PersistentListenerMode.Object: argument = objectArgument; return true;
				case PersistentListenerMode.Int: argument = intArgument; return true;
				case PersistentListenerMode.Float: argument = floatArgument; return true;
				case PersistentListenerMode.String: argument = stringArgument; return true;
				case PersistentListenerMode.Bool: argument = boolArgument; return true;
				default: argument = null; return false;
			}
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] private List<Delegate> m_RuntimeCalls;

		private List<Delegate> RuntimeCalls
		{
			get
			{
				if (m_RuntimeCalls == null)
					m_RuntimeCalls = new List<Delegate>();
				return m_RuntimeCalls;
			}
		}

		private List<PersistentCall> PersistentCalls
		{
			get
			{
				if (m_PersistentCalls == null)
					m_PersistentCalls = new List<PersistentCall>();
				return m_PersistentCalls;
			}
		}

		// Wires a call the way a scene or prefab would: kept through Instantiate (the target is re-pointed into the copy).
		public void AddPersistentListener(Object target, string method, object argument = null)
		{
			PersistentCall call = new PersistentCall { target = target, methodName = method, mode = PersistentListenerMode.EventDefined };
			if (argument == null)
				call.mode = PersistentListenerMode.EventDefined;
			else if (argument is Object)
			{
				call.mode = PersistentListenerMode.Object;
				call.objectArgument = (Object)argument;
			}
			else if (argument is bool)
			{
				call.mode = PersistentListenerMode.Bool;
				call.boolArgument = (bool)argument;
			}
			else if (argument is string)
			{
				call.mode = PersistentListenerMode.String;
				call.stringArgument = (string)argument;
			}
			else if (argument is float || argument is double)
			{
				call.mode = PersistentListenerMode.Float;
				call.floatArgument = Convert.ToSingle(argument, CultureInfo.InvariantCulture);
			}
			else if (argument is int || argument is Enum || argument is short || argument is byte || argument is long)
			{
				call.mode = PersistentListenerMode.Int;
				call.intArgument = Convert.ToInt32(argument, CultureInfo.InvariantCulture);
			}
			else
				throw new ArgumentException("UnityEvent persistent argument of type " + argument.GetType() + " is not supported");
			PersistentCalls.Add(call);
		}

		// Like Unity: removes the listeners added from code, not the persistent (serialized) ones.
		public void RemoveAllListeners()
		{
			RuntimeCalls.Clear();
		}

		internal void AddRuntime(Delegate call)
		{
			if (call != null)
				RuntimeCalls.Add(call);
		}

		// Persistent calls first, then runtime listeners (Unity's order). hasArg: the event passes one dynamic argument.
		internal void InvokeAll(bool hasArg, object arg, Action<Delegate> invokeRuntime)
		{
			foreach (PersistentCall call in PersistentCalls.ToArray())
				InvokePersistent(call, hasArg, arg);
			foreach (Delegate d in RuntimeCalls.ToArray())
				invokeRuntime(d);
		}

		private static void InvokePersistent(PersistentCall call, bool hasArg, object arg)
		{
			if (call == null || call.target == null || string.IsNullOrEmpty(call.methodName))
				return;
			object fixedArg;
			bool hasFixed = call.TryGetArgument(out fixedArg);
			object target = call.target;
			MethodInfo method = null;
			object[] args = null;
			foreach (MethodInfo m in Candidates(target.GetType(), call.methodName))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (hasFixed)
				{
					object converted;
					if (ps.Length == 1 && TryCoerce(fixedArg, ps[0].ParameterType, out converted))
					{
						method = m;
						args = new object[] { converted };
						break;
					}
				}
				else if (hasArg && ps.Length == 1)
				{
					object converted;
					if (TryCoerce(arg, ps[0].ParameterType, out converted))
					{
						method = m;
						args = new object[] { converted };
						break;
					}
				}
				else if (ps.Length == 0 && method == null)
				{
					method = m;
					args = new object[0];
					if (!hasArg)
						break;
				}
			}
			if (method == null)
			{
				Debug.LogError("UnityEvent: no method '" + call.methodName + "' with matching parameters on " + target.GetType().Name);
				return;
			}
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
			}
		}

		private static IEnumerable<MethodInfo> Candidates(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition)
						yield return m;
				}
			}
		}

		private static bool TryCoerce(object value, Type type, out object result)
		{
			result = value;
			if (value == null)
				return !type.IsValueType;
			if (type.IsInstanceOfType(value))
				return true;
			try
			{
				if (type.IsEnum && (value is int || value is string))
				{
					result = value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, value);
					return true;
				}
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type) && type != typeof(string) && !(value is string))
				{
					result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddRuntime(call);
		}

		public void Invoke()
		{
			InvokeAll(false, null, d => ((UnityAction)d)());
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void Invoke(T0 arg0)
		{
			InvokeAll(true, arg0, d => ((UnityAction<T0>)d)(arg0));
		}
	}
}
