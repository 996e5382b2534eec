/*
 * Builds the end-of-match results screen. Start shows a waiting panel and switches every player
 * model to its ending animation. When the server's MSG_GX_ALLEND_ACK arrives, the handler reads
 * one result record per player into _DiAchievement, keyed by the record's position in the message.
 * It fills the reward panel from the local player's record and hides the unused player rows. It
 * then starts SetAchievementList, which waits one second, orders the records by score into the
 * rows and plays a win or lose sound. OnXGLevelDiscountInfoAck supplies _skillBuff, which that
 * coroutine reads later, and a trailing byte in the results message decides whether a marriage
 * success or failure panel is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StateStatis : EventBehaviour {
    /// <summary>
    /// Per-player row objects. MSG_GX_ALLEND_ACK deactivates entries 1 to 3 when fewer players took
    /// part, so this array needs four entries whenever the count is 1, 2 or 3.
    /// </summary>
    public GameObject[] Item;

    public GameObject PanelWaiting;
    /// <summary>
    /// These labels are also read back at the end of SetAchievementList to find the local player's
    /// row for the skill buff icon, so they must already hold the names when that loop runs.
    /// </summary>
    public UILabel[] nickName;                                                                //玩家昵称
    public UILabel[] Perfect;                                                                //玩家当前游戏获得的Perfect数
    public UILabel[] Good;                                                                    //玩家当前游戏获得的Good数
    public UILabel[] Cool;                                                                    //玩家当前游戏获得的Cool数
    public UILabel[] Bad;                                                                    //玩家当前游戏获得的Bad数
    /// <summary>
    /// One sprite per row. When _skillBuff is above zero, the parent of the local player's sprite
    /// is activated and the sprite name is set to the buff number as text.
    /// </summary>
    public UISprite[] SkillBuff;
    public GameObject[] Player;
    public GameObject me;
    /// <summary>
    /// Update and SetPlayerMotion index entries 0 to 3 directly, so at least four elements are
    /// required. Update stops at the first null entry, while SetPlayerMotion skips null entries.
    /// </summary>
    public GameObject[] playerControl;
    /// <summary>
    /// Fetched from `me` in Init, which runs at the start of every MSG_GX_ALLEND_ACK.
    /// </summary>
    UIAvatarShow avtShow;

    /// <summary>
    /// One player's result as read from MSG_GX_ALLEND_ACK. It is a struct, so the dictionary stores
    /// copies and changing a value taken from it does not change the stored entry.
    /// SetAchievementList reads these fields to fill a row.
    /// </summary>
    struct Achievement {                                                                        //成就
        public int userIndex;
        public string strHeadTime;                                                            //头像更新时间	
        public string strNick;                                                                //玩家昵称	
        public byte sex;                                                                    // 性别 //0=女 1=男
        public int m_nPerfect;                                                                //完美个数
        public int m_nGood;                                                                    //Good的个数
        public int m_nCool;                                                                    //Cool的个数
        public int m_nBad;                                                                    //Bad的个数
        public int m_nMiss;                                                                    //Miss的个数
        public int m_nMaxCombo;                                                                //最高COMBO连击记录
        public int m_nScore;                                                                //玩家分数
        public byte m_Rank;                                                                    //玩家排名

        public byte byNowStar;

        public byte byGrade;

        public int nVIPEtrExp;                                                                    //额外给的经验

        public int nVIPEtrGB;                                                                    //额外给的游戏币

        public int nTiLi;                                                                        //体力

        public int nTongXinZhi;                                                                //同心值
    }

    /// <summary>
    /// Keyed by the record's index in the message (0 up to count minus 1), not by rank. An entry is
    /// added only when its key is absent, so a second results message leaves the first message's
    /// records in place. The GuanZhu0 to GuanZhu3 handlers also look players up by this index.
    /// </summary>
    private Dictionary<int, Achievement> _DiAchievement = new Dictionary<int, Achievement>();    //成就表
    /// <summary>
    /// Holds the player count from the last results message. It sizes the score array used to order
    /// rows in the 3- and 4-player branches of SetAchievementList.
    /// </summary>
    int m_nCurPlay;                                                                            //设置当前玩游戏的人数
    /// <summary>
    /// Taken from the fourth field of the discount-level message. SetAchievementList reads it only
    /// after its one-second delay, and a value of zero or below shows no buff icon.
    /// </summary>
    private int _skillBuff;

    public GameObject PanelSub;

    public GameObject MarrySuccess;                                                            //结婚成功面板
    public GameObject Marryfail;                                                            //结婚失败面板

    /// <summary>
    /// Each sprite's name is set from GradeToString, so the atlas needs sprites named S, A+, A, B+,
    /// B, C and D.
    /// </summary>
    public UISprite[] Grade;

    public UILabel[] Combo;

    public UILabel[] Score;

    public ResourceLoad[] Avatar2D;

    public UILabel[] RewardName;

    /// <summary>
    /// Follow buttons, one per record index. The local player's button is made invisible (alpha 0).
    /// A player already in the friend list gets alpha 90 and has its UIButtonMessage disabled.
    /// </summary>
    public UISprite[] GuanZhu;

    public GameObject ExpSprite;

    public GameObject GCoinSprite;

    public GameObject HeartSprite;

    public UILabel ExpLabel;

    public UILabel GCoinLabel;

    public UILabel ExpLabelAdd;

    public UILabel GCoinLabelAdd;

    public UILabel HeartLabel;

    public GameObject GCoinButton;

    public GameObject EXPButton;

    public UILabel AddGCoinLabel;

    public UILabel AddEXPLabel;

    public GameObject TiLiSprite;

    public UILabel TiLiLabel;

    public GameObject TongXinZhiSprite;

    public UILabel TongXinZhiLabel;

    /// <summary>
    /// SetStarNum activates the first one, two or three of these objects from the star value in the
    /// local player's record.
    /// </summary>
    public GameObject[] StarSprite;

    public GameObject[] head;

    /// <summary>
    /// These containers are filled with the server-supplied experience and coin detail text. They
    /// are hidden at the end of the results handler and shown again by OnAddExpClick and
    /// OnAddGCionClick.
    /// </summary>
    public HtmlContainer	htmlContainerExp;

    public HtmlContainer	htmlContainerGCoin;

    public GameObject  PanelBack;

    public GameObject  Startips;

    public GameObject  StartipsTxt;

    public UISprite[]  itemlist;

    /// <summary>
    /// Set to the main camera's AudioSource in LoadSoundEffect. It is used to play the loaded clip
    /// and is stopped and cleared in OnDestroy.
    /// </summary>
    AudioSource    audiosource;

    /// <summary>
    /// Registers the HTML engine and sets the parse delegates on both containers. This must happen
    /// before MSG_GX_ALLEND_ACK calls AddElement on them.
    /// </summary>
    private void Awake() {
        HtmlContainer.RegisterHtEngine();
        htmlContainerExp.htmlParse = HtmlWord.ParseSimpleLine;
        htmlContainerGCoin.htmlParse = HtmlWord.ParseSimpleLine;
    }

    /// <summary>
    /// Sets the socket's `still` flag to false, shows the waiting panel until the results handler
    /// hides it, and starts the ending animations. PanelSub is shown after ten seconds whether or
    /// not results have arrived.
    /// </summary>
    void Start() {
        ClientSocket.instance.still = false;
        PanelWaiting.SetActive(true);
        SetPlayerMotion();
        if (PanelSub != null) {
            StartCoroutine(ShowPanelSub());
        }
    }

    IEnumerator ShowPanelSub() {
        yield return new WaitForSeconds(10f);
        PanelSub.SetActive(true);
    }

    private void Init() {
        avtShow = me.GetComponent<UIAvatarShow>();
    }

    /// <summary>
    /// Each frame, re-sends IsPlayingAnim and a crossfade to the ending clip for every player
    /// object: w_jieshu when GetSex returns 0, m_jieshu otherwise. A null entry ends the loop for
    /// that frame, so entries after it get no messages.
    /// </summary>
    void Update() {
        for (int i = 0; i < 4; i++) {
            if (playerControl[i] == null) {
                return;
            }
            PlayerControl control = playerControl[i].GetComponent<PlayerControl>();
            playerControl[i].SendMessage("IsPlayingAnim");
            if (control.GetSex() == 0) {
                playerControl[i].SendMessage("AnimationCrossFade", "w_jieshu");
            } else {
                playerControl[i].SendMessage("AnimationCrossFade", "m_jieshu");
            }
        }
    }

    /// <summary>
    /// Stops and detaches any playing clip, then unloads both sound assets by the same names
    /// LoadSoundEffect uses. Both names are unloaded even if only one was loaded.
    /// </summary>
    void OnDestroy() {
        if (audiosource != null) {
            if (audiosource.isPlaying) {
                audiosource.Stop();
            }
            audiosource.clip = null;
        }
        AssetManager<AudioClip>.instance.Unload("you win ", OnSoundEffectLoadFinish);
        AssetManager<AudioClip>.instance.Unload("you lose", OnSoundEffectLoadFinish);
    }

    /// <summary>
    /// Pops three leading values into locals that are then dropped, and keeps only the fourth
    /// value, in _skillBuff. The pop order must match the server's field order, or _skillBuff will
    /// receive the wrong bytes.
    /// </summary>
    [ProtocolProcess(MessageProtocol.Message.MESSAGE_XG_DISCOUNTLEVEL_ACK)]
    void OnXGLevelDiscountInfoAck(Message message) {
        message.Clear();
        byte curLevelDiscountChannelIndex = 0;
        int curLevelDiscountGrevolation = 0;
        byte	ForceToOpen = 0;
        message.Pop(ref curLevelDiscountChannelIndex)
            .Pop(ref curLevelDiscountGrevolation)
            .Pop(ref ForceToOpen)
            .Pop(ref _skillBuff);
    }

    /// <summary>
    /// Reads the player count, then one fixed-order record per player, then one trailing byte for
    /// the marriage result. The local player's record also drives the reward panel. The order of
    /// the Pop calls is the wire format, so adding or moving a Pop shifts every field after it.
    /// </summary>
    [ProtocolProcess(MessageProtocol.Message.MSG_GX_ALLEND_ACK)]
    void MSG_GX_ALLEND_ACK(Message msg) {
        Init();
        msg.Clear();
        int nPlayCount = 0;                                                                            //当前玩游戏的玩家人数
        int nWinIndex = 0;
        string strHeadTime = string.Empty;
        string nickName = string.Empty;
        int nScore = 0;                                                                                //玩家分数
        byte m_Rank = 0;                                                                            //玩家名次
        int m_nGood = 0;                                                                            //玩家当前游戏获得的Good数
        int m_nPerfect = 0;                                                                            //玩家当前游戏获得的Perfect数
        int m_nTongXinZhi = 0;
        int nTiLi = 0;
        int nVip = 0;
        int nVipAddTongXinZhi = 0;
        int m_nCool = 0;
        int nVIPEtrExp = 0;
        int nVIPEtrGB = 0;
        int m_nMiss = 0;
        int m_nMaxCombo = 0;                                                                        //玩家当前游戏最高的COMBO连击数
        byte byIsFail = 0;
        int nAddExp = 0;
        int nAddGCash = 0;
        string strExpText = string.Empty;
        string strGCashText = string.Empty;
        int nrewardItemNum = 0;
        // Reward slots are fixed at four. A record announcing more than four reward entries would
        // make the inner loop throw IndexOutOfRangeException.
        int [] rewardItemIDArray = new int[4];
        int [] rewardItemNumArray = new int[4];
        int [] rewardItemTime = new int[4];
        byte bySkillSkinType = 0;
        int skillBuff = 0;
        byte sex = 0;
        byte byNowStar = 0;
        byte byGrade = 0;

        // The count comes first and sets how many player records follow, and later how many rows
        // stay visible.
        msg.Pop(ref nPlayCount);

        // These locals are reused across iterations without being reset, so any field a record
        // does not overwrite keeps the previous record's value.
        for (int i = 0; i < nPlayCount; i++) {
            msg.Pop(ref nWinIndex);
            msg.Pop(ref strHeadTime);
            msg.Pop(ref nickName);
            msg.Pop(ref nScore);
            msg.Pop(ref m_Rank);
            msg.Pop(ref m_nGood);
            msg.Pop(ref m_nPerfect);
            msg.Pop(ref m_nTongXinZhi);
            msg.Pop(ref nTiLi);
            msg.Pop(ref nVip);
            msg.Pop(ref nVIPEtrExp);
            msg.Pop(ref nVipAddTongXinZhi);
            msg.Pop(ref strExpText);
            msg.Pop(ref m_nMiss);
            msg.Pop(ref nVIPEtrGB);
            msg.Pop(ref m_nCool);
            msg.Pop(ref strGCashText);
            msg.Pop(ref nrewardItemNum);
            // Each reward entry is a triple of item id, amount and time. They are written into
            // slot j of the three parallel arrays.
            for (int j = 0; j < nrewardItemNum; j++) {
                msg.Pop(ref rewardItemIDArray[j])
                    .Pop(ref rewardItemNumArray[j])
                    .Pop(ref rewardItemTime[j]);
            }
            msg.Pop(ref bySkillSkinType);
            msg.Pop(ref byNowStar);
            msg.Pop(ref skillBuff);
            msg.Pop(ref nAddGCash)
                .Pop(ref nAddExp);
            msg.Pop(ref byGrade)
                .Pop(ref m_nMaxCombo);
            // Takes the sex from the first PlayerControl whose player object's name equals this
            // record's nickname. Null entries, or entries without a player, are skipped.
            foreach (GameObject playerObj in playerControl) {
                if (playerObj != null && playerObj.GetComponent<PlayerControl>().player != null && playerObj.GetComponent<PlayerControl>().player.name == nickName) {
                    sex = playerObj.GetComponent<PlayerControl>().GetSex();
                    break;
                }
            }

            Achievement achievement = new Achievement();
            achievement.userIndex = nWinIndex;
            achievement.strHeadTime = strHeadTime;
            achievement.strNick = nickName;
            achievement.sex = sex;
            achievement.m_nPerfect = m_nPerfect;
            achievement.m_nGood = m_nGood;
            achievement.m_nCool = m_nCool;
            achievement.m_nBad = nVipAddTongXinZhi;
            achievement.nVIPEtrExp = nVIPEtrExp;
            achievement.nVIPEtrGB = nVIPEtrGB;
            achievement.m_nMaxCombo = m_nMaxCombo;
            achievement.m_nScore = nScore;
            achievement.m_Rank = m_Rank;
            achievement.byNowStar = byNowStar;
            achievement.byGrade = byGrade;
            achievement.nTiLi = nTiLi;
            achievement.nTongXinZhi = m_nTongXinZhi;

            // Only the record whose nickname equals the logged-in user name fills the reward
            // panel, stars and coin total. The other players' records are only stored.
            if (nickName == UserMgr.getInstance.UserName) {
                htmlContainerExp.AddElement(0, 0, 0, strExpText, false);
                htmlContainerGCoin.AddElement(0, 0, 0, strGCashText, false);
                // The tips text is the buff number followed by a localized suffix string.
                StartipsTxt.GetComponent<UILabel>().text = skillBuff.ToString() + UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_249];
                // For each reward, Avatar2D[j] shows the item icon. An amount of -1 marks a timed
                // reward, so the label gets the time plus a localized unit. A time of -1 marks a
                // counted reward, so the label gets the amount. If neither is -1, the label is
                // left unchanged.
                for (int j = 0; j < nrewardItemNum; j++) {
                    SetAvatar2D(rewardItemIDArray[j], j);
                    if (rewardItemNumArray[j] == -1) {
                        RewardName[j].text += rewardItemTime[j] + UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_261];
                    } else if (rewardItemTime[j] == -1) {
                        RewardName[j].text += rewardItemNumArray[j];
                    }
                    // The same -1 checks choose what is reported to DCItem.get: a count of 1 for
                    // timed rewards and the real amount for counted rewards. The item's smallType,
                    // cast to ToolPart, supplies the category name.
                    if (rewardItemNumArray[j] == -1) {
                        DCItem.get(rewardItemIDArray[j].ToString(),
                                   ((ToolPart)ItemInformationManager.instance[rewardItemIDArray[j]].smallType).ToString(),
                                   1,
                                   UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_263]);
                    } else if (rewardItemTime[j] == -1) {
                        DCItem.get(rewardItemIDArray[j].ToString(),
                                   ((ToolPart)ItemInformationManager.instance[rewardItemIDArray[j]].smallType).ToString(),
                                   rewardItemNumArray[j],
                                   UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_264]);
                    }

                    // Ranks 1 to 3 activate itemlist[0] to itemlist[2]. This sits inside the
                    // reward loop, so it happens only when the record carries at least one reward.
                    if (m_Rank > 0 && m_Rank < 4) {
                        itemlist[m_Rank - 1].transform.gameObject.SetActive(true);
                    }
                }

                // DCCoin.gain is called only for a positive coin gain, with the experience gain
                // passed alongside.
                if (nAddGCash > 0)
                {
                    DCCoin.gain(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_265],
                                nAddGCash,
                                nAddExp);
                }

                // Here m_nGood is shown as the total experience gained. The bonus percentage is
                // total*100/(total minus both extras) minus 100, using integer division. For
                // example, 150 total with extras of 30 and 20 gives 150*100/100 - 100 = 50, shown
                // as "+50%". The inner check avoids dividing by zero, and += appends to any text
                // already in the label.
                if (m_nGood > 0) {
                    ExpSprite.SetActive(true);
                    ExpLabel.text = "+" + m_nGood.ToString();
                    if (nVIPEtrExp != 0 || nVipAddTongXinZhi != 0) {
                        if (m_nGood - nVIPEtrExp - nVipAddTongXinZhi != 0) {
                            ExpLabelAdd.text += UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_GX_ALLEND_ACK_TIP1] + (m_nGood * 100 / (m_nGood - nVIPEtrExp - nVipAddTongXinZhi) - 100) + "%";
                        }
                    }
                } else {
                    ExpSprite.SetActive(false);
                }

                // A positive value shows the sprite with a plus sign. Otherwise the sprite is
                // hidden.
                if (m_nTongXinZhi > 0) {
                    TongXinZhiSprite.SetActive(true);
                    TongXinZhiLabel.text = "+" + m_nTongXinZhi.ToString();
                } else {
                    TongXinZhiSprite.SetActive(false);
                }

                // A positive value is shown as a deduction. For zero or a negative value the
                // sprite still stays visible, but shows the localized "not enough energy to get
                // the reward" text instead of a number.
                if (nTiLi > 0) {
                    TiLiSprite.SetActive(true);
                    TiLiLabel.text = "-" + nTiLi.ToString();
                } else {
                    TiLiSprite.SetActive(true);
                    TiLiLabel.text = UserMgr.getInstance.languageReader[LanguageKey.ENERGY_NOT_ENOUGH_CAN_NOT_GET_REWARD];
                }

                // Here m_nPerfect is shown as the total coin gained and is added to the user's
                // GCash. The bonus uses the same formula as experience, with nVIPEtrGB and m_nCool
                // as the extras: 120 total with extras of 20 and 0 gives 120*100/100 - 100 = 20,
                // shown as "+20%".
                if (m_nPerfect > 0) {
                    GCoinSprite.SetActive(true);
                    GCoinLabel.text = "+" + m_nPerfect.ToString();
                    if (nVIPEtrGB != 0 || m_nCool != 0) {
                        if (m_nPerfect - nVIPEtrGB - m_nCool != 0) {
                            GCoinLabelAdd.text += UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_GX_ALLEND_ACK_TIP1] + (m_nPerfect * 100 / (m_nPerfect - nVIPEtrGB - m_nCool) - 100) + "%";
                        }
                    }
                    UserMgr.getInstance.GCash += m_nPerfect;
                } else {
                    GCoinSprite.SetActive(false);
                }

                // The extra-amount buttons are hidden when their value is zero or negative, which
                // leaves no way to open the matching detail container.
                if (nVipAddTongXinZhi > 0) {
                    AddEXPLabel.text = nVipAddTongXinZhi.ToString();
                } else {
                    EXPButton.SetActive(false);
                }

                if (m_nCool > 0) {
                    AddGCoinLabel.text = m_nCool.ToString();
                } else {
                    GCoinButton.SetActive(false);
                }

                SetStarNum(StarSprite, byNowStar);
            }

            // Stored under the loop index, so the record order in the message decides the
            // dictionary key and the follow-button index.
            if (!_DiAchievement.ContainsKey(i)) {
                _DiAchievement.Add(i, achievement);
            }
        }

        // Hides the rows beyond the player count. A count of 0, or above 3, hides nothing here.
        if (nPlayCount == 1) {
            Item[1].SetActive(false);
            Item[2].SetActive(false);
            Item[3].SetActive(false);
        } else if (nPlayCount == 2) {
            Item[2].SetActive(false);
            Item[3].SetActive(false);
        } else if (nPlayCount == 3) {
            Item[3].SetActive(false);
        }
        m_nCurPlay = nPlayCount;

        // The coroutine runs until its first yield, which is the one-second wait, so the trailing
        // byte below is read before any dictionary entry is displayed.
        StartCoroutine(SetAchievementList(nPlayCount));

        // The marriage outcome is acted on only while byCoupleState is not 2. A value of 1 sets
        // the couple state to 2, resets the ring level and shows the success panel, which is
        // destroyed after two seconds. A value of 0 shows the failure panel only when the room
        // type is 1.
        msg.Pop(ref byIsFail);
        if (UserMgr.getInstance.byCoupleState != 2) {
            if (byIsFail == 1) {
                UserMgr.getInstance.byCoupleState = 2;
                UserMgr.getInstance.nRingLevel = 0;
                if (MarrySuccess != null) {
                    MarrySuccess.SetActive(true);
                    Destroy(MarrySuccess, 2f);
                }
            } else if (byIsFail == 0 && ModelLocator.getInstance.byRoomType == 1) {
                if (Marryfail != null) {
                    Marryfail.SetActive(true);
                    Destroy(Marryfail, 2f);
                }
            }
        }

        // The detail containers start hidden and are opened only by their buttons.
        PanelWaiting.SetActive(false);
        htmlContainerExp.gameObject.SetActive(false);
        htmlContainerGCoin.gameObject.SetActive(false);
    }

    /// <summary>
    /// Maps an enumPGrade value to the sprite name for that grade. Any value not listed also maps
    /// to "D".
    /// </summary>
    string GradeToString(byte grade) {
        switch (grade) {
        case (byte)enumPGrade.P_GRADE_S:
            return "S";
        case (byte)enumPGrade.P_GRADE_A2:
            return "A+";
        case (byte)enumPGrade.P_GRADE_A:
            return "A";
        case (byte)enumPGrade.P_GRADE_B2:
            return "B+";
        case (byte)enumPGrade.P_GRADE_B:
            return "B";
        case (byte)enumPGrade.P_GRADE_C:
            return "C";
        case (byte)enumPGrade.P_GRADE_D:
            return "D";
        default:
            return "D";
        }
    }

    /// <summary>
    /// After a one-second delay, fills the visible rows according to the player count. With one
    /// player, record 0 fills row 0. With two, the higher score takes row 0, and a tie goes to
    /// record 0. With three or four, a copy of the scores is sorted in descending order, and each
    /// record takes the first rank slot that has a matching score and is not yet used. If any
    /// expected key is missing, no rows are filled, but the skill buff check and PanelBack still
    /// run.
    /// </summary>
    IEnumerator SetAchievementList(int num) {
        yield return new WaitForSeconds(1.0f);
        bool firstUsed = false;//第1名是否被操作了
        bool secondUsed = false;//第2名是否被操作了
        bool ThirdUsed = false;//第3名是否被操作了
        // The single-player branch hides the follow button and plays the win sound when the record
        // is the local player's. No lose sound is played in this branch.
        if (num == 1) {
            if (_DiAchievement.ContainsKey(0)) {
                GuanZhu[0].alpha = 0;
                nickName[0].text = _DiAchievement[0].strNick;
                Perfect[0].text = _DiAchievement[0].m_nPerfect.ToString();
                Good[0].text = _DiAchievement[0].m_nGood.ToString();
                Cool[0].text = _DiAchievement[0].m_nCool.ToString();
                Bad[0].text = _DiAchievement[0].m_nBad.ToString();
                Score[0].text = _DiAchievement[0].m_nScore.ToString();
                iconSpriteInit.checkAndDownImage(_DiAchievement[0].strHeadTime, _DiAchievement[0].userIndex, head[0]);
                Grade[0].spriteName = GradeToString(_DiAchievement[0].byGrade);
                Combo[0].text = _DiAchievement[0].m_nMaxCombo.ToString();
                if (_DiAchievement[0].strNick == UserMgr.getInstance.UserName) {
                    LoadSoundEffect("you win ");
                }
            }
        } else if (num == 2) {
            if (_DiAchievement.ContainsKey(0) && _DiAchievement.ContainsKey(1)) {
                for (int i = 0; i < 2; i++) {
                    if (_DiAchievement[i].strNick == UserMgr.getInstance.UserName) {
                        GuanZhu[i].alpha = 0;
                    } else {
                        List<string> friends = PlayerInformationManagerNew.instance[PlayerInformationManagerNew.PlayerType.Friend];
                        if (friends != null && friends.Contains(_DiAchievement[i].strNick)) {
                            GuanZhu[i].alpha = 90;
                            UIButtonMessage button = GuanZhu[i].gameObject.GetComponent<UIButtonMessage>();
                            button.enabled = false;
                        }
                    }
                }

                // With >=, equal scores keep record 0 in the first row. The sound is chosen by
                // whether the first-row record is the local player's.
                if (_DiAchievement[0].m_nScore >= _DiAchievement[1].m_nScore) {
                    nickName[0].text = _DiAchievement[0].strNick;
                    Perfect[0].text = _DiAchievement[0].m_nPerfect.ToString();
                    Good[0].text = _DiAchievement[0].m_nGood.ToString();
                    Cool[0].text = _DiAchievement[0].m_nCool.ToString();
                    Bad[0].text = _DiAchievement[0].m_nBad.ToString();
                    Score[0].text = _DiAchievement[0].m_nScore.ToString();
                    Grade[0].spriteName = GradeToString(_DiAchievement[0].byGrade);
                    Combo[0].text = _DiAchievement[0].m_nMaxCombo.ToString();
                    iconSpriteInit.checkAndDownImage(_DiAchievement[0].strHeadTime, _DiAchievement[0].userIndex, head[0]);

                    nickName[1].text = _DiAchievement[1].strNick;
                    Perfect[1].text = _DiAchievement[1].m_nPerfect.ToString();
                    Good[1].text = _DiAchievement[1].m_nGood.ToString();
                    Cool[1].text = _DiAchievement[1].m_nCool.ToString();
                    Bad[1].text = _DiAchievement[1].m_nBad.ToString();
                    Score[1].text = _DiAchievement[1].m_nScore.ToString();
                    Grade[1].spriteName = GradeToString(_DiAchievement[1].byGrade);
                    Combo[1].text = _DiAchievement[1].m_nMaxCombo.ToString();
                    iconSpriteInit.checkAndDownImage(_DiAchievement[1].strHeadTime, _DiAchievement[1].userIndex, head[1]);
                    if (_DiAchievement[0].strNick == UserMgr.getInstance.UserName) {
                        LoadSoundEffect("you win ");
                    } else {
                        LoadSoundEffect("you lose");
                    }
                } else {
                    nickName[0].text = _DiAchievement[1].strNick;
                    Perfect[0].text = _DiAchievement[1].m_nPerfect.ToString();
                    Good[0].text = _DiAchievement[1].m_nGood.ToString();
                    Cool[0].text = _DiAchievement[1].m_nCool.ToString();
                    Bad[0].text = _DiAchievement[1].m_nBad.ToString();
                    Score[0].text = _DiAchievement[1].m_nScore.ToString();
                    Grade[0].spriteName = GradeToString(_DiAchievement[1].byGrade);
                    Combo[0].text = _DiAchievement[1].m_nMaxCombo.ToString();
                    iconSpriteInit.checkAndDownImage(_DiAchievement[1].strHeadTime, _DiAchievement[1].userIndex, head[0]);

                    nickName[1].text = _DiAchievement[0].strNick;
                    Perfect[1].text = _DiAchievement[0].m_nPerfect.ToString();
                    Good[1].text = _DiAchievement[0].m_nGood.ToString();
                    Cool[1].text = _DiAchievement[0].m_nCool.ToString();
                    Bad[1].text = _DiAchievement[0].m_nBad.ToString();
                    Score[1].text = _DiAchievement[0].m_nScore.ToString();
                    Grade[1].spriteName = GradeToString(_DiAchievement[0].byGrade);
                    Combo[1].text = _DiAchievement[0].m_nMaxCombo.ToString();
                    iconSpriteInit.checkAndDownImage(_DiAchievement[0].strHeadTime, _DiAchievement[0].userIndex, head[1]);
                    if (_DiAchievement[1].strNick == UserMgr.getInstance.UserName) {
                        LoadSoundEffect("you win ");
                    } else {
                        LoadSoundEffect("you lose");
                    }
                }
            }
        } else if (num == 3) {
            int[] score = new int[m_nCurPlay];
            if (_DiAchievement.ContainsKey(0) && _DiAchievement.ContainsKey(1) && _DiAchievement.ContainsKey(2)) {
                for (int i = 0; i < 3; i++) {
                    if (_DiAchievement[i].strNick == UserMgr.getInstance.UserName) {
                        GuanZhu[i].alpha = 0;
                    } else {
                        List<string> friends = PlayerInformationManagerNew.instance[PlayerInformationManagerNew.PlayerType.Friend];
                        if (friends != null && friends.Contains(_DiAchievement[i].strNick)) {
                            GuanZhu[i].alpha = 90;
                            UIButtonMessage button = GuanZhu[i].gameObject.GetComponent<UIButtonMessage>();
                            button.enabled = false;
                        }
                    }
                }
                // Copies the scores, then bubble-sorts them in descending order. Each pass moves
                // the smallest remaining score to the end, so after m_nCurPlay minus 1 passes,
                // score[0] is the highest.
                for (int i = 0; i < m_nCurPlay; i++) {
                    score[i] = _DiAchievement[i].m_nScore;
                }
                for (int i = 1; i < m_nCurPlay; i++) {
                    for (int j = 0; j < m_nCurPlay - i; j++) {
                        if (score[j] < score[j + 1]) {
                            int temp = score[j];
                            score[j] = score[j + 1];
                            score[j + 1] = temp;
                        }
                    }
                }
                // The used flags stop two records with equal scores from landing in the same row.
                // For scores 50, 80, 80, the sorted list is 80, 80, 50. Record 0 matches only
                // score[2] and takes row 2. Record 1 takes row 0. Record 2 matches score[0], but
                // firstUsed is already set, so it falls through to row 1.
                for (int i = 0; i < m_nCurPlay; i++) {
                    if (score[0] == _DiAchievement[i].m_nScore && !firstUsed) {
                        nickName[0].text = _DiAchievement[i].strNick;
                        Perfect[0].text = _DiAchievement[i].m_nPerfect.ToString();
                        Good[0].text = _DiAchievement[i].m_nGood.ToString();
                        Cool[0].text = _DiAchievement[i].m_nCool.ToString();
                        Bad[0].text = _DiAchievement[i].m_nBad.ToString();
                        Score[0].text = _DiAchievement[i].m_nScore.ToString();
                        Grade[0].spriteName = GradeToString(_DiAchievement[i].byGrade);
                        Combo[0].text = _DiAchievement[i].m_nMaxCombo.ToString();
                        iconSpriteInit.checkAndDownImage(_DiAchievement[i].strHeadTime, _DiAchievement[i].userIndex, head[0]);
                        firstUsed = true;
                        // The win or lose sound is chosen only when the top row is filled, by
                        // whether that row's record is the local player's.
                        if (_DiAchievement[i].strNick == UserMgr.getInstance.UserName) {
                            LoadSoundEffect("you win ");
                        } else {
                            LoadSoundEffect("you lose");
                        }
                    } else if (score[1] == _DiAchievement[i].m_nScore && !secondUsed) {
                        nickName[1].text = _DiAchievement[i].strNick;
                        Perfect[1].text = _DiAchievement[i].m_nPerfect.ToString();
                        Good[1].text = _DiAchievement[i].m_nGood.ToString();
                        Cool[1].text = _DiAchievement[i].m_nCool.ToString();
                        Bad[1].text = _DiAchievement[i].m_nBad.ToString();
                        Score[1].text = _DiAchievement[i].m_nScore.ToString();
                        Grade[1].spriteName = GradeToString(_DiAchievement[i].byGrade);
                        Combo[1].text = _DiAchievement[i].m_nMaxCombo.ToString();
                        iconSpriteInit.checkAndDownImage(_DiAchievement[i].strHeadTime, _DiAchievement[i].userIndex, head[1]);
                        secondUsed = true;
                    } else if (score[2] == _DiAchievement[i].m_nScore) {
                        nickName[2].text = _DiAchievement[i].strNick;
                        Perfect[2].text = _DiAchievement[i].m_nPerfect.ToString();
                        Good[2].text = _DiAchievement[i].m_nGood.ToString();
                        Cool[2].text = _DiAchievement[i].m_nCool.ToString();
                        Bad[2].text = _DiAchievement[i].m_nBad.ToString();
                        Score[2].text = _DiAchievement[i].m_nScore.ToString();
                        Grade[2].spriteName = GradeToString(_DiAchievement[i].byGrade);
                        Combo[2].text = _DiAchievement[i].m_nMaxCombo.ToString();
                        iconSpriteInit.checkAndDownImage(_DiAchievement[i].strHeadTime, _DiAchievement[i].userIndex, head[2]);
                    }
                }
            }
        } else if (num == 4) {
            int[] score = new int[m_nCurPlay];
            if (_DiAchievement.ContainsKey(0) && _DiAchievement.ContainsKey(1) && _DiAchievement.ContainsKey(2) && _DiAchievement.ContainsKey(3)) {
                for (int i = 0; i < 4; i++) {
                    if (_DiAchievement[i].strNick == UserMgr.getInstance.UserName) {
                        GuanZhu[i].alpha = 0;
                    } else {
                        List<string> friends = PlayerInformationManagerNew.instance[PlayerInformationManagerNew.PlayerType.Friend];
                        if (friends != null && friends.Contains(_DiAchievement[i].strNick)) {
                            GuanZhu[i].alpha = 90;
                            UIButtonMessage button = GuanZhu[i].gameObject.GetComponent<UIButtonMessage>();
                            button.enabled = false;
                        }
                    }
                }
                // Same ordering as the three-player branch, extended to four slots. The last slot
                // needs no flag because it is the last one checked.
                for (int i = 0; i < m_nCurPlay; i++) {
                    score[i] = _DiAchievement[i].m_nScore;
                }
                for (int i = 1; i < m_nCurPlay; i++) {
                    for (int j = 0; j < m_nCurPlay - i; j++) {
                        if (score[j] < score[j + 1]) {
                            int temp = score[j];
                            score[j] = score[j + 1];
                            score[j + 1] = temp;
                        }
                    }
                }
                for (int i = 0; i < m_nCurPlay; i++) {
                    if (score[0] == _DiAchievement[i].m_nScore && !firstUsed) {
                        nickName[0].text = _DiAchievement[i].strNick;
                        Perfect[0].text = _DiAchievement[i].m_nPerfect.ToString();
                        Good[0].text = _DiAchievement[i].m_nGood.ToString();
                        Cool[0].text = _DiAchievement[i].m_nCool.ToString();
                        Bad[0].text = _DiAchievement[i].m_nBad.ToString();
                        Score[0].text = _DiAchievement[i].m_nScore.ToString();
                        Grade[0].spriteName = GradeToString(_DiAchievement[i].byGrade);
                        Combo[0].text = _DiAchievement[i].m_nMaxCombo.ToString();
                        iconSpriteInit.checkAndDownImage(_DiAchievement[i].strHeadTime, _DiAchievement[i].userIndex, head[0]);
                        firstUsed = true;
                        if (_DiAchievement[i].strNick == UserMgr.getInstance.UserName) {
                            LoadSoundEffect("you win ");
                        } else {
                            LoadSoundEffect("you lose");
                        }
                    } else if (score[1] == _DiAchievement[i].m_nScore && !secondUsed) {
                        nickName[1].text = _DiAchievement[i].strNick;
                        Perfect[1].text = _DiAchievement[i].m_nPerfect.ToString();
                        Good[1].text = _DiAchievement[i].m_nGood.ToString();
                        Cool[1].text = _DiAchievement[i].m_nCool.ToString();
                        Bad[1].text = _DiAchievement[i].m_nBad.ToString();
                        Score[1].text = _DiAchievement[i].m_nScore.ToString();
                        Grade[1].spriteName = GradeToString(_DiAchievement[i].byGrade);
                        Combo[1].text = _DiAchievement[i].m_nMaxCombo.ToString();
                        iconSpriteInit.checkAndDownImage(_DiAchievement[i].strHeadTime, _DiAchievement[i].userIndex, head[1]);
                        secondUsed = true;
                    } else if (score[2] == _DiAchievement[i].m_nScore && !ThirdUsed) {
                        nickName[2].text = _DiAchievement[i].strNick;
                        Perfect[2].text = _DiAchievement[i].m_nPerfect.ToString();
                        Good[2].text = _DiAchievement[i].m_nGood.ToString();
                        Cool[2].text = _DiAchievement[i].m_nCool.ToString();
                        Bad[2].text = _DiAchievement[i].m_nBad.ToString();
                        Score[2].text = _DiAchievement[i].m_nScore.ToString();
                        Grade[2].spriteName = GradeToString(_DiAchievement[i].byGrade);
                        Combo[2].text = _DiAchievement[i].m_nMaxCombo.ToString();
                        iconSpriteInit.checkAndDownImage(_DiAchievement[i].strHeadTime, _DiAchievement[i].userIndex, head[2]);
                        ThirdUsed = true;
                    } else if (score[3] == _DiAchievement[i].m_nScore) {
                        nickName[3].text = _DiAchievement[i].strNick;
                        Perfect[3].text = _DiAchievement[i].m_nPerfect.ToString();
                        Good[3].text = _DiAchievement[i].m_nGood.ToString();
                        Cool[3].text = _DiAchievement[i].m_nCool.ToString();
                        Bad[3].text = _DiAchievement[i].m_nBad.ToString();
                        Score[3].text = _DiAchievement[i].m_nScore.ToString();
                        Grade[3].spriteName = GradeToString(_DiAchievement[i].byGrade);
                        Combo[3].text = _DiAchievement[i].m_nMaxCombo.ToString();
                        iconSpriteInit.checkAndDownImage(_DiAchievement[i].strHeadTime, _DiAchievement[i].userIndex, head[3]);
                    }
                }
            }
        }

        // Finds the row whose nickname label equals the user name. This relies on the row labels
        // having been filled above, and shows the buff icon in that row only.
        if (_skillBuff > 0) {
            for (int i = 0; i < num; ++i) {
                if (nickName[i].text != UserMgr.getInstance.UserName) {
                    continue;
                }
                SkillBuff[i].transform.parent.gameObject.SetActive(true);
                SkillBuff[i].spriteName = _skillBuff.ToString();
                break;
            }
        }

        // The back panel is activated at the end of every call, whatever branch ran.
        PanelBack.SetActive(true);
    }

    /// <summary>
    /// Looks up the main camera's AudioSource on every call. The asset folder must be set before
    /// LoadAsset, and playback happens in the callback once the clip has loaded.
    /// </summary>
    void LoadSoundEffect(string clipName) {
        audiosource = Camera.main.GetComponent<AudioSource>();
        AssetManager<AudioClip>.instance.folder = "SoundEffect";
        AssetManager<AudioClip>.instance.LoadAsset(this, clipName, OnSoundEffectLoadFinish);
    }

    /// <summary>
    /// Assigns the loaded clip to the AudioSource captured in LoadSoundEffect and starts playback.
    /// </summary>
    void OnSoundEffectLoadFinish(AudioClip asset, params object[] args) {
        audiosource.clip = asset;
        audiosource.Play();
    }

    /// <summary>
    /// Stops the current Animation on each player model before sending the same ending crossfade
    /// that Update repeats each frame, so the ending clip starts from a stopped state.
    /// </summary>
    void SetPlayerMotion() {
        for (int i = 0; i < 4; i++) {
            if (playerControl[i] != null) {
                PlayerControl control = playerControl[i].GetComponent<PlayerControl>();
                if (control.player != null) {
                    control.player.GetComponent<Animation>().Stop();
                }
                playerControl[i].SendMessage("IsPlayingAnim");
                if (control.GetSex() == 0) {
                    playerControl[i].SendMessage("AnimationCrossFade", "w_jieshu");
                } else {
                    playerControl[i].SendMessage("AnimationCrossFade", "m_jieshu");
                }
            }
        }
    }

    /// <summary>
    /// Activates stars cumulatively from the enumStar value: one star activates star[0], three
    /// stars activate star[0] to star[2]. It never deactivates a star, and a value matching none of
    /// the cases changes nothing.
    /// </summary>
    void SetStarNum(GameObject[] star, int num) {
        if (num == (byte)enumStar.P_STAR_NONE) {
            return;
        } else if (num == (byte)enumStar.P_STAR_1) {
            star[0].SetActive(true);
        } else if (num == (byte)enumStar.P_STAR_2) {
            star[0].SetActive(true);
            star[1].SetActive(true);
        } else if (num == (byte)enumStar.P_STAR_3) {
            star[0].SetActive(true);
            star[1].SetActive(true);
            star[2].SetActive(true);
        }
    }

    /// <summary>
    /// The item code, as text, becomes the resource name that ResourceLoad uses to load the icon
    /// for reward slot m.
    /// </summary>
    void SetAvatar2D(int itemcode, int m) {
        Avatar2D[m].resourceName = itemcode.ToString();
    }

    /// <summary>
    /// Opening the experience details closes the coin details first, so at most one container is
    /// shown at a time. A second click closes the open one.
    /// </summary>
    void OnAddExpClick() {
        if (!htmlContainerExp.gameObject.activeInHierarchy) {
            htmlContainerGCoin.gameObject.SetActive(false);
            htmlContainerExp.gameObject.SetActive(true);
        } else {
            htmlContainerExp.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The mirror of OnAddExpClick, for the coin details container.
    /// </summary>
    void OnAddGCionClick() {
        if (!htmlContainerGCoin.gameObject.activeInHierarchy) {
            htmlContainerGCoin.gameObject.SetActive(true);
            htmlContainerExp.gameObject.SetActive(false);
        } else {
            htmlContainerGCoin.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each handler looks up the record at a fixed dictionary index. The indexer throws
    /// KeyNotFoundException if fewer records were stored than that index.
    /// </summary>
    void GuanZhu0() {
        AddFriend(_DiAchievement[0].strNick);
    }

    void GuanZhu1() {
        AddFriend(_DiAchievement[1].strNick);
    }

    void GuanZhu2() {
        AddFriend(_DiAchievement[2].strNick);
    }

    void GuanZhu3() {
        AddFriend(_DiAchievement[3].strNick);
    }

    /// <summary>
    /// When GetByState(8) returns 0, first sends message 700/98 with the argument 8. It then sends
    /// 700/23 with the nickname, in that order and in every case.
    /// </summary>
    void AddFriend(string strNick) {
        if (ModelLocator.getInstance.GetByState(8) == 0) {
            ClientSocket.instance.SendMessage(700, 98, new object[] {
                                                  8
                                              });
        }
        ClientSocket.instance.SendMessage(700, 23, new object[] {
                                              strNick
                                          });
    }
}
