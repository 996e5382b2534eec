/*
 * Holds the rows of one leaderboard at a time, keyed by zero-based rank, plus the kind of board
 * now shown. Each AddChannelInfo call creates the row for a rank the first time it sees that rank,
 * then overwrites only the fields of its own board. Clear should therefore run before another
 * board is loaded, or earlier values stay on reused rows. The nested row class formats its value
 * and sprite names through the shared instance's talentKind, which must match the loaded data
 * before rows are displayed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// As a Singleton, this one instance is shared by every board view and by the row properties that
/// read talentKind.
/// </summary>
public class TalentManager : Singleton<TalentManager>, ICollectionSingleton
{
    //天榜信息集合，用于排序，只拿50个左右个数据
    private Dictionary<int, TalentInformation> _talentInformations = null;
    //当前的天榜种类是哪一个
    public TalentKind talentKind = TalentKind.Talent_Consumption;
    //天榜类型的文字
    public List<string> strTalentName;
    /// <summary>
    /// Six empty entries are added up front so callers can set strTalentName by position with the
    /// indexer instead of Add.
    /// </summary>
    public TalentManager()
    {
        strTalentName = new List<string>();
        strTalentName.Add(string.Empty);
        strTalentName.Add(string.Empty);
        strTalentName.Add(string.Empty);
        strTalentName.Add(string.Empty);
        strTalentName.Add(string.Empty);
        strTalentName.Add(string.Empty);
        _talentInformations = new Dictionary<int, TalentInformation>();
    }
    //搜索集合中第index项的值
    public TalentInformation this[int index]
    {
        // Returns null for a rank that was never added, or for any rank after Clear.
        get { return _talentInformations.ContainsKey(index) ? _talentInformations[index] : null; }
    }
    //添加一个花费天梯排行对象,nIndex（表示名次），nickname（表示昵称），byVIP，byVIPNew，nCoin（排除的数值）
    public void AddChannelInfoCoin(int nIndex, string nickname, byte byVIP, byte byVIPNew, int nCoin)
    {
        // A repeated rank reuses the existing row rather than replacing it, so fields not passed
        // here keep their earlier values.
        if (!_talentInformations.ContainsKey(nIndex))
        {
            _talentInformations[nIndex] = new TalentInformation();
        }
        //搜索第nIndex项对象，设置对象的nIndex，nickname，byVIP，byVIPNew，nCoin
        _talentInformations[nIndex].nIndex = nIndex;
        _talentInformations[nIndex].nickname = nickname;
        _talentInformations[nIndex].byVIP = byVIP;
        _talentInformations[nIndex].byVIPNew = byVIPNew;
        _talentInformations[nIndex].nCoin = nCoin;
    }
    //添加一个等级天梯排行对象,nIndex（表示名次），nickname（表示昵称），byVIP，byVIPNew，nCoin（排除的数值）
    public void AddChannelInfoExp(int nIndex, string nickname, byte byVIP, byte byVIPNew, int nExp)
    {
        // Same pattern as the coin row, but this fills nExp, which the level board displays.
        if (!_talentInformations.ContainsKey(nIndex))
        {
            _talentInformations[nIndex] = new TalentInformation();
        }
        //搜索第nIndex项对象，设置对象的nIndex，nickname，byVIP，byVIPNew，nCoin
        _talentInformations[nIndex].nIndex = nIndex;
        _talentInformations[nIndex].nickname = nickname;
        _talentInformations[nIndex].byVIP = byVIP;
        _talentInformations[nIndex].byVIPNew = byVIPNew;
        _talentInformations[nIndex].nExp = nExp;
    }
    //添加一个情侣天梯排行对象,nIndex（表示名次），nickname（表示昵称），byVIP，byVIPNew，nCoin（排除的数值）
    public void AddChannelInfoCouple(int nIndex, string nickname, byte byVIP, byte byVIPNew, int nCouple, string nicknameCouple)
    {
        // Besides the fate value, couple rows store the partner's nickname; the value shown is
        // nCouple.
        if (!_talentInformations.ContainsKey(nIndex))
        {
            _talentInformations[nIndex] = new TalentInformation();
        }
        //搜索第nIndex项对象，设置对象的nIndex，nickname，byVIP，byVIPNew，nCoin
        _talentInformations[nIndex].nIndex = nIndex;
        _talentInformations[nIndex].nickname = nickname;
        _talentInformations[nIndex].byVIP = byVIP;
        _talentInformations[nIndex].byVIPNew = byVIPNew;
        _talentInformations[nIndex].nCouple = nCouple;
        _talentInformations[nIndex].nicknameCouple = nicknameCouple;
    }
    //添加一个魅力天梯排行对象,nIndex（表示名次），nickname（表示昵称），byVIP，byVIPNew，nCoin（排除的数值）
    public void AddChannelInfoCharm(int nIndex, string nickname, byte byVIP, byte byVIPNew, int nCharm)
    {
        // Charm rows fill nCharm, which is shown when talentKind is Talent_Charm.
        if (!_talentInformations.ContainsKey(nIndex))
        {
            _talentInformations[nIndex] = new TalentInformation();
        }
        //搜索第nIndex项对象，设置对象的nIndex，nickname，byVIP，byVIPNew，nCoin
        _talentInformations[nIndex].nIndex = nIndex;
        _talentInformations[nIndex].nickname = nickname;
        _talentInformations[nIndex].byVIP = byVIP;
        _talentInformations[nIndex].byVIPNew = byVIPNew;
        _talentInformations[nIndex].nCharm = nCharm;
    }
    //添加一个家族排行信息对象
    public void AddChannelInfoFamily(int nIndex, string nickname, byte bFamilyMedal, string strFamilyName, int nAddFamilyExp, int nFamilyExp)
    {
        if (!_talentInformations.ContainsKey(nIndex))
        {
            _talentInformations[nIndex] = new TalentInformation();
        }
        // Family rows set no VIP bytes, so strVIP on such a row shows whatever an earlier board
        // left, or vip0 for a fresh row.
        _talentInformations[nIndex].nIndex = nIndex;
        _talentInformations[nIndex].nickname = nickname;
        _talentInformations[nIndex].bFamilyMedal = bFamilyMedal;
        _talentInformations[nIndex].strFamilyName = strFamilyName;
        _talentInformations[nIndex].nFamilyExp = nFamilyExp;
        _talentInformations[nIndex].nAddFamilyExp = nAddFamilyExp;
    }
    /// <summary>
    //擦除天榜集合对象
    /// </summary>
    public void Clear()
    {
        // Only the rows are removed; talentKind and strTalentName stay as they were.
        _talentInformations.Clear();
    }
    /// <summary>
    /// 查看集合中的对象数量
    /// </summary>
    public int count
    {
        get { return _talentInformations.Count; }
    }
    /// <summary>
    /// 天榜信息类
    /// </summary>
    public class TalentInformation
    {
        //昵称
        public string nickname = string.Empty;
        //VIP
        public byte byVIP = 0;
        //新的VIP等级
        public byte byVIPNew = 0;
        //消费coin数
        public int nCoin = 0;
        //Exp数值
        public int nExp = 0;
        //缘分数
        public int nCouple = 0;
        //情侣昵称
        public string nicknameCouple = string.Empty;
        //魅力数
        public int nCharm = 0;
        //名次
        public int nIndex = 0;
        //该对象是否被选中
        public bool isSelect = false;
        //家族勋章
        public byte bFamilyMedal = 0;
        //增加家族经验数
        public int nAddFamilyExp = 0;
        //家族名称
        public string strFamilyName = string.Empty;
        //家族经验数
        public int nFamilyExp = 0;
        /// <summary>
        /// 获得勋章的Sprite名称
        /// </summary>
        public string strMedalICON
        {
            get
            {
                // The name is the medal byte padded to two digits, followed by the last digit of
                // the family level minus one. For example, medal 3 at level 12 gives "03" + 1 =
                // "031", and a level ending in 0 gives "039". The level comes from
                // FamilyManager.GetLevel applied to nFamilyExp.
                string strMedalICON = bFamilyMedal.ToString().PadLeft(2, '0') + ((Singleton<FamilyManager>.instance.GetLevel(nFamilyExp) - 1) % 10);
                return strMedalICON;
            }
        }
        /// <summary>
        /// 获得处理后的家族名称表现
        /// </summary>
        public string strFamilyNameDeal
        {
            get
            {
                return strFamilyName;
            }
        }
        //展示的数值
        public string strTalentInfoValue
        {
            get
            {
                // The kind comes from the singleton, not from the row, so all rows switch
                // together; the family board shows the exp just added, not the total.
                switch (Singleton<TalentManager>.instance.talentKind)
                {
                    case TalentManager.TalentKind.Talent_Consumption:
                        {
                            return nCoin.ToString();
                        }
                    case TalentManager.TalentKind.Talent_Level:
                        {
                            return nExp.ToString();
                        }
                    case TalentManager.TalentKind.Talent_Charm:
                        {
                            return nCharm.ToString();
                        }
                    case TalentManager.TalentKind.Talent_Family:
                        {
                            return nAddFamilyExp.ToString();
                        }
                    case TalentManager.TalentKind.Talent_Couple:
                        {
                            return nCouple.ToString();
                        }
                    // Any other kind value, such as an integer cast outside the enum, falls
                    // through to an empty string.
                    default:
                        break;
                }
                // Reached only through the default branch, since every named kind returns inside
                // the switch.
                return string.Empty;
            }
        }
        //代表数值的Sprite名称
        public string strTalentInfoSprite
        {
            get
            {
                switch (Singleton<TalentManager>.instance.talentKind)
                {
                    case TalentManager.TalentKind.Talent_Consumption:
                        {
                            // Sprite names come from the language table, so each locale can supply
                            // its own art.
                            return UserMgr.getInstance.languageReader[LanguageKey.TALENT_MANAGER_SPRITE_1];
                        }
                    case TalentManager.TalentKind.Talent_Level:
                        {
                            return UserMgr.getInstance.languageReader[LanguageKey.TALENT_MANAGER_SPRITE_2];
                        }
                    case TalentManager.TalentKind.Talent_Charm:
                        {
                            return UserMgr.getInstance.languageReader[LanguageKey.TALENT_MANAGER_SPRITE_3];
                        }
                    case TalentManager.TalentKind.Talent_Family:
                        {
                            return UserMgr.getInstance.languageReader[LanguageKey.TALENT_MANAGER_SPRITE_4];
                        }
                    case TalentManager.TalentKind.Talent_Couple:
                        {
                            return UserMgr.getInstance.languageReader[LanguageKey.TALENT_MANAGER_SPRITE_5];
                        }
                    default:
                        break;
                }
                // Unknown kinds return the sprite name Empty rather than an empty string.
                return "Empty";
            }
        }
        //每个对象的VIP图片
        public string strVIP
        {
            get
            {
                // A byte appends as its number, so byVIP 5 gives vip5.
                return "vip" + byVIP;
            }
        }
        //每个对象的新VIP图片
        public string strVIPNew
        {
            get
            {
                return "vipnew" + byVIPNew;
            }
        }
        //每个对象的底色
        public string strBackSprite
        {
            get
            {
                // Ranks are zero-based here: nIndex 0 is first place, and 1 and 2 are second and
                // third.
                if (nIndex == 0)
                {
                    return "No1";
                }
                else if (nIndex == 1 || nIndex == 2)
                {
                    return "No2";
                }
                else
                {
                    return "NoOther";
                }
            }
        }
        //每个对象排名的背景Sprite
        public string strIndexSprite
        {
            get
            {
                // Each of the top three ranks gets its own index sprite; all other ranks share one
                // frame and show their number through strIndexLabel.
                if (nIndex == 0)
                {
                    return "第1";
                }
                else if (nIndex == 1)
                {
                    return "第2";
                }
                else if (nIndex == 2)
                {
                    return "第3";
                }
                else
                {
                    return "圆框";
                }
            }
        }
        //每个对象排序的Label
        public string strIndexLabel
        {
            get
            {
                // A number is shown only from fourth place on, since the top three use sprites:
                // nIndex 3 shows 4.
                if (nIndex >= 3)
                {
                    return (nIndex + 1).ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        //每个对象的数值背景Sprite
        public string strValueBackSprite
        {
            get
            {
                // Uses the same rank split as strBackSprite: first, then second or third, then the
                // rest.
                if (nIndex == 0)
                {
                    return "back1";
                }
                else if (nIndex == 1 || nIndex == 2)
                {
                    return "back2";
                }
                else
                {
                    return "backother";
                }
            }
        }
        //每个对象的颜色变化
        public Color colorName
        {
            get
            {
                if (nIndex == 0)
                {
                    // Colour components are 0–255 values scaled to Unity's 0–1 range, with alpha
                    // left at 1; first place gets (114, 62, 22) and all other ranks get (71, 24,
                    // 139).
                    return new Color(114f / 255f, 62f / 255f, 22f / 255f);
                }
                else
                {
                    return new Color(71f / 255f, 24f / 255f, 139f / 255f);
                }
            }
        }
    }
    /// <summary>
    /// 天榜排行分类
    /// </summary>
    public enum TalentKind
    {
        /// <summary>
        /// Talent_Consumption is member 0 and also the initial talentKind, so a fresh manager
        /// formats rows as a spending board.
        /// </summary>
        Talent_Consumption,
        Talent_Level,
        Talent_Charm,
        Talent_Family,
        Talent_Couple
    }
}
