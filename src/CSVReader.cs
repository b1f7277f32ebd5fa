using System.Collections.Generic;
using System.Text;

/// <summary>
/// Reads comma-separated text into a grid.
/// </summary>
public static class CSVReader
{
	/// <summary>
	/// Returns grid[column, line]. Quoted fields may hold commas, line breaks and doubled quotes.
	/// The grid has one spare column and one spare line (left null), so a loop up to
	/// GetUpperBound visits exactly the cells read.
	/// </summary>
	public static string[,] SplitCsvGrid(string csvText)
	{
		List<List<string>> lines = ParseLines(csvText ?? string.Empty);
		int width = 0;
		for (int i = 0; i < lines.Count; i++)
		{
			if (lines[i].Count > width)
			{
				width = lines[i].Count;
			}
		}

		string[,] grid = new string[width + 1, lines.Count + 1];
		for (int y = 0; y < lines.Count; y++)
		{
			for (int x = 0; x < lines[y].Count; x++)
			{
				grid[x, y] = lines[y][x];
			}
		}
		return grid;
	}

	private static List<List<string>> ParseLines(string text)
	{
		List<List<string>> lines = new List<List<string>>();
		List<string> fields = new List<string>();
		StringBuilder field = new StringBuilder();
		bool inQuotes = false;
		bool lineHasData = false;

		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (inQuotes)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"')
					{
						field.Append('"');
						i++;
					}
					else
					{
						inQuotes = false;
					}
				}
				else
				{
					field.Append(c);
				}
				continue;
			}

			switch (c)
			{
				case '"':
					inQuotes = true;
					lineHasData = true;
					break;
				case ',':
					fields.Add(field.ToString());
					field.Length = 0;
					lineHasData = true;
					break;
				case '\r':
					break;
				case '\n':
					if (lineHasData || field.Length > 0)
					{
						fields.Add(field.ToString());
						lines.Add(fields);
					}
					fields = new List<string>();
					field.Length = 0;
					lineHasData = false;
					break;
				default:
					field.Append(c);
					lineHasData = true;
					break;
			}
		}
		if (lineHasData || field.Length > 0)
		{
			fields.Add(field.ToString());
			lines.Add(fields);
		}
		return lines;
	}
}
