// Stand-in for the Unity engine's AndroidJavaObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// There is no Java side here: a static call does nothing but is kept in StaticCalls.
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>Not a Unity API: each static call made so far (class, method, arguments), for tests to read.</summary>
		public static readonly List<KeyValuePair<string, object[]>> StaticCalls = new List<KeyValuePair<string, object[]>>();

		internal string m_ClassName;

		public void CallStatic(string methodName, params object[] args)
		{
			StaticCalls.Add(new KeyValuePair<string, object[]>(m_ClassName + "." + methodName, args));
		}

		public void Dispose() { }
	}
}
