/*
 * Builds the end-of-dance results from a JSON payload and later sends a status request after a
 * timeout. A DelayShow event can set a wait and whether an end effect plays, and StatisDance then
 * shows the results at once or after that wait. ShowStatis copies totals into StatisData and
 * refills the DanceStatisManager rank table and the RewardsManager list. It also fills the
 * experience and gold text and the star row, and records the moment the results appeared; Update
 * calls OnBackClick 20 seconds later. The AddFriend handlers send friend requests to the people in
 * one rank row.
 */
using UnityEngine;
using System.Collections;
using MyJSON;

public class DanceStatis : MonoBehaviour
{
    private class StatisData
    {
        // 跳舞结果相关数值
        public int innings;
        /// <summary>
        /// The percentage properties treat earnExp as the base amount plus both bonus parts.
        /// </summary>
        public int earnExp;
        public int extraExp;
        public int vipExtraExp;
        public int earnGold;
        public int extraGold;
        public int vipExtraGold;
        public int heart;
        public int energy;

        /// <summary>
        /// 1 or 0 as read from the payload's marriageState; it is only updated while byCoupleState
        /// is not 2.
        /// </summary>
        public byte marriageState;

        /// <summary>
        /// Set once OnBackClick has sent its request, so Update stops calling it.
        /// </summary>
        public bool onBackClick;
        /// <summary>
        /// Real time when the results were shown; 0 means not shown yet and disables the timeout.
        /// </summary>
        public float time;

        public bool showEndEffect;
    }

    public enum HtmlContainerFlag
    {
        EXP_INFO,
        GOLD_INFO,
    }

    public HtmlContainer[] htmlContainers;
    public GameObject[] stars;
    public GameObject[] items;
    /// <summary>
    /// Seconds to wait before showing results; 0 shows them as soon as StatisDance fires.
    /// </summary>
    public float delayShow;

    public string[] extraFields;
    public GameObject[] extraItems;

    private StatisData _statisData = new StatisData();
    /// <summary>
    /// Indexed by HtmlContainerFlag, so htmlContainers must list the experience container first and
    /// the gold container second.
    /// </summary>
    private HtmlContainer _htmlContainerExp { get { return htmlContainers[(int)HtmlContainerFlag.EXP_INFO]; } }
    private HtmlContainer _htmlContainerGold { get { return htmlContainers[(int)HtmlContainerFlag.GOLD_INFO]; } }

