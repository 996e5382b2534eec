/*
 * Drives a redemption and VIP reward panel. On start it requests VIP info over ClientSocket and
 * shows the UCVIP panel only when the platform name matches. The ACK handlers take a Message, read
 * its fields in a fixed order, and update the buttons, popups, title and UserMgr fields. Typing a
 * code and pressing redeem sends the code, and the reply picks a localized notice. Each claim
 * method sends its claim request and then refresh requests, and disables the button's collider; a
 * later info reply decides whether it is enabled again.
 */
using UnityEngine;

/// <summary>
/// The ACK methods take the server reply as a Message. The rest are public handlers for the panel's
/// buttons.
/// </summary>
public class ExchangeDialog : EventBehaviour
{
    public GameObject UCVIP;
    public GameObject XWVIP;
    public Transform XWVIPButton;
    public Transform XWVIPPopUp;
    public Transform UCVIPButton;
    public Transform UCVIPPopUp;
    /// <summary>
    /// 领取的兑换码
    /// </summary>
    [HideInInspector]
    public string exchangeCode;
    /// <summary>
    /// The text is read only at the moment OnXGGetTypePrizeReq runs.
    /// </summary>
    public UIInput InputCode;     // the code the player types

    //文本
    public UILabel VIPTitle;

    void Start()
    {
        //发送GET_VIP_INFO_REQ
        Singleton<ClientSocket>.instance.SendMessage((short)4800, (byte)0);

        // This is an exact string comparison. Any other platform name hides the UCVIP panel.
        if (Singleton<Platform>.instance.platform.platformName == "UC")
        {
            UCVIP.SetActive(true);
        }
        else
        {
            UCVIP.SetActive(false);
        }

        

    }

    public void OnXGGetTypePrizeReq()
    {
        // The typed text is kept in exchangeCode and sent unchanged, so empty text is sent as an
        // empty string.
        exchangeCode = InputCode.text;
        //发送兑换领取消息
        Singleton<ClientSocket>.instance.SendMessage((short)SocketReqMsg.CMD_MSG, (byte)CmdMSG.XG_GET_TYPEPRIZE_REQ, (byte)0, exchangeCode);
    }

