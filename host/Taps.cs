// Button taps typed on standard input: the scene files that wire buttons to methods are missing, so a
// line "Type.Method [arguments]" calls that public method on the live object of that type, as a tap on
// the button wired to it would, if it is shown. "Type#key.Method" picks the shown object of that type
// whose id or name is key (a name may be "Parent/Name"), or, with key "member=value", whose field or
// property (a dotted path) reads value (several such joined by ','); a text argument last takes the
// rest of the line; "Type[N].Method" picks the N-th (from 0) in its list.
// "hold Type#key s" presses a UI element and lifts the finger s seconds later (its pointer handlers).
// Touches on the field go through the stand-in input to the game's own touch code:
// "touch Type#id" taps the object, "press Type#id" long-presses it, "drag Type#id x z" long-presses it
// and drags it to map cell (x, z); "key Name" presses a key (KeyCode name); "field x z" taps the
// ground at map cell (x, z) (a troop or spell dropped in battle), "field x z s" holds it s seconds;
// "ad" clicks the ad the ads stand-in is showing; "chatview member <id>" / "chatview group <id>" touches a
// member (his sign-in id) or a group in the sign-in SDK's chat view shown.
// "pause true" / "pause false" sends the app to the background and back (OnApplicationPause).
// "gui Label" presses the immediate-mode GUI button with that label in the next frame, "type text" types
// into its first text field; "console command args" runs a line of the game's debug console.
// "pan dx dy" moves one finger from the screen's middle by (dx, dy) pixels, "zoom d" spreads two
// fingers d pixels further apart (a negative d pinches them).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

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

		/// <summary>
		/// Calls Type.Method with the arguments on the live object of that type, or plays in a touch or
		/// key; returns what happened. A handler's exception is logged and the game goes on, as the
		/// engine does for a button.
		/// </summary>
		public static string Tap(string line)
		{
			string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (parts[0])
				{
					case "touch": case "press": case "drag": return Touch(parts);
					case "field": return Field(parts);
					case "hold": return Hold(parts);
					case "ad": return ChartboostSDK.Chartboost.ClickShownAd() ? "done" : "no ad shown";
					case "chatview": return QuaravelManager.GetQuaravelConnect.Chat.Touch(parts[1], parts[2]) ? "done" : "no chat view shown";
					case "pan": case "zoom": Input.Play(Fingers(parts)); return "done";
					case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1])); return "done";
					case "pause": Engine.Pause(bool.Parse(parts[1])); return "done";
					case "gui": GUI.Press(line.Trim().Substring(4).Trim()); return "done";
					case "type": GUI.Type(parts.Length > 1 ? parts[1] : ""); return "done";
					case "console": return DebugConsole(line.Trim().Substring(7).Trim());
				}
				int dot = parts[0].LastIndexOf('.');
				if (dot <= 0) return "expected Type.Method";
				string error;
				UnityEngine.Object target = Find(parts[0].Substring(0, dot), out error);
				if (target == null) return error;
				string methodName = parts[0].Substring(dot + 1);
				string[] args = parts.Skip(1).ToArray();
				// A text argument last takes the rest of the line (a message with spaces).
				MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
					.FirstOrDefault(m => m.Name == methodName && m.GetParameters().All(p => Typed(p.ParameterType)) && (m.GetParameters().Length == args.Length
						|| (m.GetParameters().Length > 0 && m.GetParameters().Length < args.Length && m.GetParameters().Last().ParameterType == typeof(string))));
				if (method == null) return "no public " + methodName + " with " + args.Length + " arguments";
				int count = method.GetParameters().Length;
				if (count < args.Length) args = args.Take(count - 1).Concat(new[] { string.Join(" ", args.Skip(count - 1)) }).ToArray();
				object[] values = method.GetParameters()
					.Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture))
					.ToArray();
				method.Invoke(target, values);
				return "done";
			}
			catch (Exception e)
			{
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				Engine.LogException(inner);
				return "exception " + inner.GetType().Name;
			}
		}

		// An argument typed on a line: a number, a word or an enum value's name.
		static bool Typed(Type t) { return t.IsEnum || t.IsPrimitive || t == typeof(string); }

		// The debug console has no window of its own: the line goes to its command parser.
		static string DebugConsole(string command)
		{
			Type console = typeof(EntryPoint).Assembly.GetType("CommandWrapperManager");
			object instance = console.GetProperty("Instance").GetValue(null);
			bool run = (bool)console.GetMethod("parseCommandLine").Invoke(instance, new object[] { command });
			return run ? "done" : "no console command " + command;
		}

		/// <summary>The shown object named "Type", "Type#key" or "Type[N]" (see the top of this file).</summary>
		public static UnityEngine.Object Find(string name, out string error)
		{
			string[] typeAndKey = name.Split(new[] { '#' }, 2);
			string[] typeAndPlace = typeAndKey[0].TrimEnd(']').Split('[');
			// The game's types first, then the engine's (a Text or InputField typed into by its setter).
			Type type = typeof(EntryPoint).Assembly.GetTypes().Concat(typeof(GameObject).Assembly.GetTypes()).FirstOrDefault(t => t.FullName == typeAndPlace[0] || t.Name == typeAndPlace[0]);
			error = null;
			if (type == null) { error = "no type " + typeAndPlace[0]; return null; }
			Func<UnityEngine.Object, bool> fits = o => typeAndKey.Length == 1 || Fits(o, typeAndKey[1]);
			UnityEngine.Object[] shown = UnityEngine.Object.FindObjectsOfType(type).Where(fits).OrderBy(o => Place(((Component)o).transform)).ToArray();
			int place = typeAndPlace.Length > 1 ? int.Parse(typeAndPlace[1], CultureInfo.InvariantCulture) : 0;
			if (place < shown.Length) return shown[place];
			Component[] hidden = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
				.SelectMany(t => t.GetComponentsInChildren<Component>(true)).Where(c => type.IsInstanceOfType(c) && fits(c)).ToArray();
			// A tab under the one shown in the clan window's stack: the shown tab's buttons call it.
			TabPanel tabs = (TabPanel)UnityEngine.Object.FindObjectOfType(typeof(TabPanel));
			Component under = tabs == null ? null : hidden.FirstOrDefault(c => ((Stack<WindowTab>)Scenes.Get(tabs, "history")).Contains(c as WindowTab));
			if (under != null) return under;
			// Any other that is there but hidden (a closed window or popup) is not touched.
			error = (hidden.Length > 0 ? "not shown: " : "no live ") + name;
			return null;
		}

		// An object's own key: its id or name ("Parent/Name" too), or "member.member=value" (several joined by ',').
		static bool Fits(UnityEngine.Object o, string key)
		{
			if (key.Contains(",")) return key.Split(',').All(k => Fits(o, k));
			int equals = key.IndexOf('=');
			if (equals < 0)
			{
				Transform parent = ((Component)o).transform.parent;
				return Convert.ToString(Id(o), CultureInfo.InvariantCulture) == key || o.name == key || (parent != null && parent.name + "/" + o.name == key);
			}
			object value = o;
			foreach (string member in key.Substring(0, equals).Split('.'))
				value = value == null ? null : Member(value, member);
			return Convert.ToString(value, CultureInfo.InvariantCulture) == key.Substring(equals + 1);
		}

		static object Member(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				FieldInfo f = t.GetField(name, all);
				if (f != null) return f.GetValue(o);
				PropertyInfo p = t.GetProperty(name, all);
				if (p != null) return p.GetValue(o);
			}
			return null;
		}

		// Its place in its list: the row's index among its parent's children.
		static int Place(Transform t)
		{
			if (t.parent == null) return 0;
			int i = 0;
			while (t.parent.GetChild(i) != t) i++;
			return i;
		}

		static object Id(object o)
		{
			FieldInfo f = o.GetType().GetField("id");
			if (f != null) return f.GetValue(o);
			PropertyInfo p = o.GetType().GetProperty("id");
			return p != null ? p.GetValue(o) : ((UnityEngine.Object)o).name;
		}

		// Long enough a press for ObjectsTouchController to select (0.4 s) at 60 frames a second.
		const int PressFrames = 40;

		static string Touch(string[] parts)
		{
			string error;
			IsometricObject target = Find(parts[1], out error) as IsometricObject;
			if (target == null) return error ?? "not on the field: " + parts[1];
			Vector3 to = parts[0] == "drag"
				? new Vector3(float.Parse(parts[2], CultureInfo.InvariantCulture), 0f, float.Parse(parts[3], CultureInfo.InvariantCulture))
				: target.transform.position;
			Input.Play(Frames(target, parts[0], to));
			return "done";
		}

		// The touch frames, each computed as its frame begins from where the object and camera are then.
		static IEnumerable<Touch[]> Frames(IsometricObject target, string kind, Vector3 to)
		{
			Vector3 start = target.transform.position;
			Vector2 began = Screen(target, Vector3.zero);
			yield return One(began, TouchPhase.Began);
			if (kind != "touch")
				for (int i = 0; i < PressFrames; i++) yield return One(began, TouchPhase.Stationary);
			if (kind == "drag")
			{
				// A short move that stays on the object starts the drag, then the finger goes to the cell.
				yield return One(began + new Vector2(7.5f, 0f), TouchPhase.Moved);
				for (int i = 1; i <= 10; i++) yield return One(Screen(target, (to - start) * (i / 10f) - (target.transform.position - start)), TouchPhase.Moved);
			}
			Vector2 end = kind == "drag" ? Screen(target, to - target.transform.position) : began;
			yield return One(end, TouchPhase.Ended);
		}

		// The screen point over the middle of the object's touch box, shifted by a world offset.
		static Vector2 Screen(IsometricObject target, Vector3 offset)
		{
			IsometricCollider touchable = target.GetComponentInChildren<IsometricCollider>();
			BoxCollider box = touchable != null ? touchable.GetComponent<BoxCollider>() : target.GetComponentInChildren<BoxCollider>();
			Vector3 world = box != null ? box.transform.TransformPoint(box.center) + Vector3.up * box.size.y * 0.5f : target.transform.position;
			Vector3 screen = Camera.main.WorldToScreenPoint(world + offset);
			return new Vector2(screen.x, screen.y);
		}

		// A press on a UI element through its pointer handlers; the finger comes up after the seconds given.
		static string Hold(string[] parts)
		{
			string error;
			UnityEngine.Object target = Find(parts[1], out error);
			if (target == null) return error;
			IPointerUpHandler up = target as IPointerUpHandler;
			if (!(target is IPointerDownHandler) || up == null) return "no pointer handlers on " + parts[1];
			((IPointerDownHandler)target).OnPointerDown(new PointerEventData(EventSystem.current));
			Input.Play(HoldFrames(up, Time.time + float.Parse(parts[2], CultureInfo.InvariantCulture)));
			return "done";
		}

		static IEnumerable<Touch[]> HoldFrames(IPointerUpHandler up, float until)
		{
			while (Time.time < until) yield return null;
			up.OnPointerUp(new PointerEventData(EventSystem.current));
		}

		// A finger on the ground at a map cell, lifted at once or after the seconds given.
		static string Field(string[] parts)
		{
			Vector3 cell = new Vector3(float.Parse(parts[1], CultureInfo.InvariantCulture), 0f, float.Parse(parts[2], CultureInfo.InvariantCulture));
			int frames = parts.Length > 3 ? (int)(float.Parse(parts[3], CultureInfo.InvariantCulture) * 60f) : 0;
			Input.Play(FieldFrames(cell, frames));
			return "done";
		}

		static IEnumerable<Touch[]> FieldFrames(Vector3 cell, int frames)
		{
			Vector3 screen = Camera.main.WorldToScreenPoint(cell);
			Vector2 at = new Vector2(screen.x, screen.y);
			yield return One(at, TouchPhase.Began);
			for (int i = 0; i < frames; i++) yield return One(at, TouchPhase.Stationary);
			yield return One(at, TouchPhase.Ended);
		}

		// One finger moved by (dx, dy), or two fingers spread by d, from the screen's middle in ten steps.
		static IEnumerable<Touch[]> Fingers(string[] parts)
		{
			float[] n = parts.Skip(1).Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
			Vector2 middle = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
			Vector2 step = parts[0] == "pan" ? new Vector2(n[0], n[1]) * 0.1f : new Vector2(n[0] / 20f, 0f);
			Vector2 apart = parts[0] == "pan" ? Vector2.zero : new Vector2(100f, 0f);
			for (int i = 0; i <= 11; i++)
			{
				TouchPhase phase = i == 0 ? TouchPhase.Began : i == 11 ? TouchPhase.Ended : TouchPhase.Moved;
				Vector2 shift = step * Math.Min(i, 10);
				Vector2 delta = phase == TouchPhase.Moved ? step : Vector2.zero;
				Touch first = new Touch { fingerId = 0, position = middle + apart + shift, deltaPosition = delta, phase = phase };
				yield return parts[0] == "pan" ? new[] { first }
					: new[] { first, new Touch { fingerId = 1, position = middle - apart - shift, deltaPosition = -delta, phase = phase } };
			}
		}

		static Touch[] One(Vector2 position, TouchPhase phase)
		{
			return new[] { new Touch { fingerId = 0, position = position, phase = phase } };
		}
	}
}
