using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine;
using Xunit;

// Try play, the guide and the new player's screens (NewDancer, StateNewPlayer/StatePlayer, the guide steps) from the first
// scene (StateUpdate) against the game-server stand-in, whose log shows the steps it keeps; then the rules they rest on.
[Collection("engine")]
public class NewPlayerTests : IDisposable
{
    const string Base = "UI Root (2D)/Camera/Anchor/PanelBase/";
    const string Guide = "UI Root (2D)/Camera/Anchor/Guide/";
    Process server;
    readonly StringBuilder log = new StringBuilder();

    public void Dispose()
    {
        Singleton<ClientSocket>.instance.Close();
        WebRequest.DefaultWebProxy = null;
        if (server != null && !server.HasExited) server.Kill();
    }

    static bool Until(Func<bool> done, double seconds = 40) { return TestRepo.Until(done, seconds); }

    static void Tap(string path) { UICamera.Tap(GameObject.Find(path)); TestRepo.Until(() => false, 0.3); }

    bool Logged(string text) { return Until(() => { lock (log) return log.ToString().Contains(text); }, 10); }

    // A fresh install and client at the login screen, the server started with the given settings.
    void ToLoginScreen(string serverArgs)
    {
        int tcpPort, httpPort;
        string gameData = TestRepo.NewInstall("newplayer");
        server = TestRepo.StartServer(gameData, "--account alice:secret1 " + serverArgs, log, out tcpPort, out httpPort);
        TestRepo.FreshClient();
        UserMgr.getInstance.NewPlayerStep = 0;
        Application.LoadLevel("StateUpdate");
        Assert.True(Until(() => Application.loadedLevelName == "StateLogin" && GameObject.Find(Base + "BtnTryPlay") != null));
        TestRepo.Until(() => false, 0.5);
    }

    // Logged in at that new-player step, a second into the hub.
    void InHubAtStep(int step)
    {
        ToLoginScreen("--new-player-step " + step);
        LogIn();
        Assert.True(Until(() => Application.loadedLevelName == "StateCommunityHall"));
        TestRepo.Until(() => false, 1);
    }

    void LogIn()
    {
        Tap(Base + "BtnLogin");
        GameObject.Find("UI Root (2D)/Camera/Anchor/PanelChange/UserNameLogin").GetComponent<UIInput>().text = "alice";
        GameObject.Find("UI Root (2D)/Camera/Anchor/PanelChange/PasswordLogin").GetComponent<UIInput>().text = "secret1";
        Tap("UI Root (2D)/Camera/Anchor/PanelChange/BtnOK");
    }

    // Try play makes a guest, who (with no step yet) takes the new dancer's two guide steps to the hub.
    [Fact]
    public void TryPlayReachesTheHubThroughTheNewDancersGuide()
    {
        ToLoginScreen("");
        Tap(Base + "BtnTryPlay");
        Assert.True(Until(() => Application.loadedLevelName == "NewDancer" && GameObject.Find(Guide + "BtnDance") != null));
        Tap(Guide + "BtnDance");
        Assert.True(Until(() => GameObject.Find(Guide + "BtnHall") != null));
        Assert.Null(GameObject.Find(Guide + "BtnDance"));
        Tap(Guide + "BtnHall");
        Assert.True(Until(() => Application.loadedLevelName == "StateCommunityHall"));
        Assert.True(Logged("new-player step 2"));
        Assert.Equal(2, UserMgr.getInstance.NewPlayerStep);
    }

