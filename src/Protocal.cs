/*
 * Declares the enums, delegates, a struct and interfaces that the client shares for message codes,
 * events, gameplay states, item slots and platform services. Enum members without an explicit
 * value take the previous value plus one, starting at zero, so a member's number depends on its
 * position and inserting or removing one renumbers everything after it. The *_BASE enums mostly
 * list a request followed by its acknowledgement. Where an enum ending in _Last starts at zero,
 * _Last equals the number of members before it.
 */
using UnityEngine;

internal class NetProtocol
{
}
internal enum ACHIEVEMENT_BASE
{
    ACHIEVEMENT_GET_INFO_REQ,
    ACHIEVEMENT_GET_INFO_ACK,
    ACHIEVEMENT_GET_REWARD_REQ,
    ACHIEVEMENT_GET_REWARD_ACK
}
internal enum ACTIVITY_BASE
{
    ACTIVITY_INFO_REQ,
    ACTIVITY_INFO_ACT,
    ACTIVITY_INFO_UPDATE_REQ,
    ACTIVITY_INFO_UPDATE_ACK,
    ACTIVITY_PRIZE_GET_REQ,
    ACTIVITY_PRIZE_GET_ACK
}
internal enum ACT_BASE
{
    ACT_GET_LIST_REQ,
    ACT_GET_LIST_ACK,
    ACT_GET_REWARD_REQ,
    ACT_GET_REWARD_ACK,
    ACIVITY_HAVA_REWARD_REQ,
    ACIVITY_HAVA_REWARD_ACK
}
/// <summary>
/// Six request/acknowledgement pairs numbered 0 to 11; the ACHIEVE_ pair belongs to this enum and
/// takes 10 and 11.
/// </summary>
internal enum AV_BASE
{
    AV_ALL_INFO_REQ,
    AV_ALL_INFO_ACK,
    AV_DETAIL_INFO_REQ,
    AV_DETAIL_INFO_ACK,
    AV_GET_PRIZE_REQ,
    AV_GET_PRIZE_ACK,
    AV_NEW_INFO_REQ,
    AV_NEW_INFO_ACK,
    AV_PRIZE_INFO_REQ,
    AV_PRIZE_INFO_ACK,
    ACHIEVE_PRIZE_NOT_GET_REQ,
    ACHIEVE_PRIZE_NOT_GET_ACK
}
public enum AvatarType
{
    Avatar,
    Prop,
    _Last
}
public enum BandMode
{
    Narrow,
    Wide
}
public enum BubbleState
{
    ComeingUp,
    Showing,
    Hiding,
    Disable
}
public enum CHAT_CHANNEL
{
    LoudSpeaker,
    Room,
    Family,
    Lover,
    Whisper,
    System
}
internal enum CLEAN_BASE
{
    CLEAN_START_REQ,
    CLEAN_START_ACK,
    CLEAN_NUMBER_REQ,
    CLEAN_NUMBER_ACK,
    CLEAN_CAN_GET_REQ,
    CLEAN_CAN_GET_ACK,
    CLEAN_GET_REQ,
    CLEAN_GET_ACK
}
public enum CLICKSTATE
{
    Began,
    Pressed,
    Ended,
    NoClick
}
/// <summary>
/// Holds only _Last, so its single value is 0.
/// </summary>
internal enum CheckIn
{
    _Last
}
/// <summary>
/// A value type, so assigning or passing it copies all three fields; its default has a null camera,
/// a zero position and clickState Began, because Began is the first CLICKSTATE member.
/// </summary>
public struct ClickInfo
{
    public Camera curCamera;
    public Vector2 clickPos;
    public CLICKSTATE clickState;
}
/// <summary>
/// Numbering starts at 0x3e8 and counts up, so MatchStart is 0x3e9 and MatchResult, sixteen after
/// ShowStart, is 0x3f8; this stays below ClubStatisEvent (0x44c) and ClubUIEvent (0x4b0), keeping
/// the three ranges apart.
/// </summary>
public enum ClubEvent
{
    ShowStart = 0x3e8,
    MatchStart,
    ClubStart,
    ShowMine,
    ShowRole,
    MatchRole,
    ChooseSwitch,
    ApproveSwitch,
    MatchChoose,
    MatchApprove,
    ChooseFinish,
    ChooseRequest,
    ApproveRequest,
    ChooseResult,
    ApproveResult,
    ApproveFailure,
    MatchResult
}
internal enum ClubStatisEvent
{
    StatisDance = 0x44c
}
internal enum ClubUIEvent
{
    AddHearts = 0x4b0
}
internal enum CreateRoom
{
    ChooseScene,
    ChooseSong,
    Start,
    NotesPos,
    ClickClear,
    ClickTime,
    OKButton,
    _Last
}
/// <summary>
/// Backed by a byte, so each value fits in one byte: DANCE_NORMAL 0, DANCE_MARRY 1, DANCE_VIP 2.
/// </summary>
public enum DANCE_TYPE : byte
{
    DANCE_NORMAL,
    DANCE_MARRY,
    DANCE_VIP
}
/// <summary>
/// Anonymous is 0 and the generic slots Type1 to Type10 take 6 through 15.
/// </summary>
public enum DCAccountType
{
    Anonymous,
    Registered,
    SianWeibo,
    QQ,
    TencentWeibo,
    ND91,
    Type1,
    Type2,
    Type3,
    Type4,
    Type5,
    Type6,
    Type7,
    Type8,
    Type9,
    Type10
}
public enum DCGender
{
    Unknown,
    Male,
    Female
}
/// <summary>
/// Starts at 1, so GuideLine is 1 and Other is 6; zero, the default of an unassigned field of this
/// type, matches no member.
/// </summary>
public enum DCTaskType
{
    GuideLine = 1,
    MainLine,
    BranchLine,
    Daily,
    Activity,
    Other
}
/// <summary>
/// Codes run from PreloadFinish at 0 to InitData at 38; StatisDance here is 30, a different number
/// from ClubStatisEvent.StatisDance at 0x44c.
/// </summary>
public enum DanceEvent
{
    PreloadFinish,
    InitDance,
    CheckStartTime,
    StartDance,
    StartNotes,
    TimePass,
    SwitchScene,
    SwitchCamera,
    SwitchNotes,
    SwitchKeyboard,
    CameraSwap,
    OnlookerSet,
    PlayEffect,
    PlaySound,
    PlayStep,
    PlayMotion,
    RoleLeave,
    RoleEffect,
    RoleMove,
    BuildNotes,
    BuildNotesDone,
    NoteClick,
    SpaceClick,
    NotesJudge,
    JudgeResult,
    RoleState,
    RefreshScores,
    EndNotes,
    OnlookerEnd,
    EndDance,
    StatisDance,
    PushData,
    NextNote,
    GetNotesReq,
    GetNotesAck,
    DanceLeave,
    RoleShowStart,
    SwapRolePosition,
    InitData
}
/// <summary>
/// Starts at 5, so RightHand is 5, Item is 19 and _Last is 20; here _Last is not the member count,
/// and a loop over the slots has to run from RightHand up to _Last.
/// </summary>
public enum Decoration
{
    RightHand = 5,
    Wing,
    Tail,
    Pack,
    Pate,
    Shoulder,
    Leg,
    Glasses,
    Horse,
    Mouth,
    Mark,
    HandBand,
    FootHalo,
    Necklace,
    Item,
    _Last
}
/// <summary>
/// _Last is 9, the number of categories before it.
/// </summary>
public enum DisplayType
{
    Prop,
    Decoration,
    Hair,
    Face,
    Coat,
    Pants,
    Shoes,
    NotForSale,
    Exhibition,
    _Last
}
internal enum LANRARO_BASE
{
    LANRARO_TIME_REQ,
    LANRARO_TIME_ACK
}
/// <summary>
/// EH_GAME_ASK_REQ has no acknowledgement member and takes 4.
/// </summary>
internal enum EH_BASE
{
    EH_ALIVE_REQ,
    EH_ALIVE_ACK,
    EH_COUNTUSER_REQ,
    EH_COUNTUSER_ACK,
    EH_GAME_ASK_REQ
}
internal enum EnterRoom
{
    _Last
}
/// <summary>
/// Both delegates take any number of arguments packed into one object array, so a handler must know
/// the order and cast each element; the two types share a signature but are distinct and do not
/// convert into each other.
/// </summary>
public delegate void EventCallBack(params object[] args);
public delegate void EventHandler(params object[] args);
/// <summary>
/// Twenty-six request/acknowledgement pairs fill 0 to 51, and FAMILY_INVITE_NOTICE, which has no
/// request, takes 52.
/// </summary>
internal enum FAMILY_BASE
{
    FAMILY_CREATE_REQ,
    FAMILY_CREATE_ACK,
    FAMILY_SET_AUTO_PASS_REQ,
    FAMILY_SET_AUTO_PASS_ACK,
    FAMILY_QUICK_APPLY_REQ,
    FAMILY_QUICK_APPLY_ACK,
    FAMILY_APPLY_REQ,
    FAMILY_APPLY_ACK,
    FAMILY_INVITE_REQ,
    FAMILY_INVITE_ACK,
    FAMILY_ACCEPT_INVITE_REQ,
    FAMILY_ACCEPT_INVITE_ACK,
    FAMILY_GET_MEMBER_LIST_REQ,
    FAMILY_GET_MEMBER_LIST_ACK,
    FAMILY_GET_FAMILY_LIST_REQ,
    FAMILY_GET_FAMILY_LIST_ACK,
    FAMILY_ALTER_NOTICE_REQ,
    FAMILY_ALTER_NOTICE_ACK,
    FAMILY_ALTER_MEDAL_REQ,
    FAMILY_ALTER_MEDAL_ACK,
    FAMILY_SIGN_REQ,
    FAMILY_SIGN_ACK,
    FAMILY_DONATE_REQ,
    FAMILY_DONATE_ACK,
    FAMILY_GET_INVITE_LIST_REQ,
    FAMILY_GET_INVITE_LIST_ACK,
    FAMILY_APPLY_CHECK_REQ,
    FAMILY_APPLY_CHECK_ACK,
    FAMILY_ALL_APPLY_CHECK_REQ,
    FAMILY_ALL_APPLY_CHECK_ACK,
    FAMILY_QUIT_REQ,
    FAMILY_QUIT_ACK,
    FAMILY_DISMISS_REQ,
    FAMILY_DISMISS_ACK,
    FAMILY_TRANSFER_MASTER_REQ,
    FAMILY_TRANSFER_MASTER_ACK,
    FAMILY_CANCEL_TRANSFER_REQ,
    FAMILY_CANCEL_TRANSFER_ACK,
    FAMILY_PROMOTED_TO_MANAGER_REQ,
    FAMILY_PROMOTED_TO_MANAGER_ACK,
    FAMILY_REDUCEED_TO_MEMBER_REQ,
    FAMILY_REDUCEED_TO_MEMBER_ACK,
    FAMILY_KICK_MEMBER_REQ,
    FAMILY_KICK_MEMBER_ACK,
    FAMILY_BASE_INFO_REQ,
    FAMILY_BASE_INFO_ACK,
    FAMILY_APPLY_LIST_REQ,
    FAMILY_APPLY_LIST_ACK,
    FAMILY_CHAT_REQ,
    FAMILY_CHAT_ACK,
    FAMILY_GET_SIGN_STATE_REQ,
    FAMILY_GET_SIGN_STATE_ACK,
    FAMILY_INVITE_NOTICE
}
internal enum FIRST_PAY_BASE
{
    FP_GETINFO_REQ,
    FP_GETINFO_ACK,
    FP_GETREWARD_REQ,
    FP_GETREWARD_ACK
}
public enum FileBrowserType
{
    File,
    Directory
}
internal enum GUIDE_BASE
{
    GUIDE_GET_STEP_ID_REQ,
    GUIDE_GET_STEP_ID_ACK,
    GUIDE_GET_SET_ID_REQ,
    GUIDE_GET_SET_ID_ACK
}
/// <summary>
/// Lone requests shift the parity of later pairs: after GW_SERVERLINK_REQ at 10, GW_CHANNELSEL_REQ
/// is 11 and its reply 12, while after the lone GW_CLIENT_NEED_ACTIVE_REQ at 17,
/// GW_GET_RAND_FRIEND_REQ is even again at 18.
/// </summary>
internal enum GW_BASE
{
    GW_REGISTER_REQ,
    GW_REGISTER_ACK,
    GW_LOGIN_REQ,
    GW_LOGIN_ACK,
    GW_CHAR_CREAT_REQ,
    GW_CHAR_CREAT_ACK,
    GW_PLANETLIST_REQ,
    GW_PLANETLIST_ACK,
    GW_CHANNELLIST_REQ,
    GW_CHANNELLIST_ACK,
    GW_SERVERLINK_REQ,
    GW_CHANNELSEL_REQ,
    GW_CHANNELSEL_ACK,
    GW_TRY_PLAY_REQ,
    GW_TRY_PLAY_ACK,
    GW_REFRESH_TOKEN_REQ,
    GW_REFRESH_TOKEN_ACK,
    GW_CLIENT_NEED_ACTIVE_REQ,
    GW_GET_RAND_FRIEND_REQ,
    GW_GET_RAND_FRIEND_ACK,
    GW_FRIENDADD_REQ,
    GW_FRIENDADD_ACK,
    GW_GET_DEFAULT_AVATAR_REQ,
    GW_GET_DEFAULT_AVATAR_ACK,
    GW_NEW_PLAYER_ENTER_CHANNEL_REQ,
    GW_NEW_PLAYER_LOG_REQ,
    GW_VERSION_REQ,
    GW_VERSION_ACK,
    GW_GET_REWARD_AVATAR_REQ,
    GW_GET_REWARD_AVATAR_ACK
}
/// <summary>
/// Implicit values run to GX_SELMODE_ACK at 22, then jump to 0x72 for GX_DANCE_START_REQ, and the
/// club dance pairs continue to GX_CLUBDANCE_ACP_LOVE_ACK at 0x7b.
/// </summary>
internal enum GX_BASE
{
    GX_SELMUSIC_REQ,
    GX_SELMUSIC_ACK,
    GX_SELMAP_REQ,
    GX_SELMAP_ACK,
    GX_READY_REQ,
    GX_READY_ACK,
    GX_START_REQ,
    GX_START_ACK,
    GX_PLAYING_REQ,
    GX_PLAYING_ACK,
    GX_END_REQ,
    GX_END_ACK,
    GX_ALLEND_ACK,
    GX_FINISHLOADING_REQ,
    GX_FINISHLOADING_ACK,
    GX_NOW_NOTES_ACK,
    GX_SHOWTIME_HIT_REQ,
    GX_SONG_STAR_INFO_REQ,
    GX_SONG_STAR_INFO_ACK,
    GX_SONG_STAR_PRIZE_REQ,
    GX_SONG_STAR_PRIZE_ACK,
    GX_SELMODE_REQ,
    GX_SELMODE_ACK,
    GX_DANCE_START_REQ = 0x72,
    GX_DANCE_START_ACK,
    GX_WECHAT_SHARE_REQ,
    GX_WECHAT_SHARE_ACK,
    GX_CLUBDANCE_PLAYING_REQ,
    GX_CLUBDANCE_PLAYING_ACK,
    GX_CLUBDANCE_OVERTRUE_REQ,
    GX_CLUBDANCE_OVERTRUE_ACK,
    GX_CLUBDANCE_ACP_LOVE_REQ,
    GX_CLUBDANCE_ACP_LOVE_ACK,
    /// <summary>
    /// Explicit 0x7f leaves 0x7c to 0x7e with no member.
    /// </summary>
    GX_CLUBDANCE_ALLEND_ACK = 0x7f,
    /// <summary>
    /// Explicit 0x81 skips 0x80, so the two members that follow are 0x82 and 0x83.
    /// </summary>
    GX_CLUBDANCE_REWARD_ACK = 0x81,
    GX_APPSTORE_COMMENT_REWARD_REQ,
    GX_APPSTORE_COMMENT_REWARD_ACK
}
/// <summary>
/// Female is 0 and Male 1 here, while DCGender has Male 1 and Female 2, so casting between the two
/// by number does not keep the gender.
/// </summary>
public enum Gender
{
    Female,
    Male,
    _NONE
}
/// <summary>
/// HO_T1_ACK to HO_T4_ACK take 6 to 9 with no request members, so HO_FORCE_ITEM_REQ starts again on
/// an even value at 10.
/// </summary>
internal enum HO_BASE
{
    HO_WARDROBE_REQ,
    HO_WARDROBE_ACK,
    HO_WARDROBE_ITEM_REQ,
    HO_WARDROBE_ITEM_ACK,
    HO_DBLCLICK_REQ,
    HO_DBLCLICK_ACK,
    HO_T1_ACK,
    HO_T2_ACK,
    HO_T3_ACK,
    HO_T4_ACK,
    HO_FORCE_ITEM_REQ,
    HO_FORCE_ITEM_ACK,
    HO_FORCE_ITEM_KEY_REQ,
    HO_FORCE_ITEM_KEY_ACK,
    HO_FORCE_ITEM_KEY_PRICE_REQ,
    HO_FORCE_ITEM_KEY_PRICE_ACK,
    HO_GET_REWARD_AVT_REQ,
    HO_GET_REWARD_AVT_ACK,
    HO_INSERT_REWARD_AVT_REQ,
    HO_INSERT_REWARD_AVT_ACK,
    HO_HAVE_GET_REWARD_AVT_REQ,
    HO_HAVE_GET_REWARD_AVT_ACK,
    HO_INSERT_REWARD_AVT2_REQ,
    HO_INSERT_REWARD_AVT2_ACK,
    HO_QUERY_REWARD_AVT_REQ,
    HO_QUERY_REWARD_AVT_ACK
}
/// <summary>
/// Each member is either a read-only property or a command with no return value, so callers learn
/// results by reading the properties afterwards.
/// </summary>
public interface IPlatform
{
    string platformName { get; }

