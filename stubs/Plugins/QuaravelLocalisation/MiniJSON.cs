// Stand-in for the localisation SDK's bundled JSON reader (Quaravel.Localisation.MiniJSON.Json.Deserialize):
// a small working reader. Objects become Dictionary<string, object>, arrays List<object>, strings string,
// whole numbers long, other numbers double, true/false bool, null null. Text that is not JSON gives null.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Quaravel.Localisation.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			Reader reader = new Reader(json);
			try
			{
				object value = reader.ReadValue();
				reader.SkipWhite();
				return reader.AtEnd ? value : null;
			}
			catch (System.FormatException)
			{
				return null;
			}
		}

		private class Reader
		{
			private readonly string _s;
			private int _i;

			public Reader(string s)
			{
				_s = s;
			}

			public bool AtEnd
			{
				get { return _i >= _s.Length; }
			}

			public void SkipWhite()
			{
				while (_i < _s.Length && char.IsWhiteSpace(_s[_i]))
					_i++;
			}

			private char Peek()
			{
				SkipWhite();
				if (_i >= _s.Length)
					throw new System.FormatException("unexpected end");
				return _s[_i];
			}

			private void Expect(char c)
			{
				if (Peek() != c)
					throw new System.FormatException("expected " + c);
				_i++;
			}

			public object ReadValue()
			{
				char c = Peek();
				switch (c)
				{
					case '{': return ReadObject();
					case '[': return ReadArray();
					case '"': return ReadString();
				}
				if (c == '-' || char.IsDigit(c))
					return ReadNumber();
				if (Match("true"))
					return true;
				if (Match("false"))
					return false;
				if (Match("null"))
					return null;
				throw new System.FormatException("unexpected " + c);
			}

			private bool Match(string word)
			{
				if (string.CompareOrdinal(_s, _i, word, 0, word.Length) == 0)
				{
					_i += word.Length;
					return true;
				}
				return false;
			}

			private Dictionary<string, object> ReadObject()
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				Expect('{');
				if (Peek() == '}')
				{
					_i++;
					return dict;
				}
				while (true)
				{
					if (Peek() != '"')
						throw new System.FormatException("expected key");
					string key = ReadString();
					Expect(':');
					dict[key] = ReadValue();
					char c = Peek();
					_i++;
					if (c == '}')
						return dict;
					if (c != ',')
						throw new System.FormatException("expected , or }");
				}
			}

			private List<object> ReadArray()
			{
				List<object> list = new List<object>();
				Expect('[');
				if (Peek() == ']')
				{
					_i++;
					return list;
				}
				while (true)
				{
					list.Add(ReadValue());
					char c = Peek();
					_i++;
					if (c == ']')
						return list;
					if (c != ',')
						throw new System.FormatException("expected , or ]");
				}
			}

			private string ReadString()
			{
				Expect('"');
				StringBuilder sb = new StringBuilder();
				while (true)
				{
					if (_i >= _s.Length)
						throw new System.FormatException("unterminated string");
					char c = _s[_i++];
					if (c == '"')
						return sb.ToString();
					if (c != '\\')
					{
						sb.Append(c);
						continue;
					}
					if (_i >= _s.Length)
						throw new System.FormatException("unterminated string");
					char e = _s[_i++];
					switch (e)
					{
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'n': sb.Append('\n'); break;
						case 'r': sb.Append('\r'); break;
						case 't': sb.Append('\t'); break;
						case 'u':
							{
								int code;
								if (_i + 4 > _s.Length || !int.TryParse(_s.Substring(_i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
									throw new System.FormatException("bad \\u escape");
								sb.Append((char)code);
								_i += 4;
								break;
							}
						default: sb.Append(e); break;
					}
				}
			}

			private object ReadNumber()
			{
				int start = _i;
				while (_i < _s.Length && "+-0123456789.eE".IndexOf(_s[_i]) >= 0)
					_i++;
				string text = _s.Substring(start, _i - start);
				long l;
				if (text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
					return l;
				double d;
				if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					return d;
				throw new System.FormatException("bad number " + text);
			}
		}
	}
}
