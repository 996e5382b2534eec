using System;
using System.Diagnostics;
using System.IO;
using System.Net;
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

    // A new GAME_DATA folder with a fresh install in it.
    public static string NewInstall(string name)
    {
        string gameData = Path.Combine(Path.GetTempPath(), name + "-" + Path.GetRandomFileName());
        Environment.SetEnvironmentVariable("GAME_DATA", gameData);
        FreshInstall();
        return gameData;
    }

    // The game-server stand-in on free ports, its patchlist written into the install, the HTTP proxy pointed at it;
    // its log lines go to log when one is given.
    public static Process StartServer(string gameData, string args, System.Text.StringBuilder log, out int tcpPort, out int httpPort)
    {
        tcpPort = FreePort();
        httpPort = FreePort();
        Process server = Process.Start(new ProcessStartInfo("mono", "\"" + ServerExe + "\" --tcp-port " + tcpPort + " --http-port " + httpPort
            + " --patchlist \"" + Path.Combine(gameData, "persistent") + "\" --save-dir \"" + Path.Combine(gameData, "save")
            + "\" --data \"" + Path.Combine(Root, "src", "Data") + "\" " + args) { UseShellExecute = false, RedirectStandardOutput = true });
        if (log != null)
        {
            server.OutputDataReceived += (o, e) => { lock (log) log.AppendLine(e.Data); };
            server.BeginOutputReadLine();
        }
        for (int i = 0; i < 300 && !Listens(httpPort); i++) System.Threading.Thread.Sleep(20);   // the patchlist is written before it listens
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + httpPort);
        return server;
    }

    // A fresh program: no connection, nobody logged in, a new engine, no bundles kept from the last test (their
    // objects went with Host.Reset), no preload left unfinished (its coroutine went too and would stop every later one).
    public static void FreshClient()
    {
        Singleton<ClientSocket>.instance.Close();
        Singleton<ClientSocket>.instance.still = false;
        while (Singleton<ClientSocket>.instance.message != null) { }   // a late answer to the last test, such as its balance (814)
        Singleton<AssetManager<UnityEngine.TextAsset>>.instance.UnloadAll();
        Singleton<AssetManager<UnityEngine.AnimationClip>>.instance.UnloadAll();   // a motion load cut off by the last test's end
        UserMgr.getInstance.UserID = UserMgr.getInstance.Password = string.Empty;
        UserMgr.getInstance.isbolt = true;
        UnityEngine.Host.Reset();
        ClearAssets();
        UnityEngine.Host.SceneDir = Path.Combine(Root, "src", "Scenes");
        ModelLocator.getInstance.isLoadingLevel = false;
        ModelLocator.getInstance.isStrength = false;   // the room's star-force bag a test left open
        MotionMgr.getInstance.loading = false;
        typeof(Preload).GetField("wwwPreload", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
    }

    public static void ClearAssets()
    {
        ((System.Collections.IDictionary)typeof(AssetManager<UnityEngine.GameObject>).GetField("_assets", System.Reflection.BindingFlags.Instance
            | System.Reflection.BindingFlags.NonPublic).GetValue(Singleton<AssetManager<UnityEngine.GameObject>>.instance)).Clear();
    }

    static bool Listens(int port)
    {
        try { using (new System.Net.Sockets.TcpClient("127.0.0.1", port)) return true; }
        catch (System.Net.Sockets.SocketException) { return false; }
    }

    public static int FreePort()
    {
        var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int p = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    // The scene is loaded and no longer loading: Preload.PreloadScene ignores a request while a level loads.
    public static bool At(string scene) { return UnityEngine.Application.loadedLevelName == scene && !ModelLocator.getInstance.isLoadingLevel; }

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
