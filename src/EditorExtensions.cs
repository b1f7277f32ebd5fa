/*
 * Static extension helpers for Unity objects. They null-guard toggling and positioning of
 * GameObjects and Transforms, read and write mesh vertex data, fill textures, and parse color
 * text. They also do null-defaulting accessors and list popping. The ToNode methods write vectors,
 * keyframes and curves into SimpleJSON arrays in a fixed field order, and the To* readers take
 * them back from that same order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using System.Diagnostics;

public static class EditorExtensions
{
	/// <summary>
	/// Unity's overloaded == treats destroyed objects as null, so a destroyed GameObject is skipped
	/// here as well.
	/// </summary>
	public static void SetActiveNotNull(this GameObject g, bool set_active)
	{
		if (g != null) { g.SetActive(set_active); }
	}

	public static void SetX(this GameObject g, float x)
	{
		if (g != null) { SetX(g.transform, x); }
	}
	/// <summary>
	/// localPosition is a struct copy, so the component is changed on a local Vector3 and the whole
	/// vector is written back.
	/// </summary>
	public static void SetX(this Transform t, float x)
	{
		if (t != null) { Vector3 vec = t.localPosition; vec.x = x; t.localPosition = vec; }
	}

	public static void SetY(this Transform t, float y)
	{
		if (t != null) { Vector3 vec = t.localPosition; vec.y = y; t.localPosition = vec; }
	}

	/// <summary>
	/// Adds to the current local y instead of replacing it, e.g. y 2 plus 0.5 gives 2.5.
	/// </summary>
	public static void PlusY(this Transform t, float y)
	{
		if (t != null) { Vector3 vec = t.localPosition; vec.y += y; t.localPosition = vec; }
	}

	public static void SetScaleX(this GameObject g, float x)
	{
		if (g != null) { SetScaleX(g.transform, x); }
	}

	public static void SetScaleX(this Transform t, float x)
	{
		if (t != null) { Vector3 vec = t.localScale; vec.x = x; t.localScale = vec; }
	}

	/// <summary>
	/// Returns the text "null" in place of a null reference, so it still shows a value when logged.
	/// </summary>
	public static object DebugNull(this object obj)
	{
		if (obj == null) { return "null"; }
		return obj;
	}

	/// <summary>
	/// ReferenceEquals only catches a true null, so a destroyed Unity object still reaches the
	/// accessor.
	/// </summary>
	public static TResult NoNull<TObject, TResult>(this TObject obj, Func<TObject, TResult> accessor, TResult defaultingTo = default(TResult))
	{
		if (ReferenceEquals(obj, null)) { return defaultingTo; }
		return accessor(obj);
	}

	/// <summary>
	/// A null receiver yields the given default or an empty sequence; a non-null one returns
	/// whatever the accessor returns.
	/// </summary>
	public static IEnumerable<TResult> DefaultForNull<TObject, TResult>(this TObject obj, Func<TObject, IEnumerable<TResult>> accessor, IEnumerable<TResult> defaultingTo = null)
	{
		if (ReferenceEquals(obj, null)) { return defaultingTo ?? Enumerable.Empty<TResult>(); }
		return accessor(obj);
	}

	/// <summary>
	/// Removes from the front, shifting every remaining item. An empty list returns default(T),
	/// which can't be told apart from a stored default.
	/// </summary>
	public static T PopFirst<T>(this List<T> list)
	{
		if (list.Count > 0)
		{
			T item = list[0];
			list.RemoveAt(0);
			return item;
		}
		else { return default(T); }
	}

	/// <summary>
	/// Removes from the end, so no items shift; an empty list returns default(T).
	/// </summary>
	public static T Pop<T>(this List<T> list)
	{
		if (list.Count > 0)
		{
			T item = list[list.Count - 1];
			list.RemoveAt(list.Count-1);
			return item;
		}
		else { return default(T); }
	}


	/// <summary>
	/// Expects text like "RGBA(1, 0, 0, 1)": four numbers between the parentheses. Without
	/// parentheses it returns white. Fewer than four values throws, and parsing uses the invariant
	/// culture.
	/// </summary>
	public static Color ParseColor(this string color)
	{
		// "RGBA(1, 0, 0, 1)" splits into "RGBA", "1, 0, 0, 1" and an empty tail; the comma split
		// of the middle part gives "1", " 0", " 0", " 1".
		string[] strs = color.Split(new char[] { '(',')' });
		if (strs.Length > 1)
		{
			string[] vals = strs[1].Split(",".ToCharArray());
			Color c = new Color(0, 0, 0, 0);
			for(int i = 0; i < 4; ++i)
			{
				// Color's indexer maps 0 to 3 onto r, g, b, a. float.Parse's default style accepts
				// the leading spaces left by the split.
				c[i] = float.Parse(vals[i], System.Globalization.CultureInfo.InvariantCulture);
			}
			return c;
		}
		else { return Color.white; }
	}

	public static void debug(this string me) { UnityEngine.Debug.Log(me); }
	public static void debug(this string me, string log) { UnityEngine.Debug.Log(log+me); }

	public static int SetActiveChildren(this GameObject me, bool bActive)
	{
		if (me == null) {return -1;}
		foreach (Transform t in me.transform) {t.gameObject.SetActive(bActive);}
		return me.transform.childCount;
	}

	/// <summary>
	/// The receiver is ignored. Use it as t = 0.0.StartMeasure() and later t.EndMeasure(), which
	/// gives the seconds elapsed between the two calls.
	/// </summary>
	public static double StartMeasure(this double t) { return UnityEngine.Time.realtimeSinceStartup; }
	
	public static double EndMeasure(this double time_passed)
	{
		return UnityEngine.Time.realtimeSinceStartup - time_passed;
	}

	/// <summary>
	/// The receiver is ignored and a new RGBA32 texture without mipmaps is made. Apply(false, true)
	/// uploads it and makes it no longer readable, so GetPixels or Fill on the result fails
	/// afterwards.
	/// </summary>
	public static Texture2D Create(this Texture2D tex, int w, int h, Color color)
	{
		Texture2D newTex = new Texture2D(w, h, TextureFormat.RGBA32, false);
		newTex.Fill(color);
		newTex.Apply(false, true);
		return newTex;
	}

	/// <summary>
	/// Only sets pixel data on the CPU side; the caller must call Apply for it to reach the GPU.
	/// </summary>
	public static void Fill(this Texture2D tex, Color color)
	{
		Color[] cols = tex.GetPixels();
		for(int i = 0; i < cols.Length; ++i)
		{
			cols[i] = color;
		}
		tex.SetPixels(cols);
	}
	
	/// <summary>
	/// In SimpleJSON, index -1 appends a new element, so the order is x, y, z, which ToVector3
	/// reads back.
	/// </summary>
	public static JSONArray ToNode(this Vector3 vec)
	{
		JSONArray ret = new JSONArray();
		ret[-1].AsFloat = vec.x;
		ret[-1].AsFloat = vec.y;
		ret[-1].AsFloat = vec.z;
		return ret;
	}
	
	/// <summary>
	/// The five entries are time, value, inTangent, outTangent and tangentMode, the order
	/// ToKeyframe requires.
	/// </summary>
	public static JSONArray ToNode(this Keyframe key)
	{
		JSONArray ret = new JSONArray();
		ret[-1].AsFloat = key.time;
		ret[-1].AsFloat = key.value;
		ret[-1].AsFloat = key.inTangent;
		ret[-1].AsFloat = key.outTangent;
		ret[-1].AsInt = key.tangentMode;
		return ret;
	}
	
	public static JSONArray ToNode(this AnimationCurve curve)
	{
		JSONArray ret = new JSONArray();
		for(int i = 0; i < curve.keys.Length; ++i)
		{
			ret.Add(curve.keys[i].ToNode());
		}
		return ret;
	}
	
	/// <summary>
	/// Any count other than exactly 3 returns Vector3.zero rather than a partial vector.
	/// </summary>
	public static Vector3 ToVector3(this JSONArray node)
	{
		Vector3 ret = Vector3.zero;
		if (node.Count == 3)
		{
			ret = new Vector3(node[0].AsFloat, node[1].AsFloat, node[2].AsFloat);
		}
		return ret;
	}
	
	/// <summary>
	/// Any count other than 5 returns a key at time 0 with value 0.
	/// </summary>
	public static Keyframe ToKeyframe(this JSONArray node)
	{
		Keyframe ret = new Keyframe(0.0f, 0.0f);
		if (node.Count == 5)
		{
			ret.time = node[0].AsFloat;
			ret.value = node[1].AsFloat;
			ret.inTangent = node[2].AsFloat;
			ret.outTangent = node[3].AsFloat;
			ret.tangentMode = node[4].AsInt;
		}
		return ret;
	}
	
	/// <summary>
	/// Every element is read as a nested five-entry array through ToKeyframe. An empty array gives
	/// a curve with no keys.
	/// </summary>
	public static AnimationCurve ToAnimationCurve(this JSONArray node)
	{
		Keyframe[] keys = new Keyframe[node.Count];
		for(int i = 0; i < node.Count; ++i)
		{
			keys[i] = node[i].AsArray.ToKeyframe();
		}
		return new AnimationCurve(keys);
	}
	
	/// <summary>
	/// Alpha is random too, so the result can be anywhere from opaque to fully transparent.
	/// </summary>
	public static Mesh SetRandomColor(this Mesh mesh)
	{
		Color randomColor = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
		return mesh.SetColor(randomColor);
	}
	
	/// <summary>
	/// Gives every vertex the same color and returns the same mesh so calls can chain; a null mesh
	/// returns null.
	/// </summary>
	public static Mesh SetColor(this Mesh mesh, Color color)
	{
		if (mesh != null)
		{
			Color[] newColors = new Color[mesh.vertexCount];
			for (int j = 0; j < mesh.vertexCount; ++j)
			{
				newColors[j] = color;
			}
			mesh.colors = newColors;
			return mesh;
		}
		else { return null; }
	}
	
	/// <summary>
	/// mesh.vertices returns a copy, so the offset vertices must be assigned back for the change to
	/// take effect.
	/// </summary>
	public static Mesh Move(this Mesh mesh, Vector3 amount)
	{
		if (mesh != null)
		{
			Vector3[] verticies = mesh.vertices;
			for (int j = 0; j < verticies.Length; ++j)
			{
				verticies[j] += amount;
			}
			mesh.vertices = verticies;
			return mesh;
		}
		else { return null; }
	}
	
	public static void SetAlpha(this Mesh mesh, float a)
	{
		if (mesh != null)
		{
			Color[] newColors = mesh.colors;
			// mesh.colors is also a copy and is written back at the end.
			if (newColors == null || newColors.Length != mesh.vertexCount) { newColors = new Color[mesh.vertexCount]; }
			for (int j = 0; j < mesh.vertexCount; ++j)
			{
				// Existing RGB is kept; a mesh without vertex colors becomes black with the given
				// alpha.
				newColors[j].a = a;
			}
			mesh.colors = newColors;
		}
	}
	
	public static bool Approximately(this float me, float check) { return Mathf.Approximately(me, check); }

	public static void Parent(this GameObject whom, GameObject toWho) { Parent(whom.transform, toWho.transform); }
	/// <summary>
	/// SetParent keeps the world position, then local scale and position are reset to one and zero,
	/// placing the child at the parent's origin. Local rotation is left as it is.
	/// </summary>
	public static void Parent(this Transform whom, Transform toWho)
	{
		whom.SetParent(toWho);
		whom.localScale    = Vector3.one;
		whom.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Compares the exact runtime type, so any other collider type gives null.
	/// </summary>
	public static BoxCollider Box(this Collider collider)
	{
		if (collider != null && collider.GetType() == typeof(BoxCollider)) { return (collider as BoxCollider); }
		return null;
	}

	/// <summary>
	/// Copies only center and size; other collider settings on copy_to stay as they are.
	/// </summary>
	public static void CopyBoxToBox(this BoxCollider copy_to, BoxCollider copy_from)
	{
		copy_to.center = copy_from.center;
		copy_to.size = copy_from.size;
	}
}
