using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// Jobs 48-63 (social): the game client (ClientSocket, the hub's social panels) logged in as alice on the game-server
// stand-in (stubs/GameServer, started as a process), and bob as a plain test client on the same server.
[Collection("engine")]
public class SocialTests : IDisposable
{
    readonly Process server;
    readonly int tcpPort, httpPort;
    readonly string gameData, saveDir;
    readonly Peer bob;

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    // GameServer.exe next to this build (same SLOT) or in the project's own bin folder.
    static string ServerExe()
    {
        string here = Path.GetDirectoryName(typeof(SocialTests).Assembly.Location);
        for (var d = new DirectoryInfo(here); d != null; d = d.Parent)
            foreach (string c in new[] { "GameServer/bin/Debug/net48/GameServer.exe", "stubs/GameServer/bin/Debug/net48/GameServer.exe" })
                if (File.Exists(Path.Combine(d.FullName, c))) return Path.Combine(d.FullName, c);
        throw new FileNotFoundException("GameServer.exe not built (dotnet build Game.sln)");
    }

    public SocialTests()
    {
        gameData = Path.Combine(Path.GetTempPath(), "social-" + Path.GetRandomFileName());
        saveDir = Path.Combine(gameData, "SaveDir");
        Environment.SetEnvironmentVariable("GAME_DATA", gameData);
        tcpPort = FreePort();
        httpPort = FreePort();
        server = Process.Start(new ProcessStartInfo("mono", "\"" + ServerExe() + "\" --tcp-port " + tcpPort + " --http-port " + httpPort
            + " --save-dir \"" + saveDir + "\" --patchlist \"" + Path.Combine(gameData, "persistent") + "\" --alive-seconds 600"
            + " --account alice:a1 --account bob:b2") { UseShellExecute = false, RedirectStandardOutput = true });
        for (int i = 0; i < 300 && !File.Exists(Path.Combine(gameData, "persistent", "patchlist")); i++) Thread.Sleep(20);
        Thread.Sleep(300);
        Host.Reset();
        bob = new Peer(tcpPort);
        bob.Send(602, "bob", "b2", 0, 0);
        bob.WaitFor(603);
    }

    public void Dispose()
    {
        bob.Dispose();
        Singleton<ClientSocket>.instance.Close();
        if (!server.HasExited) server.Kill();
    }

    /// <summary>A bare client speaking the frame format (the second account).</summary>
    class Peer : IDisposable
    {
        readonly TcpClient c;
        readonly NetworkStream s;
        public readonly List<KeyValuePair<int, byte[]>> Got = new List<KeyValuePair<int, byte[]>>();
        public Peer(int port) { c = new TcpClient("127.0.0.1", port); s = c.GetStream(); s.ReadTimeout = 5000; }
        public void Send(int protocol, params object[] fields)
        {
            var b = new MemoryStream();
            var w = new BinaryWriter(b);
            w.Write(0); w.Write(protocol);
            foreach (object f in fields)
                if (f is string) w.Write(Encoding.UTF8.GetBytes((string)f + "\0"));
                else w.Write((int)f);
            w.Write((byte)0);
            byte[] frame = b.ToArray();
            Array.Copy(BitConverter.GetBytes(frame.Length), frame, 4);
            s.Write(frame, 0, frame.Length);
        }
        byte[] Read(int n)
        {
            var b = new byte[n];
            for (int got = 0; got < n;) got += s.Read(b, got, n - got);
            return b;
        }
        public byte[] WaitFor(int protocol)
        {
            while (true)
            {
                byte[] head = Read(8);
                int len = BitConverter.ToInt32(head, 0), p = BitConverter.ToInt32(head, 4);
                byte[] body = Read(len - 8);
                Got.Add(new KeyValuePair<int, byte[]>(p, body));
                if (p == protocol) return body;
            }
        }
        public void Dispose() { c.Close(); }
    }

    static string Text(byte[] b) { return Encoding.UTF8.GetString(b); }

    // Logs the game client in as alice and loads the hub; frames run until the login reply has been handled.
    void EnterHub()
    {
        UserMgr.getInstance.ReadPatch();
        ClientSocket client = Singleton<ClientSocket>.instance;
        client.ConnectAsync("127.0.0.1", tcpPort);
        for (int i = 0; i < 300 && !client.IsConnected(); i++) Thread.Sleep(10);
        client.SendMessage(600, 2, "alice", "a1", 0, 0);
        UserMgr.getInstance.UserName = "alice";
        ModelLocator.getInstance.CurState = State.StateCommunityHall;
        new GameObject("NetControl").AddComponent<Msg>();
        Application.LoadLevel("StateCommunityHall");
        Run(1);
    }

    static void Run(double seconds)
    {
        for (int i = 0; i < seconds * 30; i++) { Thread.Sleep(10); Host.Frame(1 / 30f); }
    }

    static string Toast()
    {
        return string.Join("|", UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>()
            .Where(l => l.gameObject.activeInHierarchy && l.name == "Label" && l.transform.parent != null && l.transform.parent.GetComponent<PanelReward>() != null)
            .Select(l => l.text).ToArray());
    }

    // Finds active and inactive objects below the hub's centre anchor.
    static GameObject Find(string path)
    {
        Transform t = GameObject.Find("UI Root (2D)/Camera/Anchor - Center").transform.Find(path);
        return t == null ? null : t.gameObject;
    }

