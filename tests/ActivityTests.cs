using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// Activities, local data and shared UI through the game's own code, the hub and its screens loaded
// from their descriptions against the game-server stand-in (stubs/GameServer, started as a process).
[Collection("engine")]
public class ActivityTests
{
    static readonly BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    static string DataFile(string name) { return Path.Combine(TestRepo.Root, "src", "Data", name); }

    // Level from exp follows the 80-level table; past its end there is no level.
    [Fact]
    public void LevelAndExpFollowTheTable()
    {
        ModelLocator m = ModelLocator.getInstance;
        Assert.Equal(1, m.GetLevel(0));
        Assert.Equal(1, m.GetLevel(99));
        Assert.Equal(2, m.GetLevel(100));
        Assert.Equal(-1, m.GetLevel(6000000));
        Assert.Equal(400, m.GetExp(2));
        Assert.Equal(0.5f, m.GetExpProgress(2, 250));
    }

    // A new account's level follows its exp by that table: 1234 exp, the hub's header shows Lv.4.
    [Fact]
    public void NewAccountsLevelFollowsItsExp()
    {
        using (var s = new Server(0, "--new-exp 1234"))
        {
            EnterHub(s);
            Assert.Equal("Lv.4", GameObject.Find("UI Root (2D)/Camera/Anchor/PanelInfo/LabelLv").GetComponent<UILabel>().text);
            Assert.Equal("0/0", GameObject.Find("UI Root (2D)/Camera/Anchor/PanelInfo/LabelVIPLevel").GetComponent<UILabel>().text
                + "/" + GameObject.Find("UI Root (2D)/Camera/Anchor/PanelInfo/LabelVIP2Level").GetComponent<UILabel>().text);
        }
    }

    // One energy point comes back every 6 minutes while below the VIP level's cap, none at the cap.
    [Fact]
    public void EnergyRegainsOnePointPerSixMinutesBelowTheVipCap()
    {
        Singleton<VIPNewManager>.instance.streamReader = DataTests_Pack("VIPNew.tsv");
        UserMgr u = UserMgr.getInstance;
        u.byVIP = 0;
        FieldInfo last = typeof(UserMgr).GetField("_lastUpdateEnergyTime", Any);
        u.byEnergy = 5;
        last.SetValue(u, (long)last.GetValue(u) - 360001);
        Assert.Equal(6, u.byEnergy);
        Assert.Equal(6, u.byEnergy);           // the clock moved on by one period only
        int cap = Singleton<VIPNewManager>.instance[0].power;
        u.byEnergy = cap;
        last.SetValue(u, (long)last.GetValue(u) - 3600000);
        Assert.Equal(cap, u.byEnergy);
    }

    // A listed word is masked, by WordSearch and by UserMgr.filterProcess (chat, mail, loudspeaker).
    [Fact]
    public void SensitiveWordIsMasked()
    {
        Assert.Equal("so ***!", new WordSearch("bad|evil").Filter("so bad!"));
        Assert.Equal("", new WordSearch("bad").Filter(""));
        var filter = new SensitiveFilter();
        typeof(SensitiveFilter).GetField("ws", Any).SetValue(filter, new WordSearch("evil"));
        typeof(UserMgr).GetField("sensitivefliter", Any).SetValue(UserMgr.getInstance, filter);
        Assert.Equal("an **** plan", UserMgr.getInstance.filterProcess("an evil plan"));
    }

    // The Task table is read by row id, the header line and "//" comment rows left out (StateTask reads it).
    [Fact]
    public void TaskTableIsReadByIdSkippingCommentRows()
    {
        TaskText reader = new GameObject("TaskText").AddComponent<TaskText>();
        reader.importCSVStreamReader(File.ReadAllText(DataFile("Task.txt")));
        SortedDictionary<int, string[]> info = TaskMgr.getInstance._discreteInfo;
        Assert.Equal("First check-in", info[2002][2]);
        Assert.Equal("200", info[2002][22]);
        reader.importCSVStreamReader("id,taskID,name\n// a note,x\n9901,9901,After the note\n");
        Assert.Equal("After the note", info[9901][2]);
        info.Remove(9901);
    }

    // The account name and password written to UserInfo.txt come back.
    [Fact]
    public void UserInfoRoundTripsThroughTheLocalFile()
    {
        Environment.SetEnvironmentVariable("GAME_DATA", Path.Combine(Path.GetTempPath(), "act-" + Path.GetRandomFileName()));
        Host.Reset();
        Directory.CreateDirectory(Application.persistentDataPath);
        UserMgr u = UserMgr.getInstance;
        u.username = "alice";
        u.Password = "pw1";                   // the setter writes UserInfo.txt
        u.username = "";
        u.ReadUserInfo();
        Assert.Equal("alice", u.UserID);
        Assert.Equal("pw1", u.Password);
    }

    static void Run(double seconds)
    {
        for (int i = 0; i < seconds * 30; i++) { Thread.Sleep(10); Host.Frame(1 / 30f); }
    }

    static GameObject Find(string path) { return GameObject.Find("UI Root (2D)/Camera/Anchor - Center/" + path); }

    // The hub loaded as bob, logged in on the stand-in server the way the login screen does, with the config-zip tables.
    static void EnterHub(Server s)
    {
        TestRepo.NewInstall("act");
        TestRepo.FreshClient();
        UnityEngine.Object.DontDestroyOnLoad(new GameObject("AssetUpdate").AddComponent<AssetUpdate>().gameObject);
        Singleton<ItemInformationManager>.instance.streamReader = DataTests_Pack("Item.tsv");
        Singleton<CheckmonthManger>.instance.streamReader = DataTests_Pack("Checkmonth.tsv");
        Singleton<DailyTaskManager>.instance.streamReader = DataTests_Pack("DailyTask.tsv");
        new GameObject("TaskText").AddComponent<TaskText>().importCSVStreamReader(File.ReadAllText(DataFile("Task.txt")));
        new GameObject("TipsText").AddComponent<TipsText>().importCSVStreamReader(File.ReadAllText(DataFile("Tips.txt")));
        ClientSocket client = Singleton<ClientSocket>.instance;
        client.ConnectAsync("127.0.0.1", s.Port);
        for (int i = 0; i < 300 && !client.IsConnected(); i++) Thread.Sleep(10);
        client.SendMessage(600, 2, "bob", "b2", 0, 0);
        UserMgr.getInstance.UserName = "bob";
        GameObject net = new GameObject("NetControl");
        net.AddComponent<Msg>();
        UnityEngine.Object.DontDestroyOnLoad(net);         // as the start scene's NetControl keeps itself
        Run(0.5);
        Application.LoadLevel("StateCommunityHall");
        Run(1);
    }

