/// <summary>
/// Static entry points for plain messages with tags, errors and warnings, plus public output and
/// stack strings.
/// </summary>
public static class Log {
	public static string output = string.Empty;
	public static string stack = string.Empty;

	static string textFromFile;

	public static void Simple(string textIn, params string[] tags) {
	}

	public static void Error(string text) {
	}

	public static void Warning(string text) {
	}
}