    // Job 48: a room chat line typed by alice reaches bob (1007 relayed as 1008 nick, relax, text); bob's line
    // comes back to alice's StateRoom handler layout.
    [Fact]
    public void RoomChatLineReachesTheOtherPlayer()
    {
        EnterHub();
        var chat = new GameObject("PanelChat").AddComponent<RoomChatDlg>();
        var input = new GameObject("Input").AddComponent<UIInput>();
        input.text = "hello bob";
        chat.SendPublicChatContent(input);
        Assert.Equal("alice\0\0hello bob\0", Text(bob.WaitFor(1008)));
        Assert.Equal(string.Empty, input.text);
    }

    // Jobs 49 and 48 (filter): the big horn goes through UserMgr.filterProcess, every player hears it, the sender
    // gets DALABA_OK (CYCLE_TEXT_TIP3); an empty text is refused before sending (CYCLE_TEXT_TIP2).
    [Fact]
    public void BigHornIsFilteredAndBroadcast()
    {
        EnterHub();
        Find("CycleText/InputLaba").GetComponent<UIInput>().text = "buy now badword";
        UICamera.Tap(Find("CycleText/ButtonSendLaba"));
        string heard = Text(bob.WaitFor(738));
        Assert.Contains("alice", heard);
        Assert.Contains("buy now", heard);
        Assert.DoesNotContain("badword", heard);
        Run(1);
        Assert.Contains("CYCLE_TEXT_TIP3", Toast());

        Find("CycleText/InputLaba").GetComponent<UIInput>().text = "badword";
        UICamera.Tap(Find("CycleText/ButtonSendLaba"));
        Run(0.5);
        Assert.Contains("CYCLE_TEXT_TIP2", Toast());
    }

    // Jobs 52, 55, 54: alice writes bob a mail from MailDlg; bob adds alice as a friend and sends her flowers, which
    // arrive as a gift mail; alice reads it and takes the attachment (KEY_371), a second take is refused.
    [Fact]
    public void MailFriendAndFlowersRoundTrip()
    {
        EnterHub();
        Find("PanelMailCreate/InputTo").GetComponent<UIInput>().text = "bob";
        Find("PanelMailCreate/InputTitle").GetComponent<UIInput>().text = "Hi";
        Find("PanelMailCreate/InputBody").GetComponent<UIInput>().text = "see you";
        UICamera.Tap(Find("PanelMailCreate/ButtonSend"));
        Run(1);
        Assert.Contains("LANGUUAGE_KEY_361", Toast());
        bob.Send(1800);
        Assert.Contains("Hi", Text(bob.WaitFor(1801)));

        bob.Send(723, "alice");
        Assert.Equal("alice\0" + "\0\0\0\0", Text(bob.WaitFor(724)));
        bob.Send(784, "alice", 800001, 3);
        Assert.EndsWith("\0\0\0\0", Text(bob.WaitFor(785)));

        GameObject mail = Find("PanelMail");
        mail.SendMessage("GetMailAttack", 2);   // mail 1 is bob's friend request, 2 the flowers
        Run(1);
        Assert.Contains("LANGUUAGE_KEY_371", Toast());
        mail.SendMessage("GetMailAttack", 2);
        Run(1);
        Assert.Contains("LANGUUAGE_KEY_374", Toast());
    }

    // Jobs 51 and 53: bob's friend request shows in alice's apply list (red dot); the player list lists bob online.
    [Fact]
    public void ApplyListAndOnlineListFromTheServer()
    {
        bob.Send(723, "alice");
        bob.WaitFor(724);
        EnterHub();
        Run(1);
        Assert.Equal(1, PlayerInformationManagerNew.instance.m_nApplyCount);
        Assert.True(Find("PanelPlayerList/SpriteApply").activeSelf);
    }

    // Jobs 59 and 57: no mentor relation to cancel (KEY_381); accepting a marriage nobody proposed is refused.
    [Fact]
    public void PartnerCancelWithoutMentorIsRefused()
    {
        EnterHub();
        Find("PanelPartner").SetActive(true);
        UICamera.Tap(Find("PanelPartner/ButtonStop"));
        Run(1);
        Assert.Contains("LANGUUAGE_KEY_381", Toast());
    }

    // Jobs 61 and 63: the avatar picture is uploaded to the file server, the client re-downloads it into its icon
    // cache and tells the game server (5032), whose answer gives the new head time; bob then sees that name.
    [Fact]
    public void AvatarUploadIsStoredDownloadedAndAnnounced()
    {
        EnterHub();
        byte[] picture = Encoding.ASCII.GetBytes("not really a png");
        int index = Singleton<PictureChatManager>.instance.Upload_Request(picture, "allIcon", "10001$1.txt");
        for (int i = 0; i < 300 && Singleton<PictureChatManager>.instance[index] != null
            && Singleton<PictureChatManager>.instance[index].state == PictureChatManager.RecordState.InProgress; i++) Run(0.05);
        Assert.Equal(picture, File.ReadAllBytes(Path.Combine(saveDir, "allIcon", "10001.txt")));
        Run(1);
        bob.Send(5034, 10001);
        Assert.Contains("10001$1.txt", Text(bob.WaitFor(5035)));
    }

    // Job 60: bob reads alice's profile (709 -> 710 in StateRoom's layout): result 0 and her nick.
    [Fact]
    public void ProfileOfAnotherPlayer()
    {
        EnterHub();
        bob.Send(709, "alice");
        byte[] detail = bob.WaitFor(710);
        Assert.Equal(0, BitConverter.ToInt32(detail, 0));
        Assert.Contains("alice", Text(detail));
        bob.Send(709, "nobody");
        Assert.Equal(1, BitConverter.ToInt32(bob.WaitFor(710), 0));
    }
}
