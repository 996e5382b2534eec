using UnityEngine;

/// <summary>
/// The player-profile dialog with its picture tools (camera, cut window, file browser, photo
/// list). Its parts reach it through senglen(); UploadDataFail comes from upload threads, so the
/// notice is shown on the next frame. The screens that open it (PlayerList, StateRoom, StateRank, StateGarden,
/// NewMailDlg) send ShowPanelInfo/SendPlayerName and ask the server for the player (700/9); the answer (710) fills
/// the labels, and the panel's buttons act on UserMgr.PlayerInfoName, the player shown.
/// </summary>
public class PlayerInfo : EventBehaviour
{
    private static PlayerInfo _instance;

    public GameObject PlayerInfoIcon;       // the avatar (UIExTexture)
    public GameObject PanelCamera;
    public GameObject PanelCutWindow;
    public GameObject PanelFileBrowser;
    public GameObject PanelListView;
    public GameObject[] UploadFailNotices;  // [0] voice signature, [1] photo
    public UILabel LabelNick;
    public UILabel LabelLevel;
    public UILabel LabelCharm;

    private volatile int _uploadFail;

    public static PlayerInfo senglen()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this) _instance = null;
    }

    void Update()
    {
        int kind = _uploadFail;
        if (kind == 0) return;
        _uploadFail = 0;
        if (UploadFailNotices != null && kind <= UploadFailNotices.Length && UploadFailNotices[kind - 1] != null)
        {
            UploadFailNotices[kind - 1].SetActive(true);
        }
    }

    /// <summary>A picture was chosen (camera or gallery): open the cut window on it.</summary>
    public void imageEvent()
    {
        close();
        if (PanelCutWindow != null) PanelCutWindow.SetActive(true);
    }

    /// <summary>My avatar changed: show the new one.</summary>
    public void updataIcon()
    {
        if (PlayerInfoIcon != null)
        {
            iconSpriteInit.checkAndDownImage(UserMgr.getInstance.StrHeadTime, UserMgr.getInstance.UserIndex, PlayerInfoIcon);
        }
    }

    /// <summary>An upload failed: 1 the voice signature, 2 a photo.</summary>
    public void UploadDataFail(int kind)
    {
        _uploadFail = kind;
    }

    void close()
    {
        if (PanelFileBrowser != null) PanelFileBrowser.SetActive(false);
    }

    void cameraClose()
    {
        if (PanelCamera != null) PanelCamera.SetActive(false);
    }

    void CutWindowClose()
    {
        if (PanelCutWindow != null) PanelCutWindow.SetActive(false);
    }

    void OpenPanelListViewDirectly()
    {
        if (PanelListView != null) PanelListView.SetActive(true);
    }

    /// <summary>Opened from a player list (type All, Friend ...): the last player's details are cleared.</summary>
    void ShowPanelInfo(PlayerInformationManager.PlayerType playerType)
    {
        if (LabelNick != null) LabelNick.text = string.Empty;
        if (LabelLevel != null) LabelLevel.text = string.Empty;
        if (LabelCharm != null) LabelCharm.text = string.Empty;
    }

    /// <summary>The player whose details were asked for.</summary>
    void SendPlayerName(string nick)
    {
        UserMgr.getInstance.PlayerInfoName = nick;
        if (LabelNick != null) LabelNick.text = nick;
    }

    /// <summary>XG_USERDETAIL_ACK (710, StateRoom's layout): shown while the panel is open.</summary>
    void MSG_XG_USERDETAIL_ACK(Message msg)
    {
        if (!gameObject.activeInHierarchy) return;
        msg.Clear();
        int result = 0, n = 0, charm = 0;
        string str = string.Empty, nick = string.Empty;
        byte by = 0;
        ushort level = 0, w = 0;
        msg.Pop(ref result);
        if (result != 0) return;
        msg.Pop(ref n).Pop(ref str).Pop(ref nick).Pop(ref by).Pop(ref by).Pop(ref by).Pop(ref n);
        for (int i = 0; i < 5; i++) msg.Pop(ref str);
        msg.Pop(ref by).Pop(ref level);
        for (int i = 0; i < 8; i++) msg.Pop(ref n);
        msg.Pop(ref by).Pop(ref str);
        for (int i = 0; i < 6; i++) msg.Pop(ref w);
        msg.Pop(ref n).Pop(ref n).Pop(ref by);
        for (int i = 0; i < 6; i++) msg.Pop(ref n);
        msg.Pop(ref n);
        int count = n;
        for (int i = 0; i < count; i++) msg.Pop(ref n).Pop(ref n);
        msg.Pop(ref by).Pop(ref by).Pop(ref by).Pop(ref w).Pop(ref w).Pop(ref charm);
        UserMgr.getInstance.PlayerInfoName = nick;
        if (LabelNick != null) LabelNick.text = nick;
        if (LabelLevel != null) LabelLevel.text = "Lv." + level;
        if (LabelCharm != null) LabelCharm.text = charm.ToString();
    }

    /// <summary>The flower button: the backpack is asked for, whose answer opens PlayerList's flower bag.</summary>
    void OnFlowerClick()
    {
        Singleton<BackpackManager>.instance.OnHoWardrobeItemReq();
    }
}
