/*
 * Runs a seven-day sign-in reward panel. Each day's sign, resign and signed widgets are shown from
 * state values held in SevenGiftInfoManager, and clicks send sign, add-sign (resign) or final
 * reward requests through ClientSocket. One isSendMsg flag blocks any new request until one of the
 * three reply handlers clears it. Sign replies rely on sendDayIndex to know which day was asked
 * for, while add-sign replies carry the day inside the message. On success a handler marks the day
 * Signed, shows a prompt listing that slot's four gifts through popUpGift and tipPopAll, and in
 * most cases rebuilds the widgets with InitBtnState.
 */
using UnityEngine;
using System.Collections;
using npc;

public class SevenGiftDlg : EventBehaviour
{
    /// <summary>
    /// Per-day widgets indexed 0..6, where index 0 is day 1. Start and InitBtnState touch indices 0
    /// through 6, so each of these arrays needs at least seven entries. Nothing in this class
    /// allocates them.
    /// </summary>
    public GameObject[] SignBtn;
    public GameObject[] ResignBtn;
    public GameObject[] Avatar2D1;
    public GameObject[] Avatar2D2;
    public GameObject[] Avatar2D3;
    public GameObject[] Avatar2D4;
    /// <summary>
    /// Shown only for a day whose state is Signed, and hidden for every other state InitBtnState
    /// recognises.
    /// </summary>
    public GameObject[] SignedTipLabel;

    /// <summary>
    /// Gift text labels indexed by slot 0..7, where 0..6 are the days and 7 is the all-days set.
    /// The digit in each field name is the gift column (0..3) plus one. InitTip writes indices 0
    /// through 7, so each array needs eight entries.
    /// </summary>
    public UILabel[] Avatar2D1Tip;
    public UILabel[] Avatar2D2Tip;
    public UILabel[] Avatar2D3Tip;
    public UILabel[] Avatar2D4Tip;

    /// <summary>
    /// Button for the final all-days reward. InitBtnState shows or hides it from allGiftState and
    /// from the count of signed days, and the reward reply hides it directly.
    /// </summary>
    public GameObject AllSignBtn;

    /// <summary>
    /// The 1-based day (1..7) of the last plain sign request. MSG_SEVEN_DAY_SIGN_ACK reads it
    /// because that reply carries only an error code. The resign path never sets it.
    /// </summary>
    public int sendDayIndex;
    /// <summary>
    /// Guard against overlapping requests. Every sending method returns early while it is true and
    /// sets it before sending. Only the three reply handlers clear it, so a request that gets no
    /// reply leaves every button on this panel inert.
    /// </summary>
    public bool isSendMsg;
	// Use this for initialization
	void Start () 
    {
        // Hides all three widgets for each day first, so a day whose state matches no case in
        // InitBtnState stays hidden rather than keeping whatever the scene had.
        for (int i = 0; i < 7; ++i)
        {
            SignBtn[i].SetActive(false);
            ResignBtn[i].SetActive(false);
            SignedTipLabel[i].SetActive(false);
        }

        // InitBtnState reads the current day states from SevenGiftInfoManager, and InitTip fills
        // the gift labels from the giftDay and giftTime tables. Both tables must already be
        // populated when this panel starts.
        InitBtnState();
        InitTip();
	}
	
	// Update is called once per frame
	void Update () 
    { 
	
	}

    #region OnClick

