using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Chat panel of the room: text lines in html containers, room text chat and voice messages. A line or a voice
/// message that arrives also shows over its sender's seat (StateRoom.ShowBubbleChat / OnDownloadCompleted). The room's
/// lines and the flowers sent are kept in the chat history (ChatHallManager, SqliteManager) as they arrive and read back
/// into the panel when it is first prepared.
/// </summary>
public class RoomChatDlg : EventBehaviour
{
    public enum ChatType
    {
        Current = 0,    // the room's own channel
    }

    /// <summary>Longest voice message in seconds.</summary>
    private const int MAX_RECORD_SEC = 10;

    public HtmlContainer[] chatContainers;      // one per ChatType
    public HtmlContainer publicChatContainer;   // lines of every channel
    public UICheckbox[] chatTypeFrames;         // channel tabs
    public UICheckbox[] chatTypeWords;          // tab captions
    public UISprite chatSignal;                 // "new private message" mark
    public UIInput InputText;
    public UISprite recordingLoudness;          // level meter shown while recording
    public AudioSource voiceSource;
    public StateRoom room;                      // the seats that show the bubbles

    private bool _recording;
    private bool _inited;

    /// <summary>
    /// Prepares the containers; StateRoom calls it before the panel was ever shown.
    /// </summary>
    public void Awake()
    {
        if (_inited) return;
        _inited = true;
        foreach (HtmlContainer container in chatContainers)
        {
            if (container != null && container.htmlParse == null)
                container.htmlParse = HtmlWord.ParseSimpleLine;
        }
        if (publicChatContainer != null && publicChatContainer.htmlParse == null)
            publicChatContainer.htmlParse = HtmlWord.ParseSimpleLine;
        ShowHistory();
    }

    /// <summary>The kept room lines (oldest first), then the flowers sent, from the history of earlier visits.</summary>
    void ShowHistory()
    {
        ChatHallManager hall = Singleton<ChatHallManager>.instance;
        hall.InitChatInfo();
        int room = (int)ChatHallManager.ChatKeys.Room;
        if (SqliteManager.instance.GetChatKeyList().Contains(room))
        {
            foreach (ChatHallManager.ChatHallData line in hall.GetChatInfo(room, null, ChatHallManager.toplimit))
                Chat(ChatType.Current, hall.GetUserInfo(line.userIndex).nickName + ":", line.sayText, 0, 0, 0);
        }
        foreach (int userIndex in SqliteManager.instance.GetUserIndexByFT())
        {
            string nick = SqliteManager.instance.GetUserInfo(userIndex).nickName;
            foreach (SendFlowerManager.SendFlower flower in SqliteManager.instance.GetAllSendList(userIndex))
                Chat(ChatType.Current, "-> " + nick + ":", FlowerText(flower.itemCode, flower.sendNumber), 0, 0, 0);
        }
    }

    static string FlowerText(int itemCode, int count)
    {
        ItemInformationManager.ItemInformation item = Singleton<ItemInformationManager>.instance[itemCode];
        return count + " x " + (item != null ? item.itemName : itemCode.ToString());
    }

    /// <summary>The user index of a player: as a list gave it, or from the user id the room names its dancers by
    /// (openappid_index); 0 when unknown.</summary>
    static int UserIndexOf(string nick)
    {
        PlayerInformationManagerNew.PlayerInformation info = PlayerInformationManagerNew.instance[nick];
        if (info != null && info.userindex != 0) return info.userindex;
        if (nick == UserMgr.getInstance.UserName) return UserMgr.getInstance.UserIndex;
        int index;
        return int.TryParse(nick.Substring(nick.IndexOf('_') + 1), out index) ? index : 0;
    }

    /// <summary>XG_SEND_FLOWER_ACK (785: to, item, count, ret): flowers sent are kept and shown as a line.</summary>
    void MSG_XG_SEND_FLOWER_ACK(Message msg)
    {
        msg.Clear();
        string to = string.Empty;
        int itemCode = 0, count = 0, ret = 0;
        msg.Pop(ref to).Pop(ref itemCode).Pop(ref count).Pop(ref ret);
        if (ret != 0) return;
        Awake();
        SqliteManager.instance.InsertFlowerInfo(UserIndexOf(to), to, 0, 0, itemCode, count, DateTime.Now, true);
        Chat(ChatType.Current, "-> " + to + ":", FlowerText(itemCode, count), 0, 0, 0);
    }

    /// <summary>
    /// Adds a line "nick content" to the channel's container and to the public one.
    /// vip, colour and flag go to the containers' parser as they are.
    /// </summary>
    public void Chat(ChatType type, string nick, string content, int vip, int colour, int flag)
    {
        string line = nick + content;
        HtmlContainer container = chatContainers[(int)type];
        if (container != null)
            container.AddElement(vip, colour, flag, line, false);
        if (publicChatContainer != null && publicChatContainer != container)
            publicChatContainer.AddElement(vip, colour, flag, line, false);
    }

