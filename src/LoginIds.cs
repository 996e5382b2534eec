// Ids StateLogin names (its `using BehaviorControl;`).
namespace BehaviorControl
{
    /// <summary>Gateway request group (GW_BASE); converts to the int major ClientSocket.SendMessage takes.</summary>
    public struct MSGCS2G
    {
        public static readonly MSGCS2G Login = new MSGCS2G((int)Major.GW_BASE);

        private readonly int _id;

        private MSGCS2G(int id)
        {
            _id = id;
        }

        public static implicit operator int(MSGCS2G group)
        {
            return group._id;
        }
    }

    /// <summary>Lobby request groups: ExploreProgress is OTHER_BASE (+64 = PAY_INFO_REQ), EveryDayTask
    /// is GW_BASE (+17 = GW_CLIENT_NEED_ACTIVE_REQ).</summary>
    public struct MSGCS2L
    {
        public static readonly MSGCS2L ExploreProgress = new MSGCS2L((int)Major.OTHER_BASE);
        public static readonly MSGCS2L EveryDayTask = new MSGCS2L((int)Major.GW_BASE);

        private readonly int _id;

        private MSGCS2L(int id)
        {
            _id = id;
        }

        public static implicit operator int(MSGCS2L group)
        {
            return group._id;
        }
    }

    /// <summary>
    /// Result codes of the gateway replies (603 login, 612 channel select, 601 register, 614 try-play).
    /// 0 is success (ChannelDlg and StateLobbySel read 0 as success for 612); 612's failures 1-6 follow
    /// ChannelDlg's order. The other numbers are not known from the code and are only kept distinct.
    /// </summary>
    public enum MSGSTATEG2C
    {
        MSGSTATEG2C_SUCCESS = 0,
        MSGSTATEG2C_EXIST = 1,
        MSGSTATEG2C_LOAD_FAILED = 2,
        MSGSTATEG2C_PLAYER_NUM_FULL = 3,
        MSGSTATEG2C_CHANNEL_ERROR = 4,
        MSGSTATEG2C_FOCUS_ERROR = 5,
        MSGSTATEG2C_PENDING_ERROR = 6,
        MSGSTATEG2C_STARTUP_ERROR = 7,
        MSGSTATEG2C_ID_ERROR = 8,
        MSGSTATEG2C_PSWD_ERROR = 9,
        MSGSTATEG2C_FORBIDDEN = 10,
        MSGSTATEG2C_FREEZE = 11,
        MSGSTATEG2C_ILLEGAL = 12,
        MSGSTATEG2C_GENDER_ERROR = 13,
        MSGSTATEG2C_NEW_PLAYER_ERROR = 14,
        MSGSTATEG2C_WRONG_CHANNEL = 15,
        MSGSTATEG2C_PERMITION_EXPIRE = 16,
        MSGSTATEG2C_START_UP_ERROR = 17,
        MSGSTATEG2C_BAN = 18,
        MSGSTATEG2C_DISABLED = 19
    }
}
