// Player stand-in: does the Unity player's part and no more. It loads the first scene (StateUpdate), runs frames on
// the real clock and reads one command a line from a script file or standard input:
//   type <object path> <text>   puts text into that object's UIInput
//   click <object path>         delivers a tap as NGUI does (OnPress, OnClick)
//   drag <object path> <dx> <dy> delivers a drag by that distance in the UI's units (OnPress, OnDrag, release)
//   press / release <object path>  holds a finger on that object / lifts it (OnPress true / false)
//   wait <seconds>              runs frames for that long
//   key <name>                  presses a key for one frame (Escape: the phone's Back key)
//   show                        prints the scene name, the text of every active label, the pictures ResourceLoad
//                               shows ({object} picture), the position of every active scroll bar and slider
//                               (<name> 0.30), the name of every active sprite that has one (as "<object> name":
//                               digits drawn as sprites) and the sounds playing
//   sdk <method>                a tap in the channel SDK's own window (its float bar): calls that method of the SDK in
//                               the game's activity, e.g. "sdk logout" (GAME_PLATFORM=<platformName>:<userId>)
//   quit                        stops
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

static class Program
{
    static Stopwatch clock = Stopwatch.StartNew();
    static double last;

    static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        Application.LoadLevel("StateUpdate");
        Frames(0.5);
        string line;
        while (!Application.quitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "wait": Frames(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "show": Show(); break;
                case "quit": return 0;
                case "key": Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); Frames(0.1); break;
                case "sdk":
                    new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call(rest);
                    Frames(0.1);
                    break;
                case "click":
                    GameObject target = GameObject.Find(rest);
                    if (target == null) Console.WriteLine("no object " + rest);
                    else { UICamera.Tap(target); Frames(0.1); }
                    break;
                case "drag":
                    string[] d = rest.Split(' ');
                    GameObject dragged = d.Length < 3 ? null : GameObject.Find(string.Join(" ", d, 0, d.Length - 2));
                    if (dragged == null) Console.WriteLine("no object " + rest);
                    else
                    {
                        UICamera.Drag(dragged, new Vector2(float.Parse(d[d.Length - 2], System.Globalization.CultureInfo.InvariantCulture),
                            float.Parse(d[d.Length - 1], System.Globalization.CultureInfo.InvariantCulture)));
                        Frames(0.1);
                    }
                    break;
                case "press":
                case "release":
                    GameObject held = GameObject.Find(rest);
                    if (held == null) Console.WriteLine("no object " + rest);
                    else { UICamera.Press(held, words[0] == "press"); Frames(0.1); }
                    break;
                case "type":
                    string text;
                    GameObject field = FindPrefix(rest, out text);
                    if (field == null || field.GetComponent<UIInput>() == null) Console.WriteLine("no input in " + rest);
                    else { field.GetComponent<UIInput>().text = text; Frames(0.1); }
                    break;
                default: Console.WriteLine("unknown command " + words[0]); break;
            }
        }
        return 0;
    }

    // Runs frames on the real clock for the given time.
    static void Frames(double seconds)
    {
        double end = clock.Elapsed.TotalSeconds + seconds;
        do
        {
            System.Threading.Thread.Sleep(15);
            double now = clock.Elapsed.TotalSeconds;
            Host.Frame((float)(now - last));
            last = now;
        } while (clock.Elapsed.TotalSeconds < end && !Application.quitRequested);
    }

    // The longest leading part of the line that names an object is its path; the rest is the text.
    static GameObject FindPrefix(string line, out string text)
    {
        string[] words = line.Split(' ');
        for (int n = words.Length - 1; n > 0; n--)
        {
            GameObject go = GameObject.Find(string.Join(" ", words, 0, n));
            if (go != null) { text = string.Join(" ", words, n, words.Length - n); return go; }
        }
        text = "";
        return null;
    }

    static void Show()
    {
        Console.WriteLine("scene: " + Application.loadedLevelName);
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
        {
            if (label.gameObject.activeInHierarchy && label.enabled && !string.IsNullOrEmpty(label.processedText))
                Console.WriteLine("  [" + label.name + "] " + label.processedText);
        }
        foreach (ResourceLoad icon in UnityEngine.Object.FindObjectsOfType(typeof(ResourceLoad)))
        {
            if (icon.gameObject.activeInHierarchy && icon.transform.childCount > 0)
                Console.WriteLine("  {" + icon.name + "} " + icon.transform.GetChild(0).name);
        }
        foreach (UIScrollBar bar in UnityEngine.Object.FindObjectsOfType(typeof(UIScrollBar)))
            if (bar.gameObject.activeInHierarchy) Console.WriteLine("  <" + bar.name + "> " + bar.scrollValue.ToString("0.00"));
        foreach (UISlider slider in UnityEngine.Object.FindObjectsOfType(typeof(UISlider)))
            if (slider.gameObject.activeInHierarchy) Console.WriteLine("  <" + slider.name + "> " + slider.sliderValue.ToString("0.00"));
        foreach (UISprite sprite in UnityEngine.Object.FindObjectsOfType(typeof(UISprite)))
        {
            if (sprite.gameObject.activeInHierarchy && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName))
                Console.WriteLine("  <" + sprite.name + "> " + sprite.spriteName);
        }
        foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)))
        {
            if (source.isPlaying)
                Console.WriteLine("  (" + source.name + " plays " + source.clip.name + ", " + source.clip.length.ToString("0.0") + " s)");
        }
    }
}
