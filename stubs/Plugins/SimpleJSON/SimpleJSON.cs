// Replacement for the SimpleJSON library (its older API: JSONNode, JSONClass, JSONArray, JSONData, Childs),
// written from the game's callers: a small working JSON reader and writer.
// Every value is held as text; AsInt/AsFloat/AsDouble/AsBool read that text.
// A missing key reads as an empty node: Value "", AsInt 0, Count 0, and `node == null` is true for it;
// giving it a value (or asking it for AsArray/AsObject) attaches it to the node it came from.
// JSON.Parse returns null for text that is not a JSON object or array.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode
	{
		#region node members (a bare node holds nothing)

		public virtual JSONNode this[int aIndex]
		{
			get { return null; }
			set { }
		}

		public virtual JSONNode this[string aKey]
		{
			get { return null; }
			set { }
		}

		public virtual string Value
		{
			get { return ""; }
			set { }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public virtual void Add(string aKey, JSONNode aItem)
		{
		}

		public virtual void Add(JSONNode aItem)
		{
			Add("", aItem);
		}

		public virtual JSONNode Remove(string aKey)
		{
			return null;
		}

		public virtual JSONNode Remove(int aIndex)
		{
			return null;
		}

		public virtual JSONNode Remove(JSONNode aNode)
		{
			return aNode;
		}

		public virtual IEnumerable<JSONNode> Childs
		{
			get { yield break; }
		}

		public override string ToString()
		{
			return "JSONNode";
		}

		#endregion

		#region typed access

		public virtual int AsInt
		{
			get
			{
				int v;
				return int.TryParse(Value, out v) ? v : 0;
			}
			set { Value = value.ToString(); }
		}

		public virtual float AsFloat
		{
			get
			{
				float v;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.CurrentCulture, out v) ? v : 0f;
			}
			set { Value = value.ToString(); }
		}

		public virtual double AsDouble
		{
			get
			{
				double v;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.CurrentCulture, out v) ? v : 0.0;
			}
			set { Value = value.ToString(); }
		}

		public virtual bool AsBool
		{
			get
			{
				bool v;
				if (bool.TryParse(Value, out v))
					return v;
				return !string.IsNullOrEmpty(Value);
			}
			set { Value = value ? "true" : "false"; }
		}

		public virtual JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public virtual JSONClass AsObject
		{
			get { return this as JSONClass; }
		}

		#endregion

		#region operators

		public static implicit operator JSONNode(string s)
		{
			return new JSONData(s);
		}

		public static implicit operator string(JSONNode d)
		{
			return d == null ? null : d.Value;
		}

		static bool IsNullLike(object o)
		{
			return o == null || o is JSONLazyCreator;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (IsNullLike(a) && IsNullLike(b))
				return true;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion

		#region writing

		internal static string Escape(string aText)
		{
			if (aText == null)
				return "";
			StringBuilder sb = new StringBuilder(aText.Length + 8);
			foreach (char c in aText)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '\"': sb.Append("\\\""); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		#endregion

		#region reading

		/// <summary>
		/// Reads JSON text. Keys and values may be quoted or bare; every value is kept as text
		/// (numbers, true/false and null included). Returns null when the text holds no object or
		/// array, or its brackets or quotes do not match.
		/// </summary>
		public static JSONNode Parse(string aJSON)
		{
			if (aJSON == null)
				return null;

			Stack<JSONNode> stack = new Stack<JSONNode>();
			JSONNode root = null;
			StringBuilder token = new StringBuilder();
			string tokenName = "";
			bool quoteMode = false;
			bool tokenQuoted = false;
			int i = 0;

			while (i < aJSON.Length)
			{
				char c = aJSON[i];
				if (quoteMode)
				{
					if (c == '"')
					{
						quoteMode = false;
					}
					else if (c == '\\')
					{
						i++;
						if (i >= aJSON.Length)
							return null;
						char e = aJSON[i];
						switch (e)
						{
							case 't': token.Append('\t'); break;
							case 'r': token.Append('\r'); break;
							case 'n': token.Append('\n'); break;
							case 'b': token.Append('\b'); break;
							case 'f': token.Append('\f'); break;
							case 'u':
								{
									int code;
									if (i + 4 < aJSON.Length && int.TryParse(aJSON.Substring(i + 1, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
									{
										token.Append((char)code);
										i += 4;
									}
									else
									{
										token.Append('u');
									}
									break;
								}
							default: token.Append(e); break;
						}
					}
					else
					{
						token.Append(c);
					}
					i++;
					continue;
				}

				switch (c)
				{
					case '{':
					case '[':
						{
							JSONNode container = c == '{' ? (JSONNode)new JSONClass() : new JSONArray();
							if (stack.Count > 0)
								AddTo(stack.Peek(), tokenName, container);
							else if (root == null)
								root = container;
							else
								return root; // text after the first complete value is ignored
							stack.Push(container);
							tokenName = "";
							token.Length = 0;
							tokenQuoted = false;
							break;
						}

					case '}':
					case ']':
						{
							// A closing bracket with nothing open gives null here, where
							// SimpleJSON throws an exception for too many closing brackets.
							if (stack.Count == 0)
								return null;
							JSONNode top = stack.Peek();
							if ((c == '}') != (top is JSONClass))
								return null;
							if (token.Length > 0 || tokenQuoted)
								AddTo(top, tokenName, new JSONData(token.ToString()));
							stack.Pop();
							tokenName = "";
							token.Length = 0;
							tokenQuoted = false;
							break;
						}

					case ':':
						tokenName = token.ToString();
						token.Length = 0;
						tokenQuoted = false;
						break;

					case '"':
						quoteMode = true;
						tokenQuoted = true;
						break;

					case ',':
						if (stack.Count > 0 && (token.Length > 0 || tokenQuoted))
							AddTo(stack.Peek(), tokenName, new JSONData(token.ToString()));
						tokenName = "";
						token.Length = 0;
						tokenQuoted = false;
						break;

					case ' ':
					case '\t':
					case '\r':
					case '\n':
						break;

					default:
						token.Append(c);
						break;
				}
				i++;
			}

			// An unclosed quote gives null here, where SimpleJSON throws an exception.
			if (quoteMode || stack.Count > 0)
				return null;
			return root;
		}

		static void AddTo(JSONNode container, string name, JSONNode item)
		{
			if (container is JSONArray)
				container.Add(item);
			else
				container.Add(name, item);
		}

		#endregion
	}

	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		private readonly List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= m_List.Count)
					return new JSONLazyCreator(this);
				return m_List[aIndex];
			}
			set
			{
				if (aIndex < 0 || aIndex >= m_List.Count)
					m_List.Add(value);
				else
					m_List[aIndex] = value;
			}
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this); }
			set { m_List.Add(value); }
		}

		public override int Count
		{
			get { return m_List.Count; }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			m_List.Add(aItem);
		}

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_List.Count)
				return null;
			JSONNode tmp = m_List[aIndex];
			m_List.RemoveAt(aIndex);
			return tmp;
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			m_List.Remove(aNode);
			return aNode;
		}

		public override IEnumerable<JSONNode> Childs
		{
			get
			{
				foreach (JSONNode n in m_List)
					yield return n;
			}
		}

		public IEnumerator<JSONNode> GetEnumerator()
		{
			foreach (JSONNode n in m_List)
				yield return n;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("[ ");
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0)
					sb.Append(", ");
				sb.Append(ReferenceEquals(m_List[i], null) ? "\"\"" : m_List[i].ToString());
			}
			sb.Append(" ]");
			return sb.ToString();
		}
	}

	public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
	{
		// Keys in the order they were first added.
		private readonly List<string> m_Keys = new List<string>();
		private readonly Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode n;
				if (aKey != null && m_Dict.TryGetValue(aKey, out n))
					return n;
				return new JSONLazyCreator(this, aKey);
			}
			set { Add(aKey, value); }
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= m_Keys.Count)
					return null;
				return m_Dict[m_Keys[aIndex]];
			}
			set
			{
				if (aIndex < 0 || aIndex >= m_Keys.Count)
					return;
				m_Dict[m_Keys[aIndex]] = value;
			}
		}

		public override int Count
		{
			get { return m_Keys.Count; }
		}

		/// <summary>Adds the item; an existing key gets the new item.</summary>
		public override void Add(string aKey, JSONNode aItem)
		{
			if (string.IsNullOrEmpty(aKey))
				aKey = Guid.NewGuid().ToString();
			if (!m_Dict.ContainsKey(aKey))
				m_Keys.Add(aKey);
			m_Dict[aKey] = aItem;
		}

		public override JSONNode Remove(string aKey)
		{
			JSONNode n;
			if (aKey == null || !m_Dict.TryGetValue(aKey, out n))
				return null;
			m_Dict.Remove(aKey);
			m_Keys.Remove(aKey);
			return n;
		}

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_Keys.Count)
				return null;
			return Remove(m_Keys[aIndex]);
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			for (int i = 0; i < m_Keys.Count; i++)
			{
				if (ReferenceEquals(m_Dict[m_Keys[i]], aNode))
					return Remove(m_Keys[i]);
			}
			return null;
		}

		public override IEnumerable<JSONNode> Childs
		{
			get
			{
				foreach (string k in m_Keys.ToArray())
					yield return m_Dict[k];
			}
		}

		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			foreach (string k in m_Keys.ToArray())
				yield return new KeyValuePair<string, JSONNode>(k, m_Dict[k]);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("{");
			for (int i = 0; i < m_Keys.Count; i++)
			{
				if (i > 0)
					sb.Append(", ");
				JSONNode n = m_Dict[m_Keys[i]];
				sb.Append('"').Append(Escape(m_Keys[i])).Append("\":");
				sb.Append(ReferenceEquals(n, null) ? "\"\"" : n.ToString());
			}
			sb.Append('}');
			return sb.ToString();
		}
	}

	public class JSONData : JSONNode
	{
		private string m_Data;

		public override string Value
		{
			get { return m_Data; }
			set { m_Data = value; }
		}

		public JSONData(string aData)
		{
			m_Data = aData;
		}

		public JSONData(float aData)
		{
			AsFloat = aData;
		}

		public JSONData(double aData)
		{
			AsDouble = aData;
		}

		public JSONData(bool aData)
		{
			AsBool = aData;
		}

		public JSONData(int aData)
		{
			AsInt = aData;
		}

		public override string ToString()
		{
			return "\"" + Escape(m_Data) + "\"";
		}
	}

	/// <summary>
	/// The node a missing key or index reads as. It equals null, reads as "" and 0, and joins the
	/// node it came from once it is given a value or children.
	/// </summary>
	internal class JSONLazyCreator : JSONNode
	{
		private JSONNode m_Node;
		private readonly string m_Key;

		public JSONLazyCreator(JSONNode aNode)
		{
			m_Node = aNode;
			m_Key = null;
		}

		public JSONLazyCreator(JSONNode aNode, string aKey)
		{
			m_Node = aNode;
			m_Key = aKey;
		}

		// What this node has become once given a value: later writes go to the same node.
		private JSONNode m_Made;

		private void Set(JSONNode aVal)
		{
			m_Made = aVal;
			if (ReferenceEquals(m_Node, null))
				return;
			if (m_Key == null)
				m_Node.Add(aVal);
			else
				m_Node.Add(m_Key, aVal);
			m_Node = null; // attached once
		}

		private JSONArray MadeArray()
		{
			JSONArray tmp = m_Made as JSONArray;
			if (tmp == null)
			{
				tmp = new JSONArray();
				Set(tmp);
			}
			return tmp;
		}

		private JSONClass MadeClass()
		{
			JSONClass tmp = m_Made as JSONClass;
			if (tmp == null)
			{
				tmp = new JSONClass();
				Set(tmp);
			}
			return tmp;
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this); }
			set { MadeArray().Add(value); }
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { MadeClass().Add(aKey, value); }
		}

		public override void Add(JSONNode aItem)
		{
			MadeArray().Add(aItem);
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			MadeClass().Add(aKey, aItem);
		}

		public override string Value
		{
			get { return ""; }
			set { Set(new JSONData(value)); }
		}

		/// <summary>
		/// Reading gives 0 and attaches nothing here; in SimpleJSON, reading AsInt, AsFloat,
		/// AsDouble or AsBool from a missing node attaches a default value to its parent.
		/// </summary>
		public override int AsInt
		{
			get { return 0; }
			set { Set(new JSONData(value)); }
		}

		public override float AsFloat
		{
			get { return 0f; }
			set { Set(new JSONData(value)); }
		}

		public override double AsDouble
		{
			get { return 0.0; }
			set { Set(new JSONData(value)); }
		}

		public override bool AsBool
		{
			get { return false; }
			set { Set(new JSONData(value)); }
		}

		public override JSONArray AsArray
		{
			get { return MadeArray(); }
		}

		public override JSONClass AsObject
		{
			get { return MadeClass(); }
		}

		public override string ToString()
		{
			return "";
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}
}
