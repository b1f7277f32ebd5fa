// Button taps typed on standard input: the scene files that wire buttons to methods are missing, so a
// line "Type.Method [arguments]" calls that public method on the live object of that type, as a tap on
// the button wired to it would.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static class Taps
	{
		static readonly ConcurrentQueue<string> s_Lines = new ConcurrentQueue<string>();

		/// <summary>Reads standard input on a background thread.</summary>
		public static void ListenToConsole()
		{
			System.Threading.Thread reader = new System.Threading.Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null) s_Lines.Enqueue(line);
			});
			reader.IsBackground = true;
			reader.Start();
		}

		/// <summary>Runs the taps that arrived since the last frame.</summary>
		public static void RunPending()
		{
			string line;
			while (s_Lines.TryDequeue(out line))
				if (line.Trim().Length > 0) Debug.Log("[host] tap " + line.Trim() + ": " + Tap(line.Trim()));
		}

		/// <summary>Calls Type.Method with the arguments on the live object of that type; returns what happened.</summary>
		public static string Tap(string line)
		{
			string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int dot = parts[0].LastIndexOf('.');
			if (dot <= 0) return "expected Type.Method";
			string typeName = parts[0].Substring(0, dot), methodName = parts[0].Substring(dot + 1);
			Type type = typeof(EntryPoint).Assembly.GetTypes().FirstOrDefault(t => t.FullName == typeName || t.Name == typeName);
			if (type == null) return "no type " + typeName;
			UnityEngine.Object target = UnityEngine.Object.FindObjectOfType(type);
			if (target == null) return "no live " + typeName;
			string[] args = parts.Skip(1).ToArray();
			MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
				.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
			if (method == null) return "no public " + methodName + " with " + args.Length + " arguments";
			object[] values = method.GetParameters()
				.Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture))
				.ToArray();
			method.Invoke(target, values);
			return "done";
		}
	}
}
