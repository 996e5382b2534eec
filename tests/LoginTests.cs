using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// The server, account and channel, the network services and the start, from the first scene: the Player's part
// (StateUpdate loaded, frames run, taps) against the game-server stand-in started as a process on free ports, with
// the code's fixed HTTP hosts reaching it as the proxy.
[Collection("engine")]
public class LoginTests : IDisposable
{
    const string Login = "UI Root (2D)/Camera/Anchor/PanelBase/BtnLogin";
    const string Change = "UI Root (2D)/Camera/Anchor/PanelChange/";
    Process server;
    int tcpPort, httpPort;
    string gameData;
    readonly System.Text.StringBuilder log = new System.Text.StringBuilder();

    static int FreePort() { return TestRepo.FreePort(); }

    // A fresh install (the APK's StreamingAssets), the server writing its patchlist there, a fresh engine.
    void Start(string serverArgs = "")
    {
        gameData = TestRepo.NewInstall("login");
        server = TestRepo.StartServer(gameData, "--account alice:secret1 " + serverArgs, log, out tcpPort, out httpPort);
        TestRepo.FreshClient();
    }

    public void Dispose()
    {
        Singleton<ClientSocket>.instance.Close();
        WebRequest.DefaultWebProxy = null;
        if (server != null && !server.HasExited) server.Kill();
    }

    // Runs frames until done; the update's download question is answered OK, as a player would.
    static bool Until(Func<bool> done, double seconds = 40) { return TestRepo.Until(done, seconds); }

    static void Run(double seconds) { Until(() => false, seconds); }

    static void Tap(string path) { UICamera.Tap(GameObject.Find(path)); Run(0.3); }

    static void Type(string path, string text) { GameObject.Find(path).GetComponent<UIInput>().text = text; }

