// Plug-in replacement (HTMLEngine for NGUI): an html widget that shows its html as plain text in a UILabel; tags are dropped, <br> breaks the line.
using System.Text;
using UnityEngine;

namespace HTMLEngine
{
    /// <summary>Base of the engine's pooled objects (ObjectPoolHandler in Main.cs passes them).</summary>
    public abstract class PoolableObject { }

    /// <summary>Holds the device the engine draws with; NGUIDevice is the only one.</summary>
    public static class HtEngine
    {
        static NGUI.NGUIDevice s_Device;

        public static void RegisterDevice(NGUI.NGUIDevice device) { s_Device = device; }
    }
}

namespace HTMLEngine.NGUI
{
    /// <summary>Draws html through NGUI labels.</summary>
    public class NGUIDevice { }
}

namespace HTMLEngine.Core
{
    /// <summary>Reads html text one character at a time (ReaderDelegate in Main.cs takes one).</summary>
    public class Reader
    {
        readonly string _text;
        int _pos;

        public Reader(string text) { _text = text ?? string.Empty; }

        public bool IsEnd { get { return _pos >= _text.Length; } }
        public char Read() { return _text[_pos++]; }

        /// <summary>Reads up to and including stop; returns the text before it.</summary>
        public string ReadTo(char stop)
        {
            int start = _pos;
            while (_pos < _text.Length && _text[_pos] != stop) _pos++;
            string part = _text.Substring(start, _pos - start);
            if (_pos < _text.Length) _pos++;
            return part;
        }

        /// <summary>
        /// The text with tags removed, &lt;br&gt; as a line break and the entities
        /// &amp;lt; &amp;gt; &amp;amp; &amp;quot; &amp;apos; &amp;nbsp; &amp;#n; decoded.
        /// </summary>
        public static string PlainText(string html)
        {
            var reader = new Reader(html);
            var sb = new StringBuilder();
            while (!reader.IsEnd)
            {
                char c = reader.Read();
                if (c == '<')
                {
                    string tag = reader.ReadTo('>').Trim().ToLowerInvariant();
                    if (tag == "br" || tag.StartsWith("br ") || tag.StartsWith("br/")) sb.Append('\n');
                }
                else if (c == '&')
                    sb.Append(Entity(reader));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        static string Entity(Reader reader)
        {
            int start = reader._pos;
            int end = reader._text.IndexOf(';', start);
            if (end < 0 || end - start > 8) return "&";
            string name = reader._text.Substring(start, end - start);
            reader._pos = end + 1;
            switch (name)
            {
                case "lt": return "<";
                case "gt": return ">";
                case "amp": return "&";
                case "quot": return "\"";
                case "apos": return "'";
                case "nbsp": return " ";
            }
            int code;
            if (name.StartsWith("#") && int.TryParse(name.Substring(1), out code)) return ((char)code).ToString();
            reader._pos = start;
            return "&";
        }
    }
}

/// <summary>
/// An html text widget. Setting html puts its plain text into the UILabel on this object or
/// under it (one is added as a child if there is none), so NGUI measures and shows it.
/// </summary>
public class NGUIHTML : MonoBehaviour
{
    string _html = string.Empty;

    public string html
    {
        get { return _html; }
        set
        {
            _html = value ?? string.Empty;
            Label().text = HTMLEngine.Core.Reader.PlainText(_html);
        }
    }

    UILabel Label()
    {
        UILabel label = GetComponentInChildren<UILabel>();
        if (label != null) return label;
        var child = new GameObject("HtmlText");
        child.layer = gameObject.layer;
        child.transform.parent = transform;
        child.transform.localPosition = Vector3.zero;
        child.transform.localScale = Vector3.one;
        return child.AddComponent<UILabel>();
    }
}

/// <summary>Link handling for an html widget; the chat bubble only keeps a reference to it.</summary>
public class NGUILinkText : MonoBehaviour { }
