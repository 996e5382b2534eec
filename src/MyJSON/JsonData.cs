/*
 * The project's LitJSON-shaped JSON value over SimpleJSON. A JsonData is a handle on one
 * SimpleJSON.JSONNode, so reading a member and writing into it changes the document it came from,
 * as LitJSON's JsonData does. new JsonData() has no type until the first keyed write (object) or
 * Add (array). Enumeration gives SimpleJSON's (key, node) pairs; array items get their index as key.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

namespace MyJSON
{
    public class JsonData : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        private readonly JSONNode _node;

        public JsonData() { _node = new JSONNode(); }

        public JsonData(JSONNode node) { _node = node ?? new JSONNode((string)null); }

        /// <summary>
        /// Object member. Reading a key that is not there throws KeyNotFoundException, so callers
        /// test ContainsKey first.
        /// </summary>
        public JsonData this[string key]
        {
            get { return new JsonData(_node[key]); }
            set { _node[key] = value == null ? null : value._node; }
        }

        /// <summary>Array item, or an object's n-th member in the order it was written.</summary>
        public JsonData this[int index]
        {
            get { return new JsonData(_node[index]); }
            set { _node[index] = value == null ? null : value._node; }
        }

        public int Count { get { return _node.Count; } }

        public bool ContainsKey(string key) { return _node.HasKey(key); }

        /// <summary>True when an array item has the same type and value (3 matches 3, not "3").</summary>
        public bool Contains(JsonData value)
        {
            if (!_node.IsArray || value == null) return false;
            foreach (var item in _node)
                if (item.Value.Tag == value._node.Tag && item.Value.Value == value._node.Value) return true;
            return false;
        }

        public void Add(JsonData value) { _node.Add(value == null ? null : value._node); }

        public void RemoveAt(int index) { _node.RemoveAt(index); }

        public int ToInt() { return _node.AsInt; }
        public float ToFloat() { return _node.AsFloat; }
        public bool ToBoolean() { return _node.AsBool; }
        public byte ToByte() { return (byte)_node.AsInt; }

        /// <summary>A string's own text, a number's or bool's text, or JSON text for an object or array.</summary>
        public override string ToString() { return _node.Value; }

        public string ToJson() { return _node.ToString(); }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() { return _node.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public static implicit operator JsonData(int v) { return new JsonData(new JSONNode((long)v)); }
        public static implicit operator JsonData(long v) { return new JsonData(new JSONNode(v)); }
        public static implicit operator JsonData(float v) { return new JsonData(new JSONNode(v)); }
        public static implicit operator JsonData(double v) { return new JsonData(new JSONNode(v)); }
        public static implicit operator JsonData(bool v) { return new JsonData(new JSONNode(v)); }
        public static implicit operator JsonData(string v) { return new JsonData(new JSONNode(v)); }
    }
}
