/*
 * Sets up the room screen that players see before a song starts. Awake runs first: it points
 * shared singletons and static dialog fields at this object's panels and hides features when the
 * shield flag is set. Start then sends a batch of socket requests and caches per-slot avatar and
 * effect arrays. If this client created the room, Start also marks slot 0 as host, picks music and
 * scene by room type, fills the look-on table and loads the 3D scene if it is not already present.
 * The VIP welcome chat, motion and halo effects are then run, partly through delayed coroutines,
 * and LateUpdate hands the waiting panel to the socket every frame.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public partial class StateRoom : EventBehaviour {
    /// <summary>
    /// Four room slots. Start uses this to size avtShow and avtShowLookPlayer and to walk
    /// playerCharm, player, lookPlayer and, for wedding rooms, CloseSlotGo and OpenSlotGo, so each
    /// of those arrays needs at least four elements.
    /// </summary>
    public const int MAX_ROOM_USER = 4;
    private const int MAX_WATCH_USER = 3;
    private const int MAX_TOTAL_USER = 6; //房间用户的最大容量
    private const int MAX_TOTAL_SCENE = 6;
    /// <summary>
    /// Sizes the parallel PlantName and PlantArray arrays below; nPlantNum tracks how many of their
    /// entries are in use.
    /// </summary>
    private const int MAX_PLANET = 20;

    //UI

    public GameObject[] StateRoomObject;    //除UI_Content、UIBackpackPanel和Loading以外的所有Object。Left,Right,Up,Unlock,Extend
    public GameObject ExtendLobby;  //隐藏的扩展大厅面板 扩展大厅面板

    public GameObject PanelNotice;  //公告面板

    public RoomChatDlg PanelChat;   //聊天面板

    public GameObject PanelScene;   //场景选择面板
    public GameObject PanelCabinet; //机柜面板
    /// <summary>
    /// Shared with RechargeDialog and RechargeAppStore in Awake, switched on in Start before
    /// request 1000/16, and passed to ClientSocket.SwitchWaiting in every LateUpdate.
    /// </summary>
    public GameObject PanelWaiting; //等待重新连接面板

    public GameObject[] SceneBtn;   //场景选择按钮 按钮数组 

    public GameObject PanelInfo;    //玩家信息及界面
    
    public GameObject BtnStart; //开始游戏
    public GameObject BtnReady; //准备
    public GameObject BtnCancel;// 取消
    public GameObject BtnReadyGray;
    public GameObject PanelMusic;    //音乐选择时的面板
    public GameObject soundControl;     //声音的bar
    public GameObject musicControl;        //音乐的bar
    public GameObject PanelPartner;      //换装系统的面板
    public GameObject PanelSongBase;    //猜你喜欢曲库回显关键面板指针
    public GameObject RedBall;        //红色小球
    public GameObject RedBallMail;  //邮件的小红球
    public GameObject RedBallAch;	//成就的小红球
    public GameObject RedBallActivity;   //活动红球
    public GameObject RedBallCheck; //签到红球
    public GameObject RedBallDailyTask;	//每日任务小红球
    public GameObject PanelTool;    //道具面板
    public GameObject PanelPlayerList;  //玩家列表与邀请
    public GameObject PanelMode;    //模式模式选择
    public Camera Camera3D; // 3D相机打开关闭标志
    public Camera CameraBase;   // 2D界面统一相机
    public Camera CameraBag;    // 背包界面相机
    public GameObject PanelTaskOnline;      // 每日任务界面
    public GameObject PanelCheckIn;     // 签到面板
    public UILabel AchCount; //成就数量
    public UILabel MailCount; //邮件数量
    public UILabel UnreadCount; //已读邮件
    public UILabel ActivityCount;	//活动红球
    public UILabel CheckCount;	//签到红球
	public UILabel DailyTaskCount;//每日任务红球

    // Top panel
    public Transform[] playerHeadIcons;

    // 每个玩家的准备状态
    public UISprite[] Ready;
    /// <summary>
    /// Index 0 is given the "Master" sprite in Start when this client created the room.
    /// </summary>
    public UISprite[] Master;

    // NoticePanel
    public UILabel NoticeText;       // 公告面板

    // ChatPanel
    public UIInput ChatContent;      // 聊天文本输入框

    /// <summary>
    /// Start adds this same User under every look-on key it creates, and briefly blanks its
    /// nickname while doing so.
    /// </summary>
    private User user;
    private StateRoomData data = new StateRoomData();

    public GameObject[] playerControl;
    public GameObject[] player;

    public GameObject[] lookPlayerControl;      // 控制器
    public GameObject[] lookPlayer;             // 显示器

    public UILabel[] name;           // 玩家名字
    // Midbottom panel
    public GameObject[] bubbles;     //对话气泡
    public UISprite[] charms;        // 魅力预览（UI）
    public UISprite[] skills;        // 技能预览（UI）
    public UISprite[] ringPic;       //充值VIP的头像设定
    public GameObject[] playerCharm;        // 魅力等级icon的显示
    public GameObject[] playerCharmDes;

    //MusicList 切换音乐面板的控制按钮
    public GameObject switchBtn;
    public GameObject btnMusic;

    //tip
    public Popup invitePopup;    //被邀请

    //升级
    public GameObject LevelupNode;

    public GameObject Charge;	//充值不可点击
    public GameObject ChargeOff;	// 屏蔽充值

    /// <summary>
    /// Keyed by int slot. StartVIPEft checks it with a byte slot, which converts implicitly, and
    /// only loads the foot effect for a slot that is still present and non-null here.
    /// </summary>
    private Dictionary<int, User> _DiUser = new Dictionary<int, User>();    // 玩家信息 所有的玩家信息
    private int m_ndefaultPants = -1;
    private int m_ndefaultCoats = -1;
    private byte byGameMode = 0x01;

    /// <summary>
    /// Every entry starts at -1, the same starting value as the single m_ndefaultPants and
    /// m_ndefaultCoats fields above.
    /// </summary>
    private int[] m_ndefaultPantsAll = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
    private int[] m_ndefaultCoatsAll = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };

    private UIAvatarShow[] avtShow;     // 角色模特
    private UIAvatarShow[] avtShowLookPlayer;     // 看角色模特

    /// <summary>
    /// Maps the stored song difficulty to a dance mode and back. Difficulty 1 gives mode 2 and
    /// difficulty 2 gives mode 1, while 0 stays 0. The table is its own inverse, so a set followed
    /// by a get returns the same value.
    /// </summary>
    int[] ModeIndex = {0, 2, 1};

    private byte danceMode {
        get {
            // The getter indexes the table directly, so a by_SongDifficulty above 2 throws
            // IndexOutOfRangeException.
            return (byte)ModeIndex[ModelLocator.getInstance.by_SongDifficulty];
        }
        set {
            // The setter finds where the value sits in ModeIndex. For example, setting 2 stores 1.
            // A value not in the table makes IndexOf return -1, and the unchecked byte cast turns
            // that into 255.
            ModelLocator.getInstance.by_SongDifficulty = (byte)Array.IndexOf<int>(ModeIndex, value);
        }
    }

    private byte by_MySlot;         // 0x01:1p,0x04:1p,0x02:3p,0x08:4p，一般默认位置在第0个
    private byte by_MasterSlot;
    private GameObject[] WingEffect;
    private int[] _voiceIndexes = new int[4];

    /// <summary>
    /// Keyed by byte look-on position. In the host branch Start fills keys 0x00 to 0x08 (nine
    /// entries) for room types 0 and 2, and 0x00 to 0x15 (twenty-two entries) for type 1. Other
    /// room types get key 0 only. Dictionary.Add throws on a repeated key, so the dictionary must
    /// be empty when Start runs.
    /// </summary>
    private Dictionary<byte, User> _lookPlayer = new Dictionary<byte, User>();

    public UILabel StarNum;

    public UIButton[] HaveGet;
    public GridByteContents backpackContentsStar;
    public GridByteContents backpackContentsLevel;

    public GridStringContents backpackContentsSong;
    public GridStringContents backpackContentsNum;
    public GridStringContents backpackContentsCDPic;
    public GridStringContents backpackContentsCDPicRand;
    public GridStringContents backpackContentsBPM;
    public GridStringContents backpackContentsTime;
    public GridStringContents backpackContentsNewHot;
    public GridStringContents backpackContentsSelect;

    private UIResourceGrid _backpackGridSong;
    Dictionary<ushort, List<UserMgr.ChannelInfo>> _DiServer = new Dictionary<ushort, List<UserMgr.ChannelInfo>>();
    /// <summary>
    /// Looks up the UIResourceGrid once and caches it. It returns null while backpackContentsSong
    /// is unassigned. If GetComponent finds nothing, the cache stays null and the lookup is retried
    /// on the next access.
    /// </summary>
    private UIResourceGrid backpackGridSong {
        get {
            if (backpackContentsSong == null) return null;
            if (_backpackGridSong == null)
                _backpackGridSong = backpackContentsSong.GetComponent<UIResourceGrid>();
            return _backpackGridSong; }
    }

    public UILabel RoomName;        //房间名称显示
    public TweenPosition RoomNameTween;
    public UILabel RoomNum;         //房间号显示

    //Invite UIpanel
    public GameObject PanelSearch;
    public GameObject PanelExitGame;

    /// <summary>
    /// Fixed-size arrays of length MAX_PLANET; nPlantNum, not the length, gives the number of
    /// filled entries.
    /// </summary>
    string[] PlantName = new string[MAX_PLANET];
    ushort[] PlantArray = new ushort[MAX_PLANET];

    public ResourceLoad[] PrizeID;
    bool m_bHasTaskPrize = false;

    public GridByteContents   playerGender;
    public GridStringContents playerNick;
    public GridushortContents playerLevel;
    public GridIntContents    playerGBCharm;
    public GridIntContents    playerMBCharm;
    /// <summary>
    /// Uses the same lazy lookup and cache as backpackGridSong, but hangs off the playerGender
    /// grid; it yields null while playerGender is unassigned.
    /// </summary>
    private UIResourceGrid backpackGridPlayer {
        get {
            if (playerGender == null) return null;
            if (_backpackGridPlayer == null)
                _backpackGridPlayer = playerGender.GetComponent<UIResourceGrid>();
            return _backpackGridPlayer; }
    }
    UIResourceGrid _backpackGridPlayer;

    public GameObject PanelUpdate;  //更新提示面板
    public UILabel PanelUpdateTxt;  //更新提示面板我的渠道显示

    //是否改游戏没有声音调整为有
    public AudioSource audioSource;
    float _volume = 0;
    public GameObject SceneMarry;
    public GameObject SceneNormal;

    //LBS 相关
    public GameObject lbsOnButton;
    public GameObject lbsOffButton;
    public GameObject lbsPanel;

    public GameObject PanelCharmUp;
    public UILabel LabelCharmUp;

    //邀请相关
    public GameObject Panelinvite;
    public UILabel invitelabel;
    public GameObject inviteOffBtutton;
    public GameObject inviteOnBtutton;

    // 槽位
    public GridByteContents slotContents;

    //观战模式
    public GameObject ButtonLookOn;
    public GameObject ButtonEnter;
    public UILabel LabelLookOnnum;
    public GameObject ButtonInvite;

    public GameObject MarryCondition;
    private byte isFriend;

    public GameObject PanelToolDlg;

    public GameObject ButtonBag;

    //首次购买
    public GameObject PanelFirst;
    public GameObject ButtonFirstPay;
    public UILabel[] PanelFirstPayName;
    public ResourceLoad[] PanelFirstPayPic;
    public GameObject FirstPayChongzhi;
    public GameObject FirstPayLingqu;


    public UILabel[] labelCount;

    //升级gbtextue
    public GameObject PanelLevel;
    public GameObject AnimiteLevel;
    //魅力值升级prefabe
    public GameObject AnimiteCharm;
    public GameObject AnimiteBoom;

    public bool isLevelClick = false;
    public GameObject Activity;     //活动按鈕
    public GameObject PanelLaba;        // 活动界面

    //StateSelSong.cs 退回预开始的flg
    public bool isPrepareSong;

    //挂机处理
    public GameObject RoomPopupMask;	// 正当挂机状态
    public UILabel GameModel;
    /// <summary>
    /// Both the current and the pending song type start as SongType.NoSelect until a type is
    /// chosen.
    /// </summary>
    byte musicTypeState = SongType.NoSelect;
    // 0x01:easy,0x02:deff,0x03:new
    byte musicTypeStateCur = SongType.NoSelect;

    /// <summary>
    /// Maps an asset name to the objects loaded under it. StartVIPEft creates the "vip_eft" list
    /// before requesting that asset, so later lookups by that key find a list.
    /// </summary>
    private Dictionary<string, List<GameObject>> assetTable = new Dictionary<string, List<GameObject>>();
    public GameObject BagBtn;

    // 设置按钮和平台账号按钮
    public GameObject btnPlatform;

    /// <summary>
    /// Field initializers run when Unity constructs the component, before Awake.
    /// UserMgr.getInstance and its languageReader must therefore already be usable when this object
    /// is created. The array holds seven localized scene names.
    /// </summary>
    string[] sencename = {UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_SENCE_NAME_1],
                          UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_SENCE_NAME_2],
                          UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_SENCE_NAME_3],
                          UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_SENCE_NAME_4],
                          UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_SENCE_NAME_5],
                          UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_SENCE_NAME_6],
                          UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_SENCE_NAME_7], };
    /// <summary>
    /// 普通模式歌曲类型
    /// </summary>
    private List<string> sSongName = new List<string>();
    /// <summary>
    /// Each song category (the unsuffixed normal lists, then Easy, Diff and New) keeps one list per
    /// backpackContents grid above: name, star, level, number, two CD pictures, BPM, time, hot/new
    /// flag and selection.
    /// </summary>
    private List<byte> byStar = new List<byte>();
    private List<byte> byLevel = new List<byte>();
    private List<string> sSongNum = new List<string>();
    private List<string> sCDPic = new List<string>();
    private List<string> sCDPicRand = new List<string>();
    private List<string> sSongBPM = new List<string>();
    private List<string> sSongTime = new List<string>();
    private List<string> sSongHotNew = new List<string>();
    private List<string> sSongSelect = new List<string>();

    /// <summary>
    /// 简单模式歌曲类型
    /// </summary>
    private List<string> sSongNameEasy = new List<string>();
    private List<byte> byStarEasy = new List<byte>();
    private List<byte> byLevelEasy = new List<byte>();
    private List<string> sSongNumEasy = new List<string>();
    private List<string> sCDPicEasy = new List<string>();
    private List<string> sCDPicRandEasy = new List<string>();
    private List<string> sSongBPMEasy = new List<string>();
    private List<string> sSongTimeEasy = new List<string>();
    private List<string> sSongHotNewEasy = new List<string>();
    private List<string> sSongSelectEasy = new List<string>();

    /// <summary>
    /// 困难模式歌曲类型
    /// </summary>
    private List<string> sSongNameDiff = new List<string>();
    private List<byte> byStarDiff = new List<byte>();
    private List<byte> byLevelDiff = new List<byte>();
    private List<string> sSongNumDiff = new List<string>();
    private List<string> sCDPicDiff = new List<string>();
    private List<string> sCDPicRandDiff = new List<string>();
    private List<string> sSongBPMDiff = new List<string>();
    private List<string> sSongTimeDiff = new List<string>();
    private List<string> sSongHotNewDiff = new List<string>();
    private List<string> sSongSelectDiff = new List<string>();
    /// <summary>
    /// 新曲模式歌曲类型
    /// </summary>
    private List<string> sSongNameNew = new List<string>();
    private List<byte> byStarNew = new List<byte>();
    private List<byte> byLevelNew = new List<byte>();
    private List<string> sSongNumNew = new List<string>();
    private List<string> sCDPicNew = new List<string>();
    private List<string> sCDPicRandNew = new List<string>();
    private List<string> sSongBPMNew = new List<string>();
    private List<string> sSongTimeNew = new List<string>();
    private List<string> sSongHotNewNew = new List<string>();
    private List<string> sSongSelectNew = new List<string>();



    //房间地图的选择
    private int nPlantNum = 0;           //记录当前数组数量
    /// <summary>
    /// Set in Start to the 3D scene asset loaded for the room type: lovegirl_waitingroom for type
    /// 0, weddinghall for type 1 and wscene for type 2.
    /// </summary>
    string chuanName;								// 船的预设模式
    GameObject chuan;

    public GameObject[] CloseSlotGo;
    public GameObject[] OpenSlotGo;

    public int nTaskNew;

    // 活动提示
    public Popup popupTipsAct;
    UILabel TipNameAct;
    UILabel TipDescribeAct;
    UIButton ButtonTipUseAct;
    UIButton ButtonTipUnUseAct;
    public GameObject PopupMaskPanel;

    // VIP 特效
    GameObject[] FootEffect;
    GameObject[] HandEffectL;
    GameObject[] HandEffectR;

    // 表情
    public GameObject PanelExpression;
    public GameObject ButtonExpressPop;
    public GameObject VIPButton;
    public GameObject ButtonExpressLabaPop;
    public GameObject ButtonExpressChatPop;

    // 礼物
    public GameObject GiftSptrite;
    public UILabel GiftLabel;
    public UISprite gender;
    public GameObject PanelLookOn;

    public GameObject PanelMarryCondition;

    public UISprite SpriteMode;
    public UICenterOnChild DragSceneSelect;
    public UICenterOnChild DragModelSelect;
    public UICenterOnChild DragRewardSelect;
    public UILabel SongNameLabel;
    public UICheckbox checkAll;
    public UICheckbox checkNew;
    public UICheckbox checkEasy;
    public UICheckbox checkDiff;

    public UIDraggablePanel DraggablePanel;
    int m_nSongIndex = 0;

    Vector3 panelPos;
    Vector4 panelClip;

    public Popup ButtonGender;

    //场景模式
    public GameObject btnMenu;
    public GameObject SceneLeft;
    public GameObject SceneRight;
    public GameObject ModelLeft;
    public GameObject ModelRight;
    public GameObject RewardLeft;
    public GameObject RewardRight;


    public GameObject picHeadIcon;

    // 类似于一个挂载父类
    public GameObject popupParent;
    public UIButton ButtonAward;
    public UIButton ButtonNiuDan;
    public UISprite AddCoinSprite;
    public UISprite AddGoldSprite;

    public OnBubble[] onBubbles;

    // 扭蛋 动画
    public GameObject QualityCheck;
    int TimeCount = 0;		// 动画持续时间的计时

    public GameObject[] Interactive;
    int selectnum = 0;		//交互时角色选择

    bool isInteractive = false;
    int avatarSelect = 0;
    string InteractiveName = string.Empty;

    GameObject PanelStarEftGo;

    PlayerInformationManager.PlayerType _playerType = PlayerInformationManager.PlayerType.Room;

    /// <summary>
    /// 初始化
    /// </summary>
    void Awake() {
        // Cabinet quality is reset to 0 each time this room object wakes.
        ModelLocator.getInstance.cabineQuality = 0;
        popupTipsAct.resource.dynamicLoading = true;
        Singleton<ActivityManager>.instance.state = gameObject;
        HtmlContainer.RegisterHtEngine();

        Singleton<LookPlayerInformationManager>.instance.state = gameObject;
        NoticeDlgInstance();
        // These are static fields, so the recharge dialogs show their notices and waiting state on
        // the panels of whichever room last woke.
        RechargeDialog.PanelNotice = PanelNotice;
        RechargeDialog.PanelWaiting = PanelWaiting;
        RechargeAppStore.PanelNotice = PanelNotice;
        RechargeAppStore.PanelWaiting = PanelWaiting;

        Singleton<ShopManager>.instance.state = gameObject;
        // Also static: popups created after this point are parented under this room's popupParent.
        Popup.popupParent = popupParent;

        if (UserMgr.getInstance._nID == 6) {
            UserMgr.getInstance._nID = 7;
        }

        #region 屏蔽功能
        // With the shield flag on, activity, award, capsule, music-switch and music buttons are
        // hidden, and the chat expression button is disabled.
        if (UserMgr.getInstance.isShieldSystem) {
            Activity.gameObject.SetActive(false);
            ActivityCount.gameObject.SetActive(false);
            ButtonAward.gameObject.SetActive(false);
            ButtonNiuDan.gameObject.SetActive(false);

            switchBtn.SetActive(false);
            btnMusic.SetActive(false);

            // GameObject.Find only returns active objects, so the chat panel and its input parent
            // are switched on just long enough to find ButtonExpression by path and disable it,
            // then switched off again.
            PanelChat.gameObject.SetActive(true);
            PanelChat.InputText.transform.parent.gameObject.SetActive(true);

            GameObject obj = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelChat/Bottom/ButtonExpression");
            if (obj) {
                Debug.LogError("found");
                obj.SetActive(false);
            }
            PanelChat.InputText.transform.parent.gameObject.SetActive(false);
            PanelChat.gameObject.SetActive(false);
        }
        #endregion

        // The platform account button is shown only when the platform reports that it has one.
        this.btnPlatform.SetActive(Singleton<Platform>.instance.platform.hasPlatform);
    }

    void Start() {
        // 时间同步
        Singleton<TimeUtils>.instance.SynTime();

        // One entry per room slot for foot and both hand effects, filled by the effect loaders
        // indexed by slot.
        FootEffect = new GameObject[4];
        HandEffectL = new GameObject[4];
        HandEffectR = new GameObject[4];

        Singleton<NormalStateManager>.instance.state = gameObject;

        Singleton<ClientSocket>.instance.still = false;

        Singleton<ClientSocket>.instance.SendMessage(4000, 6, new object[] { });      // 延时回包
        Singleton<ClientSocket>.instance.SendMessage(4400, 0, new object[] { });
        Singleton<ClientSocket>.instance.SendMessage(700, 113, new object[] { });

        //4个玩家的魅力等级显示
        for (int i = 0; i < MAX_ROOM_USER; i++) {
            // Each slot's charm icon prefab is instantiated under playerCharm[i] and kept hidden
            // until charm data is shown.
            playerCharmDes[i] = SingletonBehaviour<AssetUpdate>.instance.LoadGameoObject("PlayerCharm/PlayerCharm", playerCharm[i], true);
            playerCharmDes[i].SetActive(false);
        }
        avtShow = new UIAvatarShow[MAX_ROOM_USER];

        for (int i = 0; i < MAX_ROOM_USER; i++) {
            // player and lookPlayer objects must carry a UIAvatarShow component; the cached
            // references are indexed by slot.
            avtShow[i] = player[i].GetComponent<UIAvatarShow>();
        }

        avtShowLookPlayer = new UIAvatarShow[MAX_ROOM_USER];
        for (int i = 0; i < MAX_ROOM_USER; i++) {
            avtShowLookPlayer[i] = lookPlayer[i].GetComponent<UIAvatarShow>();
        }

#region 房主模式
        // The block runs only when this client created the room: it claims the host marker, sets
        // its own body and slot 0, and chooses music and scene.
        if (true == ModelLocator.getInstance.MyCreateRoom) {
            Master[0].spriteName = "Master";
            SetMyBody();

            OpenSlotState(0, false);
            
            // The host starts with easy-type random music and a random map, and selects music
            // index 0.
            ModelLocator.getInstance.byIsMusicRand = SongType.EASY;
            ModelLocator.getInstance.byIsMapRand = 1;
            SelectMusic(0);

            // Room types 0 and 2 show six scene buttons and pick a random scene. Random.Range with
            // int bounds excludes the upper bound, so SceneIndex is 0 to 4. The choice is sent to
            // the server with flag 0x01. Type 1 shows five buttons and fixes the scene at 1, and
            // no scene message is sent.
            if (0 == ModelLocator.getInstance.byRoomType || 0x02 == ModelLocator.getInstance.byRoomType) {
                SetSceneBtn(6);

                ModelLocator.getInstance.SceneIndex = UnityEngine.Random.Range(0, 5);
                Singleton<ClientSocket>.instance.SendMessage(1200, 2, new object[] { ModelLocator.getInstance.SceneIndex, 0x01 });
            }
            else if (0x01 == ModelLocator.getInstance.byRoomType) {
                SetSceneBtn(5);
                ModelLocator.getInstance.SceneIndex = 1;// to marry
            }
            _lookPlayer.Add(0x00, user);
            // The nickname is cleared while the extra look-on keys are added and is restored on
            // the same object afterwards; key 0x00 is added before the nickname is cleared.
            string nick = user.strNick;
            user.strNick = "";
            if (0 == ModelLocator.getInstance.byRoomType || 0x02 == ModelLocator.getInstance.byRoomType) {
                for (int i = 0x01; i < 0x09; i++) {
                    _lookPlayer.Add((byte)i, user);
                }
            }
            else if (0x01 == ModelLocator.getInstance.byRoomType) {
                for (int i = 0x01; i < 0x16; i++) {
                    _lookPlayer.Add((byte)i, user);
                }
            }
            user.strNick = nick;

            // Each room type loads its 3D scene only if no instance is already present; Unity
            // names instantiated copies with a "(Clone)" suffix, which is what Find looks for. The
            // shared AssetManager folder is set before every load. OnSceneLoadFinish receives true
            // only for the wedding hall.
            if (0 == ModelLocator.getInstance.byRoomType && null == GameObject.Find("lovegirl_waitingroom(Clone)")) {
                chuanName = "lovegirl_waitingroom";

                Singleton<AssetManager<GameObject>>.instance.folder = "Scene3D";
                Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, chuanName, new AssetManager<GameObject>.OnLoadFinish(OnSceneLoadFinish), new object[] { false });
                Singleton<LogManager>.instance.DebugLogWarning("Loading Room 3D");
            }
            else if (0x01 == ModelLocator.getInstance.byRoomType && null == GameObject.Find("weddinghall(Clone)")) {
                chuanName = "weddinghall";
                Singleton<AssetManager<GameObject>>.instance.folder = "Scene3D";
                Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, chuanName, new AssetManager<GameObject>.OnLoadFinish(OnSceneLoadFinish), new object[] { true });
            }
            else if (0x02 == ModelLocator.getInstance.byRoomType && null == GameObject.Find("wscene(Clone)")) {
                chuanName = "wscene";
                Singleton<AssetManager<GameObject>>.instance.folder = "Scene3D";
                Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, chuanName, new AssetManager<GameObject>.OnLoadFinish(OnSceneLoadFinish), new object[] { false });
            }
        }
#endregion

        // Request 1000/10 is sent only when the previous state was song selection.
        if (State.StateSelSong == ModelLocator.getInstance.PreState) {
            Singleton<ClientSocket>.instance.SendMessage(1000, 10, new object[] { });
        }

        // A new background track is loaded only if no object tagged BGMusic exists;
        // FindGameObjectWithTag returns null when none is found.
        GameObject bgmMusic = GameObject.FindGameObjectWithTag("BGMusic");
        if (null == bgmMusic) {        // 背景音乐
            int rand = Singleton<MusicInfoManager>.instance.BgmSongID();
            SingletonBehaviour<AssetUpdate>.instance.LoadBGMusicByID(rand, false);
        }

        // All mail indicators are hidden before the mail request 1800/12 is sent.
        RedBall.SetActive(false);         // 邮件红球提示
        RedBallMail.SetActive(false);  // 邮件红球的提示  邮件的已读未读信息
        MailCount.gameObject.SetActive(false);//邮件的已读未读信息
        UnreadCount.gameObject.SetActive(false);
        Singleton<ClientSocket>.instance.SendMessage(1800, 12, new object[] { });  // 发送获取邮箱信息
        Singleton<ClientSocket>.instance.SendMessage(4500, 4, new object[] { });

        #region 挂机处理
        // PanelWaiting is optional here: it is switched on only if assigned, and then request
        // 1000/16 is sent.
        if (PanelWaiting != null) {
            PanelWaiting.SetActive(true);
        }
        Singleton<ClientSocket>.instance.SendMessage(1000, 16, new object[] { });
        #endregion

        #region 进入房间 新的处理显示和侦邦定
        RoomName.text = UserMgr.getInstance.strRoomName;
        RoomNum.text = UserMgr.getInstance.strRoomNum;

        tweenRoomNameTitle();
        #endregion

        #region port VIPManager UserManager 判断是否显示进出房间动作
        // The look-on information is cleared and reinitialised before this client's own entry is
        // added below.
        Singleton<LookPlayerInformationManager>.instance.Clear();
        Singleton<LookPlayerInformationManager>.instance.init();
        if (true == ModelLocator.getInstance.MyCreateRoom) {
            // VIP flags are arrays indexed by the player's VIP level.
            if (Singleton<VIPManager>.instance.isChat[UserMgr.getInstance.byVIP]) {
                // The chat panel's Awake is called directly so that chatContainers and
                // publicChatContainer can be read straight after.
                PanelChat.Awake();

                HtmlContainer publicM = PanelChat.chatContainers[(int)RoomChatDlg.ChatType.Current];
                HtmlContainer.HtmlParse publicHtmlParse = PanelChat.publicChatContainer.htmlParse;
                Color publicColor = PanelChat.publicChatContainer.nicknameColor;

                // The parse hook and nickname colour of both the public and the current container
                // are saved, replaced with null and red for the single welcome Chat call, then put
                // back, so later messages keep their normal style.
                PanelChat.publicChatContainer.htmlParse = null;
                PanelChat.publicChatContainer.nicknameColor = new Color(1, 0, 0);

                HtmlContainer.HtmlParse htmlParse = publicM.htmlParse;
                Color color = publicM.nicknameColor;

                publicM.htmlParse = null;
                publicM.nicknameColor = new Color(1, 0, 0);

                // The second format string receives "vip" plus the VIP level, the user name, and
                // "vipnew" plus nVIPNew.
                PanelChat.Chat(RoomChatDlg.ChatType.Current, UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_START_TIP1],
                               string.Format(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_START_TIP2], "vip" + UserMgr.getInstance.byVIP.ToString(), UserMgr.getInstance.UserName, "vipnew" + UserMgr.getInstance.nVIPNew.ToString()), 0, 0, 0);

                PanelChat.publicChatContainer.htmlParse = publicHtmlParse;
                PanelChat.publicChatContainer.nicknameColor = publicColor;

                publicM.htmlParse = htmlParse;
                publicM.nicknameColor = color;
            }

            Singleton<ClientSocket>.instance.SendMessage(1000, 15, new object[] { });//获取魅力值
            // The host registers itself at look-on index 0 with flag 0x01, its gender, level,
            // charm level and VIP level.
            Singleton<LookPlayerInformationManager>.instance.AddLookPlayerInformation(0, UserMgr.getInstance.UserName, UserMgr.getInstance.Gender, (ushort)UserMgr.getInstance.Level, 0x01, UserMgr.getInstance._byCharmLevel, UserMgr.getInstance.byVIP);
            if (Singleton<VIPManager>.instance.isWaitMotion[UserMgr.getInstance.byVIP]) {//VIP特效动画
                if (playerControl[0] != null) {
                    playerControl[0].SendMessage("IsPlayingAnim");
               // Gender 0 plays the VIP_woman animation; any other value plays VIP_man.
               if(UserMgr.getInstance.Gender ==0)//性别不同的动
                   playerControl[0].SendMessage("AnimationCrossFade", "VIP_woman");
               else
                  playerControl[0].SendMessage("AnimationCrossFade", "VIP_man");
                }
            }
            if (Singleton<VIPManager>.instance.isRoomIntoMusic[UserMgr.getInstance.byVIP])//进入房间音效
            {
                LoadVIPMusic();
            }
            // With the wait motion, StartVIPEft runs after its delays. It shows the foot effect
            // only when a halo is configured (not "0") and none is equipped. If a halo is
            // configured but one is equipped, no coroutine starts and vip_eft is not loaded.
            // Without the wait motion, a configured, unequipped halo loads at once.
            if (Singleton<VIPManager>.instance.isWaitMotion[UserMgr.getInstance.byVIP])
            {
                if (Singleton<VIPManager>.instance.strFoothalo[UserMgr.getInstance.byVIP] != "0")//vip特效役会开启
                {
                    if (!UserMgr.getInstance.isEquipFootHalo()) //是否装备道具
                    {
                        StartCoroutine(StartVIPEft(0, true));
                    }
                }
                else
                    StartCoroutine(StartVIPEft(0, false));


            }
            else if (Singleton<VIPManager>.instance.strFoothalo[UserMgr.getInstance.byVIP] != "0")
            {
                if (!UserMgr.getInstance.isEquipFootHalo())//是否装备道具
                {
                    LoadFootEffect(0);
                }
            }
           
            // The hand effect depends only on the hand halo setting and whether a hand band is
            // equipped, whatever the wait motion.
            if (Singleton<VIPManager>.instance.strHandhalo[UserMgr.getInstance.byVIP] != "0")
            {
                if (!UserMgr.getInstance.isEquipHandBand())//是否装备道具
                {
                    LoadHandEffect(0);
                }
            }
        }
        #endregion
        #region port LookPlayerInformationManager 看玩家信息的界面
        LabelLookOnnum.text = Singleton<LookPlayerInformationManager>.instance.LookOnNum().ToString();


        NewGuideSecond.showTips = true;
        // Wedding rooms (type 1) disable the bag button's collider and hide the open and closed
        // markers on all four slots.
        if (ModelLocator.getInstance.byRoomType == 1) {
            ButtonBag.GetComponent<BoxCollider>().enabled = false;
            for (int i = 0; i < MAX_ROOM_USER; i++) {
                CloseSlotGo[i].SetActive(false);
                OpenSlotGo[i].SetActive(false);
            }
        }
        #endregion

        #region 婚礼猜关灯
        if (1 == ModelLocator.getInstance.byRoomType) {
            CloseSlotGo[2].SetActive(false);
            CloseSlotGo[3].SetActive(false);
            OpenSlotGo[2].SetActive(false);
            OpenSlotGo[3].SetActive(false);
        }
        #endregion
        #region 此协议处理
        Singleton<ClientSocket>.instance.SendMessage(4800, 0, new object[] { });
        #endregion
        #region Port Area : LBS系统
        // The LBS panel is optional and starts hidden when assigned.
        if (lbsPanel != null)
            lbsPanel.SetActive(false);
        #endregion
    }

    void lbsOn() {
    }
    void lbsOff() {
    }

    /// <summary>
    /// Waits three seconds, loads vip_eft for the slot through OnGameObjectLoadFinish, naming
    /// OnVipEftLoadFinish and the slot as arguments, and waits three more seconds. It then adds the
    /// foot effect if asked to and the slot is still occupied in _DiUser. It runs on this
    /// behaviour, so destroying the behaviour ends the wait early.
    /// </summary>
    IEnumerator StartVIPEft(byte bySlot, bool isShowFootEft)
    {
        yield return new WaitForSeconds(3.0f);
        if (!assetTable.ContainsKey("vip_eft"))
        {
            assetTable["vip_eft"] = new List<GameObject>();
        }
        Singleton<AssetManager<GameObject>>.instance.folder = "EffectPrefab";
        Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, "vip_eft", new AssetManager<GameObject>.OnLoadFinish(OnGameObjectLoadFinish), new object[] { "OnVipEftLoadFinish", bySlot });

        yield return new WaitForSeconds(3.0f);
        if (isShowFootEft && _DiUser.ContainsKey(bySlot) && _DiUser[bySlot] != null)
        {
            LoadFootEffect(bySlot);
        }
        yield return null;
    }
        
    /// <summary>
    ///开始播放楼下的背景音乐
    /// </summary>
    /// <param name="rand">播放的歌曲下标</param>
    /// <param name="audiosource">音源指针</param>
    IEnumerator StartBGMusic(int rand, AudioSource audiosource)
    {
        string strSongName = Singleton<MusicInfoManager>.instance.GetSongNameByIndex(rand) + ".mp3";
        using (WWW www = new WWW("file:///" + Application.persistentDataPath + "/Music/" + strSongName))
        {
            yield return www;
            if (www.error == null)
            {
                audiosource.clip = www.audioClip;
            }
        } 
        
        audiosource.Play();
        audiosource.loop = true;
    }

    void LateUpdate() {
        // Runs after every Update so the socket can show or hide the waiting panel each frame,
        // including when a recharge dialog was using the same panel.
        Singleton<ClientSocket>.instance.SwitchWaiting(PanelWaiting);
    }
}
