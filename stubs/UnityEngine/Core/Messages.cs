// Stand-in for the Unity engine's message dispatch: Awake, Start, Update ... found by name at any
// accessibility; only the most-derived declaration is called.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name + "/" + argCount);
			MethodInfo found;
			if (s_Cache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
				if (found != null) break;
			}
			s_Cache[key] = found;
			return found;
		}

		internal static bool Has(Component c, string name, int argCount = 0) { return Find(c.GetType(), name, argCount) != null; }

		internal static void Send(Component c, string name, params object[] args)
		{
			// Only a declaration whose parameter count equals the argument count is called, unlike
			// Unity, which also calls collision messages such as OnCollisionEnter when they are
			// declared without their parameter.
			MethodInfo m = Find(c.GetType(), name, args == null ? 0 : args.Length);
			if (m != null) Call(c, m, args);
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args == null || args.Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Engine.LogException(e.InnerException ?? e);
				return null;
			}
		}
	}

	// Awake, OnEnable and OnDisable as objects are added, activated and deactivated.
	internal static class Lifecycle
	{
		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.m_GameObject;
			if (go.m_IsAsset) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			Engine.RegisterBehaviour(mb);
			if (Engine.s_DeferAwake) { Engine.s_PendingAwake.Add(mb); return; }
			if (go.activeInHierarchy) Wake(mb);
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (Object.IsNull(mb) || !mb.m_GameObject.activeInHierarchy) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Messages.Send(mb, "Awake");
			}
			if (mb.enabled && !Object.IsNull(mb) && mb.m_GameObject.activeInHierarchy) Messages.Send(mb, "OnEnable");
		}

		internal static void HierarchyActivationChanged(GameObject root, bool active)
		{
			foreach (GameObject go in root.SelfAndDescendants(true))
			{
				if (!active) Coroutines.StopAllOn(go);
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || Object.IsNull(mb)) continue;
					if (Engine.s_DeferAwake && !mb.m_Awoken) continue;
					if (active) Wake(mb);
					else if (mb.m_Awoken && mb.enabled) Messages.Send(mb, "OnDisable");
				}
			}
		}
	}
}
