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

// Social: the game client (ClientSocket, the hub's social panels) logged in as alice on the game-server
// stand-in (stubs/GameServer, started as a process), and bob as a plain test client on the same server.
[Collection("engine")]
public class SocialTests : IDisposable
{
    readonly Process server;
    readonly int tcpPort, httpPort;
    readonly string gameData, saveDir;
    Peer bob;
    readonly StringBuilder log = new StringBuilder();   // the server's own log lines (who was sent what)

    public SocialTests()
    {
        gameData = TestRepo.NewInstall("social");
        saveDir = Path.Combine(gameData, "save");
        server = TestRepo.StartServer(gameData, "--alive-seconds 600 --channels 1 --new-items 800001:5 --account alice:a1 --account bob:b2 --mentors bob:alice --families 6:Stars:alice:bob"
            + " --notice-seconds 2 --gm-notices \"Maintenance at midnight|Double exp tonight\" --announcements \"New season|The rift is open\"", log, out tcpPort, out httpPort);
        Host.Reset();
        Host.SceneDir = Path.Combine(TestRepo.Root, "src", "Scenes");
        Singleton<AssetManager<GameObject>>.instance.UnloadAll();   // prefabs kept from an earlier test died with its engine
        for (int i = 0; bob == null; i++)
            try { bob = new Peer(tcpPort); }
            catch (SocketException) { if (i == 100) throw; Thread.Sleep(50); }
        bob.Send(602, "bob", "b2", 0, 0);
        bob.WaitFor(603);
    }

