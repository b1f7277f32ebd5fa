using System.IO;
using UnityEngine;

/// <summary>
/// The game's access to saved settings: the engine's PlayerPrefs, plus file paths under the
/// persistent data folder.
/// </summary>
public static class CustomPlayerPrefs
{
	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static string GetString(string key)
	{
		return PlayerPrefs.GetString(key);
	}

	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static int GetInt(string key)
	{
		return PlayerPrefs.GetInt(key);
	}

	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static float GetFloat(string key)
	{
		return PlayerPrefs.GetFloat(key);
	}

	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Full path of a file under Application.persistentDataPath. Backslashes in the name are folder
	/// separators; missing folders are created so the file can be written at once.
	/// </summary>
	public static string GetDataPathFilename(string fileName)
	{
		string relative = (fileName ?? string.Empty).Replace('\\', '/').TrimStart('/');
		string path = Path.Combine(Application.persistentDataPath, relative.Replace('/', Path.DirectorySeparatorChar));
		string folder = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(folder))
		{
			Directory.CreateDirectory(folder);
		}
		return path;
	}
}
