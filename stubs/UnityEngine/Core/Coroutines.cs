// Stand-in for the Unity engine's coroutine scheduler and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_WaitUntil;
		internal bool m_Done;
		internal int m_Frame;
		internal Coroutine() { }
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
			c.m_Stack.Push(routine);
			s_Running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			foreach (Coroutine c in s_Running)
				if (c.m_Owner == (object)owner && ((routine != null && c.m_Root == routine) || (methodName != null && c.m_MethodName == methodName)))
					c.m_Done = true;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Running)
				if (ReferenceEquals(c.m_Owner, owner)) c.m_Done = true;
		}

		internal static void StopAllOn(GameObject go)
		{
			foreach (Coroutine c in s_Running)
				if (ReferenceEquals(c.m_Owner.m_GameObject, go)) c.m_Done = true;
		}

		// Runs the coroutine until its next yield and records what it waits for.
		static void Step(Coroutine c)
		{
			while (!c.m_Done)
			{
				if (Object.IsNull(c.m_Owner)) { c.m_Done = true; return; }
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Engine.LogException(e);
					c.m_Done = true;
					return;
				}
				if (!more)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) c.m_Done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is Coroutine)) { c.m_Stack.Push(nested); continue; }
				c.m_Wait = y;
				c.m_Frame = Time.frameCount;
				if (y is WaitForSeconds w) c.m_WaitUntil = Time.time + w.m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.m_Wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.m_WaitUntil;
			if (w is WWW www) return www.isDone;
			if (w is AsyncOperation op) return op.isDone;
			if (w is Coroutine other) return other.m_Done;
			return true;
		}

		// Resumes the coroutines waiting on this operation.
		internal static void ResumeWaitingOn(AsyncOperation op)
		{
			foreach (Coroutine c in s_Running.ToArray())
				if (!c.m_Done && ReferenceEquals(c.m_Wait, op)) Step(c);
			s_Running.RemoveAll(c => c.m_Done);
		}

		// Resumes every coroutine whose wait is over; endOfFrame selects the WaitForEndOfFrame ones.
		internal static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Done || (!endOfFrame && c.m_Frame == Time.frameCount) || !Ready(c, endOfFrame)) continue;
				Step(c);
			}
			s_Running.RemoveAll(c => c.m_Done);
		}
	}

	internal static class Invokes
	{
		sealed class Entry { public MonoBehaviour owner; public string method; public float at; public float repeat; public bool cancelled; }

		static readonly List<Entry> s_Entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_Entries.Add(new Entry { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}

		internal static void Cancel(MonoBehaviour owner, string method)
		{
			foreach (Entry e in s_Entries)
				if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) e.cancelled = true;
		}

		internal static void Run()
		{
			foreach (Entry e in s_Entries.ToArray())
			{
				if (e.cancelled) continue;
				if (Object.IsNull(e.owner)) { e.cancelled = true; continue; }
				if (Time.time < e.at) continue;
				if (e.repeat >= 0f) e.at += Mathf.Max(e.repeat, 0.0001f); else e.cancelled = true;
				MethodInfo m = Messages.Find(e.owner.GetType(), e.method, 0);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called."); continue; }
				Messages.Call(e.owner, m, null);
			}
			s_Entries.RemoveAll(x => x.cancelled);
		}

		internal static void Clear() { s_Entries.Clear(); }
	}
}
