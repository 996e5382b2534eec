using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// From the program's start: StateUpdate loaded, frames run, taps, against the game-server stand-in
// started as a process on free ports (as LoginTests does).
[Collection("engine")]
public class StartJobsTests : IDisposable
{
    Process server;

    // A fresh install with the server writing its patchlist, then the start scene until the login screen.
    void ToLoginScreen(Action beforeStart = null, string serverArgs = "")
    {
        string gameData = TestRepo.NewInstall("startjobs");
        if (beforeStart != null) beforeStart();
        int tcpPort, httpPort;
        server = TestRepo.StartServer(gameData, "--account alice:secret1 " + serverArgs, null, out tcpPort, out httpPort);
        TestRepo.FreshClient();
        UserMgr.getInstance.isMusicPlaying = true;
        Application.LoadLevel("StateUpdate");
        Assert.True(Until(() => Application.loadedLevelName == "StateLogin" && GameObject.Find(Login) != null
            && UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_QUIT_TIP] != "STATE_LOGIN_QUIT_TIP"), "at " + Application.loadedLevelName);
        Until(() => false, 0.5);
    }

    const string Login = "UI Root (2D)/Camera/Anchor/PanelBase/BtnLogin";

    public void Dispose()
    {
        Singleton<ClientSocket>.instance.Close();
        WebRequest.DefaultWebProxy = null;
        if (server != null && !server.HasExited) server.Kill();
    }

    // Runs frames until done; the update's download question is answered OK, as a player would.
    static bool Until(Func<bool> done, double seconds = 40) { return TestRepo.Until(done, seconds); }

    static void Tap(string path) { UICamera.Tap(GameObject.Find(path)); Until(() => false, 0.3); }

    // The login screen starts a background song from the table (its silent placeholder bundle from the update)
    // on the BGMusic source; with music off a newly loaded song is held paused.
    [Fact]
    public void LoginScreenPlaysBackgroundSongAndMusicOffHoldsItPaused()
    {
        ToLoginScreen();
        AudioSource bg = GameObject.FindGameObjectWithTag("BGMusic").GetComponent<AudioSource>();
        MusicInfoManager songs = Singleton<MusicInfoManager>.instance;
        Assert.True(Until(() => bg.clip != null, 10));
        Assert.Equal(songs.GetSongNameByID(UserMgr.getInstance.nSongID).ToString(), bg.clip.name);
        Assert.True(bg.isPlaying);

        int other = songs.GetSongIdByName(songs.GetSongTitleByID(UserMgr.getInstance.nSongID) == "Morning Light" ? "City Beat" : "Morning Light");
        UserMgr.getInstance.isMusicPlaying = false;
        SingletonBehaviour<AssetUpdate>.instance.LoadMusicByID(bg, other, false);
        Assert.True(Until(() => bg.clip != null && bg.clip.name == songs.GetSongNameByID(other).ToString(), 10));
        Assert.False(bg.isPlaying);
        UserMgr.getInstance.isMusicPlaying = true;
    }

    // In the hub, once a song has ended the hub starts the next one (songs of 3 s).
    [Fact]
    public void HubPlaysTheNextSongWhenOneEnds()
    {
        ToLoginScreen(null, "--song-seconds 3");
        LogInToHub();
        AudioSource bg = GameObject.FindGameObjectWithTag("BGMusic").GetComponent<AudioSource>();
        Assert.True(Until(() => bg.clip != null && bg.time / bg.clip.length > 0.9f, 10));
        Assert.True(Until(() => bg.isPlaying && bg.time < 1f, 5));
    }

    // Back on the rank, talent, channel and room screens asks whether to quit; Cancel closes the question and
    // OK reaches that screen's ExitGame (the application quits).
    [Fact]
    public void BackKeyOnRankTalentChannelAndRoomAsksToQuit()
    {
        ToLoginScreen();
        LogInToHub();
        const string Notice = "UI Root (2D)/Camera/Anchor/PanelNotice";
        string[][] ways =
        {
            new[] { "BtnRank", "StateRank", "UI Root (2D)/Camera/StateRank/ButtonBack" },
            new[] { "BtnTalent", "StateTalent", "UI Root (2D)/Camera/StateTalent/ButtonBack" },
            new[] { "BtnChannel", "StateLobbySel", "UI Root (2D)/Camera/Anchor/PanelLobby/Grid/EventLobby_1/Button" },
        };
        try
        {
            foreach (string[] way in ways)
            {
                Tap("UI Root (2D)/Camera/Anchor/PanelBase/" + way[0]);
                Assert.True(Until(() => TestRepo.At(way[1]), 20), way[1]);
                Until(() => false, 1);
                BackAsksToQuit(Notice);
                Tap(way[2]);
                Assert.True(Until(() => TestRepo.At("StateCommunityHall"), 20));
                Until(() => false, 1);
            }
            Tap("UI Root (2D)/Camera/Anchor/PanelBase/BtnLobby");
            Assert.True(Until(() => TestRepo.At("StateLobby") && GameObject.Find("UI Root (2D)/Camera/Anchor/ButtonCreate") != null, 20));
            Until(() => false, 1);
            Tap("UI Root (2D)/Camera/Anchor/ButtonCreate");
            Assert.True(Until(() => TestRepo.At("StateRoom"), 20));
            Until(() => false, 1);
            BackAsksToQuit("UI Root (2D)/Camera/Anchor - Center/PanelNotice");
        }
        finally { Application.quitRequested = false; }
    }

    static void BackAsksToQuit(string notice)
    {
        Host.PressKey(KeyCode.Escape);
        Until(() => false, 0.2);
        GameObject panel = GameObject.Find(notice);
        Assert.Equal(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_197], panel.GetComponent<NoticeDlg>().text.text);
        Tap(notice + "/ButtonCancel");
        Assert.False(panel.activeSelf);
        Assert.False(Application.quitRequested);
        Host.PressKey(KeyCode.Escape);
        Until(() => false, 0.2);
        Tap(notice + "/ButtonOK");
        Assert.True(Application.quitRequested, Application.loadedLevelName);
        Application.quitRequested = false;
    }

    void LogInToHub()
    {
        Tap(Login);
        GameObject.Find("UI Root (2D)/Camera/Anchor/PanelChange/UserNameLogin").GetComponent<UIInput>().text = "alice";
        GameObject.Find("UI Root (2D)/Camera/Anchor/PanelChange/PasswordLogin").GetComponent<UIInput>().text = "secret1";
        Tap("UI Root (2D)/Camera/Anchor/PanelChange/BtnOK");
        Assert.True(Until(() => Application.loadedLevelName == "StateCommunityHall"));
        Until(() => false, 1);   // the hub settles before the player leaves it
    }

    // The start hands the config zip's announcement table to AnnounceManager, which keeps the shown rows and
    // loads their pictures.
    [Fact]
    public void StartLoadsAnnouncementsFromConfigZip()
    {
        AnnounceManager announce = Singleton<AnnounceManager>.instance;
        ToLoginScreen(() => { announce.clear(); announce.isLoadFinish = false; announce._curLoadPicIndex = 0; });
        Assert.Equal(2, announce.AnnounceCount);
        Assert.True(announce.isLoadFinish);
        Assert.NotNull(announce[0].atlas);
    }

    // A config version above the client's asks to download the new version; OK starts the device's download,
    // whose progress the update panel follows with the login buttons locked; when it is finished OBB.txt is written.
    [Fact]
    public void NewClientVersionDownloadsAndWritesObb()
    {
        ToLoginScreen(null, "--ios-ver 1");
        StateLogin login = StateLogin.instance;
        Assert.Equal(UserMgr.getInstance.languageReader[LanguageKey.VER_UPD_TIP], login.NoticeText.text);
        Tap("UI Root (2D)/Camera/Anchor/PanelNotice/ButtonOK");
        Assert.True(Until(() => login.ProgressBar.sliderValue >= 0.2f, 10));
        Assert.True(login.PanelUpdate.activeSelf);
        Assert.False(login.BtnLogin.collider.enabled);
        string obb = Application.persistentDataPath + "/OBB.txt";
        Assert.True(Until(() => File.Exists(obb), 10));
        Assert.False(login.PanelUpdate.activeSelf);
        Assert.Equal(UserMgr.getInstance.ResVersion.ToString(), File.ReadAllText(obb).Trim());
    }

    // From the hub, its channel button opens the channel screen, whose grids make a row for each of the server's
    // planets and of the first planet's channels, with their fullness; a planet with fewer channels shows fewer rows;
    // choosing one goes back to the hub. Its back button returns to the login screen.
    [Fact]
    public void ChannelScreenListsChannelsAndSwitchGoesToHub()
    {
        ToLoginScreen(null, "--planets Orchid,Tulip,Lotus,Daisy --channels 9,9,9,4");
        LogInToHub();

        Tap("UI Root (2D)/Camera/Anchor/PanelBase/BtnChannel");
        const string Planet = "UI Root (2D)/Camera/Anchor/PanelPlant/GridPlant/EventPlant_";
        const string Row = "UI Root (2D)/Camera/Anchor/PanelLobby/Grid/EventLobby_";
        Assert.True(Until(() => Application.loadedLevelName == "StateLobbySel" && GameObject.Find(Row + "8/LabelName") != null
            && GameObject.Find(Row + "8/LabelName").GetComponent<UILabel>().text == "Channel 9", 20),
            Application.loadedLevelName + " " + ModelLocator.getInstance.isLoadingLevel + " " + ModelLocator.getInstance.LoadName);
        Assert.Equal("Daisy", GameObject.Find(Planet + "3/Label").GetComponent<UILabel>().text);
        Assert.Equal(2, GameObject.Find(Row + "1/LabelNum").GetComponent<TweenRoll>().to);
        Assert.Equal(1f / 200, GameObject.Find(Row + "0/Plane").GetComponent<Cycle>().precentage);
        Assert.Equal(0f, GameObject.Find(Row + "1/Plane").GetComponent<Cycle>().precentage);

        Tap(Planet + "3/Button");
        Assert.Equal(4, GameObject.Find(Row + "3/LabelNum").GetComponent<TweenRoll>().to);
        Assert.Null(GameObject.Find(Row + "4"));
        Tap(Planet + "1/Button");
        Assert.Equal(9, GameObject.Find(Row + "8/LabelNum").GetComponent<TweenRoll>().to);
        Tap(Row + "8/Button");
        Assert.True(Until(() => TestRepo.At("StateCommunityHall")));   // a tap while the hub still loads starts no other preload
        Assert.Equal(State.StateLobbySel, ModelLocator.getInstance.PreState);

        Tap("UI Root (2D)/Camera/Anchor/PanelBase/BtnChannel");   // back from the channel screen: the login screen
        Assert.True(Until(() => TestRepo.At("StateLobbySel") && GameObject.Find(Row + "8") != null, 20));
        Tap("UI Root (2D)/Camera/Anchor/ButtonBack");
        Assert.True(Until(() => Application.loadedLevelName == "StateLogin" && GameObject.Find(Login) != null));
    }
}
