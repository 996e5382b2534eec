// Ids and groups named only through a file's using line go into that namespace. Namespaces that
// such using lines name but that hold nothing of this project are declared empty, so the using
// lines stand as written.

// PlayerList.cs
namespace Code.GameData.Data.TimeTask
{
    internal enum GAME_COMMAND
    {
        C_TO_GS_F2 = (int)Major.XG_BASE,
        C_TO_GS_F5 = (int)Major.XG_BASE,
        C_TO_GS_F7 = (int)Major.XG_BASE,
        C_TO_GS_F8 = (int)Major.XG_BASE
    }

    internal enum SUB_COMMAND
    {
        SUB_CL_XG_PLAYER_INFO = (int)XG_BASE.XG_USERDETAIL_REQ,
        SUB_CL_XG_USERLIST = (int)XG_BASE.XG_USERLIST_REQ,
        SUB_CL_XG_FRIENDLIST = (int)XG_BASE.XG_FRIENDLIST_REQ,
        SUB_CL_HO_TEAM_INVITE_OTHER_PLAYER_REQ = (int)XG_BASE.XG_INVITE_REQ,
        SUB_CL_SCENE_SEND_FLOWER = (int)XG_BASE.XG_SEND_FLOWER_REQ,
        SUB_CL_SET_GUIDE_STEP = (int)XG_BASE.XG_NEW_PLAYER_UPDATE_REQ
    }
}

// StateRoom.SlotsAndPanels.cs (also names Common and Audio)
namespace Network
{
    internal enum NETWORK_CMD
    {
        CMD_GX = (int)Major.XG_BASE,
        CMD_AB = (int)Major.RM_BASE,
        CMD_SM = (int)Major.GX_BASE
    }

    internal enum CMD_GX
    {
        CMD_GX_SET_PROPERTY_REQ = (int)XG_BASE.XG_SAVECONFIG_REQ,
        CMD_GX_SET_SYSTEM_OPEN_REQ = 144 // not in the tables
    }

    internal enum CMD_AB
    {
        CMD_AB_CMD_RM_BAN_REQ = (int)RM_BASE.RM_SLOTCTRL_REQ
    }

    internal enum CMD_SM
    {
        CMD_SM_PRACTICE_MUSIC_UPDATE_REQ = (int)GX_BASE.GX_SONG_STAR_INFO_REQ
    }
}

// SevenGiftDlg.cs: REQ_* go uncast into SendMessage's int minor.
namespace npc
{
    internal enum MessageType
    {
        MsgType_User = (int)Major.XG_BASE,
        MsgType_Activity = (int)Major.OTHER_BASE
    }

    internal static class REQ_Activity_ID
    {
        public const int ACTIVITY_SEVEN_DAY_SIGN = (int)OTHER_BASE.SEVEN_DAY_SIGN_REQ;
        public const int ACTIVITY_SEVEN_DAY_ADD_SIGN = (int)OTHER_BASE.SEVEN_DAY_ADD_SIGN_REQ;
        public const int ACTIVITY_SEVEN_DAY_GET_REWARD = (int)OTHER_BASE.SEVEN_DAY_GET_REWARD_REQ;
    }

    internal static class REQ_User_ID
    {
        public const int USER_GET_USERINFO = (int)XG_BASE.XG_GET_NOW_MB_REQ;
    }
}

// SaoDangLogic.cs
namespace ZalroRo
{
    internal enum CleanNumberAction
    {
        StartCleanNumber = (int)CLEAN_BASE.CLEAN_START_REQ,
        Update = (int)CLEAN_BASE.CLEAN_NUMBER_REQ
    }

    internal enum Component_32
    {
        Close_Button_Window = 28 // not in the tables
    }
}

namespace Protocol { }                // StateLogin.cs, RiftNetwork.cs
namespace Common { }                  // StateRoom.SlotsAndPanels.cs
namespace Audio { }                   // StateRoom.SlotsAndPanels.cs
namespace Common.Localization { }     // MailDlg.cs
namespace Common.Message { }          // MailDlg.cs
namespace ShareProtocol { }           // MailDlg.cs
namespace ClientNetwork { }           // ShoppingCartManager.cs
namespace FennelorFramework { }       // StateAchievement.cs
namespace RenviTro.Addon { }          // CheckmonthManger.cs
namespace SytaTo.Prot { }             // ComposeManager.cs, DailyTaskManager.cs

// DanceUI.cs (ClubGameUI.cs and DanceUI.cs alias the rest of GameCore.LogicControl to the global types)
namespace GameCore.LogicControl
{
    // The "danceMode" dance data: 0 free (async), 1 synchronous (DanceMode.isAsync).
    internal enum DanceMode : byte
    {
        FREE = 0,
        NORMAL = 1
    }

    // The "danceType" dance data, as DANCE_TYPE.
    internal enum DanceType : byte
    {
        MARRY = DANCE_TYPE.DANCE_MARRY
    }
}
