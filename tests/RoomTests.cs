using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// Jobs 35-46 (rooms, dance rounds, rift): the game client logged in as alice on the game-server stand-in
// (stubs/GameServer, started as a process), the room and rift scenes loaded from their descriptions.
[Collection("engine")]
public class RoomTests : IDisposable
{
    readonly Process server;
    readonly int tcpPort;

    const string Login = "UI Root (2D)/Camera/Anchor/PanelBase/BtnLogin";
    const string Change = "UI Root (2D)/Camera/Anchor/PanelChange/";

    public RoomTests()
    {
        int httpPort;
        server = TestRepo.StartServer(TestRepo.NewInstall("room"), "--account alice:secret1", null, out tcpPort, out httpPort);
        TestRepo.FreshClient();
        ModelLocator.getInstance.MyCreateRoom = false;
        UserMgr.getInstance.byMusicLev = 0;
        Singleton<ClientSocket>.instance.waitingClose = false;   // a round the last test left (DanceMode sets it)
        Singleton<RiftManager>.instance.Clear();
    }

    public void Dispose()
    {
        Singleton<ClientSocket>.instance.Close();
        WebRequest.DefaultWebProxy = null;
        if (!server.HasExited) server.Kill();
    }

    static bool Until(Func<bool> done, double seconds = 20) { return TestRepo.Until(done, seconds); }

    static void Run(double seconds) { Until(() => false, seconds); }