    public void Dispose()
    {
        bob.Dispose();
        Singleton<ClientSocket>.instance.Close();
        Singleton<ClientSocket>.instance.still = false;   // a room entered holds the replies until its screen is up
        ModelLocator.getInstance.CurState = State.StateNone;   // as at the program's start, for the next test
        WebRequest.DefaultWebProxy = null;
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
                else if (f is byte) w.Write((byte)f);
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

    static void Copy(string from, string to)
    {
        foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string t = Path.Combine(to, f.Substring(from.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(t));
            File.Copy(f, t, true);
        }
    }

    // Logs the game client in as alice and loads the hub (or the screen at); frames run until the login reply has been
    // handled.
    void EnterHub(State at = State.StateCommunityHall)
    {
        UserMgr.getInstance.ReadPatch();
        ClientSocket client = Singleton<ClientSocket>.instance;
        client.ConnectAsync("127.0.0.1", tcpPort);
        for (int i = 0; i < 300 && !client.IsConnected(); i++) Thread.Sleep(10);
        client.SendMessage(600, 2, "alice", "a1", 0, 0);
        UserMgr.getInstance.UserName = "alice";
        ModelLocator.getInstance.CurState = at;
        var net = new GameObject("NetControl");   // kept across scenes, as StateUpdate's NetControl is
        net.AddComponent<Msg>();
        UnityEngine.Object.DontDestroyOnLoad(net);
        UnityEngine.Object.DontDestroyOnLoad(new GameObject("AssetUpdate").AddComponent<AssetUpdate>().gameObject);
        // What the start did: the update unpacked the server's asset zip, the login screen loaded the word filter.
        string zip = Path.Combine(gameData, "assets.zip");
        new WebClient { Proxy = null }.DownloadFile("http://127.0.0.1:" + httpPort + "/assets_301.zip", zip);
        new ICSharpCode.SharpZipLib.Zip.FastZip().ExtractZip(zip, Singleton<Config>.instance.assetRoot, null);
        // The APK's bundles (the toast's prefab) also in the asset root: Config keeps the folders of the first start in
        // this process, whose install another test may have removed.
        Copy(Path.Combine(TestRepo.Root, "src", "Data", "StreamingAssets", "ttxw"), Singleton<Config>.instance.assetRoot);
        UserMgr.getInstance.SensitiveFilterInit(Msg.instance);
        // The loading screen's tips (Tips.txt), which the preload shows on the way to another screen.
        new GameObject("TipsText").AddComponent<TipsText>().importCSVStreamReader(File.ReadAllText(Path.Combine(TestRepo.Root, "src", "Data", "Tips.txt")));
        Application.LoadLevel(at.ToString());
        Run(1);
    }

    static void Run(double seconds)
    {
        for (int i = 0; i < seconds * 30; i++) { Thread.Sleep(10); Host.Frame(1 / 30f); }
    }

    // A text as the player reads it (the key itself while no language table is loaded).
    static string L(LanguageKey key) { return UserMgr.getInstance.languageReader[key]; }

    static string Toast()
    {
        return string.Join("|", UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>()
            .Where(l => l.gameObject.activeInHierarchy && l.name == "Label" && l.transform.parent != null && l.transform.parent.GetComponent<PanelReward>() != null)
            .Select(l => l.text).ToArray());
    }

    // Finds active and inactive objects below the hub's centre anchor.
    static GameObject Find(string path)
    {
        GameObject anchor = GameObject.Find("UI Root (2D)/Camera/Anchor - Center");
        Transform t = anchor == null ? null : anchor.transform.Find(path);
        return t == null ? null : t.gameObject;
    }

    // From the program's start (StateUpdate): update, log in as alice (password a1), reach the hub.
    void LogIn()
    {
        TestRepo.FreshClient();
        Application.LoadLevel("StateUpdate");
        Assert.True(TestRepo.Until(() => Application.loadedLevelName == "StateLogin" && GameObject.Find(Login) != null, 20));
        TestRepo.Until(() => false, 0.5);
        UICamera.Tap(GameObject.Find(Login));
        TestRepo.Until(() => false, 0.3);
        GameObject.Find(Change + "UserNameLogin").GetComponent<UIInput>().text = "alice";
        GameObject.Find(Change + "PasswordLogin").GetComponent<UIInput>().text = "a1";
        UICamera.Tap(GameObject.Find(Change + "BtnOK"));
        Assert.True(TestRepo.Until(() => Application.loadedLevelName == "StateCommunityHall", 20));
        // PictureChatManager keeps the file server of the first server this process met: this test's, as in one run.
        typeof(PictureChatManager).GetMethod("initUrl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(Singleton<PictureChatManager>.instance, null);
        TestRepo.Until(() => false, 0.5);
    }

    const string Login = "UI Root (2D)/Camera/Anchor/PanelBase/BtnLogin";
    const string Change = "UI Root (2D)/Camera/Anchor/PanelChange/";

    // From the hub as the lobby does it: alice creates room 1 and enters it (the room screen through Preload); bob
    // (the peer) then takes the second seat, unless he stays out.
    StateRoom EnterRoom(bool bobToo = true)
    {
        LogIn();
        ClientSocket client = Singleton<ClientSocket>.instance;
        client.SendMessage(700, 4, "Alice's room", string.Empty, 0);
        TestRepo.Until(() => false, 0.3);
        client.SendMessage(1000, 0, (byte)1);
        client.still = true;
        ModelLocator.getInstance.MyCreateRoom = true;
        Preload.PreloadScene(State.StateRoom);
        StateRoom room = null;
        Assert.True(TestRepo.Until(() => TestRepo.At("StateRoom")
            && (room = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/StateRoom").GetComponent<StateRoom>()) != null && room.RoomName.text != "", 15));
        if (bobToo)
        {
            bob.Send(1000, (byte)1);
            bob.WaitFor(1001);
        }
        TestRepo.Until(() => false, 1);
        return room;
    }

    static void Tap(string path) { UICamera.Tap(Find(path)); Run(0.2); }

    // The nick a player list's row shows, or null without that row.
    static string Row(GameObject grid, int i)
    {
        Transform nick = grid.transform.Find("EventPlayerNewInfo : " + i + "/NickName");
        return nick == null ? null : nick.GetComponent<UILabel>().text;
    }

    // From the start: each tab of the hub's player list asks for its list and shows a row a player: bob online
    // (712), nearby (788), recommended (5044) and as a friend request (5022, with the red dot); no friend yet (721).
    [Fact]
    public void PlayerListTabsShowEachList()
    {
        bob.Send(723, "alice");
        bob.WaitFor(724);
        LogIn();
        GameObject grid = Find("PanelPlayerList/Grid");
        foreach (string tab in new[] { "ButtonAll", "ButtonAround", "ButtonRecommend", "ButtonFriendAdd" })
        {
            Tap("PanelPlayerList/" + tab);
            Assert.True(TestRepo.Until(() => Row(grid, 1) == null && Row(grid, 0) == "bob", 5), tab);
        }
        Assert.True(Find("PanelPlayerList/SpriteApply").activeSelf);
        Tap("PanelPlayerList/ButtonFriend");
        Assert.True(TestRepo.Until(() => Row(grid, 0) == null, 5));
        Assert.Contains("(alice) <- 721", ServerLog());
    }

    // From the start: a tap on bob's row in the hub's list opens the profile dialog with his details (710).
    [Fact]
    public void PlayerListRowOpensTheProfile()
    {
        LogIn();
        Tap("PanelPlayerList/ButtonAll");
        Assert.True(TestRepo.Until(() => Row(Find("PanelPlayerList/Grid"), 0) == "bob", 5));
        Tap("PanelPlayerList/Grid/EventPlayerNewInfo : 0/Button");
        Assert.True(TestRepo.Until(() => Find("PanelPlayerInfo/LabelLevel").GetComponent<UILabel>().text == "Lv.1", 5));
        Assert.Equal("bob", Find("PanelPlayerInfo/LabelNick").GetComponent<UILabel>().text);
        Assert.Equal("0", Find("PanelPlayerInfo/LabelCharm").GetComponent<UILabel>().text);
    }

    // From the start: alice adds bob, who proposed, as a friend from his proposal mail in the room's
    // newer mailbox (723: KEY_286 bob KEY_287) and refuses him with its refuse button (3004, agree 0); bob, the
    // proposer, finds the refusal in his mail. His flowers' mail, read there next, shows the attachment's count
    // and name, its own text and its flowers button.
    [Fact]
    public void ProposalIsRefusedAndTheProposerIsTold()
    {
        bob.Send(3000, "alice");
        bob.WaitFor(3001);
        bob.Send(784, "alice", 800001, 3);
        bob.WaitFor(785);
        EnterRoom(false);
        Tap("StateRoom/ButtonNewMail");
        Assert.True(TestRepo.Until(() => Find("PlayerList/PanelNewMail/ButtonRefuse").activeSelf, 5));
        Tap("PlayerList/PanelNewMail/ButtonMarryFriend");
        Assert.True(TestRepo.Until(() => Toast().Contains(L(LanguageKey.LANGUUAGE_KEY_286) + "bob" + L(LanguageKey.LANGUUAGE_KEY_287)), 5));
        Tap("PlayerList/PanelNewMail/ButtonRefuse");
        Run(0.5);
        bob.Send(1800);
        Assert.Contains("alice-Refused", Text(bob.WaitFor(1801)));
        Tap("PlayerList/PanelNewMail/MailTitle/ItemMail : 1/Button");
        Assert.True(TestRepo.Until(() => Find("PlayerList/PanelNewMail/LabelTimes").GetComponent<UILabel>().text + Find("PlayerList/PanelNewMail/LabelAvatarName").GetComponent<UILabel>().text == "X3Rose", 5));
        Assert.Equal("bob sent you 3 flowers.", Find("PlayerList/PanelNewMail/Mode1/MailContext1").GetComponent<UILabel>().text);   // its own text and button
        Assert.True(Find("PlayerList/PanelNewMail/ButtonFlower").activeSelf);
    }

    // From the start: the master's invite button opens the list of players online (712); a tap on bob's row
    // invites him (782), the answer shows (783: KEY_243) and bob finds the invitation in his mail. In the room:
    // the friends button opens that list again to look players up (bob's row: his profile, which the mailbox's close
    // button closes), the flowers button on the friends alone (721).
    [Fact]
    public void InvitationFromTheRoomList()
    {
        EnterRoom(false);
        Tap("StateRoom/ButtonInvite");
        GameObject grid = Find("PlayerList/PanelPlayerList/Players");
        Assert.True(TestRepo.Until(() => Row(grid, 0) == "bob", 5));
        Tap("PlayerList/PanelPlayerList/Players/EventPlayerNewInfo : 0/NickName");
        Assert.True(TestRepo.Until(() => Toast().Contains(L(LanguageKey.LANGUUAGE_KEY_243)), 5));
        bob.Send(1800);
        Assert.Contains("Room invitation", Text(bob.WaitFor(1801)));

        Tap("StateRoom/ButtonFriends");   // the same list to look players up: bob's row opens his profile (700/9)
        Assert.True(TestRepo.Until(() => Find("PlayerList/PanelPlayerList").activeSelf && Row(grid, 0) == "bob", 5));
        Assert.True(Find("PlayerList/PanelPlayerList/CheckFamily").activeSelf);
        Tap("PlayerList/PanelPlayerList/Players/EventPlayerNewInfo : 0/NickName");
        Assert.True(TestRepo.Until(() => Find("PanelInfo").activeSelf && Find("PanelInfo/LabelLevel").GetComponent<UILabel>().text == "Lv.1", 5));
        Assert.Equal("bob", Find("PanelInfo/LabelNick").GetComponent<UILabel>().text);
        Assert.False(Find("PlayerList/PanelPlayerList").activeSelf);
        Tap("StateRoom/ButtonNewMail");   // with the mailbox open, the profile's close button closes it
        Tap("PanelInfo/ButtonClose");
        Assert.False(Find("PanelInfo").activeSelf);
        Tap("StateRoom/ButtonSendList");   // the flowers' list: friends alone (721)
        Assert.True(Find("PlayerList/PanelPlayerList").activeSelf);
        Assert.False(Find("PlayerList/PanelPlayerList/CheckFamily").activeSelf);
        Tap("PlayerList/PanelPlayerList/CheckFriend");
        Assert.True(TestRepo.Until(() => ServerLog().Contains("(alice) <- 721"), 5));
    }

    // In the room: bob's friend request is accepted with the avatar popup's add button (723: KEY_286 bob's seat
    // name KEY_287); as a friend he then has the delete button, which removes him (725: KEY_295 ... KEY_296). The
    // popup is opened as the avatar's tap does.
    [Fact]
    public void FriendRequestAcceptedAndFriendDeleted()
    {
        bob.Send(723, "alice");
        bob.WaitFor(724);
        StateRoom room = EnterRoom();
        var seat = new GameObject("Player2");
        var avatar = new GameObject("1_10002");
        avatar.transform.parent = seat.transform;
        room.SendMessage("OpenUserInfoDialog", avatar);
        Assert.True(TestRepo.Until(() => Find("StateRoom/Interactive1/ButtonAddFriend").activeInHierarchy, 5));
        Tap("StateRoom/Interactive1/ButtonAddFriend");
        Assert.True(TestRepo.Until(() => Toast().Contains(L(LanguageKey.LANGUUAGE_KEY_286) + "1_10002" + L(LanguageKey.LANGUUAGE_KEY_287)), 5));
        bob.Send(5022);
        Assert.Equal(0, BitConverter.ToInt32(bob.WaitFor(5023), 4));   // nor does he wait on her any more
        room.SendMessage("OpenUserInfoDialog", avatar);
        Assert.True(TestRepo.Until(() => Find("StateRoom/Interactive1/ButtonDelFriend").activeInHierarchy, 5));
        Tap("StateRoom/Interactive1/ButtonDelFriend");
        Assert.True(TestRepo.Until(() => Toast().Contains(L(LanguageKey.LANGUUAGE_KEY_295) + "1_10002" + L(LanguageKey.LANGUUAGE_KEY_296)), 5));
    }

    // In the room: with the small-horn switch ticked, the loudspeaker line goes out as the small horn (735)
    // and scrolls for the room (736: KEY_330 alice: text); a line longer than the box's limit is refused (CYCLE_TEXT_TIP1).
    // Bob's big horn queues behind it: with her loudspeaker dialog closed (CloseLabaDlg) the bar goes on, shows his line
    // once hers has passed (its tween's end resets the bar) and hides after it; her loudspeaker button opens the dialog.
    // Three flowers chosen with the send panel's + button go out as three (784 count 3; 3 x 10 charm).
    [Fact]
    public void SmallHornAndThreeFlowers()
    {
        EnterRoom();
        Tap("CycleText/CheckSmallLaba");
        UIInput laba = Find("CycleText/InputLaba").GetComponent<UIInput>();
        laba.text = new string('x', laba.maxChars + 1);
        Tap("CycleText/ButtonSendLaba");
        Assert.Contains(L(LanguageKey.CYCLE_TEXT_TIP1), Toast());
        laba.text = "psst";
        Tap("CycleText/ButtonSendLaba");
        UILabel line = Find("Broadcast/DalabaText").GetComponent<UILabel>();
        Assert.True(TestRepo.Until(() => line.text == L(LanguageKey.LANGUUAGE_KEY_330) + "alice：psst", 30));
        bob.Send(737, "hi all");
        Tap("CycleText/ButtonClose");
        Assert.False(Find("CycleText").activeSelf);
        Assert.True(TestRepo.Until(() => line.text == "bob：hi all", 30));
        Assert.True(TestRepo.Until(() => !Find("Broadcast/Banner").activeSelf && line.text == "", 30));
        Tap("ButtonLaba");
        Assert.True(Find("CycleText").activeSelf);

        Tap("StateRoom/ButtonSearch");
        Assert.True(TestRepo.Until(() => Find("PanelSearch/Grid/ItemSearch : 0/Button") != null, 5));
        Tap("PanelSearch/Grid/ItemSearch : 0/Button");
        Tap("PanelInfo/ButtonFlower");
        Assert.True(TestRepo.Until(() => Find("PlayerList/PanelSeed/Grid/ItemSeed : 0/Button") != null, 5));
        Tap("PlayerList/PanelSeed/Grid/ItemSeed : 0/Button");
        Tap("PanelSend/ButtonAdd");
        Tap("PanelSend/ButtonAdd");
        Tap("PanelSend/ButtonOK");
        Assert.True(TestRepo.Until(() => Toast().Contains(L(LanguageKey.PLAYER_LIST_XG_SEND_FLOWER_ACK_TIP2) + "30"), 5));
        Assert.Contains("(alice) <- 784", ServerLog());
    }

    // From the start: the chat button opens the room's chat panel; a face appends "/12" to its text box; the line
    // sent comes back as 1008 into the panel and over alice's seat, and reaches bob.
    [Fact]
    public void ChatPanelEmoticonAndBubble()
    {
        EnterRoom();
        Tap("StateRoom/ButtonChat");
        Assert.True(Find("PanelChat").activeInHierarchy);
        Tap("PanelChat/Expression/ButtonExpression");
        Find("PanelChat/Input").GetComponent<UIInput>().text = "hi";
        Tap("PanelChat/Expression/PanelExpression/Express/Normal/12");
        Assert.Equal("hi/12", Find("PanelChat/Input").GetComponent<UIInput>().text);
        Tap("PanelChat/ButtonSend");
        Assert.EndsWith("\0\0hi/12\0", Text(bob.WaitFor(1008)));
        Run(1);
        Assert.Contains("<img src=\"12\"/>", Find("PanelChat/ChatCurrent").GetComponent<NGUIHTML>().html);
        Assert.Equal("hi/12", Find("StateRoom/BubbleChat0/LabelChat").GetComponent<UILabel>().text);
    }

    // A room chat line typed by alice in the hub reaches bob (1007 relayed as 1008 nick, relax, text); once bob
    // sits in a room his lines reach its members only.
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

        // Seated in a room, bob's line reaches the room only, not alice in the hub.
        bob.Send(704, "bob's room", (byte)0);
        bob.WaitFor(705);
        bob.Send(1007, "only us");
        Assert.Equal("1_10002\0\0only us\0", Text(bob.WaitFor(1008)));   // in a room, by his seat's name
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(ServerLog(), @"\(alice\) -> 1008").Cast<object>());
    }

    // The filter: the big horn goes through UserMgr.filterProcess, every player hears it, the sender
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
        Assert.Contains("*******", heard);
        Run(1);
        Assert.Contains(L(LanguageKey.CYCLE_TEXT_TIP3), Toast());
        Assert.Equal("0", Find("CycleText/BigLabaCount").GetComponent<UILabel>().text);   // her big loudspeakers: none

        Find("CycleText/InputLaba").GetComponent<UIInput>().text = "";
        UICamera.Tap(Find("CycleText/ButtonSendLaba"));
        Run(0.5);
        Assert.Contains(L(LanguageKey.CYCLE_TEXT_TIP2), Toast());
    }

    // The operator's notices and the big horn in the lobby: its own bar shows the first GM notice the server sends
    // after the login (716) and bob's two big-horn lines (738) one after the other, and the loudspeaker bar hides after
    // the second. Back in the hub, what is still queued scrolls on there: the second GM notice (in the lobby or here) and
    // the two announcements (822) in turn; each text's tween ends in its reset, which lets the next one scroll, and the
    // bars hide after the last.
    [Fact]
    public void GmNoticesAndAnnouncementsScrollInTurn()
    {
        EnterHub(State.StateLobby);
        bob.Send(737, "one");
        bob.Send(737, "two");
        Transform bar = GameObject.Find("UI Root (2D)/Camera/Anchor/Broadcast").transform;
        UILabel horn = bar.Find("DalabaText").GetComponent<UILabel>();
        var gmShown = new HashSet<string>();   // the GM notices shown so far, on the lobby's bar or on the hub's
        Func<bool> gm = () =>
        {
            foreach (UILabel l in UnityEngine.Object.FindObjectsOfType(typeof(UILabel))) if (l.name == "GMText") gmShown.Add(l.text);
            return true;
        };
        Assert.True(TestRepo.Until(() => bar.Find("GMText").GetComponent<UILabel>().text == "Maintenance at midnight", 60));
        foreach (string text in new[] { "bob：one", "bob：two" })
            Assert.True(TestRepo.Until(() => gm() && horn.text == text && bar.Find("Banner").gameObject.activeSelf, 60), text);
        Assert.True(TestRepo.Until(() => gm() && !bar.Find("Banner").gameObject.activeSelf && horn.text == "", 60));
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/ButtonBack"));
        Assert.True(TestRepo.Until(() => gm() && Application.loadedLevelName == "StateCommunityHall" && Find("Broadcast/AnnouncementText") != null, 15));
        UILabel news = Find("Broadcast/AnnouncementText").GetComponent<UILabel>();
        foreach (string text in new[] { "New season", "The rift is open" })
            Assert.True(TestRepo.Until(() => gm() && news.text == text && Find("Broadcast/Announcement").activeSelf, 60), text);
        Assert.True(TestRepo.Until(() => gm() && !Find("Broadcast/GMLabel").activeSelf && !Find("Broadcast/Announcement").activeSelf && news.text == "", 60));
        Assert.Contains("Double exp tonight", gmShown);   // the second GM notice after the first's reset
    }

    // Alice writes bob a mail from MailDlg; bob adds alice as a friend and sends her flowers, which
    // arrive as a gift mail; alice reads it and takes the attachment (KEY_371), a second take is refused. His friend
    // request, read and closed, is left unanswered.
    [Fact]
    public void MailFriendAndFlowersRoundTrip()
    {
        EnterHub();
        Find("PanelMailCreate/InputTo").GetComponent<UIInput>().text = "bob";
        Find("PanelMailCreate/InputTitle").GetComponent<UIInput>().text = "Hi";
        Find("PanelMailCreate/InputBody").GetComponent<UIInput>().text = "see you";
        UICamera.Tap(Find("PanelMailCreate/ButtonSend"));
        Run(1);
        bob.Send(1800);
        Assert.Contains("Hi", Text(bob.WaitFor(1801)));

        bob.Send(723, "alice");
        Assert.Equal("alice\0" + "\0\0\0\0", Text(bob.WaitFor(724)));
        bob.Send(784, "alice", 800001, 3);
        Assert.EndsWith("\0\0\0\0", Text(bob.WaitFor(785)));

        UICamera.Tap(Find("ButtonMail"));   // the list: one row a mail (1 bob's friend request, 2 the flowers)
        Run(1);
        Assert.Equal("Flowers", Find("PanelMailList/GridMailSel/Grid/EventMail_1/LabelTitle").GetComponent<UILabel>().text);
        UICamera.Tap(Find("PanelMailList/GridMailSel/Grid/EventMail_1/ButtonRead"));   // reading it and OK take it
        Run(1);
        UICamera.Tap(Find("PanelMailRead/ButtonOK"));
        Run(1);
        Assert.Contains(L(LanguageKey.LANGUUAGE_KEY_371), Toast());
        Find("PanelMail").SendMessage("GetMailAttack", 2);
        Run(1);
        Assert.Contains(L(LanguageKey.LANGUUAGE_KEY_376), Toast());
        UICamera.Tap(Find("PanelMailList/GridMailSel/Grid/EventMail_0/ButtonRead"));   // the friend request, closed unanswered
        Run(1);
        UICamera.Tap(Find("PanelMailRead/ButtonClose"));
        Run(1);
        Assert.False(Find("PanelMailRead").activeSelf);
        Assert.DoesNotContain("(alice) <- 723", ServerLog());
    }

    // Alice replies to bob's first mail (to and title filled in), writes him a second mail in the same visit,
    // deletes one mail after the notice's OK (its row goes) and then all the others (the list is emptied).
    [Fact]
    public void MailIsRepliedWrittenAgainDeletedAndAllDeleted()
    {
        bob.Send(1804, "alice", "One", "first");
        bob.WaitFor(1805);
        bob.Send(1804, "alice", "Two", "second");
        bob.WaitFor(1805);
        EnterHub();
        string row = "PanelMailList/GridMailSel/Grid/EventMail_";
        UICamera.Tap(Find("ButtonMail"));
        Run(1);
        UICamera.Tap(Find(row + "0/ButtonReply"));
        Assert.Equal("bob", Find("PanelMailCreate/InputTo").GetComponent<UIInput>().text);
        Assert.Equal(L(LanguageKey.MAIL_DLG_RETRUN_MAIL_CONTENT_TIP) + "One", Find("PanelMailCreate/InputTitle").GetComponent<UIInput>().text);
        UICamera.Tap(Find("PanelMailCreate/ButtonSend"));
        Run(1);
        UICamera.Tap(Find("ButtonMail"));
        Run(1);
        UICamera.Tap(Find("PanelMailList/ButtonWrite"));
        Find("PanelMailCreate/InputTo").GetComponent<UIInput>().text = "bob";
        Find("PanelMailCreate/InputTitle").GetComponent<UIInput>().text = "Again";
        UICamera.Tap(Find("PanelMailCreate/ButtonSend"));
        Run(1);
        bob.Send(1800);
        string list = Text(bob.WaitFor(1801));
        Assert.Contains(L(LanguageKey.MAIL_DLG_RETRUN_MAIL_CONTENT_TIP) + "One", list);
        Assert.Contains("Again", list);

        UICamera.Tap(Find("ButtonMail"));
        Run(1);
        UICamera.Tap(Find(row + "0/ButtonDelete"));
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelNotice/ButtonOK"));
        Run(1);
        Assert.Null(Find(row + "0"));
        Assert.NotNull(Find(row + "1"));
        UICamera.Tap(Find("PanelMailList/ButtonDelAll"));
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelNotice/ButtonOK"));
        Run(1);
        Assert.Contains(L(LanguageKey.MAIL_DLG_ML_MAILDELETEALL_ACK_TIP), Toast());
        Assert.Null(Find(row + "1"));
        Singleton<ClientSocket>.instance.SendMessage(1800, 0);
        Until(() => ServerLog().Contains("(alice) -> 1801 (5 bytes)"));
        Assert.Contains("(alice) -> 1801 (5 bytes)", ServerLog());   // no mail left
    }

    // The answers to adding a friend (PlayerList, in the lobby and the room only): added (KEY_286 bob KEY_287),
    // already a friend (KEY_289), no such player (KEY_288).
    [Fact]
    public void FriendAddAnswers()
    {
        EnterHub();
        ModelLocator.getInstance.CurState = State.StateLobby;
        Singleton<ClientSocket>.instance.SendMessage(700, 23, "bob");
        Run(1);
        Assert.Contains(L(LanguageKey.LANGUUAGE_KEY_286) + "bob" + L(LanguageKey.LANGUUAGE_KEY_287), Toast());
        Singleton<ClientSocket>.instance.SendMessage(700, 23, "bob");
        Run(1);
        Assert.Contains(L(LanguageKey.LANGUUAGE_KEY_289), Toast());
        Singleton<ClientSocket>.instance.SendMessage(700, 23, "nobody");
        Run(1);
        Assert.Contains(L(LanguageKey.LANGUUAGE_KEY_288), Toast());
    }

    // The hub's mentor button opens the panel with alice's master (bob, from the server's state); leaving him
    // clears the name (KEY_380), and with no master left the server refuses (KEY_381).
    [Fact]
    public void MentorPanelShowsAndLeavesTheMaster()
    {
        EnterHub();
        UICamera.Tap(Find("ButtonPartner"));
        Run(1);
        Assert.True(Find("PanelPartner").activeSelf);
        Assert.Equal("bob", Find("PanelPartner/bringNick").GetComponent<UILabel>().text);
        Assert.Equal("0", Find("PanelPartner/CanBringTimes").GetComponent<UILabel>().text);
        UICamera.Tap(Find("PanelPartner/ButtonStop"));
        Run(1);
        Assert.Contains(L(LanguageKey.LANGUUAGE_KEY_380), Toast());
        Assert.Equal("", Find("PanelPartner/bringNick").GetComponent<UILabel>().text);
        UICamera.Tap(Find("PanelPartner/ButtonStop"));
        Run(1);
        Assert.Contains(L(LanguageKey.LANGUUAGE_KEY_381), Toast());
    }

    // Bob proposes (3001: result and nick); alice accepts his proposal mail in the hub (MailDlg reads the couple
    // from the title: TIP1, couple state 1); accepting again is refused (TIP3). In a room her newer mailbox shows the
    // marriage mail, whose divorce button ends it (3002, WEDDING_DIVORCE_NOTICE).
    [Fact]
    public void ProposalIsAcceptedAndTheMarriageMailDivorces()
    {
        bob.Send(3000, "alice");
        Assert.Equal("\0\0\0\0alice\0", Text(bob.WaitFor(3001)));
        LogIn();   // from the program's start (the room needs what the start loads)
        Run(1);
        UICamera.Tap(Find("ButtonMail"));
        Run(1);
        UICamera.Tap(Find("PanelMailList/GridMailSel/Grid/EventMail_0/ButtonRead"));
        Run(1);
        UICamera.Tap(Find("PanelMailRead/ButtonOK"));
        Run(1);
        Assert.Contains(L(LanguageKey.MAIL_DLG_MG_MRGACP_ACK_TIP1), Toast());
        Assert.Equal(1, UserMgr.getInstance.byCoupleState);
        Assert.Equal("bob", UserMgr.getInstance.strCoupleNick);
        Singleton<ClientSocket>.instance.SendMessage(3000, 4, "bob", (byte)0, (byte)1);
        Run(1);
        Assert.Contains(L(LanguageKey.MAIL_DLG_MG_MRGACP_ACK_TIP3), Toast());

        ClientSocket client = Singleton<ClientSocket>.instance;
        client.SendMessage(700, 4, "Alice's room", string.Empty, 0);
        Run(0.3);
        client.SendMessage(1000, 0, (byte)1);
        client.still = true;
        Preload.PreloadScene(State.StateRoom);
        TestRepo.Until(() => Application.loadedLevelName == "StateRoom" && Find("StateRoom/ButtonNewMail") != null, 15);
        UICamera.Tap(Find("StateRoom/ButtonNewMail"));
        Until(() => Find("PlayerList/PanelNewMail/MailTitle/ItemMail : 1") != null);
        UICamera.Tap(Find("PlayerList/PanelNewMail/MailTitle/ItemMail : 1/Button"));   // mail 2: the marriage mail
        Until(() => Find("PlayerList/PanelNewMail/ButtonDivorce").activeSelf);
        UICamera.Tap(Find("PlayerList/PanelNewMail/ButtonDivorce"));
        Until(() => Toast().Contains(L(LanguageKey.WEDDING_DIVORCE_NOTICE)));
        Assert.Contains(L(LanguageKey.WEDDING_DIVORCE_NOTICE), Toast());
        Assert.Equal(0, UserMgr.getInstance.byCoupleState);
    }

    // The player list's family tab asks for alice's family (6): both members are listed from the server's
    // families; inviting a player who is in a family already is refused (5509 res 2).
    [Fact]
    public void FamilyTabListsTheMembers()
    {
        EnterHub();
        UICamera.Tap(Find("PanelPlayerList/CheckFamily"));
        Until(() => ServerLog().Contains("(alice) -> 5513"));
        Run(0.5);
        Assert.Equal(new[] { "alice", "bob" }, PlayerInformationManagerNew.instance[PlayerInformationManagerNew.PlayerType.Family].ToArray());
        bob.Send(5508, "alice");
        Assert.Equal(2, BitConverter.ToInt32(bob.WaitFor(5509), 0));
    }

    // The avatar picture is uploaded to the file server, the client re-downloads it into its icon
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

    // Bob reads alice's profile (709 -> 710 in StateRoom's layout): result 0 and her nick.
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

    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++) Run(0.05);
    }

