// Working replacement for the SimpleJSON library (the old form with JSONClass), written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text) { return JSONNode.Parse(text); }
	}

	public class JSONNode
	{
		// Missing keys and positions read as a node that equals null, with an empty Value.
		public virtual JSONNode this[string key] { get { return new JSONNode(); } set { } }
		public virtual JSONNode this[int index] { get { return new JSONNode(); } set { } }
		public virtual string Value { get { return ""; } }
		public virtual int Count { get { return 0; } }
		public virtual bool IsNull { get { return true; } }
		/// <summary>
		/// Truncates a fractional number ("3.7" gives 3), where SimpleJSON's AsInt parses the text
		/// as an int and gives 0 when that fails.
		/// </summary>
		public int AsInt { get { return (int)AsDouble; } }
		public double AsDouble
		{
			get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0; }
		}
		public JSONClass AsObject { get { return this as JSONClass; } }

		public override string ToString() { StringBuilder sb = new StringBuilder(); Write(sb); return sb.ToString(); }
		internal virtual void Write(StringBuilder sb) { sb.Append("null"); }

		public static implicit operator JSONNode(string s) { return new JSONData(s, s == null ? JSONData.Kind.Null : JSONData.Kind.String); }
		public static implicit operator string(JSONNode n) { return n == null ? null : n.Value; }
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null || (b is JSONNode && ((JSONNode)b).IsNull)) return a is null || a.IsNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object o) { return this == o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal static void Quote(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		/// <summary>
		/// Stricter than SimpleJSON's parser, which keeps an unquoted word as text: here a bare
		/// word other than true, false or null throws FormatException.
		/// </summary>
		public static JSONNode Parse(string text)
		{
			if (text == null) throw new ArgumentNullException("text");
			int i = 0;
			JSONNode n = ParseValue(text, ref i);
			SkipWs(text, ref i);
			if (i < text.Length) throw Bad(text, i);
			return n;
		}

		static Exception Bad(string t, int i) { return new FormatException("JSON: unexpected " + (i < t.Length ? "'" + t[i] + "'" : "end") + " at " + i); }

		static void SkipWs(string t, ref int i) { while (i < t.Length && char.IsWhiteSpace(t[i])) i++; }

		static void Expect(string t, ref int i, char c)
		{
			SkipWs(t, ref i);
			if (i >= t.Length || t[i] != c) throw Bad(t, i);
			i++;
		}

		static JSONNode ParseValue(string t, ref int i)
		{
			SkipWs(t, ref i);
			if (i >= t.Length) throw Bad(t, i);
			char c = t[i];
			if (c == '{')
			{
				JSONClass o = new JSONClass();
				i++;
				SkipWs(t, ref i);
				if (i < t.Length && t[i] == '}') { i++; return o; }
				while (true)
				{
					SkipWs(t, ref i);
					if (i >= t.Length || t[i] != '"') throw Bad(t, i);
					string key = ParseString(t, ref i);
					Expect(t, ref i, ':');
					o[key] = ParseValue(t, ref i);
					SkipWs(t, ref i);
					if (i < t.Length && t[i] == ',') { i++; continue; }
					Expect(t, ref i, '}');
					return o;
				}
			}
			if (c == '[')
			{
				JSONArray a = new JSONArray();
				i++;
				SkipWs(t, ref i);
				if (i < t.Length && t[i] == ']') { i++; return a; }
				while (true)
				{
					a.Add(ParseValue(t, ref i));
					SkipWs(t, ref i);
					if (i < t.Length && t[i] == ',') { i++; continue; }
					Expect(t, ref i, ']');
					return a;
				}
			}
			if (c == '"') return new JSONData(ParseString(t, ref i), JSONData.Kind.String);
			if (Word(t, ref i, "true")) return new JSONData("true", JSONData.Kind.Bool);
			if (Word(t, ref i, "false")) return new JSONData("false", JSONData.Kind.Bool);
			if (Word(t, ref i, "null")) return new JSONData(null, JSONData.Kind.Null);
			int s = i;
			while (i < t.Length && "+-.eE0123456789".IndexOf(t[i]) >= 0) i++;
			string num = t.Substring(s, i - s);
			double d;
			if (num.Length == 0 || !char.IsDigit(num[num.Length - 1]) || !double.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) throw Bad(t, s);
			return new JSONData(num, JSONData.Kind.Number);
		}

		static bool Word(string t, ref int i, string w)
		{
			if (string.CompareOrdinal(t, i, w, 0, w.Length) != 0) return false;
			i += w.Length;
			return true;
		}

		static string ParseString(string t, ref int i)
		{
			StringBuilder sb = new StringBuilder();
			i++;
			while (true)
			{
				if (i >= t.Length) throw Bad(t, i);
				char c = t[i++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (i >= t.Length) throw Bad(t, i);
				c = t[i++];
				switch (c)
				{
					case '"': case '\\': case '/': sb.Append(c); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						int code;
						if (i + 4 > t.Length || !int.TryParse(t.Substring(i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) throw Bad(t, i);
						sb.Append((char)code);
						i += 4;
						break;
					default: throw Bad(t, i - 1);
				}
			}
		}
	}

	// A string, number, true/false or null; numbers keep their text.
	public class JSONData : JSONNode
	{
		public enum Kind { String, Number, Bool, Null }
		private readonly string value;
		private readonly Kind kind;

		public JSONData(string value, Kind kind) { this.value = value; this.kind = kind; }
		public override string Value { get { return value ?? ""; } }
		public override bool IsNull { get { return kind == Kind.Null; } }
		internal override void Write(StringBuilder sb)
		{
			if (kind == Kind.String) Quote(sb, value); else sb.Append(kind == Kind.Null ? "null" : value);
		}
	}

	public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
	{
		private readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();

		public override JSONNode this[string key]
		{
			// A missing key gives a fresh node, and assigning through it (node["a"]["b"] = x with
			// no "a") stores nothing; SimpleJSON gives a lazy node that adds itself to this object
			// when assigned.
			get { int i = IndexOf(key); return i < 0 ? new JSONNode() : items[i].Value; }
			set { int i = IndexOf(key); if (i < 0) Add(key, value); else items[i] = new KeyValuePair<string, JSONNode>(key, value); }
		}
		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < items.Count ? items[index].Value : new JSONNode(); }
			set { items[index] = new KeyValuePair<string, JSONNode>(items[index].Key, value); }
		}
		public override int Count { get { return items.Count; } }
		public override bool IsNull { get { return false; } }
		// An object's Value is its JSON text, so nested objects can be read as text and parsed again.
		public override string Value { get { return ToString(); } }

		public void Add(string key, JSONNode node) { items.Add(new KeyValuePair<string, JSONNode>(key, node)); }

		private int IndexOf(string key)
		{
			for (int i = 0; i < items.Count; i++) if (items[i].Key == key) return i;
			return -1;
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0) sb.Append(',');
				Quote(sb, items[i].Key);
				sb.Append(':');
				if (items[i].Value is null) sb.Append("null"); else items[i].Value.Write(sb);
			}
			sb.Append('}');
		}

		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() { return items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		private readonly List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < items.Count ? items[index] : new JSONNode(); }
			set { items[index] = value; }
		}
		public override int Count { get { return items.Count; } }
		public override bool IsNull { get { return false; } }
		public override string Value { get { return ToString(); } }

		public void Add(JSONNode node) { items.Add(node); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0) sb.Append(',');
				if (items[i] is null) sb.Append("null"); else items[i].Write(sb);
			}
			sb.Append(']');
		}

		public IEnumerator<JSONNode> GetEnumerator() { return items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
