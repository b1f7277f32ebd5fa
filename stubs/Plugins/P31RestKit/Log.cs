// Stand-in for the billing plug-in's helper kit (namespace P31RestKit): its Log.Simple, which writes to the log.
using UnityEngine;

namespace P31RestKit
{
	public static class Log
	{
		public static void Simple(string text, params string[] tags)
		{
			Debug.Log(text);
		}
	}
}
