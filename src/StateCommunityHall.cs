using UnityEngine;

/// <summary>
/// The community hall (main hub). Its dialogs reach it through the static instance: item tips of
/// the seven-day and monthly gifts, the seven-day gift button, and the player's own avatar icon.
/// </summary>
public class StateCommunityHall : EventBehaviour
{
    public static StateCommunityHall instance;

    public GameObject PopupMaskPanel;   // dims the hub behind its dialogs (CheckMonthDlg moves its depth)
    public GameObject ButtonSevenGift;  // opens the seven-day gift
    public GameObject SevenGiftEffect;  // glow on that button while a day can be signed
    public GameObject PanelItemTips;    // item tip: icon and name
    public ResourceLoad ItemTipsIcon;
    public UILabel ItemTipsName;
    public PanelInfoDlg PanelInfo;      // the player's header with the avatar icon
    public UILabel DailyTaskList;       // the daily tasks, one line each: condition and state
    public GameObject PanelNotice;      // the hub's notice dialog (toasts of its panels hang under its parent)
    public SoundControl PanelMusic;     // the settings panel
    public GameObject PanelVIP;         // the recharge page, which the limited-time pack's pay button opens

    void Awake()
    {
        instance = this;
        RechargeDialog.PanelNotice = PanelNotice;   // the VIP panel's channel recharge
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    void Start()
    {
        NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>();
        Singleton<ClientSocket>.instance.SendMessage(5000, (int)OTHER_BASE.SEVEN_DAY_GET_INFO_REQ);
        Singleton<ClientSocket>.instance.SendMessage(700, 113);     // the balance: 814 sets GCash and MCash (NiuDanLogic)
        Singleton<ClientSocket>.instance.SendMessage(1500, 12);     // the star fashion and its place: 1513
        Singleton<ClientSocket>.instance.SendMessage((short)SocketReqMsg.CMD_MSG, (byte)CmdMSG.FIRST_PAY_MUCH_DATA_ST_REQ);  // the limited-time pack
        SocialInfoManager.instance.initXinGe();   // the push registration, once a session
    }

    void Update()
    {
        AssetUpdate.instance.UpdateBGMusic();   // the next song when one has ended, as the other screens do
    }

    /// <summary>
    /// SEVEN_DAY_GET_INFO_ACK: i32 state of days 1..7, then of the all-days gift; the same eight gifts' four items each,
    /// {i32 item code, i32 days, i32 times} (-1 none), which SevenGiftDlg's cells show; i32 re-sign cost of days 1..7.
    /// The button shows until the all-days gift is claimed and glows while a day can be signed.
    /// </summary>
    void MSG_SEVEN_DAY_GET_INFO_ACK(Message msg)
    {
        msg.Clear();
        int[] states = new int[8];
        for (int i = 0; i < 8; i++) msg.Pop(ref states[i]);

        SevenGiftInfoManager gifts = Singleton<SevenGiftInfoManager>.instance;
        int[] codes = new int[32];
        for (int i = 0; i < 32; i++) msg.Pop(ref codes[i]).Pop(ref gifts.giftDay[i / 4, i % 4]).Pop(ref gifts.giftTime[i / 4, i % 4]);
        for (int i = 0; i < 7; i++) msg.Pop(ref gifts.giftResign[i]);
        gifts.oneGiftState = states[0];
        gifts.twoGiftState = states[1];
        gifts.threeGiftState = states[2];
        gifts.fourGiftState = states[3];
        gifts.fiveGiftState = states[4];
        gifts.sixGiftState = states[5];
        gifts.sevenGiftState = states[6];
        gifts.allGiftState = states[7];
        gifts.oneGiftID1 = codes[0]; gifts.oneGiftID2 = codes[1]; gifts.oneGiftID3 = codes[2]; gifts.oneGiftID4 = codes[3];
        gifts.twoGiftID1 = codes[4]; gifts.twoGiftID2 = codes[5]; gifts.twoGiftID3 = codes[6]; gifts.twoGiftID4 = codes[7];
        gifts.threeGiftID1 = codes[8]; gifts.threeGiftID2 = codes[9]; gifts.threeGiftID3 = codes[10]; gifts.threeGiftID4 = codes[11];
        gifts.fourGiftID1 = codes[12]; gifts.fourGiftID2 = codes[13]; gifts.fourGiftID3 = codes[14]; gifts.fourGiftID4 = codes[15];
        gifts.fiveGiftID1 = codes[16]; gifts.fiveGiftID2 = codes[17]; gifts.fiveGiftID3 = codes[18]; gifts.fiveGiftID4 = codes[19];
        gifts.sixGiftID1 = codes[20]; gifts.sixGiftID2 = codes[21]; gifts.sixGiftID3 = codes[22]; gifts.sixGiftID4 = codes[23];
        gifts.sevenGiftID1 = codes[24]; gifts.sevenGiftID2 = codes[25]; gifts.sevenGiftID3 = codes[26]; gifts.sevenGiftID4 = codes[27];
        gifts.allGiftID1 = codes[28]; gifts.allGiftID2 = codes[29]; gifts.allGiftID3 = codes[30]; gifts.allGiftID4 = codes[31];
        gifts.canSeeGift = states[7] != (int)SevenGiftState.SevenGiftState_Signed;

        bool canSign = System.Array.IndexOf(states, (int)SevenGiftState.SevenGiftState_CanSign, 0, 7) >= 0;
        if (ButtonSevenGift != null) ButtonSevenGift.SetActive(gifts.canSeeGift);
        if (SevenGiftEffect != null) SevenGiftEffect.SetActive(gifts.canSeeGift && canSign);
    }

    /// <summary>SH_GET_STARFAHSION_ACK: i32 star fashion, i32 its place, which a later rise is counted from (StateAchievement,
    /// StateCompose) and the star-fashion ranking shows.</summary>
    void SH_GET_STARFAHSION_ACK(Message msg)
    {
        msg.Clear();
        msg.Pop(ref UserMgr.getInstance.StarFashion).Pop(ref UserMgr.getInstance.StarFashionRank);
    }

    /// <summary>Shows the tip of a gift item.</summary>
    public void OnSevenGiftItemClick(int itemCode)
    {
        ItemInformationManager.ItemInformation item = Singleton<ItemInformationManager>.instance[itemCode];
        if (item == null || PanelItemTips == null) return;
        if (ItemTipsName != null) ItemTipsName.text = item.itemName;
        if (ItemTipsIcon != null) ItemTipsIcon.resourceName = itemCode.ToString();
        PanelItemTips.SetActive(true);
    }

    /// <summary>Monthly check-in item tips (LiBaoTips and CheckMonthDlg send them up to the hub).</summary>
    void OnMonthTips(int itemCode)
    {
        OnSevenGiftItemClick(itemCode);
    }

    /// <summary>Today's day is signed: the button stops glowing.</summary>
    public void SevenGiftEffectStop()
    {
        if (SevenGiftEffect != null) SevenGiftEffect.SetActive(false);
    }

    /// <summary>The whole gift is claimed: the button goes away.</summary>
    public void SevenGiftHide()
    {
        Singleton<SevenGiftInfoManager>.instance.canSeeGift = false;
        SevenGiftEffectStop();
        if (ButtonSevenGift != null) ButtonSevenGift.SetActive(false);
    }

    /// <summary>The player's avatar changed: reload it from the cache.</summary>
    public void updataIcon()
    {
        if (PanelInfo != null) PanelInfo.updataSelfIcon();
    }

    /// <summary>Opens the daily tasks (DailyTaskManager): the list is asked for anew.</summary>
    void OpenDailyTask()
    {
        Singleton<DailyTaskManager>.instance.Clear();
        Singleton<DailyTaskManager>.instance.OnDailyTaskGetListReq();
    }

    /// <summary>DAILY_TASK_GET_LIST_ACK: one line a task; the first (completed ones sort first) is the one to claim.</summary>
    void MSG_DAILY_TASK_GET_LIST_ACK(Message msg)
    {
        DailyTaskManager daily = Singleton<DailyTaskManager>.instance;
        if (daily.OnDailyTaskGetListAck(msg) != 0) return;
        string text = string.Empty;
        foreach (int id in daily.dailyTaskIDs) text += daily[id].condition + " " + daily[id].state + "\n";
        if (DailyTaskList != null) DailyTaskList.text = text.TrimEnd('\n');
        if (daily.dailyTaskIDs.Count > 0) daily.selectedTaskID = daily.dailyTaskIDs[0];
    }

    void GetDailyTaskReward()
    {
        Singleton<DailyTaskManager>.instance.OnDailyTaskGetRewardReq();
    }

    /// <summary>DAILY_TASK_GET_REWARD_ACK: a claimed task leaves the list, which is asked for again.</summary>
    void MSG_DAILY_TASK_GET_REWARD_ACK(Message msg)
    {
        if (Singleton<DailyTaskManager>.instance.OnDailyTaskGetRewardAck(msg) == 0) OpenDailyTask();
    }

    /// <summary>Closes the settings panel as the room's CloseMusicPanel does: the music volume is sent with the invitation
    /// switch (727) and both volumes are kept in GameSetting.txt.</summary>
    void CloseMusicPanel()
    {
        UserMgr u = UserMgr.getInstance;
        u.BGVolume = (byte)(PanelMusic.musicControl.GetComponent<UIScrollBar>().scrollValue * 100);
        u.SoundVolume = (byte)(PanelMusic.soundControl.GetComponent<UIScrollBar>().scrollValue * 100);
        Singleton<ClientSocket>.instance.SendMessage(700, 27, (byte)u.BGVolume, u.byForbidInvite);
        PanelMusic.gameObject.SetActive(false);
        u.WriteGameSetting();
    }

    /// <summary>
    /// The answer to FIRST_PAY_MUCH_DATA_ST_REQ: the limited-time pack, kept in PropleManager for its dialog (PropleDialog,
    /// Calculagraph): u8 first-pay state, i32 price (rechargeNum), i32 count, count x {i32 item, i32 times, i32 days},
    /// i32 state, str expiry time.
    /// </summary>
    void FIRST_PAY_MUCH_DATA_ST_ACK(Message msg)
    {
        PropleManager pack = Singleton<PropleManager>.instance;
        int item = 0, times = 0, days = 0;
        msg.Clear();
        pack.Clear();
        msg.Pop(ref pack.firstPayState).Pop(ref pack.rechargeNum).Pop(ref pack.count);
        for (int i = 0; i < pack.count; i++)
        {
            msg.Pop(ref item).Pop(ref times).Pop(ref days);
            pack.itemcode.Add(item);
            pack.timelimits.Add(times);
            pack.datelimits.Add(days);
        }
        msg.Pop(ref pack.state).Pop(ref pack.expiredTime);
    }

    /// <summary>The limited-time pack's pay button (its dialog closes): the recharge page.</summary>
    void OpenPanelVIP() { PanelVIP.SetActive(true); }

    // The hub's ways to the other screens, each through the loading scene like every screen change; the talent screen
    // shows last week's talents (RankType 0) or the star-fashion ranking (1).
    void GoToStateLobby() { Preload.PreloadScene(State.StateLobby); }
    void GoToStateRank() { Preload.PreloadScene(State.StateRank); }
    void GoToStateTalent() { ModelLocator.getInstance.RankType = 0; Preload.PreloadScene(State.StateTalent); }
    void GoToStarRank() { ModelLocator.getInstance.RankType = 1; Preload.PreloadScene(State.StateTalent); }
    void GoToStateAchievement() { Preload.PreloadScene(State.StateAchievement); }
    void GoToStateRift() { Preload.PreloadScene(State.StateRift); }
    void GoToStateCompose() { Preload.PreloadScene(State.StateCompose); }
    void GoToStateGarden() { Preload.PreloadScene(State.StateGarden); }
    void GoToStateLobbySel() { Preload.PreloadScene(State.StateLobbySel); }
}
