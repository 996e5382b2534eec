/*
 * Exercises the game's start-up code directly in the engine host, building only the objects each
 * step needs rather than loading the start scene. Each test first calls NewGameData to get a fresh
 * temporary game-data folder and a reset Host, then runs frames with RunUntil and asserts on
 * shared singletons such as UserMgr, ModelLocator and the asset managers. Network tests answer
 * from a loopback HTTP listener set as the default WebRequest proxy; their finally blocks stop it
 * and clear the proxy so later tests make no requests through it. Zip builds the in-memory
 * archives used as config zips, update packages and bundle files, and NoticePanel builds a minimal
 * notice dialog.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

// The start: the config fetch, the asset update, the screen switch through StatePreLoad, bundle loads,
// announcements, the lost-connection return to login and the exit confirm, through the game's own code.
[Collection("engine")]
public class StartTests
{
    /// <summary>
    /// Makes a uniquely named folder under the temp path, points GAME_DATA at it, resets Host and
    /// returns the folder, so no test sees files or host state from the one before.
    /// </summary>
    static string NewGameData()
    {
        string dir = Path.Combine(Path.GetTempPath(), "start-" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA", dir);
        Host.Reset();
        // Walks up from this source file to the repository's src/Scenes; for
        // /repo/tests/StartTests.cs the two GetDirectoryName calls give /repo/tests and then
        // /repo, so the result is /repo/src/Scenes.
        Host.SceneDir = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Here())), "src", "Scenes");
        ModelLocator.getInstance.isLoadingLevel = false;
        // a preload the last test left unfinished (its coroutine went with Host.Reset) would stop every later one
        typeof(Preload).GetField("wwwPreload", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        return dir;
    }

    /// <summary>
    /// CallerFilePath fills the parameter with this source file's compile-time path when the caller
    /// passes nothing, which is how Here() is always called.
    /// </summary>
    static string Here([System.Runtime.CompilerServices.CallerFilePath] string here = "") { return here; }

    /// <summary>
    /// Checks done before each frame, so no frame runs if it is already true; otherwise it steps
    /// 1/30 s frames, sleeping 10 ms each so listener and download threads get real time. It gives
    /// up silently after the frame limit, so callers assert the outcome themselves.
    /// </summary>
    static void RunUntil(Func<bool> done, int frames = 600)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            Thread.Sleep(10);
            Host.Frame(1 / 30f);
        }
    }

    /// <summary>
    /// Takes name, text pairs: "a.txt", "x" makes one entry holding the UTF-8 bytes of "x".
    /// IsStreamOwner = false lets disposing the zip stream finish the archive without closing the
    /// MemoryStream, so ToArray after the using returns the complete archive.
    /// </summary>
    static byte[] Zip(params string[] nameAndText)
    {
        var ms = new MemoryStream();
        using (var zip = new ZipOutputStream(ms) { IsStreamOwner = false })
            for (int i = 0; i < nameAndText.Length; i += 2)
            {
                byte[] b = Encoding.UTF8.GetBytes(nameAndText[i + 1]);
                zip.PutNextEntry(new ZipEntry(nameAndText[i]) { Size = b.Length });
                zip.Write(b, 0, b.Length);
            }
        return ms.ToArray();
    }

    /// <summary>A loopback HTTP server (also taking proxy-form requests) answering by path; null = 404.</summary>
    static TcpListener Serve(Func<string, byte[]> answer)
    {
        // Port 0 lets the system choose a free port; Port reads it back once the listener has
        // started.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // Accepts connections on a background thread and serves each on its own thread. Stopping
        // the listener makes AcceptTcpClient throw SocketException, which ends the loop.
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient c = listener.AcceptTcpClient();
                    new Thread(() =>
                    {
                        using (c)
                        using (var s = c.GetStream())
                        {
                            var r = new StreamReader(s, Encoding.ASCII);
                            // The request line "GET /a.zip HTTP/1.1" splits into method, target
                            // and protocol; the header lines after it are read up to the blank
                            // line and ignored.
                            string[] first = r.ReadLine().Split(' ');
                            while (!string.IsNullOrEmpty(r.ReadLine())) { }
                            string path = first[1].StartsWith("http") ? new Uri(first[1]).AbsolutePath : first[1];
                            byte[] body = answer(path);
                            // A null answer becomes a 404 with length 0; Connection: close matches
                            // serving only one request per connection.
                            string head = (body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Length: "
                                + (body == null ? 0 : body.Length) + "\r\nConnection: close\r\n\r\n";
                            byte[] h = Encoding.ASCII.GetBytes(head);
                            s.Write(h, 0, h.Length);
                            // HEAD gets the headers, including the body's length, but not the
                            // body.
                            if (body != null && first[0] != "HEAD") s.Write(body, 0, body.Length);
                        }
                    }) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
        }) { IsBackground = true }.Start();
        // Every WebRequest that uses the default proxy now reaches this listener whatever host its
        // URL names.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port(listener));
        return listener;
    }

    static int Port(TcpListener l) { return ((IPEndPoint)l.LocalEndpoint).Port; }

    /// <summary>
    /// Returns an inactive panel with a NoticeDlg, a Label child and a ButtonOK child whose
    /// collider lets it be tapped and whose UIButtonMessage sends Confirm to the panel. With no
    /// uiRoot given, the panel itself is used as UI_Root.
    /// </summary>
    static GameObject NoticePanel(GameObject uiRoot)
    {
        var panel = new GameObject("PanelNotice");
        panel.SetActive(false);
        panel.AddComponent<NoticeDlg>().UI_Root = uiRoot ?? panel;
        new GameObject("Label").AddComponent<UILabel>().transform.parent = panel.transform;
        var ok = new GameObject("ButtonOK");
        ok.transform.parent = panel.transform;
        ok.AddComponent<BoxCollider>();
        var msg = ok.AddComponent<UIButtonMessage>();
        msg.target = panel;
        msg.functionName = "Confirm";
        return panel;
    }

    // The served config JSON gives the server status and starts the newer config zip's download. The server is flaky:
    // the JSON and then the zip each fail once; the zip is asked again at its own address (its tries count from the
    // JSON's success), not given up for the backup address (missing here).
    [Fact]
    public void ConfigFetchParsesServerStatusAndDownloadsConfigZip()
    {
        NewGameData();
        TcpListener server = null;
        // Each counter makes its path fail exactly once: the first request sees 1 > 0 and gets a
        // 404, and the next sees 0 > 0 and is served.
        int jsonFails = 1, zipFails = 1;
        server = Serve(path =>
        {
            // Built inside the lambda because server is still null until Serve returns; the
            // captured variable is read when a request arrives.
            string cdn = "http://127.0.0.1:" + Port(server) + "/";
            if (path == "/0/") return jsonFails-- > 0 ? null : Encoding.UTF8.GetBytes("{\"version\":\"1\\r\\n3\",\"serverStatus\":[{\"id\":1,\"per\":60,\"isNew\":1}],\"CDN\":\"x\",\"URL1_1\":\"" + cdn + "\",\"URL2_1\":\"" + cdn + "backup/\"}");
            if (path == "/dir0/GameConfigZip3.zip") return zipFails-- > 0 ? null : Zip("Exp.bytes", "x");
            if (path.EndsWith("ServerErorr.txt")) return Encoding.UTF8.GetBytes("en\r\na\r\nb\r\nc\r\n");
            return null;
        });
        try
        {
            // Clears values a previous run may have left on the shared UserMgr, so RunUntil waits
            // for this fetch and not an earlier one.
            UserMgr.getInstance.HttpTxt = string.Empty;
            UserMgr.getInstance.DownLoadConfig = false;
            DownLoadHttp.onLanguageDownloadFinish = texts => { };
            // Adding the component is the only thing that starts the fetch; the test calls nothing
            // else on it.
            new GameObject("http").AddComponent<DownLoadHttp>();
            RunUntil(() => UserMgr.getInstance.DownLoadConfig);

            Assert.Equal(2, UserMgr.getInstance.ServerStatus[0]);
            Assert.Equal(0, UserMgr.getInstance.RecommendServer);
            Assert.True(UserMgr.getInstance.isNeedUnzipConfig);
            Assert.Equal(3, UserMgr.getInstance.ConfigZipVerion);
            Assert.True(File.Exists(Application.persistentDataPath + "/GameConfigZip3.zip"));
        }
        finally { server.Stop(); WebRequest.DefaultWebProxy = null; }
    }

    // A newer asset version in the remote list is downloaded and unzipped (a zip entry leaving the folder is
    // skipped), the update reaches step 4 and AssetUpdate takes the new version.
    [Fact]
    public void AssetUpdateDownloadsNewerVersionAndReachesStep4()
    {
        string data = NewGameData();
        string root = Singleton<Config>.instance.assetRoot;
        Directory.CreateDirectory(root);
        // The local list names only 0.3.6, while the remote list in HttpTxt below adds 0.3.7 with
        // the byte count of the served zip as its third field.
        File.WriteAllText(root + "/version.txt", "0.3.6,source_0.3.6.zip,-1\n");
        File.Delete(root + "/Data/x.txt");
        // The ../outside.txt entry points above the asset folder, and the last assertion checks
        // that nothing was written there.
        byte[] zip = Zip("Data/x.txt", "new", "../outside.txt", "bad");
        TcpListener server = Serve(path => path == "/source_0.3.7.zip" ? zip : null);
        try
        {
            // A count line and then one server entry, whose sixth field is the listener's address.
            File.WriteAllText(Application.persistentDataPath + "/patchlist",
                "1\n1;Local;127.0.0.1;9000;http://127.0.0.1:8001;http://127.0.0.1:" + Port(server) + "/;1\n");
            UserMgr.getInstance.ReadPatch();
            UserMgr.getInstance.HttpTxt = "{\"version\":\"0.3.6,source_0.3.6.zip,-1\\n0.3.7,source_0.3.7.zip," + zip.Length
                + "\\n\",\"URL2_1\":\"http://127.0.0.1:" + Port(server) + "/\"}";
            var go = new GameObject("update");
            go.AddComponent<AssetUpdate>();
            var update = go.AddComponent<VersionUpdate>();
            // One frame lets the new components start before UpdateAsset is called.
            Host.Frame(1 / 30f);
            Assert.True(update.UpdateAsset());
            RunUntil(() =>
            {
                // The update's makeSure flag is cleared each time it is raised. The loop ends at
                // step 4 or at any negative step, after at most 1500 frames.
                if (update.makeSure) update.makeSure = false;
                return update.updateStep == 4 || update.updateStep < 0;
            }, 1500);

            Assert.Equal(4, update.updateStep);
            Assert.Equal("0.3.7", SingletonBehaviour<AssetUpdate>.instance.version);
            Assert.Equal("new", File.ReadAllText(root + "/Data/x.txt"));
            Assert.False(File.Exists(Path.GetDirectoryName(root) + "/outside.txt"));
        }
        finally { server.Stop(); WebRequest.DefaultWebProxy = null; }
    }

    // A screen change goes through StatePreLoad to the target; a second change asked for meanwhile is dropped.
    // The loading screen's mask for the target (AssetUpdate.loadingMasks) is held while it shows and let go after.
    [Fact]
    public void ScreenSwitchGoesThroughStatePreLoad()
    {
        NewGameData();
        TaskMgr.getInstance._discreteTips[1] = "tip";
        var assetUpdate = new GameObject("AssetUpdate").AddComponent<AssetUpdate>();
        // One slot per State value, filled only for StateCommunityHall; the field is non-public,
        // so it is set by reflection.
        var masks = new string[23];
        masks[(int)State.StateCommunityHall] = "StartTestMask";
        typeof(AssetUpdate).GetField("loadingMasks", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(assetUpdate, masks);
        Directory.CreateDirectory(Singleton<Config>.instance.assetRoot + "/Atlas");
        // A bundle file named after the mask goes into the Atlas folder, where the mask is then
        // loaded by name.
        File.WriteAllBytes(Singleton<Config>.instance.assetRoot + "/Atlas/StartTestMask.unity3d", Zip("StartTestMask.txt", "mask"));
        Preload.PreloadScene(State.StateCommunityHall);
        // Asked while the first change is still pending, so LoadName must stay StateCommunityHall.
        Preload.PreloadScene(State.StateLobby);
        Assert.Equal("StateCommunityHall", ModelLocator.getInstance.LoadName);

        // The flags are combined with |= because StatePreLoad and the mask each last only some
        // frames, and the loop has to notice them while they are there.
        bool sawPreload = false, sawMask = false;
        RunUntil(() =>
        {
            sawPreload |= Application.loadedLevelName == "StatePreLoad";
            sawMask |= Singleton<AssetManager<UIAtlas>>.instance["StartTestMask"] != null;
            return Application.loadedLevelName == "StateCommunityHall";
        });
        Assert.True(sawPreload);
        Assert.Equal("StateCommunityHall", Application.loadedLevelName);
        Assert.Equal(State.StateCommunityHall, ModelLocator.getInstance.CurState);
        Assert.True(sawMask);
        // Once the target is reached, frames run on until the mask is let go.
        RunUntil(() => Singleton<AssetManager<UIAtlas>>.instance["StartTestMask"] == null);
        Assert.Null(Singleton<AssetManager<UIAtlas>>.instance["StartTestMask"]);
    }

    // Two loads of one bundle make one request and give both callers the same asset; unloading with both
    // callbacks frees it.
    [Fact]
    public void BundleLoadedTwiceIsFetchedOnce()
    {
        NewGameData();
        string root = Singleton<Config>.instance.assetRoot;
        Directory.CreateDirectory(root + "/Data");
        File.WriteAllBytes(root + "/Data/StartTestBundle.unity3d", Zip("StartTestBundle.txt", "bad\r\nworse"));
        var assetUpdate = new GameObject("AssetUpdate").AddComponent<AssetUpdate>();
        var manager = Singleton<AssetManager<TextAsset>>.instance;
        TextAsset first = null, second = null;
        // Two distinct delegates let Unload tell the two callers apart.
        AssetManager<TextAsset>.OnLoadFinish a = (asset, args) => first = asset;
        AssetManager<TextAsset>.OnLoadFinish b = (asset, args) => second = asset;
        manager.folder = "Data";
        manager.LoadAsset(assetUpdate, "StartTestBundle", a);
        manager.LoadAsset(assetUpdate, "StartTestBundle", b);
        // A single waiting load after two calls shows that the second call joined the first
        // request.
        Assert.Equal(1, assetUpdate.waitingLoad);

        RunUntil(() => first != null && second != null);
        Assert.Same(first, second);
        Assert.Contains("worse", first.text);
        Assert.Equal(0, assetUpdate.waitingLoad);

        // With a unloaded, b still holds the asset; only the second Unload frees it.
        manager.Unload("StartTestBundle", a);
        Assert.NotNull(manager["StartTestBundle"]);
        manager.Unload("StartTestBundle", b);
        Assert.Null(manager["StartTestBundle"]);
    }

    // The announcement CSV keeps the shown rows and StateUpdate hosts the loading of their pictures.
    [Fact]
    public void AnnouncementsKeepShownRowsAndLoadTheirPictures()
    {
        NewGameData();
        var go = new GameObject("StateUpdate");
        // Kept inactive while it is wired up, so Unity holds back StateUpdate's Awake and OnEnable
        // until its fields are set.
        go.SetActive(false);
        var state = go.AddComponent<StateUpdate>();
        state.versionUpdate = go.AddComponent<VersionUpdate>();
        state.PanelNotice = NoticePanel(go);
        go.SetActive(true);
        Directory.CreateDirectory(Application.persistentDataPath + "/AnnounceUnity");
        // Picture files exist for a and c, the two rows with Show = 1; row b, with Show = 0, has
        // none and is not kept.
        File.WriteAllBytes(Application.persistentDataPath + "/AnnounceUnity/a.unity3d", new byte[0]);
        File.WriteAllBytes(Application.persistentDataPath + "/AnnounceUnity/c.unity3d", new byte[0]);

        var announce = Singleton<AnnounceManager>.instance;
        announce.streamReader = "AnnounceIndex,picName,GoToState,order,Show\n1,a,0,1,1\n2,b,0,2,0\n3,c,0,3,1\n";
        Assert.Equal(2, announce.AnnounceCount);
        RunUntil(() => announce.isLoadFinish, 100);
        Assert.True(announce.isLoadFinish);
    }

    // With the connection gone outside the login screen, the notice shows and its OK goes back to StateLogin.
    [Fact]
    public void LostConnectionShowsNoticeAndReturnsToLogin()
    {
        NewGameData();
        new GameObject("AssetUpdate").AddComponent<AssetUpdate>();
        var net = new GameObject("NetControl");
        net.AddComponent<Msg>();
        GameObject panel = NoticePanel(null);
        NoticeDlg.instance = panel.GetComponent<NoticeDlg>();
        // isbolt starts false and is asserted true after one frame, which shows the frame's own
        // check set it.
        UserMgr.getInstance.isbolt = false;
        UserMgr.getInstance.isDisconnect = false;
        // Any screen other than login is enough here.
        ModelLocator.getInstance.CurState = State.StateRoom;

        Host.Frame(1 / 30f);
        Assert.True(panel.activeSelf);
        Assert.Equal(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_ASIA_135], NoticeDlg.instance.text.text);
        Assert.True(UserMgr.getInstance.isbolt);

        UICamera.Tap(panel.transform.Find("ButtonOK").gameObject);
        // StatePreLoad is the step before the target screen, so CurState and LoadName already name
        // StateLogin when it shows.
        RunUntil(() => Application.loadedLevelName == "StatePreLoad");
        Assert.Equal(State.StateLogin, ModelLocator.getInstance.CurState);
        Assert.Equal("StateLogin", ModelLocator.getInstance.LoadName);
    }

    // The Back key's notice names ExitGame; its OK quits the application.
    [Fact]
    public void ExitConfirmQuits()
    {
        NewGameData();
        // Sets the Android platform only if none is set, leaving any existing platform in place.
        if (Singleton<Platform>.instance.platform == null)
            Singleton<Platform>.instance.platform = Singleton<AndroidPlatform>.instance;
        GameObject panel = NoticePanel(null);
        panel.SetActive(true);
        panel.SendMessage("SetFunctionName", "ExitGame");
        // Cleared before the tap and again in finally, so a quit flag from another test neither
        // passes nor leaks out of this one.
        Application.quitRequested = false;
        try
        {
            UICamera.Tap(panel.transform.Find("ButtonOK").gameObject);
            Assert.True(Application.quitRequested);
            Assert.False(panel.activeSelf);
        }
        finally { Application.quitRequested = false; }
    }

    // Cancel on the Back key's notice forgets its ExitGame; the next notice's OK does not quit.
    [Fact]
    public void CancelledExitDoesNotQuitOnTheNextNotice()
    {
        NewGameData();
        if (Singleton<Platform>.instance.platform == null)
            Singleton<Platform>.instance.platform = Singleton<AndroidPlatform>.instance;
        GameObject panel = NoticePanel(null);
        // The order matters: the exit notice is shown, given ExitGame, and closed as Cancel would
        // close it, and then an unrelated OK-only notice is opened whose OK must not quit.
        panel.GetComponent<NoticeDlg>().ShowNoticeDialog("Quit the game?");
        panel.SendMessage("SetFunctionName", "ExitGame");
        panel.SendMessage("Close");
        panel.GetComponent<NoticeDlg>().ShowNoticeDialog("Done.", NoticeDlgState.STATE_OK_ONLY);
        Application.quitRequested = false;
        try
        {
            UICamera.Tap(panel.transform.Find("ButtonOK").gameObject);
            Assert.False(Application.quitRequested);
        }
        finally { Application.quitRequested = false; }
    }
}