    // The ranking opens on the level tab; a tab asks for its first page, and the list asks for the next itself
    // while pages are left (14 accounts: two pages of 10); the rows show place, name and value best first: the rose bob
    // sent p3 (10 charm, as the send panel says) puts him first, the others (no charm) follow by name. The tabs are one
    // radio group (a checked tab stays checked); the skill tab counts the song stars, the spending tab the diamonds paid.
    // A row's tap opens that player's profile (709 -> 710).
    [Fact]
    public void RankingTabPagesThroughTheAccounts()
    {
        using (var s = new Server(12, "--new-song-stars 1:7 --new-diamond 100"))
        {
            EnterHub(s);
            Singleton<ClientSocket>.instance.SendMessage(700, 84, "p3", 800001, 1);
            Singleton<ClientSocket>.instance.SendMessage(4800, 20);              // energy bought: 20 diamonds
            Run(0.3);
            Application.LoadLevel("StateRank");
            Run(1);
            RankManager ranks = RankManager.instance;
            Assert.Equal(new[] { (int)RankManager.RankKind.Level, 14 }, new[] { (int)ranks.kind, ranks.nicknames.Count });
            UICheckbox charm = GameObject.Find("UI Root (2D)/Camera/StateRank/TabCharm").GetComponent<UICheckbox>();
            UICamera.Tap(charm.gameObject);
            Run(1);
            UICamera.Tap(charm.gameObject);
            Assert.True(charm.isChecked);
            Assert.Equal(new[] { 1, 1, 14 }, new[] { ranks.curPage, ranks.maxPage, ranks.nicknames.Count });
            Assert.Equal(new[] { "p3", "alice", "p9" }, new[] { ranks.nicknames[0], ranks.nicknames[1], ranks.nicknames[13] });
            Func<int, string, string> cell = (row, column) => ranks.rankGrid[row].transform.Find(column).GetComponent<UILabel>().text;
            Assert.Equal(new[] { "1", "p3", "10", "2", "alice", "0", "14", "p9" }, new[] { cell(0, "Place"), cell(0, "Name"),
                cell(0, "Value"), cell(1, "Place"), cell(1, "Name"), cell(1, "Value"), cell(13, "Place"), cell(13, "Name") });
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/StateRank/TabSkill"));
            Run(1);
            Assert.Equal("2", cell(0, "Value"));
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/StateRank/TabConsumption"));
            Run(1);
            Assert.Equal(new[] { "bob", "20" }, new[] { cell(0, "Name"), cell(0, "Value") });
            UICamera.Tap(ranks.rankGrid[1]);
            Assert.True(TestRepo.Until(() => GameObject.Find("UI Root (2D)/Camera/StateRank/PanelPlayerInfo/LabelLevel") != null
                && GameObject.Find("UI Root (2D)/Camera/StateRank/PanelPlayerInfo/LabelLevel").GetComponent<UILabel>().text == "Lv.1", 5));
            Assert.Equal(ranks.nicknames[1], GameObject.Find("UI Root (2D)/Camera/StateRank/PanelPlayerInfo/LabelNick").GetComponent<UILabel>().text);
        }
    }

    // The check-in dialog marks the days before today signed and today open; signing today (the server's date,
    // the 3rd of March) shows today's reward, marks it taken and puts it in the backpack (the loudspeaker, 900001); a
    // second sign for today is refused with the dialog's tip; another day shows its tip. Its help page opens over the
    // popup mask and closes again, the mask back where it was.
    [Fact]
    public void CheckInFromTheHubSignsTodayOnce()
    {
        using (var s = new Server(0, "--date 2026-03-03"))
        {
            EnterHub(s);
            CheckmonthManger month = Singleton<CheckmonthManger>.instance;
            int today = 3;
            Assert.Equal(today, month.nCurDay);
            Assert.Equal(0, month[today].byState);
            Assert.Equal(1, month[today - 1].byState);
            Find("PanelCheckMonth").GetComponentInChildren<UIResourceGrid>().selectionIndex = today - 1;
            UICamera.Tap(Find("PanelCheckMonth/ButtonSign"));
            Run(1);
            Assert.True(Find("PanelCheckMonth/PanelReward").activeSelf);
            Assert.Equal(2, month[today].byState);
            Assert.Equal("Loudspeaker ×1", Find("PanelCheckMonth/PanelReward/LabelReward").GetComponent<UILabel>().text);
            UICamera.Tap(Find("Economy/ButtonCabinet"));
            Run(1);
            Assert.Contains(900001, Find("Economy/PanelCabinet").GetComponent<CabinetDlg>().backpackContents.intContents);
            Singleton<ClientSocket>.instance.SendMessage(5000, 30, 2026, 3, today);
            Run(1);
            Assert.Equal(2, month[today].byState);
            int other = 1;                                       // another day: its reward's tip instead
            Find("PanelCheckMonth").GetComponentInChildren<UIResourceGrid>().selectionIndex = other - 1;
            UICamera.Tap(Find("PanelCheckMonth/ButtonSign"));
            Assert.True(Find("PanelItemTips").activeSelf);
            Assert.Equal(ItemInformationManager.instance[month[other].nItemCode].itemName, Find("PanelItemTips/LabelName").GetComponent<UILabel>().text);
            UICamera.Tap(Find("PanelCheckMonth/PanelReward/ButtonOK"));
            UIAnchor mask = GameObject.Find("UI Root (2D)/Camera/Anchor/PopupMaskPanel").GetComponent<UIAnchor>();
            float depth = mask.depthOffset;
            GameObject help = Find("PanelCheckMonth").transform.Find("PanelHelp").gameObject;
            UICamera.Tap(Find("PanelCheckMonth/ButtonHelp"));
            Assert.Equal(new[] { 1f, -0.89f }, new[] { help.activeSelf ? 1f : 0f, mask.depthOffset });
            UICamera.Tap(Find("PanelCheckMonth/PanelHelp/ButtonClose"));
            Run(0.2);
            Assert.Equal(new[] { 0f, depth }, new[] { help.activeSelf ? 1f : 0f, mask.depthOffset });
        }
    }

