/*
 * Keeps an extended directory of other players: a nickname-keyed PlayerInformation table plus
 * per-category nickname lists. Categories include friends, nearby players, the full user list,
 * friend applicants, family members and recommendations. Req methods clear a category or the whole
 * table and send a request through ClientSocket. Ack methods read records from a Message in a
 * fixed layout, upsert players through the private AddPlayerInformation overloads and refill the
 * list, several of them then sorting by VIP, online state or sex. Several handlers send a (5000,
 * 34) message per userid, and MSG_OTHER_GET_HEAD_ACK writes strHeadTime, whose setter starts icon
 * loading.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerInformationManagerNew : Singleton<PlayerInformationManagerNew>, ICollectionSingleton
{
    public enum PlayerType : byte { Friend, Near, All, Room, Recently, FriendAdd, Family, Recommend, Close }
    public enum State : byte { Offline, Online }
    /// <summary>
    /// Selects the category that PlayerCount counts. XG_FRIEND_APPLY_LIST_ACK also stores
    /// applicants only while this is FriendAdd.
    /// </summary>
    public PlayerType playerType = PlayerType.All;
    //当前协议
    [HideInInspector]
    public int majorProtocol = 700;
    /// <summary>
    /// Set to the record count of the last successful friend-application ack. This happens even
    /// when the records were skipped because playerType was not FriendAdd.
    /// </summary>
    public int m_nApplyCount;
    /// <summary>
    /// Reset to 0 by OnXGRecommendList and raised by one in each OnXGRecommendListAck. It counts
    /// the recommendation acks received since the last request.
    /// </summary>
    public int m_nRecommendIndex;
    public int PlayerCount
    {
        get
        {
            // A category without a list counts as 0. All counts every nickname in the table.
            return this[(byte)playerType] == null ? 0 : this[(byte)playerType].Count;
        }
    }
    private GameObject _parent;
    public GameObject parent { get { return _parent; } set { _parent = value; } }

    //玩家信息表：由玩家昵称映射玩家信息玩家列表
    public Dictionary<string, PlayerInformation> _playerInformations = new Dictionary<string, PlayerInformation>();
    //玩家类型表：由玩家类型映射相应的玩家昵称列表
    private Dictionary<byte, List<string>> _typeInformations = new Dictionary<byte, List<string>>();
    public PlayerInformationManagerNew() { }
    // 由昵称取出玩家信息
    public PlayerInformation this[string nickname]
    {
        // An unknown nickname yields null, so callers must check the result.
        get { return _playerInformations.ContainsKey(nickname) ? _playerInformations[nickname] : null; }
    }

    //由玩家类型取出玩家信息
    public List<string> this[byte type]
    {
        get
        {
            if (type == (byte)PlayerType.All)
            {
                return new List<string>(_playerInformations.Keys);
            }
            // Returns the live stored list, so changes made by callers change the manager. A
            // category never created returns null.
            return _typeInformations.ContainsKey(type) ? _typeInformations[type] : null;
        }
    }

    //由玩家类型取出玩家信息
    public List<string> this[PlayerType playerType]
    {
        get { return this[(byte)playerType]; }
    }

    public List<string> closePlayers
    {
        // Falls back to a fresh, unstored empty list instead of null.
        get { return _typeInformations.ContainsKey((byte)PlayerType.Close) ? _typeInformations[(byte)PlayerType.Close] : new List<string>(); }
    }

    /// <summary>
    ///  添加玩家信息
    /// </summary>
    /// <param name="playerType">玩家类型</param>
    /// <param name="nickname">玩家昵称</param>
    public void AddPlayerInformation(PlayerType playerType, string nickname)
    {
        // A duplicate name is ignored and keeps its place.
        if (_typeInformations.ContainsKey((byte)playerType) && _typeInformations[(byte)playerType].Contains(nickname))
        {
            return;
        }
        if (!_typeInformations.ContainsKey((byte)playerType))
        {
            _typeInformations[(byte)playerType] = new List<string>();
        }

        // Recently keeps at most 25 names and Close at most 6, dropping the oldest at index 0
        // first. Example: a 25-name Recently list loses its first name when a 26th arrives.
        if (playerType == PlayerType.Recently && _typeInformations[(byte)playerType].Count == 25 ||
            playerType == PlayerType.Close && _typeInformations[(byte)playerType].Count == 6)
        {
            _typeInformations[(byte)playerType].RemoveAt(0);
        }

        _typeInformations[(byte)playerType].Add(nickname);
    }

    // 添加玩家信息
    private void AddPlayerInformationRecommend(string nickname, byte sex, int byVIP, int byVIPNew, float latitude, float longitude, State state = State.Online, int userindex = 0, string strHeadTime = null)
    {
        // VIP values above 4 are stored as 0, so 7 becomes 0. Here byVIP is an int and is narrowed
        // to byte only after this check.
        if(byVIP > 4)
        {
            byVIP = 0;
        }
        if (!_playerInformations.ContainsKey(nickname))
        {
            _playerInformations[nickname] = new PlayerInformation();
        }

        _playerInformations[nickname].nickname = nickname;
        _playerInformations[nickname].sex = sex;
        // Level is forced to 0. PlayerInformation.LV therefore shows a distance in km rather than
        // "LV." for recommended players.
        _playerInformations[nickname].level = 0;
        _playerInformations[nickname].state = state;
        _playerInformations[nickname].byVIP = (byte)byVIP;
        _playerInformations[nickname].byVIPNew = (byte)byVIPNew;
        // userindex must be written before strHeadTime, because the strHeadTime setter passes the
        // current userindex to iconSpriteInit.onlyDown.
        _playerInformations[nickname].userindex = userindex;
        _playerInformations[nickname].latitude = latitude;
        _playerInformations[nickname].longitude = longitude;
        // Distance from the local player is computed once here from the given coordinates. LV
        // shows an error text when it equals -1.
        _playerInformations[nickname].distance = (float)GPSManager.getInstance.GetDistanceWithMine(latitude,longitude);
        if (!string.IsNullOrEmpty(strHeadTime))
        {
            _playerInformations[nickname].strHeadTime = strHeadTime;   // its setter fetches the icon
        }
    }

    // 添加玩家信息
    private void AddPlayerInformation(string nickname, byte sex, ushort level, byte byVIP, byte byVIPNew, State state = State.Online, int userindex = 0, string strHeadTime = null)
    {
        // The same clamp applies: VIP values above 4 become 0.
        if(byVIP > 4)
        {
            byVIP = 0;
        }
        // 添加到玩家信息表中
        if (!_playerInformations.ContainsKey(nickname))
        {
            _playerInformations[nickname] = new PlayerInformation();
        }
        
        _playerInformations[nickname].nickname = nickname;
        _playerInformations[nickname].sex = sex;
        _playerInformations[nickname].level = level;
        _playerInformations[nickname].state = state;
        _playerInformations[nickname].byVIP = byVIP;
        _playerInformations[nickname].byVIPNew = byVIPNew;
        _playerInformations[nickname].userindex = userindex;
        // A null or empty head time leaves any earlier value in place, and no icon download is
        // started.
        if (!string.IsNullOrEmpty(strHeadTime))
        {
            _playerInformations[nickname].strHeadTime = strHeadTime;   // its setter fetches the icon
        }
    }

    /// <summary>
    /// 清空玩家信息
    /// </summary>
    public void Clear(PlayerType playerType)
    {
        // 清空类型表对应的玩家昵称信息
        if (_typeInformations.ContainsKey((byte)playerType))
        {
            _typeInformations[(byte)playerType].Clear();
        }
    }

    // 获取玩家信息
    public void OnXGFriendAddReq()
    {
        // The FriendAdd list is emptied first, so stale applicants disappear even if the ack never
        // arrives.
        Clear(PlayerType.FriendAdd);
        Singleton<ClientSocket>.instance.SendMessage(5000, 22);
    }

    // 获取玩家信息
    public void OnXGUserListReq()
    {
        // The table is cleared before the request. Category lists are pruned only when the last
        // OnXGUserListAck arrives.
        _playerInformations.Clear();
        Singleton<ClientSocket>.instance.SendMessage(700, 12);
    }

    // 获取家族信息
    public void OnXGFamilyMemberListReq()
    {
        Clear(PlayerType.Family);
        // The request carries FamilyManager's myFamily value.
        Singleton<ClientSocket>.instance.SendMessage(5500, 12, Singleton<FamilyManager>.instance.myFamily);
    }

    // 获取好友信息
    public void OnXGFriendListReq()
    {
        Clear(PlayerType.Friend);
        Singleton<ClientSocket>.instance.SendMessage(700, 21);
    }

    // 获取附近信息
    public void OnXGSearchAroundReq()
    {
        Clear(PlayerType.Near);
        Singleton<ClientSocket>.instance.SendMessage(700, 88);
    }

    // 获取推荐好友信息
    public void OnXGRecommendList()
    {
        // Only the counter is reset. The Recommend list keeps growing across acks until
        // ClearRecommendList empties it.
        m_nRecommendIndex = 0;
        Singleton<ClientSocket>.instance.SendMessage(5000, 44);

    }
    public void ClearRecommendList()
    {
        Clear(PlayerType.Recommend);
    }
    public void clearFriendAdd()
    {
        // Resets panelActivity on every known player without changing any category list.
        foreach (string nickname in _playerInformations.Keys)
        {
            _playerInformations[nickname].panelActivity = false;
        }
    }
    public void XG_FRIEND_APPLY_LIST_ACK(Message message)
    {
        message.Clear();
        // 读取数据
        int result = 0;
        int recordCount = 0;
        int userid = 0;
        string nickname = string.Empty;
        byte sex = 0;
        int level = 0;
        byte byVIP = 0;
        byte byVIPNew = 0;
        string strHeadTime = string.Empty;
        message.Pop(ref result);
        // On a nonzero result the method returns before touching the FriendAdd list or
        // m_nApplyCount.
        if (result != 0)
        {
            return;
        }
        // The list is reset here, before the records are read, so a successful ack always replaces
        // it.
        if (_typeInformations.ContainsKey((byte)PlayerType.FriendAdd))
        {
            _typeInformations[(byte)PlayerType.FriendAdd].Clear();
        }
        else
        {
            // 添加到类型对应的玩家昵称信息
            _typeInformations[(byte)PlayerType.FriendAdd] = new List<string>();
        }
        message.Pop(ref recordCount);
        for (int i = 0; i < recordCount; i++)
        {
            // 读取数据
            message.Pop(ref userid).Pop(ref nickname).Pop(ref sex).Pop(ref level).Pop(ref byVIP).Pop(ref byVIPNew).Pop(ref strHeadTime);
            // Records are always popped to keep the read position. They are stored only while
            // playerType is FriendAdd, and the raw level is converted through
            // ModelLocator.GetLevel before being narrowed to ushort.
            if (playerType == PlayerType.FriendAdd)
            {
                // 添加到玩家信息表中
                AddPlayerInformation(nickname, sex, (ushort)ModelLocator.getInstance.GetLevel(level), byVIP, byVIPNew, State.Online, userid, strHeadTime);

                _typeInformations[(byte)PlayerType.FriendAdd].Add(nickname);
                // One (5000, 34) message is sent per stored applicant, carrying that applicant's
                // userid.
                Singleton<ClientSocket>.instance.SendMessage(5000, 34, userid);
            }
        }
        m_nApplyCount = recordCount;
    }
    // 获取玩家信息
    public bool OnXGUserListAck(Message message)
    {
        message.Clear();

        // 读取数据
        int recordCount = 0;
        byte endFlag = 0;
        message.Pop(ref recordCount).Pop(ref endFlag);
        for (int i = 0; i != recordCount; ++i)
        {
            string nickname = string.Empty;
            byte sex = 0;
            ushort level = 0;
            byte byVIP = 0;
            byte byVIPNew = 0;
            int userindex = 0;
            string strHeadTime = string.Empty;
            message.Pop(ref nickname).Pop(ref level).Pop(ref sex).Pop(ref byVIP).Pop(ref byVIPNew).Pop(ref userindex).Pop(ref strHeadTime); ;
            // The local user's own nickname is skipped, so it never enters the table from this
            // list.
            if (nickname != UserMgr.getInstance.UserName)
            {
                // 添加到玩家信息表中
                AddPlayerInformation(nickname, sex, level, byVIP, byVIPNew, State.Online, userindex, strHeadTime);
            }
        }

        // 如果是最后一条消息，则去掉对应已不存在的玩家昵称信息
        if (endFlag == 0)
        {
            // Runs only on the final message. Category names missing from the refreshed table are
            // removed, walking backwards so that RemoveAt does not shift indexes still to be
            // visited.
            foreach (List<string> nicknames in _typeInformations.Values)
            {
                // 倒序遍历
                for (int index = nicknames.Count - 1; index != -1; --index)
                {
                    // 如果存在，则不作任何处理
                    if (_playerInformations.ContainsKey(nicknames[index]))
                    {
                        continue;
                    }
                    // 否则则去掉对应昵称
                    nicknames.RemoveAt(index);
                }
            }

            // Entries are copied out, sorted by byVIP from high to low, and reinserted in that
            // order. The values are the same PlayerInformation objects, so references held
            // elsewhere stay valid.
            List<KeyValuePair<string, PlayerInformation>> nicknames2 = new List<KeyValuePair<string, PlayerInformation>>(_playerInformations);

            nicknames2.Sort(delegate(KeyValuePair<string, PlayerInformation> s1, KeyValuePair<string, PlayerInformation> s2)
            { return s2.Value.byVIP.CompareTo(s1.Value.byVIP); });

            _playerInformations.Clear();
            foreach (KeyValuePair<string, PlayerInformation> kvp in nicknames2)
            {
                _playerInformations.Add(kvp.Key, kvp.Value);
            }
        }

        // True once the final message has been handled.
        return endFlag == 0;
    }

    // 获取好友信息
    public int OnXGFriendListAck(Message message)
    {
        message.Clear();

        int result = 0;
        // On a nonzero result no records are read, but the existing Friend list is still re-sorted
        // below.
        message.Pop(ref result);

        if (result == 0)
        {
            // 读取数据
            int recordCount = 0;
            message.Pop(ref recordCount);

            AddPlayerInformationFriend(message, (byte)PlayerType.Friend, recordCount);
        }
        _typeInformations[(byte)PlayerType.Friend].Sort((s1, s2) =>
        {
            // Descending score: byVIP, plus 100 if online, plus 1000 if sex is 2. Example: an
            // online VIP 3 friend with sex 0 scores 103, and an offline VIP 4 friend with sex 2
            // scores 1004, so the second one is listed first.
            int i = _playerInformations[s2].byVIP + (_playerInformations[s2].state == State.Online ? 100 : 0) + (_playerInformations[s2].sex == 2?1000: 0);
            return i.CompareTo(_playerInformations[s1].byVIP + (_playerInformations[s1].state == State.Online ? 100 : 0) + (_playerInformations[s1].sex == 2 ? 1000 : 0));
        });
        return result;
    }

    // 获取附近信息
    public void OnXGSearchAroundAck(Message message)
    {
        message.Clear();

        // 读取数据
        int recordCount = 0;
        // In this layout the count is an int.
        message.Pop(ref recordCount);

        AddPlayerInformations(message, (byte)PlayerType.Near, recordCount);
        // Nearby players are ordered by byVIP from high to low. List.Sort is unstable, so players
        // with equal VIP may swap places.
        _typeInformations[(byte)PlayerType.Near].Sort((s1, s2) =>{ return _playerInformations[s2].byVIP.CompareTo(_playerInformations[s1].byVIP); });
    }

    public void OnXGRecommendListAck(Message message)
    {
        message.Clear();

        int recordCount = 0;
        message.Pop(ref recordCount);
        AddPlayerInformations(message, (byte)PlayerType.Recommend, recordCount);
        // Counts acks since the last OnXGRecommendList.
        m_nRecommendIndex++;
    }
    public void AddPlayerInformations(Message message, byte type, int count)
    {
        // 添加到类型对应的玩家昵称信息
        if (_typeInformations.ContainsKey(type))
        {
            // Recommend lists are not cleared, so recommendations accumulate across acks. Every
            // other category is replaced.
            if (type != (byte)PlayerType.Recommend)
                _typeInformations[type].Clear();
        }
        else
        {
            _typeInformations[type] = new List<string>();
        }
        
        for (int index = 0; index != count; ++index)
        {
            // 读取数据
            string nickname = string.Empty;
            byte sex = 0;
            ushort level = 0;
            int distance = 0;
            int byIron = 0;
            byte byVIP = 0;
            byte byVIPNew = 0;
            int userindex = -1;
            float latitude = 0;
            float longitude = 0;
            string userHeadTime = string.Empty;
            int recommendVIP = 0;
            int recommendVIPNew = 0;
            // Recommend records use their own layout: userindex, head time, name, sex, latitude,
            // longitude, then two int VIP values. Every other category uses the nearby layout,
            // whose distance and byIron are read but not stored.
            if (type == (byte)PlayerType.Recommend)
            {
                message.Pop(ref userindex).Pop(ref userHeadTime).Pop(ref nickname).Pop(ref sex).Pop(ref latitude).Pop(ref longitude).Pop(ref recommendVIP).Pop(ref recommendVIPNew);
                // 添加到玩家信息表中
                AddPlayerInformationRecommend(nickname, sex, recommendVIP, recommendVIPNew, latitude, longitude, State.Online, userindex, userHeadTime);
            }
            else
            {
                message.Pop(ref nickname).Pop(ref sex).Pop(ref level).Pop(ref distance).Pop(ref byIron).Pop(ref byVIP).Pop(ref byVIPNew).Pop(ref userindex).Pop(ref userHeadTime);
                // 添加到玩家信息表中
                AddPlayerInformation(nickname, sex, level, byVIP, byVIPNew, State.Online, userindex, userHeadTime);
            }
            if (type == (byte)PlayerType.Recommend)
            {
                // A repeated recommendation updates the player data above but is not appended a
                // second time.
                if (_typeInformations[type].Contains(nickname)) continue;
            }
            _typeInformations[type].Add(nickname);
        }
    }

    public void AddPlayerInformationFriend(Message message, byte type, int count)
    {
        // 添加到类型对应的玩家昵称信息
        if (_typeInformations.ContainsKey(type))
        {
            _typeInformations[type].Clear();
        }
        else
        {
            _typeInformations[type] = new List<string>();
        }
        
        for (int index = 0; index != count; ++index)
        {
            // 读取数据
            int userid = 0;
            string nickname = string.Empty;
            byte sex = 0;
            ushort level = 0;
            byte status = (byte)State.Online;
            byte byVIP = 0;
            byte byVIPNew = 0;
            
            // Status is cast straight to State, so 0 is Offline and 1 is Online.
            message.Pop(ref userid).Pop(ref nickname).Pop(ref sex).Pop(ref level).Pop(ref status).Pop(ref byVIP).Pop(ref byVIPNew);

            // 添加到玩家信息表中
            AddPlayerInformation(nickname, sex, level, byVIP, byVIPNew, (State)status, userid);
            // Sends a (5000, 34) message with each friend's userid. No head time is passed to
            // AddPlayerInformation here, so a known friend keeps their strHeadTime until
            // MSG_OTHER_GET_HEAD_ACK updates it.
            Singleton<ClientSocket>.instance.SendMessage(5000, 34, userid);
            _typeInformations[type].Add(nickname);
        }
    }

    /// <summary>
    /// The first member record carries a leading groupid and a trailing giftCnt. giftCnt more
    /// records then follow in a shorter layout without those two fields. Every member is stored
    /// with VIP 0 and Online state, and the Family list keeps the order in which members were read.
    /// </summary>
    public void FAMILY_GET_MEMBER_LIST_ACK(Message msg)
    {
        int groupid = 0;
        byte power = 0;
        byte applyflg = 0;
        byte sex = 0;
        int userid = 0;
        string nickname = string.Empty;
        int level = 0;
        byte byVIP = 0;
        int capital = 0;
        int arpu = 0;
        byte onlineFlag = 0;
        int giftCnt = 0;
        int offlineHours = 0;
        if (_typeInformations.ContainsKey((byte)PlayerType.Family))
        {
            _typeInformations[(byte)PlayerType.Family].Clear();
        }
        else
        {
            _typeInformations[(byte)PlayerType.Family] = new List<string>();
        }
        msg.Pop(ref groupid).Pop(ref byVIP).Pop(ref applyflg).Pop(ref sex).Pop(ref userid).Pop(ref nickname).Pop(ref level).Pop(ref power).
            Pop(ref capital).Pop(ref arpu).Pop(ref onlineFlag).Pop(ref offlineHours).Pop(ref giftCnt);
        FamilyMemberManager.MemberInformation mb = new FamilyMemberManager.MemberInformation();
        mb.nickname = nickname;
        mb.gender = sex;
        mb.power = power;
        // The raw level is converted through ModelLocator.GetLevel and narrowed to byte before
        // being stored as the player's level.
        mb.level = (byte)ModelLocator.getInstance.GetLevel(level);
        mb.arpu = capital;
        mb.arpuYTD = arpu;
        mb.offlineHours = offlineHours;
        AddPlayerInformation(nickname, sex, (ushort)mb.level, (byte)0, (byte)0, State.Online);
        _typeInformations[(byte)PlayerType.Family].Add(nickname);
        for (int i = 0; i < giftCnt; i++)
        {
            msg.Pop(ref applyflg).Pop(ref byVIP).Pop(ref sex).Pop(ref userid).Pop(ref nickname).Pop(ref level).Pop(ref power).Pop(ref capital).Pop(ref arpu).Pop(ref onlineFlag).Pop(ref offlineHours);
            mb = new FamilyMemberManager.MemberInformation();
            mb.nickname = nickname;
            mb.gender = sex;
            mb.userindex = userid;
            mb.power = power;
            mb.level =(byte)ModelLocator.getInstance.GetLevel(level);
            mb.arpu = capital;
            mb.arpuYTD = arpu;
            mb.offlineHours = offlineHours;
            // The follow-up records each trigger a (5000, 34) message with the member's userid.
            Singleton<ClientSocket>.instance.SendMessage(5000, 34, userid);
            AddPlayerInformation(nickname, sex, (ushort)mb.level, (byte)0, (byte)0, State.Online);
            _typeInformations[(byte)PlayerType.Family].Add(nickname);
        }
    }
    public void MSG_OTHER_GET_HEAD_ACK(Message msg)
    {
        msg.Clear();
        int result = 0;
        int userindex = 0;
        string nickName = string.Empty;
        string strHeadTime = string.Empty;
        msg.Pop(ref result);
        // Result 0 carries data. 1 and any other value are only logged.
        if (result == 0)
        {
            msg.Pop(ref userindex).Pop(ref nickName).Pop(ref strHeadTime);
            // Head data for a nickname not in the table is dropped.
            if (_playerInformations.ContainsKey(nickName))
            {
                // userindex is set first so that the strHeadTime setter downloads the icon for the
                // new index.
                _playerInformations[nickName].userindex = userindex;
                _playerInformations[nickName].strHeadTime = strHeadTime;
            }
        }
        else if (result == 1)
        {
            Singleton<LogManager>.instance.DebugLog("玩家不存在:" + result);
        }
        else
        {
            Singleton<LogManager>.instance.DebugLog("数据库错误:" + result);
        }
    }
    //玩家信息
    public class PlayerInformation
    {
        public string nickname = string.Empty;
        public byte sex;
        public byte byVIP;
        public byte byVIPNew;
        public ushort level;
        public State state = State.Online;
        /// <summary>
        /// Backing field for strHeadTime. Writing it directly skips the icon download that the
        /// property setter performs.
        /// </summary>
        public string m_strHeadTime = string.Empty;
        public bool panelActivity;
        public int userindex;
        public float latitude;
        public float longitude;
        public float distance;
        /// <summary>
        /// State keeps its Online default, and no head time is set, so no icon is requested.
        /// </summary>
        public PlayerInformation(string _nickname, byte _sex, byte _byVIP, ushort _level, int userindex = 0)
        {
            nickname = _nickname;
            sex = _sex;
            byVIP = _byVIP;
            level = _level;
            this.userindex = userindex;
        }

        public PlayerInformation()
        {

        }
        public string strHeadTime
        {
            get { return m_strHeadTime; }
            set {
                // Null or empty values are ignored, so a head time can never be cleared through
                // this setter.
                if (!string.IsNullOrEmpty(value))
                {
                    m_strHeadTime = value;
                    iconSpriteInit.onlyDown(m_strHeadTime, userindex);
                } }
        }
        public Gender gender
        {
            get { return (Gender)sex; }
        }
        public string nicknameColor
        {
            // Returns the nickname unchanged.
            get { return  nickname; }
        }
        public string SexSprite
        {
            get {
                // 0 maps to "feman", 1 to "man", and any other value to "love".
                if (sex == 0)
                {
                    return "feman";
                }
                else if (sex == 1)
                {
                    return "man";
                }
                else
                {
                    return "love";
                }
            }
        }
        /// <summary>
        /// Picks a localized string by sex: 0, 1, and anything else.
        /// </summary>
        public string SexName
        {
            get
            {
                if (sex == 0)
                {
                    return UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_SEX_NAME1];
                }
                else if (sex == 1)
                {
                    return UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_SEX_NAME2];
                }
                else
                {
                    return UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_SEX_NAME3];
                }
            }
        }
        public string SexSpriteInfo
        {
            get
            {
                // 0 maps to "femanInfo", 1 to "manInfo", and any other value to "love".
                if (sex == 0)
                {
                    return "femanInfo";
                }
                else if (sex == 1)
                {
                    return "manInfo";
                }
                else
                {
                    return "love";
                }
            }
        }
        public string SexNameInfo
        {
            get
            {
                if (sex == 0)
                {
                    return UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_SEX1];
                }
                else if (sex == 1)
                {
                    return UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_SEX2];
                }
                else
                {
                    return UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_SEX3];
                }
            }
        }
        public string LV
        {
            get
            {
                // A nonzero distance is shown in km. For example, 2.36 shows "2.4km" and -3.21
                // shows "3.2km" through Abs, while -1 shows the localized error text.
                if (distance != 0)
                {
                    if (distance == -1)
                    {
                        return UserMgr.getInstance.languageReader[LanguageKey.SOCIAL_INFO_DISTANCE_ERROR1];
                    }else if (Mathf.Abs(distance) < 0.1)
                    {
                        // The getter writes 0.1 back into distance. Any magnitude below 0.1, such
                        // as 0.04, shows "0.1km", and later reads take the final branch.
                        distance = 0.1f;
                        return distance + "km";
                    }else
                    {
                        return Mathf.Abs(distance).ToString("f1") + "km";
                    }
                }
                else
                {
                    // With a distance of 0, a level of 0 shows "0km", and level 5 shows "LV.5".
                    if (level == 0)
                    {
                        return distance + "km";
                    }
                    else
                    {
                        return "LV." + level;
                    }
                }
            }
        }
        public string VIPLevel
        {
            // byVIP 3 gives "vip3".
            get { return "vip" + byVIP; }
        }
        public string VIPLevelNew
        {
            // byVIPNew 2 gives "vipnew2".
            get { return "vipnew" + byVIPNew; }
        }
        public string ListBack
        {
            get
            {
                if (state == State.Online)
                {
                    // byVIP indexes VIPManager.isListBack directly. Offline players get the same
                    // choice with a "gray" suffix.
                    return Singleton<VIPManager>.instance.isListBack[byVIP] ? "vip1" : "vip0";
                }
                else
                {
                    return Singleton<VIPManager>.instance.isListBack[byVIP] ? "vip1gray" : "vip0gray";
                }
            }
        }
    }
}
