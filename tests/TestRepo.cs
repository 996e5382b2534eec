using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// Tests share the engine stand-in and the game's singletons: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Where the checkout lies, from this file's own path at build time (works wherever the test binaries are built).
static class TestRepo
{
    public static readonly string Root = Path.GetDirectoryName(Path.GetDirectoryName(Here()));
    static string Here([CallerFilePath] string path = "") { return path; }

    // The game-server stand-in, built beside the tests through the project reference.
    public static readonly string ServerExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameServer.exe");

    // A fresh install for one test: Config keeps the asset folders of the first GAME_DATA it saw (a singleton), so
    // the downloaded assets there are removed and the APK's StreamingAssets laid into the folder it reads.
    public static void FreshInstall()
    {
        string apk = Singleton<Config>.instance.streamingPath;
        apk = Path.Combine(apk.Substring("jar:file://".Length, apk.IndexOf("!/") - "jar:file://".Length), "StreamingAssets");
        if (Directory.Exists(Singleton<Config>.instance.assetRoot)) Directory.Delete(Singleton<Config>.instance.assetRoot, true);
        string from = Path.Combine(Root, "src", "Data", "StreamingAssets");
        foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(apk, f.Substring(from.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to, true);
        }
    }

    public static int FreePort()
    {
        var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int p = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    // Runs frames until done or the time is up; the update's download question is answered OK, as a player would.
    public static bool Until(Func<bool> done, double seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            UnityEngine.GameObject ok = UnityEngine.GameObject.Find("UI Root (2D)/Camera/Anchor/PanelNotice/ButtonOK");
            if (UnityEngine.Application.loadedLevelName == "StateUpdate" && ok != null && ok.activeInHierarchy) UICamera.Tap(ok);
            System.Threading.Thread.Sleep(5);
            UnityEngine.Host.Frame(1 / 30f);
        }
        return true;
    }
}
