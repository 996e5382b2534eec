/*
 * Runs the ranking screen. Each tab handler shows one of five rank panels, restores the scroll
 * view to the state captured in Awake, shows the waiting panel and asks RankManager for page 0 of
 * that ranking. The server's replies come in through the public ACK methods, which pass the
 * message to RankManager and hide the waiting panel. Update keeps asking for further pages, based
 * on the rank number of the last row under PanelRank. Selecting a row, or pressing Escape on
 * Android, opens player info or the exit notice.
 */
using UnityEngine;
using System.Collections;

public class StateRank : EventBehaviour
{
    public GameObject PanelInfo;
    public GameObject PanelWaiting;
    public GameObject PanelNotice;
    public UILabel NoticeText;
    public GameObject PanelExitGame;
    public GameObject PanelConsum;
    public GameObject PanelLevel;
    public GameObject PanelCharm;
    public GameObject PanelCouple;
    public GameObject PanelSkill;
    public GameObject PanelRank;

    public Transform PanelDragTransform;
    public UIPanel PanelDragUIPanel;
    /// <summary>
    /// Starting position and clip range of the scroll view, captured in Awake and written back on
    /// every tab switch so a new ranking opens at the initial scroll position.
    /// </summary>
    public Vector3 DragVect;
    public Vector4 DragRange;

    /// <summary>
    /// Filled once in Awake from GCash and MCash, and not refreshed anywhere in this class.
    /// </summary>
    public UILabel LabelGlod;
    public UILabel LabelCoin;

    /// <summary>
    /// Receives an OnClick message from OnPlayerSelect, before the selected nickname is sent.
    /// </summary>
    public Popup ButtonInfo;

    void Awake()
    {
        // Registers the notice dialog first, so anything that uses NoticeDlg.instance during
        // startup finds this screen's panel.
        NoticeDlgInstance();
        DragVect = PanelDragTransform.localPosition;
        DragRange = PanelDragUIPanel.clipRange;
        LabelGlod.text = UserMgr.getInstance.GCash.ToString();
        LabelCoin.text = UserMgr.getInstance.MCash.ToString();
        // Background music loops while this screen is open; GoToCommunityHall turns looping off
        // again before leaving.
        GameObject ob = GameObject.FindGameObjectWithTag("BGMusic");
        if (ob != null)
        {
            ob.GetComponent<AudioSource>().loop = true;
        }

    }

    void LateUpdate()
    {
        // LateUpdate runs after every Update, so SwitchWaiting gets PanelWaiting after the frame's
        // requests and acknowledgements have set it.
        ClientSocket.instance.SwitchWaiting(PanelWaiting);
    }

