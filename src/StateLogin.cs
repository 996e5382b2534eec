/*
 * Drives the game's login screen, from loading start-up data to handing off to the next scene.
 * Awake loads language and filter data and subscribes to platform SDK events. Start reads the
 * patch list to copy the recommended server into the static Msg fields, restores settings and the
 * background-music object, and starts or defers the platform login. Most button actions open a
 * connection through the NetControl object, wait each frame until ClientSocket reports connected,
 * then send a Login message. The MSG_* handlers pop reply fields in a fixed order, store them in
 * UserMgr and ModelLocator, and pick the next scene through PreState, CurState, LoadName and
 * Preload.PreloadScene.
 */
using UnityEngine;
using System;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

using cn.sharesdk.unity3d;
using BehaviorControl;
using Protocol;

/// <summary>
/// Login scene component; the static instance field points at the live copy so that the static
/// helpers below can reach its panels and buttons.
/// </summary>
public class StateLogin : EventBehaviour
{
    private class StateLoginData
    {
    }

    private StateLoginData data = new StateLoginData();
    public GameObject[] StateLoginObject;
    private GameObject RootUI;
    public UILabel ResourcesLabel;
    public GameObject PanelLogin;
    public GameObject PanelNotice;
    public GameObject PanelChange;
    public GameObject PanelWaiting;
    public GameObject PanelPatchList;
    public GameObject PanelUpdate;
    public GameObject PatchListBG;
    public UIInput UserName;
    public UIInput Password;
    public UIInput UserNameLogin;
    public UIInput PasswordLogin;
    public UILabel NoticeText;
    /// <summary>
    /// Set only by GoToStateTeach; when true, a successful channel reply for a player who is not
    /// new leads to StateGarden instead of StateCommunityHall.
    /// </summary>
    private bool GoToGarden = false;
    /// <summary>
    /// Latch that makes Update show the no-network prompt only once for this component, however
    /// many frames stay offline.
    /// </summary>
    private bool ShowNotNet = false;
    public GameObject BtnWeb;
    public GameObject BtnLogin;
    public GameObject BtnChange;
    public GameObject PeoplePic;
    public GameObject LogoPic;
    public UISlider ProgressBar;
    public UILabel web;
    /// <summary>
    /// Set by UpdatePatcher and cleared by CloseUpdate or when the download reports it has
    /// finished; on Android OnGUI shows download progress only while it is true.
    /// </summary>
    private bool needUpdate = false;
    public UILabel updateText;
    /// <summary>
    /// Filled from the login reply; when it and the first-init flag are both zero, both reply
    /// handlers route the player to the NewDancer scene.
    /// </summary>
    private ushort wNewPlayerStep;
    private bool isLoadConfigWait = false;
    private bool needDownLoad = false;
    public UILabel LabelUpdateConfigTip;
    private bool isStartInit = false;
    /// <summary>
    /// Set through the static serverClose; Update shows the server notice once and marks
    /// isServerCloseTipShow, and CloseServerTipShow clears both flags so a later close can show
    /// again.
    /// </summary>
    public bool isServerCloseTip = false;
    public bool isServerCloseTipShow = false;
    /// <summary>
    /// True while StartMusic loads a track from disk; Update will not start another track during
    /// that time.
    /// </summary>
    public bool isPrepareSong = false;
    public Popup popupTips;

    /// <summary>
    /// Starts at -1; when the download finishes, OnGUI calls combineApk only if this holds some
    /// other value.
    /// </summary>
    private int obbVersion = -1;
    /// <summary>
    /// Java class handle created in Start; UpdatePatcher, CloseUpdate and OnGUI call static methods
    /// on it, so they depend on Start having run first.
    /// </summary>
    private AndroidJavaClass down;

    public GameObject PanelNoticeLoad;
    public UILabel NoticeLoadLabel;
    private int portIndex = 0;

    /// <summary>
    /// Records Time.time at the moment LoginOKYield begins connecting for a login.
    /// </summary>
    private float EmailTime;

    public static bool isLoadMotionFinish = false;
    /// <summary>
    /// Set in Awake; loadFinish and serverClose dereference it, so it must be assigned before
    /// either is called.
    /// </summary>
    public static StateLogin instance = null;

    /// <summary>
    /// Runs before Start, so instance and NoticeDlg.instance exist when Start calls loadFinish. It
    /// subscribes six handlers to static PlatformListener events, and OnDestroy removes the same
    /// six, so the two lists must change together or a destroyed screen keeps receiving callbacks.
    /// OnError serves both error events.
    /// </summary>
    void Awake()
    {        
        Singleton<LoginLog>.instance.log_flag = true;
        // Publishes the notice panel's dialog through NoticeDlg.instance; the startup-error branch
        // of the channel reply reaches it through this static.
        NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>();
        instance = this;

        UserMgr.getInstance.ReadLanguages(this);
        UserMgr.getInstance.SensitiveFilterInit(this);

        PlatformListener.OnInitSuccessHandler += OnInitSuccess;
        PlatformListener.OnLoginSuccessHandler += OnLoginSuccess;
        PlatformListener.OnLogoffSuccessHandler += OnLogoffSuccess;
        PlatformListener.OnMemberCenterBackHandler += OnMemberCenterBackHandler;
        PlatformListener.OnErrorHandler += OnError;
        PlatformListener.OnLoginErrorHandler += OnError;

        // Shows AssetUpdate's version code on the resources label through the label's param.
        ResourcesLabel.param = SingletonBehaviour<AssetUpdate>.instance.versionCode;

        // Clears activity-task, avatar and model state from earlier play; Start clears the first
        // two again after its own loading steps.
        Singleton<ActivityTaskInformationManager>.instance.Reset();
        UserMgr.getInstance.ResetAvatar();
        ModelLocator.getInstance.Reset();
    }

    // Use this for initialization
    void Start()
    {
        Singleton<LoginLog>.instance.AddDeviceInfo();

        // The label is found by a fixed hierarchy path, so renaming any object on that path makes
        // Find return null and GetComponent throw. The localized format receives MVersion and
        // SVersion as its two arguments.
        GameObject.Find("UI Root (2D)/Camera/Anchor - TopLeft/PanelBase/ProgramLabel").GetComponent<UILabel>().text
			= string.Format(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_ASIA_111], UserMgr.getInstance.MVersion, UserMgr.getInstance.SVersion);

        //加载舞动旋律
        Singleton<AssetManager<TextAsset>>.instance.folder = "Data";
        // Loads the Charm text asset from the Data folder; OnTextLoadFinish passes its text to
        // TitleInfoManager and then unloads it.
        Singleton<AssetManager<TextAsset>>.instance.LoadAsset(this, "Charm", OnTextLoadFinish);