    public void OnXGGetTypePrizeAck(Message message)
    {
        message.Clear();
        byte byType = 0; int idex = 0;
        // Fields must be popped in the order the reply carries them: first the type byte, then the
        // result index that selects the notice.
        message.Pop(ref byType).Pop(ref idex);

        // There are six localized notices, indexed by result. Entry 0 is a format string that gets
        // the item name on success.
        string[] str = new string[]
        {
            UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_NOTICE_1],
            UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_NOTICE_2],
            UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_NOTICE_3],
            UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_NOTICE_4],
            UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_NOTICE_5],
            UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_NOTICE_6]
        };

        // Prize details follow only when the result is 0. For any other result nothing more is
        // read.
        if (idex == 0)
        {
            int ndcid = 0; int nPropid = 0; int nCount = 0; int nPrizeType = 0;
            message.Pop(ref ndcid).Pop(ref nPropid).Pop(ref nCount).Pop(ref nPrizeType);
            //领取道具成功显示的物品信息
            ItemInformationManager.ItemInformation info = Singleton<ItemInformationManager>.instance[nPropid];
            // If the item id is unknown, str[0] is shown with its placeholder still in it.
            if (info != null)
            {
                // Fills the placeholder in the success notice with the granted item's name.
                str[0] = string.Format(str[0], info.itemName);
            }

            //发送刷新玩家背包和道具请求
            Singleton<ClientSocket>.instance.SendMessage((short)4500, (byte)4);

        }
        // Clamp keeps any result inside the six notices. For example, idex 3 shows NOTICE_4, idex
        // 9 shows NOTICE_6, and idex -2 shows NOTICE_1 unformatted, because formatting only ran
        // for 0.
        PromptDlg.getInstance.init(str[Mathf.Clamp(idex, 0, str.Length - 1)], new Vector3(0, 90, -250), gameObject, 0, 0, null);

    }

    /// <summary>
    /// VIP奖励
    /// </summary>
    /// <param name="msg"></param>
    public void GET_VIP_INFO_ACK(Message msg)
    {
        msg.Clear();
        byte byVip = 0; int idx = 0; string vipStatus = string.Empty; byte XWHad = 0;
        byte count = 0; int itemId = 0; int itemMax = 0; int itemMin = 0; byte UCvipLevel = 0;
        byte platformVIP = 0; byte UCHad = 0; byte UCCount = 0; byte UCSelect = 0;
        // The read order must match the reply layout. The vipStatus string and the XWHad byte sit
        // between the index and the item count.
        msg.Pop(ref byVip).Pop(ref idx).Pop(ref vipStatus).Pop(ref XWHad).Pop(ref count);
        UserMgr.getInstance.byVIP = byVip;
        // Each of the count entries is three ints. They are read only to advance the message; each
        // pass overwrites the same locals.
        for (int i = 0; i < count; i++)
        {
            msg.Pop(ref itemId).Pop(ref itemMax).Pop(ref itemMin);
        }
        msg.Pop(ref UCvipLevel).Pop(ref platformVIP).Pop(ref UCHad).Pop(ref UCCount);
        // With platformVIP 0 the stored level is 0. A nonzero platformVIP copies UCvipLevel when
        // it is 1 or 2; any other level leaves byPlatformVIP at its previous value.
        if (platformVIP==0)
            UserMgr.getInstance.byPlatformVIP = 0;
        else if (UCvipLevel==1)
            UserMgr.getInstance.byPlatformVIP = 1;
        else if (UCvipLevel==2)
            UserMgr.getInstance.byPlatformVIP = 2;

        // Two blocks of UCCount item triples surround the UCSelect byte, and both are sized by the
        // same UCCount.
        for (int j = 0; j < UCCount; j++)
        {
            msg.Pop(ref itemId).Pop(ref itemMax).Pop(ref itemMin);
        }
        msg.Pop(ref  UCSelect);


        for (int k = 0; k < UCCount; k++)
        {
            msg.Pop(ref itemId).Pop(ref itemMax).Pop(ref itemMin);
        }

        //设置小微VIP领取状态
        if (UserMgr.getInstance.byVIP == 0)
        {
            // byVIP 0 means no VIP level. The popup replaces the button, which is also disabled.
            XWVIPButton.Find("Label").GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_BUTTON_TIP1];
            XWVIPButton.GetComponent<BoxCollider>().enabled = false;
            XWVIPPopUp.gameObject.SetActive(true);
            XWVIPButton.gameObject.SetActive(false);
        }
        else
        {
            // XWHad 0 shows TIP2 with the collider off, and 1 shows TIP1 with it on. Any other
            // value leaves the button as it was.
            if (XWHad == 0)
            {
                XWVIPButton.Find("Label").GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_BUTTON_TIP2];
                XWVIPButton.GetComponent<BoxCollider>().enabled = false;
                XWVIPPopUp.gameObject.SetActive(false);
                XWVIPButton.gameObject.SetActive(true);
            }
            else if (XWHad == 1)
            {
                XWVIPButton.Find("Label").GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_BUTTON_TIP1];
                XWVIPButton.GetComponent<BoxCollider>().enabled = true;
                XWVIPPopUp.gameObject.SetActive(false);
                XWVIPButton.gameObject.SetActive(true);
            }
        }

        //设置UCVIP领取状态
        if (platformVIP == 0)
        {
            // The UC branch mirrors the XW one, keyed on platformVIP and UCHad instead of byVIP
            // and XWHad.
            UCVIPButton.Find("Label").GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_BUTTON_TIP2];
            UCVIPButton.GetComponent<BoxCollider>().enabled = false;
            UCVIPPopUp.gameObject.SetActive(true);
            UCVIPButton.gameObject.SetActive(false);
        }
        else
        {
            if (UCHad == 0)
            {
                UCVIPButton.Find("Label").GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_BUTTON_TIP2];
                UCVIPButton.GetComponent<BoxCollider>().enabled = false;
                UCVIPPopUp.gameObject.SetActive(false);
                UCVIPButton.gameObject.SetActive(true);
            }
            else if (UCHad == 1)
            {
                UCVIPButton.Find("Label").GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_BUTTON_TIP1];
                UCVIPButton.GetComponent<BoxCollider>().enabled = true;
                UCVIPPopUp.gameObject.SetActive(false);
                UCVIPButton.gameObject.SetActive(true);
            }
        }


        //设置VIP头衔
        switch (byVip)
        {
            // Level 0 and any value above 4 leave VIPTitle unchanged.
            case 0:
                break;
            case 1:
                VIPTitle.text = UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_VIP_TITLE_1];
                break;
            case 2:
                VIPTitle.text = UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_VIP_TITLE_2];
                break;
            case 3:
                VIPTitle.text = UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_VIP_TITLE_3];
                break;
            case 4:
                VIPTitle.text = UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_VIP_TITLE_4];
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 领取小微VIP奖励
    /// </summary>
    public void lingquXW()
    {
        //发送领取小微VIP请求
        Singleton<ClientSocket>.instance.SendMessage((short)4800, (byte)2);
        // After the claim, the info request is sent again so GET_VIP_INFO_ACK can reset the button
        // states from the server's view.
        Singleton<ClientSocket>.instance.SendMessage((short)4800, (byte)0);
        //发送重新获取VIP信息请求
        Singleton<ClientSocket>.instance.SendMessage((short)1800, (byte)12);
        // The collider is disabled at once, so repeated taps cannot send more claims before the
        // replies arrive.
        XWVIPButton.GetComponent<BoxCollider>().enabled = false;

    }

    /// <summary>
    /// 领取UC奖励
    /// </summary>
    public void lingquUCPop()
    {
        // Only records the selection in UserMgr; no message is sent here.
        UserMgr.getInstance.byVIPSelect = 1;
    }

    public void lingquUC()
    {
        //发送领取UC奖励请求
        Singleton<ClientSocket>.instance.SendMessage((short)4800, (byte)10, UserMgr.getInstance.byPlatformVIP);
        Singleton<ClientSocket>.instance.SendMessage((short)4800, (byte)0);
        //发送重新获取VIP信息请求
        Singleton<ClientSocket>.instance.SendMessage((short)1800, (byte)12);
        // Same immediate disable as in lingquXW, for the UC button.
        UCVIPButton.GetComponent<BoxCollider>().enabled = false;
    }

    /// <summary>
    /// 领取小微VIP奖励
    /// </summary>
    /// <param name="message"></param>
    public void GET_VIP_REWARD_ACK(Message message)
    {
        message.Clear();
        byte wr = 0;
        // This reply carries a single result byte.
        message.Pop(ref wr);

        switch (wr)
        {
            case 0:
                // The item name comes from VIPManager.nGifts at index byVIP, so it relies on the
                // level stored by the last info reply.
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_REWARD_TIP1] + Singleton<ItemInformationManager>.instance[Singleton<VIPManager>.instance.nGifts[(int)UserMgr.getInstance.byVIP]].itemName, new Vector3(0, 90, -250), gameObject, 0, 0, null);
                // On success the label switches to TIP2. The collider stays disabled from
                // lingquXW.
                XWVIPButton.Find("Label").GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_BUTTON_TIP2];
                break;

            case 1:
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_REWARD_TIP2], new Vector3(0, 90, -250), gameObject, 0, 0, null);
                break;

            case 2:
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_REWARD_TIP3], new Vector3(0, 90, -250), gameObject, 0, 0, null);
                break;

            // Any other result shows no prompt.
            default:
                break;
        }

    }

    /// <summary>
    /// 领取UC奖励
    /// </summary>
    /// <param name="message"></param>
    public void GET_UC_VIP_REWARD_ACK(Message message)
    {
        message.Clear();
        byte tmp = 0; byte wr = 0;
        // The first byte is skipped over; the result is the second byte.
        message.Pop(ref tmp).Pop(ref wr);

        switch (wr)
        {
            case 0:
                // Success always names the item with the fixed id 210012, whatever the level.
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_REWARD_TIP1] + Singleton<ItemInformationManager>.instance[210012].itemName, new Vector3(0, 90, -250), gameObject, 0, 0, null);
                UCVIPButton.Find("Label").GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_BUTTON_TIP2];
                break;

            case 1:
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_REWARD_UC_TIP1], new Vector3(0, 90, -250), gameObject, 0, 0, null);
                break;

            case 2:
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_REWARD_UC_TIP2], new Vector3(0, 90, -250), gameObject, 0, 0, null);
                break;

            case 3:
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_REWARD_UC_TIP3], new Vector3(0, 90, -250), gameObject, 0, 0, null);
                break;

            case 4:
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_REWARD_UC_TIP4], new Vector3(0, 90, -250), gameObject, 0, 0, null);
                break;

            // Results above 4 show no prompt.
            default:
                break;
        }
    }


}
