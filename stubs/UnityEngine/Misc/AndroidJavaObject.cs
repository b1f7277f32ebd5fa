// Stand-in for the Unity engine's AndroidJavaObject.
using System;

namespace UnityEngine
{
	// There is no Java side here: calls into it do nothing.
	public class AndroidJavaObject : IDisposable
	{
		public void CallStatic(string methodName, params object[] args) { }

		public void Dispose() { }
	}
}
