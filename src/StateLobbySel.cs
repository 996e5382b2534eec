/*
 * Drives the lobby-selection screen: it requests the planet list, then the channel list, and shows
 * planets and the channels of one planet in two grids. MSG_PLANETLIST_ACK stores planet names and
 * asks for channels, and MSG_CHANNELLIST_ACK groups channels by planet ID into _DiServer while
 * PlantArray keeps planet IDs in first-seen order. Grid slot indices map through PlantArray to
 * planet IDs, so SelectPlant and SelectLobby depend on that mapping. Choosing a channel sends a
 * selection request, and MSG_GW_CHANNELSEL_ACK either loads the community hall scene or shows an
 * error prompt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
public class StateLobbySel : EventBehaviour
{
    #region 常量
    private const int MAX_PLANET = 20;							//星球ID数组的长度
    private const int MAX_CHANNEL = 50;							//频道数组的长度
    #endregion

    #region 成员变量
    public GameObject Grid;
    public GameObject GridPlant;
    public GameObject ExtendLobby;

    private int nPlantNum;
    /// <summary>
    /// Channels keyed by planet ID, in arrival order; entries are never removed here, so every
    /// channel-list message adds to it.
    /// </summary>
    Dictionary<ushort, List<UserMgr.ChannelInfo>> _DiServer = new Dictionary<ushort, List<UserMgr.ChannelInfo>>();
    /// <summary>
    /// The TR, Lbl and Cye arrays hold one widget per channel slot, so one planet can show at most
    /// MAX_CHANNEL channels.
    /// </summary>
    TweenRoll[] TR = new TweenRoll[MAX_CHANNEL];
    UILabel[] Lbl = new UILabel[MAX_CHANNEL];
    UILabel[] LblPlantName = new UILabel[MAX_PLANET];
    Cycle[] Cye = new Cycle[MAX_CHANNEL];
    string[] PlantName = new string[MAX_PLANET];
    /// <summary>
    /// Maps a planet grid slot to a planet ID; nPlantNum is the next free slot, so at most
    /// MAX_PLANET distinct planets fit.
    /// </summary>
    ushort[] PlantArray = new ushort[MAX_PLANET];
    /// <summary>
    /// This holds a grid slot index, not a planet ID; it is always read through PlantArray.
    /// </summary>
    ushort wCurPlant = 0;			//当前星球

    public GameObject PanelNotice;
    public UILabel NoticeText;
    public GameObject soundControl;
    public GameObject PanelWaiting;
    public GameObject PanelExitGame;
    #endregion

	#region 事件
    //开始
    private void Awake()
    {
        //sendMsg
        Singleton<ClientSocket>.instance.SendMessage((int)NetAck.NETCMD_ACK.ACK_SYS, (int)NetAck.NETCMD_ACK.ACK_PLANETLIST);
        // The notice dialog component is published as NoticeDlg.instance before any handler here
        // opens PanelNotice.
        NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>();
    }

    private void Start()
    {
        nPlantNum = 0;
    }
    
    //每帧执行
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                PanelNotice.SetActive(true);
                // On Android the back key does not quit directly; it opens the notice dialog with
                // ExitGame as its function name.
                PanelNotice.SendMessage("SetFunctionName", "ExitGame");
                NoticeText.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_197];
            }
        }
    }

    IEnumerator ExtendClick()
    {
        // GameObject.Find returns only active objects, so a null result means the panel is hidden
        // and this branch opens it; otherwise the panel is closed.
        if (GameObject.Find("UI Root (2D)/Camera/Anchor/PanelBase/ExtendLobby") == null)
        {
            ExtendLobby.SetActive(true);
            ExtendLobby.transform.localPosition = new Vector3(-487, 252, 0);
            ExtendLobby.SendMessage("Extend");
        }
        else
        {
            ExtendLobby.SendMessage("UnExtend");
            // The one-second wait lets the UnExtend animation play before the panel is
            // deactivated.
            yield return new WaitForSeconds(1.0f);
            ExtendLobby.SetActive(false);
        }
    }
	#endregion

    #region 服务器消息
    //选择星球
    private void SelectPlant(GameObject go)
    {
        string name = go.transform.parent.name;
        // The slot index is the suffix after the last underscore of the parent name, e.g.
        // "EventPlant_3" gives 3, matching the names SetItemPlantName uses.
        string id = name.Substring(name.LastIndexOf('_') + 1);
        wCurPlant = System.UInt16.Parse(id);
        
        Grid.SendMessage("DestroyChildren");
        Grid.SendMessage("SetGridSort", _DiServer[PlantArray[wCurPlant]].Count);
        for (int i = 0; i < _DiServer[PlantArray[wCurPlant]].Count; i++)
        {
            // The list is copied to an array on every pass; only element i is used.
            UserMgr.ChannelInfo[] diarr = _DiServer[PlantArray[wCurPlant]].ToArray();
            UserMgr.ChannelInfo pServer = diarr[i];
            SetItemLobbyNum(i, pServer.wChannelID);            //显示频道号
            SetItemLobbyName(i, pServer.strChannelName);       //更新频道名称
            // The float cast avoids integer division, e.g. 30 of 120 users gives 0.25; a maximum
            // of 0 gives infinity or NaN rather than an exception.
            SetItemLobbyPercentage(i, (float)(pServer.nCurUser) / pServer.nMaxUser);	//设置满员状态
        }
    }

    //选择频道
    private void SelectLobby(GameObject go)
    {
        Transform Node = go.transform.parent;
        // Child index 1 must be the LabelNum object, because the channel ID is read back from the
        // TweenRoll target that SetItemLobbyNum wrote.
        Transform Num = Node.GetChild(1);
        TweenRoll TR = Num.gameObject.GetComponent<TweenRoll>();
        int wChannle = TR.to;
        PanelWaiting.SetActive(true);
        // Planet and channel are stored in UserMgr before the request goes out, so they are
        // already set when the reply arrives.
        UserMgr.getInstance.wPlanetID = PlantArray[wCurPlant];
        UserMgr.getInstance.wChannelID = (ushort)wChannle;
        Singleton<ClientSocket>.instance.SendMessage((int)NetAck.NETCMD_ACK.ACK_SYS, (int)NetAck.NETCMD_ACK.ACK_CHANNELSEL, PlantArray[wCurPlant], (ushort)wChannle);
    }

    //MSG_PLANETLIST_ACK
    private void MSG_PLANETLIST_ACK(Message msg)
    {
        string strPlantName = string.Empty;
        msg.Clear();
        // Exactly MAX_PLANET names are popped, so the message must carry that many strings;
        // PlantName is indexed by planet ID.
        for (int i = 0; i < MAX_PLANET; i++)
        {
            PlantName[i] = string.Empty;
            msg.Pop(ref strPlantName);
            PlantName[i] = strPlantName;
        }
        //sendMsg
        Singleton<ClientSocket>.instance.SendMessage((int)NetAck.NETCMD_ACK.ACK_SYS, (int)NetAck.NETCMD_ACK.ACK_CHANNELLIST);
    }

    //MSG_XG_SAVECONFIG_ACK
    private void MSG_XG_SAVECONFIG_ACK(Message msg)
    {
        msg.Clear();
        int nResult = 0;
        byte BGVolume = 0;
        byte byForbidInvite = 0;
        msg.Pop(ref nResult);
        // Volume and invite values are read only on result 0; result 1 and any other value leave
        // settings unchanged.
        if (nResult == 0)
        {
            //0为成功
            msg.Pop(ref BGVolume);
            msg.Pop(ref byForbidInvite);
            UserMgr.getInstance.BGVolume = BGVolume;
            UserMgr.getInstance.byForbidInvite = byForbidInvite;
            SetGBMusic();
        }
        else if (nResult == 1)
        {
            
        }
    }

    //修改背景音乐
    private void SetGBMusic()
    {
        GameObject BGMusic = GameObject.FindGameObjectWithTag("BGMusic");
        AudioSource audSource = BGMusic.GetComponent<AudioSource>();
        // Volume is stored as 0 to 100 and scaled to Unity's 0 to 1 range, e.g. 75 becomes 0.75.
        audSource.volume = (float)UserMgr.getInstance.BGVolume / 100;
    }
    // MSG_GW_CHANNELSEL_ACK
    private void MSG_GW_CHANNELSEL_ACK(Message msg)
    {
        msg.Clear();
        // This prompt is shown before the result is read, so it appears for every reply, including
        // failures.
        PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_SEL_GW_CHANNELSEL_ACK_TIP1],
            new Vector3(0.0f, 90.0f, -250.0f), PanelNotice.transform.parent.gameObject, 0);

        int result = 0;
        msg.Pop(ref result);
        // The waiting panel opened by SelectLobby is hidden whatever the result is.
        PanelWaiting.SetActive(false);
        if (result == 0)
        {
            // 0为成功
            ModelLocator.getInstance.PreState = State.StateLobbySel;
            ModelLocator.getInstance.CurState = State.StateCommunityHall;
            ModelLocator.getInstance.LoadName = "StateCommunityHall";
            StartCoroutine(Preload.PreloadScene());
        }
        else if (result == 1)
        {
             PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_170],
            new Vector3(0.0f, 90.0f, -250.0f), PanelNotice.transform.parent.gameObject, 0);
        }
        else if (result == 2)
        {
             PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_171],
            new Vector3(0.0f, 90.0f, -250.0f), PanelNotice.transform.parent.gameObject, 0);
        }
        else if (result == 3)
        {
             PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_172],
            new Vector3(0.0f, 90.0f, -250.0f), PanelNotice.transform.parent.gameObject, 0);
        }
        else if (result == 4)
        {
             PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_173],
            new Vector3(0.0f, 90.0f, -250.0f), PanelNotice.transform.parent.gameObject, 0);
        }
        else if (result == 5)
        {
             PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_174],
            new Vector3(0.0f, 90.0f, -250.0f), PanelNotice.transform.parent.gameObject, 0);
        }
        else if (result == 6)
        {
             // Unlike results 1 to 5, this prompt is attached to this object's grandparent instead
             // of the notice panel's parent.
             PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_SEL_GW_CHANNELSEL_ACK_TIP2],
            new Vector3(0.0f, 90.0f, -250.0f), transform.parent.parent.gameObject, 0);
        }
    }

    //MSG_CHANNELLIST_ACK
    private void MSG_CHANNELLIST_ACK(Message msg)
    {
        msg.Clear();
        int num = 0;
        byte byData = 0;
        // The header holds the record count and a flag; only when the flag is 0 are the grids
        // built, so earlier messages only add records.
        msg.Pop(ref num).Pop(ref byData);
        ushort wPlanetID = 0;					//星球ID
        ushort wChannelID = 0;					//频道ID
        string strChannelName = string.Empty;	//频道名称
        int nMaxUser = 0;     //最大人数
        int nCurUser = 0;     //当前人数
        int nExpMulti = 0;    //经验倍数
        int nGBMulti = 0;      //金币倍数
        for (int i = 0; i < num; i++)
        {
            msg.Pop(ref wPlanetID).Pop(ref wChannelID);
            msg.Pop(ref strChannelName).Pop(ref nMaxUser);
            msg.Pop(ref nCurUser).Pop(ref nExpMulti).Pop(ref nGBMulti);
            UserMgr.ChannelInfo pServer;
            pServer = new UserMgr.ChannelInfo();
            pServer.wPlanetID = wPlanetID;
            pServer.wChannelID = wChannelID;
            pServer.strChannelName = strChannelName;
            pServer.nMaxUser = nMaxUser;
            pServer.nCurUser = nCurUser;
            pServer.nExpMulti = nExpMulti;
            pServer.nGBMulti = nGBMulti;
            // A new planet ID takes the next PlantArray slot, which fixes its position in the
            // planet grid.
            if (!_DiServer.ContainsKey(wPlanetID))
            {
                _DiServer.Add(wPlanetID, new List<UserMgr.ChannelInfo>());
                PlantArray[nPlantNum++] = wPlanetID;
            }
            _DiServer[wPlanetID].Add(pServer);
        }
        if (byData == 0)
        {
            GridPlant.SendMessage("SetGridSort", _DiServer.Count);
            for (int i = 0; i < _DiServer.Count; i++)
            {
                // Planet IDs index PlantName directly, so each ID must be below MAX_PLANET.
                SetItemPlantName(i, PlantName[PlantArray[i]]);
            }
            // The channel grid starts on the first planet in PlantArray, which matches wCurPlant's
            // initial value of 0.
            Grid.SendMessage("SetGridSort", _DiServer[PlantArray[0]].Count);
            for (int i = 0; i < _DiServer[PlantArray[0]].Count; i++)
            {
                UserMgr.ChannelInfo[] diarr = _DiServer[PlantArray[0]].ToArray();
                UserMgr.ChannelInfo pServer = diarr[i];
                SetItemLobbyNum(i, pServer.wChannelID);            //显示频道号
                SetItemLobbyName(i, pServer.strChannelName);       //更新频道名称
                SetItemLobbyPercentage(i, (float)(pServer.nCurUser) / pServer.nMaxUser);	//设置满员状态
            }
            UserMgr.getInstance.DiServer.Clear();
            // After this assignment UserMgr and this screen share the same dictionary object, so
            // later channel messages here also change UserMgr's copy.
            UserMgr.getInstance.DiServer = _DiServer;
        }
    }

	private void SetItemPlantName(int index, string name)
	{
		// The slot object is found by its path on every call, so an inactive or renamed slot makes
		// Find return null and GetComponent throws.
		LblPlantName[index] = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelPlant/GridPlant/" + "EventPlant_" + index + "/Label").GetComponent<UILabel>();
		LblPlantName[index].text = name;
	}

    private void SetItemLobbyNum(int index, int num)
    {
        TR[index] = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelLobby/Grid/" + "EventLobby_" + index + "/LabelNum").GetComponent<TweenRoll>();
        TR[index].to = num;
        // Reset before Play restarts the roll animation toward the new channel number.
        TR[index].Reset();
        TR[index].Play(true);
    }

    private void SetItemLobbyName(int index, string name)
    {
        Lbl[index] = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelLobby/Grid/" + "EventLobby_" + index + "/LabelName").GetComponent<UILabel>();
        Lbl[index].text = name;
    }

    private void SetItemLobbyPercentage(int index, float percentage)
    {
        Cye[index] = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelLobby/Grid/" + "EventLobby_" + index + "/Plane").GetComponent<Cycle>();
        Cye[index].precentage = percentage;
    }
    #endregion
    
    #region 场景跳转
    private void GoToStateLogin()
    {
        ModelLocator.getInstance.PreState = State.StateLobbySel;
        ModelLocator.getInstance.CurState = State.StateLogin;
        ModelLocator.getInstance.LoadName = "StateLogin";
        StartCoroutine(Preload.PreloadScene());
    }
    #endregion

    private void ExitGame()
    {
        Application.Quit();
    }
}