    #region 拷贝
    public bool typeMarry
    {
        get { return EventControl<DanceControl, int>.instance.GetDanceData("danceType").ToByte() == DanceMgr.TYPE_MARRY; }
    }
    public int innings
    {
        get { return _statisData.innings; }
        protected set { _statisData.innings = value; }
    }
    public int earnExp
    {
        get { return _statisData.earnExp; }
        protected set { _statisData.earnExp = value; }
    }
    public int extraExp
    {
        get { return _statisData.extraExp; }
        protected set { _statisData.extraExp = value; }
    }
    public int vipExtraExp
    {
        get { return _statisData.vipExtraExp; }
        protected set { _statisData.vipExtraExp = value; }
    }
    public int extraExpPercent
    {
        get
        {
            var exp = extraExp + vipExtraExp;
            // Bonus as a percentage of the base amount, truncated. With earnExp 150, extraExp 30
            // and vipExtraExp 20, the result is 50 * 100 / 100 = 50. When earnExp equals the bonus
            // the base is zero, so 0 is returned instead of dividing.
            return earnExp == exp ? 0 : (exp * 100) / (earnExp - exp);
        }
    }
    public int earnGold
    {
        get { return _statisData.earnGold; }
        protected set { _statisData.earnGold = value; }
    }
    public int extraGold
    {
        get { return _statisData.extraGold; }
        protected set { _statisData.extraGold = value; }
    }
    public int vipExtraGold
    {
        get { return _statisData.vipExtraGold; }
        protected set { _statisData.vipExtraGold = value; }
    }
    public int extraGoldPercent
    {
        get
        {
            var gold = extraGold + vipExtraGold;
            // Same formula as extraExpPercent, applied to gold.
            return earnGold == gold ? 0 : (gold * 100) / (earnGold - gold);
        }
    }
    public int heart
    {
        get { return _statisData.heart; }
        protected set { _statisData.heart = value; }
    }
    public int energy
    {
        get { return _statisData.energy; }
        protected set { _statisData.energy = value; }
    }
    public bool energyNone
    {
        get
        {
            byte danceType = EventControl<DanceControl, int>.instance.GetDanceData("danceType").ToByte();

            bool IsSelfPractise = EventControl<DanceControl, int>.instance.GetDanceData("onlooker").ToBoolean();
            // True when a player who is not an onlooker ends a non-wedding dance with no energy;
            // energyMarry is the wedding counterpart.
            return !IsSelfPractise && energy == 0 && danceType != DanceMgr.TYPE_MARRY;
        }
    }
    public bool energyMarry
    {
        get
        {
            byte danceType = EventControl<DanceControl, int>.instance.GetDanceData("danceType").ToByte();
            bool IsSelfPractise = EventControl<DanceControl, int>.instance.GetDanceData("onlooker").ToBoolean();
            return !IsSelfPractise && energy == 0 && danceType == DanceMgr.TYPE_MARRY;
        }
    }
    private byte _marriageState
    {
        get { return _statisData.marriageState; }
        set { _statisData.marriageState = value; }
    }
    public bool marrySuccess
    {
        get
        {
            byte danceType = EventControl<DanceControl, int>.instance.GetDanceData("danceType").ToByte();
            // Requires a wedding dance and a byCoupleState other than 2. marriageState 1 means
            // success and 0 means failure, so marrySuccess and marryFail are both false outside
            // those cases.
            return danceType == DanceMgr.TYPE_MARRY && _marriageState == 1 && UserMgr.getInstance.byCoupleState != 2; 
        }
    }
    public bool marryFail
    {
        get
        {
            byte danceType = EventControl<DanceControl, int>.instance.GetDanceData("danceType").ToByte();
            return danceType == DanceMgr.TYPE_MARRY && _marriageState == 0 && UserMgr.getInstance.byCoupleState != 2; 
        }
    }

    private bool _onBackClick
    {
        get { return _statisData.onBackClick; }
        set { _statisData.onBackClick = value; }
    }
    private float _time
    {
        get { return _statisData.time; }
        set { _statisData.time = value; }
    }

    private bool _showEndEffect
    {
        get { return _statisData.showEndEffect; }
        set { _statisData.showEndEffect = value; }
    }
    #endregion

    void Awake()
    {
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.StatisDance, StatisDance);
        EventControl<DanceControl, int>.instance.AddEventHanlder(StatisEvent.DelayShow, DelayShow);

        HtmlContainer.RegisterHtEngine();

