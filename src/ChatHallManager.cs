/*
 * Manages chat history for loudspeaker, room, family and private conversations. Every message is
 * stored through SqliteManager, while chatList keeps one conversation in memory at a time. A
 * conversation key is a negative ChatKeys value or, for private chat, the other user's index. The
 * Add methods write to the database first and add to chatList only when it already holds that
 * conversation. GetChatInfo switches chatList to the requested conversation and pages through it,
 * and InitChatInfo creates the table and loads the summaries and the user-info cache.
 */
using System;
using System.Collections.Generic;

public class ChatHallManager : Singleton<ChatHallManager>, ICollectionSingleton
{
    public enum ChatKeys
    {
        Loudspeaker = -3,
        Room = -2,
        Family = -1
    }

    public class ChatSimple
    {
        public ChatHallData chatData;
        public int count;
    }

    public class ChatHallData
    {
        public int index;
        public int userIndex;
        public string sayText;
        public DateTime time;
        public bool isRead;
    }

    public class UserInfo
    {
        public byte vip;
        public byte vipNew;
        public string nickName;
    }

    /// <summary>
    /// Static, so one limit is shared by every use of the class; CheckAndDelete trims chatList
    /// against it.
    /// </summary>
    public static int toplimit = 100;


    /// <summary>
    /// Messages of a single conversation, with new inserts at the front; every entry shares the
    /// same index.
    /// </summary>
    private List<ChatHallData> chatList = new List<ChatHallData>();
    private List<ChatSimple> chatSimple = new List<ChatSimple>();
    private Dictionary<int, UserInfo> userInfoDict = new Dictionary<int, UserInfo>();
    

    /// <summary>
    /// 检查是否超出上限，否则删除最旧的消息
    /// </summary>
    /// <param name="index">消息index</param>
    protected void CheckAndDelete(int index)
    {
        // Removes one entry from the end each time the count has reached toplimit, so a list grown
        // only by inserts settles at toplimit - 1 entries.
        if (chatList.Count >= toplimit)
        {
            chatList.Remove(chatList[chatList.Count - 1]);
        }
    }

    /// <summary>
    /// 增加聊天消息
    /// </summary>
    /// <param name="index"></param>
    /// <param name="userindex"></param>
    /// <param name="saytext"></param>
    /// <param name="time"></param>
    /// <param name="isRead"></param>
    protected void AddChatInfo(int index, int userindex, string nickName, byte vip, byte vipNew, string saytext, DateTime time, bool isRead)
    {
        ChatHallData chatData = new ChatHallData();
        chatData.index = index;
        chatData.userIndex = userindex;
        chatData.sayText = saytext;
        chatData.time = time;
        chatData.isRead = isRead;

        // Adds to memory only when chatList is empty or already shows this conversation; otherwise
        // the message stays in the database until that conversation is loaded.
        if (chatList.Count <= 0 || chatList[0].index == index)
            chatList.Insert(0, chatData);

        CheckAndDelete(index);

        // Sender details are cached even when the message is not added to memory.
        AddUserInfo(userindex, nickName, vip, vipNew);
    }

    public void AddUserInfo(int userIndex, string nickName, byte vip, byte vipNew)
    {
        // Existing users are updated in place, so the latest nickname and vip values win.
        if (userInfoDict.ContainsKey(userIndex))
        {
            userInfoDict[userIndex].vip = vip;
            userInfoDict[userIndex].vipNew = vipNew;
            userInfoDict[userIndex].nickName = nickName;
        }
        else
        {
            UserInfo userinfo = new UserInfo();
            userinfo.vip = vip;
            userinfo.vipNew = vipNew;
            userinfo.nickName = nickName;
            userInfoDict.Add(userIndex, userinfo);
        }
    }
    /// <summary>
    /// 检查并填充聊天队列
    /// </summary>
    /// <param name="index">消息Index</param>
    protected void CheckChatList(int index)
    {
        if(chatList.Count <= 0 || chatList[0].index != index)
        {
            // Replaces the in-memory list with the stored messages whenever a different
            // conversation is requested or the list is empty.
            chatList.Clear();
            chatList = SqliteManager.instance.GetAllChatData(index);
        }
    }

    /// <summary>
    /// 对聊天消息按照时间大小排序
    /// </summary>
    /// <param name="chatA">数据1</param>
    /// <param name="chatB">数据2</param>
    /// <returns>时间比较</returns>
    protected int SortChatListByTime(ChatHallData chatA, ChatHallData chatB)
    {
        // Sorts ascending by time, earlier messages first.
        return chatA.time.CompareTo(chatB.time);
    }

    /// <summary>
    /// 获取最后一条聊天记录
    /// </summary>
    /// <param name="index">消息Index</param>
    /// <returns></returns>
    protected ChatHallData GetLastChatInfo(int index)
    {
        return SqliteManager.instance.GetLastChatData(index);
    }
    /// <summary>
    /// 增加喇叭消息，并存数据库
    /// </summary>
    /// <param name="userindex">消息者userIndex</param>
    /// <param name="saytext">内容</param>
    /// <param name="time">时间</param>
    /// <param name="isRead"></param>
    public void AddLoudspeakerInfo(int userindex, string nickName, byte vip, byte vipNew, string saytext, DateTime time, bool isRead)
    {
        // The database write comes first, so the message is stored even when AddChatInfo keeps it
        // out of memory.
        SqliteManager.instance.InsertChatInfo((int)ChatKeys.Loudspeaker, userindex, nickName, vip, vipNew, saytext, time, isRead);
        AddChatInfo((int)ChatKeys.Loudspeaker, userindex, nickName, vip, vipNew, saytext, time, isRead);
    }

