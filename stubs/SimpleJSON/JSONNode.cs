// Stand-in for the SimpleJSON library: JSONNode.Parse reads JSON text into nodes that a caller reads
// by key, by index, Count and Value. Text that is not JSON throws.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode
	{
		private readonly string _value;
		private readonly List<JSONNode> _items = new List<JSONNode>();
		private readonly Dictionary<string, JSONNode> _members;

		private JSONNode(string value, bool isObject)
		{
			_value = value;
			if (isObject) _members = new Dictionary<string, JSONNode>();
		}

		public string Value { get { return _value; } }
		public int Count { get { return _members != null ? _members.Count : _items.Count; } }

		/// <summary>
		/// A missing key, or a node that is not an object, gives null here. Real SimpleJSON gives a
		/// lazy node that compares equal to null but whose Value is "", so reading Value here
		/// throws instead.
		/// </summary>
		public JSONNode this[string key]
		{
			get
			{
				JSONNode n;
				return _members != null && _members.TryGetValue(key, out n) ? n : null;
			}
		}

		/// <summary>
		/// An index out of range gives null here, where real SimpleJSON gives the same kind of lazy
		/// node.
		/// </summary>
		public JSONNode this[int index] { get { return index >= 0 && index < _items.Count ? _items[index] : null; } }

		public static JSONNode Parse(string aJSON)
		{
			int i = 0;
			JSONNode node = Read(aJSON, ref i);
			Skip(aJSON, ref i);
			if (i != aJSON.Length) throw Error(i);
			return node;
		}

		private static Exception Error(int at) { return new FormatException("JSON parse error at " + at); }

		private static void Skip(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}

		private static JSONNode Read(string s, ref int i)
		{
			Skip(s, ref i);
			if (i >= s.Length) throw Error(i);
			char c = s[i];
			if (c == '{')
			{
				JSONNode obj = new JSONNode(string.Empty, true);
				i++;
				Skip(s, ref i);
				if (i < s.Length && s[i] == '}') { i++; return obj; }
				while (true)
				{
					Skip(s, ref i);
					if (i >= s.Length || s[i] != '"') throw Error(i);
					string key = ReadString(s, ref i);
					Skip(s, ref i);
					if (i >= s.Length || s[i++] != ':') throw Error(i);
					obj._members[key] = Read(s, ref i);
					Skip(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					if (i < s.Length && s[i] == '}') { i++; return obj; }
					throw Error(i);
				}
			}
			if (c == '[')
			{
				JSONNode arr = new JSONNode(string.Empty, false);
				i++;
				Skip(s, ref i);
				if (i < s.Length && s[i] == ']') { i++; return arr; }
				while (true)
				{
					arr._items.Add(Read(s, ref i));
					Skip(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					if (i < s.Length && s[i] == ']') { i++; return arr; }
					throw Error(i);
				}
			}
			if (c == '"') return new JSONNode(ReadString(s, ref i), false);
			foreach (string word in new[] { "true", "false", "null" })
				if (string.CompareOrdinal(s, i, word, 0, word.Length) == 0)
				{
					i += word.Length;
					return new JSONNode(word, false);
				}
			int start = i;
			while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
			double number;
			if (!double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				throw Error(start);
			// Value keeps the number as written, so 1.50 stays "1.50"; real SimpleJSON keeps a
			// double and gives "1.5".
			return new JSONNode(s.Substring(start, i - start), false);
		}

		private static string ReadString(string s, ref int i)
		{
			StringBuilder sb = new StringBuilder();
			i++;
			while (i < s.Length && s[i] != '"')
			{
				char c = s[i++];
				if (c != '\\') { sb.Append(c); continue; }
				if (i >= s.Length) break;
				char e = s[i++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 't': sb.Append('\t'); break;
					case 'r': sb.Append('\r'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (i + 4 > s.Length) throw Error(i);
						sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						i += 4;
						break;
					default: sb.Append(e); break;
				}
			}
			if (i >= s.Length) throw Error(i);
			i++;
			return sb.ToString();
		}
	}
}
