// Plug-in replacement (SimpleJSON): one JSON node type (object, array, string, number, bool or null) with a parser and writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Holds any JSON value in one node class, whose tag picks object, array, string, number, bool
    /// or null. Parse reads the text by recursive descent into such nodes. The indexers and Add
    /// turn an untyped node into an object or an array. ToString writes the tree back, with each
    /// number kept as the text it was parsed from.
    /// </summary>
    public enum JSONNodeType { None, Object, Array, String, Number, Bool, Null }

    /// <summary>
    /// A JSON value. A node made with new JSONNode() has no type yet: it becomes an object on its
    /// first keyed write and an array on its first Add, in place, so holders of it see the change.
    /// Numbers keep their text, so long integers are not rounded through a double.
    /// </summary>
    public class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        JSONNodeType m_Tag;
        string m_Value;                       // string, number or bool text
        List<string> m_Keys;                  // object keys in insertion order
        List<JSONNode> m_Items;               // object values (parallel to m_Keys) or array items

        public JSONNode() { }

        /// <summary>An empty object or array.</summary>
        public JSONNode(JSONNodeType tag)
        {
            if (tag == JSONNodeType.Object) MakeObject();
            else if (tag == JSONNodeType.Array) MakeArray();
            else if (tag != JSONNodeType.None) throw new ArgumentException("only Object or Array", "tag");
        }

        public JSONNode(string s) { if (s == null) m_Tag = JSONNodeType.Null; else { m_Tag = JSONNodeType.String; m_Value = s; } }
        public JSONNode(long n) { m_Tag = JSONNodeType.Number; m_Value = n.ToString(CultureInfo.InvariantCulture); }
        public JSONNode(double n) { m_Tag = JSONNodeType.Number; m_Value = n.ToString("R", CultureInfo.InvariantCulture); }
        public JSONNode(float n) { m_Tag = JSONNodeType.Number; m_Value = n.ToString("R", CultureInfo.InvariantCulture); }
        public JSONNode(bool b) { m_Tag = JSONNodeType.Bool; m_Value = b ? "true" : "false"; }

        public JSONNodeType Tag { get { return m_Tag; } }
        public bool IsObject { get { return m_Tag == JSONNodeType.Object; } }
        public bool IsArray { get { return m_Tag == JSONNodeType.Array; } }

        public int Count { get { return m_Items == null ? 0 : m_Items.Count; } }

        void MakeObject()
        {
            if (m_Tag == JSONNodeType.Object) return;
            if (m_Tag != JSONNodeType.None) throw new InvalidOperationException("JSON value is a " + m_Tag + ", not an object");
            m_Tag = JSONNodeType.Object; m_Keys = new List<string>(); m_Items = new List<JSONNode>();
        }

        void MakeArray()
        {
            if (m_Tag == JSONNodeType.Array) return;
            if (m_Tag != JSONNodeType.None) throw new InvalidOperationException("JSON value is a " + m_Tag + ", not an array");
            m_Tag = JSONNodeType.Array; m_Items = new List<JSONNode>();
        }

        public bool HasKey(string key) { return m_Tag == JSONNodeType.Object && m_Keys.IndexOf(key) >= 0; }

        /// <summary>Object member; reading a missing key throws KeyNotFoundException.</summary>
        public JSONNode this[string key]
        {
            get
            {
                int i = m_Tag == JSONNodeType.Object ? m_Keys.IndexOf(key) : -1;
                // A missing key, or any read on a node that is not an object, throws here. In
                // SimpleJSON a missing key instead gives a placeholder node that compares equal to
                // null and is added as a member of the object when it is assigned to.
                if (i < 0) throw new KeyNotFoundException("JSON key not found: " + key);
                return m_Items[i];
            }
            set
            {
                MakeObject();
                int i = m_Keys.IndexOf(key);
                if (i >= 0) m_Items[i] = value ?? new JSONNode((string)null);
                else { m_Keys.Add(key); m_Items.Add(value ?? new JSONNode((string)null)); }
            }
        }

        /// <summary>Array item, or an object's n-th value in insertion order.</summary>
        public JSONNode this[int index]
        {
            get
            {
                if (m_Items == null || index < 0 || index >= m_Items.Count) throw new ArgumentOutOfRangeException("index");
                return m_Items[index];
            }
            set
            {
                if (m_Items == null || index < 0 || index >= m_Items.Count) throw new ArgumentOutOfRangeException("index");
                m_Items[index] = value ?? new JSONNode((string)null);
            }
        }

        public void Add(JSONNode item) { MakeArray(); m_Items.Add(item ?? new JSONNode((string)null)); }

        public void RemoveAt(int index)
        {
            if (m_Items == null) throw new ArgumentOutOfRangeException("index");
            m_Items.RemoveAt(index);
            if (m_Keys != null) m_Keys.RemoveAt(index);
        }

        public string Value { get { return m_Tag == JSONNodeType.Object || m_Tag == JSONNodeType.Array ? ToString() : m_Value; } }

        public int AsInt
        {
            get
            {
                int i;
                if (int.TryParse(m_Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
                return (int)AsDouble;
            }
        }

        public long AsLong
        {
            get
            {
                long l;
                if (long.TryParse(m_Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
                return (long)AsDouble;
            }
        }

        public double AsDouble
        {
            get
            {
                if (m_Tag == JSONNodeType.Bool) return m_Value == "true" ? 1 : 0;
                double d;
                return double.TryParse(m_Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
            }
        }

        public float AsFloat { get { return (float)AsDouble; } }

        public bool AsBool
        {
            get
            {
                if (m_Tag == JSONNodeType.Bool) return m_Value == "true";
                bool b;
                if (bool.TryParse(m_Value, out b)) return b;
                return AsDouble != 0;
            }
        }

        public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            if (m_Items == null) yield break;
            for (int i = 0; i < m_Items.Count; i++)
                yield return new KeyValuePair<string, JSONNode>(m_Keys != null ? m_Keys[i] : i.ToString(CultureInfo.InvariantCulture), m_Items[i]);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>The node as JSON text. A node that never got a type is written as an empty object.</summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        void Write(StringBuilder sb)
        {
            switch (m_Tag)
            {
                case JSONNodeType.None: sb.Append("{}"); break;
                case JSONNodeType.Null: sb.Append("null"); break;
                case JSONNodeType.Number:
                case JSONNodeType.Bool: sb.Append(m_Value); break;
                case JSONNodeType.String: WriteString(sb, m_Value); break;
                case JSONNodeType.Array:
                    sb.Append('[');
                    for (int i = 0; i < m_Items.Count; i++) { if (i > 0) sb.Append(','); m_Items[i].Write(sb); }
                    sb.Append(']');
                    break;
                case JSONNodeType.Object:
                    sb.Append('{');
                    for (int i = 0; i < m_Items.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        WriteString(sb, m_Keys[i]); sb.Append(':'); m_Items[i].Write(sb);
                    }
                    sb.Append('}');
                    break;
            }
        }

        public static void WriteString(StringBuilder sb, string s)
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
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary>Parses JSON text; malformed text throws FormatException.</summary>
        public static JSONNode Parse(string json)
        {
            if (json == null) throw new ArgumentNullException("json");
            int pos = 0;
            JSONNode node = ParseValue(json, ref pos);
            SkipSpace(json, ref pos);
            if (pos != json.Length) throw Error(json, pos, "text after the value");
            return node;
        }

        static Exception Error(string s, int pos, string what) { return new FormatException("JSON: " + what + " at " + pos); }

        static void SkipSpace(string s, ref int pos) { while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++; }

        static JSONNode ParseValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length) throw Error(s, pos, "value expected");
            char c = s[pos];
            if (c == '{')
            {
                var node = new JSONNode(JSONNodeType.Object); pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == '}') { pos++; return node; }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    if (pos >= s.Length || s[pos] != '"') throw Error(s, pos, "key expected");
                    string key = ParseString(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (pos >= s.Length || s[pos] != ':') throw Error(s, pos, "':' expected");
                    pos++;
                    node[key] = ParseValue(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    if (pos < s.Length && s[pos] == '}') { pos++; return node; }
                    throw Error(s, pos, "',' or '}' expected");
                }
            }
            if (c == '[')
            {
                var node = new JSONNode(JSONNodeType.Array); pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ']') { pos++; return node; }
                while (true)
                {
                    node.Add(ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    if (pos < s.Length && s[pos] == ']') { pos++; return node; }
                    throw Error(s, pos, "',' or ']' expected");
                }
            }
            if (c == '"') return new JSONNode(ParseString(s, ref pos));
            if (Word(s, ref pos, "true")) return new JSONNode(true);
            if (Word(s, ref pos, "false")) return new JSONNode(false);
            if (Word(s, ref pos, "null")) return new JSONNode((string)null);
            int start = pos;
            if (pos < s.Length && s[pos] == '-') pos++;
            while (pos < s.Length && (char.IsDigit(s[pos]) || s[pos] == '.' || s[pos] == 'e' || s[pos] == 'E' || s[pos] == '+' || s[pos] == '-')) pos++;
            string text = s.Substring(start, pos - start);
            double d;
            if (text.Length == 0 || !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw Error(s, start, "bad value");
            return new JSONNode { m_Tag = JSONNodeType.Number, m_Value = text };
        }

        static bool Word(string s, ref int pos, string word)
        {
            if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0) return false;
            pos += word.Length;
            return true;
        }

        static string ParseString(string s, ref int pos)
        {
            var sb = new StringBuilder();
            pos++; // opening quote
            while (pos < s.Length)
            {
                char c = s[pos++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (pos >= s.Length) break;
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (pos + 4 > s.Length) throw Error(s, pos, "bad \\u escape");
                        sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        pos += 4;
                        break;
                    default: sb.Append(e); break; // \" \\ \/
                }
            }
            throw Error(s, pos, "unterminated string");
        }
    }
}
