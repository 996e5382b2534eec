/*
 * A Unity component that once per frame moves a received message from the ClientSocket queue into
 * the static Msg.message, where ClientBehaviour components read it. It also reacts to a lost
 * connection: when the socket is down outside the login and empty states, Update shows the notice
 * dialog once, guarded by UserMgr.isbolt, and loadLongin returns to the login state after the
 * player answers. The socket is closed when this object is destroyed, and ClientSocket.background
 * is cleared when the application resumes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Msg : MonoBehaviour
{
    public UILabel noticeText;
    public GameObject panelNotice;

    #region static引用
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened Msg.
    /// </summary>
    public static Msg instance;
    /// <summary>
    /// 客户端发来的要处理的消息，
    /// </summary>
    public static Message message;
    #endregion

    #region 私有变量、属性
    public static string name = string.Empty;
    /// <summary>
    /// IP地址
    /// </summary>
    public static string address = "192.168.1.190";
    /// <summary>
    /// 端口
    /// </summary>
    public static int port = 16010;
	/// <summary>
    /// 帐号
    /// </summary>
    public static int id = 1;
    /// <summary>
    /// 服务器ID
    /// </summary>
    public static int serverID = 0;
    #endregion
    #region 生命周期

    void Awake()
    {
        instance = this;
        // If no platform has been chosen yet, AndroidPlatform is installed as the default.
        if (Singleton<Platform>.instance.platform == null)
        {
            Singleton<Platform>.instance.platform = Singleton<AndroidPlatform>.instance;
        }
    }
    #endregion
    #region 公开方法
    /// <summary>
    /// 连接网络
    /// </summary>
    void ConnectNet()
    {
        // The connect is asynchronous. The result shows up later through IsConnected and
        // ClientSocket.debug.
        Singleton<ClientSocket>.instance.ConnectAsync(address, port);
    }

    /// <summary>
    /// 连接网络Until成功
    /// </summary>
    void ConnectNetUntilSuccess()
    {
        // Also stores address and port in ClientSocket, so a failed attempt can reconnect to them.
        Singleton<ClientSocket>.instance.ConnectAsyncUntilSuccess(address,port);
    }

    void LateUpdate()
    {
    }

    void OnDestroy()
    {
        Singleton<ClientSocket>.instance.Close();
    }

    void OnLoadFinish(UIAtlas asset, object[] args)
    {
        
    }
    #endregion

    /// <summary>
    /// Waits frame by frame while the dialog result is still -1. A result of 1 ends here, and any
    /// other answer goes on to the return to login.
    /// </summary>
    IEnumerator loadLongin()
    {
        while(NoticeDlg.instance.result == -1)
        {
            yield return 1;
        }

        if (NoticeDlg.instance.result == 1)
        {
            yield break;
        }

        // 返回登陆界面
        if (PopupMask.instance)
        {
            PopupMask.instance.GetComponent<UIAnchor>().depthOffset = -0.3f;
        }
        // Switches state only when not already on login. The previous state is kept in PreState,
        // and the login scene is preloaded.
        if (ModelLocator.getInstance.CurState != State.StateLogin)
        {
            ModelLocator.getInstance.PreState = ModelLocator.getInstance.CurState;
            ModelLocator.getInstance.CurState = State.StateLogin;
            ModelLocator.getInstance.LoadName = "StateLogin";
            StartCoroutine(Preload.PreloadScene());
            Singleton<Platform>.instance.state = Platform.State.Inited;
        }
    }
    /// <summary>
    /// The same return to login as loadLongin, but immediate, without waiting for a dialog answer.
    /// </summary>
    void loadLonginIOS()
    {
        // 返回登陆界面
        if (PopupMask.instance)
        {
            PopupMask.instance.GetComponent<UIAnchor>().depthOffset = -0.3f;
        }
        if (ModelLocator.getInstance.CurState != State.StateLogin)
        {
            ModelLocator.getInstance.PreState = ModelLocator.getInstance.CurState;
            ModelLocator.getInstance.CurState = State.StateLogin;
            ModelLocator.getInstance.LoadName = "StateLogin";
            StartCoroutine(Preload.PreloadScene());
            Singleton<Platform>.instance.state = Platform.State.Inited;
        }
    }
    /// <summary>
    /// 断开 服务器链接 外网链接
    /// </summary>
    void Disconnect()
    {
        //断开标志
        UserMgr.getInstance.isDisconnect = true;
        // Closing makes IsConnected false. With isDisconnect set, the next Update shows the
        // disconnect tip instead of the generic message.
        Singleton<ClientSocket>.instance.Close();
    }

    /// <summary>
    /// 一定要在Update中做接受消息的判断
    /// </summary>
    void Update()
    {
        // 断线则提示第一次连接失败并返回登录界面
        if (!Singleton<ClientSocket>.instance.IsConnected() && ModelLocator.getInstance.CurState != State.StateLogin && ModelLocator.getInstance.CurState != State.StateNone)
        {
            // log_flag makes sure the disconnect is written to the login log only once.
            if (Singleton<LoginLog>.instance.log_flag == true)
            {
                Singleton<LoginLog>.instance.AppendLog("Quit Online!");
                Singleton<LoginLog>.instance.log_flag = false;
            }
            // 预加载过关后不在预加载场景弹出提示
            if (Application.loadedLevelName != "StatePreLoad" && !UserMgr.getInstance.isbolt && ModelLocator.getInstance.CurState != State.StateNone)
            {
                // Hides the load cover if one exists. If not, the lost connection is recorded in
                // HideSceneLoad.NetBreak.
                if (HideSceneLoad.instance != null)
                {
                    HideSceneLoad.instance.gameObject.SetActive(false);
                }
                // 否则处理断线逻辑
                else
                {
                    HideSceneLoad.NetBreak = true;
                }
                // 断线时弹出的对话框
                if (NoticeDlg.instance != null)
                {
                    if (ModelLocator.getInstance.CurState == State.StateCommunityHall)
                    {
                        // In the community hall the dialog is moved to a z of -255 so that it
                        // appears in front.
                        NoticeDlg.instance.transform.localPosition = new Vector3(NoticeDlg.instance.transform.localPosition.x, NoticeDlg.instance.transform.localPosition.y, -255F);
                    }
                    NoticeDlg.instance.actived = true;

                    // The text depends on whether Disconnect caused the drop on purpose.
                    NoticeDlg.instance.text.text = UserMgr.getInstance.isDisconnect ? UserMgr.getInstance.languageReader[LanguageKey.DISCONNECT_TIP] : UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_ASIA_135];
                    NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_OK_ONLY);
                    // 返回登陆界面
                    StartCoroutine(loadLongin());
                    // 把提示框的层级调到最前面
                    var layer = NoticeDlg.instance.gameObject.layer;
                    // The popup mask and all its children are moved to the dialog's layer, so the
                    // same camera draws them with the dialog.
                    if (PopupMask.instance != null && PopupMask.instance.gameObject.layer != layer)
                    {
                        foreach (var item in PopupMask.instance.GetComponentsInChildren<Transform>())
                        {
                            item.gameObject.layer = layer;
                        }
                    }
                    // Counts this dialog as an open popup in the shared PopupMask counter.
                    PopupMask.popupCount += 1;
                }
                // isbolt stops this block from running again on later frames while the connection
                // stays down.
                UserMgr.getInstance.isbolt = true;
                UserMgr.getInstance.isDisconnect = false;
                HideSceneLoad.ShowScene = false;
            }
        }
        // Reading ClientSocket.message removes the next queued message, so at most one message
        // goes out per frame. When the queue is empty, Msg.message becomes null. While still is
        // set, the old value stays.
        if (!Singleton<ClientSocket>.instance.still)
        {
            message = Singleton<ClientSocket>.instance.message;
        }
    }

    void OnGUI()
    {
    }

    void OnApplicationPause(bool pause)
    {
        // Resuming clears background, so protocol 150 packets go into the queue again and are no
        // longer answered on the socket thread.
        if (!pause && Singleton<ClientSocket>.instance.background)
        {
            Singleton<ClientSocket>.instance.background = false;
            Singleton<LogManager>.instance.DebugLog("socket background set false");
        }
    }
}