    string ServerLog() { lock (log) return log.ToString(); }

    // A voice signature recorded for 3.4 s counts 3 s; uploaded as a voice it is fetched back into slot 0 and its
    // length goes to the server (5048), which accepts it (5049: result 0 and the seconds).
    [Fact]
    public void VoiceSignatureIsMeasuredUploadedAndReported()
    {
        EnterHub();
        SocialInfoManager social = Singleton<SocialInfoManager>.instance;
        social.RecordStart(10);
        Run(3.4);
        byte[] sign = social.RecordEnd();
        Assert.Equal(3, social.VoiceSignLength);
        social.TargetUserID = "10001";   // my own profile: the download reads SocialDir/<TargetUserID>/Voice
        social.Upload_Request(sign, "SocialDir/10001/Voice", "voice.txt", null, true);
        Until(() => ServerLog().Contains("(alice) -> 5049"));
        Assert.Contains("(alice) -> 5049 (8 bytes)", ServerLog());
        Until(() => social.GetRecordAudioState(0) != SocialInfoManager.RecordState.InProgress);
        Assert.Equal(SocialInfoManager.RecordState.Success, social.GetRecordAudioState(0));
    }

    // Families (no family screen in the code, so the parser alone): a family list in rank order 2, 1 is kept by rank.
    [Fact]
    public void FamilyListIsOrderedByRank()
    {
        var m = new Message(5500, 15).Push(100).Push(2).Push((byte)0)
            .Push(7).Push(2).Push("Second").Push(0).Push("bob").Push(0).Push(3).Push(30).Push((byte)0).Push((byte)1)
            .Push(9).Push(1).Push("First").Push(0).Push("alice").Push(0).Push(5).Push(30).Push((byte)0).Push((byte)1).PushEnd(false);
        FamilyInformationManager families = Singleton<FamilyInformationManager>.instance;
        families._rankFamilies.Clear();
        families._rankFamiliesTemp.Clear();
        families.FAMILY_GET_FAMILY_LIST_ACK(m);
        Assert.Equal(new[] { 9, 7 }, families._rankFamilies.ToArray());
        Assert.Equal(100, families.FamilyCost);
    }

