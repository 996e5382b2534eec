/*
 * Network event handlers on a persistent object. Start keeps one instance across scene loads. The
 * methods that take a Message match Message.EventHandler, so ClientBehaviour can bind them by name
 * from its configured lists.
 */
using System;
using UnityEngine;
public class NetControl : EventBehaviour {

    #region 公开方法

    void Start()
    {
        // A single tagged object survives scene loads. When another one already exists, the new
        // one is destroyed immediately.
        if (GameObject.FindGameObjectsWithTag("NetControl").Length == 1)
        {
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }
    void Update()
    {
    }
    #endregion
    #region 处理网络消息

    void Msg_APPSTORE_COMMENT_REWARD_ACK(Message messge)
    {
        // Reading restarts from the start of the payload before the flag is taken.
        messge.Clear();
        int commnetflag = -1;
        messge.Pop<int>(ref commnetflag);
        if (commnetflag == 0)//已经领取过奖励
        {
            PromptDlg.getInstance.initSimple(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_990], -250f);
        }
        else//领取成功
        {
            PromptDlg.getInstance.initSimple(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_991], -250f);
        }
    }

    /// <summary>
    /// 应用退出，断开连接
    /// </summary>
    void OnApplicationQuit()
    {
        Singleton<ClientSocket>.instance.Close();
    }
    /// <summary>
    /// 登陆时收到的消息（服务器发包哪天我不发这个是否会挂）
    /// </summary>
    /// <param name="msg"></param>
    void MSG_ALIVE_REQ(Message msg)
    {
        // Replies with major 150 and minor 1 through the shared socket. The request's content is
        // not read.
        Singleton<ClientSocket>.instance.SendMessage(150, 1);
        Singleton<LogManager>.instance.DebugLog("Send_Alive" + DateTime.Now);
    }

    /// <summary>
    /// 线下校准到服务器时间
    /// </summary>
    /// <param name="msg">千分位</param>
    void XG_SYNC_TIME_ACK(Message msg)
    {
        // The whole message is passed on, and TimeUtils reads the time values from it.
        Singleton<TimeUtils>.instance.OnTimeMsg(msg);
    }
    #endregion
    #region 私有方法
    void OnApplicationPause(bool pause)
    {
    }
    #endregion
}