        // Only on platforms without an SDK login, and only when UserInfo.txt exists, are stored
        // credentials restored; StartGame later uses them to log in without asking.
        if (Singleton<Platform>.instance.IsNoLoginPlatform() && File.Exists(Application.persistentDataPath + "/UserInfo.txt"))
        {
            UserMgr.getInstance.ReadUserInfo();
        }

        ShareSDKManger.getInstance.openShareSDK();

        // Turns the main button colliders back on through the static helper, which relies on the
        // instance set in Awake.
        loadFinish();

        // Copies the recommended server's name, address, first port and server id into Msg, where
        // the connection code reads them. LoadPatch repeats this after rewriting the patch list,
        // so these values hold only until that coroutine finishes.
        UserMgr.getInstance.ReadPatch();
        Msg.name = UserMgr.getInstance.ReadPatchInfo(UserMgr.getInstance.RecommendServer).name;
        Msg.address = UserMgr.getInstance.ReadPatchInfo(UserMgr.getInstance.RecommendServer).address;
        Msg.port = UserMgr.getInstance.ReadPatchInfo(UserMgr.getInstance.RecommendServer).port[0];
        Msg.serverID = UserMgr.getInstance.ReadPatchInfo(UserMgr.getInstance.RecommendServer).serverID;

        web.gameObject.SetActive(true);
        web.text = Msg.name;
        BtnLogin.SetActive(true);
        // A first value for the change-account button; Update recomputes it every frame under
        // wider conditions.
        BtnChange.SetActive(Singleton<Platform>.instance.IsNoLoginPlatform());
        // For every platform except the two named here, a session still marked Logined is logged
        // out and reset to Inited, so the check below starts a fresh SDK login.
        if (Singleton<Platform>.instance.platform.platformName != "91" && Singleton<Platform>.instance.platform.platformName != "DuoKu")
        {
            if (Singleton<Platform>.instance.state == Platform.State.Logined)
            {
                Singleton<Platform>.instance.platform.hideFloatBar();
                Singleton<Platform>.instance.platform.logout();
                Singleton<Platform>.instance.state = Platform.State.Inited;
            }
        }
        // When the SDK is initialized, login is requested and its result arrives in
        // OnLoginSuccess. Otherwise NewLoginFun lets StartGame connect directly, and the state is
        // forced to Inited so StartGame accepts the press.
        if (Singleton<Platform>.instance.state == Platform.State.Inited)
        {
            Singleton<Platform>.instance.platform.login();
        }
        else
        {
            NewLoginFun = true;

            //非移动游戏设置为初始化完成，360和移动登录明显相对晚于页面打开
            Singleton<Platform>.instance.state = Platform.State.Inited;
        }

        // Runs in the background and may change Msg and the server label after Start returns.
        StartCoroutine(LoadPatch());

        down = new AndroidJavaClass("com.unity3d.util.Download");
        // On the first run a default GameSetting.txt is written; on later runs the saved one is
        // read.
        if (!File.Exists(Application.persistentDataPath + "/GameSetting.txt"))
        {
            UserMgr.getInstance.WriteGameSetting();
        }
        else
        {
            UserMgr.getInstance.ReadGameSetting();
        }

        //初始化启动BGM
        GameObject[] go = GameObject.FindGameObjectsWithTag("BGMusic");
        // Keeps exactly one BGMusic object across scene loads. If more than one is found, the
        // second returned is destroyed and the first is kept. The scene must hold at least one
        // tagged object, because go[0] is indexed either way.
        if (go.Length > 1)
        {
            DestroyImmediate(go[1]);
            DontDestroyOnLoad(go[0]);
        }
        else
        {
            DontDestroyOnLoad(go[0]);
        }
        // Loads the chosen background song into the kept AudioSource; Update calls the same loader
        // again when a track nears its end.
        int SelectID = Singleton<MusicInfoManager>.instance.BgmSongID();
        var junk = go[0].GetComponent<AudioSource>();
        SingletonBehaviour<AssetUpdate>.instance.LoadMusicByID(junk, SelectID, false);

        HideSceneLoad.ShowScene = true;

        UserMgr.getInstance.ResetAvatar();
        Singleton<ActivityTaskInformationManager>.instance.Reset();

