using System.Text;
using UnityEngine;

/// <summary>
/// Turns chat lines and player names into the html the NGUIHTML widgets show: the VIP icons,
/// the nickname in its colour, the text in the colour the sender chose, emoticons as images.
/// </summary>
public static class HtmlWord
{
    /// <summary>Text colours a player can pick for chat; index 0 keeps the widget's own colour.</summary>
    static readonly string[] TEXT_COLORS = { null, "#FFFFFF", "#FF0000", "#FFFF00", "#00FF00", "#00FFFF", "#FF66CC", "#FF9900" };

    /// <summary>
    /// A line "nick:text" (or plain text) becomes html: the VIP icons and the nickname in
    /// nameColor before the colon, the text after it in colour colorIndex, "/12" as emoticon 12.
    /// </summary>
    public static string ParseSimpleLine(string text, Color nameColor, byte vip, int vipNew, byte colorIndex)
    {
        if (string.IsNullOrEmpty(text)) return string.Empty;

        StringBuilder sb = new StringBuilder();
        string body = text;
        int colon = text.IndexOf(':');
        if (colon > 0)
        {
            AppendName(sb, text.Substring(0, colon + 1), nameColor, vip, vipNew);
            body = text.Substring(colon + 1);
        }

        string color = colorIndex < TEXT_COLORS.Length ? TEXT_COLORS[colorIndex] : null;
        if (color != null) sb.Append("<font color=\"").Append(color).Append("\">");
        AppendBody(sb, body);
        if (color != null) sb.Append("</font>");
        return sb.ToString();
    }

    /// <summary>
    /// A player name in nameColor at html font size, cut to maxChars characters (with "..."),
    /// bold when bold is 1.
    /// </summary>
    public static string TranlateHtmlName(string name, Color nameColor, int size, int maxChars, int bold)
    {
        if (string.IsNullOrEmpty(name)) return string.Empty;
        if (maxChars > 0 && name.Length > maxChars) name = name.Substring(0, maxChars) + "...";

        StringBuilder sb = new StringBuilder();
        sb.Append("<font size=\"").Append(size).Append("\" color=\"").Append(ToHex(nameColor)).Append("\">");
        if (bold == 1) sb.Append("<b>");
        sb.Append(Escape(name));
        if (bold == 1) sb.Append("</b>");
        sb.Append("</font>");
        return sb.ToString();
    }

    static void AppendName(StringBuilder sb, string name, Color nameColor, byte vip, int vipNew)
    {
        if (vip > 0) sb.Append("<img src=\"vip").Append(vip).Append("\"/>");
        if (vipNew > 0) sb.Append("<img src=\"vipnew").Append(vipNew).Append("\"/>");
        sb.Append("<font color=\"").Append(ToHex(nameColor)).Append("\">").Append(Escape(name)).Append("</font>");
    }

    // "/" followed by digits is an emoticon (OnExpression appends "/" + the icon's name).
    static void AppendBody(StringBuilder sb, string body)
    {
        for (int i = 0; i < body.Length; i++)
        {
            int j = i + 1;
            while (body[i] == '/' && j < body.Length && char.IsDigit(body[j])) j++;
            if (j > i + 1)
            {
                sb.Append("<img src=\"").Append(body, i + 1, j - i - 1).Append("\"/>");
                i = j - 1;
            }
            else
            {
                sb.Append(Escape(body[i].ToString()));
            }
        }
    }

    static string Escape(string s)
    {
        return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
    }

    static string ToHex(Color c)
    {
        return "#" + ((int)(Mathf.Clamp01(c.r) * 255)).ToString("X2") + ((int)(Mathf.Clamp01(c.g) * 255)).ToString("X2") + ((int)(Mathf.Clamp01(c.b) * 255)).ToString("X2");
    }
}
