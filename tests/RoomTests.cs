using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// Rooms, dance rounds and the rift: the game client logged in as alice on the game-server stand-in
// (stubs/GameServer, started as a process), the room and rift scenes loaded from their descriptions.
[Collection("engine")]
public class RoomTests : IDisposable
{
    Process server;
    int tcpPort;
    readonly System.Text.StringBuilder log = new System.Text.StringBuilder();

    const string Login = "UI Root (2D)/Camera/Anchor/PanelBase/BtnLogin";
    const string Change = "UI Root (2D)/Camera/Anchor/PanelChange/";

    public RoomTests()
    {
        int httpPort;
        server = TestRepo.StartServer(TestRepo.NewInstall("room"), Args, log, out tcpPort, out httpPort);
        TestRepo.FreshClient();
        ModelLocator.getInstance.MyCreateRoom = false;
        UserMgr.getInstance.byMusicLev = 0;
        UserMgr.getInstance.IsSearch = false;                    // a search the last test left open (its close clears it)
        Singleton<ClientSocket>.instance.waitingClose = false;   // a round the last test left (DanceMode sets it)
        Singleton<RiftManager>.instance.Clear();
    }

    const string Args = "--account alice:secret1 --account bob:secret2 --channels 1"
        + " --new-song-stars 101:24,102:24,103:24,104:24,105:24,106:24,107:24";

    public void Dispose()
    {
        Singleton<ClientSocket>.instance.Close();
        WebRequest.DefaultWebProxy = null;
        if (!server.HasExited) server.Kill();
    }

    static bool Until(Func<bool> done, double seconds = 20) { return TestRepo.Until(done, seconds); }

    static void Run(double seconds) { Until(() => false, seconds); }

    string ServerLog() { lock (log) return log.ToString(); }   // the server's output thread appends to it

    static ClientSocket Client { get { return Singleton<ClientSocket>.instance; } }

    // A second player on the server: a bare connection in the client's frame format (its own counter byte), logged in
    // as bob; it sends requests and keeps what the server answers (protocol, payload).
    sealed class Peer : IDisposable
    {
        readonly TcpClient tcp;
        readonly NetworkStream stream;
        byte counter;
        public readonly System.Collections.Concurrent.ConcurrentQueue<Tuple<int, byte[]>> Got = new System.Collections.Concurrent.ConcurrentQueue<Tuple<int, byte[]>>();

