/*
 * Drives the master and apprentice dialog. It sends requests for the pairing info and for
 * cancelling a pairing, and applies the server's replies to its labels. The info reply copies
 * eight popped values straight into eight labels. The cancel reply shows a prompt chosen by its
 * flag.
 */
using UnityEngine;

public class PartnerDlg : EventBehaviour
{
    #region 成员变量
    public GameObject CancelBringBtn;

    public GameObject PanelNotice;
    public UILabel    NoticeText;

    public UILabel bringNick;       //师傅昵称
    public UILabel byBringNick;     //徒弟昵称

    public UILabel CanBringTimes;   //剩余拜师次数
    public UILabel CanByBringTimes; //收徒次数
    public UILabel BringGetExp;     //师傅积分
    public UILabel BringGetGB;      //师傅功德
    public UILabel ByBringGetExp;   //徒弟荣誉
    public UILabel ByBringGetGB;    //徒弟功德
    #endregion

    // Use this for initialization
    void Start()
    {
    }

    void GetBringInfo()
    {
        // The reply to this request is read by XG_BRING_INFO_ACK, which expects the fields in a
        // fixed order.
        Singleton<ClientSocket>.instance.SendMessage((int)ProtocolSetting.GAME, (int)Game.XG_BRING_INFO_REQ);
    }

    // Update is called once per frame
    void Update()
    {
    }

    void ClosePartnerDlg()
    {
        // Only hides the dialog; the labels keep their values.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 取消师徒
    /// </summary>
    void StopPartner()
    {
        Singleton<ClientSocket>.instance.SendMessage((int)ProtocolSetting.GAME, (int)Game.XG_CANCEL_BRING_REQ);
    }

    #region message 
    /// <summary>
    /// 师徒信息
    /// </summary>
    /// <param name="msg"></param>
    void XG_BRING_INFO_ACK(Message msg)
    {
        msg.Clear();

        string bringnick = string.Empty;
        string bybringnick=string.Empty;
        int canbring = 0;
        int canbybring = 0;
        int bringexp = 0;
        int bringgb = 0;
        int bybringexp = 0;
        int bybringgb = 0;

        // Pop order must match the server's payload: the two nicknames, the two remaining counts,
        // then the master's two values and the apprentice's two values.
        msg.Pop(ref bringnick).Pop(ref bybringnick).Pop(ref canbring).Pop(ref canbybring)
           .Pop(ref bringexp).Pop(ref bringgb).Pop(ref bybringexp).Pop(ref bybringgb);

        bringNick.text = bringnick;
        byBringNick.text = bybringnick;
        CanBringTimes.text = canbring.ToString();
        CanByBringTimes.text = canbybring.ToString();
        BringGetExp.text = bringexp.ToString();
        BringGetGB.text = bringgb.ToString();
        ByBringGetExp.text = bybringexp.ToString();
        ByBringGetGB.text = bybringgb.ToString();
    }

    /// <summary>
    /// 取消师徒
    /// </summary>
    /// <param name="msg"></param>
    void MSG_XG_CANCEL_BRING_ACK(Message msg)
    {
        msg.Clear();

        string bringNick = string.Empty;
        int flag = 0;

        // The local bringNick shadows the label field of the same name, which is why the label is
        // reached through this.bringNick below.
        msg.Pop(ref bringNick).Pop(ref flag);

        // Flag 0 shows one prompt and clears the master nickname label, and flag 1 shows another.
        // Any other flag shows nothing. Prompts are attached to the parent of PanelNotice.
        if (flag == 0)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_380],
                                 new Vector3(0, 90, -250),
                                 PanelNotice.transform.parent.gameObject);

            this.bringNick.text = string.Empty;
        }
        else if (flag == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_381],
                                  new Vector3(0, 90, -250),
                                  PanelNotice.transform.parent.gameObject);
        }
    }

    #endregion
}