    static ClientSocket Client { get { return Singleton<ClientSocket>.instance; } }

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
        Assert.True(Until(() => Application.loadedLevelName == "StateRoom"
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

    // Job 35: the into reply fills the room name and number and seats alice in slot 0 as the master.
    [Fact]
    public void EnteringARoomShowsItsNameAndSeat()
    {
        StateRoom room = EnterRoom();
        Assert.Equal("Alice's room", room.RoomName.text);
        Assert.Equal("1", room.RoomNum.text);
        Assert.Equal(0, UserMgr.getInstance.MySlot);
        Assert.Equal(0, UserMgr.getInstance.MasterSlot);
    }

    // Jobs 36 and 38: the host starts: the song goes out (1200), the server takes it and starts the round (1207 ret 0);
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

    // Job 38: ready toggles on the server (1205 for my seat): Cancel is shown.
    [Fact]
    public void ReadyShowsCancel()
    {
        StateRoom room = EnterRoom();
        UICamera.Tap(room.BtnReady);
        Assert.True(Until(() => room.BtnCancel.activeSelf, 5));
    }

    // Job 37: a song-star prize with too few stars is refused (1220 ret 1).
    [Fact]
    public void SongStarPrizeWithTooFewStarsIsRefused()
    {
        StateRoom room = EnterRoom();
        Press(room, "GetSongReward", "BtnGet1");
        Assert.True(Until(() => Shows(Lang(LanguageKey.LANGUUAGE_KEY_252)), 5));
    }

    // Job 39: switching from dancer to onlooker moves me, the master, to the first onlooker seat.
    [Fact]
    public void SwitchMovesTheDancerToAnOnlookerSeat()
    {
        StateRoom room = EnterRoom();
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor - Center/StateRoom/ButtonSwitch"));
        Assert.True(Until(() => UserMgr.getInstance.MasterSlot == 4, 5));
    }

    // Job 40: a proposal with no one chosen is refused on the spot.
    [Fact]
    public void ProposalWithoutATargetIsRefused()
    {
        StateRoom room = EnterRoom();
        Press(room, "MG_MRGAPP_REQ");
        Assert.True(Until(() => Shows(Lang(LanguageKey.LANGUUAGE_KEY_441)), 2));
    }

    // Job 41: to the shop: the room is left (1003) and the shop screen loads with the room as the screen before.
    [Fact]
    public void GoingToTheShopLeavesTheRoom()
    {
        StateRoom room = EnterRoom();
        Press(room, "GoToStateShop");
        Assert.Equal(State.StateShop, ModelLocator.getInstance.CurState);
        Assert.Equal(State.StateRoom, ModelLocator.getInstance.PreState);
        Assert.True(Until(() => Application.loadedLevelName != "StateRoom", 10));
    }

    // Jobs 42 and 45: the classic round grades a phrase by the bar time (GetEndTime, as the Bar's timer passes it):
    // <=4 perfect, <=6 cool, <=8 great, <=10 bad, more miss; each grade goes out as a 1208 frame, and the server's
    // running score (100/80/50/20/0 a note) comes back to the score roll. The room's mode ack always answers the beat
    // mode, so the speed mode is chosen here as the room's field.
    [Fact]
    public void SpeedRoundGradesByBarTime()
    {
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

        // Job 45: the round's end (the 1210 StateGame sends 5 s before the song ends): 5 s on, the end panel shows the
        // results (1212, held until then), me first with my score and counts.
        Client.SendMessage(1200, 10);
        StateStatis statis = game.GetComponent<StateGame>().PanelEvent[1].GetComponent<StateStatis>();
        Until(() => statis.Score[0].text == "250", 10);
        Assert.Equal("250", statis.Score[0].text);
        Assert.Equal(UserMgr.getInstance.UserName, statis.nickName[0].text);
        Assert.Equal("1", statis.Perfect[0].text);
    }

    // Job 43: the beat round: the scene's loading done sends 1213; the reply builds the round data (song, start time,
    // my seat); a judged note (DanceMode's JudgeResult) goes out as 1208 and my total comes back into the data.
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
        hub.TriggerEvent(DanceEvent.JudgeResult, "{\"grade\":0,\"combo\":1,\"notesLevel\":3,\"baseScore\":450,\"unitScore\":450,"
            + "\"PasName\":\"turn_a\",\"UserName\":\"" + UserMgr.getInstance.UserName + "\"}");
        Assert.True(Until(() => hub.GetDanceData("roles")["0"]["score"].ToInt() == 300, 5));
    }

    // Job 47: sharing to WeChat Moments when WeChat is not there (the ShareSDK stand-in knows no valid platform):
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

    // Job 46: the rift map loads (refresh + the three opponents); a reset with resets left asks first, with the cost,
    // and goes out on OK; the mission node opens its dialog, whose PK on a mission that can be fought starts the round.
    [Fact]
    public void RiftResetAsksAndAPKStartsTheRound()
    {
        LogIn();
        Preload.PreloadScene(State.StateRift);
        Assert.True(Until(() => Application.loadedLevelName == "StateRift" && Singleton<RiftManager>.instance.misson != null, 15));
        GameObject rift = GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift");
        Assert.Equal(2, rift.GetComponent<StateRift>().resetTimes);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift/ButtonReset"));
        Assert.Equal(string.Format(Lang(LanguageKey.RIFT_DES_01), 30), NoticeDlg.instance.text.text);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelNotice/ButtonOK"));
        Run(0.5);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift/ChapterRoot/Node0"));
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/StateRift/Mission/ButtonPK"));
        Assert.True(Until(() => ModelLocator.getInstance.CurState == State.StateRiftGame, 5));
        Assert.True(Until(() => Application.loadedLevelName == "StatePreLoad", 10));
    }

    // Job 44: the club round (the song's mode 2, as the song panel's mode picker sends it, leads to StateClubGame): my
    // judgement goes out as 1318 with the note's own score and my total comes back (1319); I choose a partner (1320) and
    // approve her (1322): she had chosen me, so the ack accepts and the pair goes into club_group.
    [Fact]
    public void ClubRoundScoresAndPairsAnApprovedChoice()
    {
        StateRoom room = EnterRoom();
        Client.SendMessage(1200, 0, 101, (byte)2, (byte)0, (byte)96);
        Assert.True(Until(() => UserMgr.getInstance.byMusicLev == 2, 5));
        Press(room, "StartGameClick");
        Assert.True(Until(() => Application.loadedLevelName == "StateClubGame", 15));
        DanceControl hub = EventControl<DanceControl, int>.instance;
        Assert.True(Until(() => hub.GetDanceData("slots") != null, 5));
        string me = UserMgr.getInstance.UserName;
        hub.TriggerEvent(DanceEvent.JudgeResult, "{\"grade\":0,\"combo\":1,\"notesLevel\":3,\"baseScore\":450,\"unitScore\":450,"
            + "\"PasName\":\"turn_a\",\"UserName\":\"" + me + "\"}");
        Assert.True(Until(() => hub.GetDanceData("roles")["0"]["score"].ToInt() == 450, 5));
        bool? accepted = null;
        hub.AddEventHanlder(ClubEvent.ApproveResult, a => accepted = MyJSON.JsonMapper.ToObject((string)a[0])["success"].ToBoolean());
        hub.TriggerEvent(ClubEvent.ChooseRequest, "{\"roleName\":\"" + me + "\"}");
        Run(0.5);
        hub.TriggerEvent(ClubEvent.ApproveRequest, "{\"roleName\":\"" + me + "\"}");
        Assert.True(Until(() => accepted != null, 5));
        Assert.True(accepted.Value);
        Assert.Equal(0, hub.GetDanceData("club_group")[0][1].ToInt());
    }

    // Job 46: a lost mission (12004 below the passing score) leaves it to be fought again with a resurrection; after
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
