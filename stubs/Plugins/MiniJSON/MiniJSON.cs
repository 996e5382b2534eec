// Plug-in replacement (Prime31's MiniJSON): jsonEncode/jsonDecode between JSON text and Hashtable/ArrayList, over SimpleJSON.
using System;
using System.Collections;
using System.Globalization;
using SimpleJSON;

public class MiniJSON
{
    /// <summary>JSON text to Hashtable (object), ArrayList (array), double, string, bool or null; malformed text gives null.</summary>
    public static object jsonDecode(string json)
    {
        if (json == null) return null;
        try { return FromNode(JSONNode.Parse(json)); }
        catch (FormatException) { return null; }
    }

    /// <summary>Dictionaries become objects, other collections arrays, numbers and bools JSON literals, anything else its text.</summary>
    public static string jsonEncode(object json)
    {
        return ToNode(json).ToString();
    }

    static object FromNode(JSONNode node)
    {
        switch (node.Tag)
        {
            case JSONNodeType.Object:
                var table = new Hashtable();
                foreach (var kv in node) table[kv.Key] = FromNode(kv.Value);
                return table;
            case JSONNodeType.Array:
                var list = new ArrayList();
                foreach (var kv in node) list.Add(FromNode(kv.Value));
                return list;
            case JSONNodeType.String: return node.Value;
            case JSONNodeType.Number: return node.AsDouble;
            case JSONNodeType.Bool: return node.AsBool;
            default: return null;
        }
    }

    static JSONNode ToNode(object value)
    {
        if (value == null) return new JSONNode((string)null);
        if (value is string) return new JSONNode((string)value);
        if (value is bool) return new JSONNode((bool)value);
        var dict = value as IDictionary;
        if (dict != null)
        {
            var obj = new JSONNode(JSONNodeType.Object);
            foreach (DictionaryEntry e in dict) obj[Convert.ToString(e.Key, CultureInfo.InvariantCulture)] = ToNode(e.Value);
            return obj;
        }
        var list = value as IEnumerable;
        if (list != null)
        {
            var arr = new JSONNode(JSONNodeType.Array);
            foreach (object item in list) arr.Add(ToNode(item));
            return arr;
        }
        if (value is double || value is float || value is decimal) return new JSONNode(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        if (value is IConvertible && value.GetType().IsPrimitive) return new JSONNode(Convert.ToInt64(value, CultureInfo.InvariantCulture));
        return new JSONNode(value.ToString());
    }
}
