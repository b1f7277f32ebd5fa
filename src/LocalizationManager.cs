using Quaravel.Localisation;

/// <summary>
/// Older access point to the translated texts; it reads them from the localisation library.
/// </summary>
public class LocalizationManager
{
	private static LocalizationManager _instance;

	public static LocalizationManager Instance()
	{
		if (_instance == null)
		{
			_instance = new LocalizationManager();
		}
		return _instance;
	}

	/// <summary>
	/// The text of the key in the current language, or the key itself when there is none.
	/// </summary>
	public string GetTextValue(string key)
	{
		string value = LocalisationManager.Instance.GetTextValue(key) as string;
		return string.IsNullOrEmpty(value) ? key : value;
	}
}
