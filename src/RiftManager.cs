using System.Collections.Generic;

/// <summary>
/// The rift ("TuiTu", major 12000): progress through the chapters, the opponent of each mission and
/// the round's score. Requests go to the game server; the scenes pass the replies here to be read.
/// Every reply starts with an i32 result (0 = ok).
/// </summary>
public class RiftManager : Singleton<RiftManager>
{
    /// <summary>The opponent (computer dancer) of one mission.</summary>
    public class Mission
    {
        public string nickname = string.Empty;
        public string head = string.Empty;
        public byte sex;
        public int starFashion;
        public int passingScore;
    }

    private const int MAJOR = (int)Major.TUITU_BASE;

    /// <summary>Current node on the rift map (every fourth node is a chest).</summary>
    public int chapterIndex;
    /// <summary>Opponent of the current mission, an index into the NPC details.</summary>
    public int missionIndex;
    /// <summary>How many NPC details follow a refresh.</summary>
    public int missionCount;
    public int resurrectTimes;
    public int rebornCost;
    /// <summary>Score needed to win the current mission.</summary>
    public int passingScore;
    /// <summary>Score carried into the round, and the bonus added on top of the dancing.</summary>
    public int score;
    public int bonus;
    public short roleLevel;
    /// <summary>The current mission's opponent (null until its details came).</summary>
    public Mission misson;

    private Dictionary<int, Mission> _missions = new Dictionary<int, Mission>();

    public void Clear()
    {
        chapterIndex = 0;
        missionIndex = 0;
        missionCount = 0;
        resurrectTimes = 0;
        rebornCost = 0;
        passingScore = 0;
        score = 0;
        bonus = 0;
        misson = null;
        _missions.Clear();
    }

    #region requests
    public void OnTuiTuStartReq()
    {
        Singleton<ClientSocket>.instance.SendMessage(MAJOR, (int)TUITU_BASE.TUITU_START_REQ);
    }

    public void OnTuiTuFinishLoadingReq()
    {
        Singleton<ClientSocket>.instance.SendMessage(MAJOR, (int)TUITU_BASE.TUITU_FINISHLOADING_REQ);
    }

    /// <summary>net: the score danced in this round (without carried score and bonus).</summary>
    public void OnTuiTuEndReq(int net)
    {
        Singleton<ClientSocket>.instance.SendMessage(MAJOR, (int)TUITU_BASE.TUITU_END_REQ, net);
    }

    /// <summary>type 1: the player pays to reset the rift; 0: reset after a data error.</summary>
    public void OnTuiTuResetReq(int type)
    {
        Singleton<ClientSocket>.instance.SendMessage(MAJOR, (int)TUITU_BASE.TUITU_RESET_REQ, (byte)type);
    }

    public void OnTuiTuRefreshReq()
    {
        Singleton<ClientSocket>.instance.SendMessage(MAJOR, (int)TUITU_BASE.TUITU_REFRESH_REQ);
    }
    #endregion

    #region replies
    /// <summary>
    /// TUITU_REFRESH_ACK: i32 result, i32 chapterIndex, i32 missionIndex, i32 missionCount, i32 resetTimes,
    /// u8 state (0: the mission is not started yet), i32 resurrectTimes, i32 rebornCost.
    /// The fields come with every result (resetTimes decides what to do on an error).
    /// missionCount TUITU_NPC_DETAIL_ACKs follow.
    /// </summary>
    public int OnTuiTuRefreshAck(Message message, out int resetTimes, out byte state)
    {
        message.Clear();
        int result = 0;
        resetTimes = 0;
        state = 0;
        message.Pop(ref result).Pop(ref chapterIndex).Pop(ref missionIndex).Pop(ref missionCount)
            .Pop(ref resetTimes).Pop(ref state).Pop(ref resurrectTimes).Pop(ref rebornCost);
        _missions.Clear();
        misson = null;
        return result;
    }

    /// <summary>
    /// TUITU_NPC_DETAIL_ACK: i32 result; 0 → i32 index, str nickname, str head, u8 sex, i32 starFashion, i32 passingScore.
    /// </summary>
    public int OnTuiTuNPCDetailAck(Message message, out int index)
    {
        message.Clear();
        int result = 0;
        index = -1;
        message.Pop(ref result);
        if (result != 0)
            return result;

        Mission mission = new Mission();
        message.Pop(ref index).Pop(ref mission.nickname).Pop(ref mission.head).Pop(ref mission.sex)
            .Pop(ref mission.starFashion).Pop(ref mission.passingScore);
        _missions[index] = mission;
        if (index == missionIndex)
        {
            misson = mission;
            passingScore = mission.passingScore;
        }
        return result;
    }

    /// <summary>TUITU_RESET_ACK: i32 result; a reset done asks for the map anew (refresh, then the missions' NPCs).</summary>
    public int OnTuiTuResetAck(Message message)
    {
        message.Clear();
        int result = 0;
        message.Pop(ref result);
        if (result == 0) OnTuiTuRefreshReq();
        return result;
    }

    /// <summary>TUITU_START_ACK: i32 result; 0 → i32 score carried into the round, i32 bonus.</summary>
    public int OnTuiTuStartAck(Message message)
    {
        message.Clear();
        int result = 0;
        message.Pop(ref result);
        if (result == 0)
            message.Pop(ref score).Pop(ref bonus);
        return result;
    }

    /// <summary>
    /// TUITU_FINISHLOADING_ACK: i32 result; 0 → u8 opponent's VIP level, i32 n, n×i32 avatar parts,
    /// i32 m, m×i32 part effects.
    /// </summary>
    public int OnTuiTuFinishLoadingAck(Message message, out byte vipRate, out int[] parts, out int[] partsEft)
    {
        message.Clear();
        int result = 0;
        vipRate = 0;
        parts = new int[0];
        partsEft = new int[0];
        message.Pop(ref result);
        if (result != 0)
            return result;

        message.Pop(ref vipRate);
        parts = PopInts(message);
        partsEft = PopInts(message);
        return result;
    }

    /// <summary>
    /// TUITU_END_ACK (also the chest's reply): i32 result; 0 → i32 gold, i32 exp, i32 n, n×{i32 itemCode, i32 times, i32 days}.
    /// The rewards go to RewardsManager.
    /// </summary>
    public int OnTuiTuEndAck(Message message, out int gold, out int exp)
    {
        message.Clear();
        int result = 0;
        gold = 0;
        exp = 0;
        message.Pop(ref result);
        if (result != 0)
            return result;

        message.Pop(ref gold).Pop(ref exp);
        int count = 0;
        message.Pop(ref count);
        for (int i = 0; i < count; i++)
        {
            RewardsManager.RewardInformation reward = new RewardsManager.RewardInformation();
            message.Pop(ref reward.itemCode).Pop(ref reward.times).Pop(ref reward.days);
            Singleton<RewardsManager>.instance.AddInformation(i, reward);
        }
        return result;
    }

    public int OnTuiTuEndAck(Message message)
    {
        int gold, exp;
        return OnTuiTuEndAck(message, out gold, out exp);
    }
    #endregion

    private static int[] PopInts(Message message)
    {
        int count = 0;
        message.Pop(ref count);
        int[] values = new int[count];
        for (int i = 0; i < count; i++)
            message.Pop(ref values[i]);
        return values;
    }
}
