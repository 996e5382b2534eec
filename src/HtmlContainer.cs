using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling list of html lines (chat, result texts) shown in one NGUIHTML widget. Each line
/// goes through htmlParse when one is set; without it the line is taken as ready html.
/// </summary>
public class HtmlContainer : MonoBehaviour
{
    public delegate string HtmlParse(string text, Color nameColor, byte vip, int vipNew, byte colorIndex);

    public HtmlParse htmlParse;
    public Color nicknameColor = Color.white;
    public NGUIHTML html;
    public int maxLines = 50;

    private readonly List<string> _lines = new List<string>();

    /// <summary>Registers the NGUI device with the html engine; screens call it before showing lines.</summary>
    public static void RegisterHtEngine()
    {
        HTMLEngine.HtEngine.RegisterDevice(new HTMLEngine.NGUI.NGUIDevice());
    }

    /// <summary>
    /// Adds a line (the oldest goes once there are maxLines); clear first drops the earlier lines.
    /// </summary>
    public void AddElement(int vip, int colorIndex, int vipNew, string text, bool clear)
    {
        if (clear) _lines.Clear();
        _lines.Add(htmlParse != null ? htmlParse(text, nicknameColor, (byte)vip, vipNew, (byte)colorIndex) : text);
        while (_lines.Count > maxLines) _lines.RemoveAt(0);

        if (html == null) html = GetComponent<NGUIHTML>();
        if (html == null) html = gameObject.AddComponent<NGUIHTML>();
        html.html = string.Join("<br/>", _lines.ToArray());
    }
}