    /// <summary>
    /// Each click handler passes one fixed gift ID from SevenGiftInfoManager to
    /// StateCommunityHall.OnSevenGiftItemClick. There are 32 IDs: four per day for days one to
    /// seven and four for the all-days set. The handler name gives the day word and the item column
    /// 1..4.
    /// </summary>
    void OnSevenGiftOneItem1Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.oneGiftID1);
    }

    void OnSevenGiftOneItem2Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.oneGiftID2);
    }

    void OnSevenGiftOneItem3Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.oneGiftID3);
    }

    void OnSevenGiftOneItem4Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.oneGiftID4);
    }

    void OnSevenGiftTwoItem1Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.twoGiftID1);
    }

    void OnSevenGiftTwoItem2Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.twoGiftID2);
    }

    void OnSevenGiftTwoItem3Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.twoGiftID3);
    }

    void OnSevenGiftTwoItem4Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.twoGiftID4);
    }

    void OnSevenGiftThreeItem1Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.threeGiftID1);
    }

    void OnSevenGiftThreeItem2Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.threeGiftID2);
    }

    void OnSevenGiftThreeItem3Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.threeGiftID3);
    }

    void OnSevenGiftThreeItem4Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.threeGiftID4);
    }

    void OnSevenGiftFourItem1Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.fourGiftID1);
    }

    void OnSevenGiftFourItem2Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.fourGiftID2);
    }

    void OnSevenGiftFourItem3Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.fourGiftID3);
    }

    void OnSevenGiftFourItem4Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.fourGiftID4);
    }

    void OnSevenGiftFiveItem1Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.fiveGiftID1);
    }

    void OnSevenGiftFiveItem2Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.fiveGiftID2);
    }

    void OnSevenGiftFiveItem3Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.fiveGiftID3);
    }

    void OnSevenGiftFiveItem4Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.fiveGiftID4);
    }

    void OnSevenGiftSixItem1Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.sixGiftID1);
    }

    void OnSevenGiftSixItem2Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.sixGiftID2);
    }

    void OnSevenGiftSixItem3Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.sixGiftID3);
    }

    void OnSevenGiftSixItem4Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.sixGiftID4);
    }

    void OnSevenGiftSevenItem1Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.sevenGiftID1);
    }

    void OnSevenGiftSevenItem2Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.sevenGiftID2);
    }

    void OnSevenGiftSevenItem3Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.sevenGiftID3);
    }

    void OnSevenGiftSevenItem4Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.sevenGiftID4);
    }

    /// <summary>
    /// The all-days handlers use the allGiftID set, which is the same set tipPopAll lists for slot
    /// 7.
    /// </summary>
    void OnSevenGiftAllItem1Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.allGiftID1);
    }

    void OnSevenGiftAllItem2Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.allGiftID2);
    }

    void OnSevenGiftAllItem3Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.allGiftID3);
    }

    void OnSevenGiftAllItem4Click()
    {
        StateCommunityHall.instance.OnSevenGiftItemClick(Singleton<SevenGiftInfoManager>.instance.allGiftID4);
    }
    #endregion

    /// <summary>
    /// Builds the description appended after an item name in prompts. It uses the giftDay and
    /// giftTime cells at [slot, column], where -1 marks an unused value. For example, day -1 and
    /// time 3 gives "3" followed by the DES_2 text, while day 7 and time -1 gives "7" followed by
    /// the DES_3 text.
    /// </summary>
    private string itemDes(int dayIdx, int giftIdx)
    {
        // When both cells are -1, only the DES_1 text is returned, with no number.
        if (Singleton<SevenGiftInfoManager>.instance.giftDay[dayIdx, giftIdx] == -1 &&
            Singleton<SevenGiftInfoManager>.instance.giftTime[dayIdx, giftIdx] == -1)
        {
            return UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_DES_1];
        }
        else if (Singleton<SevenGiftInfoManager>.instance.giftDay[dayIdx, giftIdx] == -1)
        {
            // A number plus a string concatenates, so the time value comes first with the
            // localized text directly after it, with no separator.
            return Singleton<SevenGiftInfoManager>.instance.giftTime[dayIdx, giftIdx] + UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_DES_2];
        }
        else if (Singleton<SevenGiftInfoManager>.instance.giftTime[dayIdx, giftIdx] == -1)
        {
            return Singleton<SevenGiftInfoManager>.instance.giftDay[dayIdx, giftIdx] + UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_DES_3];
        }
        else
        {
            // Reached when neither cell is -1. In tipPopAll, concatenating null leaves the string
            // unchanged, so the line shows only the item name.
            return null;
        }
    }

    /// <summary>
    /// Same branches as itemDes except where only giftTime is set. In that case it produces a short
    /// "×N" form for the small per-item labels, so a time of 5 gives "×5".
    /// </summary>
    private string itemTipDes(int dayIdx, int giftIdx)
    {
        if (Singleton<SevenGiftInfoManager>.instance.giftDay[dayIdx, giftIdx] == -1 &&
            Singleton<SevenGiftInfoManager>.instance.giftTime[dayIdx, giftIdx] == -1)
        {
            return UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_DES_1];
        }
        else if (Singleton<SevenGiftInfoManager>.instance.giftDay[dayIdx, giftIdx] == -1)
        {
            // The "×" prefix replaces the DES_2 text that itemDes would use. The other three
            // branches match itemDes exactly.
            return "×" + Singleton<SevenGiftInfoManager>.instance.giftTime[dayIdx, giftIdx].ToString();
        }
        else if (Singleton<SevenGiftInfoManager>.instance.giftTime[dayIdx, giftIdx] == -1)
        {
            return Singleton<SevenGiftInfoManager>.instance.giftDay[dayIdx, giftIdx] + UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_DES_3];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Shows one prompt listing all four gifts of a slot: 0..6 for days one to seven and 7 for the
    /// all-days set. Each line is the item name from ItemInformationManager followed by itemDes for
    /// that [slot, column].
    /// </summary>
    private void tipPopAll(int dayIdx)
    {
        // Starts empty, so a dayIdx outside 0..7 matches no case and an empty prompt is still
        // shown.
        string tip = string.Empty;

        switch (dayIdx)
        {
            case 0:
                #region
                {
                    // The item name is looked up by gift ID, and the description is looked up by
                    // position (0, 0). The ID field and the table indices must refer to the same
                    // gift.
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.oneGiftID1].itemName;
                    tip += itemDes(0, 0);
                    // Every line ends with " \n", including the last, so the tip always ends with
                    // a trailing space and newline.
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.oneGiftID2].itemName;
                    tip += itemDes(0, 1);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.oneGiftID3].itemName;
                    tip += itemDes(0, 2);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.oneGiftID4].itemName;
                    tip += itemDes(0, 3);
                    tip += " \n";
                }
                #endregion
                break;
            case 1:
                #region
                {
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.twoGiftID1].itemName;
                    tip += itemDes(1, 0);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.twoGiftID2].itemName;
                    tip += itemDes(1, 1);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.twoGiftID3].itemName;
                    tip += itemDes(1, 2);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.twoGiftID4].itemName;
                    tip += itemDes(1, 3);
                    tip += " \n";
                }
                #endregion
                break;
            case 2:
                #region
                {
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.threeGiftID1].itemName;
                    tip += itemDes(2, 0);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.threeGiftID2].itemName;
                    tip += itemDes(2, 1);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.threeGiftID3].itemName;
                    tip += itemDes(2, 2);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.threeGiftID4].itemName;
                    tip += itemDes(2, 3);
                    tip += " \n";
                }
                #endregion
                break;
            case 3:
                #region
                {
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.fourGiftID1].itemName;
                    tip += itemDes(3, 0);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.fourGiftID2].itemName;
                    tip += itemDes(3, 1);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.fourGiftID3].itemName;
                    tip += itemDes(3, 2);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.fourGiftID4].itemName;
                    tip += itemDes(3, 3);
                    tip += " \n";
                }
                #endregion
                break;
            case 4:
                #region
                {
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.fiveGiftID1].itemName;
                    tip += itemDes(4, 0);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.fiveGiftID2].itemName;
                    tip += itemDes(4, 1);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.fiveGiftID3].itemName;
                    tip += itemDes(4, 2);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.fiveGiftID4].itemName;
                    tip += itemDes(4, 3);
                    tip += " \n";
                }
                #endregion
                break;
            case 5:
                #region
                {
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.sixGiftID1].itemName;
                    tip += itemDes(5, 0);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.sixGiftID2].itemName;
                    tip += itemDes(5, 1);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.sixGiftID3].itemName;
                    tip += itemDes(5, 2);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.sixGiftID4].itemName;
                    tip += itemDes(5, 3);
                    tip += " \n";
                }
                #endregion
                break;
            case 6:
                #region
                {
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.sevenGiftID1].itemName;
                    tip += itemDes(6, 0);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.sevenGiftID2].itemName;
                    tip += itemDes(6, 1);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.sevenGiftID3].itemName;
                    tip += itemDes(6, 2);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.sevenGiftID4].itemName;
                    tip += itemDes(6, 3);
                    tip += " \n";
                }
                #endregion
                break;
            // Slot 7 lists the allGiftID set. popUpGift uses it when the final reward reply
            // succeeds.
            case 7:
                #region
                {
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.allGiftID1].itemName;
                    tip += itemDes(7, 0);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.allGiftID2].itemName;
                    tip += itemDes(7, 1);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.allGiftID3].itemName;
                    tip += itemDes(7, 2);
                    tip += " \n";
                    tip += Singleton<ItemInformationManager>.instance[Singleton<SevenGiftInfoManager>.instance.allGiftID4].itemName;
                    tip += itemDes(7, 3);
                    tip += " \n";
                }
                #endregion
                break;
        }

        // The prompt is placed at a fixed offset with this panel's parent passed as the third
        // argument. Every success path in this class ends here through popUpGift.
        PromptDlg.getInstance.init(tip, new Vector3(0f, 90f, -250f), this.transform.parent.gameObject);
    }

    /// <summary>
    /// Shows a single gift line (name plus itemDes) after a delay. The four tipPop coroutines
    /// differ only in that delay: 0, 1, 2 and 3 seconds. Started together, they would show the four
    /// gifts of one slot one second apart.
    /// </summary>
    private IEnumerator tipPop1(int itemcode, int dayIdx, int giftIdx)
    {
        yield return new WaitForSeconds(0.0f);
        string tip1 = Singleton<ItemInformationManager>.instance[itemcode].itemName;
        tip1 += itemDes(dayIdx, giftIdx);
        PromptDlg.getInstance.init(tip1, new Vector3(0f, 90f, -250f), this.transform.parent.gameObject);
    }

    /// <summary>
    /// One-second delay. Otherwise identical to tipPop1.
    /// </summary>
    private IEnumerator tipPop2(int itemcode, int dayIdx, int giftIdx)
    {
        yield return new WaitForSeconds(1.0f);
        string tip1 = Singleton<ItemInformationManager>.instance[itemcode].itemName;
        tip1 += itemDes(dayIdx, giftIdx);
        PromptDlg.getInstance.init(tip1, new Vector3(0f, 90f, -250f), this.transform.parent.gameObject);
    }

    /// <summary>
    /// Two-second delay. Otherwise identical to tipPop1.
    /// </summary>
    private IEnumerator tipPop3(int itemcode, int dayIdx, int giftIdx)
    {
        yield return new WaitForSeconds(2.0f);
        string tip1 = Singleton<ItemInformationManager>.instance[itemcode].itemName;
        tip1 += itemDes(dayIdx, giftIdx);
        PromptDlg.getInstance.init(tip1, new Vector3(0f, 90f, -250f), this.transform.parent.gameObject);
    }

    /// <summary>
    /// Three-second delay. Otherwise identical to tipPop1.
    /// </summary>
    private IEnumerator tipPop4(int itemcode, int dayIdx, int giftIdx)
    {
        yield return new WaitForSeconds(3.0f);
        string tip1 = Singleton<ItemInformationManager>.instance[itemcode].itemName;
        tip1 += itemDes(dayIdx, giftIdx);
        PromptDlg.getInstance.init(tip1, new Vector3(0f, 90f, -250f), this.transform.parent.gameObject);
    }

    /// <summary>
    /// Sends a sign request for day 1 unless another request is still waiting for a reply.
    /// </summary>
    public void SignOne()
    {
        if(isSendMsg)
        {
            return;
        }
        // Set before sending, so a second click in the same frame also returns early.
        isSendMsg = true;

        // The request carries the activity message type, the sign request ID and the 1-based day
        // number as its last argument.
        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity,REQ_Activity_ID.ACTIVITY_SEVEN_DAY_SIGN,1);
        // Recorded so the reply handler can mark oneGiftState and pop day 1's gifts, since the
        // sign reply carries no day number.
        sendDayIndex = 1;
    }

    /// <summary>
    /// Same flow as SignOne for day 2. sendDayIndex 2 makes the reply update twoGiftState and show
    /// slot 1's gifts.
    /// </summary>
    public void SignTwo()
    {
        if (isSendMsg)
        {
            return;
        }
        isSendMsg = true;

        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity, REQ_Activity_ID.ACTIVITY_SEVEN_DAY_SIGN, 2);
        sendDayIndex = 2;
    }

    /// <summary>
    /// Day 3 variant. The reply maps sendDayIndex 3 to threeGiftState and slot 2.
    /// </summary>
    public void SignThree()
    {
        if (isSendMsg)
        {
            return;
        }
        isSendMsg = true;

        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity, REQ_Activity_ID.ACTIVITY_SEVEN_DAY_SIGN, 3);
        sendDayIndex = 3;
    }

    /// <summary>
    /// Day 4 variant. The reply maps sendDayIndex 4 to fourGiftState and slot 3.
    /// </summary>
    public void SignFour()
    {
        if (isSendMsg)
        {
            return;
        }
        isSendMsg = true;

        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity, REQ_Activity_ID.ACTIVITY_SEVEN_DAY_SIGN, 4);
        sendDayIndex = 4;
    }

    /// <summary>
    /// Day 5 variant. The reply maps sendDayIndex 5 to fiveGiftState and slot 4.
    /// </summary>
    public void SignFive()
    {
        if (isSendMsg)
        {
            return;
        }
        isSendMsg = true;

        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity, REQ_Activity_ID.ACTIVITY_SEVEN_DAY_SIGN, 5);
        sendDayIndex = 5;
    }

    /// <summary>
    /// Day 6 variant. The reply maps sendDayIndex 6 to sixGiftState and slot 5.
    /// </summary>
    public void SignSix()
    {
        if (isSendMsg)
        {
            return;
        }
        isSendMsg = true;

        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity, REQ_Activity_ID.ACTIVITY_SEVEN_DAY_SIGN, 6);
        sendDayIndex = 6;
    }

    /// <summary>
    /// Day 7 variant. The reply maps sendDayIndex 7 to sevenGiftState and slot 6.
    /// </summary>
    public void SignSeven()
    {
        if (isSendMsg)
        {
            return;
        }
        isSendMsg = true;

        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity, REQ_Activity_ID.ACTIVITY_SEVEN_DAY_SIGN, 7);
        sendDayIndex = 7;
    }

    /// <summary>
    /// Starts a resign for day 1 by opening the shared NoticeDlg in its choose state instead of
    /// sending right away. The isSendMsg guard is not checked here; it is checked in ReSignOneFun.
    /// </summary>
    public void ReSignOne()
    {
        NoticeDlg.instance.actived = true;
        // The localized resign tip is formatted with giftResign[0], so the tip text's {0}
        // placeholder receives day 1's giftResign value.
        NoticeDlg.instance.text.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_RESIGN_TIP],
            Singleton<SevenGiftInfoManager>.instance.giftResign[0]);
        NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_CHOOSE);
        // Hands this panel's GameObject to NoticeDlg as TempPanel.
        NoticeDlg.instance.TempPanel = this.gameObject;
        // Unity's SendMessage calls SetFunctionName on NoticeDlg's GameObject with the string
        // "ReSignOneFun". That string must match the method name below exactly, so renaming either
        // breaks the link with no compile error.
        NoticeDlg.instance.SendMessage("SetFunctionName", "ReSignOneFun");
    }

    /// <summary>
    /// Sends the add-sign request for day 1 under the same isSendMsg guard as the sign methods.
    /// sendDayIndex is not set because the add-sign reply supplies the day itself.
    /// </summary>
    public void ReSignOneFun()
    {
        if (isSendMsg)
        {
            return;
        }
        isSendMsg = true;

        // The request uses the ADD_SIGN request ID with the 1-based day number as its last
        // argument.
        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity, REQ_Activity_ID.ACTIVITY_SEVEN_DAY_ADD_SIGN, 1);
    }

    /// <summary>
    /// Day 2 resign dialog: it uses giftResign[1] and names ReSignTwoFun as the function.
    /// </summary>
    public void ReSignTwo()
    {
        NoticeDlg.instance.actived = true;
        NoticeDlg.instance.text.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_RESIGN_TIP],
            Singleton<SevenGiftInfoManager>.instance.giftResign[1]);
        NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_CHOOSE);
        NoticeDlg.instance.TempPanel = this.gameObject;
        NoticeDlg.instance.SendMessage("SetFunctionName", "ReSignTwoFun");
    }

    /// <summary>
    /// Sends the add-sign request for day 2.
    /// </summary>
    public void ReSignTwoFun()
    {
        if (isSendMsg)
        {
            return;
        }
        isSendMsg = true;

        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity, REQ_Activity_ID.ACTIVITY_SEVEN_DAY_ADD_SIGN, 2);
    }

    /// <summary>
    /// Day 3 resign dialog: it uses giftResign[2] and names ReSignThreeFun as the function.
    /// </summary>
    public void ReSignThree()
    {
        NoticeDlg.instance.actived = true;
        NoticeDlg.instance.text.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_RESIGN_TIP],
            Singleton<SevenGiftInfoManager>.instance.giftResign[2]);
        NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_CHOOSE);
        NoticeDlg.instance.TempPanel = this.gameObject;
        NoticeDlg.instance.SendMessage("SetFunctionName", "ReSignThreeFun");
    }

    /// <summary>
    /// Sends the add-sign request for day 3.
    /// </summary>
    public void ReSignThreeFun()
    {
        if (isSendMsg)
        {
            return;
        }
        isSendMsg = true;

        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity, REQ_Activity_ID.ACTIVITY_SEVEN_DAY_ADD_SIGN, 3);
    }

    /// <summary>
    /// Day 4 resign dialog: it uses giftResign[3] and names ReSignFourFun as the function.
    /// </summary>
    public void ReSignFour()
    {
        NoticeDlg.instance.actived = true;
        NoticeDlg.instance.text.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_RESIGN_TIP],
            Singleton<SevenGiftInfoManager>.instance.giftResign[3]);
        NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_CHOOSE);
        NoticeDlg.instance.TempPanel = this.gameObject;
        NoticeDlg.instance.SendMessage("SetFunctionName", "ReSignFourFun");
    }

    /// <summary>
    /// Sends the add-sign request for day 4.
    /// </summary>
    public void ReSignFourFun()
    {
        if (isSendMsg)
        {
            return;
        }
        isSendMsg = true;

        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity, REQ_Activity_ID.ACTIVITY_SEVEN_DAY_ADD_SIGN, 4);
    }

    /// <summary>
    /// Day 5 resign dialog: it uses giftResign[4] and names ReSignFiveFun as the function.
    /// </summary>
    public void ReSignFive()
    {
        NoticeDlg.instance.actived = true;
        NoticeDlg.instance.text.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_RESIGN_TIP],
            Singleton<SevenGiftInfoManager>.instance.giftResign[4]);
        NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_CHOOSE);
        NoticeDlg.instance.TempPanel = this.gameObject;
        NoticeDlg.instance.SendMessage("SetFunctionName", "ReSignFiveFun");
    }

    /// <summary>
    /// Sends the add-sign request for day 5.
    /// </summary>
    public void ReSignFiveFun()
    {
        if (isSendMsg)
        {
            return;
        }
        isSendMsg = true;

        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity, REQ_Activity_ID.ACTIVITY_SEVEN_DAY_ADD_SIGN, 5);
    }

    /// <summary>
    /// Day 6 resign dialog: it uses giftResign[5] and names ReSignSixFun as the function.
    /// </summary>
    public void ReSignSix()
    {
        NoticeDlg.instance.actived = true;
        NoticeDlg.instance.text.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_RESIGN_TIP],
            Singleton<SevenGiftInfoManager>.instance.giftResign[5]);
        NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_CHOOSE);
        NoticeDlg.instance.TempPanel = this.gameObject;
        NoticeDlg.instance.SendMessage("SetFunctionName", "ReSignSixFun");
    }

    /// <summary>
    /// Sends the add-sign request for day 6.
    /// </summary>
    public void ReSignSixFun()
    {
        if (isSendMsg)
        {
            return;
        }
        isSendMsg = true;

        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity, REQ_Activity_ID.ACTIVITY_SEVEN_DAY_ADD_SIGN, 6);
    }

    /// <summary>
    /// Day 7 resign dialog: it uses giftResign[6] and names ReSignSevenFun as the function.
    /// </summary>
    public void ReSignSeven()
    {
        NoticeDlg.instance.actived = true;
        NoticeDlg.instance.text.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_RESIGN_TIP],
            Singleton<SevenGiftInfoManager>.instance.giftResign[6]);
        NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_CHOOSE);
        NoticeDlg.instance.TempPanel = this.gameObject;
        NoticeDlg.instance.SendMessage("SetFunctionName", "ReSignSevenFun");
    }

    /// <summary>
    /// Sends the add-sign request for day 7.
    /// </summary>
    public void ReSignSevenFun()
    {
        if (isSendMsg)
        {
            return;
        }
        isSendMsg = true;

        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity, REQ_Activity_ID.ACTIVITY_SEVEN_DAY_ADD_SIGN, 7);
    }

    /// <summary>
    /// Requests the final all-days reward under the shared isSendMsg guard.
    /// </summary>
    public void AllSign()
    {
        if (isSendMsg)
        {
            return;
        }
        isSendMsg = true;

        // Unlike the sign requests, no day argument is sent and no day index is recorded. The
        // reply handler always shows slot 7.
        Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_Activity, REQ_Activity_ID.ACTIVITY_SEVEN_DAY_GET_REWARD);
    }

    /// <summary>
    /// Handles the reply to a plain sign request. It clears the request guard first, so every error
    /// code, including ones not handled below, re-enables the buttons.
    /// </summary>
    private void MSG_SEVEN_DAY_SIGN_ACK(Message msg)
    {
        isSendMsg = false;
        msg.Clear();
        int errorcode = 0;
        // The error code is the only value read from this reply. 0 means success, 1 to 3 each map
        // to a localized prompt, and any other value shows nothing.
        msg.Pop<int>(ref errorcode);

        if (errorcode == 0)
        {
            // Maps sendDayIndex 1..7 to that day's state field and to popUpGift(1, day). popUpGift
            // then shows slot day-1. For example, sendDayIndex 3 sets threeGiftState and lists the
            // threeGiftID gifts.
            switch (sendDayIndex)
            {
                case 1:
                    Singleton<SevenGiftInfoManager>.instance.oneGiftState = (int)SevenGiftState.SevenGiftState_Signed;
                    popUpGift(1, 1);
                    break;
                case 2:
                    Singleton<SevenGiftInfoManager>.instance.twoGiftState = (int)SevenGiftState.SevenGiftState_Signed;
                    popUpGift(1, 2);
                    break;
                case 3:
                    Singleton<SevenGiftInfoManager>.instance.threeGiftState = (int)SevenGiftState.SevenGiftState_Signed;
                    popUpGift(1, 3);
                    break;
                case 4:
                    Singleton<SevenGiftInfoManager>.instance.fourGiftState = (int)SevenGiftState.SevenGiftState_Signed;
                    popUpGift(1, 4);
                    break;
                case 5:
                    Singleton<SevenGiftInfoManager>.instance.fiveGiftState = (int)SevenGiftState.SevenGiftState_Signed;
                    popUpGift(1, 5);
                    break;
                case 6:
                    Singleton<SevenGiftInfoManager>.instance.sixGiftState = (int)SevenGiftState.SevenGiftState_Signed;
                    popUpGift(1, 6);
                    break;
                case 7:
                    Singleton<SevenGiftInfoManager>.instance.sevenGiftState = (int)SevenGiftState.SevenGiftState_Signed;
                    popUpGift(1, 7);
                    break;
                // An index outside 1..7 updates no state and shows no prompt, but the two calls
                // after the switch still run.
                default:
                    break;
            }

            // The effect is stopped and the widgets rebuilt on every success, including the
            // default case. InitBtnState must run after the state field is set so the new Signed
            // state shows.
            StateCommunityHall.instance.SevenGiftEffectStop();
            InitBtnState();
        }
        else if (errorcode == 1)
        {
            // Error prompts use a different position from tipPopAll and an extra -100 argument.
            // They leave all state and buttons untouched.
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_SEVEN_DAY_SIGN_ACK_TIP1], new Vector3(0, 90, -10), this.transform.parent.gameObject, -100);
        }
        else if (errorcode == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_SEVEN_DAY_SIGN_ACK_TIP2], new Vector3(0, 90, -10), this.transform.parent.gameObject, -100);
        }
        else if (errorcode == 3)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_SEVEN_DAY_SIGN_ACK_TIP3], new Vector3(0, 90, -10), this.transform.parent.gameObject, -100);
        }
    }

    /// <summary>
    /// Handles the reply to an add-sign (resign) request. The fields must be read in order: error
    /// code, then day, then the GCash value, and the last two only on success.
    /// </summary>
    private void MSG_SEVEN_DAY_ADD_SIGN_ACK(Message msg)
    {
        isSendMsg = false;
        msg.Clear();
        int dayID = 0;
        int errorcode = 0;
        msg.Pop<int>(ref errorcode);
        if (errorcode == 0)
        {
            // The day comes from the reply itself, so this handler does not depend on
            // sendDayIndex.
            msg.Pop<int>(ref dayID);
            int costGCash = 0;
            msg.Pop<int>(ref costGCash);
            // The reply value is assigned to GCash directly, replacing the stored amount rather
            // than subtracting from it. A reply of 120 leaves GCash at exactly 120.
            UserMgr.getInstance.GCash = costGCash;

            // Uses the same day mapping as the sign reply: day 1..7 sets that day's state field to
            // Signed and pops slot day-1.
            switch (dayID)
            {
                case 1:
                    Singleton<SevenGiftInfoManager>.instance.oneGiftState = (int)SevenGiftState.SevenGiftState_Signed;
                    popUpGift(1, 1);
                    break;
                case 2:
                    Singleton<SevenGiftInfoManager>.instance.twoGiftState = (int)SevenGiftState.SevenGiftState_Signed;
                    popUpGift(1, 2);
                    break;
                case 3:
                    Singleton<SevenGiftInfoManager>.instance.threeGiftState = (int)SevenGiftState.SevenGiftState_Signed;
                    popUpGift(1, 3);
                    break;
                case 4:
                    Singleton<SevenGiftInfoManager>.instance.fourGiftState = (int)SevenGiftState.SevenGiftState_Signed;
                    popUpGift(1, 4);
                    break;
                case 5:
                    Singleton<SevenGiftInfoManager>.instance.fiveGiftState = (int)SevenGiftState.SevenGiftState_Signed;
                    popUpGift(1, 5);
                    break;
                case 6:
                    Singleton<SevenGiftInfoManager>.instance.sixGiftState = (int)SevenGiftState.SevenGiftState_Signed;
                    popUpGift(1, 6);
                    break;
                case 7:
                    Singleton<SevenGiftInfoManager>.instance.sevenGiftState = (int)SevenGiftState.SevenGiftState_Signed;
                    popUpGift(1, 7);
                    break;
                default:
                    break;
            }
            // Rebuilds the widgets so the resigned day shows as Signed. If all seven days are now
            // Signed and allGiftState is CanResign, this also brings the all-days button back.
            InitBtnState();

            // After a successful add-sign, a fresh user-info request is sent on the User message
            // type.
            Singleton<ClientSocket>.instance.SendMessage((int)MessageType.MsgType_User, REQ_User_ID.USER_GET_USERINFO);
        }
        else if (errorcode == 1)
        {
            // Error codes 1 to 4 each show their own localized prompt. Other nonzero codes show
            // nothing, though the guard has already been cleared.
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_SEVEN_DAY_ADD_SIGN_ACK_TIP1], new Vector3(0, 90, -10), this.transform.parent.gameObject, -100);
        }
        else if (errorcode == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_SEVEN_DAY_ADD_SIGN_ACK_TIP2], new Vector3(0, 90, -10), this.transform.parent.gameObject, -100);
        }
        else if (errorcode == 3)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_SEVEN_DAY_ADD_SIGN_ACK_TIP3], new Vector3(0, 90, -10), this.transform.parent.gameObject, -100);
        }
        else if (errorcode == 4)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_SEVEN_DAY_ADD_SIGN_ACK_TIP4], new Vector3(0, 90, -10), this.transform.parent.gameObject, -100);
        }
    }

    /// <summary>
    /// Handles the reply to the all-days reward request. It clears the guard and reads only an
    /// error code.
    /// </summary>
    private void MSG_SEVEN_DAY_GET_REWARD_ACK(Message msg)
    {
        isSendMsg = false;
        msg.Clear();
        int errorcode = 0;
        msg.Pop<int>(ref errorcode);
        if (errorcode == 0)
        {
            // On success, sevenGiftState is also set to Signed before the all-days state.
            Singleton<SevenGiftInfoManager>.instance.sevenGiftState = (int)SevenGiftState.SevenGiftState_Signed;
            // Any type other than 1 makes popUpGift show slot 7, so the index argument here is not
            // used.
            popUpGift(2, 1);

            // The button is hidden and allGiftState is set to Signed directly, without calling
            // InitBtnState. A later InitBtnState would keep the button hidden because of the
            // Signed case.
            AllSignBtn.SetActive(false);
            Singleton<SevenGiftInfoManager>.instance.allGiftState = (int)SevenGiftState.SevenGiftState_Signed;

            // Hands off to StateCommunityHall once the final reward has been claimed.
            StateCommunityHall.instance.SevenGiftHide();
        }
        else if (errorcode == 1)
        {
            // Error codes 1 to 3 map to the reward-specific prompts. Any other nonzero code shows
            // nothing.
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_SEVEN_DAY_GET_REWARD_ACK_TIP1], new Vector3(0, 90, -10), this.transform.parent.gameObject, -100);
        }
        else if (errorcode == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_SEVEN_DAY_GET_REWARD_ACK_TIP2], new Vector3(0, 90, -10), this.transform.parent.gameObject, -100);
        }
        else if (errorcode == 3)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.SEVEN_GIFT_DLG_SEVEN_DAY_GET_REWARD_ACK_TIP3], new Vector3(0, 90, -10), this.transform.parent.gameObject, -100);
        }
    }

    /// <summary>
    /// Fills each of the four per-item labels for all eight slots from itemTipDes. A cell pair with
    /// no -1 yields a null string for that label.
    /// </summary>
    private void InitTip()
    {
        // Runs over slots 0..7, so slot 7 (the all-days set) gets labels too. This is why the tip
        // arrays need eight entries while the day widget arrays need seven.
        for (int index = 0; index < 8; ++index)
        {
            Avatar2D1Tip[index].text = itemTipDes(index, 0);
            Avatar2D2Tip[index].text = itemTipDes(index, 1);
            Avatar2D3Tip[index].text = itemTipDes(index, 2);
            Avatar2D4Tip[index].text = itemTipDes(index, 3);
        }
    }

    /// <summary>
    /// Rebuilds every widget from the seven day states and allGiftState. It is called from Start
    /// and after each successful sign or add-sign reply.
    /// </summary>
    private void InitBtnState()
    {
        // Counts days in the Signed state only. CanSign, CanResign and CanNotSign days do not add
        // to it.
        int count = 0;
        // Each day maps to one widget: CanSign shows the sign button, Signed shows the signed
        // label, CanResign shows the resign button, and CanNotSign hides all three. Any other
        // value leaves the widgets as they were.
        switch ((SevenGiftState)(Singleton<SevenGiftInfoManager>.instance.oneGiftState))
        {
            case SevenGiftState.SevenGiftState_CanSign:
                SignBtn[0].SetActive(true);
                ResignBtn[0].SetActive(false);
                SignedTipLabel[0].SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_Signed:
                SignBtn[0].SetActive(false);
                ResignBtn[0].SetActive(false);
                SignedTipLabel[0].SetActive(true);
                ++count;
                break;
            case SevenGiftState.SevenGiftState_CanResign:
                SignBtn[0].SetActive(false);
                ResignBtn[0].SetActive(true);
                SignedTipLabel[0].SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_CanNotSign:
                SignBtn[0].SetActive(false);
                ResignBtn[0].SetActive(false);
                SignedTipLabel[0].SetActive(false);
                break;
            default:
                break;
        }

        // Day 2, index 1. The mapping is identical to day 1's.
        switch ((SevenGiftState)(Singleton<SevenGiftInfoManager>.instance.twoGiftState))
        {
            case SevenGiftState.SevenGiftState_CanSign:
                SignBtn[1].SetActive(true);
                ResignBtn[1].SetActive(false);
                SignedTipLabel[1].SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_Signed:
                SignBtn[1].SetActive(false);
                ResignBtn[1].SetActive(false);
                SignedTipLabel[1].SetActive(true);
                ++count;
                break;
            case SevenGiftState.SevenGiftState_CanResign:
                SignBtn[1].SetActive(false);
                ResignBtn[1].SetActive(true);
                SignedTipLabel[1].SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_CanNotSign:
                SignBtn[1].SetActive(false);
                ResignBtn[1].SetActive(false);
                SignedTipLabel[1].SetActive(false);
                break;
            default:
                break;
        }

        // Day 3, index 2. The mapping is identical to day 1's.
        switch ((SevenGiftState)(Singleton<SevenGiftInfoManager>.instance.threeGiftState))
        {
            case SevenGiftState.SevenGiftState_CanSign:
                SignBtn[2].SetActive(true);
                ResignBtn[2].SetActive(false);
                SignedTipLabel[2].SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_Signed:
                SignBtn[2].SetActive(false);
                ResignBtn[2].SetActive(false);
                SignedTipLabel[2].SetActive(true);
                ++count;
                break;
            case SevenGiftState.SevenGiftState_CanResign:
                SignBtn[2].SetActive(false);
                ResignBtn[2].SetActive(true);
                SignedTipLabel[2].SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_CanNotSign:
                SignBtn[2].SetActive(false);
                ResignBtn[2].SetActive(false);
                SignedTipLabel[2].SetActive(false);
                break;
            default:
                break;
        }

        // Day 4, index 3. The mapping is identical to day 1's.
        switch ((SevenGiftState)(Singleton<SevenGiftInfoManager>.instance.fourGiftState))
        {
            case SevenGiftState.SevenGiftState_CanSign:
                SignBtn[3].SetActive(true);
                ResignBtn[3].SetActive(false);
                SignedTipLabel[3].SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_Signed:
                SignBtn[3].SetActive(false);
                ResignBtn[3].SetActive(false);
                SignedTipLabel[3].SetActive(true);
                ++count;
                break;
            case SevenGiftState.SevenGiftState_CanResign:
                SignBtn[3].SetActive(false);
                ResignBtn[3].SetActive(true);
                SignedTipLabel[3].SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_CanNotSign:
                SignBtn[3].SetActive(false);
                ResignBtn[3].SetActive(false);
                SignedTipLabel[3].SetActive(false);
                break;
            default:
                break;
        }

        // Day 5, index 4. The mapping is identical to day 1's.
        switch ((SevenGiftState)(Singleton<SevenGiftInfoManager>.instance.fiveGiftState))
        {
            case SevenGiftState.SevenGiftState_CanSign:
                SignBtn[4].SetActive(true);
                ResignBtn[4].SetActive(false);
                SignedTipLabel[4].SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_Signed:
                SignBtn[4].SetActive(false);
                ResignBtn[4].SetActive(false);
                SignedTipLabel[4].SetActive(true);
                ++count;
                break;
            case SevenGiftState.SevenGiftState_CanResign:
                SignBtn[4].SetActive(false);
                ResignBtn[4].SetActive(true);
                SignedTipLabel[4].SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_CanNotSign:
                SignBtn[4].SetActive(false);
                ResignBtn[4].SetActive(false);
                SignedTipLabel[4].SetActive(false);
                break;
            default:
                break;
        }

        // Day 6, index 5. The mapping is identical to day 1's.
        switch ((SevenGiftState)(Singleton<SevenGiftInfoManager>.instance.sixGiftState))
        {
            case SevenGiftState.SevenGiftState_CanSign:
                SignBtn[5].SetActive(true);
                ResignBtn[5].SetActive(false);
                SignedTipLabel[5].SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_Signed:
                SignBtn[5].SetActive(false);
                ResignBtn[5].SetActive(false);
                SignedTipLabel[5].SetActive(true);
                ++count;
                break;
            case SevenGiftState.SevenGiftState_CanResign:
                SignBtn[5].SetActive(false);
                ResignBtn[5].SetActive(true);
                SignedTipLabel[5].SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_CanNotSign:
                SignBtn[5].SetActive(false);
                ResignBtn[5].SetActive(false);
                SignedTipLabel[5].SetActive(false);
                break;
            default:
                break;
        }

        // Day 7, index 6. The mapping is identical to day 1's.
        switch ((SevenGiftState)(Singleton<SevenGiftInfoManager>.instance.sevenGiftState))
        {
            case SevenGiftState.SevenGiftState_CanSign:
                SignBtn[6].SetActive(true);
                ResignBtn[6].SetActive(false);
                SignedTipLabel[6].SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_Signed:
                SignBtn[6].SetActive(false);
                ResignBtn[6].SetActive(false);
                SignedTipLabel[6].SetActive(true);
                ++count;
                break;
            case SevenGiftState.SevenGiftState_CanResign:
                SignBtn[6].SetActive(false);
                ResignBtn[6].SetActive(true);
                SignedTipLabel[6].SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_CanNotSign:
                SignBtn[6].SetActive(false);
                ResignBtn[6].SetActive(false);
                SignedTipLabel[6].SetActive(false);
                break;
            default:
                break;
        }

        // First pass for the all-days button: CanSign shows it, while Signed and CanResign hide
        // it.
        switch ((SevenGiftState)(Singleton<SevenGiftInfoManager>.instance.allGiftState))
        {
            case SevenGiftState.SevenGiftState_CanSign:
                AllSignBtn.SetActive(true);
                break;
            case SevenGiftState.SevenGiftState_Signed:
                AllSignBtn.SetActive(false);
                break;
            case SevenGiftState.SevenGiftState_CanResign:
                AllSignBtn.SetActive(false);
                break;
            // CanNotSign and unknown states leave the button's visibility unchanged.
            default:
                break;
        }


        // Second pass that can undo the first: a CanResign all-days state shows the button again
        // once every day is Signed.
        switch ((SevenGiftState)(Singleton<SevenGiftInfoManager>.instance.allGiftState))
        {
            case SevenGiftState.SevenGiftState_Signed:
                break;
            case SevenGiftState.SevenGiftState_CanResign:
                // For example, seven Signed days give a count of 7 and the button shows. With six
                // Signed and one CanResign, the count is 6 and the button stays hidden from the
                // first pass.
                if (count == 7)
                {
                    AllSignBtn.SetActive(true);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Translates a reply into a tipPopAll slot. Type 1 with index 1..7 shows day slot index-1, and
    /// any other type shows the all-days slot 7.
    /// </summary>
    private void popUpGift(int type, int index)
    {
        if (type == 1)
        {
            // With type 1, an index outside 1..7 shows no prompt at all.
            switch (index)
            {
                case 1:
                    tipPopAll(0);
                    break;
                case 2:
                    tipPopAll(1);
                    break;
                case 3:
                    tipPopAll(2);
                    break;
                case 4:
                    tipPopAll(3);
                    break;
                case 5:
                    tipPopAll(4);
                    break;
                case 6:
                    tipPopAll(5);
                    break;
                case 7:
                    tipPopAll(6);
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Reached for every type other than 1. The index is ignored, so popUpGift(2, 1) and
            // popUpGift(2, 5) both list the allGiftID set.
            tipPopAll(7);
        }
    }
}