        public Peer(int port)
        {
            tcp = new TcpClient("127.0.0.1", port);
            stream = tcp.GetStream();
            new Thread(() =>
            {
                try
                {
                    var head = new byte[8];
                    while (Read(head, 8))
                    {
                        var body = new byte[BitConverter.ToInt32(head, 0) - 8];
                        if (!Read(body, body.Length)) break;
                        Got.Enqueue(Tuple.Create(BitConverter.ToInt32(head, 4), body));
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            Send(new GameServer.Writer(602).Str("bob").Str("secret2").I32(0).I32(0).Str("").Str("bob").Str("dev-bob"));
        }

        bool Read(byte[] b, int n)
        {
            for (int got = 0; got < n; )
            {
                int r = stream.Read(b, got, n - got);
                if (r <= 0) return false;
                got += r;
            }
            return true;
        }

        public void Send(GameServer.Writer w)
        {
            byte[] f = w.Frame(), frame = new byte[f.Length + 1];
            Array.Copy(f, frame, f.Length);
            Array.Copy(BitConverter.GetBytes(frame.Length), frame, 4);
            frame[f.Length] = counter++;
            stream.Write(frame, 0, frame.Length);
        }

        /// <summary>The last answer of that protocol got so far (null: none yet).</summary>
        public byte[] Answer(int protocol) { return Got.Where(g => g.Item1 == protocol).Select(g => g.Item2).LastOrDefault(); }

        public void Dispose() { tcp.Close(); }
    }

    // bob comes into alice's room 1 (seat 1); her room screen shows him.
    Peer BobJoins(StateRoom room)
    {
        var bob = new Peer(tcpPort);
        Run(0.5);
        bob.Send(new GameServer.Writer(1000).U8(1));
        Assert.True(Until(() => room.name[1].text.EndsWith(Bob), 10));
        return bob;
    }

    static string Bob { get { return "1_10002"; } }

    static GameObject Avatar(int seat, string nick) { return GameObject.Find("gq - root/Player" + (seat + 1) + "/" + nick); }

    // From the program's start: update, log in as alice, reach the hub; then what the lobby does (StateLobby): create a
    // room (704), enter it (1000), hold the replies and go to the room screen through Preload, which handles 1001.
    StateRoom EnterRoom()
    {
        LogIn();
        Client.SendMessage(700, 4, "Alice's room", string.Empty, 0);
        Run(0.3);
        Client.SendMessage(1000, 0, (byte)1);
        Client.still = true;
        Preload.PreloadScene(State.StateRoom);
        StateRoom room = null;
        Assert.True(Until(() => TestRepo.At("StateRoom")
            && (room = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/StateRoom").GetComponent<StateRoom>()) != null && room.RoomName.text != "", 15));
        return room;
    }

    void LogIn()
    {
        Application.LoadLevel("StateUpdate");
        Assert.True(Until(() => Application.loadedLevelName == "StateLogin" && GameObject.Find(Login) != null));
        Run(0.5);
        UICamera.Tap(GameObject.Find(Login));
        Run(0.3);
        GameObject.Find(Change + "UserNameLogin").GetComponent<UIInput>().text = "alice";
        GameObject.Find(Change + "PasswordLogin").GetComponent<UIInput>().text = "secret1";
        UICamera.Tap(GameObject.Find(Change + "BtnOK"));
        Assert.True(Until(() => Application.loadedLevelName == "StateCommunityHall"));
        Run(0.5);
    }

    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
            | System.Reflection.BindingFlags.NonPublic).GetValue(o);
    }

    static bool Shows(string text)
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>()
            .Any(l => l.gameObject.activeInHierarchy && l.text == text);
    }

    static string Lang(LanguageKey key) { return UserMgr.getInstance.languageReader[key]; }

    // A button of the room screen, as NGUI's UIButtonMessage calls it.
    static void Press(StateRoom room, string handler, string buttonName = "Button")
    {
        room.gameObject.SendMessage(handler, new GameObject(buttonName), SendMessageOptions.DontRequireReceiver);
    }

    const string Room = "UI Root (2D)/Camera/Anchor - Center/StateRoom/";
    const string Center = "UI Root (2D)/Camera/Anchor - Center/";

    // The room's menu opened (its extend button) and one of its buttons tapped.
    static void FromMenu(string button)
    {
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor - TopLeft/Panel/ButtonExtend"));
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor - TopLeft/Panel/ExtendLobby/" + button));
    }

    static string Text(string path)
    {
        GameObject go = GameObject.Find(path);
        return go == null ? null : go.GetComponent<UILabel>().text;
    }

    // The song panel's strips are dragged to scene 3 and to the club mode; OK sends both, and the
    // server's answers set the room's scene (no longer random) and the club level (2), which leads Start to StateClubGame.
    [Fact]
    public void ScenePickerAndClubModeChooseTheRound()
    {
        StateRoom room = EnterRoom();
        UICamera.Tap(GameObject.Find(Room + "SongBar/ButtonSong"));
        Assert.True(Until(() => room.HaveGet[0].isEnabled, 5));
        UICamera.Drag(GameObject.Find(Room + "PanelSongBase/DragSceneSelect/SceneSelect0"), new Vector2(2000, 0));
        Run(0.5);
        UICamera.Drag(GameObject.Find(Room + "PanelSongBase/DragSceneSelect/SceneSelect0"), new Vector2(-512, 0));
        UICamera.Drag(GameObject.Find(Room + "PanelSongBase/DragModelSelect/0ModeFree"), new Vector2(-256, 0));
        Run(0.5);
        Assert.Equal("SceneSelect2", room.DragSceneSelect.centeredObject.name);
        Assert.True(room.ModelLeft.activeSelf && room.ModelRight.activeSelf);
        UICamera.Tap(GameObject.Find(Room + "PanelSongBase/TabAll"));
        UICamera.Tap(GameObject.Find(Room + "PanelSongBase/SongList/Grid/ItemSong : 1/Button"));
        UICamera.Tap(GameObject.Find(Room + "PanelSongBase/ButtonOK"));
        Assert.True(Until(() => UserMgr.getInstance.byMusicLev == 2, 5));
        Assert.True(Until(() => ModelLocator.getInstance.SceneIndex == 2 && ModelLocator.getInstance.byIsMapRand == 0, 5));
        Assert.True(room.SceneBtn[2].activeSelf);
        Press(room, "StartGameClick");
        Assert.True(Until(() => ModelLocator.getInstance.LoadName == "StateClubGame", 10));
    }

    // Alice has 21 song stars: the 20-star prize is taken (toast, the button off with "taken"); asked again,
    // the server refuses it as taken.
    [Fact]
    public void SongStarPrizeIsTakenOnceThenRefused()
    {
        StateRoom room = EnterRoom();
        UICamera.Tap(GameObject.Find(Room + "SongBar/ButtonSong"));
        Assert.True(Until(() => room.StarNum.text == "21", 5));
        UICamera.Tap(GameObject.Find(Room + "PanelSongBase/BtnGet0"));
        Assert.True(Until(() => Shows(Lang(LanguageKey.LANGUUAGE_KEY_250)), 5));
        Assert.False(room.HaveGet[0].isEnabled);
        Assert.False(room.HaveGet[1].isEnabled);
        Client.SendMessage(1200, 19, 0);
        Assert.True(Until(() => Shows(Lang(LanguageKey.LANGUUAGE_KEY_253)), 5));
    }

    // The song panel shows alice's star total, and a song row its title, stars, level, BPM and time (the grid's
    // lists, found by the row's labels by id).
    [Fact]
    public void SongRowsShowTitleStarsLevelBpmAndTime()
    {
        StateRoom room = EnterRoom();
        UICamera.Tap(GameObject.Find(Room + "SongBar/ButtonSong"));
        Assert.True(Until(() => room.StarNum.gameObject.activeInHierarchy && room.StarNum.text == "21", 5));
        UICamera.Tap(GameObject.Find(Room + "PanelSongBase/TabAll"));
        Run(0.5);
        Func<string, string> cell = n => GameObject.Find(Room + "PanelSongBase/SongList/Grid/ItemSong : 1/" + n).GetComponent<UILabel>().text;
        MusicInfoManager music = Singleton<MusicInfoManager>.instance;
        Assert.Equal(music.GetSongTitleByIndex(0), cell("Title"));
        Assert.Equal("3", cell("Stars"));
        Assert.Equal(music.GetSongDiffByIndex(0).ToString(), cell("Level"));
        Assert.Equal(music.GetSongBPMByIndex(0).ToString(), cell("BPM"));
        Assert.StartsWith(music.GetSongEndTimeByIndex(0).ToString(), cell("Time"));
    }

    // The host closes and opens seat 3 from the seats list (the seat's markers follow); bob comes in, alice
    // double-taps his avatar: he is sent out (1014) and his seat is cleared on her screen; he may not come back (1001: 4).
    [Fact]
    public void HostClosesAndOpensASeatAndBansAPlayer()
    {
        StateRoom room = EnterRoom();
        UICamera.Tap(GameObject.Find(Room + "ButtonSlots"));
        Run(0.3);
        UICamera.Tap(GameObject.Find(Room + "PanelLookOn/Grid/Seat3/Open"));
        Assert.True(Until(() => room.CloseSlotGo[3].activeSelf && !room.OpenSlotGo[3].activeSelf, 5));
        UICamera.Tap(GameObject.Find(Room + "PanelLookOn/Grid/Seat3/Close"));
        Assert.True(Until(() => room.OpenSlotGo[3].activeSelf && !room.CloseSlotGo[3].activeSelf, 5));
        using (Peer bob = BobJoins(room))
        {
            Assert.True(Until(() => Avatar(1, Bob) != null, 5));
            UICamera.Tap(Avatar(1, Bob));
            UICamera.Tap(Avatar(1, Bob));
            Assert.True(Until(() => bob.Answer(1014) != null && room.name[1].text == "", 5));
            Assert.Null(Avatar(1, Bob));
            Assert.False(room.Interactive[1].activeSelf);
            bob.Send(new GameServer.Writer(1000).U8(1));
            Assert.True(Until(() => bob.Got.Count(g => g.Item1 == 1001) == 2, 5));
            Assert.Equal(4, BitConverter.ToInt32(bob.Answer(1001), 0));
        }
    }

    // Each row of the seats list acts on its own seat (the loader's placeholders are no rows): seat 1's "Close
    // seat" closes seat 1 only, so bob comes into seat 2; seat 2's Profile shows his profile (709), its Kick sends him
    // out (1014).
    [Fact]
    public void EachSeatRowActsOnItsOwnSeat()
    {
        StateRoom room = EnterRoom();
        UICamera.Tap(GameObject.Find(Room + "ButtonSlots"));
        Run(0.3);
        UICamera.Tap(GameObject.Find(Room + "PanelLookOn/Grid/Seat1/Open"));
        Assert.True(Until(() => room.CloseSlotGo[1].activeSelf, 5));
        Assert.True(room.OpenSlotGo[3].activeSelf);
        using (var bob = new Peer(tcpPort))
        {
            Run(0.5);
            bob.Send(new GameServer.Writer(1000).U8(1));
            Assert.True(Until(() => room.name[2].text.EndsWith(Bob), 10));
            UICamera.Tap(GameObject.Find(Room + "PanelLookOn/Grid/Seat2/View"));
            Assert.True(Until(() => Text(Center + "PanelPlayerInfo/LabelNick") == "bob", 5));
            UICamera.Tap(GameObject.Find(Room + "PanelLookOn/Grid/Seat2/Kick"));
            Assert.True(Until(() => bob.Answer(1014) != null && room.name[2].text == "", 5));
        }
    }

    // Bob's avatar tapped: his seat's popup (710 answered); its profile opens a profile panel filled with his
    // name; its flower asks for the backpack and opens the flower bag.
    [Fact]
    public void AvatarPopupOpensTheProfileAndTheFlowerBag()
    {
        StateRoom room = EnterRoom();
        using (BobJoins(room))
        {
            Assert.True(Until(() => Avatar(1, Bob) != null, 5));
            UICamera.Tap(Avatar(1, Bob));
            GameObject popup = room.Interactive[1];
            Assert.True(Until(() => popup.activeSelf, 5));
            UICamera.Tap(GameObject.Find(Room + "Interactive1/ButtonInterView"));
            Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType(typeof(PlayerInfo)).Cast<PlayerInfo>()
                .Any(p => p.LabelNick.text == "bob"), 5));
            UICamera.Tap(Avatar(1, Bob));
            Assert.True(Until(() => popup.activeSelf, 5));
            UICamera.Tap(GameObject.Find(Room + "Interactive1/ButtonFlower"));
            Assert.True(Until(() => GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PlayerList/PanelSeed") != null, 5));
            Assert.Equal(Bob, UserMgr.getInstance.PlayerInfoName);
        }
    }

    // From the room's search: the profile panel's details open the full profile of the player it shows (the
    // profile popup: 709, and his social page, 5058); its close button closes it, though the mailbox is shut.
    [Fact]
    public void SearchedPlayersDetailsOpenHisFullProfile()
    {
        StateRoom room = EnterRoom();
        using (BobJoins(room))
        {
            UICamera.Tap(GameObject.Find(Room + "ButtonSearch"));
            UICamera.Tap(GameObject.Find(Center + "PanelSearch/ButtonClose"));   // the search closed, the bag opens alone
            FromMenu("ButtonBag");
            Assert.True(Until(() => GameObject.Find(Room + "Bag/PanelCabinet").GetComponent<CabinetDlg>().backpackContents.intContents.Count > 0, 5));
            Assert.Null(GameObject.Find(Center + "PlayerList/PanelSeed"));
            UICamera.Tap(GameObject.Find(Room + "ButtonSearch"));
            Assert.True(Until(() => GameObject.Find(Center + "PanelSearch/Grid/ItemSearch : 0/Button") != null, 5));
            UICamera.Tap(GameObject.Find(Center + "PanelSearch/Grid/ItemSearch : 0/Button"));
            Assert.True(Until(() => Text(Center + "PanelInfo/LabelNick") == "bob", 5));
            UICamera.Tap(GameObject.Find(Center + "PanelInfo/ButtonDetail"));
            Assert.True(Until(() => Text(Center + "PanelPlayerInfo/LabelNick") == "bob" && ServerLog().Contains("<- 5058"), 5));
            UICamera.Tap(GameObject.Find(Center + "PanelInfo/ButtonClose"));
            Assert.True(Until(() => GameObject.Find(Center + "PanelInfo") == null, 5));
        }
    }

    // The popup's Chat opens the room chat with a line to bob, which he gets (1008); its Family invites him
    // (5508; alice is in no family: the answer's notice says so).
    [Fact]
    public void AvatarPopupChatsToTheDancerAndInvitesHimToTheFamily()
    {
        StateRoom room = EnterRoom();
        using (Peer bob = BobJoins(room))
        {
            Assert.True(Until(() => Avatar(1, Bob) != null, 5));
            UICamera.Tap(Avatar(1, Bob));
            Assert.True(Until(() => room.Interactive[1].activeSelf, 5));
            UICamera.Tap(GameObject.Find(Room + "Interactive1/ButtonChat"));
            Assert.Equal("@" + Bob + " ", room.PanelChat.InputText.text);
            room.PanelChat.InputText.text += "hi";
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelChat/ButtonSend"));
            Assert.True(Until(() => bob.Answer(1008) != null && System.Text.Encoding.UTF8.GetString(bob.Answer(1008)).Contains("@" + Bob + " hi"), 5));
            UICamera.Tap(Avatar(1, Bob));
            Assert.True(Until(() => room.Interactive[1].activeSelf, 5));
            UICamera.Tap(GameObject.Find(Room + "Interactive1/ButtonFamily"));
            Assert.True(Until(() => Shows(Lang(LanguageKey.STATE_LOBBY_FAMILY_INVITE_ACK_TIP2)), 5));
        }
    }

    // Bob leaves (1003): alice's screen clears his seat (name, avatar) and shows it free again.
    [Fact]
    public void ALeaverIsClearedFromTheOthersScreens()
    {
        StateRoom room = EnterRoom();
        Peer bob = BobJoins(room);
        Assert.True(Until(() => Avatar(1, Bob) != null, 5));
        bob.Send(new GameServer.Writer(1003));
        Assert.True(Until(() => room.name[1].text == "" && Avatar(1, Bob) == null, 5));
        Assert.True(room.OpenSlotGo[1].activeSelf);
        bob.Dispose();
        lock (log)
        {
            Assert.Contains("(alice) -> 701", log.ToString());
            Assert.Contains("(alice) -> 4505", log.ToString());
        }
    }

    // A beat round of alice and bob (bob ready, his loading and end sent by him) during a 20% bonus event: no
    // results (nor their Back) while the round runs; then they show both rows (names, counts, combo, grade, avatars)
    // and my own lines: the exp and gold won (300 points: 16 and 13, and the event's 3 and 2) and the energy the round
    // took (a sweep run's 10); the extras' buttons open and close their detail lines; alice follows bob from his row
    // (723): the 724 answer's toast. Back in the room, its header shows the balance the server sends (814): the gold
    // the results added to mine.
    [Fact]
    public void BeatRoundResultsShowBothDancersAndTheFollowIsConfirmed()
    {
        server.Kill();
        int httpPort;
        server = TestRepo.StartServer(Environment.GetEnvironmentVariable("GAME_DATA"), Args + " --round-bonus 20", log, out tcpPort, out httpPort);
        StateRoom room = EnterRoom();
        using (Peer bob = BobJoins(room))
        {
            bob.Send(new GameServer.Writer(1204));
            Assert.True(Until(() => room.Ready[1].spriteName == "Readyhead", 5));
            Press(room, "StartGameClick");
            Assert.True(Until(() => Application.loadedLevelName == "StateGame", 15));
            bob.Send(new GameServer.Writer(1213));
            DanceControl hub = EventControl<DanceControl, int>.instance;
            Assert.True(Until(() => hub.GetDanceData("slots") != null, 5));
            for (int i = 0; i < 3; i++) Client.SendMessage(1200, 8, (byte)0, (ushort)(i + 1), (byte)1, (byte)0);
            bob.Send(new GameServer.Writer(1208).U8(4).U16(0).U8(1).U8(0));
            Run(0.5);
            Assert.Null(GameObject.Find("UI Root (2D)/Camera/Anchor/DanceResult/ButtonBack"));
            Client.SendMessage(1200, 10);
            bob.Send(new GameServer.Writer(1210));
            GameObject panel = null;
            Assert.True(Until(() => (panel = GameObject.Find("UI Root (2D)/Camera/Anchor/DanceResult/PanelStatis")) != null
                && panel.GetComponent<StateStatis>().nickName[1].text == Bob, 15));
            StateStatis statis = panel.GetComponent<StateStatis>();
            Assert.Equal(UserMgr.getInstance.UserName, statis.nickName[0].text);
            Assert.Equal("3", statis.Combo[0].text);
            Assert.Equal("0", statis.Combo[1].text);
            Assert.NotEqual(statis.Grade[0].spriteName, statis.Grade[1].spriteName);
            Assert.NotNull(statis.head[1].GetComponent<UIExTexture>().textureName);
            const string P = "UI Root (2D)/Camera/Anchor/DanceResult/PanelStatis/";
            Assert.Equal("+19", GameObject.Find(P + "ExpSprite/ExpLabel").GetComponent<UILabel>().text);
            Assert.Equal("+15", GameObject.Find(P + "GCoinSprite/GCoinLabel").GetComponent<UILabel>().text);
            Assert.Equal("-10", GameObject.Find(P + "TiLiSprite/TiLiLabel").GetComponent<UILabel>().text);
            Assert.Equal("15", statis.Perfect[0].text);     // the row's Perfect and Good columns read the gold and exp won
            UICamera.Tap(GameObject.Find(P + "EXPButton"));
            Assert.True(Shows("Event +20%: 3 exp"));
            UICamera.Tap(GameObject.Find(P + "GCoinButton"));
            Assert.False(Shows("Event +20%: 3 exp"));
            Assert.True(Shows("Event +20%: 2 gold"));
            UICamera.Tap(GameObject.Find(P + "GCoinButton"));
            Assert.False(Shows("Event +20%: 2 gold"));
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/DanceResult/PanelStatis/GuanZhu1"));
            Assert.True(Until(() => Shows(Lang(LanguageKey.LANGUUAGE_KEY_286) + Bob + Lang(LanguageKey.LANGUUAGE_KEY_287)), 5));
            Func<int> balances = () => { lock (log) return log.ToString().Split(new[] { "(alice) -> 814 " }, StringSplitOptions.None).Length; };
            int gold = UserMgr.getInstance.GCash, asked = balances();
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/DanceResult/ButtonBack"));
            Assert.True(Until(() => balances() > asked, 15));
            Run(0.5);
            Assert.Equal(gold.ToString(), GameObject.Find("UI Root (2D)/Camera/Anchor/PanelInfo/LabelGcash").GetComponent<UILabel>().text);
        }
    }

    // The round's 3D scene is built (Scene3D, after the room's scene); "hide scene" destroys it and marks the
    // round (scene_flag 1), "stop camera" stops the camera's moves; both choices are kept for the next round.
    [Fact]
    public void SceneSwitchHidesTheDanceSceneAndCameraSwitchStopsTheCamera()
    {
        StateRoom room = EnterRoom();
        UserMgr.getInstance._hideScene = 0;
        UserMgr.getInstance._stopCamera = 0;
        Press(room, "StartGameClick");
        Assert.True(Until(() => Application.loadedLevelName == "StateGame", 15));
        Transform stage = GameObject.Find("Stage/Scene").transform;
        Assert.True(Until(() => stage.childCount == 1, 5));
        Assert.StartsWith("Scene00", stage.GetChild(0).name);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/DanceUI/SceneSwitch"));
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/DanceUI/CameraSwitch"));
        Run(0.2);
        Assert.Equal(0, stage.childCount);
        DanceControl hub = EventControl<DanceControl, int>.instance;
        Assert.Equal(1, hub.GetDanceData("scene_flag").ToInt());
        Preload.PreloadScene(State.StateRoom);
        Assert.True(Until(() => Application.loadedLevelName != "StateGame", 10));
        Assert.Equal(1, UserMgr.getInstance._hideScene);
        Assert.Equal(1, UserMgr.getInstance._stopCamera);
    }

    // Three won missions (12004 over the passing score) lead to the chest node, which opens; with both resets
    // used, the map's Reset is refused with its toast.
    [Fact]
    public void RiftChestOpensAfterThreeWinsAndAResetIsRefusedWhenNoneIsLeft()
    {
        LogIn();
        Client.SendMessage(12000, 6, (byte)1);
        Client.SendMessage(12000, 6, (byte)1);
        for (int i = 0; i < 3; i++) Client.SendMessage(12000, 4, 99999);
        Run(0.5);
        Preload.PreloadScene(State.StateRift);
        Assert.True(Until(() => Application.loadedLevelName == "StateRift" && Singleton<RiftManager>.instance.missionIndex == 3, 15));
        Run(0.5);
        StateRift rift = GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift").GetComponent<StateRift>();
        Assert.Equal(0, rift.resetTimes);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift/ChapterRoot/Node3"));
        Assert.True(Until(() => GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift/Chest") != null, 5));
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift/ButtonReset"));
        Assert.True(Until(() => Shows(Lang(LanguageKey.RIFT_ERR_01)), 2));
    }

    // The into reply fills the room name and number and seats alice in slot 0 as the master.
    [Fact]
    public void EnteringARoomShowsItsNameAndSeat()
    {
        StateRoom room = EnterRoom();
        Assert.Equal("Alice's room", room.RoomName.text);
        Assert.Equal("1", room.RoomNum.text);
        Assert.Equal(0, UserMgr.getInstance.MySlot);
        Assert.Equal(0, UserMgr.getInstance.MasterSlot);
    }

    // The host starts: the song goes out (1200), the server takes it and starts the round (1207 ret 0);
    // the room's mode is the beat mode, so the next screen is StateGame.
    [Fact]
    public void HostStartPicksASongAndGoesToTheBeatGame()
    {
        StateRoom room = EnterRoom();
        Press(room, "StartGameClick");
        Assert.True(Until(() => ModelLocator.getInstance.CurState == State.StateGame, 5));
        Assert.Equal("StateGame", ModelLocator.getInstance.LoadName);
        Assert.True(Until(() => Application.loadedLevelName == "StatePreLoad", 10));
    }

    // Ready toggles on the server (1205 for my seat): Cancel is shown.
    [Fact]
    public void ReadyShowsCancel()
    {
        StateRoom room = EnterRoom();
        UICamera.Tap(room.BtnReady);
        Assert.True(Until(() => room.BtnCancel.activeSelf, 5));
        Assert.False(room.Charge.activeSelf);
        UICamera.Tap(room.ChargeOff);
        Assert.True(Until(() => Shows(Lang(LanguageKey.ROOM_READY_TIP)), 2));
    }

    // The room's panels close with their buttons: the first-recharge pack's close, the settings panel's Back (it holds
    // the room's invitation switch: nothing is sent) and the charm notice's OK (shown as its broadcast shows it).
    [Fact]
    public void RoomPanelsCloseWithTheirButtons()
    {
        StateRoom room = EnterRoom();
        UICamera.Tap(GameObject.Find(Room + "ButtonFirstPay"));
        Assert.True(Until(() => room.PanelFirst.activeSelf, 5));
        UICamera.Tap(GameObject.Find(Room + "PanelFirst/ButtonClose"));
        Assert.False(room.PanelFirst.activeSelf);
        UICamera.Tap(GameObject.Find(Room + "ButtonMusic"));
        UICamera.Tap(GameObject.Find(Center + "PanelMusic/ButtonBack"));
        Run(0.3);
        Assert.False(room.PanelMusic.activeSelf);
        Assert.DoesNotContain("<- 727", ServerLog());
        room.PanelCharmUp.SetActive(true);
        UICamera.Tap(GameObject.Find(Room + "PanelCharmUp/ButtonOK"));
        Assert.False(room.PanelCharmUp.activeSelf);
    }

    // A song-star prize with too few stars is refused (1220 ret 1).
    [Fact]
    public void SongStarPrizeWithTooFewStarsIsRefused()
    {
        StateRoom room = EnterRoom();
        Press(room, "GetSongReward", "BtnGet1");   // 40 stars: alice has 21
        Assert.True(Until(() => Shows(Lang(LanguageKey.LANGUUAGE_KEY_252)), 5));
    }

    // Switching from dancer to onlooker moves me, the master, to the first onlooker seat (one onlooker shown).
    // Bob sits in seat 0 and gets ready; I start and watch the round (not one of its dancers): once the notes start,
    // the round's Back (DanceUI) takes me out of the room (1003) to the lobby.
    [Fact]
    public void SwitchMovesTheDancerToAnOnlookerSeat()
    {
        StateRoom room = EnterRoom();
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor - Center/StateRoom/ButtonSwitch"));
        Assert.True(Until(() => UserMgr.getInstance.MasterSlot == 4, 5));
        Assert.Equal("1", GameObject.Find("UI Root (2D)/Camera/Anchor - Center/StateRoom/LabelLookOnnum").GetComponent<UILabel>().text);
        using (var bob = new Peer(tcpPort))
        {
            Run(0.5);
            bob.Send(new GameServer.Writer(1000).U8(1));
            bob.Send(new GameServer.Writer(1204));
            Assert.True(Until(() => room.Ready[0].spriteName == "Readyhead", 10));
            Press(room, "StartGameClick");
            Assert.True(Until(() => Application.loadedLevelName == "StateGame", 15));
            bob.Send(new GameServer.Writer(1213));
            DanceControl hub = EventControl<DanceControl, int>.instance;
            Assert.True(Until(() => hub.startDance, 10));
            hub.startGameTime = hub.realTime - 8.1f;
            GameObject back = null;
            Assert.True(Until(() => (back = GameObject.Find("UI Root (2D)/Camera/Anchor/DanceUI/ButtonBack")) != null, 5));
            UICamera.Tap(back);
            Assert.True(Until(() => Application.loadedLevelName == "StateLobby", 15));
        }
    }

    // A proposal with no one chosen is refused on the spot.
    [Fact]
    public void ProposalWithoutATargetIsRefused()
    {
        StateRoom room = EnterRoom();
        Press(room, "MG_MRGAPP_REQ");
        Assert.True(Until(() => Shows(Lang(LanguageKey.LANGUUAGE_KEY_441)), 2));
    }

    // To the shop: the room is left (1003) and the shop screen loads with the room as the screen before.
    [Fact]
    public void GoingToTheShopLeavesTheRoom()
    {
        StateRoom room = EnterRoom();
        Press(room, "GoToStateShop");
        Assert.Equal(State.StateShop, ModelLocator.getInstance.CurState);
        Assert.Equal(State.StateRoom, ModelLocator.getInstance.PreState);
        Assert.True(Until(() => Application.loadedLevelName != "StateRoom", 10));
    }

    // From the room's menu: the bag (not in star-force mode) shows the backpack's items (1902); the items' answer
    // is the bag's, so the flower bag stays shut; the menu closes. The tools open the same bag and ask again.
    [Fact]
    public void MenuBagAndToolsShowTheBackpack()
    {
        StateRoom room = EnterRoom();
        FromMenu("ButtonBag");
        CabinetDlg bag = GameObject.Find(Room + "Bag/PanelCabinet").GetComponent<CabinetDlg>();
        Assert.True(Until(() => bag.backpackContents.intContents.Contains(110001), 5));
        Assert.False(ModelLocator.getInstance.isStrength);
        Assert.False(room.ExtendLobby.activeSelf);
        Assert.Null(GameObject.Find(Center + "PlayerList/PanelSeed"));
        Func<int> asked = () => ServerLog().Split('\n').Count(l => l.Contains("<- 1902"));
        int before = asked();
        FromMenu("ButtonTool");
        Assert.True(Until(() => asked() == before + 1 && bag.backpackContents.intContents.Contains(110001), 5));
    }

    // From the room's menu: the capsule machines show their prices (2207) and draw (after the
    // free capsule one for 100 gold: its card, the server's gold), the task list its first task (4001), the achievements
    // popup asks for its data (4301), the mentor panel shows its counts (734), the check-in deals the lottery's cards.
    [Fact]
    public void MenuOpensCapsulesTasksAchievementsAndMentor()
    {
        StateRoom room = EnterRoom();
        FromMenu("ButtonNiuDan");
        Assert.True(Until(() => Text(Center + "Balance/PanelNiuDan/CoinNiuDan/LabelCoin2") == "900", 5));
        NiuDanLogic machine = GameObject.Find(Center + "Balance/PanelNiuDan").GetComponent<NiuDanLogic>();
        UICamera.Tap(GameObject.Find(Center + "Balance/PanelNiuDan/ButtonCoinOne"));
        Assert.True(Until(() => machine.YesFrontOne.activeInHierarchy, 5));
        UICamera.Tap(machine.YesFrontOne);
        UICamera.Tap(GameObject.Find(Center + "Balance/PanelNiuDan/ButtonCoinOne"));
        Assert.True(Until(() => machine.YesFrontOne.activeInHierarchy && UserMgr.getInstance.GCash == 900, 5));   // the server charged 100
        Assert.NotEqual("", machine.ItemNameFrontOne.text);
        UICamera.Tap(GameObject.Find(Center + "Balance/PanelNiuDan/ButtonReturn"));
        FromMenu("ButtonTask");
        Assert.True(Until(() => room.PanelTaskOnline.GetComponent<StateTask>().taskName.stringContents.Count > 0, 5));
        UICamera.Tap(GameObject.Find(Center + "PanelTaskOnline/ButtonClose"));
        Assert.False(room.PanelTaskOnline.activeSelf);
        FromMenu("ButtonAch");
        Assert.True(Until(() => GameObject.Find(Center + "PopupParent/PanelAchieve") != null && ServerLog().Contains("-> 4301"), 5));
        FromMenu("ButtonPartner");
        Assert.True(Until(() => room.PanelPartner.activeSelf && Text(Center + "PanelPartner/CanBringTimes") == "1", 5));
        FromMenu("ButtonCheckIn");
        Assert.True(Until(() => room.PanelCheckIn.GetComponent<LotteryDlg>().backpackContents.intContents.Count == 5, 5));
    }

    // From the room's menu: the channel dialog lists the channels (606, 608) with the current one; a row's tap
    // enters that channel (611): the room is left (bob sees alice's seat cleared, 1013) and that channel's hub loads.
    [Fact]
    public void MenuChannelDialogLeavesTheRoomForThatChannelsHub()
    {
        StateRoom room = EnterRoom();
        UserMgr.getInstance.wPlanetID = UserMgr.getInstance.wChannelID = 1;   // as choosing it on the channel screen leaves them
        using (Peer bob = BobJoins(room))
        {
            FromMenu("ButtonChannel");
            string row = Center + "PopupParent/PanelChannel/Drag/Grid/ItemChannel : 0";
            Assert.True(Until(() => GameObject.Find(row) != null, 5));
            Assert.Equal("Channel 1", Text(Center + "PopupParent/PanelChannel/LocalLabel"));
            UICamera.Tap(GameObject.Find(row));
            Assert.True(Until(() => bob.Answer(1013) != null && Application.loadedLevelName == "StateCommunityHall", 10));
        }
    }

    // The classic round grades a phrase by the bar time (GetEndTime, as the Bar's timer passes it):
    // <=4 perfect, <=6 cool, <=8 great, <=10 bad, more miss; each grade goes out as a 1208 frame, and the server's
    // running score (100/80/50/20/0 a note) comes back to the score roll. The speed mode is set here as the room's
    // field (ModePanelSpeedChoiceStartsTheSpeedRound takes the Mode panel). Alice has too little energy for a round (5 of 10).
    [Fact]
    public void SpeedRoundGradesByBarTime()
    {
        server.Kill();
        int httpPort;
        server = TestRepo.StartServer(Environment.GetEnvironmentVariable("GAME_DATA"), Args + " --new-energy 5", log, out tcpPort, out httpPort);
        StateRoom room = EnterRoom();
        room.GetType().GetField("byGameMode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(room, (byte)0);
        Press(room, "StartGameClick");
        Assert.True(Until(() => Application.loadedLevelName == "StateGameSpeed", 15));
        Run(0.5);
        GameObject game = GameObject.Find("UI Root (2D)/Camera/Anchor/StateGame");
        UISprite grade = game.GetComponent<StateGame>().NoteLevel;
        var grades = new object[] { 4f, "perfect", 6f, "cool", 8f, "great", 10f, "bad", 10.5f, "miss" };
        for (int i = 0; i < grades.Length; i += 2)
        {
            game.SendMessage("GetEndTime", grades[i]);
            Assert.Equal(grades[i + 1], grade.spriteName);
            Run(0.1);
        }
        Until(() => game.GetComponent<StateGame>().ScoreAnim.GetComponent<TweenRoll>().to == 250, 5);
        Assert.Equal(250, game.GetComponent<StateGame>().ScoreAnim.GetComponent<TweenRoll>().to);

        // The round's end (the 1210 StateGame sends 5 s before the song ends): 5 s on, the end panel shows the
        // results (1212, held until then), me first with my score; without energy no gold (the Perfect column) and the
        // energy line's refusal.
        Client.SendMessage(1200, 10);
        StateStatis statis = game.GetComponent<StateGame>().PanelEvent[1].GetComponent<StateStatis>();
        Until(() => statis.Score[0].text == "250", 10);
        Assert.Equal("250", statis.Score[0].text);
        Assert.Equal(UserMgr.getInstance.UserName, statis.nickName[0].text);
        Assert.Equal("0", statis.Perfect[0].text);
        Assert.Equal(Lang(LanguageKey.ENERGY_NOT_ENOUGH_CAN_NOT_GET_REWARD), GameObject.Find("UI Root (2D)/Camera/Anchor/StateGame/PanelEvent1/TiLiSprite/TiLiLabel").GetComponent<UILabel>().text);
        // The results' Back (GoToStateRoom: 1010) leads back to the room (1006, then the room's 1001).
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/StateGame/PanelEvent1/ButtonBack"));
        Assert.True(Until(() => Application.loadedLevelName == "StateRoom", 15));
    }

    // The classic round's own Back (GoToLobby, shown while the round runs) leaves the room (1003): the lobby.
    [Fact]
    public void SpeedRoundBackLeavesTheRoomForTheLobby()
    {
        StateRoom room = EnterRoom();
        room.GetType().GetField("byGameMode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(room, (byte)0);
        Press(room, "StartGameClick");
        Assert.True(Until(() => Application.loadedLevelName == "StateGameSpeed", 15));
        Run(0.5);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/StateGame/RelaxBack"));
        Assert.True(Until(() => Application.loadedLevelName == "StateLobby", 15));
    }

    // From the room's Mode panel: the host's Speed button (1221, mode 0) is answered to the room (1222, mode 0),
    // so the host's start goes to the speed round.
    [Fact]
    public void ModePanelSpeedChoiceStartsTheSpeedRound()
    {
        StateRoom room = EnterRoom();
        UICamera.Tap(GameObject.Find(Center + "StateRoom/ButtonMode"));
        UICamera.Tap(GameObject.Find(Center + "StateRoom/PanelMode/ButtonSpeed"));
        Assert.True(Until(() => ServerLog().Contains("-> 1222"), 5));
        Run(0.5);
        Press(room, "StartGameClick");
        Assert.True(Until(() => Application.loadedLevelName == "StateGameSpeed", 15));
    }

    // The beat round: the scene's loading done sends 1213; the reply builds the round data (song, start time,
    // my seat); the start banner shows the song and hides at its fade's end; a judged note (DanceMode's JudgeResult)
    // goes out as 1208 and my total comes back into the data.
    [Fact]
    public void BeatRoundBuildsItsDataAndScoresAJudgedNote()
    {
        StateRoom room = EnterRoom();
        Press(room, "StartGameClick");
        Assert.True(Until(() => Application.loadedLevelName == "StateGame", 15));
        Run(0.2);
        DanceControl hub = EventControl<DanceControl, int>.instance;
        Assert.True(Until(() => hub.GetDanceData("slots") != null, 5));
        Assert.Equal(8, hub.GetDanceData("songStartTime").ToInt());
        Assert.Equal(0, hub.GetDanceData("slots")[UserMgr.getInstance.UserName].ToInt());
        GameObject banner = null;
        Assert.True(Until(() => (banner = GameObject.Find("UI Root (2D)/Camera/Anchor/DanceUI/StartUI")) != null, 10));
        Assert.Equal(hub.GetDanceData("songTitle").ToString(), banner.transform.Find("Info/Song/LabelSongName").GetComponent<UILabel>().text);
        Assert.True(Until(() => !banner.activeSelf, 8));
        hub.TriggerEvent(DanceEvent.JudgeResult, "{\"grade\":0,\"combo\":1,\"notesLevel\":3,\"baseScore\":450,\"unitScore\":450,"
            + "\"PasName\":\"turn_a\",\"UserName\":\"" + UserMgr.getInstance.UserName + "\"}");
        Assert.True(Until(() => hub.GetDanceData("roles")["0"]["score"].ToInt() == 300, 5));
    }

    // In a round my dancer is built from the dancers' body (Prefabs/Dancer), as in the room: an active copy that
    // answers Create with its attachment points.
    [Fact]
    public void RoundDancerIsBuiltWithItsBody()
    {
        StateRoom room = EnterRoom();
        Press(room, "StartGameClick");
        Assert.True(Until(() => Application.loadedLevelName == "StateGame", 15));
        PlayerControl control = GameObject.Find("Stage/Role0").GetComponent<PlayerControl>();
        Assert.True(Until(() => control.player != null && control.player.GetComponent<Character>() != null, 10));
        Assert.True(control.player.activeInHierarchy);
        Assert.Equal(20, control.player.GetComponentsInChildren<Attachment>().Length);
    }

    // Sharing to WeChat Moments when WeChat is not there (the ShareSDK stand-in knows no valid platform):
    // the notice says so and nothing is shared.
    [Fact]
    public void SharingWithoutWeChatShowsTheNotice()
    {
        StateRoom room = EnterRoom();
        ShareSDKManger.getInstance.PanelNotice = room.PanelNotice;
        ShareSDKManger.getInstance.ShareWechat();
        Assert.Equal(Lang(LanguageKey.SHARE_SDK_MANGER_TIP1), NoticeDlg.instance.text.text);
        Assert.False(ShareSDKManger.getInstance.isShare);
    }

    // On the LANRARO_GOOGLE platform: a beat round's results show the Share button; its tap (the button's own
    // ShareSDKButton) shares the language table's title, text and picture link (LANGUUAGE_KEY_ASIA_124, 123, 136)
    // through the channel SDK's Facebook share, which its stand-in refuses (its log line).
    [Fact]
    public void ResultsShareGoesToTheChannelSdksFacebookShare()
    {
        StateRoom room = EnterRoom();
        TextWriter stdout = Console.Out;
        var seen = new StringWriter();
        Environment.SetEnvironmentVariable("GAME_PLATFORM", "LANRARO_GOOGLE:30001");
        try
        {
            Press(room, "StartGameClick");
            Assert.True(Until(() => Application.loadedLevelName == "StateGame", 15));
            Assert.True(Until(() => EventControl<DanceControl, int>.instance.GetDanceData("slots") != null, 5));
            Client.SendMessage(1200, 10);
            GameObject share = null;
            Assert.True(Until(() => (share = GameObject.Find("UI Root (2D)/Camera/Anchor/DanceResult/PanelStatis/ButtonShare")) != null, 10));
            Console.SetOut(seen);
            UICamera.Tap(share);
        }
        finally
        {
            Console.SetOut(stdout);
            Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
        }
        Assert.Contains("currentActivity.faceBookShare(" + Lang(LanguageKey.LANGUUAGE_KEY_ASIA_124) + ", " + Lang(LanguageKey.LANGUUAGE_KEY_ASIA_123)
            + ", " + Lang(LanguageKey.LANGUUAGE_KEY_ASIA_136) + ")", seen.ToString());
        Assert.DoesNotContain("LANGUUAGE_KEY_ASIA_", seen.ToString());
        Assert.Contains("channel SDK: Facebook share of LANRARO_GOOGLE: not authorised", seen.ToString());
    }

    // The rift map loads (refresh + the three opponents) with its first-visit picture, which closes; a reset
    // with resets left asks first, with the cost, and goes out on OK; the mission node opens its dialog, whose PK on a
    // mission that can be fought starts the round.
    [Fact]
    public void RiftResetAsksAndAPKStartsTheRound()
    {
        LogIn();
        Preload.PreloadScene(State.StateRift);
        Assert.True(Until(() => Application.loadedLevelName == "StateRift" && Singleton<RiftManager>.instance.misson != null, 15));
        Assert.NotNull(GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift/NewPicture"));
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift/NewPicture/ButtonClose"));
        Assert.Null(GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift/NewPicture"));
        GameObject rift = GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift");
        Assert.Equal(2, rift.GetComponent<StateRift>().resetTimes);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift/ButtonReset"));
        Assert.Equal(string.Format(Lang(LanguageKey.RIFT_DES_01), 30), NoticeDlg.instance.text.text);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelNotice/ButtonOK"));
        Assert.True(Until(() => rift.GetComponent<StateRift>().resetTimes == 1, 5));   // the map is asked for anew
        Run(1.5);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift/ChapterRoot/Node0"));
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift/Mission/ButtonPK"));
        Assert.True(Until(() => ModelLocator.getInstance.CurState == State.StateRiftGame, 5));
        // The song over with no note danced, the round is lost (12004 under the passing score): its failure panel leads
        // to the shop.
        DanceControl hub = null;
        Assert.True(Until(() => Application.loadedLevelName == "StateRiftGame" && (hub = EventControl<DanceControl, int>.instance) != null && hub.startDance, 20));
        hub.startGameTime = hub.realTime - hub.GetDanceData("songEndTime").ToFloat();   // the song played out
        GameObject shop = null;
        Assert.True(Until(() => (shop = GameObject.Find("UI Root (2D)/Camera/Anchor/RiftStatis/Failure/ButtonShop")) != null, 5));
        UICamera.Tap(shop);
        Assert.True(Until(() => Application.loadedLevelName == "Shopping Mall", 15));
    }

    // A club round of alice and bob (the song's mode 2, as the song panel's mode picker sends it, leads to
    // StateClubGame; bob ready, on a bare connection): my judgement goes out as 1318 and my total comes back (1319); the
    // beats run on (the round's clock set forward) through both shows to my match, where bob chooses me (1320): I tap
    // the approve button over him (1322) and the pair forms; at the end the results list the pair's row and I take a
    // reward card (1329), which shows the reward the server gives (its first: Rose x1).
    [Fact]
    public void ClubRoundPairsAChoiceIApproveAndTakesARewardCard()
    {
        StateRoom room = EnterRoom();
        using (Peer bob = BobJoins(room))
        {
            bob.Send(new GameServer.Writer(1204));
            Assert.True(Until(() => room.Ready[1].spriteName == "Readyhead", 5));
            Client.SendMessage(1200, 0, 101, (byte)2, (byte)0, (byte)96);
            Assert.True(Until(() => UserMgr.getInstance.byMusicLev == 2, 5));
            Press(room, "StartGameClick");
            Assert.True(Until(() => Application.loadedLevelName == "StateClubGame", 15));
            bob.Send(new GameServer.Writer(1213));
            DanceControl hub = EventControl<DanceControl, int>.instance;
            Assert.True(Until(() => hub.startDance, 10));
            string me = UserMgr.getInstance.UserName;
            hub.TriggerEvent(DanceEvent.JudgeResult, "{\"grade\":0,\"combo\":1,\"notesLevel\":3,\"baseScore\":450,\"unitScore\":450,"
                + "\"PasName\":\"turn_a\",\"UserName\":\"" + me + "\"}");
            Assert.True(Until(() => hub.GetDanceData("roles")["0"]["score"].ToInt() == 450, 5));
            for (int beat = 4; beat <= 8; beat += 4)   // song 101: notes from 8 s, a beat 2.5 s, a show 4 beats
            {
                hub.startGameTime = hub.realTime - (8.1f + 2.5f * beat);
                Run(0.5);
            }
            bob.Send(new GameServer.Writer(1320).Str(me));
            GameObject approve = null;
            Assert.True(Until(() => (approve = GameObject.Find("UI Root (2D)/Camera/Anchor/ClubGameUI/Approve1")) != null, 5));
            UICamera.Tap(approve);
            Assert.True(Until(() => hub.GetDanceData("club_group").Count == 1, 5));

            Client.SendMessage(1200, 10);
            bob.Send(new GameServer.Writer(1210));
            Assert.True(Until(() => Shows(me + "&" + Bob), 10));
            GameObject card = null;
            Assert.True(Until(() => (card = GameObject.Find("UI Root (2D)/Camera/Anchor/ClubStatis/Cards/Card1")) != null, 5));
            UICamera.Tap(card);
            Assert.Equal(3, Singleton<ClubRewardsManager>.instance.count);
            Run(0.2);
            Assert.Equal("Rose x1", card.transform.Find("Prize").GetComponent<UILabel>().text);
            // The pair's row (rank 1) follows bob (723; the toast), and its follow button goes.
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/DanceResult/DanceStatis/Panel/Rows/ItemStatis : 0/Follow0/ButtonFollow"));
            Assert.True(Until(() => Shows(Lang(LanguageKey.LANGUUAGE_KEY_286) + Bob + Lang(LanguageKey.LANGUUAGE_KEY_287)), 5));
            Assert.Null(GameObject.Find("UI Root (2D)/Camera/Anchor/DanceResult/DanceStatis/Panel/Rows/ItemStatis : 0/Follow0"));
            Assert.Null(GameObject.Find("UI Root (2D)/Camera/Anchor/DanceResult/DanceStatis/Panel/Rows/ItemStatis : 1/Follow1/ButtonFollow"));   // no rank 2
            Assert.True(Until(() => { lock (log) return log.ToString().Contains("(alice) -> 724 "); }, 5));
        }
    }

    // A lost mission (12004 below the passing score) leaves it to be fought again with a resurrection; after
    // three resurrections (30 gold each) and losses none is left, and the map's PK refuses with RIFT_PK_01.
    [Fact]
    public void RiftPKWithNoResurrectionLeftIsRefused()
    {
        LogIn();
        Client.SendMessage(12000, 4, 0);
        for (int i = 0; i < 3; i++)
        {
            Client.SendMessage(12000, 0);
            Client.SendMessage(12000, 4, 0);
        }
        Run(0.5);
        Preload.PreloadScene(State.StateRift);
        Assert.True(Until(() => Application.loadedLevelName == "StateRift" && Singleton<RiftManager>.instance.misson != null, 15));
        Assert.Equal(0, Singleton<RiftManager>.instance.resurrectTimes);
        Run(0.5);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift/ChapterRoot/Node0"));
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift/Mission/ButtonPK"));
        Assert.Equal(Lang(LanguageKey.RIFT_PK_01), NoticeDlg.instance.text.text);
        Assert.NotEqual(State.StateRiftGame, ModelLocator.getInstance.CurState);
    }

    // The lobby (reached as StateTask and AchieveDialog reach it): it asks for the rooms of my channel; Create makes a
    // room (704 as StateTask sends it, named STATE_LOBBY_ROOM_NAME_1) and enters it, and the room screen shows it.
    [Fact]
    public void LobbyCreatesAListedRoomAndEntersIt()
    {
        LogIn();
        Preload.PreloadScene(State.StateLobby);
        Assert.True(Until(() => Application.loadedLevelName == "StateLobby", 15));
        Run(0.5);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/ButtonCreate"));
        StateRoom room = null;
        Assert.True(Until(() => Application.loadedLevelName == "StateRoom"
            && (room = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/StateRoom").GetComponent<StateRoom>()) != null && room.RoomName.text != "", 15));
        Assert.Equal(Lang(LanguageKey.STATE_LOBBY_ROOM_NAME_1), room.RoomName.text);
    }
}