    // A room line and flowers sent are kept (SQLite, through ChatHallManager) as they arrive; on the next visit
    // the room's chat panel shows them again when it opens.
    [Fact]
    public void RoomChatHistoryIsKeptForTheNextVisit()
    {
        string line = "kept " + Guid.NewGuid().ToString("N").Substring(0, 6);
        EnterRoom();
        Tap("StateRoom/ButtonChat");
        Find("PanelChat/Input").GetComponent<UIInput>().text = line;
        Tap("PanelChat/ButtonSend");
        Singleton<ClientSocket>.instance.SendMessage(700, 84, "bob", 800001, 2);
        Until(() => ServerLog().Contains("(alice) -> 785"));
        Run(0.5);
        Assert.Equal(1, Chats(line));

        EnterRoom(false);   // the next visit: a new room screen
        Tap("StateRoom/ButtonChat");
        Assert.Equal(1, Chats(line));
        Assert.True(Chats("-> bob:2 x ") > 0);
    }

    static int Chats(string text)
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>()
            .Count(l => l.gameObject.activeInHierarchy && l.name == "HtmlText" && l.text.Contains(text));
    }

    // Chat history kept in SQLite (ChatHallManager over SqliteManager, the given SQL): two unread lines from one player
    // make one conversation with 2 unread, a quote in the text is kept as typed, and reading it clears the count.
    [Fact]
    public void PrivateChatHistoryCountsUnreadLines()
    {
        ChatHallManager hall = Singleton<ChatHallManager>.instance;
        hall.InitChatInfo();
        int who = new System.Random().Next(20000, 30000);   // the history reads user indexes as Int16 (a later room chat reads them all)
        hall.AddPrivateInfo(who, "bob", 0, 0, "hi 'alice'", DateTime.Now.AddSeconds(-1), false);
        hall.AddPrivateInfo(who, "bob", 0, 0, "there?", DateTime.Now, false);
        ChatHallManager.ChatSimple chat = hall.GetChatSimpleList().Single(c => c.chatData.userIndex == who);
        Assert.Equal(2, chat.count);
        Assert.Equal("there?", chat.chatData.sayText);
        Assert.Contains(SqliteManager.instance.GetAllChatData(who), d => d.sayText == "hi 'alice'");
        hall.SetIsRead(who);
        Assert.Equal(0, hall.GetChatSimpleList().Single(c => c.chatData.userIndex == who).count);
    }

    // A flower from a player whose user index is past 16 bits is kept and read back (senders, their flowers, users).
    [Fact]
    public void FlowerHistoryReadsLargeUserIndexes()
    {
        int who = new System.Random().Next(40000, 50000);
        SqliteManager.instance.InsertFlowerInfo(who, "bob", 0, 0, 300001, 1, DateTime.Now, false);
        Assert.Contains(who, SqliteManager.instance.GetUserIndexByFT());
        Assert.Equal(who, SqliteManager.instance.GetAllSendList(who)[0].userIndex);
        Assert.True(SqliteManager.instance.GetAllUserInfo().ContainsKey(who));
    }

    // The newer mailbox (opened in the hub) lists bob's two mails, counts them 2 unread and 0 read, and asks for
    // the first one (1802) and the counters (1812).
    [Fact]
    public void NewMailboxListsAndCountsMails()
    {
        bob.Send(1804, "alice", "One", "first");
        bob.WaitFor(1805);
        bob.Send(1804, "alice", "Two", "second");
        bob.WaitFor(1805);
        EnterHub();
        GameObject box = Find("PlayerList/PanelNewMail");
        box.SetActive(true);
        Run(1);
        NewMailDlg mailbox = box.GetComponent<NewMailDlg>();
        Assert.Equal(new[] { "One", "Two" }, mailbox.MailTitle.stringContents.ToArray());
        Assert.Equal("2", mailbox.NotRead.text);
        Assert.Equal("0", mailbox.HasRead.text);
        Assert.Contains("(alice) <- 1802", ServerLog());
        Assert.Contains("(alice) <- 1812", ServerLog());
    }
    // Inviting myself is refused on the spot (LANGUUAGE_KEY_302); inviting bob, online in the list, sends 782
    // (his nick), which the server answers (783, the outcome type).
    [Fact]
    public void RoomInvitationChecksTheInvitee()
    {
        EnterHub();
        Singleton<ClientSocket>.instance.SendMessage(700, 12);   // PLayerListDlg's online list (713) marks bob online
        Run(1);
        UserMgr.getInstance.isInvite = true;
        GameObject list = Find("PlayerList");
        list.SendMessage("OpenUserInfoDlg", "alice");
        Run(0.5);
        Assert.Contains(L(LanguageKey.LANGUUAGE_KEY_302), Toast());
        UserMgr.getInstance.isInvite = true;   // closing the list ended the invitation; the master invites again
        ModelLocator.getInstance.SetByState(2, 1);   // the room guide done, as the login reply gives it
        list.SendMessage("OpenUserInfoDlg", "bob");
        Until(() => ServerLog().Contains("(alice) -> 783"));
        Assert.Contains("(alice) <- 782 (4 bytes)", ServerLog());
        Assert.Contains("(alice) -> 783 (4 bytes)", ServerLog());
    }

    // The album: a photo goes up as its picture and its small copy; once both are stored, the picture's name (the
    // "_s" taken out) goes to the server once (5062 name, 1), which confirms it (5063).
    [Fact]
    public void AlbumPhotoIsAnnouncedOnceBothCopiesAreUp()
    {
        EnterHub();
        SocialInfoManager social = Singleton<SocialInfoManager>.instance;
        byte[] photo = Encoding.ASCII.GetBytes("photo");
        social.Upload_Request(photo, "SocialDir/10001/Album", "p1.jpg", null, false);
        Until(() => File.Exists(Path.Combine(saveDir, "SocialDir", "10001", "Album", "p1.jpg")));
        social.Upload_Request(photo, "SocialDir/10001/Album", "p1_s.jpg", null, false);
        Until(() => ServerLog().Contains("(alice) -> 5063"));
        Assert.Equal(SocialInfoManager.RecordState.Success, social.GetRecordAudioState(0));
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(ServerLog(), @"\(alice\) <- 5062 \(8 bytes\)").Cast<object>());
        Assert.Contains("(alice) -> 5063", ServerLog());
    }

    // The mail-state counters: 1813 counts the main tasks to accept or claim as 4007 does, and the daily tasks done but not
    // received (logging in is done at once); receiving that one takes it off the count.
    [Fact]
    public void MailStateCountsTasksFromTheState()
    {
        bob.Send(4006);
        int undone = BitConverter.ToInt32(bob.WaitFor(4007), 0);
        bob.Send(1812);
        byte[] state = bob.WaitFor(1813);
        Assert.Equal(Math.Min(undone, 255), state[12]);
        Assert.Equal(1, BitConverter.ToInt32(state, 19));
        bob.Send(4010, 101);
        bob.Send(1812);
        Assert.Equal(0, BitConverter.ToInt32(bob.WaitFor(1813), 19));
    }

    // From the hub: entering registers the push token (5054); my page's "add photo" puts the picture chosen into
    // my album (a slot filled, the next one offered), the voice button records a signature; another player asking for
    // my page (5058) gets both.
    [Fact]
    public void AlbumPhotoAndVoiceSignatureReachMyPage()
    {
        byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAADCAIAAAA2iEnWAAAAEElEQVR4nGMQUDAAIgYUCgAW9QJBFAxP+QAAAABJRU5ErkJggg==");
        Directory.CreateDirectory(Path.Combine(gameData, "sdcard", "DCIM"));
        File.WriteAllBytes(Path.Combine(gameData, "sdcard", "DCIM", "IMG_1.png"), png);
        SocialInfoManager social = SocialInfoManager.instance;
        social.isInitSendXinGeInfo = false;   // a new session
        LogIn();   // from the program's start (the VIP table gives my album's slots)
        new GameObject("PlatformListener").AddComponent<PlatformListener>();
        Assert.Contains("(alice) push token xg-", ServerLog());
        UICamera.Tap(Find("ButtonMyInfo"));
        Until(() => ServerLog().Contains("(alice) -> 5059"));
        Run(0.5);
        UICamera.Tap(Find("PanelPlayerInfo/PanelCutWindow/ButtonTakePhoto"));
        Until(() => PictureModel.singlen().imageStreaming != null);
        UICamera.Tap(Find("PanelPlayerInfo/ButtonAddPhoto"));
        Until(() => Find("PanelPlayerInfo/LabelPhotos").GetComponent<UILabel>().text == "1");
        Assert.True(social[0].isHavePhoto);
        Assert.True(social[1].isAddPhoto);
        GameObject voice = Find("PanelPlayerInfo/ButtonVoice");
        voice.SendMessage("OnPress", true);
        Run(2);
        voice.SendMessage("OnPress", false);
        Until(() => Find("PanelPlayerInfo/LabelVoice").GetComponent<UILabel>().text == "2");
        Assert.Equal("2", Find("PanelPlayerInfo/LabelVoice").GetComponent<UILabel>().text);
        bob.Send(5058, "alice");
        string page = Text(bob.WaitFor(5059));
        Assert.Contains("voice.txt", page);
        Assert.Contains(social[0].showPhotoURl, page);
    }

    // The profile panel: PlayerInfo shows the player asked for from the 710 answer (nick, level) and keeps him as
    // the one its buttons act on.
    [Fact]
    public void ProfilePanelShowsTheAnswer()
    {
        EnterHub();
        var info = new GameObject("PanelInfo").AddComponent<PlayerInfo>();
        info.LabelNick = new GameObject("LabelNick").AddComponent<UILabel>();
        info.LabelLevel = new GameObject("LabelLevel").AddComponent<UILabel>();
        info.gameObject.AddComponent<ClientBehaviour>().AddPostEventHandler(700, 10, m => info.SendMessage("MSG_XG_USERDETAIL_ACK", m));
        info.SendMessage("SendPlayerName", "bob");
        Singleton<ClientSocket>.instance.SendMessage(700, 9, "bob");
        Until(() => !string.IsNullOrEmpty(info.LabelLevel.text));
        Assert.Equal("bob", info.LabelNick.text);
        Assert.Equal("Lv.1", info.LabelLevel.text);
        Assert.Equal("bob", UserMgr.getInstance.PlayerInfoName);
    }

    // The device: "take photo" copies the newest picture of the phone's DCIM folder and reports success to the
    // PlatformListener; the cut window loads it, cuts and rotates it, the camera button takes it again, and OK uploads
    // those bytes to the file server.
    [Fact]
    public void PhotoFromTheGalleryIsLoadedAndUploaded()
    {
        byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAADCAIAAAA2iEnWAAAAEElEQVR4nGMQUDAAIgYUCgAW9QJBFAxP+QAAAABJRU5ErkJggg==");
        Directory.CreateDirectory(Path.Combine(gameData, "sdcard", "DCIM"));
        File.WriteAllBytes(Path.Combine(gameData, "sdcard", "DCIM", "IMG_1.png"), png);
        LogIn();
        UICamera.Tap(Find("ButtonMyInfo"));
        Run(0.2);
        UICamera.Tap(Find("PanelPlayerInfo/PanelCutWindow/ButtonTakePhoto"));
        Until(() => PictureModel.singlen().imageStreaming != null);
        Assert.Equal(png, PictureModel.singlen().imageStreaming);
        // The 2 x 3 picture fills the 230 frame with its short side; lifting the finger takes the square the frame
        // covers (picture pixels 0-2 across, 0.5-2.5 down); rotated it is 3 x 2; the camera's picture replaces it.
        Run(0.2);
        GameObject picture = Find("PanelPlayerInfo/PanelCutWindow/Picture");
        PicCutController cut = Find("PanelPlayerInfo/PanelCutWindow").GetComponent<PicCutController>();
        UICamera.Drag(picture, Vector2.zero);
        Func<string, Vector2> field = n => (Vector2)typeof(PicCutController).GetField(n, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(cut);
        Assert.Equal(new Vector2(0f, 0.5f), field("leftTopPoint"));
        Assert.Equal(new Vector2(2f, 2.5f), field("rightBottomPoint"));
        UICamera.Tap(Find("PanelPlayerInfo/PanelCutWindow/ButtonRotate"));
        Run(0.2);
        Texture shown = picture.GetComponent<UITexture>().mainTexture;
        Assert.Equal(new[] { 3, 2, 345, 230 }, new[] { shown.width, shown.height, (int)picture.transform.localScale.x, (int)picture.transform.localScale.y });
        PictureModel.singlen().imageStreaming = null;
        UICamera.Tap(Find("PanelPlayerInfo/PanelCutWindow/ButtonCamera"));
        Until(() => PictureModel.singlen().imageStreaming != null);
        Assert.Equal(2, picture.GetComponent<UITexture>().mainTexture.width);
        UICamera.Tap(Find("PanelPlayerInfo/PanelCutWindow/ButtonOK"));
        Until(() => ServerLog().Contains("(alice) -> 5033"));
        // Under her own index (the login reply's user id), and not relayed as a voice message.
        Assert.Equal(png, File.ReadAllBytes(Path.Combine(saveDir, "allIcon", "10001.txt")));
        Assert.DoesNotContain("-> 1019", ServerLog());
    }

    // Bob's upload as the client does it: multipart, the file named with its folder.
    void Upload(string name, byte[] data)
    {
        var body = new MemoryStream();
        byte[] head = Encoding.UTF8.GetBytes("--b\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + name + "\"\r\n\r\n");
        body.Write(head, 0, head.Length);
        body.Write(data, 0, data.Length);
        body.Write(Encoding.ASCII.GetBytes("\r\n--b"), 0, 5);
        var web = new WebClient { Proxy = null };
        web.Headers["Content-Type"] = "multipart/form-data; boundary=b";
        Assert.StartsWith("Success", Encoding.UTF8.GetString(web.UploadData("http://127.0.0.1:" + httpPort + "/Default.aspx", body.ToArray())));
    }

    // Bob's avatar (stored under his index, 5032 with its head time) is fetched into alice's icon cache when her list shows him.
    [Fact]
    public void OtherPlayersIconComesWithTheList()
    {
        Upload("allIcon/10002.txt", Encoding.ASCII.GetBytes("bob's face"));   // PictureChatManager names it by the index
        bob.Send(5032, "10002$7.txt");
        bob.WaitFor(5033);
        LogIn();
        Tap("PanelPlayerList/ButtonAll");
        string cached = Path.Combine(PictureModel.selfIconPathNoName, "10002$7.txt");
        Assert.True(TestRepo.Until(() => File.Exists(cached), 5));
        Assert.Equal("bob's face", File.ReadAllText(cached));
    }

    // From the start: held, the record button records (the microphone stand-in); released, the message goes into
    // the room's voice folder and bob hears of it (1019: alice's seat name, the file). His own message, relayed to
    // alice, is fetched and raises the bubble over his seat; a tap on it plays it.
    [Fact]
    public void VoiceMessageRecordedSentAndPlayed()
    {
        EnterRoom();
        UICamera.Press(Find("StateRoom/ButtonRecord"), true);
        Run(1);
        UICamera.Press(Find("StateRoom/ButtonRecord"), false);
        string[] heard = Text(bob.WaitFor(1019)).Split('\0');
        Assert.Equal(UserMgr.getInstance.UserName, heard[0]);
        byte[] voice = new WebClient { Proxy = null }.DownloadData("http://127.0.0.1:" + httpPort + "/SaveDir/" + heard[1]);
        Upload("RoomVoice/1/10002$1.txt", voice);
        bob.Send(1018, "10002$1.txt");
        GameObject bubble = Find("StateRoom/bubbles1");
        Assert.True(TestRepo.Until(() => bubble.GetComponent<UISprite>().alpha == 1, 5));
        Tap("StateRoom/bubbles1");
        AudioSource source = Find("PanelChat").GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        Assert.InRange(source.clip.length, 0.5f, 1.5f);
    }
}