        _htmlContainerExp.htmlParse = HtmlWord.ParseSimpleLine;
        _htmlContainerGold.htmlParse = HtmlWord.ParseSimpleLine;
    }

    void Update()
    {
        // Once the results have appeared, waits 20 seconds of the controller's real time and then
        // requests status once. If OnBackClick returns early on a ban, the flag stays unset and
        // the check repeats every frame.
        if (_time != 0 && !_onBackClick && EventControl<DanceControl, int>.instance.TimeSince(_time) > 20)
        {
            OnBackClick();
        }
    }

    void OnDestroy()
    {
        // Clears the shared rank and reward tables that ShowStatis filled.
        Singleton<DanceStatisManager>.instance.Clear();
        Singleton<RewardsManager>.instance.Clear();
    }

    void DelayShow(object[] args)
    {
        string json = args[0] as string;

        var data = JsonMapper.ToObject(json);
        delayShow = data["duration"].ToFloat();
        // duration is required, while showEndEffect keeps its previous value when the key is
        // absent.
        _showEndEffect = data.ContainsKey("showEndEffect") ? data["showEndEffect"].ToBoolean() : _showEndEffect;
    }

    void StatisDance(object[] args)
    {
        string json = args[0] as string;

        if (delayShow == 0)
        {
            ShowStatis(json);
        }
        else
        {
            // Any nonzero delay goes through the coroutine, so a DelayShow event must arrive
            // before StatisDance for its wait to apply.
            StartCoroutine(ShowStatisCoroutine(json));
        }

    }

    IEnumerator ShowStatisCoroutine(string json)
    {
        float time = EventControl<DanceControl, int>.instance.realTime;
        // Yields one frame per check until delayShow seconds of the controller's real time have
        // passed.
        while (EventControl<DanceControl, int>.instance.TimeSince(time) < delayShow)
        {
            yield return 1;
        }

        ShowStatis(json);
    }

    void ShowStatis(string json)
    {
        var data = JsonMapper.ToObject(json);

        //设置跳舞整体结果界面数据
        if (data.ContainsKey("info"))
        {
            var info = data["info"];

            int playerCount = info["playerCount"].ToInt();
            innings = info["innings"].ToInt();
            earnExp = info["earnExp"].ToInt();
            extraExp = info["extraExp"].ToInt();
            // VIP bonuses are read from the keys ending in 2.
            vipExtraExp = info["vipExtraExp2"].ToInt();
            earnGold = info["earnGold"].ToInt();
            extraGold = info["extraGold"].ToInt();
            vipExtraGold = info["vipExtraGold2"].ToInt();
            heart = info["heart"].ToInt();
            // Energy may arrive negative; only its magnitude is kept, and energyNone and
            // energyMarry test that against 0.
            energy = Mathf.Abs(info["energy"].ToInt());

            if (UserMgr.getInstance.byCoupleState != 2)
            {
                _marriageState = info["marriageState"].ToByte();

                // The ring level is reset whenever the marriage state is read.
                UserMgr.getInstance.nRingLevel = 0;
            }
        }
        //加入成绩排行数据


        var roles = data["roles"];
        // The table is cleared before filling, so entries from an earlier result never mix in.
        Singleton<DanceStatisManager>.instance.Clear();
        for (int i = 0; i != roles.Count; ++i)
        {
            // Server ranks start at 0, so first place is stored under key 1 and key 0 stays free
            // for the blank entry added after the loop. A second role with the same rank is a
            // partner and fills nickname2 and head2 of the existing entry instead of adding a new
            // one.
            var role = roles[i];

            //等级
            byte rank = (byte)(role["rank"].ToByte() + 1);
            if (Singleton<DanceStatisManager>.instance[rank] == null)
            {
                var information1 = new DanceStatisManager.StatisInformation();
                information1.rank = rank;
                information1.nickname = role["nickname"].ToString();
                information1.head = role["head"].ToString();
                information1.grade = role["grade"].ToByte();
                information1.combo = role["combo"].ToInt();
                information1.score = role["score"].ToInt();
                Singleton<DanceStatisManager>.instance.AddInformation(information1.rank, information1);
            }
            else
            {
                Singleton<DanceStatisManager>.instance[rank].nickname2 = role["nickname"].ToString();
                Singleton<DanceStatisManager>.instance[rank].head2 = role["head"].ToString();
            }
        }
        // After every fill, key 0 holds a blank entry.
        Singleton<DanceStatisManager>.instance.AddInformation(0, new DanceStatisManager.StatisInformation());

        //结果奖励数据
        Singleton<RewardsManager>.instance.Clear();
        if (data.ContainsKey("rewards"))
        {
            var rewards = data["rewards"];
            for (int i = 0; i != rewards.Count; ++i)
            {
                var reward = rewards[i];
                var rewardInformation = new RewardsManager.RewardInformation();
                rewardInformation.itemCode = (int)reward["rewardID"].ToInt();
                rewardInformation.times = (int)reward["times"].ToInt();
                rewardInformation.days = (int)reward["days"].ToInt();
                string ssss = rewardInformation.itemCode.ToString();
                int smallType = Singleton<ItemInformationManager>.instance[rewardInformation.itemCode].smallType;
                // A times value of -1 is reported through the PlayerPart enum with a count of 1.
                // Any other value is reported through ToolPart with that count, each under its own
                // language label.
                if (rewardInformation.times != -1)
                {
                    string nn = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_264];
                    DCItem.get(ssss, ((ToolPart)smallType).ToString(), rewardInformation.times, nn);
                }
                else
                {
                    string nn = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_263];
                    DCItem.get(ssss, ((PlayerPart)smallType).ToString(), 1, nn);
                }
                Singleton<RewardsManager>.instance.AddInformation(rewardInformation.itemCode, rewardInformation);
            }
        }
        // As with ranks, key 0 gets a blank reward entry after the list.
        Singleton<RewardsManager>.instance.AddInformation(0, new RewardsManager.RewardInformation());

        // The first child is activated before the text and stars are set.
        transform.GetChild(0).gameObject.SetActive(true);
        if (data.ContainsKey("info"))
        {
            var info = data["info"];
            var expInfo = info["extraExpInfo"].ToString();
            var goldInfo = info["extraGoldInfo"].ToString();

            var nowStars = info["nowStars"].ToByte();

            int earnDiamond = info["earnDiamond"].ToInt();
            int diamond = info["diamond"].ToInt();

            _htmlContainerExp.AddElement(0, 0, 0, expInfo, false);
            _htmlContainerGold.AddElement(0, 0, 0, goldInfo, false);

            // Shows the first nowStars stars: with nowStars 3 and five stars, indexes 0 to 2 are
            // active and 3 and 4 are hidden.
            for (int i = 0; i != stars.Length; ++i)
            {
                stars[i].SetActive(i < nowStars);
            }
            if (earnDiamond > 0)
            {
                DCCoin.gain(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_265], earnDiamond, diamond);
            }
        }

        // The containers receive their text but are left hidden here.
        _htmlContainerExp.gameObject.SetActive(false);
        _htmlContainerGold.gameObject.SetActive(false);

        // Recording the time starts the 20-second timeout in Update.
        _time = EventControl<DanceControl, int>.instance.realTime;

        if (_showEndEffect)
        {
            var dataMotion = new JsonData();
            dataMotion["motionFlag"] = "EndMotion";
            dataMotion["loop"] = true;
            EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.PlayMotion, dataMotion.ToJson());

            var dataSound = new JsonData();

            // Win or lose depends on whether the user's name is either name in the rank 1 entry,
            // so a pair counts as a win for both partners.
            var information = Singleton<DanceStatisManager>.instance[1];
            bool isSelf = information.nickname == UserMgr.getInstance.UserName || information.nickname2 == UserMgr.getInstance.UserName;
            dataSound["soundName"] = isSelf ? "you win " : "you lose";
            EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.PlaySound, dataSound.ToJson());
        }
    }


    void OnBackClick()
    {
        var data = EventControl<DanceControl, int>.instance.GetDanceData("ban");
        // A ban flag of 1 blocks the request; a missing flag does not.
        if (data != null && data.ToInt() == 1) { return; }
        // StartWaiting is called before the FINDSTATUS request is sent.
        EventControl<DanceControl, int>.instance.StartWaiting();
        Singleton<ClientSocket>.instance.SendMessage(1000, (int)REQUESTCODE.FINDSTATUS);

        _onBackClick = true;
    }

    /// <summary>
    /// The four button handlers map rows 0 to 3 onto ranks 1 to 4, matching the shifted keys from
    /// ShowStatis.
    /// </summary>
    void AddFriend0(GameObject go)
    {
        AddFriend((byte)1, go);
    }

    void AddFriend1(GameObject go)
    {
        AddFriend((byte)2, go);
    }

    void AddFriend2(GameObject go)
    {
        AddFriend((byte)3, go);
    }

    void AddFriend3(GameObject go)
    {
        AddFriend((byte)4, go);
    }

    void AddFriend(byte rank, GameObject go)
    {
        string test = string.Empty;

        // A request is sent for each name in the row that is not the user. The prompt shows the
        // one name asked, or the combined a&b name when both partner names were sent.
        var information = Singleton<DanceStatisManager>.instance[rank];
        if (information.nickname != UserMgr.getInstance.UserName)
        {
            Singleton<ClientSocket>.instance.SendMessage(700, (int)REQUESTCODE.ADD_FRIEND, information.nickname);
            test = information.nickname;
        }
        if (!string.IsNullOrEmpty(information.nickname2) && information.nickname2 != UserMgr.getInstance.UserName)
        {
            Singleton<ClientSocket>.instance.SendMessage(700, (int)REQUESTCODE.ADD_FRIEND, information.nickname2);
            test = string.IsNullOrEmpty(test) ? information.nickname2 : information.name;
        }

        // Without ForwardOnceFlag the button's parent is hidden; with it, only the button itself.
        if (go.GetComponent<ForwardOnceFlag>() == null)
        {
            go.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            go.gameObject.SetActive(false);
        }

        // The prompt places the chosen name between two language strings.
        PromptDlg.getInstance.initSimple(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_286] + test + UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_287], -250);
    }


}
