using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text setters and small extension helpers. The Text methods are extensions, so both
/// Utility.SetValueText(text, v) and text.SetValueText(v) work. A null Text is skipped.
/// </summary>
public static class Utility
{
	private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	private const string ResourcesFolder = "Resources/";

	#region Text

	/// <summary>
	/// Shows the string as given; callers convert digits for right-to-left text themselves.
	/// </summary>
	public static void SetValueText(this Text text, string value)
	{
		if (text != null)
		{
			text.text = value ?? string.Empty;
		}
	}

	/// <summary>
	/// Numbers are shown with Arabic-Indic digits when the language is right-to-left.
	/// </summary>
	public static void SetValueText(this Text text, int value)
	{
		SetValueText(text, LanguageController.GetArabicIndicNumeralsIsRTL(value.ToString()));
	}

	public static void SetValueText(this Text text, float value)
	{
		SetValueText(text, LanguageController.GetArabicIndicNumeralsIsRTL(value.ToString()));
	}

	public static void SetValueText(this Text text, object value)
	{
		SetValueText(text, value == null ? string.Empty : LanguageController.GetArabicIndicNumeralsIsRTL(value.ToString()));
	}

	/// <summary>
	/// Shows the current language's text for the key.
	/// </summary>
	public static void SetLocalizeText(this Text text, string key)
	{
		if (text != null)
		{
			text.text = string.IsNullOrEmpty(key) ? string.Empty : SingletonMonoBehaviour<LanguageController>.Instance.GetString(key);
		}
	}

	#endregion

	public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
	{
		return UnixEpoch.AddSeconds(unixTimeStamp);
	}

	/// <summary>
	/// Turns an asset path into a Resources.Load path: backslashes become slashes, everything up to
	/// and including "Resources/" and the file extension are dropped. For example
	/// "Assets/Resources/Units/Icon.png" gives "Units/Icon".
	/// </summary>
	public static string CleanPath(this string path)
	{
		if (string.IsNullOrEmpty(path))
		{
			return path;
		}
		string clean = path.Replace('\\', '/').Trim();
		int resources = clean.LastIndexOf(ResourcesFolder, StringComparison.Ordinal);
		if (resources >= 0)
		{
			clean = clean.Substring(resources + ResourcesFolder.Length);
		}
		int slash = clean.LastIndexOf('/');
		int dot = clean.LastIndexOf('.');
		if (dot > slash)
		{
			clean = clean.Substring(0, dot);
		}
		return clean;
	}

	#region Extensions

	public static EFractionType ToEFactionType(this Building.Faction faction)
	{
		switch (faction)
		{
			case Building.Faction.ninja:
				return EFractionType.Ninja;
			case Building.Faction.pirate:
				return EFractionType.Pirat;
			default:
				return EFractionType.all;
		}
	}

	public static Vector2 GetSize(this RectTransform rectTransform)
	{
		return rectTransform.rect.size;
	}

	public static void SetSize(this RectTransform rectTransform, Vector2 size)
	{
		rectTransform.sizeDelta = size;
	}

	/// <summary>
	/// Sets the width part of sizeDelta; on a stretched rect a negative value narrows it.
	/// </summary>
	public static void SetWidth(this RectTransform rectTransform, float width)
	{
		rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
	}

	public static void SetDefaultScale(this RectTransform rectTransform)
	{
		rectTransform.localScale = Vector3.one;
	}

	public static float GetHeight(this RectTransform rectTransform)
	{
		return rectTransform.rect.height;
	}

	public static float GetWidth(this RectTransform rectTransform)
	{
		return rectTransform.rect.width;
	}

	public static void LocalScaleX(this Transform transform, float x)
	{
		Vector3 scale = transform.localScale;
		scale.x = x;
		transform.localScale = scale;
	}

	/// <summary>
	/// The transform's position pulled toward the camera for drawing order, as
	/// MapObjectGeometry.GetNewPositionWithOffset does.
	/// </summary>
	public static Vector3 GetNewPositionWithOffset(this Transform transform)
	{
		return MapObjectGeometry.GetNewPositionWithOffset(transform.position);
	}

	/// <summary>
	/// Adds the value to each of x, y and z.
	/// </summary>
	public static Vector3 Plus(this Vector3 vector, float value)
	{
		return new Vector3(vector.x + value, vector.y + value, vector.z + value);
	}

	#endregion
}
