// Stand-in for Unity's Instantiate: copies a hierarchy and its components' serialized fields, re-pointing inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const int MaxDepth = 10;

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject)
			{
				ScriptableObject copy = ScriptableObject.CreateInstance(original.GetType());
				CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = original as GameObject;
			if ((object)source == null)
			{
				if (!(original is Component)) throw new ArgumentException("Instantiate: cannot copy " + original.GetType());
				source = ((Component)original).gameObject;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			Engine.deferDepth++;
			try
			{
				root = CopyTree(source, map);
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
				root.name = source.name + "(Clone)";
				Transform t = root.transform;
				if ((object)parent != null) t.SetParent(parent, false);
				if (setPose)
				{
					t.position = position;
					t.rotation = rotation;
				}
				else if (worldSpace)
				{
					t.position = source.transform.position;
					t.rotation = source.transform.rotation;
				}
			}
			finally
			{
				Engine.deferDepth--;
			}
			Engine.Refresh(root);
			return original is GameObject ? root : map[original];
		}

		// New objects and components with the same names, flags and local transforms; fields are copied afterwards.
		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			if (source.transform is RectTransform) copy.AddComponent<RectTransform>();
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.activeSelfField = source.activeSelfField;
			Transform from = source.transform, to = copy.transform;
			to.localPositionField = from.localPositionField;
			to.localRotationField = from.localRotationField;
			to.localScaleField = from.localScaleField;
			map[source] = copy;
			map[from] = to;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component added = (Component)Create(c.GetType());
				copy.Attach(added);
				if (c is Behaviour) ((Behaviour)added).enabled = ((Behaviour)c).enabled;
				map[c] = added;
			}
			foreach (Transform child in from.children)
				CopyTree(child.gameObjectField, map).transform.SetParent(to, false);
			return copy;
		}

		static object Create(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		// Public or [SerializeField] instance fields, not [NonSerialized], readonly or const, of a type Unity serializes.
		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
					if (!IsSerializable(f.FieldType)) continue;
					f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
				}
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsGenericType) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) || (t.Namespace != null && t.Namespace.StartsWith("UnityEngine"));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			Object obj = value as Object;
			if ((object)obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType && t.Namespace == "UnityEngine") return value;
			if (t.IsArray)
			{
				Array from = (Array)value;
				Array to = Array.CreateInstance(t.GetElementType(), from.Length);
				for (int i = 0; i < from.Length; i++) to.SetValue(CopyValue(from.GetValue(i), map, depth), i);
				return to;
			}
			if (value is IList && t.IsGenericType)
			{
				IList to = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) to.Add(CopyValue(item, map, depth));
				return to;
			}
			if (depth >= MaxDepth) return t.IsValueType ? value : null;
			object copy = t.IsValueType ? value : Create(t);   // a boxed struct is already a copy
			CopyFields(value, copy, map, depth + 1);
			return copy;
		}
	}
}