    static bool Shows(string text)
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>()
            .Any(l => l.gameObject.activeInHierarchy && l.text == text);
    }

    // From StateUpdate to the login screen (the config fetch, the update and the screen switch on the way).
    void ToLoginScreen(string serverArgs = "")
    {
        Start(serverArgs);
        Application.LoadLevel("StateUpdate");
        Assert.True(Until(() => Application.loadedLevelName == "StateLogin" && GameObject.Find(Login) != null
            && UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_QUIT_TIP] != "STATE_LOGIN_QUIT_TIP"),
            "at " + Application.loadedLevelName + ", language " + UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_QUIT_TIP]);
        Run(0.5);
    }

    void LogIn(string user, string password)
    {
        Tap(Login);
        Type(Change + "UserNameLogin", user);
        Type(Change + "PasswordLogin", password);
        Tap(Change + "BtnOK");
    }

    // Alice logs in with her password; the server's 612 takes her into a channel and to the hub.
    [Fact]
    public void PasswordLoginEntersChannelAndReachesHub()
    {
        ToLoginScreen();
        LogIn("alice", "secret1");
        Assert.True(Until(() => Application.loadedLevelName == "StateCommunityHall"));
        Assert.Equal(State.StateCommunityHall, ModelLocator.getInstance.CurState);
        Assert.StartsWith("1_", UserMgr.getInstance.userId);
    }

    // A wrong password is refused by the server and the login screen shows the notice.
    [Fact]
    public void WrongPasswordShowsNotice()
    {
        ToLoginScreen();
        LogIn("alice", "wrong12");
        Assert.True(Until(() => Shows(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_177]), 30));
        Assert.Equal("StateLogin", Application.loadedLevelName);
    }

    // Retry: after "This account does not exist." the old connection's aborted receive must not close the
    // new one, so the second try logs in with one login request on it.
    [Fact]
    public void RetryAfterRefusalLogsInOnce()
    {
        ToLoginScreen();
        LogIn("carol", "secret3");
        Assert.True(Until(() => Shows(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_176]), 30));
        Type(Change + "UserNameLogin", "alice");
        Type(Change + "PasswordLogin", "secret1");
        Tap(Change + "BtnOK");
        Assert.True(Until(() => Application.loadedLevelName == "StateCommunityHall"));
        Run(1);
        lock (log) Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(log.ToString(), "<- 602 ").Count);
    }

    // Retry race: the receive still pending on a closed connection completes late (OperationAborted); that
    // completion is the old connection's and leaves the new one open.
    [Fact]
    public void LateReceiveOfClosedConnectionLeavesNewOneOpen()
    {
        Start();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        ClientSocket client = Singleton<ClientSocket>.instance;
        var field = typeof(ClientSocket).GetField("_recieveAsyncEventArgs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        client.ConnectAsync("127.0.0.1", port);
        using (listener.AcceptTcpClient())
        {
            Assert.True(Until(() => client.IsConnected() && field.GetValue(client) != null, 10));
            var old = (SocketAsyncEventArgs)field.GetValue(client);
            client.Close();
            client.ConnectAsync("127.0.0.1", port);
            using (listener.AcceptTcpClient())
            {
                Assert.True(Until(client.IsConnected, 10));
                old.SocketError = SocketError.OperationAborted;
                typeof(ClientSocket).GetMethod("RecieveCompleted", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(client, new object[] { null, old });
                Assert.True(client.IsConnected());
                client.Close();
            }
        }
        listener.Stop();
    }

    // Connect failure: with the game server down, logging in shows the notice of ServerErorr.txt's fifth line.
    [Fact]
    public void ConnectFailureShowsServerNotice()
    {
        ToLoginScreen("--game-server 0");
        LogIn("alice", "secret1");
        Assert.True(Until(() => Shows("The game server can't be reached. Please try again later."), 30));
    }

    // The phone's Back key on the login screen asks whether to quit.
    [Fact]
    public void BackKeyAsksToQuit()
    {
        ToLoginScreen();
        Host.PressKey(KeyCode.Escape);
        Run(0.2);
        Assert.True(Shows(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_QUIT_TIP]));
    }

    // Maintenance: ServerStatus "0" shows the billboard instead of logging in, and OK goes back to the update.
    [Fact]
    public void MaintenanceShowsBillboardAndReturnsToUpdate()
    {
        ToLoginScreen("--maintenance 1 --billboard \"Back at six.\"");
        LogIn("alice", "secret1");
        Assert.True(Until(() => Shows("Back at six."), 30));
        Assert.False(Singleton<ClientSocket>.instance.IsConnected());
        // no Run after the tap: the way back through StateUpdate to the login screen takes less than Tap's 0.3 s
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelNotice/ButtonOK"));
        Assert.True(Until(() => Application.loadedLevelName == "StateUpdate"));
    }

    // The server list comes from the patchlist; the recommended entry is the one connected to.
    [Fact]
    public void ServerListGivesTheAddressConnectedTo()
    {
        ToLoginScreen("--servers \"North,South\" --status 60,90");
        Assert.Equal("127.0.0.1", Msg.address);
        Assert.Equal(tcpPort, Msg.port);
        Assert.True(Shows("North"));
        Assert.Equal("South", UserMgr.getInstance.ReadPatchInfo(1).name);
        Assert.Equal(3, UserMgr.getInstance.ServerStatus[1]);
    }

    // A tap on the list's second row chooses that server; the login goes there and MyPatch.txt keeps it.
    [Fact]
    public void ServerChosenFromListIsLoggedInto()
    {
        ToLoginScreen("--servers \"Aster,Birch\" --status 60,60");
        Tap("UI Root (2D)/Camera/Anchor/PanelBase/BtnWeb");
        Run(0.5);
        try
        {
            Tap("UI Root (2D)/Camera/Anchor/PanelPatchList/GridPatch/ItemPatch : 1");
            Assert.True(Shows("Birch"));
            Tap("UI Root (2D)/Camera/Anchor/PanelPatchList/BtnClose");
            LogIn("alice", "secret1");
            Assert.True(Until(() => Application.loadedLevelName == "StateCommunityHall"));
            Assert.Equal(2, Msg.serverID);
            Assert.StartsWith("Birch\n", File.ReadAllText(Application.persistentDataPath + "/MyPatch.txt").Replace("\r", ""));
        }
        finally { PatchDlg.PatchIndex = 0; }   // the process's choice, which Config's update address reads
    }

    // The opened list's rows show each server's name, state and new-flag; the recommended server (the least
    // busy new one) comes first with its own state. After another row's tap, the recommended-server button takes it
    // again.
    [Fact]
    public void ServerListRowsShowNameStateAndNewFlag()
    {
        ToLoginScreen("--servers \"Aster,Birch\" --status 30,60 --is-new 0,1");
        Tap("UI Root (2D)/Camera/Anchor/PanelBase/BtnWeb");
        Run(0.5);
        try
        {
            const string Row = "UI Root (2D)/Camera/Anchor/PanelPatchList/GridPatch/ItemPatch : ";
            Assert.Equal("Birch", GameObject.Find(Row + "0/Name").GetComponent<UILabel>().text);
            Assert.Equal("busy", GameObject.Find(Row + "0/State").GetComponent<UILabel>().text);
            Assert.NotNull(GameObject.Find(Row + "0/New/Mark"));
            Assert.Equal("Aster", GameObject.Find(Row + "1/Name").GetComponent<UILabel>().text);
            Assert.Equal("free", GameObject.Find(Row + "1/State").GetComponent<UILabel>().text);
            Assert.Null(GameObject.Find(Row + "1/New/Mark"));
            UILabel web = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelBase/BtnWeb/web").GetComponent<UILabel>();
            Tap(Row + "1");
            Assert.Equal(new object[] { "Aster", 1 }, new object[] { web.text, Msg.serverID });
            Tap("UI Root (2D)/Camera/Anchor/PanelPatchList/BtnRecommend");
            Assert.Equal(new object[] { "Birch", 2 }, new object[] { web.text, Msg.serverID });
        }
        finally { PatchDlg.PatchIndex = 0; }
    }

    // Lines of the patchlist may end before the server id (ReadPatch takes it as 0): a row's tap still chooses its server.
    [Fact]
    public void ServerListWithoutServerIdsStillChooses()
    {
        ToLoginScreen("--servers \"North,South\" --status 60,60");
        string list = Application.persistentDataPath + "/patchlist";
        File.WriteAllLines(list, File.ReadAllLines(list).Select(l => l.Split(';').Length == 7 ? l.Substring(0, l.LastIndexOf(';')) : l));
        Tap("UI Root (2D)/Camera/Anchor/PanelBase/BtnWeb");
        Run(0.5);
        try
        {
            Tap("UI Root (2D)/Camera/Anchor/PanelPatchList/GridPatch/ItemPatch : 1");
            Assert.Equal("South", GameObject.Find("UI Root (2D)/Camera/Anchor/PanelBase/BtnWeb/web").GetComponent<UILabel>().text);
        }
        finally { PatchDlg.PatchIndex = 0; }
    }

    // An empty form sends nothing; the prompt asks for the account name and password.
    [Fact]
    public void EmptyLoginFormAsksForNameAndPassword()
    {
        ToLoginScreen();
        LogIn("", "");
        Assert.True(Shows("Please enter the account name and password."));
        Assert.False(Singleton<ClientSocket>.instance.IsConnected());
    }

    // A new account is registered and logged in at once.
    [Fact]
    public void RegisterLogsTheNewAccountIn()
    {
        ToLoginScreen();
        Tap(Login);
        Tap(Change + "BtnRegist");
        Type("UI Root (2D)/Camera/Anchor/PanelLogin/UserName", "bob01");
        Type("UI Root (2D)/Camera/Anchor/PanelLogin/Password", "secret2");
        Tap("UI Root (2D)/Camera/Anchor/PanelLogin/BtnOK");
        Assert.True(Until(() => Application.loadedLevelName == "StateCommunityHall"));
        Assert.Equal("secret2", UserMgr.getInstance.Password);
    }

    // The channel SDK's sign-in callback only enables the buttons; with no SDK nothing connects by itself.
    [Fact]
    public void SdkSignInCallbackEnablesLoginButNeverLogsIn()
    {
        ToLoginScreen();
        GameObject.Find(Login).GetComponent<Collider>().enabled = false;
        SingletonBehaviour<PlatformListener>.instance.OnLoginSuccess("{}");
        Run(1);
        Assert.True(GameObject.Find(Login).GetComponent<Collider>().enabled);
        Assert.False(Singleton<ClientSocket>.instance.IsConnected());
    }

    // Try play as a guest: the server makes a guest account and seats it; a guest has no new-player step yet,
    // so the channel reply sends it to the new dancer's screen.
    [Fact]
    public void TryPlayEntersAsGuest()
    {
        ToLoginScreen();
        Tap("UI Root (2D)/Camera/Anchor/PanelBase/BtnTryPlay");
        Assert.True(Until(() => Application.loadedLevelName == "NewDancer", 30));
        Assert.Equal(State.NewDancer, ModelLocator.getInstance.CurState);
        Assert.True(Singleton<ClientSocket>.instance.IsConnected());
    }

    // With a channel SDK (GAME_PLATFORM=UC:20001) the login screen signs its user in, Start logs in
    // with its user id and reaches the hub; the SDK's logout there takes the player back to the login screen.
    [Fact]
    public void SdkLoginReachesHubAndPlatformLogoutReturnsToLogin()
    {
        Environment.SetEnvironmentVariable("GAME_PLATFORM", "UC:20001");
        try
        {
            ToLoginScreen();
            Assert.False(Singleton<Platform>.instance.IsNoLoginPlatform());
            Tap(Login);
            Assert.True(Until(() => TestRepo.At("StateCommunityHall")));   // a logout while the hub still loads starts no preload
            new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call("logout");
            Assert.True(Until(() => Application.loadedLevelName == "StateLogin"));
            Assert.Equal(State.StateCommunityHall, ModelLocator.getInstance.PreState);
        }
        finally { Environment.SetEnvironmentVariable("GAME_PLATFORM", null); }
    }

    // On a slow server, the rank screen's charm tab shows the waiting panel until the page's reply closes it.
    [Fact]
    public void WaitingPanelShowsUntilReply()
    {
        ToLoginScreen("--reply-delay 400");
        LogIn("alice", "secret1");
        Assert.True(Until(() => Application.loadedLevelName == "StateCommunityHall"));
        Run(3);
        Tap("UI Root (2D)/Camera/Anchor/PanelBase/BtnRank");
        Assert.True(Until(() => Application.loadedLevelName == "StateRank"));
        Run(2);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/StateRank/TabCharm"));
        Host.Frame(1 / 30f);
        GameObject waiting = GameObject.Find("UI Root (2D)/Camera/StateRank").GetComponent<StateRank>().PanelWaiting;
        Assert.True(waiting.activeSelf);
        Assert.True(Singleton<ClientSocket>.instance.waitingState);
        Assert.True(Until(() => !waiting.activeSelf, 10));
    }

    // Time sync: the room's 700/135 request (SynTime) is answered by 700/136 on NetControl, and the offset to
    // the server's clock (its date two days on) is kept.
    [Fact]
    public void TimeSyncKeepsServerClockOffset()
    {
        ToLoginScreen("--date " + DateTime.Now.AddDays(2).ToString("yyyy-MM-dd"));
        LogIn("alice", "secret1");
        Assert.True(Until(() => Application.loadedLevelName == "StateCommunityHall"));
        var offset = typeof(TimeUtils).GetField("_offsetMilliseconds", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        offset.SetValue(Singleton<TimeUtils>.instance, 0L);
        Singleton<TimeUtils>.instance.SynTime();
        Assert.True(Until(() => (long)offset.GetValue(Singleton<TimeUtils>.instance) != 0L, 10));
        Assert.InRange((long)offset.GetValue(Singleton<TimeUtils>.instance), 2 * 86400000L - 7200000, 2 * 86400000L + 7200000);
    }

    // The server's keep-alive 150 is answered with 151, and the client sends 617 every 5 seconds.
    [Fact]
    public void KeepAliveAnswersAndHeartbeats()
    {
        Start();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Application.LoadLevel("StateUpdate");
        Run(0.2);
        UserMgr.getInstance.isbolt = false;
        Singleton<ClientSocket>.instance.ConnectAsyncUntilSuccess("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        using (TcpClient peer = listener.AcceptTcpClient())
        {
            NetworkStream s = peer.GetStream();
            s.Write(new byte[] { 8, 0, 0, 0, 150, 0, 0, 0 }, 0, 8);
            var seen = new System.Collections.Generic.List<int>();
            var reader = new Thread(() =>
            {
                var b = new byte[4096];
                try { for (int n; (n = s.Read(b, 0, 9)) > 0;) if (n == 9) seen.Add(BitConverter.ToInt32(b, 4)); } catch (IOException) { }
            }) { IsBackground = true };
            reader.Start();
            Assert.True(Until(() => seen.Contains(151) && seen.Contains(617), 30));
            Singleton<ClientSocket>.instance.Close(); // before the peer goes, so its receive thread does not close it at the same time
        }
        listener.Stop();
    }

    // The in-game debug server (Server.cs) answers a connected ClientSocket with its own frames.
    [Fact]
    public void DebugServerAnswersClientSocket()
    {
        Start();
        int port = FreePort();
        var go = new GameObject("Server");
        go.SetActive(false);
        Server debug = go.AddComponent<Server>();
        debug.address = "127.0.0.1";
        debug.port = port;
        go.SetActive(true);
        ClientSocket client = Singleton<ClientSocket>.instance;
        client.ConnectAsync("127.0.0.1", port);
        Assert.True(Until(client.IsConnected, 30));
        client.SendMessage(700, 23, "bob");
        Message reply = null;
        Assert.True(Until(() => (reply = client.message) != null, 30));
        int value = 0;
        reply.Clear();
        reply.Pop(ref value);
        Assert.Equal(0, reply.protocol);
        Assert.Equal(45554, value);
    }

    // The HTTP text fetch gets the stand-in's ServerStatus through the proxy, and a failure for a closed port.
    [Fact]
    public void HttpTextFetchReturnsBodyOrFailure()
    {
        Start();
        string body = null;
        Exception error = null;
        Singleton<HttpSocket>.instance.Request(Singleton<Config>.instance.updateURL + "ServerStatus", t => body = t).Join(10000);
        Assert.Equal("1", body);
        WebRequest.DefaultWebProxy = null;
        Singleton<HttpSocket>.instance.Request("http://127.0.0.1:" + FreePort() + "/x", t => { }, e => error = e).Join(10000);
        Assert.NotNull(error);
    }

    // The connect is written to the login log the start scene set up.
    [Fact]
    public void LoginLogRecordsTheServerConnect()
    {
        ToLoginScreen();
        LogIn("alice", "secret1");
        Assert.True(Until(() => Application.loadedLevelName == "StateCommunityHall"));
        string log = File.ReadAllText(Application.persistentDataPath + "/LoginLog.txt");
        Assert.Contains("] ServerIP:127.0.0.1\r\n", log);
        Assert.Contains("] Login Server Success!\r\n", log);
    }

    // A spending report goes to the analytics SDK's Java class with its arguments unchanged.
    [Fact]
    public void SpendingIsReportedToTheAnalyticsSdk()
    {
        TextWriter stdout = Console.Out;
        var seen = new StringWriter();
        Console.SetOut(seen);
        try { DCCoin.lost("lottery", 100, 900); }
        finally { Console.SetOut(stdout); }
        Assert.Contains("com.dataeye.DCCoin.lost(lottery, 100, 900)", seen.ToString());
    }
}
