// Stand-in for the Unity engine's serialization as far as the scripts feel it: which fields are
// serialized, empty lists and arrays instead of null, blank placeholders for the engine objects that
// a scene file would have assigned, and the field copy that Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly EngineAssembly = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsEngineType(Type t) { return t.Assembly == EngineAssembly; }

		// Fields the engine serializes: public or [SerializeField], not static, readonly or [NonSerialized].
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] result;
			if (s_Fields.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (!IsSerializable(f.FieldType, 0)) continue;
					list.Add(f);
				}
			s_Fields[type] = result = list.ToArray();
			return result;
		}

		static bool IsSerializable(Type t, int depth)
		{
			if (depth > 2) return false;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			// Nested arrays and lists such as int[][] or List<int[]> pass this check, unlike
			// Unity, which does not serialize a collection of collections.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), depth + 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], depth + 1);
			if (t.IsValueType && IsEngineType(t)) return true;
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		// A serializable class is made with its parameterless constructor, else without a constructor.
		static object New(Type t)
		{
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
		}

		static bool IsCustomClass(Type t)
		{
			return t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && !(t.IsGenericType);
		}

		// Serialized lists and arrays start empty and serializable classes start constructed, as after
		// the engine's deserialization.
		internal static void InitCollections(object target, int depth = 0)
		{
			if (depth > 6) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
				else if (IsCustomClass(t))
				{
					object value = New(t);
					InitCollections(value, depth + 1);
					f.SetValue(target, value);
				}
			}
		}

		// A null reference to an engine object on a scene object gets a blank placeholder, also inside
		// its serializable classes.
		internal static void FillPlaceholders(Component c)
		{
			// Unity leaves an unassigned engine-object field null, so it compares equal to null;
			// here it gets a fresh blank object instead, and a GameObject or component placeholder
			// is a new child of the owner, so it also shows up in childCount, GetChild and child
			// searches.
			if (IsEngineType(c.GetType()) || Object.IsNull(c)) return;
			FillPlaceholders(c, c.transform, 0);
		}

		static void FillPlaceholders(object target, Transform owner, int depth)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type t = f.FieldType;
				object current = f.GetValue(target);
				if (current != null && IsCustomClass(t) && depth < 4)
				{
					FillPlaceholders(current, owner, depth + 1);
					continue;
				}
				if (!typeof(Object).IsAssignableFrom(t) || !IsEngineType(t) || t.IsAbstract) continue;
				if (!ReferenceEquals(current, null)) continue;
				Object blank = Placeholder(t, f.Name, owner);
				if (blank != null) f.SetValue(target, blank);
			}
		}

		internal static Object Placeholder(Type t, string name, Transform parent)
		{
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				GameObject go = new GameObject(name);
				if (parent != null) go.transform.SetParent(parent);
				if (t == typeof(GameObject)) return go;
				if (t == typeof(Transform)) return go.transform;
				return go.AddComponent(t);
			}
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			Object blank = (Object)Activator.CreateInstance(t, true);
			blank.name = name;
			return blank;
		}

		// Copies the serialized state of one object to another, remapping references inside the copy.
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			if (IsEngineType(src.GetType()))
			{
				for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Flags))
						if (!f.IsInitOnly && !f.IsLiteral) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0, true));
				return;
			}
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, 0, false));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth, bool shallow)
		{
			if (value == null) return null;
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (shallow || t.IsPrimitive || t.IsEnum || value is string || t.IsValueType && IsEngineType(t)) return value;
			if (depth > 6) return null;
			if (t.IsArray)
			{
				Array a = (Array)value;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1, false), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1, false));
				return copy;
			}
			object clone = t.IsValueType ? value : New(t);
			// The engine's own serializable classes (AnimationCurve) keep their state in private fields.
			foreach (FieldInfo f in IsEngineType(t) ? t.GetFields(Flags) : SerializedFields(t)) f.SetValue(clone, CopyValue(f.GetValue(value), map, depth + 1, false));
			return clone;
		}
	}

	// Instantiate: deep copy of a GameObject with its children and components.
	internal static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				Serialization.CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(sourceGo, map);
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
			{
				if (pair.Key is Transform st)
				{
					Transform dt = (Transform)pair.Value;
					dt.CopyLocalFrom(st);
					if (st is RectTransform sr && dt is RectTransform dr) dr.CopyRectFrom(sr);
				}
				else if (pair.Key is Component)
				{
					Serialization.CopyFields(pair.Key, pair.Value, map);
					if (pair.Key is Behaviour sb) ((Behaviour)pair.Value).enabled = sb.enabled;
				}
			}
			root.name = sourceGo.name + "(Clone)";
			root.transform.localPosition = position ?? sourceGo.transform.position;
			root.transform.localRotation = rotation ?? sourceGo.transform.rotation;
			foreach (Object o in map.Values)
			{
				MonoBehaviour mb = o as MonoBehaviour;
				if (mb == null) continue;
				Engine.RegisterBehaviour(mb);
				if (Engine.s_DeferAwake) Engine.s_PendingAwake.Add(mb);
			}
			if (!Engine.s_DeferAwake && root.activeInHierarchy) Lifecycle.HierarchyActivationChanged(root, true);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, false);
			map[source] = go;
			go.tag = source.tag;
			go.layer = source.layer;
			go.m_ActiveSelf = source.m_ActiveSelf;
			if (source.m_Transform is RectTransform) go.m_Transform.ReplaceWith(new RectTransform());
			map[source.m_Transform] = go.m_Transform;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || Object.IsNull(c)) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.m_Transform.m_Children.ToArray())
			{
				GameObject childCopy = CopyTree(child.m_GameObject, map);
				childCopy.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(childCopy.m_Transform);
			}
			return go;
		}
	}
}
