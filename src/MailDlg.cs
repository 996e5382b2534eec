/*
 * Drives the mail dialog. It opens and closes the list, compose and read panels, sends mail
 * requests through ClientSocket, and fills the UI from the MSG_ reply handlers. List replies may
 * arrive in several packets; their entries are merged into _DiMailInfo, and on the last packet
 * they are laid out in the grid, with m_nMailSub mapping each grid row to its dictionary key. Row
 * actions recover the row number from the clicked object's parent name and go through m_nMailSub
 * to reach the mail index. The read reply sets the m_b flags that ConfirmMailRead later acts on,
 * so a read reply must arrive before confirming.
 */
using Common.Localization;
using Common.Message;
using ShareProtocol;
using UnityEngine;

public class MailDlg : EventBehaviour
{
    private const int MAX_MailCOUNT = 50;

    public GameObject MailList;
    public GameObject MailCreate;
    public GameObject MailRead;

    public UIInput MailCreateTitle;
    public UIInput MailCreateSend;
    public UIInput MailCreateContent;

    public UILabel MailReadTitle;
    public UILabel MailReadWrite;
    public UILabel MailReadContent;

    public GridMailSel MailGrid;
    public GameObject PanelNotice;
    public GameObject PanelWaiting;
    public GameObject PanelInfo;
    public GameObject ExtendLobby;
    public UILabel NoticeText;

    /// <summary>
    /// One list entry as popped from the list reply; SetItemMailState treats a byIsRead of 1 as
    /// read and any other value as unread.
    /// </summary>
    private struct MailInfo
    {
        public int nMailIndex;
        public string strSenderNick;
        public string strMailTitle;
        public string strArriveDate;
        public int nItemcode;
        public byte byIsRead;
    }

    /// <summary>
    /// Per-row caches filled by SetItemMailTitle and SetItemMailState, indexed by grid row from 0
    /// to 49.
    /// </summary>
    private UILabel[] MailTitle = new UILabel[50];
    private UnityEngine.GameObject[] HasRead = new UnityEngine.GameObject[50];
    private UnityEngine.GameObject[] NotRead = new UnityEngine.GameObject[50];
    /// <summary>
    /// m_nMailSub[row] holds the _DiMailInfo key shown in that row, written when the final list
    /// packet is laid out.
    /// </summary>
    private int[] m_nMailSub = new int[50];

    /// <summary>
    /// Keyed by the server mail index; filled by MSG_ML_MAILLIST_ACK and emptied whenever the list
    /// is closed or all mail is deleted.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, MailInfo>  _DiMailInfo = new System.Collections.Generic.Dictionary<int, MailInfo>();

    /// <summary>
    /// Grid row of the mail whose delete is pending, used by MSG_ML_MAILDELETE_ACK to find the row
    /// object.
    /// </summary>
    private int nMailDelIndex;
    /// <summary>
    /// These flags are set by MSG_ML_MAILREAD_ACK from the reply's flag byte and are consumed by
    /// ConfirmMailRead.
    /// </summary>
    private bool m_bPayFor;
    private bool m_bAddFriend;
    private bool m_bGetAvatar;
    private bool m_bAgreeMarry;
    private bool m_bDivorce;
    private bool m_bCanMarry;
    private int m_nMailIndex;
    /// <summary>
    /// Mail index of the last read reply that carried an attachment, used by ConfirmMailRead for
    /// the payment or attachment request.
    /// </summary>
    private int m_nMailIndexRead;
    /// <summary>
    /// Running entry count across list packets; it is reset to 0 after the final packet.
    /// </summary>
    private int m_nMailSum;
    /// <summary>
    /// Grid row of the mail last clicked for reading, so the read reply can mark that row as read.
    /// </summary>
    private int m_nCurMail;
    private string m_sCoupleName = string.Empty;
    private string m_sAddFriendName = string.Empty;

    public StateGuide guide;

    void Start()
    {
    }

    /// <summary>
    /// In each frame where PopupMask.selected is set, the list is closed; ClosePopup does nothing
    /// once the list is hidden, so popupCount drops only once per open list.
    /// </summary>
    void Update()
    {
        if (!PopupMask.selected)
        {
            return;
        }

        ClosePopup();
    }

