/*
 * Drives the client side of the SaoDang feature. It asks the server for the current state, shows
 * what a run will cost, takes diamonds locally when no countQuan is left, and plays back the
 * server's per-run rewards as a scrolling list of records. CLEAN_NUMBER_ACK stores countQuan and
 * money. StartSaoDang reads them to choose the payment type and the charge it keeps in paidCash.
 * CLEAN_START_ACK fills result, returns paidCash on failure and raises isStartAnim. Update then
 * turns result into records one after another, and OnSaoDangReturn destroys those records once
 * playback has finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalroRo;

/// <summary>
/// 扫荡，客户端
/// </summary>
public class SaoDangLogic : EventBehaviour
{
    public GameObject Panel_SaoDangBan;//扫荡 
    public GameObject RecordParent;//RecordParent
    /// <summary>
    /// Template for one record: Update clones it once per run and keeps it hidden between clones.
    /// </summary>
    public GameObject Record;//预设record
    public GameObject LastRecord;//最后一条record
    public Animation GuangXiao;//光效
    public UILabel SaoDang_label1;//文字显示1
    public UILabel SaoDang_label2;//文字显示2
    public GameObject QuanSprite;//圈头像
    public GameObject ZuanshiIcon;//钻石图片
    public GameObject slc_inner;
    public GameObject saoDangButton;//扫荡按钮
    public GameObject Panel_Sure;//确认面板
    public GameObject vipButton;//vip增加次数按钮

    public GameObject xunwenneirong;

    /// <summary>
    /// Set by CLEAN_NUMBER_ACK and read by StartSaoDang to choose between the two payment types.
    /// </summary>
    private int countQuan = 0;//扫荡圈圈

    /// <summary>
    /// Records cloned by Update, kept so OnSaoDangReturn can destroy each of them when the panel
    /// closes.
    /// </summary>
    private List<GameObject> tempAnimObject = new List<GameObject>();

    /// <summary>
    /// isStartAnim is true while Update still has runs to turn into records; isEndAnim requests the
    /// one-time end effect.
    /// </summary>
    private bool isStartAnim = false;
    private bool isEndAnim = false;

    /// <summary>
    /// Energy per run, used as the divisor for run counts and as the multiplier for energy spent.
    /// </summary>
    private int SaoDangEnergy = 10;//消耗的体力
    /// <summary>
    /// Stays -1 until CLEAN_NUMBER_ACK parses the global "sweep_cost" value.
    /// </summary>
    private int money = -1;//每个体力转换的钻石数
    private int SaoDangQuan = 900015;//扫荡圈所需道具

    private Result result = new Result();//扫荡结果

    /// <summary>
    /// Latest spring on RecordParent; it is null until the first scroll, and Update adds no record
    /// while it is enabled.
    /// </summary>
    private SpringPosition RecordAnim;//弹簧物理动画

    /// <summary>
    /// Diamonds taken from MCash in StartSaoDang, given back by CLEAN_START_ACK when nRet is
    /// non-zero.
    /// </summary>
    private int paidCash = 0;//本次扫荡已扣除的钻石

    //九九八十一难
    private string[] SaoDangNum = { 
                                      UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_NUM_1],UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_NUM_2],
                                      UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_NUM_3],UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_NUM_4],
                                      UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_NUM_5],UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_NUM_6],
                                      UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_NUM_7],UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_NUM_8],  
                                      UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_NUM_9],UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_NUM_10],
                                  };

    /// <summary>
    /// 扫荡结果，参数说明：
    /// nRet=0为成功，nRet=1体力不足运行扫荡，nRet=2没有声望本不能扫荡，nRet=3不能在活动时间内运行，nRet=4没有可供扫荡的声望本
    /// coin--金币
    /// exp--经验
    /// itemcode连着前面三个参数一起算1条，rewardList存储了n条奖励信息，是n位数扫荡次数。
    /// </summary>
    private class Result
    {
        public int nRet;
        /// <summary>
        /// Number of runs in the reply; rewardList and expList each get one entry per run.
        /// </summary>
        public int saoDangCount;
        public int coin;
        public int exp;
        /// <summary>
        /// Queue of item lists, one per run, consumed from the front by Update.
        /// </summary>
        public List<List<ItemModel>> rewardList = new List<List<ItemModel>>();
        /// <summary>
        /// Coin and exp per run, indexed by run minus one and never consumed.
        /// </summary>
        public List<RewardModel> expList = new List<RewardModel>();
    }

    private class RewardModel
    {
        public int coin;
        public int exp;
    }

    private class ItemModel
    {
        public int itemcode;
        public int nTimes;
        /// <summary>
        /// -1 means the item is shown as a count rather than a number of days.
        /// </summary>
        public int nDays;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void Start()
    {
        // The record panel and the vip button stay hidden until a reply decides what to show.
        Panel_SaoDangBan.SetActive(false);
        vipButton.SetActive(false);
        try
        {
            // Requests the current state with CleanNumberAction.Update; a failed send is only
            // logged.
            Singleton<ClientSocket>.instance.SendMessage(13000, (int)CleanNumberAction.Update);
        }
        catch (System.Exception e)
        {
            Singleton<LogManager>.instance.DebugLogException(e);
        }


    }

    /// <summary>
    /// Adds at most one record per frame, and only after the previous RecordParent spring has
    /// stopped, so records appear one by one as the list scrolls. Once the queue is empty, the
    /// final record and effect are shown.
    /// </summary>
    void Update()
    {
        try
        {
            // Playback runs only while isStartAnim is set and runs remain. showAnimation sets the
            // flag after CLEAN_START_ACK has filled result.
            if (isStartAnim && result.rewardList.Count >= 1)
            {
                // SpringPosition disables itself when it reaches its target, so a disabled or
                // absent RecordAnim means the last scroll has settled.
                if (RecordAnim == null || RecordAnim.enabled == false)
                {
                    // The template is activated just long enough to be cloned and measured, then
                    // hidden again below. b.size.y is the height of one record and drives both
                    // placement and scroll distance.
                    Record.SetActive(true);
                    GameObject ret = Instantiate(Record) as GameObject;
                    Bounds b = NGUIMath.CalculateRelativeWidgetBounds(Record.transform.parent, Record.transform, true);
                    ret.transform.parent = Record.transform.parent;

                    //第几番支行
                    int indexCount = result.saoDangCount - result.rewardList.Count + 1;

                    // indexCount is the 1-based run being shown: with saoDangCount 3 the queue
                    // holds 3, 2, then 1 entries, giving 1, 2, then 3. Each record sits indexCount
                    // heights below the template.
                    ret.transform.localPosition = new Vector3(Record.transform.localPosition.x, Record.transform.localPosition.y - b.size.y * indexCount, Record.transform.localPosition.z);

                    ret.transform.localEulerAngles = Record.transform.localEulerAngles;
                    ret.transform.localScale = Record.transform.localScale;

                    tempAnimObject.Add(ret);

                    ret.SetActive(true);

                    Transform inner = ret.transform.FindChild("label_diyichang");
                    UILabel label_diyichang = inner.gameObject.GetComponentInChildren<UILabel>();
                    label_diyichang.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_TIP1], indexCount);
                    
                    Transform gc = ret.transform.FindChild("label_coin_val");
                    UILabel coin = gc.gameObject.GetComponentInChildren<UILabel>();
                    coin.text = "+" + result.expList[indexCount - 1].coin;

                    Transform ge = ret.transform.FindChild("label_EXP_val");
                    UILabel exp = ge.gameObject.GetComponentInChildren<UILabel>();
                    exp.text = "+" + result.expList[indexCount - 1].exp;

                    // The current run's items are always the head of the queue, because each pass
                    // removes it at the end. expList above is indexed by run instead, because it
                    // is never consumed.
                    List<ItemModel> list = result.rewardList[0];
                    //没有item奖励的
                    if (list.Count == 0)
                    {
                        // A run with no items shows a tip text and hides the item border.
                        Transform gt = ret.transform.FindChild("label_tip");
                        UILabel label_tip = gt.gameObject.GetComponentInChildren<UILabel>();
                        label_tip.text = UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_TIP2];
                        //这里把 boder隐藏
                        Transform gp = ret.transform.FindChild("PropsBorder");
                        gp.gameObject.SetActive(false);
                    }

                    // Fills up to three item slots. Unity names an instantiated copy by appending
                    // "(Clone)". Cloning Sprite_item at i = 0 creates the Sprite_item(Clone) found
                    // at i = 1, and cloning that creates Sprite_item(Clone)(Clone) for i = 2. So
                    // each slot exists only because the previous step cloned it.
                    for (int i = 0; i < list.Count; ++i)
                    {
                        Transform g = null;
                        // 金币 -- 经验 -- 道具1-2-3
                        if (i == 0)
                        {
                            g = ret.transform.FindChild("Sprite_item");
                            g.FindChild("PropsBorder").localScale = Vector3.one;
                        }
                        if (i == 1)
                        {

                            g = ret.transform.FindChild("Sprite_item(Clone)");
                            g.FindChild("PropsBorder").localScale = Vector3.one;
                        }
                        if (i == 2)
                        {
                            g = ret.transform.FindChild("Sprite_item(Clone)(Clone)");
                            g.FindChild("PropsBorder").localScale = Vector3.one;
                        }

                        // The copy is made before g is filled, so the next slot starts from this
                        // slot's unfilled state. It is created as a sibling at the same place and
                        // moved further down.
                        GameObject fourItemGO = Instantiate(g.gameObject) as GameObject;
                        fourItemGO.transform.parent = g.parent;
                        fourItemGO.transform.localPosition = g.localPosition;
                        fourItemGO.transform.localEulerAngles = g.localEulerAngles;
                        fourItemGO.transform.localScale = g.localScale;

                        // The slot's ResourceLoad picks its image from the item code, and its
                        // label shows either a count or a duration.
                        ResourceLoad rl = g.gameObject.GetComponentInChildren<ResourceLoad>();
                        UILabel label = g.gameObject.GetComponentInChildren<UILabel>();

                        rl.resourceName = list[i].itemcode + "";

                        // nDays == -1 marks a count-based item, shown as "× nTimes". Any other
                        // value is shown as that number of days followed by the TIP3 text.
                        if (list[i].nDays == -1)
                        {
                            label.text = "× " + list[i].nTimes;
                        }
                        else
                        {
                            label.text = list[i].nDays + UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_TIP3];
                        }
                        // With several items, the copy moves right by 124 * (i + 1) plus its own
                        // width times i; for i = 1 that is 248 plus one width. The loop stops
                        // after the third slot.
                        if (list.Count > 1)
                        {
                            fourItemGO.transform.localPosition = new Vector3(fourItemGO.transform.localPosition.x + 124 * (i + 1), fourItemGO.transform.localPosition.y, fourItemGO.transform.localPosition.z);

                            Bounds b1 = NGUIMath.CalculateRelativeWidgetBounds(fourItemGO.transform.parent, fourItemGO.transform, true);

                            fourItemGO.transform.localPosition = new Vector3(fourItemGO.transform.localPosition.x + b1.size.x * i, fourItemGO.transform.localPosition.y, fourItemGO.transform.localPosition.z);
                            if (i >= 2)
                                break;
                        }
                        // A single item needs no second slot, so the copy just made is taken out
                        // at once with DestroyImmediate.
                        if (list.Count == 1)
                        {
                            DestroyImmediate(ret.transform.FindChild("Sprite_item(Clone)").gameObject);
                        }
                    }

                    // Checked before the RemoveAt below. The queue still holds saoDangCount
                    // entries only for the first record, so each later record scrolls RecordParent
                    // up one record height.
                    if (result.saoDangCount != result.rewardList.Count)
                    {
                        //up-down
                        RecordAnim = SpringPosition.Begin(
                            RecordParent,
                            new Vector3(
                                RecordParent.transform.localPosition.x,
                                RecordParent.transform.localPosition.y + b.size.y,
                                RecordParent.transform.localPosition.z),
                            10,
                            false);
                    }

                    Record.SetActive(false);
                    // Dequeues the run just shown; the shorter queue gives the next pass its
                    // indexCount.
                    result.rewardList.RemoveAt(0);

                    // After the last record the list scrolls further: two heights when there was a
                    // single run, three otherwise. That spring becomes RecordAnim.
                    if (result.rewardList.Count <= 0)
                    {
                        if (indexCount == 1)
                        {
                            RecordAnim = SpringPosition.Begin(
                                RecordParent,
                                new Vector3(
                                    RecordParent.transform.localPosition.x,
                                    RecordParent.transform.localPosition.y + b.size.y * 2,
                                    RecordParent.transform.localPosition.z),
                                10,
                                false);
                        }
                        else
                        {
                            RecordAnim = SpringPosition.Begin(
                                RecordParent,
                                new Vector3(
                                    RecordParent.transform.localPosition.x,
                                    RecordParent.transform.localPosition.y + b.size.y * 3,
                                    RecordParent.transform.localPosition.z),
                                10,
                                false);
                        }
                        // Ends playback and hands over to the one-shot end block below, which runs
                        // in this same frame.
                        isStartAnim = false;
                        isEndAnim = true;

                    }
                }
            }
            // Shows LastRecord and plays GuangXiao once; clearing the flag stops a replay on the
            // next frame.
            if (isEndAnim)
            {
                LastRecord.SetActive(true);
                GuangXiao.Play();
                isEndAnim = false;
            }
        }
        catch (System.Exception e)
        {
            // An exception is logged and the frame ends with the flags unchanged, so the next
            // frame tries again.
            Singleton<LogManager>.instance.DebugLogException(e);
        }
    }


    /// <summary>
    /// 数字替换
    /// </summary>
    private string generateNum(int i)
    {
        // Builds a number's text from the SaoDangNum entries, where SaoDangNum[n] holds language
        // text NUM_(n+1). Zero, negatives and values from 1000 up all fall back to SaoDangNum[0].
        if (i <= 0)
            return SaoDangNum[0];

        //1~9
        if (i <= 9)
        {
            return SaoDangNum[i];
        }

        //10
        if (i == 10)
        {
            return UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_GENERATE_NUM_1];
        }

        //11~99
        if (i <= 99)
        {
            // Tens: a leading 1 uses GENERATE_NUM_1 alone, otherwise the tens entry comes first,
            // and a zero unit adds nothing. For example, 15 gives GENERATE_NUM_1 + SaoDangNum[5],
            // 23 gives SaoDangNum[2] + GENERATE_NUM_1 + SaoDangNum[3], and 20 gives SaoDangNum[2]
            // + GENERATE_NUM_1.
            return ((i / 10) == 1 ? UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_GENERATE_NUM_1] : SaoDangNum[i / 10] + UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_GENERATE_NUM_1]) + ((i % 10) == 0 ? string.Empty : SaoDangNum[i % 10]);
        }

        //100~999
        if (i <= 999)
        {
            // Hundreds: the hundreds entry plus GENERATE_NUM_2, then either GENERATE_NUM_3 for a
            // zero tens digit or the tens entry plus GENERATE_NUM_1, then the unit if non-zero.
            // For example, 305 gives SaoDangNum[3] + GENERATE_NUM_2 + GENERATE_NUM_3 +
            // SaoDangNum[5].
            return SaoDangNum[i / 100] + UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_GENERATE_NUM_2] + ((i / 10 % 10) == 0 ? UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_GENERATE_NUM_3] : SaoDangNum[(i / 10) % 10] + UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_GENERATE_NUM_1]) + ((i % 10) == 0 ? string.Empty : SaoDangNum[i % 10]);
        }

        return SaoDangNum[0];
    }

    /// <summary>
    /// Sends the start request, paying with countQuan when any is left and with diamonds otherwise.
    /// The diamond charge leaves MCash before the request and is remembered in paidCash, so
    /// CLEAN_START_ACK can return it on a refusal.
    /// </summary>
    private void StartSaoDang()
    {
        // Runs the current energy covers, by integer division: 57 energy with SaoDangEnergy 10
        // gives 5.
        int num = UserMgr.getInstance.byEnergy / SaoDangEnergy;

        byte[] type = new byte[1];

        // type[0] is 0 when countQuan is positive and 1 otherwise, and it travels as the request
        // payload.
        if (countQuan > 0)
        {
            type[0] = 0;
        }
        else
        {
            type[0] = 1;

            // The charge is runs times money; for example, 5 runs at a money of 4 cost 20. With
            // too little MCash a prompt is shown and nothing is sent.
            if (UserMgr.getInstance.MCash < num * money)
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_START_TIP], new Vector3(0, 90f, -950), NoticeDlg.instance.transform.parent.gameObject, -950);
                return;
            }
            paidCash = num * money;
            UserMgr.getInstance.MCash -= paidCash;
        }

        Panel_Sure.SetActive(false);
        // Hides the confirm panel and sends message 4800 with Close_Button_Window before the start
        // request itself.
        Singleton<ClientSocket>.instance.SendMessage(4800, (int)Component_32.Close_Button_Window);
        Singleton<ClientSocket>.instance.SendMessage(13000, (int)CleanNumberAction.StartCleanNumber, type);
    }

    /// <summary>
    /// Reads countQuan, reloads money from "sweep_cost" and sets up the prompt for one of three
    /// cases: countQuan with enough energy, too little energy, or paying with diamonds.
    /// </summary>
    private void CLEAN_NUMBER_ACK(Message msg)
    {
        msg.Clear();
        msg.Pop(ref countQuan);

        try
        {
            // int.Parse throws on a non-numeric value; the catch below then logs it, and the panel
            // setup after this line is skipped.
            money = int.Parse(Singleton<GlobalManager>.instance["sweep_cost"].value);

            xunwenneirong.SetActive(true);
            ZuanshiIcon.SetActive(false);

            // This branch needs both a positive countQuan and at least one run's worth of energy.
            if (countQuan > 0 && UserMgr.getInstance.byEnergy >= SaoDangEnergy)
            {
                int tempcq = countQuan;
                int tempEn = UserMgr.getInstance.byEnergy / SaoDangEnergy;

                // Runs shown are the smaller of countQuan and the energy runs; countQuan 3 with 57
                // energy gives min(3, 5) = 3.
                int temp = tempcq > tempEn ? tempEn : tempcq;
                //如果当前扫荡的时候 圈和体力都足够扫荡 那么将做一条信息提示 用某某圈圈扫荡多少次
                SaoDang_label1.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_CLEAN_NUMBER_ACK_TIP1], temp);
                SaoDang_label2.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_CLEAN_NUMBER_ACK_TIP2], temp);
                saoDangButton.SetActive(true);
                vipButton.SetActive(false);
            }
            else
            {
                QuanSprite.SetActive(false);
                SaoDang_label2.gameObject.SetActive(false);
                // Without energy for one run, only the notice text is shown, moved to the x of
                // slc_inner. This branch does not activate saoDangButton.
                if (UserMgr.getInstance.byEnergy < SaoDangEnergy)
                {
                    SaoDang_label1.text = UserMgr.getInstance.languageReader[LanguageKey.ENERGY_NOT_ENOUGH_CAN_NOT_CLEAN];
                    SaoDang_label1.transform.localPosition = new Vector3(slc_inner.transform.localPosition.x, SaoDang_label1.transform.localPosition.y, SaoDang_label1.transform.localPosition.z);

                }
                else
                {
                    saoDangButton.SetActive(true);
                    ZuanshiIcon.SetActive(true);
                    vipButton.SetActive(true);
                    saoDangButton.transform.localPosition = new Vector3(-100f, -90f, -3f);
                    int tempEn = UserMgr.getInstance.byEnergy / SaoDangEnergy;
                    // Shows the diamond cost as energy runs times money, the same product
                    // StartSaoDang charges.
                    SaoDang_label1.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_CLEAN_NUMBER_ACK_TIP3], tempEn * money);
                    SaoDang_label1.transform.localPosition = new Vector3(slc_inner.transform.localPosition.x, SaoDang_label1.transform.localPosition.y, SaoDang_label1.transform.localPosition.z);
                }
            }
        }
        catch (System.Exception e)
        {
            Singleton<LogManager>.instance.DebugLogException(e);
        }
    }

    /// <summary>
    /// Parses the start reply in this order: nRet; then on success the run count, all coin and exp
    /// pairs, and for each run an item count followed by that many itemcode, nTimes and nDays
    /// triples.
    /// </summary>
    private void CLEAN_START_ACK(Message msg)
    {
        msg.Clear();
        msg.Pop(ref result.nRet);
        if (result.nRet == 0)
        {
            msg.Pop(ref result.saoDangCount);
            // Lists from an earlier reply are cleared before this one fills them.
            result.rewardList.Clear();
            result.expList.Clear();
            List<RewardModel> temp = new List<RewardModel>();
            for (int i = 0; i < result.saoDangCount; ++i)
            {
                RewardModel reward = new RewardModel();
                msg.Pop(ref reward.coin);
                msg.Pop(ref reward.exp);
                // Coin and exp are added to the player as soon as they are read, before playback
                // shows them.
                UserMgr.getInstance.GCash += reward.coin;
                UserMgr.getInstance.Experience += reward.exp;
                result.expList.Add(reward);
            }
            for (int i = 0; i < result.saoDangCount; ++i)
            {
                int itemNum = 0;
                msg.Pop(ref itemNum);
                List<ItemModel> itemList = new List<ItemModel>();

                for (int j = 0; j < itemNum; ++j)
                {
                    ItemModel item = new ItemModel();
                    msg.Pop(ref item.itemcode);
                    msg.Pop(ref item.nTimes);
                    msg.Pop(ref item.nDays);
                    itemList.Add(item);
                }
                result.rewardList.Add(itemList);
            }
            // Energy drops by SaoDangEnergy per run, so 3 runs take 30.
            UserMgr.getInstance.byEnergy -= result.saoDangCount * SaoDangEnergy;
            showAnimation();
        }
        else if (result.nRet == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.ENERGY_NOT_ENOUGH], new Vector3(0, 90f, -950), NoticeDlg.instance.transform.parent.gameObject, -950);
        }
        else if (result.nRet == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_CLEAN_START_ACK_TIP1], new Vector3(0, 90f, -950), NoticeDlg.instance.transform.parent.gameObject, -950);
        }
        else if (result.nRet == 3)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_CLEAN_START_ACK_TIP2], new Vector3(0, 90f, -950), NoticeDlg.instance.transform.parent.gameObject, -950);
        }
        else if (result.nRet == 4)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_CLEAN_START_ACK_TIP3], new Vector3(0, 90f, -950), NoticeDlg.instance.transform.parent.gameObject, -950);
        }

        // Any non-zero nRet gives back the diamonds taken by StartSaoDang. paidCash is then zeroed
        // in every case, so a later reply cannot return it again.
        if (result.nRet != 0)
        {
            UserMgr.getInstance.MCash += paidCash;
        }
        paidCash = 0;

        // Reset after every reply, whatever nRet is.
        PopupMask.popupCount = 0;
    }

    private void showAnimation()
    {
        // Opens the record panel and raises the flag Update polls to build records.
        Panel_SaoDangBan.SetActive(true);
        isStartAnim = true;
    }

    /// <summary>
    /// While records are still being added, it shows a prompt and keeps the panel open. Otherwise
    /// it destroys the generated records and closes through the PopupClose on go.
    /// </summary>
    private void OnSaoDangReturn(GameObject go)
    {
        if (isStartAnim)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SAO_DANG_LOGIC_SAO_DANG_RETURN_TIP], new Vector3(0, 90f, -950), NoticeDlg.instance.transform.parent.gameObject, -950);
        }
        else
        {
            // Walks from the end, so RemoveAt(i) never shifts an entry not yet visited.
            for (int i = tempAnimObject.Count - 1; i >= 0; --i)
            {
                tempAnimObject[i].SetActive(false);
                DestroyImmediate(tempAnimObject[i]);
                tempAnimObject.RemoveAt(i);
            }
            go.GetComponent<PopupClose>().Close();
        }
    }

    /// <summary>
    /// Hides the confirm panel without sending anything.
    /// </summary>
    private void OnDlgReturn()
    {
        Panel_Sure.SetActive(false);
    }
}
