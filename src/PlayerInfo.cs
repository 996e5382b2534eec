using UnityEngine;

/// <summary>
/// The player-profile dialog with its picture tools (camera, cut window, file browser, photo
/// list). Its parts reach it through senglen(); UploadDataFail comes from upload threads, so the
/// notice is shown on the next frame. The screens that open it (PlayerList, StateRoom, StateRank, StateGarden,
/// NewMailDlg) send ShowPanelInfo/SendPlayerName and ask the server for the player (700/9); the answer (710) fills
/// the labels, and the panel's buttons act on UserMgr.PlayerInfoName, the player shown. The player's social page (5058 ->
/// 5059) fills SocialInfoManager: the album's slots (initSocialPhoto) and the voice signature; on my own page a picture
/// chosen is added to the album and a voice signature is recorded (both uploaded by SocialInfoManager).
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
    public UILabel LabelPhotos;             // the album's picture count
    public UILabel LabelVoice;              // the voice signature's seconds
    public UITexture PhotoTexture;          // the album's first picture

    private bool _voiceUploading;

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
        if (_voiceUploading && SocialInfoManager.instance.GetRecordAudioState(0) != SocialInfoManager.RecordState.InProgress)
        {
            _voiceUploading = false;
            if (SocialInfoManager.instance.GetRecordAudioState(0) == SocialInfoManager.RecordState.Success && LabelVoice != null)
                LabelVoice.text = SocialInfoManager.instance.VoiceSignLength.ToString();
        }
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
        Singleton<ClientSocket>.instance.SendMessage((ushort)Command.MSG_NOTICE, (int)Protocol.APP_XG_FRIEND_QUERY_USERINFO, nick);
    }

    /// <summary>My own page (the hub's "my info" button): my album and voice signature.</summary>
    void ShowMyInfo()
    {
        SocialInfoManager.instance.PlayerVIPLevel = UserMgr.getInstance.nVIPNew;
        Singleton<ClientSocket>.instance.SendMessage((ushort)Command.MSG_NOTICE, (int)Protocol.APP_XG_FRIEND_QUERY_USERINFO, UserMgr.getInstance.UserName);
    }

    /// <summary>USER_SOCIAL_INFO_ACK (5059): the player's place, voice signature and album.</summary>
    void USER_SOCIAL_INFO_ACK(Message msg)
    {
        msg.Clear();
        int result = 0, userIndex = 0, voiceSeconds = 0, count = 0;
        SocialInfoManager social = SocialInfoManager.instance;
        msg.Pop(ref result);
        if (result != 0) return;
        msg.Pop(ref userIndex).Pop(ref social.PlayerProvince).Pop(ref social.PlayerCity).Pop(ref social.PlayerDistrict)
           .Pop(ref social.PlayerVoice).Pop(ref voiceSeconds).Pop(ref count);
        social.PlayerPhotoUrl.Clear();
        for (int i = 0; i < count; i++)
        {
            string photo = string.Empty;
            msg.Pop(ref photo);
            social.PlayerPhotoUrl.Add(photo);
        }
        social.TargetUserID = userIndex.ToString();
        social.isPlayerIsMine = userIndex == UserMgr.getInstance.UserIndex;
        social.PlayerPhotoCount = count;   // another player's slots are his pictures; mine come from my VIP level
        social.PlayerHavePhotoCount = count;
        social.initSocialPhoto();
        if (LabelPhotos != null) LabelPhotos.text = count.ToString();
        if (LabelVoice != null) LabelVoice.text = voiceSeconds.ToString();
        if (count > 0 && PhotoTexture != null) StartCoroutine(LoadPhoto(social.GetPhotoCatalog() + social.PlayerPhotoUrl[0]));
    }

    System.Collections.IEnumerator LoadPhoto(string url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;
            if (www.error == null) PhotoTexture.mainTexture = www.texture;
        }
    }

    /// <summary>The album's add button: the picture chosen goes up as the photo and its small copy ("_s"); once both are
    /// stored the photo is announced (5062), and its answer fills the first free slot.</summary>
    void AddPhoto()
    {
        byte[] picture = PictureModel.singlen().imageStreaming;
        if (picture == null) return;
        SocialInfoManager social = SocialInfoManager.instance;
        social.selectedItem = social.PlayerHavePhotoCount;
        social.uploadPhotoCount = 0;
        string name = System.DateTime.Now.ToString("yyyyMMddHHmmss");
        string folder = "SocialDir/" + UserMgr.getInstance.UserIndex + "/Album";
        social.Upload_Request(picture, folder, name + ".jpg");
        social.Upload_Request(picture, folder, name + "_s.jpg");
    }

    /// <summary>UPLOAD_PHOTO_FINISH_ACK (5063): the photo is in the album.</summary>
    void MSG_OTHER_UPLOAD_PHOTO_ACK(Message msg)
    {
        SocialInfoManager social = SocialInfoManager.instance;
        msg.Clear();
        int result = 0;
        string file = string.Empty;
        msg.Pop(ref result);
        if (result != 0 || social[social.selectedItem] == null) return;
        msg.Pop(ref file);
        social.ShowPhoto(social.selectedItem, file);
        social.UpdateSocialPhoto();
        social.PlayerHavePhotoCount++;
        if (LabelPhotos != null) LabelPhotos.text = social.PlayerHavePhotoCount.ToString();
    }

    /// <summary>The voice signature button: pressed records (1-10 s), released uploads it (its length goes to the server).</summary>
    void VoiceSignStart()
    {
        SocialInfoManager.instance.RecordStart(10);
    }

    void VoiceSignEnd()
    {
        byte[] voice = SocialInfoManager.instance.RecordEnd();
        if (voice == null) return;
        SocialInfoManager.instance.TargetUserID = UserMgr.getInstance.UserIndex.ToString();
        SocialInfoManager.instance.Upload_Request(voice, "SocialDir/" + UserMgr.getInstance.UserIndex + "/Voice", "voice.txt", UserMgr.getInstance.UserName, true);
        _voiceUploading = true;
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
