// Symbolic protocol ids the sends and handlers name. On the wire only major + minor counts, so each
// value is tied to the game's own tables (Major, XG_BASE, RM_BASE ... in AnimationOrTween/Main.cs and
// Protocal.cs, network.md). Ids marked "not in the tables" are not known from the code; they get a
// free number of their group so nothing else is hit by mistake.

/// <summary>Ids used inside the handler components (StateTask, StateTalent, PLayerListDlg ...).
/// Nested here because Event and Server are also UnityEngine.Event and the Server component.</summary>
public abstract partial class EventBehaviour
{
    protected enum Protocol
    {
        Event = (int)Major.XG_BASE,
        Server = (int)Major.RK_BASE,
        RoomSys = (int)Major.RM_BASE,
        Item = (int)Major.HO_BASE,
        Task = (int)Major.TASK_BASE,
        // Full ids, sent with Command (0) as the other half.
        TOOL_OTHER_RECOMMEND_FRIEND_LIST = (int)Major.OTHER_BASE + (int)OTHER_BASE.RECOMMEND_FRIEND_LIST_REQ,
        TOOL_GARDEN_PLANT_GENERATE = (int)Major.XG_BASE + (int)XG_BASE.XG_SEND_FLOWER_REQ,
        APP_IMAGE_DATA_REQ = (int)Major.XG_BASE + (int)XG_BASE.XG_USERDETAIL_REQ,
        APP_XG_FRIEND_QUERY_USERINFO = (int)Major.OTHER_BASE + (int)OTHER_BASE.USER_SOCIAL_INFO_REQ
    }

    protected enum Command
    {
        MSG_NOTICE = 0,
        MSG_APP = 0
    }

    protected enum Event
    {
        CREATE_ROOM_REQ = (int)XG_BASE.XG_ROOMCREATE_REQ,
        USER_INFO_UPDATE_REQ = (int)XG_BASE.XG_GET_NOW_MB_REQ,
        EVENT_INFO_UPDATE_REQ = (int)XG_BASE.XG_NEW_PLAYER_UPDATE_REQ,
        GET_TALENT_REQ = 139 // not in the tables
    }

    protected enum Server
    {
        LAST_WEEK_RK_REQ = (int)RK_BASE.LAST_WEEK_RK_REQ,
        HIS_RANK_ACK = (int)RK_BASE.RK_STARFASHION_REQ
    }

    protected enum RoomSys
    {
        EXIT_ROOM_REQ = (int)RM_BASE.RM_OUTOF_REQ
    }

    protected enum Item
    {
        ITEM_LIST_REQ = (int)HO_BASE.HO_WARDROBE_ITEM_REQ
    }

    protected enum Task
    {
        TASK_GET_LIST_REQ = (int)TASK_BASE.TASK_GET_LIST_REQ,
        TASK_ACCEPT_REQ = (int)TASK_BASE.TASK_ACCEPT_REQ,
        TASK_GET_REWARD_REQ = (int)TASK_BASE.TASK_GET_REWARD_ERQ
    }
}

/// <summary>Handler ids named by [ProtocolProcess] (StateStatis).</summary>
public static class MessageProtocol
{
    public enum Message
    {
        MESSAGE_XG_DISCOUNTLEVEL_ACK = (int)Major.XG_BASE + (int)XG_BASE.XG_LEVEL_DISCOUNT_INFO_ACK,
        MSG_GX_ALLEND_ACK = (int)Major.GX_BASE + (int)GX_BASE.GX_ALLEND_ACK
    }
}

/// <summary>Marks a method as the handler of one protocol id.</summary>
[System.AttributeUsage(System.AttributeTargets.Method)]
public class ProtocolProcessAttribute : System.Attribute
{
    public MessageProtocol.Message protocol;

    public ProtocolProcessAttribute(MessageProtocol.Message protocol)
    {
        this.protocol = protocol;
    }
}

internal static class CMD
{
    public enum Main
    {
        User = (int)Major.XG_BASE,
        Rank = (int)Major.RK_BASE
    }

    public enum User
    {
        ProfileRequest = (int)XG_BASE.XG_CHARINFO_REQ
    }

    public enum Rank
    {
        AngryBirdRankRequest = (int)RK_BASE.RK_LV_RANK_REQ
    }
}

internal enum PROTOCAL_PLAYER
{
    LOBBY_REQUEST = (int)Major.XG_BASE,
    ROOM_RECORD_ACHIEVE_REQUEST = (int)Major.XG_BASE,
    GAME_REQUEST = (int)Major.GX_BASE,
    FRIEND_REQUEST = (int)Major.OTHER_BASE
}

internal enum PROTOCAL_GX_GAME_REQUEST
{
    GX_SONG_STAR_PRIZE_REQ = (int)GX_BASE.GX_SONG_STAR_PRIZE_REQ,
    GX_SELMODE_REQ = (int)GX_BASE.GX_SELMODE_REQ
}

internal enum PROTOCAL_XG_LOBBY_REQUEST
{
    XG_PLAYER_INFO_REQ = (int)XG_BASE.XG_USERDETAIL_REQ,
    XG_ADD_FRIEND_REQ = (int)XG_BASE.XG_FRIENDADD_REQ,
    XG_SEARCH_AREOUND_REQ = (int)XG_BASE.XG_SEARCH_AROUND_REQ
}

internal enum PROTOCAL_XG_FRIEND_REQUEST
{
    XG_FIND_FRIEND_REQ_1 = (int)OTHER_BASE.USER_SOCIAL_INFO_REQ
}

internal enum PROTOCAL_XG_ROOM_RECORD_ACHIEVE_REQUEST
{
    XG_ROOM_SLOTMACHINE_COUNT_REQ = 140 // not in the tables
}

