// Stand-in for the Unity player on a phone: what a scene file does when it loads (objects made with their
// serialized values, Awake in the order the scene lists them), used by the placeholder scene builders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class Build
{
	static readonly List<GameObject> pendingRoots = new List<GameObject>();

	// A scene root, kept inactive until Activate() so that every serialized value is set before its Awake.
	public static GameObject Root(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		pendingRoots.Add(go);
		return go;
	}

	public static GameObject Child(GameObject parent, string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		if (!active)
			go.SetActive(false);
		return go;
	}

	// Activates the roots made since the last call, in the order they were made: that is the Awake order.
	public static void Activate()
	{
		List<GameObject> roots = new List<GameObject>(pendingRoots);
		pendingRoots.Clear();
		foreach (GameObject root in roots)
		{
			if (root != null)
				root.SetActive(true);
		}
	}

	// Adds a component with the values Unity's deserializer gives fields the scene leaves unset.
	public static T Add<T>(GameObject go) where T : Component
	{
		T component = go.AddComponent<T>();
		FillSerialized(component, 0);
		return component;
	}

	public static T Add<T>(GameObject go, params object[] fieldValues) where T : Component
	{
		T component = Add<T>(go);
		for (int i = 0; i + 1 < fieldValues.Length; i += 2)
			Set(component, (string)fieldValues[i], fieldValues[i + 1]);
		return component;
	}

	public static T Asset<T>(string name) where T : ScriptableObject
	{
		T asset = ScriptableObject.CreateInstance<T>();
		asset.name = name;
		FillSerialized(asset, 0);
		return asset;
	}

	// Sets a field (public or not, declared here or on a base class) as the inspector would.
	public static void Set(object target, string field, object value)
	{
		FieldInfo info = FindField(target.GetType(), field);
		if (info == null)
			throw new MissingFieldException(target.GetType().Name, field);
		if (value != null && info.FieldType.IsArray && value is IList list && !info.FieldType.IsInstanceOfType(value))
		{
			Array array = Array.CreateInstance(info.FieldType.GetElementType(), list.Count);
			for (int i = 0; i < list.Count; i++)
				array.SetValue(list[i], i);
			value = array;
		}
		info.SetValue(target, value);
	}

	public static object Get(object target, string field)
	{
		FieldInfo info = FindField(target.GetType(), field);
		if (info == null)
			throw new MissingFieldException(target.GetType().Name, field);
		return info.GetValue(target);
	}

	static FieldInfo FindField(Type type, string field)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			FieldInfo info = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (info != null)
				return info;
		}
		return null;
	}

	// Unity never leaves a serialized field null: strings are empty, arrays and lists are empty,
	// [Serializable] classes and AnimationCurves are made. Only the game's own types are filled.
	static void FillSerialized(object target, int depth)
	{
		if (depth > 7)
			return;
		for (Type t = target.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly && t != typeof(object); t = t.BaseType)
		{
			foreach (FieldInfo info in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!IsSerialized(info))
					continue;
				object value = info.GetValue(target);
				if (value == null)
				{
					value = DefaultFor(info.FieldType);
					if (value != null)
						info.SetValue(target, value);
				}
				if (value != null && IsSerializableClass(info.FieldType))
					FillSerialized(value, depth + 1);
			}
		}
	}

	static bool IsSerialized(FieldInfo info)
	{
		if (info.IsStatic || info.IsInitOnly || info.IsLiteral || info.IsDefined(typeof(NonSerializedAttribute)))
			return false;
		return info.IsPublic || info.GetCustomAttribute<SerializeField>() != null;
	}

	static bool IsSerializableClass(Type type)
	{
		return type.IsClass && !type.IsAbstract && type != typeof(string)
			&& !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
			&& type.Assembly != typeof(GameObject).Assembly && type.IsDefined(typeof(SerializableAttribute), false);
	}

	static object DefaultFor(Type type)
	{
		if (type == typeof(string))
			return string.Empty;
		if (type.IsArray && type.GetArrayRank() == 1)
			return Array.CreateInstance(type.GetElementType(), 0);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			return Activator.CreateInstance(type);
		if (type == typeof(AnimationCurve))
			return new AnimationCurve();
		if (IsSerializableClass(type))
		{
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
		}
		return null;
	}
}
