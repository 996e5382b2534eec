using UnityEngine;

/// <summary>
/// The player-profile dialog with its picture tools (camera, cut window, file browser, photo
/// list). Its parts reach it through senglen(); UploadDataFail comes from upload threads, so the
/// notice is shown on the next frame.
/// </summary>
public class PlayerInfo : MonoBehaviour
{
    private static PlayerInfo _instance;

    public GameObject PlayerInfoIcon;       // the avatar (UIExTexture)
    public GameObject PanelCamera;
    public GameObject PanelCutWindow;
    public GameObject PanelFileBrowser;
    public GameObject PanelListView;
    public GameObject[] UploadFailNotices;  // [0] voice signature, [1] photo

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
}