    void Update()
    {

        // If NoticeDlg.instance has been cleared, it is pointed back at this screen's notice
        // panel.
        if (NoticeDlg.instance == null)
        {
            NoticeDlgInstance();
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                PanelNotice.SetActive(true);
                // The panel is given the name ExitGame, which matches the ExitGame method below.
                PanelNotice.SendMessage("SetFunctionName", "ExitGame");
                NoticeText.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_197];
            }
        }
        // Paging stops once curPage reaches maxPage.
        if (RankManager.instance.curPage != RankManager.instance.maxPage)
        {
            // With fewer than two rows there is no last rank worth reading yet.
            if (PanelRank.transform.GetChildCount() < 2)
            {
                return;
            }
            // The last child's name must have the form "Rank : N"; any other name makes int.Parse
            // throw.
            int lastPlayerRank = int.Parse(PanelRank.transform.GetChild(PanelRank.transform.GetChildCount() - 1).name.Replace("Rank : ", string.Empty));
            // A new page is requested when the last rank passes the middle of the current page.
            // With pagecount 20 and curPage 0, the limit is 0 + 10; a last row named "Rank : 20"
            // passes it, so page 1 is requested. The next limit is 20 + 10 = 30, which is only
            // passed when page 1's rows push the last rank to 40.
            if (RankManager.instance.pagecount * RankManager.instance.curPage + RankManager.instance.pagecount / 2 < lastPlayerRank)
            {
                RankManager.instance.curPage++;
                // The kind of ranking last opened chooses which request is sent for the new page;
                // a kind not listed sends nothing, although curPage has already gone up.
                switch ((int)RankManager.instance.kind)
                {
                    case (int)RankManager.RankKind.Level:
                        RankManager.instance.OnRKLVRankReq(RankManager.instance.curPage);
                        break;
                    case (int)RankManager.RankKind.Charm:
                        RankManager.instance.OnRKFlowerCharmReq(RankManager.instance.curPage);
                        break;
                    case (int)RankManager.RankKind.Skill:
                        RankManager.instance.OnRKSongStarReq(RankManager.instance.curPage);
                        break;
                    case (int)RankManager.RankKind.Couple:
                        RankManager.instance.OnRKCoupleValueReq(RankManager.instance.curPage);
                        break;
                    case (int)RankManager.RankKind.Consumption:
                        RankManager.instance.OnRKConsumptionReq(RankManager.instance.curPage);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Toggle handlers also fire for the tab being unchecked; only check == true acts. Each of the
    /// five handlers shows exactly its own panel, resets the scroll view and requests page 0.
    /// </summary>
    void OnRankCharmClick(bool check)
    {
        if (check)
        {
            PanelWaiting.SetActive(true);
            PanelConsum.SetActive(false);
            PanelLevel.SetActive(false);
            PanelCharm.SetActive(true);
            PanelCouple.SetActive(false);
            PanelSkill.SetActive(false);
            PanelDragTransform.localPosition = DragVect;
            PanelDragUIPanel.clipRange = DragRange;
            RankManager.instance.OnRKFlowerCharmReq(0);
        }

    }

    /// <summary>
    /// Same pattern as OnRankCharmClick, for the skill ranking.
    /// </summary>
    void OnRankSkillClick(bool check)
    {
        if (check)
        {
            PanelWaiting.SetActive(true);
            PanelConsum.SetActive(false);
            PanelLevel.SetActive(false);
            PanelCharm.SetActive(false);
            PanelCouple.SetActive(false);
            PanelSkill.SetActive(true);
            PanelDragTransform.localPosition = DragVect;
            PanelDragUIPanel.clipRange = DragRange;
            RankManager.instance.OnRKSongStarReq(0);
        }

    }

    /// <summary>
    /// Same pattern, for the level ranking.
    /// </summary>
    void OnRankLevelClick(bool check)
    {
        if (check)
        {
            PanelWaiting.SetActive(true);
            PanelConsum.SetActive(false);
            PanelLevel.SetActive(true);
            PanelCharm.SetActive(false);
            PanelCouple.SetActive(false);
            PanelSkill.SetActive(false);
            PanelDragTransform.localPosition = DragVect;
            PanelDragUIPanel.clipRange = DragRange;
            RankManager.instance.OnRKLVRankReq(0);
        }

    }

    /// <summary>
    /// Same pattern, for the couple ranking.
    /// </summary>
    void OnRankCoupleValue(bool check)
    {
        if (check)
        {
            PanelWaiting.SetActive(true);
            PanelConsum.SetActive(false);
            PanelLevel.SetActive(false);
            PanelCharm.SetActive(false);
            PanelCouple.SetActive(true);
            PanelSkill.SetActive(false);
            PanelDragTransform.localPosition = DragVect;
            PanelDragUIPanel.clipRange = DragRange;
            RankManager.instance.OnRKCoupleValueReq(0);
        }

    }

    /// <summary>
    /// Same pattern, for the consumption ranking.
    /// </summary>
    void OnRankConsumption(bool check)
    {
        if (check)
        {
            PanelWaiting.SetActive(true);
            PanelConsum.SetActive(true);
            PanelLevel.SetActive(false);
            PanelCharm.SetActive(false);
            PanelCouple.SetActive(false);
            PanelSkill.SetActive(false);
            PanelDragTransform.localPosition = DragVect;
            PanelDragUIPanel.clipRange = DragRange;
            RankManager.instance.OnRKConsumptionReq(0);
        }

    }

    /// <summary>
    /// Sets the user state flags, opens the info popup and stores the selected nickname, then after
    /// 0.3 s sends requests (700, 9) and (5000, 58) with that nickname. The grid's selectionIndex
    /// is read again after the wait, so it has to stay valid until it is reset to -1 at the end.
    /// </summary>
    IEnumerator OnPlayerSelect(GameObject grid)
    {
        UserMgr.getInstance.byUserCoupleState = 0;
        UserMgr.getInstance.byStatePlayerInfo = 2;
        ButtonInfo.SendMessage("OnClick");
        UserMgr.getInstance.TargetName = RankManager.instance.nicknames[grid.GetComponent<UIResourceGrid>().selectionIndex];
        yield return new WaitForSeconds(0.3f);
        ClientSocket.instance.SendMessage(700, 9, RankManager.instance.nicknames[grid.GetComponent<UIResourceGrid>().selectionIndex]);
        ClientSocket.instance.SendMessage(5000, 58, RankManager.instance.nicknames[grid.GetComponent<UIResourceGrid>().selectionIndex]);
        grid.GetComponent<UIResourceGrid>().selectionIndex = -1;

    }

    /// <summary>
    /// Shows the info panel for all player types and raises PopupMask.popupCount; whatever closes
    /// the panel has to lower the count again. After 0.3 s it requests the player's data and passes
    /// the name to the panel.
    /// </summary>
    IEnumerator OpenUserInfoDialog(string nickname)
    {

        PanelInfo.SetActive(true);
        PanelInfo.SendMessage("ShowPanelInfo", PlayerInformationManager.PlayerType.All);
        PopupMask.popupCount += 1;
        yield return new WaitForSeconds(0.3f);
        ClientSocket.instance.SendMessage(700, 9, nickname);
        PanelInfo.SendMessage("SendPlayerName", nickname);
    }

    void GetPrize()
    {
    }

    /// <summary>
    /// Records where the player came from and where they are going, then hands the scene load to
    /// Preload.
    /// </summary>
    void GoToCommunityHall()
    {
        GameObject ob = GameObject.FindGameObjectWithTag("BGMusic");
        if (ob != null)
        {
            ob.GetComponent<AudioSource>().loop = false;
        }
        ModelLocator.getInstance.PreState = State.StateRank;
        ModelLocator.getInstance.CurState = State.StateCommunityHall;
        ModelLocator.getInstance.LoadName = "StateCommunityHall";
        StartCoroutine(Preload.PreloadScene());
    }

    void ExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Each acknowledgement is parsed by RankManager before the waiting panel is hidden.
    /// </summary>
    public void OnRKLVRankACK(Message message)
    {
        RankManager.instance.OnRKLVRankACK(message);
        PanelWaiting.SetActive(false);
    }

    public void OnRKFlowerCharmAck(Message message)
    {
        RankManager.instance.OnRKFlowerCharmAck(message);
        PanelWaiting.SetActive(false);
    }

    public void MSG_RK_COUPLE_VALUE_ACK(Message message)
    {
        RankManager.instance.MSG_RK_COUPLE_VALUE_ACK(message);
        PanelWaiting.SetActive(false);
    }

    public void MSG_RK_CONSUME_VALUE_ACK(Message message)
    {
        RankManager.instance.MSG_RK_CONSUME_VALUE_ACK(message);
        PanelWaiting.SetActive(false);
        // Only the consumption acknowledgement sets HideSceneLoad.ShowScene.
        HideSceneLoad.ShowScene = true;
    }

    public void OnRKSongStarAck(Message message)
    {
        RankManager.instance.OnRKSongStarAck(message);
        PanelWaiting.SetActive(false);
    }

    public void OnRKGetPrizeAck(Message message)
    {
        // Clear is called before any field is read. The fields are then popped in order: a type
        // byte and a result code, and for code 0 also currency, kind, prize, use and battery.
        message.Clear();
        byte MsgType = 0;
        int code = 0;
        message.Pop(ref MsgType).Pop(ref code);
        switch (code)
        {
            case 0:
                byte currency = 0;
                byte prizeKind = 0;
                int prize = 0;
                int use = 0;
                int battery = 0;
                message.Pop(ref currency).Pop(ref prizeKind).Pop(ref prize).Pop(ref use).Pop(ref battery);

                // A prize kind not listed shows no prompt.
                switch (prizeKind)
                {
                    case (byte)PRIZE_KIND.ITEM:
                        // prize is used as the item index. If use is -1, battery is shown followed
                        // by the KEY_207 text; otherwise the count is shown, for example use 3
                        // gives "x3".
                        PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_206] + ItemInformationManager.instance[prize].itemName + " " + (use == -1 ? battery + UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_207] : "x" + use), new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
                        break;
                    case (byte)PRIZE_KIND.STAR:
                        PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_208] + prize + UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_209], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
                        break;
                    case (byte)PRIZE_KIND.COUPON:
                        PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_210] + prize + UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_211], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
                        break;
                    case (byte)PRIZE_KIND.COIN:
                        PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_212] + prize + UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_213], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
                        break;
                }
                break;
            // Codes 1 to 3 each show their own message; any other code shows nothing.
            case 1:
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_214], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
                break;
            case 2:
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_215], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
                break;
            case 3:
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_216], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
                break;
        }
        // The waiting panel is hidden whatever code came back.
        PanelWaiting.SetActive(false);
    }

    /// <summary>
    /// Waits 0.2 s before registering the notice dialog again.
    /// </summary>
    IEnumerator NoticeDlgInstanceReset()
    {
        yield return new WaitForSeconds(0.2f);
        NoticeDlgInstance();
    }

    void NoticeDlgInstance()
    {
        NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>();
    }
}