internal enum MSG_TYPE
{
    CLIENT_OPT_TYPE_REQ = (int)Major.VIP_BASE,
    ACTIVITY_REQ = (int)Major.VIP_BASE,
    GIFT_REQ = (int)Major.VIP_BASE
}

internal enum CLIENT_OPT_TYPE
{
    VIP = (int)VIP_BASE.GET_VIP_INFO_REQ,
    VIP_BUY = (int)VIP_BASE.BEFORE_TO_BE_VIP_REQ,
    VIP_RECHARGE = 28 // not in the tables
}

internal enum ACTIVITY_OPT_TYPE
{
    GET_UC_VIP_SPECIFIC_REWARD = (int)VIP_BASE.GET_UC_VIP_SPECIFIC_REWARD_REQ,
    GET_UC_FIRST_PAY_REWARD = (int)VIP_BASE.GET_UC_FIRST_PAY_REWARD_REQ,
    GET_COIN_EXCHANGE_VALUE = 30 // not in the tables
}

internal enum GIFT_OPT_TYPE
{
    GET_CLIENT_GIVE_GIFT = 32 // not in the tables
}

internal enum ProtocolSetting
{
    GAME = (int)Major.XG_BASE,
    DAILY = (int)Major.XG_BASE,
    PLAYER_INFO = (int)Major.VIP_BASE
}

internal enum NetPlayerInfo
{
    GET_RECHARGE_VIP_INFO_REQ = (int)VIP_BASE.GET_RECHARGE_VIP_INFO_REQ,
    GET_RECHARGE_VIP_REWARD_REQ = (int)VIP_BASE.GET_RECHARGE_VIP_REWARD_REQ
}

internal enum Daily
{
    // After a VIP reward the cash is fetched again.
    UPDATE_STATE = (int)XG_BASE.XG_GET_NOW_MB_REQ
}

internal enum Game
{
    XG_BRING_INFO_REQ = (int)XG_BASE.XG_BRING_INFO_REQ,
    XG_CANCEL_BRING_REQ = (int)XG_BASE.XG_CANCEL_BRING_REQ
}

internal static class NetAck
{
    public enum NETCMD_ACK
    {
        ACK_SYS = (int)Major.GW_BASE,
        ACK_PLANETLIST = (int)GW_BASE.GW_PLANETLIST_REQ,
        ACK_CHANNELLIST = (int)GW_BASE.GW_CHANNELLIST_REQ,
        ACK_CHANNELSEL = (int)GW_BASE.GW_CHANNELSEL_REQ
    }
}

internal static class CommonMessageDefine
{
    public const int CS_COMMON_MAIL_SYSTEM = (int)Major.ML_BASE;
    public const int CS_COMMON_USER_INFORMATION = (int)Major.XG_BASE;
}

internal static class MessageDefine
{
    public const int MD_USERINFO = (int)Major.XG_BASE;
    public const int MD_HOMEVIEW = (int)Major.XG_BASE;
    public const int MD_ROOM = (int)Major.RM_BASE;
    public const int MD_MARRY = (int)Major.MG_BASE;
}

internal enum eHomeViewCsMsgid
{
    HOMEVIEW_FLOWER_OBTAINED_TELLME = 139 // not in the tables
}

internal enum ePopupPlayerInfoSource
{
    // UserMgr.byStatePlayerInfo: 0 room, 1 garden, 2 rank/room list; 3 the mailbox.
    PPIS_BACKPACKGIFT = 3
}

internal enum eWeddingIntroduce
{
    WEDDING_NOTDEF = 0,
    WEDDING_MCASH_PAID = 1,
    WEDDING_ITEM_PACKAGE = 2
}

internal enum DataType
{
    MSG_GC_SocialPlayer_UploadVoiceSignReq = (int)OTHER_BASE.VOICE_SIGN_REQ,
    SocialPlayer_SendXinGeInfoReq = (int)OTHER_BASE.PUSH_INFO_DETAIL_REQ,
    MSG_GC_SocialPlayer_UpdatePhotoReq = (int)OTHER_BASE.UPLOAD_PHOTO_FINISH_REQ
}

internal enum ServeType
{
    SOCIAL_REQ = (int)Major.OTHER_BASE
}

internal enum XGOPType
{
    INIT = 0
}

internal enum REQUESTCODE
{
    FINDSTATUS = (int)RM_BASE.RM_ALLINFO_REQ,
    ADD_FRIEND = (int)XG_BASE.XG_FRIENDADD_REQ
}

// ExchangeDialog, PropleDialog, JumpToComment: the major is cast to short, the minor to byte.
internal enum SocketReqMsg
{
    CMD_MSG = (int)Major.XG_BASE,
    HALL_MSG = (int)Major.XG_BASE,
    ACCNT_MSG = (int)Major.GX_BASE
}

internal enum CmdMSG
{
    XG_GET_TYPEPRIZE_REQ = (int)XG_BASE.XG_GET_TYPE_PRIZE_REQ,
    // The first-pay ids are in FIRST_PAY_BASE (14000), which a byte minor over 700 cannot reach.
    FIRST_PAY_MUCH_DATA_ST_REQ = 143 // not in the tables
}

internal enum CmdHallMsg
{
    CHECK_FIRST_PAY_REQ = (int)XG_BASE.XG_CHECK_FIRST_PAY_REQ,
    PURCHASE_FIRST_PAY_MUCH_REQ = 145 // not in the tables
}

internal enum CmdAccnt
{
    JUMP_TO_COMMENT_REQ = (int)GX_BASE.GX_APPSTORE_COMMENT_REWARD_REQ
}
