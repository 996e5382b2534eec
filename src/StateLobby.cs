using UnityEngine;

/// <summary>
/// The dance lobby: the rooms of my channel (XG_ROOMALLINFO), creating one (XG_ROOMCREATE, as StateTask sends it) and
/// entering one (RM_INTO; the room screen handles the reply). Dialogs that spend money tell it to update the money shown.
/// </summary>
public class StateLobby : EventBehaviour
{
    public UILabel LabelGCash;
    public UILabel LabelMCash;
    public GameObject[] RoomItem;       // a row per room: its UILabel shows "number title (dancers)"

    private int _gcash;
    private int _mcash;
    private byte[] _roomNo = new byte[0];

    void Start()
    {
        _gcash = UserMgr.getInstance.GCash;
        _mcash = UserMgr.getInstance.MCash;
        ShowCash();
        Singleton<ClientSocket>.instance.SendMessage(700, (int)XG_BASE.XG_ROOMALLINFO_REQ);
    }

    /// <summary>Adds the changes (gold, diamonds) to the amounts shown.</summary>
    public void RefreshCash(int gcashChange, int mcashChange)
    {
        _gcash += gcashChange;
        _mcash += mcashChange;
        ShowCash();
    }

    private void ShowCash()
    {
        if (LabelGCash != null) LabelGCash.text = _gcash.ToString();
        if (LabelMCash != null) LabelMCash.text = _mcash.ToString();
    }

    //XG_ROOMALLINFO_ACK: i32 n, n x {u8 roomNo, str title, u8 roomType, u8 dancers, u8 playing}
    private void MSG_ROOMALLINFO_ACK(Message msg)
    {
        msg.Clear();
        int count = 0;
        msg.Pop(ref count);
        _roomNo = new byte[count];
        for (int i = 0; i < RoomItem.Length; i++)
        {
            RoomItem[i].SetActive(false);
        }
        for (int i = 0; i < count; i++)
        {
            string title = string.Empty;
            byte type = 0, dancers = 0, playing = 0;
            msg.Pop(ref _roomNo[i]).Pop(ref title).Pop(ref type).Pop(ref dancers).Pop(ref playing);
            if (i < RoomItem.Length)
            {
                RoomItem[i].SetActive(true);
                RoomItem[i].GetComponentInChildren<UILabel>().text = _roomNo[i] + " " + title + " (" + dancers + ")";
            }
        }
    }

    //选择房间
    private void SelectRoom(GameObject go)
    {
        int index = System.Array.IndexOf(RoomItem, go);
        if (index >= 0 && index < _roomNo.Length)
        {
            EnterRoom(_roomNo[index]);
        }
    }

    //创建房间
    private void CreateRoom()
    {
        Singleton<ClientSocket>.instance.SendMessage(700, (int)XG_BASE.XG_ROOMCREATE_REQ,
            UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_ROOM_NAME_1], string.Empty, 0);
        ModelLocator.getInstance.byRoomType = 0;
    }

    //XG_ROOMCREATEOK_ACK: i32 ret; 0 -> u8 roomNo, str title
    private void MSG_ROOMCREATEOK_ACK(Message msg)
    {
        msg.Clear();
        int ret = 0;
        byte roomNo = 0;
        msg.Pop(ref ret);
        if (ret != 0)
        {
            PromptDlg.getInstance.initSimpleByTag(LanguageKey.STATE_LOBBY_ROOMCREATEOK_ACK_TIP);
            return;
        }
        msg.Pop(ref roomNo);
        ModelLocator.getInstance.MyCreateRoom = true;
        EnterRoom(roomNo);
    }

    // The room's reply waits for the room screen, as StateGame's MSG_INTO_BEFORE_ACK does.
    private void EnterRoom(byte roomNo)
    {
        Singleton<ClientSocket>.instance.SendMessage(1000, (int)RM_BASE.RM_INTO_REQ, roomNo);
        Singleton<ClientSocket>.instance.still = true;
        ModelLocator.getInstance.PreState = State.StateLobby;
        Preload.PreloadScene(State.StateRoom);
    }

    private void GoToCommunityHall()
    {
        Preload.PreloadScene(State.StateCommunityHall);
    }
}