    /// <summary>Opens the panel (sent as a message by StateRoom).</summary>
    void Inital()
    {
        Awake();
        if (chatSignal != null)
            chatSignal.enabled = false;
        PopupMask.popupCount++;
    }

    void CloseChatDlg()
    {
        gameObject.SetActive(false);
        ResetPopupMask();
    }

    /// <summary>
    /// Sends the typed text through the word filter to the room (1000/7) and clears the box; the room echoes it back
    /// to everyone.
    /// </summary>
    public void SendPublicChatContent(UIInput input)
    {
        if (input == null || string.IsNullOrEmpty(input.text) || input.text.Trim().Length == 0)
            return;
        Singleton<ClientSocket>.instance.SendMessage(1000, (int)RM_BASE.RM_CHATT_REQ, UserMgr.getInstance.filterProcess(input.text));
        input.text = string.Empty;
    }

    /// <summary>The panel's send button: the panel's own text box.</summary>
    void SendChatContent()
    {
        SendPublicChatContent(InputText);
    }

    /// <summary>RM_CHATT_ACK (1008: nick, relax, text): the line goes into the panel and over the sender's seat.</summary>
    void MSG_CHATT_ACK(Message msg)
    {
        msg.Clear();
        string nick = string.Empty, text = string.Empty;
        byte relax = 0;
        msg.Pop(ref nick).Pop(ref relax).Pop(ref text);
        Awake();
        Chat(ChatType.Current, nick + ":", text, 0, 0, 0);
        Singleton<ChatHallManager>.instance.AddRoomInfo(UserIndexOf(nick), nick, 0, 0, text, DateTime.Now, gameObject.activeInHierarchy);
        if (room != null)
            room.SendMessage("ShowBubbleChat", nick + ":" + text, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>RM_TALK_UPLOAD_ACK (1019: nick, file): another player's voice message is fetched, then its bubble shows.</summary>
    void MSG_RM_TALK_UPLOAD_ACK(Message msg)
    {
        msg.Clear();
        string nick = string.Empty, file = string.Empty;
        msg.Pop(ref nick).Pop(ref file);
        int index = Singleton<VoiceChatManager>.instance.DownloadFile(file);
        if (room != null) room.StartCoroutine(WaitDownload(nick, index));   // the panel itself may be closed
    }

    IEnumerator WaitDownload(string nick, int index)
    {
        while (Singleton<VoiceChatManager>.instance[index].state == VoiceChatManager.RecordState.InProgress)
            yield return null;
        if (Singleton<VoiceChatManager>.instance[index].state == VoiceChatManager.RecordState.Success)
            room.SendMessage("OnDownloadCompleted", nick + ":" + index, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Starts a line addressed to that player.</summary>
    public void SetPlayer(string nick)
    {
        if (string.IsNullOrEmpty(nick) || InputText == null) return;
        InputText.text = "@" + nick + " ";
    }

    /// <summary>A nickname in a chat line was touched.</summary>
    public void OnIconTouch(string touchPlayer)
    {
        SetPlayer(touchPlayer);
    }

    public void ResetPopupMask()
    {
        if (PopupMask.popupCount > 0)
            PopupMask.popupCount--;
    }

    /// <summary>
    /// Voice button: pressed starts recording, released sends the recording to the room's upload path.
    /// </summary>
    public void OnPress(bool pressed)
    {
        if (pressed)
        {
            Singleton<VoiceChatManager>.instance.RecordStart(MAX_RECORD_SEC);
            _recording = true;
            return;
        }
        if (!_recording) return;
        _recording = false;
        byte[] data = Singleton<VoiceChatManager>.instance.RecordEnd();
        if (data == null) return;
        string fileName = UserMgr.getInstance.UserIndex + "$" + Time.time + ".txt";
        Singleton<VoiceChatManager>.instance.Upload_Request(data, UserMgr.getInstance.strUploadPath, fileName);
    }

    /// <summary>Plays a received voice message.</summary>
    public void RecordPlay(int index)
    {
        VoiceChatManager.Record record = Singleton<VoiceChatManager>.instance[index];
        if (record == null || record.state != VoiceChatManager.RecordState.Success || voiceSource == null)
            return;
        voiceSource.clip = record.audioClip;
        voiceSource.Play();
    }

    /// <summary>Moves the level meter while recording.</summary>
    public void UpdateRecordingLoudness()
    {
        if (recordingLoudness == null) return;
        recordingLoudness.alpha = _recording ? Singleton<VoiceChatManager>.instance.loudnessRatio : 0f;
    }
}