    string appId { get; }

    string weChatId { get; }

    string userId { get; }

    string nickname { get; }

    string token { get; }

    bool isLogined { get; }

    bool needSwitchAccount { get; }

    bool needLogoff { get; }

    bool hasPlatform { get; }

    string XinGeAPPID { get; }

    string XinGeSecret { get; }

    void login();

    void autoShowLoginView();

    void switchAccount();

    void logout();

    void logoff();

    void showFloatBar();

    void hideFloatBar();

    void recharge(string json);

    void antiAddiction(string json);

    void showPlatform();

    void faceBookShare(string title, string content, string imgPath);
}
public interface IStateManager
{
    GameObject state { get; set; }
}
internal enum LOTTERY_BASE
{
    LOTTERY_LOAD_PRIZE_INFO_REQ,
    LOTTERY_LOAD_PRIZE_INFO_ACK,
    LOTTERY_REFRESH_PRIZE_REQ,
    LOTTERY_REFRESH_PRIZE_ACK,
    LOTTERY_GET_PRIZE_REQ,
    LOTTERY_GET_PRIZE_ACK,
    LOTTERY_GET_NiuDan_INFO_REQ,
    LOTTERY_GET_NiuDan_INFO_ACK,
    LOTTERY_GET_NiuDan_EGG_PRIZE_REQ,
    LOTTERY_GET_NiuDan_EGG_PRIZE_ACK,
    LOTTERY_GET_PRAY_INFO_REQ,
    LOTTERY_GET_PRAY_INFO_ACK,
    LOTTERY_GET_PRAY_PRIZE_REQ,
    LOTTERY_GET_PRAY_PRIZE_ACK,
    LOTTERY_GET_EGG_QUAN_REQ,
    LOTTERY_GET_EGG_QUAN_ACK
}