    /// <summary>
    /// Performs the same teardown as CloseMailList, but without the guide step.
    /// </summary>
    void ClosePopup()
    {
        if (MailList.activeSelf)
        {
            // Row 0 is kept. The loop runs childCount - 1 times and always destroys child 1,
            // because DestroyImmediate detaches it at once and the next row shifts into slot 1;
            // with 4 children, 3 rows are removed and child 0 stays.
            for (int i = MailGrid.transform.childCount, j = 1; j < i; j++)
            {
                DestroyImmediate(MailGrid.transform.GetChild(1).gameObject);
            }
            _DiMailInfo.Clear();
            MailList.SetActive(false);
            PopupMask.popupCount--;
        }
    }

    private void CloseMailList()
    {
        for (int i = MailGrid.transform.childCount, j = 1; j < i; j++)
        {
            DestroyImmediate(MailGrid.transform.GetChild(1).gameObject);
        }
        _DiMailInfo.Clear();
        MailList.SetActive(false);
        // When the new-player step is 9, closing the list shows the guide's tip.
        if (UserMgr.getInstance.NewPlayerStep == 9)
        {
            guide.ShowTipTool();
        }
       
        PopupMask.popupCount--;
    }

    private void CloseMailCreate()
    {
        MailCreate.SetActive(false);
    }

    private void CloseMailRead()
    {
        MailRead.SetActive(false);
    }

    /// <summary>
    /// Acts on the flags left by the last read reply. Each check is independent, so one confirm can
    /// send several requests, and the read panel is hidden afterwards in every case.
    /// </summary>
    private void ConfirmMailRead()
    {
        if (m_bAddFriend)
        {
            Singleton<ClientSocket>.instance.SendMessage(700, 23, new object[] { m_sAddFriendName });
        }

        if(m_bPayFor)
        {
            Singleton<ClientSocket>.instance.SendMessage(1500, 6, new object[] { m_nMailIndexRead, 1 });
        }

        // When the payment flag is set, the attachment claim is not sent here; the payment request
        // (1500, 6) above goes out instead.
        if (m_bGetAvatar && !m_bPayFor)
        {
            GetMailAttack(m_nMailIndexRead);
        }

        if (m_bAgreeMarry)
        {
            // Agree and divorce send the same message (3000, 4) with the couple name; only the
            // first byte differs, 0 for agree and 1 for divorce.
            Singleton<ClientSocket>.instance.SendMessage(3000, 4, new object[] { m_sCoupleName, (byte)0, (byte)1 });
        }

        if (m_bDivorce)
        {
            Singleton<ClientSocket>.instance.SendMessage(3000, 4, new object[] { m_sCoupleName, (byte)1, (byte)1 });
        }

        if (m_bCanMarry)
        {
            // The request (1000, 3) is sent only while in the room state; in every case the
            // previous state is saved, the current state becomes StateMarry and the scene preload
            // coroutine starts.
            if (ModelLocator.getInstance.CurState == State.StateRoom)
            {
                 Singleton<ClientSocket>.instance.SendMessage(1000, 3, new object[0]);
            }

            ModelLocator.getInstance.PreState = ModelLocator.getInstance.CurState;
            ModelLocator.getInstance.CurState = State.StateMarry;
            ModelLocator.getInstance.LoadName = "StateMarry";
            StartCoroutine(Preload.PreloadScene());
        }

        MailRead.SetActive(false);
    }

