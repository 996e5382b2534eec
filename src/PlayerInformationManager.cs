/*
 * Keeps an in-memory directory of other players. It has a table of PlayerInformation keyed by
 * nickname, and per-category nickname lists keyed by PlayerType as a byte. Each Req method clears
 * either the category or the whole table and then sends a request through ClientSocket. The
 * matching Ack method reads records from a Message in a fixed field order, upserts each player
 * through the private AddPlayerInformation, and refills the category list. Category lists hold
 * only nicknames, so details are looked up through the string indexer. The last user-list message
 * prunes every category list down to names still present in the table.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerInformationManager : Singleton<PlayerInformationManager>, ICollectionSingleton
{
    /// <summary>
    /// These values become the byte keys of _typeInformations. All gets special handling in the
    /// byte indexer, which returns every nickname in the table instead of a stored list.
    /// </summary>
    public enum PlayerType : byte { Friend, Near, All, Room, Recently, Close, None, teammate }
    public enum State : byte { Offline, Online }
    //当前协议
    [HideInInspector]
    public int majorProtocol = 700;
    //玩家信息表：由玩家昵称映射玩家信息玩家列表
    private Dictionary<string, PlayerInformation> _playerInformations = new Dictionary<string, PlayerInformation>();
    //玩家类型表：由玩家类型映射相应的玩家昵称列表
    private Dictionary<byte, List<string>> _typeInformations = new Dictionary<byte, List<string>>();
    public PlayerInformationManager() { }
    // 由昵称取出玩家信息
    public PlayerInformation this[string nickname]
    {
        // An unknown nickname yields null rather than throwing, so callers must check the result.
        get { return _playerInformations.ContainsKey(nickname) ? _playerInformations[nickname] : null; }
    }

    //由玩家类型取出玩家信息
    public List<string> this[byte type]
    {
        get
        {
            if (type == (byte)PlayerType.All)
            {
                // A new list is built on each call, so changing it has no effect on the table.
                return new List<string>(_playerInformations.Keys);
            }
            // Other types return the stored list itself, so adding to it or removing from it
            // changes the manager's state. A type whose list was never created returns null.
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
        // When no Close list exists, this returns a fresh empty list instead of null. That empty
        // list is not stored.
        get { return _typeInformations.ContainsKey((byte)PlayerType.Close) ? _typeInformations[(byte)PlayerType.Close] : new List<string>(); }
    }

    /// <summary>
    ///  添加玩家信息
    /// </summary>
    /// <param name="playerType">玩家类型</param>
    /// <param name="nickname">玩家昵称</param>
    public void AddPlayerInformation(PlayerType playerType, string nickname)
    {
        // A name already in the category is ignored and keeps its current position.
        if (_typeInformations.ContainsKey((byte)playerType) && _typeInformations[(byte)playerType].Contains(nickname))
        {
            return;
        }
        if (!_typeInformations.ContainsKey((byte)playerType))
        {
            _typeInformations[(byte)playerType] = new List<string>();
        }

        // Recently is capped at 25 names and Close at 6. When a list is full, the oldest name at
        // index 0 is dropped before appending. Example: Close holds A through F (6 names); adding
        // G removes A, leaving B through G.
        if (playerType == PlayerType.Recently && _typeInformations[(byte)playerType].Count == 25 ||
            playerType == PlayerType.Close && _typeInformations[(byte)playerType].Count == 6)
        {
            _typeInformations[(byte)playerType].RemoveAt(0);
        }

        _typeInformations[(byte)playerType].Add(nickname);
    }

    // 添加玩家信息
    private void AddPlayerInformation(string nickname, byte sex, ushort level, State state = State.Online)
    {
        // 添加到玩家信息表中
        if (!_playerInformations.ContainsKey(nickname))
        {
            // Existing entries are updated in place, so PlayerInformation objects held elsewhere
            // see the new values.
            _playerInformations[nickname] = new PlayerInformation();
        }
        _playerInformations[nickname].nickname = nickname;
        _playerInformations[nickname].sex = sex;
        _playerInformations[nickname].level = level;
        _playerInformations[nickname].state = state;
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
    public void OnXGUserListReq()
    {
        // The table is emptied before the request is sent. Category lists are left alone until the
        // final OnXGUserListAck prunes them against the refilled table.
        _playerInformations.Clear();
        Singleton<ClientSocket>.instance.SendMessage(700, 12);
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

    // 获取玩家信息
    public bool OnXGUserListAck(Message message)
    {
        message.Clear();

        // 读取数据
        int recordCount = 0;
        byte endFlag = 0;
        // Header of each message: the record count, then endFlag. An endFlag of 0 marks the last
        // message of the list.
        message.Pop(ref recordCount).Pop(ref endFlag);

        for (int i = 0; i != recordCount; ++i)
        {
            string nickname = string.Empty;
            byte sex = 0;
            ushort level = 0;
            byte byVIP = 0;
            byte byMatch = 0;
            int province = 0;
            string city = string.Empty;
            // All seven fields are popped in sequence even though only nickname, sex and level are
            // kept, so the next record starts in the right place. Level precedes sex in this
            // layout.
            message.Pop(ref nickname).Pop(ref level).Pop(ref sex).Pop(ref byVIP).Pop(ref byMatch).Pop(ref province).Pop(ref city); ;

            // 添加到玩家信息表中
            AddPlayerInformation(nickname, sex, level, State.Online);
        }
        // 如果是最后一条消息，则去掉对应已不存在的玩家昵称信息
        if (endFlag == 0)
        {
            // Runs only on the final message. Any category name missing from the table is removed.
            // The walk goes from the end so that RemoveAt never shifts an index still to be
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
        }

        // True tells the caller the whole list has arrived and pruning has been done.
        return endFlag == 0;
    }

    // 获取好友信息
    public int OnXGFriendListAck(Message message)
    {
        message.Clear();

        int result = 0;
        message.Pop(ref result);
        
        // On a nonzero result nothing more is read, and the Friend list stays as OnXGFriendListReq
        // left it. The result is handed back to the caller either way.
        if (result == 0)
        {
            // 读取数据
            int recordCount = 0;
            message.Pop(ref recordCount);
            
            AddPlayerInformationFriend(message, (byte)PlayerType.Friend, recordCount);
        }

        return result;
    }

    // 获取附近信息
    public void OnXGSearchAroundAck(Message message)
    {
        message.Clear();
        
        // 读取数据
        byte recordCount = 0;
        // The count is read as a single byte here, so one message carries at most 255 nearby
        // records.
        message.Pop(ref recordCount);

        AddPlayerInformations(message, (byte)PlayerType.Near, recordCount);
    }

    public void AddPlayerInformations(Message message, byte type, int count)
    {
        // 添加到类型对应的玩家昵称信息
        if (_typeInformations.ContainsKey(type))
        {
            // The list is reset, so after this call it holds exactly this message's records, in
            // message order.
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
            byte byMatch = 0;
            int province = 0;
            string city = string.Empty;
            
            // Distance, byIron, VIP, match, province and city are read only to advance past them.
            // Only nickname, sex and level are stored.
            message.Pop(ref nickname).Pop(ref sex).Pop(ref level).Pop(ref distance).Pop(ref byIron).Pop(ref byVIP).Pop(ref byMatch).Pop(ref province).Pop(ref city);

            // 添加到玩家信息表中
            AddPlayerInformation(nickname, sex, level, State.Online);
            _typeInformations[type].Add(nickname);
        }
    }

    /// <summary>
    /// Refills the friend list from count records, upserting each player. A status of 1 means
    /// Online and any other value means Offline. The list is then sorted descending by state:
    /// Online (1) is greater than Offline (0), so online friends come first. List.Sort is not
    /// stable, so order within each group may change.
    /// </summary>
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
            byte byMatch = 0;
            
            message.Pop(ref userid).Pop(ref nickname).Pop(ref sex).Pop(ref level).Pop(ref status).Pop(ref byVIP).Pop(ref byMatch);
            
            // 添加到玩家信息表中
            AddPlayerInformation(nickname, sex, level, status == 1 ? State.Online : State.Offline);
            _typeInformations[type].Add(nickname);
        }

        // 排序，在线的好友排在前过
        _typeInformations[type].Sort( (s1, s2) => { return _playerInformations[s2].state.CompareTo(_playerInformations[s1].state); } );
    }

    //玩家信息
    public class PlayerInformation
    {
        public string nickname;
        public byte sex;
        public byte byVIP;
        public ushort level;
        public State state = State.Online;

        public Gender gender
        {
            // The raw sex byte is cast directly to Gender.
            get { return (Gender)sex; }
        }
        public string SexSprite
        {
            get
            {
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
       
        public string VIPSprite
        {
            get
            {
                // Returns an empty string whatever byVIP holds.
                return string.Empty;
            }
        }
    }
}