        //客户端有新版本(配置里的版本号更大)：确定后下载(UpdatePatcher)
        if (UserMgr.getInstance.IsJump())
        {
            // Gives UpdatePatcher to the notice panel as its function name. ExitGame,
            // CloseServerTipShow and ReLoginServer are handed over the same way, and all of them
            // are methods of this component.
            PanelNotice.SetActive(true);
            PanelNotice.SendMessage("SetFunctionName", "UpdatePatcher");
            NoticeText.text = UserMgr.getInstance.languageReader[LanguageKey.VER_UPD_TIP];
        }
    }

    /// <summary>
    /// Callback for the Charm asset: hands its text to TitleInfoManager, then unloads the asset
    /// with the same callback, which OnDestroy also does in case loading never finished.
    /// </summary>
    private void OnTextLoadFinish(TextAsset asset, object[] args)
    {
        TextAsset ta = asset;
        Singleton<TitleInfoManager>.instance.streamReader = ta.text;
        ta = null;

        Singleton<AssetManager<TextAsset>>.instance.Unload("Charm", OnTextLoadFinish);
    }

    /// <summary>
    /// Sets ShareSDK's callback object, opens the SDK, and registers the platform's WeChat app id
    /// through one table for both WeChat session and moments sharing.
    /// </summary>
    public void initShareSDK()
    {
        cn.sharesdk.unity3d.ShareSDK.setCallbackObjectName("DataEye");
		cn.sharesdk.unity3d.ShareSDK.open("YOUR_SHARESDK_APP_KEY");
        Hashtable wechatDic = new Hashtable();
        wechatDic.Add("app_id", Singleton<Platform>.instance.platform.weChatId);
        cn.sharesdk.unity3d.ShareSDK.setPlatformConfig(PlatformType.WeChatSession, wechatDic);
        cn.sharesdk.unity3d.ShareSDK.setPlatformConfig(PlatformType.WeChatMoments, wechatDic);
    }

    /// <summary>
    /// Reads the local patchlist file through a file URL and, if that succeeds, writes its bytes
    /// back to the same path before UserMgr parses it. The recommended server is then applied to
    /// Msg again. If MyPatch.txt exists, it is parsed and read, and the label is refreshed from
    /// Msg.name. On failure only a debug log is written.
    /// </summary>
    IEnumerator LoadPatch()
    {
        string pathName = Application.persistentDataPath + "/MyPatch.txt";
        string patchListpathName = Application.persistentDataPath + "/patchlist";
        using (WWW www = new WWW("file:///" + patchListpathName))
        {
            yield return www;
            if (www.error == null)
            {
                if (File.Exists(patchListpathName))
                {
                    File.Delete(patchListpathName);
                }
                // The file was deleted just above, so this check passes and the read bytes are
                // always written back.
                if (!File.Exists(patchListpathName))
                {
                    File.WriteAllBytes(patchListpathName, www.bytes);
                }
                UserMgr.getInstance.ReadPatch();
                Msg.name = UserMgr.getInstance.ReadPatchInfo(UserMgr.getInstance.RecommendServer).name;
                Msg.address = UserMgr.getInstance.ReadPatchInfo(UserMgr.getInstance.RecommendServer).address;
                Msg.port = UserMgr.getInstance.ReadPatchInfo(UserMgr.getInstance.RecommendServer).port[0];
                Msg.serverID = UserMgr.getInstance.ReadPatchInfo(UserMgr.getInstance.RecommendServer).serverID;
                string text = www.text;
                // Splits the patch text on '/' and then '-'; for "a-b/c" the first piece is "a".
                // The next line replaces the label with Msg.name.
                string[] eventPatch = text.Split('/');
                web.text = eventPatch[0].Split('-')[0];
                web.text = Msg.name;

                string path = Application.persistentDataPath;
                string filename = path + "/MyPatch.txt";
                FileInfo file = new FileInfo(filename);
                if (file.Exists)
                {
                    UserMgr.getInstance.ParseMyPatch();
                }
                // Checks for the file again after ParseMyPatch, so ReadMyPatch runs only if the
                // file is still present.
                file = new FileInfo(filename);
                if (file.Exists)
                {
                    UserMgr.getInstance.ReadMyPatch();
                    web.text = Msg.name;
                }

                //子渠道登录时调用
                Singleton<Platform>.instance.platform.autoShowLoginView();
            }
            else
            {
                Singleton<LogManager>.instance.DebugLog("fail readPatch");
            }
        }
    }

    /// <summary>
    /// Plays Music/&lt;song name&gt;.mp3 from persistent data for the given song id. isPrepareSong
    /// keeps Update from starting another load meanwhile. If loading fails, the previous clip plays
    /// again. Looping is turned off so that Update's end-of-track check can move on.
    /// </summary>
    IEnumerator StartMusic(int rand, AudioSource audiosource)
    {
        string songfilename = Singleton<MusicInfoManager>.instance.GetSongNameByID(rand).ToString() + ".mp3";
        isPrepareSong = true;

        using (WWW www = new WWW("file:///" + Application.persistentDataPath + "/Music/" + songfilename))
        {
            yield return www;
            if (www.error == null)
            {
                audiosource.clip = www.audioClip;
            }
            audiosource.Play();
            audiosource.loop = false;
            isPrepareSong = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Singleton<ClientSocket>.instance.responseList.Count > 0)
        {
            string str = string.Empty;
            foreach (int value in Singleton<ClientSocket>.instance.responseList)
            {
                str += value + ";";
            }
        }
        // Shows the no-network prompt once and makes sure the login button is visible.
        if (!ModelLocator.getInstance.ConnectNet && !ShowNotNet)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_175], new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
            ShowNotNet = true;

            BtnLogin.SetActive(true);
        }
        // && binds tighter than ||, so the Logined state check applies only to needLogoff. For
        // example, with needSwitchAccount true the button shows in any state, while needLogoff
        // alone shows it only after login.
        BtnChange.SetActive(Singleton<Platform>.instance.IsNoLoginPlatform() || Singleton<Platform>.instance.platform.needSwitchAccount || Singleton<Platform>.instance.platform.needLogoff && Singleton<Platform>.instance.state == Platform.State.Logined);

        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the back key opens a quit confirmation whose function name is ExitGame.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                PanelNotice.SetActive(true);
                PanelNotice.SendMessage("SetFunctionName", "ExitGame");
                NoticeText.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_QUIT_TIP];
            }
        }
        // Shows the server's notice once, in an OK-only dialog that calls CloseServerTipShow,
        // hides the change panel and unlocks the login buttons.
        if (isServerCloseTip && !isServerCloseTipShow)
        {
            isServerCloseTipShow = true;
            PanelChange.SetActive(false);
            PanelNotice.SetActive(true);
            PanelNotice.SendMessage("SetFunctionName", "CloseServerTipShow");
            NoticeText.text = UserMgr.getInstance.serverNotice;
            PanelNotice.GetComponent<NoticeDlg>().showDlgState(NoticeDlgState.STATE_OK_ONLY);
            foreach (var panelBtn in PanelLoginBtns)
            {
                if (panelBtn.GetComponent<BoxCollider>() != null)
                {
                    panelBtn.GetComponent<BoxCollider>().enabled = true;
                }
            }
        }

        //自动播放音乐
        int SelectID = Singleton<MusicInfoManager>.instance.BgmSongID();
        GameObject go = GameObject.FindGameObjectWithTag("BGMusic");
        AudioSource junk = go.GetComponent<AudioSource>();
        if (junk.clip != null && junk.clip.length > 0 && (junk.time / junk.clip.length) > 0.99f && !isPrepareSong)
        {
            SingletonBehaviour<AssetUpdate>.instance.LoadMusicByID(junk, SelectID, false);
        }
    }

    /// <summary>
    /// Clears both server-close flags and tells the NetControl object to run OnDestroy. RootUI is
    /// assigned only by the connection coroutines, so one of them must have run first.
    /// </summary>
    void CloseServerTipShow()
    {
        isServerCloseTipShow = false;
        isServerCloseTip = false;
        RootUI.SendMessage("OnDestroy");
    }

    /// <summary>
    /// On Android while a download is active, shows the update panel and maps the Java progress
    /// percentage onto the slider; 45 becomes 0.45. When the download reports finished, it hides
    /// the panel, writes the OBB file and stops polling.
    /// </summary>
    private void OnGUI()
    {
        if (Application.platform == RuntimePlatform.Android && needUpdate)
        {
            PanelUpdate.SetActive(true);
            ProgressBar.gameObject.SetActive(true);
            ProgressBar.sliderValue = (float)down.CallStatic<int>("GetProgress") / 100;
            if (down.CallStatic<bool>("GetfinishUpdate"))
            {
                PanelUpdate.SetActive(false);
                UserMgr.getInstance.WriteOBBFile();
                needUpdate = false;
                if (obbVersion != -1)
                {
                    down.CallStatic("combineApk");
                }
            }
        }
    }

    /// <summary>
    /// Undoes Awake's six event subscriptions, stops this component's coroutines and releases the
    /// language, filter and Charm data it loaded.
    /// </summary>
    void OnDestroy()
    {
        PlatformListener.OnInitSuccessHandler -= OnInitSuccess;
        PlatformListener.OnLoginSuccessHandler -= OnLoginSuccess;
        PlatformListener.OnLogoffSuccessHandler -= OnLogoffSuccess;
        PlatformListener.OnMemberCenterBackHandler -= OnMemberCenterBackHandler;
        PlatformListener.OnErrorHandler -= OnError;
        PlatformListener.OnLoginErrorHandler -= OnError;

        StopAllCoroutines();
        UserMgr.getInstance.UnloadLanguages();
        UserMgr.getInstance.UnloadSensitive();

        //卸载舞动旋律
        Singleton<AssetManager<TextAsset>>.instance.Unload("Charm", OnTextLoadFinish);
    }

    /// <summary>
    /// True once an SDK login succeeds, or when Start found the SDK not yet initialized; StartGame
    /// then connects directly instead of asking the platform to log in.
    /// </summary>
    private bool NewLoginFun = false;
    /// <summary>
    /// Buttons whose BoxColliders are re-enabled after login replies, logoff and server notices;
    /// entries without a BoxCollider are skipped.
    /// </summary>
    public GameObject[] PanelLoginBtns;

    /// <summary>
    /// Marks the SDK as initialized, which StartGame requires before it acts on a press.
    /// </summary>
    void OnInitSuccess(string json)
    {
        //初始化完成
        Singleton<Platform>.instance.state = Platform.State.Inited;
    }

    /// <summary>
    /// After an SDK login, unlocks the login buttons, enables the direct connection path and shows
    /// the change button only if the platform supports switching accounts or logging off.
    /// </summary>
    void OnLoginSuccess(string json)
    {
        foreach (var panelBtn in PanelLoginBtns)
        {
            if (panelBtn.GetComponent<BoxCollider>() != null)
            {
                panelBtn.GetComponent<BoxCollider>().enabled = true;
            }
        }
        NewLoginFun = true;
        BtnChange.SetActive(Singleton<Platform>.instance.platform.needSwitchAccount || Singleton<Platform>.instance.platform.needLogoff);
    }

    /// <summary>
    /// After logoff, unlocks the buttons and asks the platform to log in again.
    /// </summary>
    void OnLogoffSuccess(string json)
    {
        //注销成功，弹出sdk登录窗口
        foreach (var panelBtn in PanelLoginBtns)
        {
            if (panelBtn.GetComponent<BoxCollider>() != null)
            {
                panelBtn.GetComponent<BoxCollider>().enabled = true;
            }
        }
        Singleton<Platform>.instance.platform.login();
    }

    //用户中心返回监听
    void OnMemberCenterBackHandler(string json)
    {
    }

    /// <summary>
    /// Receives both the general error event and the login error event and ignores both.
    /// </summary>
    void OnError(string json)
    {

    }

    /// <summary>
    /// Handles the server's login reply. The result code comes first, and on success nine fields
    /// follow in an order that must match the server. A new player with step 0 goes to NewDancer
    /// and returns at once, which skips the Logined state and the button unlock at the end. A
    /// first-init player goes to StateNewPlayer. Each other success only shows the waiting panel
    /// here. Most failures show a prompt and restart the connection through NetControl.
    /// </summary>
    void MSG_LOGIN_ACK(Message msg)
    {
        PanelWaiting.SetActive(false);

        //write myPatch
        UserMgr.getInstance.WriteMyPatch();

        msg.Clear();

        int ret = 0;
        string szKey = string.Empty;
        int resourceVersion = 0;
        int gameVersion = 0;
        byte isFirstInit = 0;
        string ServerCode = string.Empty;

        msg.Pop<int>(ref ret);
        Singleton<LogManager>.instance.DebugLog("###################Login RET: + " + ret + " + ########################");

        if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_SUCCESS)
        {
            byte IsFirstLogin = 0;
            UserMgr.getInstance.isbolt = false;
            UserMgr.getInstance.isDisconnect = false;
            msg.Pop<string>(ref UserMgr.getInstance.userId).Pop<int>(ref resourceVersion).Pop<int>(ref gameVersion)
                .Pop<byte>(ref isFirstInit).Pop<string>(ref ModelLocator.getInstance.strIpPort).Pop<string>(ref ModelLocator.getInstance.refreshToken)
                    .Pop<ushort>(ref wNewPlayerStep).Pop<byte>(ref IsFirstLogin).Pop<string>(ref ServerCode);

            ModelLocator.getInstance.ServerCode = ServerCode;
            UserMgr.getInstance.NewPlayerStep = wNewPlayerStep;

            // On the named platform, the SDK's registration hook is called for an account's first
            // login.
            if (Singleton<Platform>.instance.platform.platformName == "TianYi" && IsFirstLogin == 1)
            {
                AndroidPlatform AP = (AndroidPlatform)Singleton<Platform>.instance.platform;
                AP.InvokeMethod("onRegist");
            }

            // The numeric part after the first '_' of the user id becomes openappid and UserIndex;
            // "x_1024" gives 1024. An id without '_' throws IndexOutOfRangeException, and a
            // non-numeric part throws FormatException.
            ModelLocator.getInstance.openappid = UserMgr.getInstance.userId.Split('_')[1];
            UserMgr.getInstance.UserIndex = int.Parse(ModelLocator.getInstance.openappid);
            ModelLocator.getInstance.isFirstInit = (isFirstInit == 1) ? true : false;

            // Keeps the entered name and password in UserMgr, and on platforms without an SDK
            // login also saves them to disk.
            UserMgr.getInstance.username = UserNameLogin.text;
            UserMgr.getInstance.UserID = UserMgr.getInstance.userId;
            UserMgr.getInstance.Password = PasswordLogin.text;

            if (Singleton<Platform>.instance.IsNoLoginPlatform())
            {
                UserMgr.getInstance.WriteUserInfo();
            }

            if (isFirstInit == 0 && wNewPlayerStep == 0)
            {
                Singleton<LogManager>.instance.DebugLog("###################Login To NewDancer########################");
                ModelLocator.getInstance.PreState = State.StateLogin;
                ModelLocator.getInstance.CurState = State.NewDancer;
                ModelLocator.getInstance.LoadName = "NewDancer";
                StartCoroutine(Preload.PreloadScene());
                return;
            }
            else
            {
                PanelWaiting.SetActive(true);
                if (isFirstInit == 1)
                {
                    Singleton<LogManager>.instance.DebugLog("###################Login To StateNewPlayer########################");
                    ModelLocator.getInstance.PreState = State.StateLogin;
                    ModelLocator.getInstance.CurState = State.StateNewPlayer;
                    ModelLocator.getInstance.LoadName = "StateNewPlayer";
                    StartCoroutine(Preload.PreloadScene());
                }
            }
            // Only on Android and iOS players is the platform marked Logined, which Start and
            // Update read to decide on logout and the change button.
            if (Application.platform == RuntimePlatform.Android ||
               Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Singleton<Platform>.instance.state = Platform.State.Logined;
            }
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_ID_ERROR)//账号不存在
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_176],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
            // Tells NetControl to tear down the current connection and then connect again, so the
            // player can retry. The other error branches below do the same.
            RootUI.SendMessage("OnDestroy");
            RootUI.SendMessage("ConnectNetUntilSuccess");
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_PSWD_ERROR)//密码错误
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_177],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
            RootUI.SendMessage("OnDestroy");
            RootUI.SendMessage("ConnectNetUntilSuccess");
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_FORBIDDEN)//封号
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_178],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
            RootUI.SendMessage("OnDestroy");
            RootUI.SendMessage("ConnectNetUntilSuccess");
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_FREEZE)//冻结
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_179],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
            RootUI.SendMessage("OnDestroy");
            RootUI.SendMessage("ConnectNetUntilSuccess");
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_ILLEGAL)//非法
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_180],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
            // For an illegal account on this one platform, the SDK login is restarted instead of
            // reconnecting.
            if (Singleton<Platform>.instance.platform.platformName == "zhangyue")
            {
                Singleton<Platform>.instance.platform.login();
            }
            else
            {
                RootUI.SendMessage("OnDestroy");
                RootUI.SendMessage("ConnectNetUntilSuccess");
            }
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_GENDER_ERROR)//性别不对
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_181],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
            RootUI.SendMessage("OnDestroy");
            RootUI.SendMessage("ConnectNetUntilSuccess");
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_NEW_PLAYER_ERROR)//非新手回到新手
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_182],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
            RootUI.SendMessage("OnDestroy");
            RootUI.SendMessage("ConnectNetUntilSuccess");
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_WRONG_CHANNEL)//登录服务器错误
        {
            // Offers the second recommended server by name; confirming calls ReLoginServer, which
            // moves to that server.
            PanelNotice.SetActive(true);
            NoticeText.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_LOGIN_ACK_TIP1], UserMgr.getInstance.ReadPatchInfo(UserMgr.getInstance.RecommendServer2).name);
            PanelNotice.SendMessage("SetFunctionName", "ReLoginServer");
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_PERMITION_EXPIRE)//登录超过10次
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_LOGIN_ACK_TIP2],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
            RootUI.SendMessage("OnDestroy");
            RootUI.SendMessage("ConnectNetUntilSuccess");
        }
        // Re-enables the login buttons after every reply except the NewDancer route, which
        // returned above.
        foreach (var panelBtn in PanelLoginBtns)
        {
            if (panelBtn.GetComponent<BoxCollider>() != null)
            {
                panelBtn.GetComponent<BoxCollider>().enabled = true;
            }
        }
    }

    /// <summary>
    /// Drops the current connection and starts LinkSocket to log in on the second recommended
    /// server.
    /// </summary>
    void ReLoginServer()
    {
        RootUI.SendMessage("OnDestroy");
        StartCoroutine(LinkSocket());
    }

    /// <summary>
    /// Waits one second, points Msg at the second recommended server and reconnects, polling each
    /// frame until connected. It then resets MsgCount and sends the same platform login that
    /// StartGameYield sends.
    /// </summary>
    IEnumerator LinkSocket()
    {
        yield return new WaitForSeconds(1f);
        Msg.name = UserMgr.getInstance.ReadPatchInfo(UserMgr.getInstance.RecommendServer2).name;
        Msg.address = UserMgr.getInstance.ReadPatchInfo(UserMgr.getInstance.RecommendServer2).address;
        Msg.port = UserMgr.getInstance.ReadPatchInfo(UserMgr.getInstance.RecommendServer2).port[0];
        Msg.serverID = UserMgr.getInstance.ReadPatchInfo(UserMgr.getInstance.RecommendServer2).serverID;
        RootUI.SendMessage("ConnectNetUntilSuccess");
        while (!Singleton<ClientSocket>.instance.IsConnected())
        {
            yield return 1;
        }
        UserMgr.getInstance.MsgCount = 0;
        Singleton<ClientSocket>.instance.SendMessage((MSGCS2G)MSGCS2G.Login, 2, Singleton<Platform>.instance.platform.userId, Singleton<Platform>.instance.platform.token,
                UserMgr.getInstance.MVersion, UserMgr.getInstance.SVersion, Singleton<Platform>.instance.platform.appId, Singleton<Platform>.instance.platform.userId, SystemInfo.deviceUniqueIdentifier);
    }

    /// <summary>
    /// Handles the channel selection reply. Credentials are saved to disk before the result is
    /// read, whatever the platform. On success it requests exploration progress, then routes
    /// players to a scene: new players with step 0 to NewDancer, after also requesting daily tasks,
    /// and everyone else to StateCommunityHall or StateGarden depending on GoToGarden. Each failure
    /// only shows a message and starts no reconnect.
    /// </summary>
    void MSG_GW_CHANNELSEL_ACK(Message msg)
    {
        PanelWaiting.SetActive(false);

        UserMgr.getInstance.username = UserNameLogin.text;
        UserMgr.getInstance.UserID = UserMgr.getInstance.userId;
        UserMgr.getInstance.Password = PasswordLogin.text;
        UserMgr.getInstance.WriteUserInfo();

        msg.Clear();

        int ret = 0;
        msg.Pop<int>(ref ret);
        Singleton<LogManager>.instance.DebugLog("###################Channel RET:" + ret + "########################");
        if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_SUCCESS)
        {
            Singleton<ClientSocket>.instance.SendMessage((MSGCS2L)MSGCS2L.ExploreProgress, 64, 0);

            if (!ModelLocator.getInstance.isFirstInit && wNewPlayerStep == 0)
            {
                Singleton<LogManager>.instance.DebugLog("###################Channel To NewDancer########################");
                Singleton<ClientSocket>.instance.still = true;
                Singleton<ClientSocket>.instance.SendMessage((MSGCS2L)MSGCS2L.EveryDayTask, 17);
                ModelLocator.getInstance.PreState = State.StateLogin;
                ModelLocator.getInstance.CurState = State.NewDancer;
                ModelLocator.getInstance.LoadName = "NewDancer";
                StartCoroutine(Preload.PreloadScene());
            }
            else
            {
                if (!GoToGarden)
                {
                    Singleton<LogManager>.instance.DebugLog("###################Channel To StateCommunityHall########################");
                    ModelLocator.getInstance.PreState = State.StateLogin;
                    ModelLocator.getInstance.CurState = State.StateCommunityHall;
                    ModelLocator.getInstance.LoadName = "StateCommunityHall";
                    StartCoroutine(Preload.PreloadScene());
                    Singleton<LogManager>.instance.DebugLog("###################Channel To StateCommunityHall2########################");
                }
                else
                {
                    Singleton<LogManager>.instance.DebugLog("###################Channel To StateGarden########################");
                    ModelLocator.getInstance.PreState = State.StateLogin;
                    ModelLocator.getInstance.CurState = State.StateGarden;
                    ModelLocator.getInstance.LoadName = "StateGarden";
                    StartCoroutine(Preload.PreloadScene());
                }
            }
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_EXIST)//游戏内已存在
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_183],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_LOAD_FAILED)//数据库读取数据失败
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_184],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_PLAYER_NUM_FULL)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_185],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_CHANNEL_ERROR)
        {
            PanelNotice.SetActive(true);
            PanelNotice.GetComponent<NoticeDlg>().showDlgState(NoticeDlgState.STATE_OK_ONLY);
            NoticeText.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_GW_CHANNELSEL_ACK_TIP1];
            PanelWaiting.SetActive(false);
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_FOCUS_ERROR)//请关注微信平台
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_187],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_PENDING_ERROR)//注册未完成防止创建角色失败
        {
            // This prompt is attached two levels above this object, not to the notice panel's
            // parent like the others.
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_GW_CHANNELSEL_ACK_TIP2],
                        new Vector3(0f, 90f, -250f), transform.parent.parent.gameObject);
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_STARTUP_ERROR)//NI环境
        {
            // Shows an OK-only notice whose function name is exitGame, which ends the process once
            // the player confirms.
            NoticeDlg.instance.actived = true;
            NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_GW_CHANNELSEL_ACK_TIP3];
            NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_OK_ONLY);
            NoticeDlg.instance.TempPanel = gameObject;
            NoticeDlg.instance.SendMessage("SetFunctionName", "exitGame");
        }
    }

    /// <summary>
    /// Waits ten seconds, then runs the full credential login again, including its maintenance
    /// check.
    /// </summary>
    IEnumerator ReConnect()
    {
        yield return new WaitForSeconds(10);

        StartCoroutine(LoginOKYield());
    }

    /// <summary>
    /// Acts only when the platform is Inited or UnInit; in the Logined state a press does nothing.
    /// On platforms without an SDK login, stored credentials are used if both are present;
    /// otherwise the account panel opens. After an SDK login it connects directly, and otherwise it
    /// asks the SDK to log in first.
    /// </summary>
    void StartGame()
    {
        if(Singleton<Platform>.instance.state == Platform.State.Inited)
        {
            //需要重登录
            if(Singleton<Platform>.instance.IsNoLoginPlatform())
            {
                if (string.IsNullOrEmpty(UserMgr.getInstance.UserID) || string.IsNullOrEmpty(UserMgr.getInstance.Password))
                {
                    PanelChange.SetActive(true);
                    // Counts the opened popup in PopupMask; ChangePlayer, Regist and OpenPatchDlg
                    // count their popups the same way.
                    PopupMask.popupCount++;
                }
                else
                {
                    UserNameLogin.text = UserMgr.getInstance.UserID;
                    PasswordLogin.text = UserMgr.getInstance.Password;
                    LoginOK();
                }
            }
            else if(NewLoginFun)
            {
                PanelWaiting.SetActive(true);
                web.gameObject.SetActive(false);
                UserMgr.getInstance.MsgCount = 0;
                StartCoroutine(StartGameYield());
            }
            else
            {
                Singleton<Platform>.instance.platform.login();
            }
        }
        else if(Singleton<Platform>.instance.state == Platform.State.UnInit)
        {
            // Prefixes the platform name to a tip shown while the SDK has not yet initialized.
            PromptDlg.getInstance.init(Singleton<Platform>.instance.platform.platformName + UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_START_GAME_TIP],
                new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        }
    }
    
    void UpdateResPatcher()
    {
    }

    /// <summary>
    /// Starts the APK download in Java and turns on progress polling in OnGUI. It disables the
    /// three main button colliders until CloseUpdate or loadFinish enables them again.
    /// </summary>
    void UpdatePatcher()
    {
        needUpdate = true;
        down.CallStatic("downloadApk");
        StateLogin.instance.BtnChange.collider.enabled = false;
        StateLogin.instance.BtnWeb.collider.enabled = false;
        StateLogin.instance.BtnLogin.collider.enabled = false;
    }

    /// <summary>
    /// Stores the NetControl object in RootUI, which the reply handlers later need to reconnect. It
    /// asks NetControl to connect, waits until the socket reports connected, then sends Login with
    /// sub-code 2, the platform user id, token, versions, app id and device id.
    /// </summary>
    IEnumerator StartGameYield()
    {
        RootUI = GameObject.Find("NetControl");
        RootUI.SendMessage("ConnectNetUntilSuccess");
        while (!Singleton<ClientSocket>.instance.IsConnected())
        {
            yield return 1;
            Singleton<LogManager>.instance.DebugLog("###################StartGameYield:4########################");
        }
        Singleton<LogManager>.instance.DebugLog("###################StartGameYield:5########################");
        string uniqueIdentifier = string.Empty;

        uniqueIdentifier = SystemInfo.deviceUniqueIdentifier;

        Singleton<ClientSocket>.instance.SendMessage((MSGCS2G)MSGCS2G.Login, 2, Singleton<Platform>.instance.platform.userId, Singleton<Platform>.instance.platform.token,
            UserMgr.getInstance.MVersion, UserMgr.getInstance.SVersion, Singleton<Platform>.instance.platform.appId, Singleton<Platform>.instance.platform.userId, uniqueIdentifier);
    }

    void Login()
    {
        StartCoroutine(Login(0.2f));
    }

    /// <summary>
    /// Hides PanelLogin, then shows PanelChange after the given delay; Regist does the reverse in
    /// the other direction.
    /// </summary>
    IEnumerator Login(float duration)
    {
        PanelLogin.SetActive(false);
        yield return new WaitForSeconds(duration);
        PanelChange.SetActive(true);
    }

    void Regist()
    {
        StartCoroutine(Regist(0.2f));
    }
    
    IEnumerator Regist(float duration)
    {
        PanelChange.SetActive(false);
        yield return new WaitForSeconds(duration);
        PanelLogin.SetActive(true);
        PopupMask.popupCount++;
    }

    void RegisterOK()
    {
        // Requires at least 4 characters in the name and 6 in the password. "abc" with "123456"
        // shows the name tip, and "abcd" with "12345" shows the password tip. When both are short,
        // only the name tip appears.
        if (UserName.text.Length < 4 || Password.text.Length < 6)
        {
            PromptDlg.getInstance.init(
                UserName.text.Length < 4 ? UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_REGISTER_OK_TIP1] : UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_REGISTER_OK_TIP2],
                new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        }
        else
        {
            StartCoroutine(RegisterOKYield());
        }
    }
    
    /// <summary>
    /// Connects as the other login paths do, then sends Login with sub-code 0 and the typed name,
    /// password, device id and app id; the result arrives in MSG_REGISTER_ACK.
    /// </summary>
    IEnumerator RegisterOKYield()
    {
        RootUI = GameObject.Find("NetControl");
        RootUI.SendMessage("ConnectNetUntilSuccess");
        while (!Singleton<ClientSocket>.instance.IsConnected())
        {
            yield return 1;
        }
        Singleton<ClientSocket>.instance.SendMessage((MSGCS2G)MSGCS2G.Login, 0, UserName.text, Password.text,
                SystemInfo.deviceUniqueIdentifier, Singleton<Platform>.instance.platform.appId);
    }
    
    /// <summary>
    /// Refuses to start unless both login fields hold text; StartGame and MSG_REGISTER_ACK fill the
    /// fields before calling it.
    /// </summary>
    void LoginOK()
    {
        if(string.IsNullOrEmpty(UserNameLogin.text) || string.IsNullOrEmpty(PasswordLogin.text))
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_LOGIN_OK_TIP], new Vector3(0f, 90f, -250f),
                PanelNotice.transform.parent.gameObject);
            return;
        }
        StartCoroutine(LoginOKYield());   
    }

    /// <summary>
    /// Polls each frame until the notice dialog's result leaves -1, then preloads the StateUpdate
    /// scene.
    /// </summary>
    IEnumerator Maintenance()
    {
        while (NoticeDlg.instance.result == -1)
        {
            yield return 1;
        }
        Preload.PreloadScene(State.StateUpdate);
    }
    
    /// <summary>
    /// First fetches ServerStatus over HTTP on a background thread, polling IsAlive each frame. Any
    /// content other than "0", including the empty start value if the callback never assigns it,
    /// leads to the socket login. With "0", it fetches the billboard text, shows it in an OK-only
    /// dialog and waits in Maintenance.
    /// </summary>
    IEnumerator LoginOKYield()
    {
        string maintenance = string.Empty;
        var thread1 = Singleton<HttpSocket>.instance.Request(Singleton<Config>.instance.updateURL + "ServerStatus", delegate(string content)
        {
            maintenance = content;
        });
        while (thread1.IsAlive)
        {
            yield return 1;
        }

        if (maintenance != "0")
        {
            EmailTime = Time.time;
            RootUI = GameObject.Find("NetControl");
            RootUI.SendMessage("ConnectNetUntilSuccess");
            while (!Singleton<ClientSocket>.instance.IsConnected())
            {
                yield return 1;
            }
            UserMgr.getInstance.MsgCount = 0;
            string uniqueIdentifier = string.Empty;

            // The typed login name is also sent in the slot where the platform paths send the
            // platform user id.
            Singleton<ClientSocket>.instance.SendMessage((MSGCS2G)MSGCS2G.Login, 2, UserNameLogin.text, PasswordLogin.text,
                UserMgr.getInstance.MVersion, UserMgr.getInstance.SVersion, Singleton<Platform>.instance.platform.appId, UserNameLogin.text, SystemInfo.deviceUniqueIdentifier);
        }
        else
        {
            string httpContent = string.Empty;
            var thread2 = Singleton<HttpSocket>.instance.Request(Singleton<Config>.instance.updateURL + "BillboardText2", delegate(string content)
            {
                httpContent = content;
            });
            while (thread2.IsAlive)
            {
                yield return 1;
            }
            NoticeDlg.instance.ShowNoticeDialog(httpContent, NoticeDlgState.STATE_OK_ONLY);
            StartCoroutine(Maintenance());
            PanelWaiting.SetActive(false);
        }
    }

    IEnumerator LoadMotion()
    {
        yield break;
    }

    void ClosePanelChange()
    {
        PanelChange.SetActive(false);
    }

    void ClosePanelLogin()
    {
        PanelLogin.SetActive(false);
    }

    /// <summary>
    /// Handles the registration reply. On success the server returns the account id and password,
    /// which are kept in UserMgr and shown to the player. The login fields are then filled and
    /// LoginOK chains straight into the normal login. Other results only show a prompt.
    /// </summary>
    void MSG_REGISTER_ACK(Message msg)
    {
        msg.Clear();

        PanelLogin.SetActive(false);

        int ret = 0;
        string userId = string.Empty;
        // This local hides the Password input field inside the method, so Password below is the
        // server's string, not the UIInput.
        string Password = string.Empty;

        msg.Pop<int>(ref ret);
        if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_SUCCESS)
        {
            msg.Pop<string>(ref userId).Pop<string>(ref Password);
            UserMgr.getInstance.username = UserName.text;
            UserMgr.getInstance.UserID = userId;
            UserMgr.getInstance.Password = Password;

            if (Singleton<Platform>.instance.IsNoLoginPlatform())
            {
                UserMgr.getInstance.WriteUserInfo();
            }
            
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_188] + userId + " " + Password, new Vector3(0f, 90f, -250f),
                PanelNotice.transform.parent.gameObject);

            // The login name field gets the typed registration name, while UserID holds the id the
            // server returned.
            UserNameLogin.text = UserName.text;
            PasswordLogin.text = Password;
            LoginOK();
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_EXIST)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_189],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_START_UP_ERROR)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_190],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_BAN)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_191],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_DISABLED)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_192],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        }
    }
    
    /// <summary>
    /// Sets GoToGarden first so that the channel reply routes to StateGarden, then connects. With a
    /// saved UserInfo.txt, it runs UserMgr.Main and logs in with the stored id and password.
    /// Without the file, it shows the account panel, although the connection is already open.
    /// </summary>
    IEnumerator GoToStateTeach()
    {
        GoToGarden = true;
        RootUI = GameObject.Find("NetControl");
        RootUI.SendMessage("ConnectNetUntilSuccess");
        while (!Singleton<ClientSocket>.instance.IsConnected())
        {
            yield return 1;
        }
        string path = Application.persistentDataPath;
        string filename = path + "/UserInfo.txt";
        FileInfo file = new FileInfo(filename);
        if (file.Exists)
        {
            UserMgr.getInstance.Main();
            UserMgr.getInstance.MsgCount = 0;
            Singleton<ClientSocket>.instance.SendMessage((MSGCS2G)MSGCS2G.Login, 2, UserMgr.getInstance.UserID, UserMgr.getInstance.Password,
                UserMgr.getInstance.MVersion, UserMgr.getInstance.SVersion, Singleton<Platform>.instance.platform.appId, UserMgr.getInstance.UserID, SystemInfo.deviceUniqueIdentifier);
        }
        else
        {
            PanelChange.SetActive(true);
            PanelLogin.SetActive(false);
        }
    }

    /// <summary>
    /// Increments the popup count before branching, even when no branch applies. It fills the login
    /// fields with the stored account, then opens the local account panel, or calls the SDK's
    /// account switch or logoff, whichever the platform supports first.
    /// </summary>
    void ChangePlayer()
    {
        PopupMask.popupCount++;
        UserNameLogin.text = UserMgr.getInstance.UserID;
        PasswordLogin.text = UserMgr.getInstance.Password;
        if (Singleton<Platform>.instance.IsNoLoginPlatform())
        {
            PanelChange.SetActive(true);
        }
        else if (Singleton<Platform>.instance.platform.needSwitchAccount)
        {
            Singleton<Platform>.instance.platform.switchAccount();
        }
        else if (Singleton<Platform>.instance.platform.needLogoff)
        {
            Singleton<Platform>.instance.platform.logoff();
        }
    }

    /// <summary>
    /// Ends the process at once; the notice dialog is handed either this name or the lowercase
    /// exitGame, and both do the same.
    /// </summary>
    void ExitGame()//退出游戏 Y
    {
        Process.GetCurrentProcess().Kill();
    }

    /// <summary>
    /// Connects, resets MsgCount, and sends Login with sub-code 13 carrying only the device id and
    /// the two versions; the reply arrives in MSG_GW_TRY_PLAY_ACK.
    /// </summary>
    IEnumerator StartTryPlay()
    {
        RootUI = GameObject.Find("NetControl");
        RootUI.SendMessage("ConnectNetUntilSuccess");
        while (!Singleton<ClientSocket>.instance.IsConnected())
        {
            yield return 1;
        }
        UserMgr.getInstance.MsgCount = 0;
        Singleton<ClientSocket>.instance.SendMessage((MSGCS2G)MSGCS2G.Login, 13, SystemInfo.deviceUniqueIdentifier,
            UserMgr.getInstance.MVersion, UserMgr.getInstance.SVersion);
    }

    /// <summary>
    /// Handles the try-play reply. On success it pops four fields, shows a notice and the waiting
    /// panel. It loads StatePlayer only when first-init is 1, so otherwise the waiting panel stays
    /// up. Failures only show a prompt.
    /// </summary>
    void MSG_GW_TRY_PLAY_ACK(Message msg)
    {
        msg.Clear();

        int ret = 0;
        string userId = string.Empty;
        int resourceVersion = 0;
        int gameVersion = 0;
        byte isFirstInit = 0;

        msg.Pop<int>(ref ret);
        if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_SUCCESS)
        {
            msg.Pop<string>(ref userId).Pop<int>(ref resourceVersion).Pop<int>(ref gameVersion).Pop<byte>(ref isFirstInit);
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_193],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
            PanelWaiting.SetActive(true);

            if (isFirstInit == 1)
            {
                ModelLocator.getInstance.PreState = State.StateLogin;
                ModelLocator.getInstance.CurState = State.StatePlayer;
                ModelLocator.getInstance.LoadName = "StatePlayer";
                StartCoroutine(Preload.PreloadScene());
            }
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_EXIST)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_194],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_START_UP_ERROR)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_195],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        }
        else if ((MSGSTATEG2C)ret == MSGSTATEG2C.MSGSTATEG2C_BAN)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_196],
                        new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        }
    }
    void OpenPatchDlg()
    {
        PopupMask.popupCount++;
        PanelPatchList.SetActive(true);
    }

    /// <summary>
    /// Stops the Java download, ends progress polling and hides the update panel, undoing the
    /// collider lock from UpdatePatcher.
    /// </summary>
    void CloseUpdate()
    {
        down.CallStatic("StopPatch");
        needUpdate = false;
        PanelUpdate.SetActive(false);
        StateLogin.instance.BtnChange.collider.enabled = true;
        StateLogin.instance.BtnWeb.collider.enabled = true;
        StateLogin.instance.BtnLogin.collider.enabled = true;
    }

    /// <summary>
    /// The prompt is created under the notice panel's parent, and CloseNotice hides PanelNotice two
    /// seconds later; ShowSuccess and ShowFail follow the same pattern.
    /// </summary>
    void ShowWait()
    {
        PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_SHOW_WAIT_TIP], new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        StartCoroutine(CloseNotice());
    }

    void ShowSuccess()
    {
        PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_SHOW_SUCCESS_TIP], 
			new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        StartCoroutine(CloseNotice());
    }

    void ShowFail()
    {
        PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_SHOW_FAIL_TIP], 
			new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject);
        StartCoroutine(CloseNotice());
    }

    IEnumerator CloseNotice()
    {
        yield return new WaitForSeconds(2f);
        PanelNotice.SetActive(false);
    }

    #region ShareSDKReg

    /// <summary>
    /// ShareSDK result callbacks for auth, user info and sharing; every branch is empty, so all
    /// results are ignored.
    /// </summary>
    void AuthResultHandler(ResponseState state, PlatformType type, System.Collections.Hashtable error)
    {
        if (state == ResponseState.Success)
        {
        }
        else if (state == ResponseState.Fail)
        {
        }
        else if (state == ResponseState.Cancel)
        {
        }
    }

    void GetUserInfoResultHandler(ResponseState state, PlatformType type, System.Collections.Hashtable user, System.Collections.Hashtable error)
    {
        if (state == ResponseState.Success)
        {
        }
        else if (state == ResponseState.Fail)
        {
        }
        else if (state == ResponseState.Cancel)
        {
        }
    }

    void ShareResultHandler(ResponseState state, PlatformType type, System.Collections.Hashtable shareInfo, System.Collections.Hashtable error, bool end)
    {
        if (state == ResponseState.Success)
        {
        }
        else if (state == ResponseState.Fail)
        {
        }
        else if (state == ResponseState.Cancel)
        {
        }
    }

    #endregion

    public void loadLocalMotionFromResources()
    {
    }
    
    public static void loadLocalMotion()
    {
    }
    
    /// <summary>
    /// Only raises the flag; the server-close notice appears on the next Update of the live
    /// instance.
    /// </summary>
    public static void serverClose()
    {
        instance.isServerCloseTip = true;
    }
    
    /// <summary>
    /// Re-enables the three main button colliders through the static instance and marks the scene
    /// as ready to show.
    /// </summary>
    public static void loadFinish()
    {
        instance.BtnChange.GetComponent<Collider>().enabled = true;
        instance.BtnWeb.GetComponent<Collider>().enabled = true;
        instance.BtnLogin.GetComponent<Collider>().enabled = true;
        HideSceneLoad.ShowScene = true;
    }

    /// <summary>
    /// Lowercase twin of ExitGame, used as the function name for the startup-error notice.
    /// </summary>
    void exitGame()
    {
        Process.GetCurrentProcess().Kill();
    }
}
