using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Game.Tests
{
	/// <summary>
	/// Puts the static fields of the game and its libraries back as a fresh process has them, so each
	/// test starts the program as a player would, though all tests share one process.
	/// </summary>
	static class StaticState
	{
		const BindingFlags Flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly List<KeyValuePair<FieldInfo, object>> s_Initial = new List<KeyValuePair<FieldInfo, object>>();

		static StaticState()
		{
			foreach (Assembly assembly in new[] { typeof(EntryPoint).Assembly, typeof(SimpleJSON.JSON).Assembly })
				foreach (Type type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
				{
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);
					foreach (FieldInfo f in type.GetFields(Flags).Where(f => !f.IsLiteral))
						s_Initial.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
				}
		}

		public static void Restore()
		{
			foreach (KeyValuePair<FieldInfo, object> pair in s_Initial)
			{
				FieldInfo f = pair.Key;
				if (!f.IsInitOnly) { f.SetValue(null, Copy(pair.Value)); continue; }
				object current = f.GetValue(null);
				if (current is IList list && pair.Value is IList initial && !list.IsFixedSize)
				{
					list.Clear();
					foreach (object item in initial) list.Add(item);
				}
				else if (current is IDictionary dict && pair.Value is IDictionary initialDict)
				{
					dict.Clear();
					foreach (DictionaryEntry e in initialDict) dict[e.Key] = e.Value;
				}
			}
		}

		// Collections are copied, so what a test adds to them is not in the next test's start.
		static object Copy(object value)
		{
			if (value == null || value is Array || !(value is IList || value is IDictionary)) return value;
			Type t = value.GetType();
			if (t.GetConstructor(Type.EmptyTypes) == null) return value;
			object copy = Activator.CreateInstance(t);
			if (value is IList list) foreach (object item in list) ((IList)copy).Add(item);
			else foreach (DictionaryEntry e in (IDictionary)value) ((IDictionary)copy)[e.Key] = e.Value;
			return copy;
		}
	}
}