    // A new account at step 0 logs in to the new dancer's screen; its first guide step is kept by the server.
    [Fact]
    public void NewAccountAtStepZeroLogsInToTheNewDancersGuide()
    {
        ToLoginScreen("--new-player-step 0");
        LogIn();
        Assert.True(Until(() => Application.loadedLevelName == "NewDancer" && GameObject.Find(Guide + "BtnDance") != null));
        TestRepo.Until(() => false, 0.5);
        Assert.NotNull(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGuide/Picture"));   // the arrival picture stays up
        Tap(Guide + "BtnDance");
        Assert.True(Logged("(alice) new-player step 1"));
        Assert.True(Until(() => GameObject.Find(Guide + "BtnHall") != null));
    }

    // A first-init account names its character with a random name from the table and goes on to the hub.
    [Fact]
    public void FirstInitAccountNamesItsCharacterAndReachesTheHub()
    {
        ToLoginScreen("--new-first-init 1");
        LogIn();
        UIInput name = null;
        Assert.True(Until(() => Application.loadedLevelName == "StateNewPlayer"
            && (name = GameObject.Find(Base + "InputName").GetComponent<UIInput>()).text.Length > 0));
        string chosen = name.text;
        Assert.Contains(TaskMgr.getInstance._discreteRandName.Values, row => chosen.StartsWith(row[1]));
        Tap(Base + "BtnOK");
        Assert.True(Until(() => Application.loadedLevelName == "StateCommunityHall"));
        Assert.True(Logged("(alice) named " + chosen));
        Assert.False(ModelLocator.getInstance.isFirstInit);
    }

    // At step 9 the hub's mail list shows the guide's hint as it closes; the hint moves the step to 10, and the
    // header hears of the new step: at the force guide's first step (guide id 1) the account button is switched off.
    [Fact]
    public void HubGuideHintMovesTheStepOn()
    {
        InHubAtStep(9);
        UserMgr.getInstance._nID = 1;   // as at the program's start (a garden visit reads the guide's id)
        const string Center = "UI Root (2D)/Camera/Anchor - Center/";
        Tap(Center + "ButtonMail");
        TestRepo.Until(() => false, 1);
        Tap(Center + "PanelMailList/ButtonClose");
        Assert.NotNull(GameObject.Find(Center + "TipTool"));
        Tap(Center + "TipTool");
        Assert.True(Logged("(alice) new-player step 10"));
        Assert.True(Until(() => UserMgr.getInstance.NewPlayerStep == 10, 5));
        Assert.Null(GameObject.Find(Center + "TipTool"));
        Assert.False(GameObject.Find(Center + "ButtonMyInfo").GetComponent<BoxCollider>().enabled);
    }

    // At step 45 planting a flower in the garden shows the guide's hint; the hint moves the step to 46. The
    // login screen's teaching button logs in through the form and goes straight to the garden.
    [Fact]
    public void GardenGuideHintMovesTheStepOn()
    {
        ToLoginScreen("--new-player-step 45");
        File.Delete(Application.persistentDataPath + "/UserInfo.txt");   // no saved account, as at a first start
        Tap(Base + "BtnTeach");
        Assert.True(Until(() => GameObject.Find("UI Root (2D)/Camera/Anchor/PanelChange/UserNameLogin") != null, 10));
        GameObject.Find("UI Root (2D)/Camera/Anchor/PanelChange/UserNameLogin").GetComponent<UIInput>().text = "alice";
        GameObject.Find("UI Root (2D)/Camera/Anchor/PanelChange/PasswordLogin").GetComponent<UIInput>().text = "secret1";
        Tap("UI Root (2D)/Camera/Anchor/PanelChange/BtnOK");
        const string Garden = "UI Root (2D)/Camera/Anchor - Center/PanelGarden/";
        Assert.True(Until(() => GameObject.Find(Garden + "Pots/GardenPot : 0/Pot") != null, 20));
        Tap(Garden + "Pots/GardenPot : 0/Pot");
        Tap(Garden + "PanelStudy/Flowers/ItemStudy : 0");
        Assert.True(Until(() => GameObject.Find("UI Root (2D)/Camera/Anchor - Center/TipTool") != null, 5));
        Tap("UI Root (2D)/Camera/Anchor - Center/TipTool");
        Assert.True(Logged("(alice) new-player step 46"));
    }

    // In the hub: the first NiuDan visit shows its help picture and the free capsule's hint (a draw hides it);
    // at step 23 closing the card lottery shows the guide's hint, which moves the step to 24.
    [Fact]
    public void NiuDanFirstUseHelpAndLotteryGuideHint()
    {
        InHubAtStep(23);
        ModelLocator.getInstance.SetByState(24, 0);   // NiuDan's first use, whatever an earlier test opened
        const string Economy = "UI Root (2D)/Camera/Anchor - Center/Economy/";
        Tap(Economy + "ButtonNiuDan");
        Assert.NotNull(GameObject.Find(Economy + "PanelNiuDan/NewPicture"));
        Assert.NotNull(GameObject.Find(Economy + "PanelNiuDan/ShowTip"));
        Tap(Economy + "PanelNiuDan/NewPicture/ButtonClose");
        Assert.Null(GameObject.Find(Economy + "PanelNiuDan/NewPicture"));
        Tap(Economy + "PanelNiuDan/ButtonCoinOne");
        Assert.Null(GameObject.Find(Economy + "PanelNiuDan/ShowTip"));
        Tap(Economy + "PanelNiuDan/ButtonReturn");
        Tap(Economy + "ButtonLottery");
        Tap(Economy + "PanelLottery/ButtonClose");
        Tap("UI Root (2D)/Camera/Anchor - Center/TipTool");
        Assert.True(Logged("(alice) new-player step 24"));
    }

    // MotionMgr loads 8 waiting motions for the new dancer (its VIP and miss motions too), 7 on other screens.
    [Fact]
    public void NewDancerLoadsEightWaitingMotionsOtherScreensSeven()
    {
        TestRepo.FreshClient();
        MonoBehaviour host = new GameObject("host").AddComponent<AssetUpdate>();
        foreach (State state in new[] { State.NewDancer, State.StateRoom })
        {
            for (int i = 0; i < 9; i++) MotionMgr.getInstance.SetMaleMotion(i, new AnimationClip());
            ModelLocator.getInstance.CurState = state;
            MotionMgr.getInstance.loadDaijiMaleMotionFromResources(host);
            Assert.Null(MotionMgr.getInstance.GetMaleMotion(6));
            Assert.Equal(state != State.NewDancer, MotionMgr.getInstance.GetMaleMotion(7) != null);
            Assert.NotNull(MotionMgr.getInstance.GetMaleMotion(8));
            MotionMgr.getInstance.DestroyMotionAssets();
        }
    }

    // ForceGuide: in NewDancer its end puts the button and its parent back on the 2D layer; in the lobby only the button.
    [Fact]
    public void ForceGuideEndRestoresLayersByScreen()
    {
        TestRepo.FreshClient();
        int guide = LayerMask.NameToLayer("GUIDE"), twoD = LayerMask.NameToLayer("2D");
        foreach (State state in new[] { State.NewDancer, State.StateLobby })
        {
            ModelLocator.getInstance.CurState = state;
            GameObject parent = new GameObject("Guide"), button = new GameObject("Btn");
            button.transform.parent = parent.transform;
            ForceGuide force = button.AddComponent<ForceGuide>();
            parent.layer = button.layer = guide;
            force.enabled = false;
            Assert.Equal(twoD, button.layer);
            Assert.Equal(state == State.NewDancer ? twoD : guide, parent.layer);
        }
    }

    // The random-name table is read after its two header lines; a male draws from the male column, a female from hers.
    [Fact]
    public void RandomNameTakesTheColumnOfThePlayersGender()
    {
        TestRepo.FreshClient();
        TaskMgr.getInstance._discreteRandName.Clear();
        GameObject go = new GameObject("StateNewPlayer");
        StateNewPlayer screen = go.AddComponent<StateNewPlayer>();
        screen.InputName = go.AddComponent<UIInput>();
        go.AddComponent<RandNameText>().importCSVStreamReader(File.ReadAllText(Path.Combine(TestRepo.Root, "src", "Data", "Random_name.txt")));
        string[][] rows = TaskMgr.getInstance._discreteRandName.Values.ToArray();
        Assert.Equal(6, rows.Length);
        foreach (byte gender in new byte[] { 1, 0 })
        {
            UserMgr.getInstance.Gender = gender;
            screen.RandPlayerName();
            Assert.Contains(rows, r => rows.Any(s => screen.InputName.text == r[1] + s[gender == 1 ? 2 : 3]));
        }
    }
}
