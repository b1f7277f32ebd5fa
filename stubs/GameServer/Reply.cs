// Stand-in for the game's server: reply building helpers (JSON objects, error shape, request value reading).
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class Reply
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static string Text(JsonNode node) { return node.ToJsonString(options); }

		public static JsonObject Error(int id, string description)
		{
			return new JsonObject { ["status"] = "error", ["id"] = id, ["description"] = description };
		}

		/// <summary>Seconds the clock is put forward, so that a test need not wait out a timer; a new server starts at 0.</summary>
		public static long Skew;

		public static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + Skew; }

		public static JsonObject Ok()
		{
			return new JsonObject { ["status"] = "ok", ["timestamp"] = Now() };
		}
	}

	// Request values as protocol.md 1.2 says they arrive: quotes stripped, arrays as text.
	public sealed class Request
	{
		public readonly string Cmd;
		readonly Dictionary<string, string> fields;

		public Request(string cmd, Dictionary<string, string> fields) { Cmd = cmd; this.fields = fields; }

		public bool Has(string key) { return fields.ContainsKey(key); }

		public string Str(string key)
		{
			return fields.TryGetValue(key, out var v) ? Unescape(v) : "";
		}

		// The value as it arrived, escapes kept.
		public string Raw(string key)
		{
			return fields.TryGetValue(key, out var v) ? v : "";
		}

		public int Int(string key, int def = 0)
		{
			string s = Str(key).Trim();
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return i;
			if (double.TryParse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return (int)d;
			return def;
		}

		public long Long(string key)
		{
			long.TryParse(Str(key).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var l);
			return l;
		}

		public double Double(string key)
		{
			double.TryParse(Str(key).Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d);
			return d;
		}

		public bool Flag(string key)
		{
			string s = Str(key).Trim().ToLowerInvariant();
			return s == "1" || s == "true";
		}

		// An array sent as "[ a, b, {k:v} ]": the top-level items as text.
		public List<string> Items(string key)
		{
			return SplitItems(fields.TryGetValue(key, out var v) ? v : "");
		}

		public static List<string> SplitItems(string text)
		{
			var list = new List<string>();
			text = text.Trim();
			if (text.StartsWith("[")) text = text.Substring(1);
			if (text.EndsWith("]")) text = text.Substring(0, text.Length - 1);
			int depth = 0, start = 0;
			for (int i = 0; i <= text.Length; i++)
			{
				if (i == text.Length || (text[i] == ',' && depth == 0))
				{
					string item = text.Substring(start, i - start).Trim();
					if (item.Length > 0) list.Add(item);
					start = i + 1;
					continue;
				}
				char c = text[i];
				if (c == '[' || c == '{') depth++;
				else if (c == ']' || c == '}') depth--;
			}
			return list;
		}

		// An object sent as "{k:v,k2:v2}" (quotes stripped): its top-level pairs.
		public static Dictionary<string, string> SplitObject(string text)
		{
			var map = new Dictionary<string, string>();
			text = text.Trim();
			if (text.StartsWith("{")) text = text.Substring(1);
			if (text.EndsWith("}")) text = text.Substring(0, text.Length - 1);
			foreach (var pair in SplitItems(text))
			{
				int colon = pair.IndexOf(':');
				if (colon < 0) continue;
				map[pair.Substring(0, colon).Trim().Trim('\\')] = pair.Substring(colon + 1).Trim().Trim('\\');
			}
			return map;
		}

		// JSON escapes left by the client's encoding (a lone \ stood for a quote and is dropped).
		public static string Unescape(string s)
		{
			if (s.IndexOf('\\') < 0) return s;
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c != '\\' || i + 1 >= s.Length) { if (c != '\\') sb.Append(c); continue; }
				char n = s[i + 1];
				switch (n)
				{
					case '\\': sb.Append('\\'); i++; break;
					case 'n': sb.Append('\n'); i++; break;
					case 'r': sb.Append('\r'); i++; break;
					case 't': sb.Append('\t'); i++; break;
					case 'b': sb.Append('\b'); i++; break;
					case 'f': sb.Append('\f'); i++; break;
					case '/': sb.Append('/'); i++; break;
					default: sb.Append('"'); break;
				}
			}
			return sb.ToString();
		}

		public override string ToString() { return Cmd; }
	}
}