    /// <summary>
    /// 增加帮会聊天消息，并存数据库
    /// </summary>
    /// <param name="userindex">消息者userIndex</param>
    /// <param name="saytext">内容</param>
    /// <param name="time">时间</param>
    /// <param name="isRead"></param>
    public void AddFamilyInfo(int userindex, string nickName, byte vip, byte vipNew, string saytext, DateTime time, bool isRead)
    {
        SqliteManager.instance.InsertChatInfo((int)ChatKeys.Family, userindex, nickName, vip, vipNew, saytext, time, isRead);
        AddChatInfo((int)ChatKeys.Family, userindex, nickName, vip, vipNew, saytext, time, isRead);
    }

    /// <summary>
    /// 增加房间聊天消息，并存数据库
    /// </summary>
    /// <param name="userindex">消息者userIndex</param>
    /// <param name="saytext">内容</param>
    /// <param name="time">时间</param>
    /// <param name="isRead"></param>
    public void AddRoomInfo(int userindex, string nickName, byte vip, byte vipNew, string saytext, DateTime time, bool isRead)
    {
        SqliteManager.instance.InsertChatInfo((int)ChatKeys.Room, userindex, nickName, vip, vipNew, saytext, time, isRead);
        AddChatInfo((int)ChatKeys.Room, userindex, nickName, vip, vipNew, saytext, time, isRead);
    }

    /// <summary>
    /// 增加私聊消息，并存数据库
    /// </summary>
    /// <param name="userindex">消息者userIndex</param>
    /// <param name="saytext">内容</param>
    /// <param name="time">时间</param>
    /// <param name="isRead"></param>
    public void AddPrivateInfo(int userindex, string nickName, byte vip, byte vipNew, string saytext, DateTime time, bool isRead)
    {
        // Private messages use the sender's user index as the conversation key, so both arguments
        // get the same value.
        SqliteManager.instance.InsertChatInfo(userindex, userindex, nickName, vip, vipNew, saytext, time, isRead);
        AddChatInfo(userindex, userindex, nickName, vip, vipNew, saytext, time, isRead);
    }


    public void InitChatInfo()
    {
        SqliteManager.instance.CreateTable();
        // Builds summaries after the table is created, since GetChatSimpleList queries it.
        chatSimple = GetChatSimpleList();
        userInfoDict = SqliteManager.instance.GetAllUserInfo();
    }

    public void SetIsRead( int index)
    {
        SqliteManager.instance.UpdateChatInfo(index);
    }
    /// <summary>
    /// 获取会话列表
    /// </summary>
    /// <returns>会话列表</returns>
    public List<ChatSimple> GetChatSimpleList()
    {
        List<ChatSimple> result = new List<ChatSimple>();
        foreach (int itemKey in SqliteManager.instance.GetChatKeyList())
        {
            ChatSimple item = new ChatSimple();
            // Loads every message of each conversation just to count unread ones, so the cost
            // grows with total history.
            item.chatData = GetLastChatInfo(itemKey);
            List<ChatHallData> temp = SqliteManager.instance.GetAllChatData(itemKey);
            for (int i = 0; i < temp.Count; i++)
            {
                if (!temp[i].isRead)
                {
                    item.count++;
                }
            }
            result.Add(item);
        }
        return result;
    }

    /// <summary>
    /// 获取更多的消息列表
    /// </summary>
    /// <param name="index">消息Index</param>
    /// <param name="chatHallData">上一次读取的消息</param>
    /// <param name="getCount">读取的消息数量</param>
    /// <returns>消息列表</returns>
    public List<ChatHallData> GetChatInfo(int index, ChatHallData chatHallData, int getCount)
    {
        List<ChatHallData> outHallList = new List<ChatHallData>();
        int i = 0;
        // Checked before CheckChatList reloads the list, so the read-marking below runs only when
        // the conversation changes or the list was empty.
        bool switched = chatList.Count <= 0 || chatList[0].index != index;
        CheckChatList(index);
        if (switched)
        {
            SqliteManager.instance.UpdateChatInfo(index);
        }
        if (chatHallData == null)
        {
            i = 0;
        }
        else
        {
            // Sets i to one past the position of chatHallData, matched by reference. If it is not
            // in the list, i ends at the count and nothing is returned.
            for (int j = 0; j < chatList.Count; j++)
            {
                i++;
                if (chatHallData == chatList[j])
                {
                    break;
                }
            }
        }

        // Takes up to getCount entries after that position and reverses them, so [a, b, c, d] with
        // chatHallData b and getCount 2 returns [d, c].
        for (int k = i; k < getCount + i; k++)
        {
            if (k == chatList.Count)
            {
                break;
            }
            outHallList.Insert(0, chatList[k]);
        }
        return outHallList;
    }

    public UserInfo GetUserInfo(int userIndex)
    {
        // Throws KeyNotFoundException for a user index that was never cached.
        return userInfoDict[userIndex];
    }
}
