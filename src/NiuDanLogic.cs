/*
 * Runs a draw screen with coin, diamond and optional vip machines. It asks the server for machine
 * costs, cooldowns, free counts and prize pools, lays out the machines, and turns button presses
 * into draw requests made of a type byte and a kind byte. A press goes through request and
 * OnRequestButtonCallBack, which check balances, coupons and free draws, charge the local balance,
 * block further presses through isCanNiuDan and raise the Mask. The prize reply fills result, sets
 * lastType and starts OnFrontOneCallBack or OnFrontTenCallBack, which reveal each reward and then
 * offer Yes and Again buttons. Countdowns use passTime, measured from StartTime, which is reset
 * whenever machine info arrives. Prize pool entries are sorted by item quality into
 * NiuDanHelpManager arrays, and the help panels pick among them by setting the manager's type and
 * kind.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NiuDanLogic : EventBehaviour
{
    /// <summary>
    /// Machine identifiers. Each value is cast to a byte and sent as the first parameter of a draw
    /// request, and Null marks lastType before any prize has been shown.
    /// </summary>
    private class Type
    {
        static public int Coin = 0;
        static public int Diamond = 1;
        static public int Vip = 2;

        static public int Null = -1;
    }

    /// <summary>
    /// Draw sizes. One and Ten are both the number of items drawn and the second byte of a draw
    /// request, and showFrontPanel compares result.kind with them to choose the reveal panel.
    /// </summary>
    private class Kind
    {
        static public int One = 1;
        static public int Ten = 10;

        static public int Null = -1;
    }

    /// <summary>
    /// Machine state, read from the info reply in exactly this field order. GCash, MCash and
    /// VIPCash act as single-draw costs checked against the user's balances, and the two update
    /// times are seconds until the next free draw, counted from StartTime.
    /// </summary>
    private class NiuDanData
    {
        public byte firstGet = 0;
        public int GCash;
        public int MCash;
        public int VIPCash;
        public int nUpdateGTime;
        public int nUpdateMTime;
        /// <summary>
        /// Clamped to zero on arrival. formatCoinUpdateTime raises it when the coin countdown ends,
        /// and updateLabelTime lowers it after a coin reply whose time is zero or less.
        /// </summary>
        public int freeGTimes;
        public int allFreeGTimes;
        /// <summary>
        /// 1 shows all three machines and means the vip pool is present in the reply; 0 hides the
        /// vip machine and centres the other two.
        /// </summary>
        public byte vipShow = 0;
        /// <summary>
        /// Must be nonzero for the vip button to send a request; otherwise prompt 3 of resultMap is
        /// shown.
        /// </summary>
        public byte vipGet = 0;
        public List<ItemModel> coinItemList = new List<ItemModel>();
        public List<List<ItemModel>> diamondItemList = new List<List<ItemModel>>();
        public List<ItemModel> vipItemList = new List<ItemModel>();

        public void clearItemList()
        {
            this.coinItemList.Clear();
            this.diamondItemList.Clear();
            this.vipItemList.Clear();
        }
    }

    /// <summary>
    /// Holds the latest prize reply. Its type and kind drive which reveal runs, and rewardList is
    /// read by index in the reveal coroutines.
    /// </summary>
    private class NiuDanResult
    {
        /// <summary>
        /// Zero means success; any other value is looked up in resultMap, which Start fills with
        /// keys 1 to 4 only.
        /// </summary>
        public int nRet;
        public byte type;
        public byte free;
        /// <summary>
        /// Compared with zero in updateLabelTime: after a coin draw, a value of zero or less
        /// removes one draw from the local free count.
        /// </summary>
        public int time;
        public byte kind;
        public int rewardNum;
        public List<ItemModel> rewardList = new List<ItemModel>();

        /// <summary>
        /// Also calls clear on NiuDanHelpManager, so every prize reply resets that manager as well
        /// as the reward list.
        /// </summary>
        public void clearItemList()
        {
            this.rewardList.Clear();
            Singleton<NiuDanHelpManager>.instance.clear();
        }
    }

    /// <summary>
    /// One item entry as it arrives on the wire: code, then count, then days. A count and days both
    /// of -1 get the special reveal, days of -1 alone shows the count, and a count of -1 alone
    /// shows the days.
    /// </summary>
    public class ItemModel 
    {
        public string itemCodeStr { get { return itemcode.ToString(); } }
        public string itemNameStr { get { return Singleton<ItemInformationManager>.instance[itemcode].itemName; } }
        /// <summary>
        /// Joins the prefix Quality with the item's quality number; for example, quality 3 gives
        /// Quality3.
        /// </summary>
        public string itemquality { get { return "Quality" + Singleton<ItemInformationManager>.instance[itemcode].quality; } }

        public int itemcode;
        public short nTimes;
        public short nDays;
    }

    public GameObject Panel_Niudan;

    public GameObject FrontOne;
    public GameObject CardOne;
    public UISprite EffectRed;
    public UISpriteAnimation AnimOne_White;
    public GameObject AnimOne_Zi01;
    public GameObject AnimOne_Zi02;
    public GameObject AnimOne_Back01;
    public GameObject AnimOne_Back02;
    public UILabel ItemNameFrontOne;
    public ResourceLoad ItemPictureFrontOne;
    public UISprite EffectBlue;
    public UISpriteAnimation AnimOne_Lan;
    public Animation EggOneAnim;
    public UISprite EggFrontOne;
    public UISpriteAnimation XingXingOne;
    public GameObject YesFrontOne;
    public GameObject AgainFrontOne;
    public GameObject txt_One;

    public GameObject FrontTen;
    /// <summary>
    /// The ten-card arrays are indexed in parallel by reward position, so each must be at least as
    /// long as CardTen and as the largest reward count a ten draw returns.
    /// </summary>
    public GameObject[] CardTen;
    public UISprite[] EffectReds;
    public UISpriteAnimation[] AnimTen_Whites;
    public GameObject[] AnimTen_Zis01;
    public GameObject[] AnimTen_Zis02;
    public UILabel[] ItemNameFrontTen;
    public ResourceLoad[] ItemPictureFrontTen;
    public UISprite[] EffectBlues;
    public UISpriteAnimation[] AnimTen_Lans;
    public Animation EggTenAnim;
    public UISprite EggFrontTen;
    public UISpriteAnimation XingXingTen;
    public GameObject YesFrontTen;
    public GameObject AgainFrontTen;
    public GameObject txt_Ten;

    /// <summary>
    /// Special card that is shown above the normal cards, with MaskSpecial waiting for a click, for
    /// rewards whose count and days are both -1.
    /// </summary>
    public GameObject CardSpecial;
    public UISprite EffectRedSpecial;
    public UISpriteAnimation AnimOne_White_Special;
    public GameObject AnimOne_Zi_Special01;
    public GameObject AnimOne_Zi_Special02;
    public UILabel ItemNameFrontSpecial;
    public ResourceLoad ItemPictureFrontSpecial;
    public UISprite EffectBlueSpecial;
    public UISpriteAnimation AnimOne_Lan_Special;

    /// <summary>
    /// Screen cover raised while a draw request is pending or a help panel is open; see
    /// ShowOrHideMask.
    /// </summary>
    public GameObject Mask;
    public GameObject MaskSpecial;
    public List<GameObject> tempRecordList = new List<GameObject>();

    public GameObject[] Items;

    public GameObject CoinNiuDan;
    public UISprite CoinOne;
    public UISprite CoinTen;
    public UISprite coinIcon;
    public UILabel CoinLabelTime;
    public UILabel LabelCoin1;
    public UILabel LabelCoin2;

    public UISpriteAnimation CoinBall;

    public GameObject DiamondNiuDan;
    public UISprite DiamondOne;
    public UISprite DiamondTen;
    public UISprite diamondIcon;
    public UILabel DiamondLabelTime;
    public UILabel LabelDiamond1;
    public UILabel LabelDiamond2;

    public UISpriteAnimation DiamondBall;

    public GameObject VipNiuDan;
    public UISprite VipButton;
    public UILabel LabelMoney;

    public UISpriteAnimation VipBall;

    public GameObject vipHelp;
    public GameObject[] vipItems;

    public GameObject diamondHelp;
    public GameObject[] diamondItems;

    public GameObject diamondRecord;

    private int coinItemCode = 900016;
    private int diamondItemCode = 900017;

    private NiuDanData data = new NiuDanData();
    /// <summary>
    /// Maps nonzero reply codes to localized prompt text.
    /// </summary>
    private Dictionary<int, string> resultMap = new Dictionary<int, string>();
    /// <summary>
    /// Type of the last successful prize reply. It selects the egg clip, the machine to restore
    /// after Yes, and the draw that Again repeats.
    /// </summary>
    private int lastType = Type.Null;
    /// <summary>
    /// Local positions captured in Start. showNiuDanPanel and the Yes handlers move the machines
    /// back to these or place them at offsets from them.
    /// </summary>
    private Vector3 coinPosition;
    private Vector3 diamondPosition;
    private Vector3 vipPosition;

    public UILabel LabelCoinQuan;//金币券数量
    public UILabel LabelDiamondQuan;//钻石券数量
    public int LabelGCash=0;//文本框内的金币数量
    public int LabelMCash=0;//文本框内的钻石数量

    /// <summary>
    /// Cleared by OnMaskSpecialClick. The reveal coroutines set it to true and then wait until a
    /// click releases them.
    /// </summary>
    private bool MaskSpecialBool = true;

    private NiuDanResult result = new NiuDanResult();
    /// <summary>
    /// False from the moment a press passes its checks until the prize reply arrives, so a second
    /// press in that window gets a prompt instead of a request.
    /// </summary>
    private bool isCanNiuDan = true;

    public UIResourceGrid helpdiamond;
    public UIResourceGrid helpdiamondvip;

    /// <summary>
    /// Value of realTime when the last machine info arrived; zero until then.
    /// </summary>
    float StartTime = 0;

    /// <summary>
    /// Diamond pool entries are read in rows of this many, and a trailing partial row is read and
    /// then dropped.
    /// </summary>
    int LineLength = 5;

    public UISprite coinquandiamond;//文字下金币券
    public UISprite diamondquandiamond;//文字下钻石券
    /// <summary>
    /// The help coroutines fill this with the names button00 to button06, and OnLeftButton_Help
    /// matches clicked button names against it.
    /// </summary>
    public string[] _buttons = new string[7];

    public GameObject NewPicture;
    public GameObject ShowTip;

    public GameObject niudanjiqi;

    /// <summary>
    /// Seconds since the DateTime tick origin, wrapped into 0 to 99999. Ticks are 100 nanoseconds,
    /// so dividing by ten million gives seconds. Each read also stores the value in m_realTimeTemp.
    /// </summary>
    private float realTime
    {
        get
        {
            this.m_realTimeTemp = (float)(System.DateTime.UtcNow.Ticks / 10000000.0 % 100000.0);
            return this.m_realTimeTemp;
        }
    }

    private float m_realTimeTemp;

    private int passTime
    {
        // Whole seconds since StartTime, corrected for the wrap of realTime. With StartTime 99990
        // and realTime 5, (5 - 99990 + 100000) % 100000 gives 15. Intervals of 100000 seconds or
        // more wrap back toward zero.
        get { return ((int)realTime - (int)StartTime + 100000) % 100000; }
    }

    public GameObject[] _buttonsvip;

    /// <summary>
    /// Coupon counts set only by LOTTERY_GET_EGG_QUAN_ACK. A positive count lets the matching
    /// single draw go ahead without a currency check.
    /// </summary>
    private int coinQuanNum = 0;
    private int diamondQuanNum = 0;

    
	// Use this for initialization
	void Start () 
    {
        // Reply codes 1 to 4 map to localized prompts. LOTTERY_GET_NiuDan_EGG_PRIZE_ACK indexes
        // this map with nRet, and the vip availability check uses key 3.
        resultMap[1] = UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_START_TIP1];
        resultMap[2] = UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_START_TIP2];
        resultMap[3] = UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_START_TIP3];
        resultMap[4] = UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_START_TIP4];

        // Copies of the editor positions, kept because the machines are moved later and must be
        // put back.
        coinPosition = new Vector3(CoinNiuDan.transform.localPosition.x, CoinNiuDan.transform.localPosition.y, CoinNiuDan.transform.localPosition.z);
        diamondPosition = new Vector3(DiamondNiuDan.transform.localPosition.x, DiamondNiuDan.transform.localPosition.y, DiamondNiuDan.transform.localPosition.z);
        vipPosition = new Vector3(VipNiuDan.transform.localPosition.x, VipNiuDan.transform.localPosition.y, VipNiuDan.transform.localPosition.z);

        // 发送获取扭蛋机信息
        Singleton<ClientSocket>.instance.SendMessage(2200, 14);
        Singleton<ClientSocket>.instance.SendMessage(2200, 6);

        Singleton<NormalStateManager>.instance.state = this.gameObject;

        // All machines stay hidden until showNiuDanPanel activates them from the info reply.
        CoinNiuDan.SetActive(false);
        DiamondNiuDan.SetActive(false);
        VipNiuDan.SetActive(false);

        // Cleared again in OnDestroy, so the flag is true only while this screen exists.
        ModelLocator.getInstance.isNiuDan = true;

        // A zero in state 24 shows the intro picture and tip. The code then reports the flag to
        // the server and sets it locally, so they appear on one visit only.
        if (ModelLocator.getInstance.GetByState(24) == 0)
        {
            NewPicture.SetActive(true);
            Singleton<ClientSocket>.instance.SendMessage(700, 98, 24);
            ModelLocator.getInstance.SetByState(24, 1);
            ShowTip.SetActive(true);
        }
	}
	
	// Update is called once per frame
	void Update () 
    {

	}

    void OnDestroy()
    {
        ModelLocator.getInstance.isNiuDan = false;
    }

    void OnYesFrontOne()
    {
        // 界面状态需要改变 将正面一次的内容本次扭蛋结果的全部物品隐藏
        FrontOne.SetActive(false);

        ShowOrHideMask(false);

        // Only the machine of the last draw is reactivated and moved back to its captured
        // position; with lastType Null, none is.
        if (lastType == Type.Coin)
        {
            CoinNiuDan.SetActive(true);
            CoinNiuDan.transform.localPosition = coinPosition;
        }
        else if (lastType == Type.Diamond)
        {
            DiamondNiuDan.SetActive(true);
            DiamondNiuDan.transform.localPosition = diamondPosition;
        }
        else if (lastType == Type.Vip)
        {
            VipNiuDan.SetActive(true);
            VipNiuDan.transform.localPosition = vipPosition;
        }
        // Same request that Start sends first, repeated each time the reveal is dismissed.
        Singleton<ClientSocket>.instance.SendMessage(2200, 14);
    }

    void OnAgainFrontOne()
    {
        // Closes the reveal first, then repeats the last draw type as a single draw; if there was
        // no previous draw, it only shows a prompt.
        this.OnYesFrontOne();
        if (this.lastType != Type.Null)
        {
            this.requestAgain(lastType, Kind.One);
        }
        else
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_AGAIN_FRONT_ONE_TIP], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
        }
    }

    void OnYesFrontTen()
    {
        // 界面状态需要改变 将正面一次的内容本次扭蛋结果的全部物品隐藏
        FrontTen.SetActive(false);

        ShowOrHideMask(false);

        if (lastType == Type.Coin)
        {
            CoinNiuDan.SetActive(true);
            CoinNiuDan.transform.localPosition = coinPosition;
        }
        else if (lastType == Type.Diamond)
        {
            DiamondNiuDan.SetActive(true);
            DiamondNiuDan.transform.localPosition = diamondPosition;
        }
        else if (lastType == Type.Vip)
        {
            VipNiuDan.SetActive(true);
            VipNiuDan.transform.localPosition = vipPosition;
        }
        Singleton<ClientSocket>.instance.SendMessage(2200, 14);
    }

    void OnAgainFrontTen()
    {
        // Same as OnAgainFrontOne, but repeats the draw as a ten draw.
        this.OnYesFrontTen();
        if (this.lastType != Type.Null)
        {
            this.requestAgain(lastType, Kind.Ten);
        }
        else
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_AGAIN_FRONT_ONE_TIP], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
        }
    }

    void requestAgain(int type, int kind) 
    {
        // Runs as a coroutine so that the checks, the hiding of the panel and a one-frame wait all
        // happen before the send.
        StartCoroutine(this.OnRequestAgainCallBack(type, kind));
    }

    /// <summary>
    /// Repeats a draw from the reveal panel. Each branch checks the balance for its type and kind,
    /// returns with a prompt if it is short, and otherwise hides the matching front panel. Unlike
    /// OnRequestButtonCallBack, it neither tests isCanNiuDan nor subtracts the cost locally, and it
    /// plays no button animation.
    /// </summary>
    IEnumerator OnRequestAgainCallBack(int type, int kind) 
    {
        byte[] param = new byte[] { (byte)type, (byte)kind };
        Animation niuDanAnim = null;
        UISpriteAnimation ballAnim = null;

        if (type == Type.Coin && kind == Kind.One)
        {
            // Blocked only when all three fail together: the balance is below the single cost, no
            // free coin draws are left, and no coin coupons are held.
            if (UserMgr.getInstance.GCash < data.GCash && data.freeGTimes <= 0 && coinQuanNum <= 0)
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP1], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
                yield break;
            }
            this.HideFrontOne();
            niuDanAnim = CoinNiuDan.GetComponent<Animation>();
            ballAnim = CoinBall;
        }
        else if (type == Type.Coin && kind == Kind.Ten)
        {
            // The ten-draw cost is computed as nine times the single cost; for example, a single
            // cost of 100 requires a balance of 900.
            if (UserMgr.getInstance.GCash < data.GCash * 9)
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP1], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
                yield break;
            }
            this.HideFrontTen();
            niuDanAnim = CoinNiuDan.GetComponent<Animation>();
            ballAnim = CoinBall;
        }
        else if (type == Type.Diamond && kind == Kind.One)
        {
            // Blocked when the balance is short, the diamond cooldown is still running and no
            // diamond coupon is held; an elapsed cooldown or a coupon lets the draw through.
            if (UserMgr.getInstance.MCash < data.MCash && (data.nUpdateMTime - passTime) > 0 && diamondQuanNum <= 0)
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP2], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
                yield break;
            }
            this.HideFrontOne();
            niuDanAnim = DiamondNiuDan.GetComponent<Animation>();
            ballAnim = DiamondBall;
        }
        else if (type == Type.Diamond && kind == Kind.Ten)
        {
            if (UserMgr.getInstance.MCash < data.MCash * 9)
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP2], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
                yield break;
            }
            this.HideFrontTen();
            niuDanAnim = DiamondNiuDan.GetComponent<Animation>();
            ballAnim = DiamondBall;
        }
        else if (type == Type.Vip && kind == Kind.One)
        {
            if (UserMgr.getInstance.MCash < data.VIPCash)
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP2], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
                yield break;
            }
            this.HideFrontOne();
            niuDanAnim = VipNiuDan.GetComponent<Animation>();
            ballAnim = VipBall;
        }
        else 
        {
            // Any other pairing, such as a vip ten draw, is refused with a generic prompt.
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP3], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
            yield break;
        }

        // 请求后开启遮罩
        this.ShowOrHideMask(true);

        // Waits one frame after the mask is raised, then sends the draw request with its type and
        // kind bytes.
        yield return 1;

        Singleton<ClientSocket>.instance.SendMessage(2200, 8, param);
    }

    /// <summary>
    /// Turns off every element of the single reveal, clears its picture and name, and drops the
    /// mask. ResetFrontComponent does almost the same, but it leaves the panel, the mask and the
    /// Back effects as they are.
    /// </summary>
    void HideFrontOne()
    {
        this.AnimOne_Lan.gameObject.SetActive(false);
        this.AnimOne_White.gameObject.SetActive(false);
        this.AnimOne_Zi01.SetActive(false);
        this.AnimOne_Zi02.SetActive(false);
        this.EffectBlue.gameObject.SetActive(false);
        this.EffectRed.gameObject.SetActive(false);
        this.AnimOne_Back01.SetActive(false);
        this.AnimOne_Back02.SetActive(false);
        this.CardOne.SetActive(false);
        this.ItemPictureFrontOne.resourceName = string.Empty;
        this.ItemNameFrontOne.text = string.Empty;
        this.AgainFrontOne.SetActive(false);
        this.YesFrontOne.SetActive(false);
        this.txt_One.SetActive(false);
        this.FrontOne.SetActive(false);
        this.ShowOrHideMask(false);
    }

    /// <summary>
    /// Clears the special card and each of the ten cards. The loop runs to CardTen.Length and uses
    /// that index on the other arrays, so they must be at least that long.
    /// </summary>
    void HideFrontTen()
    {
        this.AnimOne_Lan_Special.gameObject.SetActive(false);
        this.AnimOne_White_Special.gameObject.SetActive(false);
        this.AnimOne_Zi_Special01.SetActive(false);
        this.AnimOne_Zi_Special02.SetActive(false);
        this.EffectBlueSpecial.gameObject.SetActive(false);
        this.EffectRedSpecial.gameObject.SetActive(false);
        this.CardSpecial.SetActive(false);
        this.ItemPictureFrontSpecial.resourceName = string.Empty;
        this.ItemNameFrontSpecial.text = string.Empty;

        for (int i = 0; i < this.CardTen.Length; i++) 
        {
            this.AnimTen_Lans[i].gameObject.SetActive(false);
            this.AnimTen_Whites[i].gameObject.SetActive(false);
            this.AnimTen_Zis01[i].SetActive(false);
            this.AnimTen_Zis02[i].SetActive(false);
            this.EffectBlues[i].gameObject.SetActive(false);
            this.EffectReds[i].gameObject.SetActive(false);
            this.CardTen[i].SetActive(false);
            this.ItemPictureFrontTen[i].resourceName = string.Empty;
            this.ItemNameFrontTen[i].text = string.Empty;
        }

        this.AgainFrontTen.SetActive(false);
        this.YesFrontTen.SetActive(false);
        this.txt_Ten.SetActive(false);
        this.FrontTen.SetActive(false);
        this.ShowOrHideMask(false);
    }

    void OnCoinOne()
    {
        this.request(Type.Coin, Kind.One);
        // The first-visit tip is hidden on any coin single press, even one that the checks then
        // refuse.
        ShowTip.SetActive(false);
    }

    void OnCoinTen()
    {
        this.request(Type.Coin, Kind.Ten);
    }

    void OnDiamondOne()
    {
        this.request(Type.Diamond, Kind.One);
    }

    void OnDiamondTen()
    {
        this.request(Type.Diamond, Kind.Ten);
    }

    void OnVipButton()
    {
        this.request(Type.Vip, Kind.One);
    }

    void OnReturn()
    {
        // Closes the panel and drops the mask without sending anything to the server.
        Panel_Niudan.SetActive(false);
        ShowOrHideMask(false);
    }

    void request(int type, int kind)
    {
        // Starts the press sequence as a coroutine, which may end early with a prompt.
        StartCoroutine(this.OnRequestButtonCallBack(type, kind));
    }

    /// <summary>
    /// Main press path. It refuses while a previous request is pending, checks the cost for the
    /// chosen type and kind, and plays the pressed button's animation. It then charges the local
    /// balance and blocks further presses. Finally it waits for the button animation to finish,
    /// raises the mask and sends the request one frame later.
    /// </summary>
    IEnumerator OnRequestButtonCallBack(int type, int kind)
    {
        // Covers the gap between a send and its prize reply.
        if (!isCanNiuDan)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP4], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
            yield break;
        }

        byte[] param = new byte[] { (byte)type, (byte)kind };
        Animation buttonAnim = null;
        Animation niuDanAnim = null;
        UISpriteAnimation ballAnim = null;

        if (type == Type.Coin && kind == Kind.One)
        {
            // A coin single draw is free when at least one free draw remains and the coin cooldown
            // has elapsed. Otherwise it needs a coupon or enough coin balance.
            if (data.freeGTimes <= 0 || (data.nUpdateGTime - passTime) > 0)
            {
                if (coinQuanNum <= 0 && UserMgr.getInstance.GCash < data.GCash)
                {
                    PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP1], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
                    yield break;
                }
            }
            buttonAnim = this.CoinOne.gameObject.GetComponent<Animation>();
            buttonAnim.Play();
            niuDanAnim = CoinNiuDan.GetComponent<Animation>();
            ballAnim = CoinBall;

            // Coin is subtracted only for a draw that is neither free nor covered by a coupon.
            // With a coupon, the local coin balance is left as it is.
            if ((data.freeGTimes <= 0 || (data.nUpdateGTime - passTime) > 0) && coinQuanNum <= 0)
            {
                UserMgr.getInstance.GCash -= data.GCash;
            }
        }
        else if (type == Type.Coin && kind == Kind.Ten)
        {
            if (UserMgr.getInstance.GCash < data.GCash * 9)
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP1], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
                yield break;
            }
            buttonAnim = this.CoinTen.gameObject.GetComponent<Animation>();
            buttonAnim.Play();
            niuDanAnim = CoinNiuDan.GetComponent<Animation>();
            ballAnim = CoinBall;

            // Ten draws have no free or coupon path here, so this branch always charges nine times
            // the single cost.
            UserMgr.getInstance.GCash -= data.GCash * 9;
        }
        else if (type == Type.Diamond && kind == Kind.One)
        {
            // A diamond single draw is free once its cooldown has elapsed, or is covered by a
            // coupon; only otherwise is the diamond balance checked and charged.
            if ((data.nUpdateMTime - passTime) > 0 && diamondQuanNum<=0)
            {
                if (UserMgr.getInstance.MCash < data.MCash)
                {
                    PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP2], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
                    yield break;
                }
            }
            buttonAnim = this.DiamondOne.gameObject.GetComponent<Animation>();
            buttonAnim.Play();
            niuDanAnim = DiamondNiuDan.GetComponent<Animation>();
            ballAnim = DiamondBall;

            if ((data.nUpdateMTime - passTime) > 0 && diamondQuanNum <= 0)
            {
                UserMgr.getInstance.MCash -= data.MCash;
            }
        }
        else if (type == Type.Diamond && kind == Kind.Ten)
        {
            if (UserMgr.getInstance.MCash < data.MCash * 9)
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP2], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
                yield break;
            }
            buttonAnim = this.DiamondTen.gameObject.GetComponent<Animation>();
            buttonAnim.Play();
            niuDanAnim = DiamondNiuDan.GetComponent<Animation>();
            ballAnim = DiamondBall;

            UserMgr.getInstance.MCash -= data.MCash * 9;
        }
        else if (type == Type.Vip && kind == Kind.One)
        {
            if (UserMgr.getInstance.MCash < data.VIPCash)
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP2], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
                yield break;
            }
            // Even with enough diamonds, the vip draw is refused unless the info reply marked it
            // as available.
            if (data.vipGet == 0)
            {
                PromptDlg.getInstance.init(resultMap[3], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
                yield break;
            }
            buttonAnim = this.VipButton.gameObject.GetComponent<Animation>();
            buttonAnim.Play();
            niuDanAnim = VipNiuDan.GetComponent<Animation>();
            ballAnim = VipBall;

            // The vip draw is paid from the diamond balance, the same MCash that the check above
            // uses.
            UserMgr.getInstance.MCash -= data.VIPCash;
        }
        else 
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP3], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
            yield break;
        }

        // Set only after every check has passed, so a refused press still allows later presses.
        isCanNiuDan = false;

        // Waits one frame per pass until the button animation ends, and only then raises the mask.
        while (buttonAnim.isPlaying == true)
        {
            yield return 1;
        }

        // 请求后开启遮罩
        this.ShowOrHideMask(true);

        yield return 1;

        Singleton<ClientSocket>.instance.SendMessage(2200, 8, param);
    }

    /// <summary>
    /// Reads the full machine state in wire order: the first flag, three costs, two update times,
    /// the free count and its total, the coin pool, the diamond pool, the vip flag with its pool
    /// when shown, and the vip availability flag. If any read throws, the exception is logged and
    /// the panel is still shown with whatever was read so far.
    /// </summary>
    void LOTTERY_GET_NiuDan_INFO_ACK(Message msg)
    {
        msg.Clear();

        // Old lists are dropped first so that repeated replies do not pile up entries.
        data.clearItemList();
        try
        {
            msg.Pop(ref data.firstGet);
            msg.Pop(ref data.GCash);
            msg.Pop(ref data.MCash);
            msg.Pop(ref data.VIPCash);
            msg.Pop(ref data.nUpdateGTime);
            msg.Pop(ref data.nUpdateMTime);
            msg.Pop(ref data.freeGTimes);
            msg.Pop(ref data.allFreeGTimes);
            // A negative free count from the server is stored as zero.
            int temp = data.freeGTimes;
            data.freeGTimes = temp > 0 ? temp : 0;

            // Restarts the countdown clock, so the update times in this reply count from now.
            StartTime = realTime;

            int coinGetNum = 0;

            // One write counter per help array, counting the entries that array has received:
            // slots 0 to 6 for the diamond pool and 7 to 13 for the vip pool.
            int[] tempInt = new int[14];

            msg.Pop(ref coinGetNum);
            for (int i = 0; i < coinGetNum; i++)
            {
                ItemModel itemModel = new ItemModel();
                msg.Pop(ref itemModel.itemcode);
                msg.Pop(ref itemModel.nTimes);
                msg.Pop(ref itemModel.nDays);
                data.coinItemList.Add(itemModel);
            }
            int dianmondItemSize = 0;
            msg.Pop(ref dianmondItemSize);
            // For example, 12 entries give 2 full rows of 5 and 2 leftover entries; the loop
            // further down reads the leftovers only to move past them in the message.
            int lineNum = dianmondItemSize / LineLength;
            int dianmondItemEx = dianmondItemSize % LineLength;
            for (int j = 0; j < lineNum; j++)
            {
                List<ItemModel> dianmondItemList = new List<ItemModel>();
                for (int k = 0; k < LineLength; k++)
                {
                    ItemModel itemModel = new ItemModel();
                    msg.Pop(ref itemModel.itemcode);
                    msg.Pop(ref itemModel.nTimes);
                    msg.Pop(ref itemModel.nDays);
                    // Each entry goes into the array for its quality (qualities 1 to 6 into arrays
                    // 01 to 06) and also into array 00, which collects every diamond entry. An
                    // entry with a quality outside 1 to 6 lands only in 00, and each array must be
                    // large enough for the number of entries of its quality.
                    switch (Singleton<ItemInformationManager>.instance[itemModel.itemcode].quality)
                    {
                        case 1:
                            Singleton<NiuDanHelpManager>.instance._helpItems01[tempInt[1]++] = itemModel;
                            break;
                        case 2:
                            Singleton<NiuDanHelpManager>.instance._helpItems02[tempInt[2]++] = itemModel;
                            break;
                        case 3:
                            Singleton<NiuDanHelpManager>.instance._helpItems03[tempInt[3]++] = itemModel;
                            break;
                        case 4:
                            Singleton<NiuDanHelpManager>.instance._helpItems04[tempInt[4]++] = itemModel;
                            break;
                        case 5:
                            Singleton<NiuDanHelpManager>.instance._helpItems05[tempInt[5]++] = itemModel;
                            break;
                        case 6:
                            Singleton<NiuDanHelpManager>.instance._helpItems06[tempInt[6]++] = itemModel;
                            break;
                    }
                    Singleton<NiuDanHelpManager>.instance._helpItems00[tempInt[0]++] = itemModel;
                }
            }

            // Leftover entries past the last full row are consumed so that the reads after them
            // start at the right field.
            for (int j = 0; j < dianmondItemEx; j++)
            {
                ItemModel itemModel = new ItemModel();
                msg.Pop(ref itemModel.itemcode);
                msg.Pop(ref itemModel.nTimes);
                msg.Pop(ref itemModel.nDays);
            }

            msg.Pop(ref data.vipShow);

            // The vip pool is in the message only when vipShow is 1, so this condition must match
            // the server's layout.
            if (data.vipShow == 1)
            {
                int vipItemNum = 0;
                msg.Pop(ref vipItemNum);

                for (int i = 0; i < vipItemNum; i++)
                {
                    ItemModel itemModel = new ItemModel();
                    msg.Pop(ref itemModel.itemcode);
                    msg.Pop(ref itemModel.nTimes);
                    msg.Pop(ref itemModel.nDays);

                    // Same sorting as the diamond pool, shifted up by 7: qualities 1 to 6 go to
                    // arrays 08 to 13, and every entry also goes to 07.
                    switch (Singleton<ItemInformationManager>.instance[itemModel.itemcode].quality)
                    {
                        case 1:
                            Singleton<NiuDanHelpManager>.instance._helpItems08[tempInt[8]++] = itemModel;
                            break;
                        case 2:
                            Singleton<NiuDanHelpManager>.instance._helpItems09[tempInt[9]++] = itemModel;
                            break;
                        case 3:
                            Singleton<NiuDanHelpManager>.instance._helpItems10[tempInt[10]++] = itemModel;
                            break;
                        case 4:
                            Singleton<NiuDanHelpManager>.instance._helpItems11[tempInt[11]++] = itemModel;
                            break;
                        case 5:
                            Singleton<NiuDanHelpManager>.instance._helpItems12[tempInt[12]++] = itemModel;
                            break;
                        case 6:
                            Singleton<NiuDanHelpManager>.instance._helpItems13[tempInt[13]++] = itemModel;
                            break;
                    }
                    Singleton<NiuDanHelpManager>.instance._helpItems07[tempInt[7]++] = itemModel;
                }
            }

            msg.Pop(ref data.vipGet);

        }
        catch (System.Exception exp)
        {
            Singleton<LogManager>.instance.DebugLogException(exp);
        }
        // Runs even after a read failure, as do activating the machine object and laying out the
        // panel.
        Singleton<ClientSocket>.instance.SendMessage(700, 113);
        niudanjiqi.SetActive(true);
        this.showNiuDanPanel();
    }

    /// <summary>
    /// Lays out the machines for the current vipShow value and starts or shows each free-draw
    /// timer. The coin countdown is started by name, which lets the name-based StopCoroutine at the
    /// top end a previous coin countdown before a new one starts.
    /// </summary>
    void showNiuDanPanel()
    {
        StopCoroutine("formatCoinUpdateTime");
        if (data.vipShow == 1) 
        {
            this.CoinNiuDan.SetActive(true);
            this.CoinNiuDan.transform.localPosition = coinPosition;
            this.LabelCoin2.text = (data.GCash * 9).ToString();
            // A value of zero or less means no cooldown, so the label shows the free-draw count at
            // once instead of a countdown.
            if (data.nUpdateGTime <= 0)
            {
                this.CoinLabelTime.text = this.formatCoinFreeCount();
            }
            else
            {
                StartCoroutine("formatCoinUpdateTime");
            }

            this.DiamondNiuDan.SetActive(true);
            this.DiamondNiuDan.transform.localPosition = diamondPosition;
            this.LabelDiamond2.text = (data.MCash * 9).ToString();
            if (data.nUpdateMTime <= 0)
            {
                this.DiamondLabelTime.text = this.formatDiamondFreeCount();
            }
            else
            {
                StartCoroutine(this.formatDiamondUpdateTime());
            }

            this.VipNiuDan.SetActive(true);
            this.VipNiuDan.transform.localPosition = vipPosition;
            this.LabelMoney.text = data.VIPCash.ToString();
        
        }
        else if (data.vipShow == 0)
        {
            this.CoinNiuDan.SetActive(true);
            this.DiamondNiuDan.SetActive(true);
            this.VipNiuDan.SetActive(false);

            // Shifts the coin machine's parent sideways by the gap between the camera's x and the
            // centre of that parent's widget bounds, measured relative to this object, so the two
            // remaining machines sit centred. The coin and diamond machines are then placed 50
            // units left and right of their captured positions.
            Camera camera = NGUITools.FindCameraForLayer(this.gameObject.layer);
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(this.transform, CoinNiuDan.transform.parent, true, false);
            Vector3 pos = CoinNiuDan.transform.parent.localPosition;

            pos.x += camera.transform.localPosition.x - b.center.x;
            CoinNiuDan.transform.parent.localPosition = pos;

            this.CoinNiuDan.SetActive(true);
            this.CoinNiuDan.transform.localPosition = new Vector3(coinPosition.x - 50, coinPosition.y, coinPosition.z);
            this.LabelCoin1.text = data.GCash.ToString();
            this.LabelCoin2.text = (data.GCash * 9).ToString();
            if (data.nUpdateGTime <= 0)
            {
                this.CoinLabelTime.text = this.formatCoinFreeCount();
            }
            else
            {
                StartCoroutine("formatCoinUpdateTime");
            }

            this.DiamondNiuDan.SetActive(true);
            this.DiamondNiuDan.transform.localPosition = new Vector3(diamondPosition.x + 50, diamondPosition.y, diamondPosition.z);
            this.LabelDiamond1.text = data.MCash.ToString();
            this.LabelDiamond2.text = (data.MCash * 9).ToString();
            if (data.nUpdateMTime <= 0)
            {
                this.DiamondLabelTime.text = this.formatDiamondFreeCount();
            }
            else
            {
                StartCoroutine(this.formatDiamondUpdateTime());
            }
        }
        // Runs last, so the coupon display overwrites the LabelCoin1 and LabelDiamond1 texts set
        // above.
        this.updateNiuDanQuan();
    }

    /// <summary>
    /// Handles the server's answer to a draw. On success it reads the echoed type, free flag, time
    /// and kind, then rewardNum entries, records lastType and starts the reveal. On failure it
    /// shows the prompt for the code; a code with no entry in resultMap throws, and the exception
    /// is logged.
    /// </summary>
    void LOTTERY_GET_NiuDan_EGG_PRIZE_ACK(Message msg)
    {
        msg.Clear();
        result.clearItemList();
        try
        {
            msg.Pop(ref result.nRet);
            if (result.nRet == 0)
            {
                msg.Pop(ref result.type);
                msg.Pop(ref result.free);
                msg.Pop(ref result.time);
                msg.Pop(ref result.kind);
                msg.Pop(ref result.rewardNum);
                for (int i = 0; i < result.rewardNum; i++)
                {
                    ItemModel itemModel = new ItemModel();
                    msg.Pop(ref itemModel.itemcode);
                    msg.Pop(ref itemModel.nTimes);
                    msg.Pop(ref itemModel.nDays);
                    result.rewardList.Add(itemModel);
                }

                // Set before showFrontPanel because playEggAnim and setAgainLabelMoney read
                // lastType rather than result.type.
                lastType = result.type;
                
                this.showFrontPanel();
            }
            else 
            {
                
                PromptDlg.getInstance.init(resultMap[result.nRet], new Vector3(0, 90, -50), this.transform.parent.gameObject, -50, 0, null);
            }
        }
        catch (System.Exception exp)
        {
            Singleton<LogManager>.instance.DebugLogException(exp);
        }

        // Runs on success, on failure and after a parse error alike, and frees presses again even
        // while a reveal is still playing.
        this.ShowOrHideMask(false);
        Singleton<ClientSocket>.instance.SendMessage(700, 113);
        Singleton<ClientSocket>.instance.SendMessage(2200, 6);
        isCanNiuDan = true;
    }

    /// <summary>
    /// Updates the free-draw labels, clears the panel for this kind, then starts a reveal. Vip
    /// always uses the single panel; other types choose by kind, and a kind that is neither 1 nor
    /// 10 starts nothing.
    /// </summary>
    void showFrontPanel()
    {
        this.updateLabelTime();

        this.ResetFrontComponent(result.kind);

        if (result.type == Type.Vip)
        {
           
            this.FrontOne.SetActive(true);
            StartCoroutine(this.OnFrontOneCallBack());
        }
        else 
        {
            if (result.kind == Kind.One)
            {
                this.FrontOne.SetActive(true);
                StartCoroutine(this.OnFrontOneCallBack());
               
            }
            else if (result.kind == Kind.Ten)
            {
                this.FrontTen.SetActive(true);
                StartCoroutine(this.OnFrontTenCallBack());
            }
        }
    }

    /// <summary>
    /// Reveals the first reward of result. The egg clip plays to its end, XingXingOne runs for nine
    /// frames, the egg sprite switches to open, and the card for reward 0 is shown according to its
    /// count and days markers. Again, Yes and the cost label appear only after the card finishes.
    /// </summary>
    IEnumerator OnFrontOneCallBack()
    {
        Animation egg = EggOneAnim;
        egg.gameObject.SetActive(true);
        this.EggFrontOne.spriteName = "eggclose";
        this.playEggAnim(egg);

        // yield return 1 resumes on the next frame, so each pass of this loop waits one frame.
        while (egg.isPlaying == true)
        {
            yield return 1;
        }

        this.XingXingOne.gameObject.SetActive(true);
        this.XingXingOne.isEnabled = true;
        // Holds XingXingOne on for nine frames, a length counted in frames, not seconds.
        for (int i = 0; i < 9; i++)
        {
            yield return 1;
        }
        this.XingXingOne.isEnabled = false;
        this.XingXingOne.gameObject.SetActive(false);
        this.EggFrontOne.spriteName = "eggopen";

        if (result.rewardList.Count > 0)
        {
            ItemPictureFrontOne.resourceName = result.rewardList[0].itemcode.ToString();
            string name = Singleton<ItemInformationManager>.instance[result.rewardList[0].itemcode].itemName;
            // Both markers are -1: the special card is shown above MaskSpecial, and the coroutine
            // waits first for its animation and then for a click on the mask before moving the
            // result onto the normal card.
            if (result.rewardList[0].nTimes == -1 && result.rewardList[0].nDays == -1)
            {
                this.MaskSpecial.SetActive(true);
                this.CardSpecial.SetActive(true);

              
                this.ItemNameFrontSpecial.text  = name + UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP5];
                ItemPictureFrontSpecial.resourceName = result.rewardList[0].itemcode.ToString();
                this.AnimOne_White_Special.gameObject.SetActive(true);
                AnimOne_Zi_Special01.SetActive(true);
                AnimOne_Zi_Special02.SetActive(true);

                Animation cardSpec = this.CardSpecial.GetComponent<Animation>();

                cardSpec.Play();

                while (cardSpec.isPlaying == true)
                {
                    yield return 1;
                }

                MaskSpecialBool = true;
                // Ends only when OnMaskSpecialClick sets the flag to false.
                while (MaskSpecialBool == true)
                {
                    yield return 1;
                }
                this.CardSpecial.SetActive(false);
                this.MaskSpecial.SetActive(false);

                CardOne.SetActive(true);
                yield return 1;

                ItemNameFrontOne.text = name + UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP5]; 
                this.AnimOne_White.gameObject.SetActive(true);
                AnimOne_Zi01.SetActive(true);
                AnimOne_Zi02.SetActive(true);
                this.EffectRed.gameObject.SetActive(true);

                Animation card = CardOne.GetComponent<Animation>();
                // Sets the normal card's clip time to its length instead of playing the clip from
                // the start.
                card[card.clip.name].time = card[card.clip.name].length;


            }
            else if (result.rewardList[0].nDays == -1)
            {
                ItemNameFrontOne.text = name + " ×" + result.rewardList[0].nTimes;
                AnimOne_Back01.SetActive(true);
                AnimOne_Back02.SetActive(true);
                CardOne.SetActive(true);

                Animation card = CardOne.GetComponent<Animation>();
                card.Play();

                while (card.isPlaying == true)
                {
                    yield return 1;
                }
            }
            else if (result.rewardList[0].nTimes == -1)
            {
                ItemNameFrontOne.text = name + " " + result.rewardList[0].nDays + UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP6];
                AnimOne_Back01.SetActive(true);
                AnimOne_Back02.SetActive(true);
                CardOne.SetActive(true);

                Animation card = CardOne.GetComponent<Animation>();
                card.Play();

                while (card.isPlaying == true)
                {
                    yield return 1;
                }
            }
        }
        else
        {
            // With no rewards, only the back effects appear and the buttons follow directly.
            this.AnimOne_Back01.SetActive(true);
            this.AnimOne_Back02.SetActive(true);
        }

        this.AgainFrontOne.SetActive(true);
        this.YesFrontOne.SetActive(true);
        this.txt_One.SetActive(true);

        // Fills the Again button label with the cost of repeating this draw.
        this.setAgainLabelMoney(txt_One, Kind.One, lastType);

        isCanNiuDan = true;
    }

    /// <summary>
    /// Same sequence as the single reveal, but for each of rewardNum entries in turn; each waits
    /// for its own card animation or special-card click before the next. rewardNum must not exceed
    /// the length of the ten-card arrays, and an entry with neither marker at -1 matches no branch,
    /// so its card stays hidden.
    /// </summary>
    IEnumerator OnFrontTenCallBack()
    {
        Animation egg = EggTenAnim;
        egg.gameObject.SetActive(true);
        this.EggFrontTen.spriteName = "eggclose";
        this.playEggAnim(egg);

        while (egg.isPlaying == true)
        {
            yield return 1;
        }

        this.XingXingTen.gameObject.SetActive(true);
        this.XingXingTen.isEnabled = true;
        for (int i = 0; i < 9; i++)
        {
            yield return 1;
        }
        this.XingXingTen.isEnabled = false;
        this.XingXingTen.gameObject.SetActive(false);
        this.EggFrontTen.spriteName = "eggopen";

        for (int i = 0; i < result.rewardNum; i++)
        {
            ItemPictureFrontTen[i].resourceName = result.rewardList[i].itemcode.ToString();
            // Logs the code when the item has no information entry.
            if (Singleton<ItemInformationManager>.instance[result.rewardList[i].itemcode] == null)
            {
                Debug.LogError(result.rewardList[i].itemcode);
            }
            string name = Singleton<ItemInformationManager>.instance[result.rewardList[i].itemcode].itemName;
            if (result.rewardList[i].nTimes == -1 && result.rewardList[i].nDays == -1)
            {
                this.MaskSpecial.SetActive(true);
                this.CardSpecial.SetActive(true);
                ItemNameFrontSpecial.text = name + UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP5];
                ItemPictureFrontSpecial.resourceName = result.rewardList[i].itemcode.ToString();
                this.AnimOne_White_Special.gameObject.SetActive(true);
                AnimOne_Zi_Special01.SetActive(true);
                AnimOne_Zi_Special02.SetActive(true);

                Animation cardSpec = this.CardSpecial.GetComponent<Animation>();

                cardSpec.Play();

                while (cardSpec.isPlaying == true)
                {
                    yield return 1;
                }

                MaskSpecialBool = true;
                while (MaskSpecialBool == true)
                {
                    yield return 1;
                }
                this.CardSpecial.SetActive(false);
                this.MaskSpecial.SetActive(false);

                CardTen[i].SetActive(true);

                ItemNameFrontTen[i].text = name + UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP5]; 
                AnimTen_Whites[i].gameObject.SetActive(true);
                AnimTen_Zis01[i].SetActive(true);
                AnimTen_Zis02[i].SetActive(true);
                EffectReds[i].gameObject.SetActive(true);

                Animation card = CardTen[i].GetComponent<Animation>();
                // As in the single reveal, the card is set to the end of its clip rather than
                // played.
                card[card.clip.name].time = card[card.clip.name].length;

            }
            else if (result.rewardList[i].nDays == -1)
            {
                CardTen[i].SetActive(true);
                ItemNameFrontTen[i].text = name + " ×" + result.rewardList[i].nTimes;

                Animation card = CardTen[i].GetComponent<Animation>();
                card.Play();

                while (card.isPlaying == true)
                {
                    yield return 1;
                }
            }
            else if (result.rewardList[i].nTimes == -1)
            {
                CardTen[i].SetActive(true);
                ItemNameFrontTen[i].text = name + " " + result.rewardList[i].nDays + UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP6];

                Animation card = CardTen[i].GetComponent<Animation>();
                card.Play();

                while (card.isPlaying == true)
                {
                    yield return 1;
                }
            }
        }

        this.AgainFrontTen.SetActive(true);
        this.YesFrontTen.SetActive(true);
        this.txt_Ten.SetActive(true);

        this.setAgainLabelMoney(txt_Ten, Kind.Ten, lastType);

        isCanNiuDan = true;
    }

    /// <summary>
    /// Writes the cost of repeating a draw into the first UILabel under go and sets the icon on the
    /// first UISprite. With coupons, a single draw shows 1 and the coupon sprite; otherwise it
    /// shows the cost. Ten draws show nine times the single cost (100 becomes 900), and vip shows
    /// VIPCash. Any other pairing leaves both unchanged.
    /// </summary>
    void setAgainLabelMoney(GameObject go, int kind, int type)
    {
        UILabel label = go.GetComponentInChildren<UILabel>();
        UISprite coin = go.GetComponentInChildren<UISprite>();
        if (kind == Kind.One && type == Type.Coin)
        {
            if (coinQuanNum <= 0)
            {
                label.text = data.GCash.ToString();
                coin.spriteName = "icon金币";
            }
            else
            { 
                label.text ="1";
                coin.spriteName = "goldniudan";
                coin.transform.localScale = new Vector3(40, 30, 1);
            }
        }
        else if (kind == Kind.One && type == Type.Diamond)
        {
            if (diamondQuanNum <= 0)
            {
                label.text = data.MCash.ToString();
                coin.spriteName = "iconzuanshi";
            }
            else
            {
                label.text ="1";
                coin.spriteName = "diamondniudan";
            }
        }
        else if (kind == Kind.Ten && type == Type.Coin)
        {
            label.text = (data.GCash * 9).ToString();
            coin.spriteName = "icon金币";
        }
        else if (kind == Kind.Ten && type == Type.Diamond)
        {
            label.text = (data.MCash * 9).ToString();
            coin.spriteName = "iconzuanshi";
        }
        else if (type == Type.Vip) 
        {
            label.text = data.VIPCash.ToString();
            coin.spriteName = "iconzuanshi";
        }
    }

    /// <summary>
    /// Chooses the egg clip from lastType and the machine layout. A combination that is not listed,
    /// such as vip with vipShow 0, plays nothing, so the caller's wait loop ends at once.
    /// </summary>
    void playEggAnim(Animation egg)
    {
        if (lastType == Type.Coin && data.vipShow == 1)
        {
            egg.Play("EggLeft");
        }
        else if (lastType == Type.Diamond && data.vipShow == 1)
        {
            egg.Play("NiuDan_EggClose");
        }
        else if (lastType == Type.Vip && data.vipShow == 1)
        {
            egg.Play("EggRight");
        }
        else if (lastType == Type.Coin && data.vipShow == 0)
        {
            egg.Play("TwoEggLeft");
        }
        else if (lastType == Type.Diamond && data.vipShow == 0)
        {
            egg.Play("TwoEggRight");
        }
    }

    /// <summary>
    /// Updates the coin timer label every frame until the cooldown, counted from StartTime through
    /// passTime, reaches zero. It then grants one local free draw and shows the free count.
    /// </summary>
    IEnumerator formatCoinUpdateTime()
    {
        while ((data.nUpdateGTime - passTime) > 0)
        {
            this.CoinLabelTime.text = NiuDanLogic.showStringTime((data.nUpdateGTime - passTime));
            yield return 1;
        }

        if ((data.nUpdateGTime - passTime) <= 0)
        {
            // The next info reply replaces this locally raised count.
            data.freeGTimes++;
            CoinLabelTime.text = this.formatCoinFreeCount();
        }

    }

    /// <summary>
    /// Same countdown for diamonds, which have no free counter: at zero the label just shows the
    /// free text.
    /// </summary>
    IEnumerator formatDiamondUpdateTime()
    {
        while ((data.nUpdateMTime - passTime) > 0)
        {
            this.DiamondLabelTime.text = NiuDanLogic.showStringTime((data.nUpdateMTime - passTime));
            yield return 1;
        }

        if ((data.nUpdateMTime - passTime) <= 0)
        {
            DiamondLabelTime.text = this.formatDiamondFreeCount();
        }
    }

    /// <summary>
    /// Localized prefix followed by remaining and total free draws, for example 2 / 5.
    /// </summary>
    string formatCoinFreeCount()
    {
        return UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_FORMAT_TIP1] + data.freeGTimes + " / " + data.allFreeGTimes;
    }

    string formatDiamondFreeCount()
    {
        return UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_FORMAT_TIP2];
    }

    /// <summary>
    /// Formats seconds as hh:mm:ss plus a localized suffix, with hours and minutes padded to two
    /// digits. For example, 3725 gives hours 1 and remainder 125, then minutes 2 and seconds 5, so
    /// 01:02:05. Hours of 100 or more print all their digits.
    /// </summary>
    static string showStringTime(int nTime)
    {
        string showTime = string.Empty;
        int nHour = nTime / 3600;
        if (nHour > 0)
        {
            if (nHour < 10)
            {
                showTime = showTime + "0" + nHour + ":";
            }
            else
            {
                showTime = showTime + string.Empty + nHour + ":";
            }
        }
        else
        {
            showTime += "00:";
        }

        int nRemainTime = nTime - nHour * 3600;
        int nMin = nRemainTime / 60;
        if (nMin > 0)
        {
            if (nMin < 10)
            {
                showTime = showTime + "0" + nMin + ":";
            }
            else
            {
                showTime = showTime + string.Empty + nMin + ":";
            }
        }
        else
        {
            showTime += "00:";
        }

        int nMini = nRemainTime - nMin * 60;
        // Seconds are padded the same way, so 5 becomes 05.
        if (nMini < 10)
        {
            showTime = showTime + "0" + nMini;
        }
        else
        {
            showTime += nMini;
        }

        showTime += UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_SHOW_TIME];

        return showTime;
    }

    /// <summary>
    /// Updates the free-draw labels from the prize reply: a coin reply with a time of zero or less
    /// removes one draw from the local free count, and a diamond reply with such a time shows the
    /// free text.
    /// </summary>
    void updateLabelTime()
    {
        if (result.type == Type.Coin)
        {
            if (result.time <= 0)
            {
                this.data.freeGTimes--;
                CoinLabelTime.text = this.formatCoinFreeCount();
            }
        }
        else if (result.type == Type.Diamond)
        {
            if (result.time <= 0)
            {
                this.DiamondLabelTime.text = this.formatDiamondFreeCount();
            }
        }
    }

    /// <summary>
    /// Toggles the vip help panel together with the mask. Type 7 with kind 1 lines up with help
    /// array 07, which the info reply fills with every vip pool entry.
    /// </summary>
    void OnQuestVip()
    {
        helpdiamondvip.refreshCount = 0;
        Singleton<NiuDanHelpManager>.instance.type = 7;
        Singleton<NiuDanHelpManager>.instance.kind = 1;
        if (vipHelp.activeInHierarchy == true)
        {
            vipHelp.SetActive(false);
            this.ShowOrHideMask(false);
        }
        else
        { 
            vipHelp.SetActive(true);
            this.ShowOrHideMask(true);
        }
    }

    /// <summary>
    /// Waits one frame at a time for a UIResourceGrid under this object; once found, helpdiamond is
    /// reused. It then names the seven help buttons button00 to button06 and selects type 0, kind 0
    /// on the manager.
    /// </summary>
    IEnumerator OnQuestDiamond()
    {

        while (helpdiamond == null)
        {
            helpdiamond = this.gameObject.GetComponentInChildren<UIResourceGrid>();
            yield return 1; 
        }

        // Rebuilt on each call: seven names to match the seven slots of _buttons.
        for (int i = 0; i < 7; i++) 
        {
            _buttons[i] = "button0" + i;
        }

        helpdiamond.refreshCount = 0;

        Singleton<NiuDanHelpManager>.instance.type = 0;
        Singleton<NiuDanHelpManager>.instance.kind = 0;
    }

    /// <summary>
    /// Same as OnQuestDiamond, but selects type 7 with kind 1.
    /// </summary>
    IEnumerator OnQuestDiamondvip()
    {
        while (helpdiamond == null)
        {
            helpdiamond = this.gameObject.GetComponentInChildren<UIResourceGrid>();
            yield return 1;
        }

        for (int i = 0; i < 7; i++)
        {
            _buttons[i] = "button0" + i;
        }

        helpdiamond.refreshCount = 0;

        Singleton<NiuDanHelpManager>.instance.type = 7;
        Singleton<NiuDanHelpManager>.instance.kind = 1;
    }

    /// <summary>
    /// Toggles the vip help panel. When opening, it writes a picture and a name for each entry of
    /// data.vipItemList into vipItems by index, so vipItems must be at least as long as that list.
    /// </summary>
    void OnQuestVipTemp()
    {
        if (vipHelp.activeInHierarchy == true)
        {
            vipHelp.SetActive(false);
            this.ShowOrHideMask(false);
        }
        else
        {
            vipHelp.SetActive(true);

            this.ShowOrHideMask(true);

            for (int i = 0; i < data.vipItemList.Count; i++)
            {
                ResourceLoad load = vipItems[i].GetComponentInChildren<ResourceLoad>();
                load.resourceName = data.vipItemList[i].itemcode.ToString();
                UILabel label = vipItems[i].GetComponentInChildren<UILabel>();
                label.text = Singleton<ItemInformationManager>.instance[data.vipItemList[i].itemcode].itemName;
            }
        }
    }
    /// <summary>
    /// Switches each single-draw price between currency and coupon display. With a count of exactly
    /// zero, the label shows the cost, coinIcon or diamondIcon is hidden and the matching
    /// quandiamond sprite is shown. With any other count, the label shows ×1, the icons swap, and
    /// the count label shows the coupon count.
    /// </summary>
    void updateNiuDanQuan()
    {
       
        if (coinQuanNum == 0)//没有金币券
        {
            LabelCoin1.text = data.GCash.ToString();
            coinIcon.alpha = 0;
           coinquandiamond.alpha = 1;
           LabelCoinQuan.text=" 0";//表示金币券数量
        }
        else 
        {
            coinquandiamond.alpha = 0;
            coinIcon.alpha = 1;
            LabelCoin1.text ="×1";
            Bounds bb = NGUIMath.CalculateRelativeWidgetBounds(coinIcon.gameObject.transform.parent, coinIcon.gameObject.transform, true, false);
        Bounds ba = NGUIMath.CalculateRelativeWidgetBounds(LabelCoin1.gameObject.transform.parent, LabelCoin1.gameObject.transform, true, false);
             LabelCoinQuan.text = coinQuanNum.ToString();
        }

        if (diamondQuanNum == 0)//没有钻石券
        {
        	LabelDiamond1.text=data.MCash.ToString();
            diamondIcon.alpha = 0;
           diamondquandiamond.alpha = 1;
           LabelDiamondQuan.text = " 0";//表示钻石券数量
        }
        else
        {
            diamondquandiamond.alpha = 0;
            diamondIcon.alpha = 1;
            LabelDiamond1.text = "×1";
            Bounds bb = NGUIMath.CalculateRelativeWidgetBounds(diamondIcon.gameObject.transform.parent, diamondIcon.gameObject.transform, true, false);
            Bounds ba = NGUIMath.CalculateRelativeWidgetBounds(LabelDiamond1.gameObject.transform.parent, LabelDiamond1.gameObject.transform, true, false);
            LabelDiamondQuan.text = diamondQuanNum.ToString();
        }

    }

    /// <summary>
    /// Clears the reveal panel for the given kind before a new reveal. Unlike the Hide methods, it
    /// leaves the panel object and the mask untouched, and a kind other than 1 or 10 clears
    /// nothing.
    /// </summary>
    void ResetFrontComponent(int kind)
    {
        if (kind == Kind.One)
        {
            this.AnimOne_White.gameObject.SetActive(false);
            this.AnimOne_Zi01.SetActive(false);
            this.AnimOne_Zi02.SetActive(false);
            this.EffectRed.gameObject.SetActive(false);
            this.CardOne.SetActive(false);
            this.ItemPictureFrontOne.resourceName = string.Empty;
            this.ItemNameFrontOne.text = string.Empty;
            this.AgainFrontOne.SetActive(false);
            this.YesFrontOne.SetActive(false);
            this.txt_One.SetActive(false);

            this.AnimOne_Lan.gameObject.SetActive(false);
            this.EffectBlue.gameObject.SetActive(false);

            
        }
        else if (kind == Kind.Ten)
        {
            this.AnimOne_White_Special.gameObject.SetActive(false);
            this.AnimOne_Zi_Special01.SetActive(false);
            this.AnimOne_Zi_Special02.SetActive(false);
            this.EffectRedSpecial.gameObject.SetActive(false);
            this.CardSpecial.SetActive(false);
            this.ItemPictureFrontSpecial.resourceName = string.Empty;
            this.ItemNameFrontSpecial.text = string.Empty;
            for (int i = 0; i < this.CardTen.Length; i++) 
            {
                this.AnimTen_Whites[i].gameObject.SetActive(false);
                this.AnimTen_Zis01[i].SetActive(false);
                this.AnimTen_Zis02[i].SetActive(false);
                this.EffectReds[i].gameObject.SetActive(false);
                this.CardTen[i].SetActive(false);
                this.ItemPictureFrontTen[i].resourceName = string.Empty;
                this.ItemNameFrontTen[i].text = string.Empty;

                this.AnimTen_Lans[i].gameObject.SetActive(false);
                this.EffectBlues[i].gameObject.SetActive(false);
            }
            
            this.AgainFrontTen.SetActive(false);
            this.YesFrontTen.SetActive(false);
            this.txt_Ten.SetActive(false);

            this.AnimOne_Lan_Special.gameObject.SetActive(false);
            this.EffectBlueSpecial.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Releases the wait loops in both reveal coroutines that keep the special card on screen.
    /// </summary>
    void OnMaskSpecialClick()
    {
        this.MaskSpecialBool = false;
    }

    /// <summary>
    /// Raising the mask also calls Reset on its TweenAlpha and enables it, so the fade runs again
    /// each time the mask is shown.
    /// </summary>
    void ShowOrHideMask(bool flag)
    {
        this.Mask.SetActive(flag);

        if (flag)
        {
            this.Mask.GetComponent<TweenAlpha>().Reset();
            this.Mask.GetComponent<TweenAlpha>().enabled = true;
        }
    }

    #region 物品按钮被点击

    /// <summary>
    /// Marks the clicked vip help button as selected and the rest as unselected, comparing objects
    /// directly, and resets helpdiamondvip.resourceCount. The chosen index becomes the manager's
    /// type, offset by 7 when kind is nonzero, so index 2 gives 2 or 9.
    /// </summary>
    void OnLeftButton_HelpVip(GameObject go) 
    {
        helpdiamondvip.resourceCount = 0;

        for (int i = 0; i < _buttonsvip.Length; i++) 
        {
            if (i == 0) 
            {
                if (go == _buttonsvip[0])
                {
                    if (Singleton<NiuDanHelpManager>.instance.kind == 0)
                    {
                        Singleton<NiuDanHelpManager>.instance.type = 0;
                    }
                    else
                    {
                        Singleton<NiuDanHelpManager>.instance.type = 7;
                    }

                    _buttonsvip[0].transform.Find("back").gameObject.GetComponent<UISlicedSprite>().spriteName = "bt右侧栏选中";
                    _buttonsvip[0].transform.Find("wenzi").gameObject.GetComponent<UISlicedSprite>().alpha = 255;
                }
                else 
                {
                    _buttonsvip[0].transform.Find("back").gameObject.GetComponent<UISlicedSprite>().spriteName = "bt右侧栏未选中";
                    _buttonsvip[0].transform.Find("wenzi").gameObject.GetComponent<UISlicedSprite>().alpha = 150;
                }
            }
            else if (go == _buttonsvip[i])
            {
                if (Singleton<NiuDanHelpManager>.instance.kind == 0)
                {
                    Singleton<NiuDanHelpManager>.instance.type = i;
                }
                else
                {
                    Singleton<NiuDanHelpManager>.instance.type = i + 7;
                }

                _buttonsvip[i].transform.Find("back").gameObject.GetComponent<UISlicedSprite>().spriteName = "bt右侧栏选中";
                _buttonsvip[i].transform.Find("wenzi").gameObject.GetComponent<UISlicedSprite>().alpha = 255;
            }
            else 
            {
                _buttonsvip[i].transform.Find("back").gameObject.GetComponent<UISlicedSprite>().spriteName = "bt右侧栏未选中";
                _buttonsvip[i].transform.Find("wenzi").gameObject.GetComponent<UISlicedSprite>().alpha = 150;
            }
            
        }
    }

    /// <summary>
    /// Same selection, but matches by button name against _buttons, which the help coroutines fill.
    /// The other buttons are found as siblings named button0 plus the index, so they must share the
    /// clicked button's parent.
    /// </summary>
    void OnLeftButton_Help(GameObject go)
    {
        helpdiamond.resourceCount = 0;

        for (int i = 0; i < _buttons.Length; i++)
        {
            if (i == 0)
            {
                if (go.name == _buttons[0])
                {
                    if (Singleton<NiuDanHelpManager>.instance.kind == 0)
                    {
                        Singleton<NiuDanHelpManager>.instance.type = 0;
                    }
                    else
                    {
                        Singleton<NiuDanHelpManager>.instance.type = 7;
                    }

                   go.transform.Find("back").gameObject.GetComponent<UISlicedSprite>().spriteName = "bt右侧栏选中";
                    go.transform.Find("wenzi").gameObject.GetComponent<UISlicedSprite>().alpha = 255;
                }
                else
                {
                   Transform tran = go.transform.parent.Find("button0" + i);
                   tran.Find("back").gameObject.GetComponent<UISlicedSprite>().spriteName = "bt右侧栏未选中";
                   tran.Find("wenzi").gameObject.GetComponent<UISlicedSprite>().alpha = 150;
                }
            }
            else if (go.name == _buttons[i])
            {
                if (Singleton<NiuDanHelpManager>.instance.kind == 0)
                {
                    Singleton<NiuDanHelpManager>.instance.type = i;
                }
                else
                {
                    Singleton<NiuDanHelpManager>.instance.type = i + 7;
                }
                Transform tran = go.transform.parent.Find("button0" + i);

                tran.Find("back").gameObject.GetComponent<UISlicedSprite>().spriteName = "bt右侧栏选中";
                tran.Find("wenzi").gameObject.GetComponent<UISlicedSprite>().alpha = 255;
            }
            else
            {
                Transform tran = go.transform.parent.Find("button0" + i);
                tran.Find("back").gameObject.GetComponent<UISlicedSprite>().spriteName = "bt右侧栏未选中";
                tran.Find("wenzi").gameObject.GetComponent<UISlicedSprite>().alpha = 150;
            }
        }
    }

    #endregion

    /// <summary>
    /// Stores the coin and diamond coupon counts in that order and refreshes the price displays.
    /// </summary>
    void LOTTERY_GET_EGG_QUAN_ACK(Message msg)
    {
        msg.Clear();
        msg.Pop(ref coinQuanNum);
        msg.Pop(ref diamondQuanNum);
        this.updateNiuDanQuan();
        Singleton<ClientSocket>.instance.SendMessage(700, 113);
    }

    /// <summary>
    /// Counterpart of OpenHelpDlg and of the first-visit display in Start; it also resets
    /// PopupMask's counter.
    /// </summary>
    void CloseNewPicture()
    {
        NewPicture.SetActive(false);
        PopupMask.popupCount = 0;
    }

    /// <summary>
    /// Pop returns the message, so the three reads chain in payload order and are copied into
    /// UserMgr and the two label counters.
    /// </summary>
    public void XG_GET_NOW_MB_ACK(Message msg)
    {
        msg.Clear();
        int cash = 0;
        int MCash = 0;
        int level = 0;

        msg.Pop(ref cash).Pop(ref MCash).Pop(ref level);
        UserMgr.getInstance.MCash = cash;
        UserMgr.getInstance.GCash = MCash;
        UserMgr.getInstance.Level = level;
        this.LabelMCash = cash;
        this.LabelGCash = MCash;
    }

    void OpenHelpDlg()
    {
        NewPicture.SetActive(true);
    }
}