    /// <summary>
    /// The first prompt is shown for every result. Results 0 to 5 then show a further prompt, and
    /// any other result leaves only the first one.
    /// </summary>
    private void MSG_SH_PAYBILL_ACK(Message msg)
    {
        msg.Clear();

        int nRes = 0;
        int nParam = 0;
        byte bState = 0;

        msg.Pop(ref nRes);
        PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_SH_PAYBILL_ACK_TIP1], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);

        if (nRes == 0)
        {
            int nPrice = 0;
            int nRemainPoint = 0;

            // Only a zero result carries the extra fields, popped in wire order: parameter, state,
            // price, remaining points.
            msg.Pop(ref nParam).Pop(ref bState).Pop(ref nPrice).Pop(ref nRemainPoint);

            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_SH_PAYBILL_ACK_TIP2], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);

            // A purchase with a price above zero is recorded as coin spent, together with the
            // remaining balance.
            if (nPrice > 0)
            {
                DCCoin.lost("代付商品", nPrice, nRemainPoint);
            }
        }
        else if (nRes == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_SH_PAYBILL_ACK_TIP3], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_SH_PAYBILL_ACK_TIP4], new Vector3(0,90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 3)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_SH_PAYBILL_ACK_TIP5], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 4)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_SH_PAYBILL_ACK_TIP6], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 5)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_SH_PAYBILL_ACK_TIP7], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }

    }

    /// <summary>
    /// The waiting panel stays up until the list reply hides it, and the pending sender name is
    /// cleared so a later compose starts empty.
    /// </summary>
    private void OpenMailList()
    {
        MailList.SetActive(true);
        Singleton<ClientSocket>.instance.SendMessage(1800, 0, new object[0]);

        PanelWaiting.SetActive(true);

        ModelLocator.getInstance.MailSender = string.Empty;

        ExtendLobby.SetActive(false);
    }

    /// <summary>
    /// The pending sender name must be copied into the recipient box before it is cleared below;
    /// closing the list here also decrements popupCount and empties the dictionary.
    /// </summary>
    private void OpenMailCreate()
    {
        MailCreate.SetActive(true);

        MailCreateSend.text = ModelLocator.getInstance.MailSender;
        
        MailCreateTitle.text = string.Empty;
        MailCreateContent.text = string.Empty;

        CloseMailList();
        ModelLocator.getInstance.MailSender = string.Empty;
        if (PanelInfo != null)
        {
            PanelInfo.SetActive(false);
        }
    }

    private void OpenMailRead()
    {
        MailRead.SetActive(true);
    }

    /// <summary>
    /// Nothing is deleted here. The notice panel only receives this object and the method name
    /// DeleteAllMail; the deletion requests are sent only from DeleteAllMail.
    /// </summary>
    private void DelAllMail()
    {
        PanelNotice.SetActive(true);

        PanelNotice.GetComponent<NoticeDlg>().TempPanel = gameObject;

        PanelNotice.SendMessage("SetFunctionName", "DeleteAllMail");
        NoticeText.text = UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_DEL_ALL_MAIL_TIP];
    }

    private void DeleteAllMail()
    {
        PanelWaiting.SetActive(true);
        // Sends (1800, 8) followed by (1800, 12); the same trailing (1800, 12) also follows the
        // read, delete and attachment requests.
        Singleton<ClientSocket>.instance.SendMessage(1800, 8, new object[0]);

        Singleton<ClientSocket>.instance.SendMessage(1800, 12, new object[0]);
    }

    /// <summary>
    /// The row number is the text after the first underscore in the parent's name, so a parent
    /// named EventMail_3 gives row 3. int.Parse throws if that part is not a number, and a row with
    /// no dictionary entry sends nothing.
    /// </summary>
    private void ReadMailContent(GameObject go)
    {
        string sGoName = go.transform.parent.name;
        string[] sName = sGoName.Split('_');
        int nIndex = int.Parse(sName[1]);
        // Stored before the request so that MSG_ML_MAILREAD_ACK can mark this row as read.
        m_nCurMail = nIndex;

        if (_DiMailInfo.ContainsKey(m_nMailSub[nIndex]))
        {
            PanelWaiting.SetActive(true);

            int nMailIndex = _DiMailInfo[m_nMailSub[nIndex]].nMailIndex;

            Singleton<ClientSocket>.instance.SendMessage(1800, 2, new object[] { nMailIndex });

            Singleton<ClientSocket>.instance.SendMessage(1800, 12, new object[0]);
        }
    }

    /// <summary>
    /// Opens compose prefilled as a reply: the recipient is the row's sender, and the title is the
    /// localized prefix followed by the original title. Because entries are keyed by their own mail
    /// index, looking up nMailIndex returns the same entry.
    /// </summary>
    private void RetrunMailContent(GameObject go)
    {
        string sGoName = go.transform.parent.name;
        string[] sName = sGoName.Split('_');
        int nIndex = int.Parse(sName[1]);

        if (_DiMailInfo.ContainsKey(m_nMailSub[nIndex]))
        {
            int nMailIndex = _DiMailInfo[m_nMailSub[nIndex]].nMailIndex;
            MailCreate.SetActive(true);
            MailCreateSend.text = _DiMailInfo[nMailIndex].strSenderNick;
            MailCreateTitle.text = UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_RETRUN_MAIL_CONTENT_TIP] + _DiMailInfo[nMailIndex].strMailTitle;
            MailCreateContent.text = string.Empty;

            CloseMailList();
        }
    }

    private GameObject SingleMail;

    /// <summary>
    /// Only remembers the clicked object and asks for confirmation; DeleteSingleMail later does the
    /// work using SingleMail.
    /// </summary>
    private void DeleteMailContent(GameObject go)
    {
        SingleMail = go;

        PanelNotice.SetActive(true);

        PanelNotice.GetComponent<NoticeDlg>().TempPanel = gameObject;

        PanelNotice.SendMessage("SetFunctionName", "DeleteSingleMail");
        NoticeText.text = UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_DELETE_MAIL_CONTENT_TIP];
    }

    private void DeleteSingleMail()
    {
        string sGoName = SingleMail.transform.parent.name;
        string[] Name = sGoName.Split('_');
        int nIndex = int.Parse(Name[1]);

        if (_DiMailInfo.ContainsKey(m_nMailSub[nIndex]))
        {
            PanelWaiting.SetActive(true);

            int nMailIndex = _DiMailInfo[m_nMailSub[nIndex]].nMailIndex;
            Singleton<ClientSocket>.instance.SendMessage(1800, 6, new object[] { nMailIndex });
            // Saved for MSG_ML_MAILDELETE_ACK, which finds the row object by this number.
            nMailDelIndex = nIndex;

            Singleton<ClientSocket>.instance.SendMessage(1800, 12, new object[0]);
        }
    }

    private void GetMailAttack(int nMailIndex)
    {
        PanelWaiting.SetActive(true);

        Singleton<ClientSocket>.instance.SendMessage(1800, 10, new object[] { nMailIndex });

        Singleton<ClientSocket>.instance.SendMessage(1800, 12, new object[0]);
    }

    /// <summary>
    /// Title and body pass through filterProcess before sending, while the recipient nick is sent
    /// as typed.
    /// </summary>
    private void SubmitMailContent()
    {
        string nick = MailCreateSend.text;
        string text = MailCreateTitle.text;
        string body = MailCreateContent.text;

        PanelWaiting.SetActive(true);

        Singleton<ClientSocket>.instance.SendMessage(1800, 4, new object[] { nick, UserMgr.getInstance.filterProcess(text), UserMgr.getInstance.filterProcess(body) });
    }

    /// <summary>
    /// Each packet starts with an entry count and a marker: 1 means more packets follow and 0 means
    /// this is the last. Entries are upserted by mail index, so a repeated index replaces the older
    /// entry. On the last packet, the total is sent to the grid and every dictionary entry is
    /// written to rows 0, 1, 2 and so on in enumeration order. For example, packets of 30 (marker
    /// 1) and 15 (marker 0) give SetGridSort(45) and fill rows 0 to 44.
    /// </summary>
    private void MSG_ML_MAILLIST_ACK(Message msg)
    {
        msg.Clear();

        int nCount = 0;
        byte byMarker = 0;
        int nMailIndex = 0;
        string strSenderNick = string.Empty;
        string strMailTitle = string.Empty;
        string strArriveDate = string.Empty;
        int nItemcode = 0;
        byte byIsRead = 0;

        msg.Pop(ref nCount).Pop(ref byMarker);

        for (int i = 0; i < nCount; i++)
        {
            MailInfo mailInfo = new MailInfo();

            // Field order on the wire is index, sender, title, arrival date, item code, read byte.
            msg.Pop(ref nMailIndex).Pop(ref strSenderNick).Pop(ref strMailTitle).Pop(ref strArriveDate).Pop(ref nItemcode).Pop(ref byIsRead);

            mailInfo.nMailIndex = nMailIndex;
            mailInfo.strSenderNick = strSenderNick;
            mailInfo.strMailTitle = strMailTitle;
            mailInfo.strArriveDate = strArriveDate;
            mailInfo.nItemcode = nItemcode;
            mailInfo.byIsRead = byIsRead;

            if (!_DiMailInfo.ContainsKey(nMailIndex))
            {
                _DiMailInfo.Add(nMailIndex, mailInfo);
            }
            else
            {
                _DiMailInfo[nMailIndex] = mailInfo;
            }
            // After the loop, m_nMailIndex holds the last index in the packet.
            m_nMailIndex = nMailIndex;
        }

        // With any marker other than 0 or 1, the entries are stored but neither counted nor laid
        // out; the waiting panel is still hidden.
        if (byMarker == 1)
        {
            m_nMailSum += nCount;
        }
        else if (byMarker == 0)
        {
            m_nMailSum += nCount;

            //刷新容器的数量
            MailGrid.SendMessage("SetGridSort", m_nMailSum);

            int nSub = 0;
            foreach (int key in _DiMailInfo.Keys)
            {
                if (_DiMailInfo.ContainsKey(key))
                {
                    SetItemMailTitle(nSub, _DiMailInfo[key].strMailTitle);
                    SetItemMailState(nSub, _DiMailInfo[key].byIsRead);
                    // Records which dictionary key this row shows, so clicks on the row map back
                    // to the mail.
                    m_nMailSub[nSub] = key;
                    ++nSub;
                }
            }
            // Reset so the next list request counts from zero.
            m_nMailSum = 0;
        }
        PanelWaiting.SetActive(false);
    }

    /// <summary>
    /// The confirm flags and couple name are cleared first so a previous mail's actions never carry
    /// over; m_bGetAvatar is cleared only on a zero result. byFlag 2 sets the payment flag, 4 sets
    /// the friend request to the sender, 5 sets agree or divorce depending on couple state, 6 sets
    /// the marry switch, and 7 resets couple state to 0.
    /// </summary>
    private void MSG_ML_MAILREAD_ACK(Message msg)
    {
        PanelWaiting.SetActive(false);

        msg.Clear();


        m_bPayFor = false;
        m_bAddFriend = false;
        m_bDivorce = false;
        m_bAgreeMarry = false;
        m_bCanMarry = false;
        m_sCoupleName = string.Empty;

        int nMailIndex = 0;
        int nRes = 0;
        string strContent = string.Empty;
        int nItemCode = 0;
        short sNum = 0;
        string strFriendNick = string.Empty;
        byte byFlag = 0;
        string strShopAvatar = string.Empty;
        ushort nItemSID = 0;

        msg.Pop(ref nMailIndex).Pop(ref nRes);

        if (nRes == 0)
        {
            OpenMailRead();

            m_bGetAvatar = false;
            msg.Pop(ref strContent).Pop(ref nItemCode).Pop(ref sNum).Pop(ref strFriendNick).Pop(ref byFlag);
            // An item code of int.MaxValue means the reply has no attachment fields; any other
            // code is followed by two more fields and enables the attachment claim.
            if (nItemCode != int.MaxValue)
            {
                msg.Pop(ref strShopAvatar).Pop(ref nItemSID);
                m_bGetAvatar = true;
                m_nMailIndexRead = nMailIndex;
                // Items with bigType 1 are recorded as gained, with smallType rendered as a
                // ToolPart name; a count of -1 is recorded as 1.
                if (Singleton<ItemInformationManager>.instance[nItemCode].bigType == 1)
                {
                    string id = nItemCode.ToString();
                    string kit = ((ToolPart)Singleton<ItemInformationManager>.instance[nItemCode].smallType).ToString();
                    int num;
                    if (sNum == -1)
                    {
                        num = 1;
                    }
                    else
                    {
                        num = sNum;
                    }
                    DCItem.get(id, kit, num, "邮件收取");
                }
            }

            if (_DiMailInfo.ContainsKey(nMailIndex))
            {
                MailReadTitle.text = _DiMailInfo[nMailIndex].strMailTitle;
                MailReadWrite.text = _DiMailInfo[nMailIndex].strSenderNick;

                // When the item code has item information, its name is appended to the body text.
                if (Singleton<ItemInformationManager>.instance[nItemCode] != null)
                {
                    MailReadContent.text = strContent + Singleton<ItemInformationManager>.instance[nItemCode].itemName;
                }
                else
                {
                    MailReadContent.text = strContent;
                }

                // Marks the row clicked in ReadMailContent as read.
                SetItemMailState(m_nCurMail, 1);
            }

            if (byFlag == 2)
            {
                m_bPayFor = true;
            }

            if (byFlag == 4)
            {
                m_bAddFriend = true;
                m_sAddFriendName = _DiMailInfo[nMailIndex].strSenderNick;
            }

            if (byFlag == 5)
            {
                // The couple nick is the part of the displayed title before the first '-'. A title
                // "Nick-rest" gives "Nick", and a title without '-' gives the whole title; the
                // nick is stored both here and in UserMgr.
                UserMgr.getInstance.strCoupleNick = m_sCoupleName = MailReadTitle.text.Split('-')[0];
                // Couple state 0 prepares an agree and 2 prepares a divorce; any other state sets
                // neither.
                if(UserMgr.getInstance.byCoupleState == 0)
                {
                    m_bAgreeMarry = true;
                }
                else if (UserMgr.getInstance.byCoupleState == 2)
                {
                    m_bDivorce = true;
                }
            }

            if (byFlag == 6)
            {
                m_bCanMarry = true;
                
                UserMgr.getInstance.strCoupleNick = m_sCoupleName = MailReadTitle.text.Split('-')[0];
                UserMgr.getInstance.byCoupleState = 1;
            }

            if (byFlag == 7)
            {
                UserMgr.getInstance.byCoupleState = 0;
            }
        }
        else if (nRes == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_ML_MAILREAD_ACK_TIP1], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_ML_MAILREAD_ACK_TIP2], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
    }

    /// <summary>
    /// The compose panel closes for every result, failures included, and results 0 to 6 each pick a
    /// prompt.
    /// </summary>
    private void MSG_ML_MAILPOST_ACK(Message msg)
    {
        PanelWaiting.SetActive(false);

        MailCreate.SetActive(false);

        msg.Clear();

        int nRes = 0;

        msg.Pop(ref nRes);

        if (nRes == 0)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_361], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_362], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_363], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 3)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_364], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 4)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_365], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 5)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_366], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 6)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_367], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
    }

    /// <summary>
    /// On success, the row is found by the stored row number rather than the popped mail index,
    /// destroyed if found, and the grid is repositioned. The dictionary and m_nMailSub stay
    /// unchanged until the next list reply.
    /// </summary>
    private void MSG_ML_MAILDELETE_ACK(Message msg)
    {
        PanelWaiting.SetActive(false);

        msg.Clear();

        int nMailIndex = 0;
        int nRes = 0;

        msg.Pop(ref nMailIndex).Pop(ref nRes);

        if (nRes == 0)
        {
            GameObject go = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelMailList/GridMailSel/Grid/EventMail_" + nMailDelIndex);

            if (go != null)
            {
                DestroyImmediate(go);
            }
            RefreshMailList();
        }
        else if (nRes == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_368], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_369], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
    }

    /// <summary>
    /// Any non-negative result counts as success: it shows a prompt, removes every row except child
    /// 0 and clears the dictionary. A negative result shows an error prompt.
    /// </summary>
    private void MSG_ML_MAILDELETEALL_ACK(Message msg)
    {


        PanelWaiting.SetActive(false);

        msg.Clear();

        int nRes = 0;

        msg.Pop(ref nRes);

        if (nRes >= 0)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_ML_MAILDELETEALL_ACK_TIP], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);

            for (int i = MailGrid.transform.childCount, j = 1; j < i; j++)
            {
                DestroyImmediate(MailGrid.transform.GetChild(1).gameObject);
            }

            _DiMailInfo.Clear();
        }
        else
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_370], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
    }

    /// <summary>
    /// The waiting panel is hidden first in all cases; results 0 to 6 each show a prompt, and other
    /// values show nothing.
    /// </summary>
    private void MSG_ML_MAILGETATTACH_ACK(Message msg)
    {
        PanelWaiting.SetActive(false);

        msg.Clear();

        int nMailIndex = 0;
        int nRes = 0;

        msg.Pop(ref nMailIndex).Pop(ref nRes);

        if (nRes == 0)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_371], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_372], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_373], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 3)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_374], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 4)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_375], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 5)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_376], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 6)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_377], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }


    }

    /// <summary>
    /// 显示每封邮件的标题
    /// </summary>
    private void SetItemMailTitle(int index, string title)
    {
        // The label is looked up by path, and GameObject.Find returns only active objects, so the
        // row and its label must be active to be found.
        MailTitle[index] = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelMailList/GridMailSel/Grid/EventMail_" + index + "/LabelTitle").GetComponent<UILabel>();
        MailTitle[index].text = title;
    }

    /// <summary>
    /// 已读/未读标志的切换
    /// </summary>
    private void SetItemMailState(int index, byte byIsRead)
    {
        // GameObject.Find skips inactive objects, so usually only the marker currently shown is
        // found. The branches below use the found marker's parent to activate its sibling, then
        // find it again so both references are set. For example, a row showing HasRead finds
        // NotRead as null, activates and re-finds NotRead, and then byIsRead 0 hides HasRead and
        // shows NotRead.
        HasRead[index] = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelMailList/GridMailSel/Grid/EventMail_" + index + "/HasRead");
        NotRead[index] = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelMailList/GridMailSel/Grid/EventMail_" + index + "/NotRead");

        if (HasRead[index] != null)
        {
            for (int i = 0; i < (HasRead[index].transform.parent.childCount); i++)
            {
                Transform child = HasRead[index].transform.parent.GetChild(i);
                if (child.name == "NotRead")
                {
                    child.gameObject.SetActive(true);
                    NotRead[index] = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelMailList/GridMailSel/Grid/EventMail_" + index + "/NotRead");
                }

            }
        }
        else if (NotRead[index] != null)
        {
            for (int i = 0; i < (NotRead[index].transform.parent.childCount); i++)
            {
                Transform child = NotRead[index].transform.parent.GetChild(i);
                if (child.name == "HasRead")
                {
                    child.gameObject.SetActive(true);
                    HasRead[index] = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelMailList/GridMailSel/Grid/EventMail_" + index + "/HasRead");
                }
            }
        }

        // Only 1 counts as read; any other byte shows the unread marker.
        if (byIsRead == 1)
        {
            HasRead[index].SetActive(true);
            NotRead[index].SetActive(false);
        }
        else
        {
            HasRead[index].SetActive(false);
            NotRead[index].SetActive(true);
        }
    }

    /// <summary>
    /// Asks the grid to reposition its rows after a row has been removed.
    /// </summary>
    private void RefreshMailList()
    {
        MailGrid.Reposition();
    }

    /// <summary>
    /// Pops the result, nick, and source and target states. On success, source 0 to target 1 sets
    /// couple state 1 and source 1 to target 1 sets it to 0, each with a prompt; other state pairs
    /// show nothing. Results 1 to 5 each show a prompt.
    /// </summary>
    private void MSG_MG_MRGACP_ACK(Message msg)
    {
        int nRes = 0;
        string sNickName = string.Empty;
        byte bySrcState = 0;
        byte byDstState = 0;

        msg.Pop(ref nRes).Pop(ref sNickName).Pop(ref bySrcState).Pop(ref byDstState);

        if (nRes == 0)
        {
            if(bySrcState == 0 && byDstState == 1)
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_MG_MRGACP_ACK_TIP1], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
                UserMgr.getInstance.byCoupleState = 1;
            }
            else if(bySrcState == 1 && byDstState == 1)
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_MG_MRGACP_ACK_TIP2], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
                UserMgr.getInstance.byCoupleState = 0;
            }
        }
        else if (nRes == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_MG_MRGACP_ACK_TIP3], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_MG_MRGACP_ACK_TIP4], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 3)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_MG_MRGACP_ACK_TIP5], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 4)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_MG_MRGACP_ACK_TIP6], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nRes == 5)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_MG_MRGACP_ACK_TIP7], new Vector3(0, 90.0f, -250), PanelNotice.transform.parent.gameObject);
        }
    }
}
