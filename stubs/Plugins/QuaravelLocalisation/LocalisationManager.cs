// Stand-in for the localisation SDK's manager (namespace Quaravel.Localisation: LocalisationManager,
// QuaravelCultureInfo, LocalisedValueData, the Localise string extensions and the culture-changed events).
// GetTextValue reads the current culture's string table from Resources/Languages/<language code>
// ("key = value" lines, '#' starts a comment, as the game's own TextConverter writes them); without a
// table, or for a key the table lacks, it returns the key.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaravel.Localisation
{
	/// <summary>
	/// Keeps one lazily created manager that holds the current culture and a string table loaded on
	/// the first lookup. ChangeCulture drops the table so the next GetTextValue reloads it. It then
	/// calls the registered handlers from High to Low priority, in registration order within a
	/// priority, working over a copy so handlers can unregister while running. Table lines are
	/// split at the first '=', keys are compared without regard to case, and one space after '=' is
	/// dropped. Localise with arguments applies string.Format and keeps the unformatted text if the
	/// format is invalid.
	/// </summary>
	[Serializable]
	public class QuaravelCultureInfo
	{
		public string LanguageCode { get; private set; }
		public bool IsRightToLeft { get; private set; }

		public QuaravelCultureInfo(string languageCode, bool isRightToLeft)
		{
			LanguageCode = languageCode;
			IsRightToLeft = isRightToLeft;
		}

		public override string ToString()
		{
			return LanguageCode;
		}
	}

	[Serializable]
	public class LocalisedValueData
	{
		public string UnconvertedStringValue;

		public LocalisedValueData(string value)
		{
			UnconvertedStringValue = value;
		}
	}

	public class LocalisationManager
	{
		/// <summary>Order in which culture-changed handlers run: High first, Low last.</summary>
		public enum Priority
		{
			Low,
			Normal,
			High
		}

		private const string TablesFolder = "Languages/";

		private static LocalisationManager _instance;

		public static bool HasInstance
		{
			get { return _instance != null; }
		}

		public static LocalisationManager Instance
		{
			get
			{
				if (_instance == null)
					_instance = new LocalisationManager();
				return _instance;
			}
		}

		// The languages the game maps device languages to (LanguageController); English first.
		private readonly List<QuaravelCultureInfo> _cultures = new List<QuaravelCultureInfo>
		{
			new QuaravelCultureInfo("en", false),
			new QuaravelCultureInfo("ru", false),
			new QuaravelCultureInfo("sv", false),
			new QuaravelCultureInfo("ar", true),
			new QuaravelCultureInfo("de", false),
			new QuaravelCultureInfo("es", false),
			new QuaravelCultureInfo("fr", false),
			new QuaravelCultureInfo("it", false),
			new QuaravelCultureInfo("ko", false),
			new QuaravelCultureInfo("pt", false),
			new QuaravelCultureInfo("zh-CN", false),
			new QuaravelCultureInfo("ja", false)
		};

		private readonly List<KeyValuePair<Priority, Action<QuaravelCultureInfo>>> _handlers = new List<KeyValuePair<Priority, Action<QuaravelCultureInfo>>>();
		private Dictionary<string, string> _table;

		public QuaravelCultureInfo CurrentlyLoadedCulture { get; private set; }

		public List<QuaravelCultureInfo> AllSupportedCultures
		{
			get { return new List<QuaravelCultureInfo>(_cultures); }
		}

		private LocalisationManager()
		{
			CurrentlyLoadedCulture = _cultures[0];
		}

		public void ChangeCulture(QuaravelCultureInfo culture)
		{
			if (culture == null)
				return;
			CurrentlyLoadedCulture = culture;
			_table = null;

			List<KeyValuePair<Priority, Action<QuaravelCultureInfo>>> handlers = new List<KeyValuePair<Priority, Action<QuaravelCultureInfo>>>(_handlers);
			for (int p = (int)Priority.High; p >= (int)Priority.Low; p--)
			{
				foreach (KeyValuePair<Priority, Action<QuaravelCultureInfo>> handler in handlers)
				{
					if ((int)handler.Key == p)
						handler.Value(culture);
				}
			}
		}

		/// <summary>The text of the key in the current culture's table, else the key.</summary>
		public object GetTextValue(string key)
		{
			if (key == null)
				return null;
			string text;
			if (Table.TryGetValue(key, out text))
				return text;
			return key;
		}

		internal void AddCultureChangedHandler(Action<QuaravelCultureInfo> handler, Priority priority)
		{
			if (handler != null)
				_handlers.Add(new KeyValuePair<Priority, Action<QuaravelCultureInfo>>(priority, handler));
		}

		internal void RemoveCultureChangedHandler(Action<QuaravelCultureInfo> handler)
		{
			for (int i = _handlers.Count - 1; i >= 0; i--)
			{
				if (_handlers[i].Value == handler)
				{
					_handlers.RemoveAt(i);
					break;
				}
			}
		}

		private Dictionary<string, string> Table
		{
			get
			{
				if (_table == null)
					_table = LoadTable(CurrentlyLoadedCulture.LanguageCode);
				return _table;
			}
		}

		private static Dictionary<string, string> LoadTable(string languageCode)
		{
			Dictionary<string, string> table = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			TextAsset asset = Resources.Load(TablesFolder + languageCode, typeof(TextAsset)) as TextAsset;
			if (asset == null || string.IsNullOrEmpty(asset.text))
				return table;

			foreach (string rawLine in asset.text.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				if (line.Length == 0 || line.TrimStart().StartsWith("#"))
					continue;
				int eq = line.IndexOf('=');
				if (eq <= 0)
					continue;
				string key = line.Substring(0, eq).Trim();
				string value = line.Substring(eq + 1);
				if (value.StartsWith(" "))
					value = value.Substring(1);
				if (key.Length > 0)
					table[key] = value;
			}
			return table;
		}
	}

	public static class LocalisationStringExtensions
	{
		public static LocalisedValueData Localise(this string key)
		{
			return new LocalisedValueData(LocalisationManager.Instance.GetTextValue(key) as string);
		}

		public static LocalisedValueData Localise(this string key, params object[] args)
		{
			string text = LocalisationManager.Instance.GetTextValue(key) as string;
			if (text != null && args != null && args.Length > 0)
			{
				try
				{
					text = string.Format(text, args);
				}
				catch (FormatException)
				{
				}
			}
			return new LocalisedValueData(text);
		}
	}

	public static class LocalisationBehaviourExtensions
	{
		public static void RegisterCultureChangedEvent(this MonoBehaviour behaviour, Action<QuaravelCultureInfo> handler, LocalisationManager.Priority priority)
		{
			LocalisationManager.Instance.AddCultureChangedHandler(handler, priority);
		}

		public static void UnregisterCultureChangedEvent(this MonoBehaviour behaviour, Action<QuaravelCultureInfo> handler)
		{
			if (LocalisationManager.HasInstance)
				LocalisationManager.Instance.RemoveCultureChangedHandler(handler);
		}
	}
}
