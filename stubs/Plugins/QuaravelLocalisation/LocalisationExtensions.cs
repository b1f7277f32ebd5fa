// Stand-in for the localisation SDK's helper extensions (namespace Quaravel.Localisation): colour values of
// rich-text tags (plain names and hex sequences) and the child lookup on GameObject that its text renderers use.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Quaravel.Localisation
{
	public static class LocalisationColorExtensions
	{
		// The colour names of rich-text markup, as RRGGBBAA.
		private static readonly Dictionary<string, string> PlainColors = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
		{
			{ "aqua", "00ffffff" }, { "black", "000000ff" }, { "blue", "0000ffff" }, { "brown", "a52a2aff" },
			{ "cyan", "00ffffff" }, { "darkblue", "0000a0ff" }, { "fuchsia", "ff00ffff" }, { "green", "008000ff" },
			{ "grey", "808080ff" }, { "gray", "808080ff" }, { "lightblue", "add8e6ff" }, { "lime", "00ff00ff" },
			{ "magenta", "ff00ffff" }, { "maroon", "800000ff" }, { "navy", "000080ff" }, { "olive", "808000ff" },
			{ "orange", "ffa500ff" }, { "purple", "800080ff" }, { "red", "ff0000ff" }, { "silver", "c0c0c0ff" },
			{ "teal", "008080ff" }, { "white", "ffffffff" }, { "yellow", "ffff00ff" }
		};

		public static bool IsValidPlainTextColor(this string value)
		{
			return !string.IsNullOrEmpty(value) && PlainColors.ContainsKey(value.Trim());
		}

		public static Color CreateFromPlainText(this string value)
		{
			string hex;
			if (value != null && PlainColors.TryGetValue(value.Trim(), out hex))
				return hex.CreateFromHex();
			return Color.white;
		}

		/// <summary>True for hex digits, with or without a leading '#'.</summary>
		public static bool IsValidHexSequence(this string value)
		{
			if (string.IsNullOrEmpty(value))
				return false;
			string digits = value.StartsWith("#") ? value.Substring(1) : value;
			if (digits.Length == 0)
				return false;
			foreach (char c in digits)
			{
				if (!System.Uri.IsHexDigit(c))
					return false;
			}
			return true;
		}

		/// <summary>RRGGBB or RRGGBBAA, with or without a leading '#'; alpha is 1 when absent.</summary>
		public static Color CreateFromHex(this string value)
		{
			string digits = value.StartsWith("#") ? value.Substring(1) : value;
			float r = Channel(digits, 0);
			float g = Channel(digits, 2);
			float b = Channel(digits, 4);
			float a = digits.Length >= 8 ? Channel(digits, 6) : 1f;
			return new Color(r, g, b, a);
		}

		private static float Channel(string digits, int start)
		{
			int v;
			if (digits.Length >= start + 2 && int.TryParse(digits.Substring(start, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
				return v / 255f;
			return 0f;
		}
	}

	public static class LocalisationGameObjectExtensions
	{
		/// <summary>The first child (searched depth-first) with the name, or null.</summary>
		public static GameObject FindChildByName(this GameObject parent, string name)
		{
			if (parent == null)
				return null;
			Transform t = parent.transform;
			for (int i = 0; i < t.childCount; i++)
			{
				Transform child = t.GetChild(i);
				if (child.gameObject.name == name)
					return child.gameObject;
			}
			for (int i = 0; i < t.childCount; i++)
			{
				GameObject found = t.GetChild(i).gameObject.FindChildByName(name);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>A new empty object with the name, under the parent.</summary>
		public static GameObject AddChild(this GameObject parent, string name)
		{
			GameObject child = new GameObject();
			child.name = name;
			child.transform.SetParent(parent.transform);
			return child;
		}
	}
}
