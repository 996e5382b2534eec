/// <summary>Set when a file was picked by double-click in a GUILayoutx selection list.</summary>
public class TextFileFinder
{
    public static bool flag;
}