    // The next reply of that protocol as the network object hands it to the scene's handlers.
    static Message Reply(int protocol)
    {
        for (int i = 0; i < 100; i++)
        {
            Run(1 / 30.0);
            if (Msg.message != null && Msg.message.protocol == protocol) return Msg.message;
        }
        throw new TimeoutException("no " + protocol);
    }

    // Day 1 of the seven-day gift is signed from its dialog, claiming all seven is refused while six
    // are open; the hub's daily-task list then has "sign the gift" completed, and its claim button gives gold once. Item
    // cells of two gifts show their days or times and, tapped, their item's tip (SevenGift.tsv's contents, sent by 5007).
    [Fact]
    public void SevenDayGiftSignCompletesTheDailyTask()
    {
        using (var s = new Server())
        {
            EnterHub(s);
            SevenGiftInfoManager gifts = Singleton<SevenGiftInfoManager>.instance;
            UICamera.Tap(Find("ButtonSevenGift"));
            Run(0.2);
            UILabel tipName = StateCommunityHall.instance.ItemTipsName;
            string days = UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_DES_3];
            UICamera.Tap(Find("PanelSevenGift/Gift1/Tip4"));
            Assert.Equal(new[] { "Pink Top", "7" + days }, new[] { tipName.text, Find("PanelSevenGift/Gift1/Tip4").GetComponent<UILabel>().text });
            UICamera.Tap(Find("PanelSevenGift/Gift8/Tip3"));
            Assert.Equal(new[] { "Star Stone", "×10" }, new[] { tipName.text, Find("PanelSevenGift/Gift8/Tip3").GetComponent<UILabel>().text });
            UICamera.Tap(Find("PanelItemTips/ButtonClose"));
            Run(0.5);
            Assert.Null(Find("PanelItemTips"));
            UICamera.Tap(Find("PanelSevenGift/ButtonSign1"));
            Run(0.5);
            Assert.Equal((int)SevenGiftState.SevenGiftState_Signed, gifts.oneGiftState);
            Find("PanelSevenGift").SendMessage("AllSign");
            Run(0.5);
            Assert.NotEqual((int)SevenGiftState.SevenGiftState_Signed, gifts.allGiftState);

            DailyTaskManager daily = Singleton<DailyTaskManager>.instance;
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelBase/BtnDailyTask"));
            Run(0.5);
            Assert.Equal(DailyTaskManager.TaskState.Completed, daily[103].state);
            Assert.Equal(DailyTaskManager.TaskState.InProgress, daily[102].state);   // not checked in yet
            Assert.Equal(101, daily.selectedTaskID);                                 // completed ones first
            int gold = UserMgr.getInstance.GCash;
            UICamera.Tap(Find("PanelDailyTask/ButtonGetReward"));
            Run(0.5);
            Assert.Equal(gold + 100, UserMgr.getInstance.GCash);
            Assert.Equal(new List<int> { 103, 102 }, daily.dailyTaskIDs);          // the list is asked for anew
            daily.selectedTaskID = 101;
            daily.OnDailyTaskGetRewardReq();
            int res = 9;
            Reply(4011).Clear().Pop(ref res);
            Assert.Equal(2, res);                                                  // received already
        }
    }

    // The hub's task list shows the main line's current task, whose row shows its content and reward;
    // the login task is accepted, done at once, and its reward claimed, which pops the new-feature notice (it opens
    // achievements); the list then shows the next.
    [Fact]
    public void MainTaskIsAcceptedAndClaimedFromTheHubList()
    {
        using (var s = new Server())
        {
            Singleton<SystemOpenManager>.instance.streamReader = DataTests_Pack("SystemOpen.tsv");
            EnterHub(s);
            GameObject panel = Find("PanelTask");
            FieldInfo ids = typeof(StateTask).GetField("_taskID", Any);
            Assert.Equal(new List<int> { 2001 }, ids.GetValue(panel.GetComponent<StateTask>()));
            StateTask task = panel.GetComponent<StateTask>();
            task.LabelContent.text = task.LabelReward.text = "";
            UICamera.Tap(Find("PanelTask/GridTask/ItemTask : 0/Name"));
            Assert.Equal("Log in to the game.", task.LabelContent.text);
            Assert.StartsWith(UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP5] + "100\n", task.LabelReward.text);
            UICamera.Tap(Find("PanelTask/ButtonGet"));
            Run(0.5);
            Assert.Equal(2001, TaskMgr.getInstance.nTaskID);
            panel.SendMessage("GetReward");                      // the claim button of the first row (taskIndex 0)
            Run(0.5);
            Assert.Same(panel.transform.Find("LevelupNode").GetComponent<Popup>(), panel.GetComponentInChildren<PopupClose>().popupParent);
            panel.SetActive(false);
            panel.SetActive(true);                               // opened again: the list is asked for anew
            Run(0.5);
            Assert.Equal(new List<int> { 2002 }, ids.GetValue(panel.GetComponent<StateTask>()));
        }
    }

    // Six names in last week's talent ranking show the main panel with the talents' details; on the first
    // visit the help picture shows and guide flag 25 is set; with fewer than six names the list panel shows instead.
    [Fact]
    public void TalentListShowsMainPanelOnlyWithSixNames()
    {
        ModelLocator.getInstance.SetByState(25, 0);
        foreach (int extra in new[] { 4, 0 })
            using (var s = new Server(extra))
            {
                EnterHub(s);
                ModelLocator.getInstance.RankType = 0;
                Application.LoadLevel("StateTalent");
                Run(1);
                StateTalent talent = GameObject.Find("UI Root (2D)/Camera/StateTalent").GetComponent<StateTalent>();
                Assert.Equal(extra > 0, talent.PanelMain.activeSelf);
                Assert.Equal(extra == 0, talent.PanelTalentlist.activeSelf);
                Assert.Equal(extra > 0, talent.NewPicture.activeSelf);
                Assert.Equal(1, ModelLocator.getInstance.GetByState(25));
                string shown = talent.PanelMain.transform.Find("PanelInfo/LabelLevel").GetComponent<UILabel>().text;
                Assert.Equal(extra > 0 ? "Lv.1" : "", shown);       // a talent's details (840)
            }
    }

    // Re-signing a day asks through the confirm dialog, whose OK calls ReSign<Day>Fun on the gift panel;
    // the server refuses day 2 (today, not missed) and the refusal shows as a toast, once however often it comes; missed
    // day 1 is signed for the cost the dialog announced (SevenGift.tsv's, sent by 5007), which the gold shows.
    [Fact]
    public void ResignAsksFirstAndItsRefusalToastsOnce()
    {
        using (var s = new Server(0, "--new-seven-day 2"))
        {
            EnterHub(s);
            GameObject notice = GameObject.Find("UI Root (2D)/Camera/Anchor").transform.Find("PanelNotice").gameObject;
            NoticeDlg.instance = notice.GetComponent<NoticeDlg>();
            string tip = UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_SEVEN_DAY_ADD_SIGN_ACK_TIP2];
            UICamera.Tap(Find("ButtonSevenGift"));
            Run(0.2);
            for (int i = 0; i < 2; i++)
            {
                Find("PanelSevenGift").SendMessage("ReSignTwo");
                Assert.True(notice.activeSelf);
                UICamera.Tap(notice.transform.Find("ButtonOK").gameObject);
                Run(0.5);
                Assert.False(notice.activeSelf);
            }
            Assert.Single(PromptDlg.getInstance.gameObjects, g => g != null && g.transform.Find("Label").GetComponent<UILabel>().text == tip);
            int gold = UserMgr.getInstance.GCash;
            UICamera.Tap(Find("PanelSevenGift/ButtonResign1"));
            Assert.Equal(string.Format(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_RESIGN_TIP], 100), NoticeDlg.instance.text.text);
            UICamera.Tap(notice.transform.Find("ButtonOK").gameObject);
            Run(0.5);
            Assert.Equal(gold - 100, UserMgr.getInstance.GCash);
        }
    }

    // The hub's star-fashion button opens the talent screen on its star list (RankType 1), which marks rank 1 with
    // the first-place sprites and shows a row each ranked player; its help shows rank 1's reward (Star table: diamonds
    // and a Star Stone); a tap on a row past row 1 of page 0 asks the next page of 50 while pages are left, and shows
    // that row's player.
    [Fact]
    public void StarFashionListMarksFirstPlaceAndPagesOnTouch()
    {
        using (var s = new Server(50))
        {
            EnterHub(s);
            ModelLocator.getInstance.RankType = 0;
            UserMgr.getInstance.StarFashionRank = 1;
            Singleton<StarLevelManager>.instance.streamReader = DataTests_Pack("Star.tsv");     // as StarLevelText loads it
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelBase/BtnStarRank"));
            Assert.True(TestRepo.Until(() => GameObject.Find("UI Root (2D)/Camera/StateTalent/PanelStar") != null, 15), Application.loadedLevelName + AssetUpdate.instance.waitingLoad);
            Run(1);
            PanelStarDlg star = GameObject.Find("UI Root (2D)/Camera/StateTalent/PanelStar").GetComponent<PanelStarDlg>();
            StarRankManager ranks = Singleton<StarRankManager>.instance;
            Assert.Equal(new[] { "no1", "" }, new[] { star.transform.Find("ItemRankStar/Back").GetComponent<UISprite>().spriteName, star.index.text });
            UICamera.Tap(star.transform.Find("ButtonHelp").gameObject);
            Assert.Equal("Star Stone", star.transform.Find("PanelHelpOnList/Reward1/Name").GetComponent<UILabel>().text);
            Assert.True(star.transform.Find("ItemRankStar/OnList").gameObject.activeSelf);
            Assert.Equal(new[] { 0, 1 }, new[] { ranks.curPage, ranks.maxPage });
            Assert.NotNull(ranks[49]);
            Assert.Equal(ranks[2].nickname, star.grid[2].transform.Find("Name").GetComponent<UILabel>().text);
            UICamera.Tap(star.grid[2]);
            Run(0.5);
            Assert.Equal(1, ranks.curPage);
            Assert.Equal("52", star.grid[51].transform.Find("Place").GetComponent<UILabel>().text);
            Assert.Equal(ranks[2].nickname, star.transform.Find("PanelInfo/LabelNick").GetComponent<UILabel>().text);
        }
    }

    // The dance screen's "hide scene" checkbox sets the dance's scene flag; leaving the dance keeps the choice
    // in UserInfo.txt, and the next dance starts with the scene hidden.
    [Fact]
    public void HiddenDanceSceneIsKeptForTheNextDance()
    {
        Environment.SetEnvironmentVariable("GAME_DATA", Path.Combine(Path.GetTempPath(), "act-" + Path.GetRandomFileName()));
        Host.Reset();
        Directory.CreateDirectory(Application.persistentDataPath);
        UserMgr u = UserMgr.getInstance;
        u._hideScene = 0;
        DanceControl dance = new GameObject("DanceControl").AddComponent<DanceControl>();
        typeof(EventControl<DanceControl, int>).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, dance);
        dance.danceData = "{}";
        GameObject scene = new GameObject("DanceScene");
        scene.AddComponent<DanceScene>();
        GameObject ui = new GameObject("DanceUI");
        ui.SetActive(false);
        typeof(DanceUI).GetMethod("OnSceneSwitch", Any).Invoke(ui.AddComponent<DanceUI>(), new object[] { true });
        Assert.Equal(1, dance.GetDanceData("scene_flag").ToInt());
        UnityEngine.Object.DestroyImmediate(scene);
        u._hideScene = 0;
        u.ReadUserInfo();
        Assert.Equal(1, u._hideScene);
        dance.SetDanceData("scene_flag", 0);
        new GameObject("DanceScene").AddComponent<DanceScene>();
        Assert.Equal(1, dance.GetDanceData("scene_flag").ToInt());
    }

    // The settings panel's music bar sets the background music's volume; "forbid invitations" sets the flag,
    // swaps the buttons and saves both to the server (727), whose 728 carries them back.
    [Fact]
    public void MusicBarAndInviteSwitchAreApplied()
    {
        using (var s = new Server())
        {
            EnterHub(s);
            UserMgr.getInstance.byForbidInvite = 0;
            GameObject panel = GameObject.Find("UI Root (2D)/Camera/Anchor - Center").transform.Find("PanelMusic").gameObject;
            panel.SetActive(true);
            Run(0.2);
            panel.transform.Find("BarMusic").GetComponent<UIScrollBar>().scrollValue = 0.3f;
            Run(0.2);
            Assert.Equal(0.3f, GameObject.FindGameObjectWithTag("BGMusic").GetComponent<AudioSource>().volume);
            UICamera.Tap(panel.transform.Find("ButtonInviteOn").gameObject);
            Assert.Equal(1, UserMgr.getInstance.byForbidInvite);
            Assert.True(panel.transform.Find("ButtonInviteOff").gameObject.activeSelf);
            byte volume = 9, forbid = 0; int res = 9;
            Reply(728).Clear().Pop(ref res).Pop(ref volume).Pop(ref forbid);
            Assert.Equal(new[] { 0, 30, 1 }, new[] { res, volume, forbid });   // the volume byte is in hundredths
        }
    }

    // The hub's settings panel shows the login's user id; its bars move when dragged along them (200 wide);
    // closing it keeps both volumes in GameSetting.txt and sends the music's (727), whose answer (728) sets the music.
    // On the Cmge channel it has the forum button, which hands the forum's address to the browser (the engine stand-in
    // only logs it); its update button closes it and asks for the update notes (809 -> 810).
    [Fact]
    public void HubSettingsBarsAreDraggedAndKept()
    {
        using (var s = new Server())
        {
            EnterHub(s);
            UserMgr.getInstance.userId = "1_10002";             // as the login's answer keeps it
            UserMgr.getInstance.BGVolume = UserMgr.getInstance.SoundVolume = 50;
            Environment.SetEnvironmentVariable("GAME_PLATFORM", "Cmge:20001");
            try
            {
                UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelBase/BtnMusic"));
                Run(0.2);
            }
            finally { Environment.SetEnvironmentVariable("GAME_PLATFORM", null); }
            TextWriter stdout = Console.Out;
            var seen = new StringWriter();
            Console.SetOut(seen);
            try { UICamera.Tap(Find("PanelMusic/ButtonBBS")); }
            finally { Console.SetOut(stdout); }
            Assert.Contains("Application.OpenURL http://bbs.forum.example/forum.php?mod=forumdisplay&fid=62", seen.ToString());
            Assert.Equal("1_10002", Find("PanelMusic/LabelUID").GetComponent<UILabel>().text);
            UICamera.Drag(Find("PanelMusic/BarMusic"), new Vector2(-20, 0));
            UICamera.Drag(Find("PanelMusic/BarSound"), new Vector2(-30, 0));
            UICamera.Tap(Find("PanelMusic/ButtonClose"));
            AudioSource music = GameObject.FindGameObjectWithTag("BGMusic").GetComponent<AudioSource>();
            music.volume = 1f;
            Reply(728);
            Run(0.2);
            Assert.Equal(0.4f, music.volume);
            string[] kept = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "GameSetting.txt"));
            Assert.Equal(new[] { "40", "35" }, new[] { kept[0], kept[1] });
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelBase/BtnMusic"));
            Run(0.2);
            UICamera.Tap(Find("PanelMusic/ButtonUpdate"));
            Assert.Null(Find("PanelMusic"));
            byte server = 9, shown = 9;
            Reply(810).Clear().Pop(ref server).Pop(ref shown);
            Assert.Equal(new byte[] { 0, 0 }, new[] { server, shown });   // no notes set
        }
    }

    // The developer tool: the focus frame moves right to the nearest collider in line, wraps round to the far left
    // after the last one, and moves up to the one above.
    [Fact]
    public void FocusFrameMovesToTheNearestColliderAndWraps()
    {
        Host.Reset();
        GameObject panel = new GameObject("Panel");
        var boxes = new List<BoxCollider>();
        foreach (Vector3 at in new[] { new Vector3(0, 0, 0), new Vector3(5, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 3, 0) })
        {
            GameObject b = new GameObject("Box" + boxes.Count);
            b.transform.parent = panel.transform;
            b.transform.position = at;
            boxes.Add(b.AddComponent<BoxCollider>());
        }
        DrawBoxLine frame = new GameObject("Frame").AddComponent<DrawBoxLine>();
        frame.PanelBoxCollider = panel;
        Host.Frame(1 / 30f);
        Assert.Same(boxes[0], frame.curBoxCollider);
        foreach (int next in new[] { 2, 1, 0 })
        {
            frame.SendMessage("ClickRight");        // the D key
            Assert.Same(boxes[next], frame.curBoxCollider);
        }
        frame.SendMessage("ClickUp");
        Assert.Same(boxes[3], frame.curBoxCollider);
    }

    // After checking in, the achievement screen opened on type 1 shows that type's task page with a row
    // an achievement, and its reward button claims the completed "check in once" achievement, which is then marked
    // rewarded in its row.
    [Fact]
    public void AchievementIsClaimedFromItsTypePage()
    {
        using (var s = new Server())
        {
            Singleton<AchieveInformationManager>.instance.streamReader = DataTests_Pack("Achieve.tsv");
            EnterHub(s);
            DateTime now = DateTime.Now;
            Singleton<ClientSocket>.instance.SendMessage(5000, 30, now.Year, now.Month, now.Day);
            AchieveManager achieve = Singleton<AchieveManager>.instance;
            achieve.defalutTypeOpening = 1;
            Application.LoadLevel("StateAchievement");
            Run(1);
            AchieveDialog dialog = GameObject.Find("UI Root (2D)/Camera/StateAchievement/PanelAchieve").GetComponent<AchieveDialog>();
            Assert.True(dialog.items[1].activeSelf);             // the task-type page
            Assert.Equal(new List<int> { 1, 2 }, achieve[1].achievementIDs);
            Assert.NotNull(Singleton<BackpackManager>.instance[900006]);       // the wardrobe's coupons are known items
            UIResourceGrid grid = dialog.items[1].GetComponentInChildren<UIResourceGrid>();
            Func<int, string> state = k => UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP2 + k];
            Assert.Equal("Check in once (1/1) " + state(1), grid[0].GetComponentInChildren<UILabel>().text);
            dialog.SendMessage("OnAchieveRewardClick");
            int res = 9, id = 0;
            Reply(4303).Clear().Pop(ref res).Pop(ref id);
            Assert.Equal(new[] { 0, 1 }, new[] { res, id });
            var states = (Dictionary<int, AchieveManager.AchieveState>)typeof(AchieveManager).GetField("_states", Any).GetValue(achieve);
            Assert.Equal(AchieveManager.AchieveState.Rewarded, states[1]);
            Run(0.2);
            Assert.Equal("Check in once (1/1) " + state(2), grid[0].GetComponentInChildren<UILabel>().text);
        }
    }

    // The seven-day achievement rewards a starred dress: the server tells the new star fashion (1513) and the
    // achievement screen pops the star-fashion gain with the stars won, the rank and the rise from the rank the hub was
    // told on entry (4th after a0, a1 and alice); nothing left, a tap says so.
    [Fact]
    public void StarredAchievementRewardPopsTheStarFashionGain()
    {
        using (var s = new Server(0, "--new-seven-day 7 --account a0:x --account a1:x"))
        {
            Singleton<AchieveInformationManager>.instance.streamReader = DataTests_Pack("Achieve.tsv");
            EnterHub(s);
            for (int day = 1; day <= 6; day++) Singleton<ClientSocket>.instance.SendMessage(5000, 10, day);
            Singleton<ClientSocket>.instance.SendMessage(5000, 8, 7);
            Singleton<AchieveManager>.instance.defalutTypeOpening = 1;
            Application.LoadLevel("StateAchievement");
            Run(1);
            GameObject dialog = GameObject.Find("UI Root (2D)/Camera/StateAchievement/PanelAchieve");
            dialog.SendMessage("OnAchieveRewardClick");
            Run(1.5);
            PanelStarEft gain = GameObject.Find("UI Root (2D)/Camera/StateAchievement/PopupParent").GetComponentInChildren<PanelStarEft>();
            Assert.Equal(new[] { string.Format(UserMgr.getInstance.languageReader[LanguageKey.STAR_UP_1], 2),
                string.Format(UserMgr.getInstance.languageReader[LanguageKey.STAR_UP_2], 1), string.Format(UserMgr.getInstance.languageReader[LanguageKey.STAR_UP_3], 3) },
                new[] { gain.LabelGetStar.text, gain.LabelCurRank.text, gain.LabelRankUP.text });
            Assert.Equal(2, UserMgr.getInstance.StarFashion);
            dialog.SendMessage("OnAchieveRewardClick");
            Assert.Contains(PromptDlg.getInstance.gameObjects, g => g != null
                && g.transform.Find("Label").GetComponent<UILabel>().text == UserMgr.getInstance.languageReader[LanguageKey.ACHIEVE_TIP_01]);
        }
    }

    // The type page has a button a type: once the main task is claimed, the second type's button (Achieve type 2)
    // opens that type's page, whose reward button claims "Claim a main task". The third type is a collection (the coat,
    // held, and the dress): its row opens the collection dialog, which its close button closes.
    [Fact]
    public void AchievementOfTheSecondTypeIsClaimedFromItsButton()
    {
        using (var s = new Server())
        {
            Singleton<AchieveInformationManager>.instance.streamReader = DataTests_Pack("Achieve.tsv");
            Singleton<SystemOpenManager>.instance.streamReader = DataTests_Pack("SystemOpen.tsv");
            EnterHub(s);
            UICamera.Tap(Find("PanelTask/ButtonGet"));
            Run(0.5);
            Find("PanelTask").SendMessage("GetReward");
            Singleton<AchieveManager>.instance.defalutTypeOpening = 0xff;
            Application.LoadLevel("StateAchievement");
            Run(1);
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/StateAchievement/PanelAchieve/PanelType/ButtonType2"));
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/StateAchievement/PanelAchieve/ButtonReward"));
            int res = 9, id = 0;
            Reply(4303).Clear().Pop(ref res).Pop(ref id);
            Assert.Equal(new[] { 0, 3 }, new[] { res, id });
            AchieveDialog dialog = GameObject.Find("UI Root (2D)/Camera/StateAchievement/PanelAchieve").GetComponent<AchieveDialog>();
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/StateAchievement/PanelAchieve/ButtonBack"));
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/StateAchievement/PanelAchieve/PanelType/ButtonType3"));
            Run(0.3);
            UIResourceGrid grid = dialog.items[2].GetComponentInChildren<UIResourceGrid>();
            Assert.Equal("Collect the Star Coat and the Star Dress (1/2) " + UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP2],
                grid[0].GetComponentInChildren<UILabel>().text);
            UICamera.Tap(grid[0]);
            Assert.True(dialog.items[3].activeSelf);
            UICamera.Tap(dialog.items[3].transform.Find("ButtonClose").gameObject);
            Assert.False(dialog.items[3].activeSelf);
        }
    }

    // The room screen as its creator enters it (the hub's way through the lobby is the room tests').
    static StateRoom EnterRoom(Server s)
    {
        EnterHub(s);
        ModelLocator.getInstance.MyCreateRoom = true;
        // the room's seat badges, a dependency the start scene lists for the room
        ((string[])typeof(AssetUpdate).GetField("gameObjectDependencies", Any).GetValue(AssetUpdate.instance))[(int)State.StateRoom] = "PlayerCharm/PlayerCharm";
        ModelLocator.getInstance.CurState = State.StateCommunityHall;
        Preload.PreloadScene(State.StateRoom);
        Assert.True(TestRepo.Until(() => Application.loadedLevelName == "StateRoom", 15));
        Run(1.5);
        return GameObject.Find("UI Root (2D)/Camera/Anchor - Center/StateRoom").GetComponent<StateRoom>();
    }

    // My dancer is built from my item codes: the body answers Create (its attachment points), the seat shows it,
    // and the blank wait motions are on its animation.
    [Fact]
    public void RoomDancerIsBuiltWithItsMotions()
    {
        using (var s = new Server())
        {
            EnterRoom(s);
            GameObject control = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/StateRoom/playerControl0");
            GameObject dancer = control.GetComponent<PlayerControl>().player;
            Assert.NotNull(dancer.GetComponent<Character>());
            Assert.Same(dancer, GameObject.Find("gq - root/Player1").GetComponent<UIAvatarShow>().avatar);
            Assert.True(TestRepo.Until(() => dancer.GetComponent<Animation>().GetClip("woman_daiji_00") != null, 10));
        }
    }

    // Flowers lift the charm level (a level a digit of the charm: a rose, 10 charm, level 3): the server tells it
    // (1021) and the room shows the charm-up effect and keeps the new level.
    [Fact]
    public void FlowerCharmRiseShowsTheCharmUp()
    {
        using (var s = new Server())
        {
            EnterRoom(s);
            UserMgr.getInstance._byCharmLevel = 1;
            Singleton<ClientSocket>.instance.SendMessage(700, 84, "bob", 800001, 1);
            Reply(1021);
            Run(0.5);
            Assert.Equal(3, UserMgr.getInstance._byCharmLevel);
            Assert.Equal("Charm up!", GameObject.Find("meili0024(Clone)").GetComponent<UILabel>().text);
        }
    }

    // The room's settings button opens the volume panel, which shows the user id once (in its clip, as the
    // hub's); closing it keeps the music volume (GameSetting.txt) and sends it with the invitation switch (727), whose
    // answer carries both back. Opened again, its update button closes it and the update panel shows the server's notes
    // (810) until its close button.
    [Fact]
    public void RoomSettingsPanelKeepsTheVolume()
    {
        using (var s = new Server(0, "--update-notice \"Version 301: new songs\""))
        {
            EnterRoom(s);
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor - Center/StateRoom/ButtonMusic"));
            GameObject panel = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelMusic");
            Run(0.2);
            Assert.Equal(UserMgr.getInstance.userID, panel.transform.Find("LabelUID").GetComponent<UILabel>().text);
            panel.transform.Find("BarMusic").GetComponent<UIScrollBar>().scrollValue = 0.3f;
            UICamera.Tap(panel.transform.Find("ButtonClose").gameObject);
            Assert.False(panel.activeSelf);
            Assert.Equal(30, UserMgr.getInstance.BGVolume);
            Assert.Equal("30", File.ReadAllLines(Path.Combine(Application.persistentDataPath, "GameSetting.txt"))[0]);
            int res = 9; byte volume = 0;
            Reply(728).Clear().Pop(ref res).Pop(ref volume);
            Assert.Equal(new[] { 0, 30 }, new[] { res, volume });
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor - Center/StateRoom/ButtonMusic"));
            UICamera.Tap(panel.transform.Find("ButtonUpdate").gameObject);
            Assert.False(panel.activeSelf);
            GameObject notes = panel.transform.parent.Find("PanelUpdate").gameObject;
            Assert.True(TestRepo.Until(() => notes.activeSelf, 5));
            Assert.Equal("Version 301: new songs", notes.transform.Find("Label").GetComponent<UILabel>().text);
            UICamera.Tap(notes.transform.Find("ButtonClose").gameObject);
            Assert.False(notes.activeSelf);
        }
    }

    // The SQLite history keeps at most 99 lines of a chat; older lines go first.
    [Fact]
    public void ChatHistoryKeepsTheNewest99Lines()
    {
        DateTime t0 = DateTime.Now.AddDays(1);
        for (int i = 0; i < 120; i++)
            Singleton<ChatHallManager>.instance.AddRoomInfo(5, "bob", 0, 0, "line " + i, t0.AddSeconds(i), true);
        var lines = SqliteManager.instance.GetAllChatData((int)ChatHallManager.ChatKeys.Room).FindAll(l => l.userIndex == 5);
        Assert.Equal(99, lines.Count);
        Assert.DoesNotContain(lines, l => l.sayText == "line 20");
        Assert.Contains(lines, l => l.sayText == "line 21");
    }

    // At the limit of the open chat's list the oldest line goes; the newest is read back last.
    [Fact]
    public void OpenChatDropsTheOldestLineAtTheLimit()
    {
        ChatHallManager hall = Singleton<ChatHallManager>.instance;
        int who = new System.Random().Next(20000, 30000);
        DateTime t0 = DateTime.Now;
        hall.AddPrivateInfo(who, "bob", 0, 0, "line 0", t0, true);
        hall.GetChatInfo(who, null, 1);
        for (int i = 1; i <= ChatHallManager.toplimit; i++)
            hall.AddPrivateInfo(who, "bob", 0, 0, "line " + i, t0.AddSeconds(i), true);
        List<ChatHallManager.ChatHallData> lines = hall.GetChatInfo(who, null, ChatHallManager.toplimit);
        Assert.Equal("line " + ChatHallManager.toplimit, lines[lines.Count - 1].sayText);
        Assert.Equal("line 2", lines[0].sayText);
    }

    // The room menu's counters from ML_MAILSTATE_ACK: 3 mails read "3" on a small ball, 12 open daily tasks
    // "12" on a wide one (scale 37), and the total ball "15".
    [Fact]
    public void UnreadCountersShowOnTheRoomMenu()
    {
        using (var s = new Server())
        {
            EnterHub(s);
            Application.LoadLevel("StateRoom");
            Run(1);
            StateRoom room = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/StateRoom").GetComponent<StateRoom>();
            room.SendMessage("MSG_ML_MAILSTATE_ACK", new Message(1800, 13).Push(0).Push(3).Push(0).Push((byte)0).Push(0)
                .Push((byte)0).Push((byte)0).Push(12).PushEnd(false));
            Assert.Equal(new[] { "3", "12", "15" }, new[] { room.MailCount.text, room.DailyTaskCount.text, room.UnreadCount.text });
            Assert.Equal(new[] { 25f, 37f, 37f }, new[] { room.RedBallMail.transform.localScale.x,
                room.RedBallDailyTask.transform.localScale.x, room.RedBall.transform.localScale.x });
        }
    }

    // "comment now" on the hub's store-rating prompt asks for the reward, which the server gives once.
    [Fact]
    public void StoreRatingRewardIsGivenOnce()
    {
        using (var s = new Server())
        {
            EnterHub(s);
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelBase/BtnComment"));
            Run(0.2);
            foreach (int given in new[] { 1, 0 })
            {
                Msg.message = null;
                UICamera.Tap(Find("PanelComment/ButtonNow"));
                int flag = 9;
                Reply(1331).Clear().Pop(ref flag);
                Assert.Equal(given, flag);
            }
        }
    }

    static System.Collections.IDictionary Assets()
    {
        return (System.Collections.IDictionary)typeof(AssetManager<GameObject>).GetField("_assets", Any)
            .GetValue(AssetManager<GameObject>.instance);
    }

    // The avatar's attachment points, as Character broadcasts a build, each ask for the bundle of the item worn
    // there (AvatarPart/Prefabs/<code>); an empty point asks for nothing and only counts itself done.
    [Fact]
    public void AvatarPointsAskForTheWornItems()
    {
        Host.Reset();
        Assets().Clear();
        Singleton<ItemInformationManager>.instance.streamReader = DataTests_Pack("Item.tsv");
        GameObject player = new GameObject("Player");
        player.AddComponent<AllBones>();
        foreach (PlayerPart part in new[] { PlayerPart.Coat, PlayerPart.Pants })
        {
            Attachment a = new GameObject(part.ToString()).AddComponent<Attachment>();
            a.transform.parent = player.transform;
            a.resourcePath = "AvatarPart/Prefabs";
            a.root = player;
            a.attachmentField = a.gameObject.AddComponent<AvatarPartField>();
            ((AvatarPartField)a.attachmentField).part = part;
        }
        var field = new PlayerField { parts = new int[21] };
        field.parts[(int)PlayerPart.Coat] = 100027;
        player.BroadcastMessage("Attach", field);
        Assert.Equal(new[] { "100027+100027" }, new List<string>((IEnumerable<string>)Assets().Keys));
        Assert.Equal("AvatarPart/Prefabs", AssetManager<GameObject>.instance.folder);
        Assert.Equal(1, field.parts[20]);
    }

    // An item icon is the item table's icon bundle under Avatar2D/ (the icon name before "_"); an item sharing
    // the shown icon loads nothing new, and clearing the name restores the cell's scale.
    [Fact]
    public void ItemIconLoadsTheTablesIconBundle()
    {
        Host.Reset();
        Assets().Clear();
        Singleton<ItemInformationManager>.instance.streamReader = DataTests_Pack("Item.tsv");
        ResourceLoad icon = new GameObject("Icon").AddComponent<ResourceLoad>();
        icon.basePath = "Avatar2D/";
        icon.resourceName = "100002";
        Assert.Equal("100001", icon.resourceName);
        Assert.Equal(0.828125f, icon.transform.localScale.x);
        icon.resourceName = "100001";
        Assert.Equal(new[] { "Avatar2D/100001+100001" }, new List<string>((IEnumerable<string>)Assets().Keys));
        icon.resourceName = "";
        Assert.Equal(1f, icon.transform.localScale.x, 4);
    }

    static byte[] DataTests_Pack(string name)
    {
        return (byte[])typeof(DataTests).GetMethod("Pack", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { name });
    }

    /// <summary>The game-server stand-in as a process (alice, bob and extra accounts), up once its port answers.</summary>
    sealed class Server : IDisposable
    {
        readonly Process p;
        public readonly int Port = TestRepo.FreePort();

        public Server(int extraAccounts = 0, string settings = "")
        {
            var args = new StringBuilder("\"" + TestRepo.ServerExe + "\" --tcp-port " + Port + " --http-port " + TestRepo.FreePort()
                + " --alive-seconds 600 --data \"" + DataFile("") + "\" --account alice:a1 --account bob:b2 " + settings);
            for (int i = 0; i < extraAccounts; i++) args.Append(" --account p" + i + ":x");
            p = Process.Start(new ProcessStartInfo("mono", args.ToString()) { UseShellExecute = false, RedirectStandardOutput = true });
            for (int i = 0; ; i++)
            {
                try { new TcpClient("127.0.0.1", Port).Close(); break; }
                catch (SocketException) { if (i > 100) throw; Thread.Sleep(50); }
            }
        }

        public void Dispose()
        {
            Singleton<ClientSocket>.instance.Close();       // before the server goes, so its end is not read as a drop
            if (!p.HasExited) p.Kill();
        }
    }
}
