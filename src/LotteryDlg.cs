/*
 * Runs a five-card prize draw dialog. It asks the server for the current prize set and shows the
 * five prizes in a grid, counts down until that set runs out, and when a card is picked asks the
 * server which prize was won and flips the cards to reveal it. Each MSG_*_ACK handler reads its
 * Message with Pop calls in a fixed field order. It then fills backpackContents with item codes
 * and Count with display strings, and sets backpackGrid.refreshCount so the grid rebuilds. The
 * arrays byPrizeType, nMaterials, byMaterial1Times and byMaterial1Day keep the last loaded prize
 * set, and the get-prize handler matches the won prize against them. Coroutines poll every frame
 * until grid slot 4 is non-null before touching its tweens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LotteryDlg : EventBehaviour
{
    /// <summary>
    /// Item code per card slot; its UIResourceGrid is reached through backpackGrid, and index i
    /// here lines up with index i in Count.
    /// </summary>
    public GridIntContents backpackContents;
    /// <summary>
    /// Text shown on each card, such as an amount or a duration, kept index-aligned with
    /// backpackContents.
    /// </summary>
    public GridStringContents Count;

    UIResourceGrid _backpackGrid;
    /// <summary>
    /// Looks up the UIResourceGrid on backpackContents once and caches it. It returns null while
    /// backpackContents is unassigned, and every caller dereferences the result directly.
    /// </summary>
    UIResourceGrid backpackGrid
    {
        get
        {
            if (backpackContents == null)
            {
                return null;
            }
            if (_backpackGrid == null)
            {
                _backpackGrid = backpackContents.GetComponent<UIResourceGrid>();
            }
            return _backpackGrid;
        }
    }

    public GameObject PanelNotice;
    public GameObject PanelMask;
    public UILabel GCash;
    public UILabel MCash;
    public UILabel Ticket;
    public UILabel NoticeText;
    public int CurGCash;
    public int CurMCash;
    /// <summary>
    /// Ticket count as sent in the load-info reply; at zero, the ticket start shows a prompt
    /// instead of drawing.
    /// </summary>
    public byte CurTicket;
    public UIButton ButtonStart;
    public UIButton ButtonTicketStart;
    public UIButton ButtonLottery;
    public GameObject BlackBoard;
    public GameObject PanelWaiting;
    public GameObject PanelGuideLotty;
    public GameObject PanelGuideEndLottery;

    GameObject BanCardItem;
    GameObject ChooseCardItem;
    List<int> CardNum;
    int CurCardIndex;
    /// <summary>
    /// Set once a prize is won; ClosePanelBase only resets the dialog when this is true.
    /// </summary>
    bool bGetMaterial;
    /// <summary>
    /// Set at the end of RotateCardInit; ClosePanelMask and CloseAddTimeDlg only hide the mask once
    /// it is true.
    /// </summary>
    bool PayCash;
    bool CanBanCard;

    public StateGuide guide;

    int m_nMaterialCode;
    byte m_byMaterialNum;
    /// <summary>
    /// The last loaded prize set per slot. For prize types 1 and 2, the nMaterials entry is
    /// overwritten with 1 or 0 after its amount is copied into the display text, so later matching
    /// compares those codes and not amounts.
    /// </summary>
    byte[] byPrizeType = new byte[5];
    int[] nMaterials = new int[5] { 0, 0, 0, 0, 0 };
    int[] byMaterial1Day = new int[5] { 0, 0, 0, 0, 0 };
    int[] byMaterial1Times = new int[5] { 0, 0, 0, 0, 0 };

    public UILabel timeLimit;
    int endTime;
    int currentTime;
    /// <summary>
    /// Seconds remaining as sent by the server; CountDown decrements it once per second.
    /// </summary>
    int startTime;
    int second;
    int minute;
    int hour;
    string printTimeH;
    string printTimeM;
    string printTimeS;
    string stringEndTime;
    bool plusM = false;
    /// <summary>
    /// Time.time of the last countdown tick.
    /// </summary>
    float LastTime = 0;
    /// <summary>
    /// Lets Update run CountDown. Both ack handlers set it, and it is cleared when the timer passes
    /// zero.
    /// </summary>
    bool getPrizeInfo = false;

    void Start()
    {
        // The first-login tip appears once, then the flag is cleared so it does not appear again.
        if (ModelLocator.getInstance.isFirstLogin)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LOTTERY_DLG_START_TIP], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
            ModelLocator.getInstance.isFirstLogin = false;
        }
        StartCoroutine(UpdateNewStep());
    }
    
    /// <summary>
    /// Resets the per-round state and requests the prize set. ResetLotteryDlg also calls this to
    /// start a whole new round after a prize is taken.
    /// </summary>
    void OnStart()
    {
        Singleton<NormalStateManager>.instance.state = gameObject;
        GetMaterialReq();
        StartCoroutine(InitCardPos());
        CardNum = new List<int>();
        for (int i = 0; i < 5; i++)
        {
            CardNum.Add(i);
        }
        CurGCash = UserMgr.getInstance.GCash;
        CurMCash = UserMgr.getInstance.MCash;
        PayCash = false;
        bGetMaterial = false;
        // The mask stays up until RotateCardInit hides it once the grid is built.
        PanelMask.SetActive(true);
        CanBanCard = true;
        BlackBoard.SetActive(false);
    }

    void Update()
    {
        if (getPrizeInfo)
        {
            CountDown();
        }
    }

    /// <summary>
    /// Records the clicked card; the get-prize reply later reads this object's parent name to find
    /// the slot index.
    /// </summary>
    void ChooseCard(GameObject go)
    {
        ChooseCardItem = go;
        MSG_LOTTERY_GET_PRIZE_REQ();
    }

    /// <summary>
    /// Waits for slot 4 to exist, then sets each active card's tween start x to a fixed column with
    /// a 2 second delay. For example, slot 1 starts at -115 and slot 4 at 230, and every card sits
    /// at y -6. Only the start point is set here; the end x is left as it was.
    /// </summary>
    IEnumerator InitCardPos()
    {
        while(backpackGrid[4] == null)
        {
            yield return 1;
        }
        for(int i = 0; i < 5; i++)
        {
            if (this.backpackGrid[i].activeSelf)
            {
                TweenPosition tp = this.backpackGrid[i].gameObject.GetComponent<TweenPosition>();
                tp.delay = 2f;
                if (i == 0)
                {
                    tp.from.x = -230;
                }
                else if (i == 1)
                {
                    tp.from.x = -115;
                }
                else if (i == 2)
                {
                    tp.from.x = 0;
                }
                else if (i == 3)
                {
                    tp.from.x = 115;
                }
                else if (i == 4)
                {
                    tp.from.x = 230;
                }
                tp.from.y = -6;
                tp.to.y = -6;
            }
        }
    }

    //按下开始抽奖
    IEnumerator StartPrize()
    {
        // Hides all three start buttons and pulls the mask forward to z -150 for the 3 second wait
        // before the cards spread.
        ButtonLottery.gameObject.SetActive(false);
        ButtonStart.gameObject.SetActive(false);
        ButtonTicketStart.gameObject.SetActive(false);
        PanelMask.SetActive(true);
        PanelMask.transform.localPosition = new Vector3(0, 0, -150);
        yield return new WaitForSeconds(3f);
        // j counts only active cards, so the nth active card goes to the nth column whatever its
        // slot index. If slot 1 were inactive, slot 2 would move to -115. Every card starts from x
        // 0, so they fan out from the centre.
        int j = 0;
        for (int i = 0; i < 5; i++)
        {
            if (this.backpackGrid[i].activeSelf)
            {
                TweenPosition tp = this.backpackGrid[i].gameObject.GetComponent<TweenPosition>();
                tp.delay = 0f;
                if (j == 0)
                {
                    tp.from.x = 0;
                    tp.to.x = -230;
                }
                else if (j == 1)
                {
                    tp.from.x = 0;
                    tp.to.x = -115;
                }
                else if (j == 2)
                {
                    tp.from.x = 0;
                    tp.to.x = 0;
                }
                else if (j == 3)
                {
                    tp.from.x = 0;
                    tp.to.x = 115;
                }
                else if (j == 4)
                {
                    tp.from.x = 0;
                    tp.to.x = 230;
                }
                tp.enabled = true;
                j++;
                // Reset after enabling so the tween replays from its new start point.
                tp.Reset();
            }
        }
    }

    /// <summary>
    /// With zero tickets only a prompt is shown; otherwise this runs the same animation as the cash
    /// start. No ticket is deducted here; CurTicket is lowered in the get-prize reply.
    /// </summary>
    void StartPrizeByTicket()
    {
        if (CurTicket == 0)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LOTTERY_DLG_START_PRIZE_BY_TICKET_TIP], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
        else
        {
            StartCoroutine(StartPrize());
        }
    }

    //关闭背景板
    IEnumerator ClosePanelMask()
    {
        // Waits 1 second, then hides the mask only after the cards have been laid out.
        yield return new WaitForSeconds(1f);
        if (PayCash)
        {
            PanelMask.SetActive(false);
        }
    }

    IEnumerator ClosePanelBase()
    {
        yield return new WaitForSeconds(1f);
        // Starts a new round only if a prize has already been taken this round.
        if (bGetMaterial)
        {
            PanelMask.SetActive(false);
            ResetLotteryDlg();
        }
    }

    //关闭领取界面
    void CloseLotteryDlg()
    {
        // At new-player step 23, the guide tip is shown before the dialog closes.
        if (UserMgr.getInstance.NewPlayerStep == 23)
        {
            guide.ShowTipTool();
        }
        PanelMask.SetActive(false);
        // Clearing refreshCount empties the grid, and the shared popup counter is decremented as
        // the dialog hides.
        backpackGrid.refreshCount = 0;
        gameObject.SetActive(false);
        PopupMask.popupCount--;
    }


    //获取纸条请求
    void GetMaterialReq()
    {
        PanelWaiting.SetActive(true);
        // Sends the load-info request; the reply is handled by MSG_LOTTERY_LOAD_PRIZE_INFO_ACK,
        // which hides PanelWaiting again.
        Singleton<ClientSocket>.instance.SendMessage(2200, (int)LOTTERY_BASE.LOTTERY_LOAD_PRIZE_INFO_REQ);
    }

    void MSG_LOTTERY_LOAD_PRIZE_INFO_ACK(Message msg)
    {
        PanelWaiting.SetActive(false);
        msg.Clear();
        byte ReturnType = 0;
        // Field order: return type, ticket count, five prize records of type, material, times and
        // days, then the remaining seconds.
        msg.Pop(ref ReturnType);
        msg.Pop(ref CurTicket);
        ButtonLottery.gameObject.SetActive(true);
        ButtonStart.gameObject.SetActive(true);
        ButtonTicketStart.gameObject.SetActive(true);
        // A return type of 0 enables the two cash buttons, 1 enables the ticket button, and any
        // other value disables all three.
        ButtonLottery.isEnabled = ReturnType == 0 ? true : false;
        ButtonTicketStart.isEnabled = ReturnType == 1 ? true : false;
        ButtonStart.isEnabled = ReturnType == 0 ? true : false;
        List<int> materialCode = new List<int>();
        List<string> materialNum = new List<string>();
        // Types 2 and 1 show the amount as text and replace the code with 0 or 1. Type 0 keeps the
        // item code, and its text depends on times and days, where -1 means unlimited: times -1
        // with days 7 gives "7" plus TIP1, times 3 with days -1 gives "3" plus TIP2, and both -1
        // gives empty text. A type outside 0 to 2 adds a code but no text.
        for (int i = 0; i < 5; i++)
        {
            msg.Pop(ref byPrizeType[i]).Pop(ref nMaterials[i]).Pop(ref byMaterial1Times[i]).Pop(ref byMaterial1Day[i]);
            if (byPrizeType[i] == 2) //Diamond
            {
                materialNum.Add(nMaterials[i].ToString());
                nMaterials[i] = 0;
            }
            else if (byPrizeType[i] == 1) //M金币
            {
                materialNum.Add(nMaterials[i].ToString());
                nMaterials[i] = 1;
            }
            materialCode.Add(nMaterials[i]);
            if (byPrizeType[i] == 0)
            {
                if ((byMaterial1Times[i] == -1) && (byMaterial1Day[i] == -1))
                {
                    materialNum.Add(string.Empty);
                }
                else if (byMaterial1Times[i] == -1)   //次数无限
                {
                    materialNum.Add(byMaterial1Day[i] + UserMgr.getInstance.languageReader[LanguageKey.LOTTERY_DLG_LOTTERY_LOAD_PRIZE_INFO_ACK_TIP1]);
                }
                else  //天数无限
                {
                    materialNum.Add(byMaterial1Times[i] + UserMgr.getInstance.languageReader[LanguageKey.LOTTERY_DLG_LOTTERY_LOAD_PRIZE_INFO_ACK_TIP2]);
                }
            }
        }
        msg.Pop(ref startTime);
        getPrizeInfo = true;
        // Both lists are assigned before refreshCount is set to 5, so the grid rebuilds from the
        // new contents.
        backpackContents.intContents = materialCode;
        Count.stringContents = materialNum;
       
        backpackGrid.refreshCount = materialCode.Count;
        StartCoroutine(RotateCardInit());
      
    }

    /// <summary>
    /// Waits for the rebuilt grid, shows the start buttons, hides the mask, and gives every card's
    /// fade a 0.5 second delay. Setting PayCash last lets the close paths hide the mask from then
    /// on.
    /// </summary>
    IEnumerator RotateCardInit()
    {
        while (backpackGrid[4] == null)
        {
            yield return 1;
        }
        ButtonLottery.gameObject.SetActive(true);
        ButtonTicketStart.gameObject.SetActive(true);
        PanelMask.SetActive(false);
        for (int i = 0; i < 5; i++)
        {
            TweenAlpha ta = this.backpackGrid[i].gameObject.GetComponentInChildren<TweenAlpha>();
            ta.delay = 0.5f;
        }
        PayCash = true;
    }
    //关闭时间增加面板
    void CloseAddTimeDlg()
    {
        if (PayCash)
        {
            PanelMask.SetActive(false);
        }
    }

    /// <summary>
    /// Empties the grid first so that OnStart's new load-info reply rebuilds it from scratch.
    /// </summary>
    void ResetLotteryDlg()
    {
        backpackGrid.refreshCount = 0;
        OnStart();
    }

    /// <summary>
    /// Once per second, endTime takes the current startTime and startTime then drops by one, so the
    /// shown value is one tick behind startTime. For example, with startTime 0, endTime shows 0; on
    /// the next tick it becomes -1, which is clamped to 0, stops the countdown and sends an unpaid
    /// refresh (type 0).
    /// </summary>
    void CountDown()
    {
        if (Time.time > LastTime + 1)
        {
            LastTime = Time.time;
            endTime = startTime--;
        }

        if (endTime < 0)
        {
            endTime = 0;
            getPrizeInfo = false;
            MSG_LOTTERY_REFRESH_PRIZE_REQ(0);
        }
        // Splits the seconds into clock fields: 3725 gives hour 1, minute 2 and second 5, shown as
        // "1:02:05". Both hour branches add an empty prefix, so the hour is never zero-padded.
        second = endTime % 60;
        minute = (endTime / 60) % 60;
        hour = (endTime / (60 * 60)) % 24;
        currentTime = Mathf.CeilToInt(Time.fixedTime);
        if (hour < 10)
        {
            printTimeH = "";
        }
        else
        {
            printTimeH = "";
        }

        if (minute < 10)
        {
            printTimeM = ":0";
        }
        else
        {
            printTimeM = ":";
        }

        if (second < 10)
        {
            printTimeS = ":0";
        }
        else
        {
            printTimeS = ":";
        }
        stringEndTime = printTimeH + hour + printTimeM + minute + printTimeS + second;
        timeLimit.text = stringEndTime;
    }
    /// <summary>
    /// A paid refresh (type 1); plusM tells the refresh reply to deduct 100 M cash.
    /// </summary>
    void RefreshClick()
    {
        MSG_LOTTERY_REFRESH_PRIZE_REQ(1);
        plusM = true;
    }

    void MSG_LOTTERY_REFRESH_PRIZE_REQ(byte byRefreshType)
    {
        PanelWaiting.SetActive(true);
        // The refresh type byte is sent after the request id.
        Singleton<ClientSocket>.instance.SendMessage(2200, (int)LOTTERY_BASE.LOTTERY_REFRESH_PRIZE_REQ, byRefreshType);
    }

    /// <summary>
    /// A prizeCode of 0 loads a new prize set and 1 shows a prompt. plusM is cleared on every path
    /// so a later timed refresh is never charged.
    /// </summary>
    void MSG_LOTTERY_REFRESH_PRIZE_ACK(Message msg)
    {
        PanelWaiting.SetActive(false);
        msg.Clear();
        int prizeCode = 0;
        byte ReturnType = 0;
        int curCode = 0;
        byte curTicket = 0;
        msg.Pop(ref prizeCode);
        if (prizeCode == 0)
        {
            backpackGrid.refreshCount = 0;
            // Field order after the code: return type, a code, the ticket count, five prize
            // records, then the remaining seconds.
            msg.Pop(ref ReturnType).Pop(ref curCode).Pop(ref curTicket);
            // Here the buttons follow the ticket field: 0 enables the cash buttons and 1 enables
            // the ticket button.
            ButtonLottery.isEnabled = curTicket == 0 ? true : false;
            ButtonTicketStart.isEnabled = curTicket == 1 ? true : false;
            ButtonStart.isEnabled = curTicket == 0 ? true : false;


            List<int> materialCode = new List<int>();
            List<string> materialNum = new List<string>();
            // Decodes the five prize records the same way as the load-info reply.
            for (int i = 0; i < 5; i++)
            {
                msg.Pop(ref byPrizeType[i]).Pop(ref nMaterials[i]).Pop(ref byMaterial1Times[i]).Pop(ref byMaterial1Day[i]);
                if (byPrizeType[i] == 2) //Diamond
                {
                    materialNum.Add(nMaterials[i].ToString());
                    nMaterials[i] = 0;
                }
                else if (byPrizeType[i] == 1) //M金币
                {
                    materialNum.Add(nMaterials[i].ToString());
                    nMaterials[i] = 1;
                }
                materialCode.Add(nMaterials[i]);
                if (byPrizeType[i] == 0)
                {
                    if ((byMaterial1Times[i] == -1) && (byMaterial1Day[i] == -1))
                    {
                        materialNum.Add(string.Empty);
                    }
                    else if (byMaterial1Times[i] == -1)   //次数无限
                    {
                        materialNum.Add(byMaterial1Day[i] + UserMgr.getInstance.languageReader[LanguageKey.LOTTERY_DLG_LOTTERY_LOAD_PRIZE_INFO_ACK_TIP1]);
                    }
                    else  //天数无限
                    {
                        materialNum.Add(byMaterial1Times[i] + UserMgr.getInstance.languageReader[LanguageKey.LOTTERY_DLG_LOTTERY_LOAD_PRIZE_INFO_ACK_TIP2]);
                    }
                }
            }
            msg.Pop(ref startTime);
            getPrizeInfo = true;
            backpackContents.intContents = materialCode;
            Count.stringContents = materialNum;
            backpackGrid.refreshCount = materialCode.Count;
            // Only the card positions are re-laid out here; RotateCardInit is not run, so PayCash
            // and the mask are left as they are.
            StartCoroutine(InitCardPos());
            // For a paid refresh, 100 M cash is taken locally, the lobby display is updated if a
            // StateLobby is found on the UI root, and the loss is reported through DCCoin.
            if (plusM)
            {
                UserMgr.getInstance.MCash -= 100;
                CurMCash = UserMgr.getInstance.MCash;
                StateLobby _stateLobby = GameObject.Find("UI Root (2D)").GetComponent<StateLobby>();
                if (_stateLobby != null)
                {
                    _stateLobby.RefreshCash(0, -100);
                }
                DCCoin.lost("抽奖", 100, UserMgr.getInstance.MCash);
            }
        }
        else if (prizeCode == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LOTTERY_DLG_REFRESH_PRIZE_ACK_TIP], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
        plusM = false;
    }

    /// <summary>
    /// Sends the get-prize request. When task 7 is incomplete and states 11 and 12 are 1 and 0, a
    /// second message is also sent. The same condition shows guide panels in the get-prize reply
    /// and in UpdateNewStep.
    /// </summary>
    void MSG_LOTTERY_GET_PRIZE_REQ()
    {
        PanelWaiting.SetActive(true);
        Singleton<ClientSocket>.instance.SendMessage(2200, (int)LOTTERY_BASE.LOTTERY_GET_PRIZE_REQ);
        if(Singleton<TaskManager>.instance[7] != null 
            && Singleton<TaskManager>.instance[7].state == TaskManager.TaskState.Incompleted
            && ModelLocator.getInstance.GetByState(11) == 1
            && ModelLocator.getInstance.GetByState(12) == 0)
        {
            Singleton<ClientSocket>.instance.SendMessage(700, 98, 12);
        }
    }

    void MSG_LOTTERY_GET_PRIZE_ACK(Message msg)
    {
        PanelWaiting.SetActive(false);
        int PrizeCode = 0;
        msg.Clear();
        int ReturnType = 0;
        byte byFirstGetFlag = 0;
        int nPrizeContext = 0;
        byte byPrize = 0;
        int _nMaterialCode = 0;
        int nMaterial1Times = 0;
        int nMaterial1Day = 0;
        int i1 = 0;
        string sName = string.Empty;
        msg.Pop(ref ReturnType);
        if (ReturnType == 0)
        {
            // Field order after the return type: first-get flag, prize context, prize type,
            // material code or amount, times and days.
            msg.Pop(ref byFirstGetFlag).Pop(ref nPrizeContext).Pop(ref byPrize).Pop(ref _nMaterialCode).Pop(ref nMaterial1Times).Pop(ref nMaterial1Day);
            // PrizeCode keeps the raw value, which is an amount for types 1 and 2, before the code
            // is normalised to 0 or 1 to match nMaterials.
            PrizeCode = _nMaterialCode;
            if (byPrize == 2)  //diamond
            {
                _nMaterialCode = 0;
            }
            else if (byPrize == 1)  //M金币
            {
                _nMaterialCode = 1;
            }
            PanelMask.SetActive(false);
            // The slot index is the last character of the picked card's parent name, so a name
            // ending in 3 gives slot 3. Only a one-digit suffix parses to a slot.
            string key = ChooseCardItem.transform.parent.name;
            string index = key.Substring(key.Length - 1, 1);
            int chooseIndex = int.Parse(index);
            // Finds a slot holding the won prize and swaps it with the picked slot in both lists,
            // so the picked card shows what was won. When the code is 0 or 1, the shown amount
            // must also equal PrizeCode, and the search stops at the first match. Other matching
            // slots are each swapped with the picked slot without stopping.
            for (int i = 0; i < 5; i++)
            {
                if (byPrizeType[i] == byPrize && nMaterials[i] == _nMaterialCode && byMaterial1Times[i] == nMaterial1Times && byMaterial1Day[i] == nMaterial1Day)
                {
                    if (_nMaterialCode == 0 || _nMaterialCode == 1)  //贵重物品
                    {
                        if (int.Parse(Count.stringContents[i]) == PrizeCode)
                        {
                            i1 = backpackContents.intContents[i];//原来用奖券抽到的物品
                            sName = Count.stringContents[i];
                            backpackContents.intContents[i] = backpackContents.intContents[chooseIndex];//原来奖券抽到位置的物品
                            Count.stringContents[i] = Count.stringContents[chooseIndex];
                            backpackContents.intContents[chooseIndex] = i1;
                            Count.stringContents[chooseIndex] = sName;
                            break;
                        }
                    }
                    else
                    {
                        i1 = backpackContents.intContents[i];
                        sName = Count.stringContents[i];
                        backpackContents.intContents[i] = backpackContents.intContents[chooseIndex];
                        Count.stringContents[i] = Count.stringContents[chooseIndex];
                        backpackContents.intContents[chooseIndex] = i1;
                        Count.stringContents[chooseIndex] = sName;
                    }
                }
            }
            
            // The picked card flips, fades in after 0.5 seconds and is scaled to 1.2.
            TweenRotation tr = this.backpackGrid[chooseIndex].gameObject.GetComponent<TweenRotation>();
            tr.Play(false);
            TweenAlpha ta = this.backpackGrid[chooseIndex].gameObject.GetComponentInChildren<TweenAlpha>();
            ta.delay = 0.5f;
            ta.from = 0f;
            ta.to = 1f;
            ta.enabled = true;
            ta.Reset();
            this.backpackGrid[chooseIndex].transform.localScale = Vector3.one * 1.2f;
            if (Singleton<TaskManager>.instance[7] != null
            && Singleton<TaskManager>.instance[7].state == TaskManager.TaskState.Incompleted
            && ModelLocator.getInstance.GetByState(11) == 1
            && ModelLocator.getInstance.GetByState(12) == 0)
            {
                // Points the end-of-draw guide at the picked card and turns on its button effect.
                PanelGuideEndLottery.GetComponent<PanelGuide>().GuideBtn[0] = backpackGrid[chooseIndex].gameObject;
                backpackGrid[chooseIndex].gameObject.GetComponent<ButtonEftRound>().enabled = true;
                PanelGuideEndLottery.SetActive(true);
            }
            // Every card's tween keeps its current x; only the picked card's end z becomes -7.
            for (int i = 0; i < 5; i++)
            {
                TweenPosition tp = this.backpackGrid[i].gameObject.GetComponent<TweenPosition>();
                tp.from.x = this.backpackGrid[i].gameObject.transform.localPosition.x;
                tp.to.x = this.backpackGrid[i].gameObject.transform.localPosition.x;
                if (i == chooseIndex)
                {
                    tp.to.z = -7;
                }
                tp.enabled = true;
                tp.Reset();
            }
            // The other cards flip and fade in the same way, revealing what they held.
            for (int i = 0; i < 5; i++)
            {
                if (i == chooseIndex)
                {
                    continue;
                }
                TweenRotation tr2 = this.backpackGrid[i].gameObject.GetComponent<TweenRotation>();
                tr2.Play(false);
                TweenAlpha ta2 = this.backpackGrid[i].gameObject.GetComponentInChildren<TweenAlpha>();
                ta2.delay = 0.5f;
                ta2.from = 0f;
                ta2.to = 1f;
                ta2.enabled = true;
                ta2.Reset();
            }
            // Lets ClosePanelBase start a new round, and shows BlackBoard.
            bGetMaterial = true;
            BlackBoard.SetActive(true);
            // Takes 100 G cash locally and updates the lobby display if a StateLobby is found.
            UserMgr.getInstance.GCash -= 100;
            StateLobby _stateLobby = GameObject.Find("UI Root (2D)").GetComponent<StateLobby>();
            if (_stateLobby != null)
            {
                _stateLobby.RefreshCash(-100, 0);
            }
            // The local ticket count only drops when the server's first-get flag is 1.
            if (byFirstGetFlag == 1)
            {
                CurTicket--;
            }
            // Items are reported as gained. With unlimited times the count is 1, with unlimited
            // days the count is the times value, and when neither is -1 nothing is reported.
            if (byPrize == 0)
            {
                if (nMaterial1Times == -1)
                {
                    DCItem.get(_nMaterialCode.ToString(), ((ToolPart)Singleton<ItemInformationManager>.instance[_nMaterialCode].smallType).ToString(), 1, "抽奖获得");
                }
                else if (nMaterial1Day == -1)
                {
                    DCItem.get(_nMaterialCode.ToString(), ((ToolPart)Singleton<ItemInformationManager>.instance[_nMaterialCode].smallType).ToString(), nMaterial1Times, "抽奖获得");
                }
            }
        }
        else if (ReturnType == 1)
        {
            // Return types 1 and 2 each show their own prompt, and the cards stay as they were.
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LOTTERY_DLG_GET_PRIZE_ACK_TIP1], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
        else if (ReturnType == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LOTTERY_DLG_GET_PRIZE_ACK_TIP2], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
    }

    IEnumerator UpdateNewStep()
    {
        // Yielding a plain value resumes on the next frame, so the guide check runs one frame
        // after Start.
        yield return 10;
        
        if (Singleton<TaskManager>.instance[7] != null
            && Singleton<TaskManager>.instance[7].state == TaskManager.TaskState.Incompleted
            && ModelLocator.getInstance.GetByState(11) == 1
            && ModelLocator.getInstance.GetByState(12) == 0)
        {
            
                PanelGuideLotty.SetActive(true);
            
        }
    }
}
