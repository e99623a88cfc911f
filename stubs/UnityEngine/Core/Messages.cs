// Stand-in for Unity's script messages (Awake, Update, SendMessage targets ...): found by name through reflection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		// The most derived parameterless method of that name, public or not, declared in the game's classes.
		internal static MethodInfo Find(Type type, string name)
		{
			MethodInfo m;
			if (cache.TryGetValue((type, name), out m)) return m;
			for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && m == null; t = t.BaseType)
				m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
			cache[(type, name)] = m;
			return m;
		}

		// For SendMessage: a method of that name with one parameter or none (one first when there is an argument).
		internal static MethodInfo FindForMessage(Type type, string name, bool hasArgument)
		{
			MethodInfo none = Find(type, name);
			if (none != null && !hasArgument) return none;
			for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (MethodInfo candidate in t.GetMethods(Flags))
					if (candidate.Name == name && candidate.GetParameters().Length == 1) return candidate;
			return none;
		}

		internal static object ConvertArgument(object value, Type type)
		{
			if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value)) return value;
			try
			{
				if (type.IsEnum) return value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, value);
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
					return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			catch (Exception) { }
			return value;   // a wrong type: the call fails and is logged
		}

		// Calls a message if the object has it; an exception is logged and the loop goes on.
		internal static object Call(Object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name);
			return m == null ? null : Invoke(m, target, null);
		}

		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}
	}
}
