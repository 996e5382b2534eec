/*
 * Shows the recharge VIP page: the player's VIP level, progress toward the next level, and the
 * reward items, descriptions and claim button for one browsed level. Start asks the server for the
 * VIP info, and the reply fills VIPNewManager with a RewardInfo per level. It also works out the
 * level from the total recharge, sets the progress widgets and calls SetInfo. nCurLevel is the
 * state shared by the handlers and buttons: the arrows move it within bounds, SetInfo draws that
 * level's page, and the claim button sends it to the server. A successful claim reply marks that
 * level's reward as state 3 and redraws.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelVIPNew : EventBehaviour
{
    #region class
    private class PanelVIPNewData
    {
        public byte quality;
        public byte permissions;
    }
    #endregion
    #region member
    public GameObject[]         PanelVIPNewGameObject;
    public UILabel[]            labelDes;
    public GameObject[]         Rewards;
    public UILabel              LabelAdd;
    public UILabel              LabelVIPNext;
    public UILabel              LabelVIPNow;
    public GameObject           btnReceive;
    public UISlider             process;
    /// <summary>
    /// Level whose page is on screen. It is raised to at least 1 after the info reply, and the
    /// arrow handlers keep it between 1 and VIPNewCount - 1.
    /// </summary>
    private int nCurLevel;
    public UILabel              LabelLastLevel;
    public UILabel              LabelNextLevel;
    public UILabel              LabelProcess;
    private PanelVIPNewData     data = new PanelVIPNewData();
    #endregion
    // 初始化函数
    void Start()
    {
        // Only the request is sent here; nothing on the panel is filled until the info reply is
        // handled.
        Singleton<ClientSocket>.instance.SendMessage((int)ProtocolSetting.PLAYER_INFO, (int)NetPlayerInfo.GET_RECHARGE_VIP_INFO_REQ);
    }
    #region message function
    // 收到VIP信息，刷新界面
    void GET_RECHARGE_VIP_INFO_ACK(Message msg)
    {
        msg.Clear();
        int total = 0, cost = 0, id = 0, reward = 0, itemid = 0, times = 0, days = 0;
        byte commit = 0;
        // Payload order is the total recharged, then a level count. For each level comes an id, a
        // state byte and an item count, followed by that many (item code, times, days) triples.
        msg.Pop(ref total).Pop(ref cost);
        for (int i = 0; i < cost; i++)
        {
            VIPNewManager.RewardInfo rewards = new VIPNewManager.RewardInfo();
            // The popped id is read but not used for storage, which is keyed by the loop index i
            // instead.
            msg.Pop(ref id).Pop(ref commit).Pop(ref reward);
            for (int l = 0; l < reward;l++ )
            {
                msg.Pop(ref itemid).Pop(ref times).Pop(ref days);
                VIPNewManager.ItemInfo tem = new VIPNewManager.ItemInfo();
                tem.nItemcode = itemid;
                tem.nTimes = times;
                tem.nDays = days;
                rewards.itemInfos.Add(tem);
            }
            rewards.byState = commit;
            // Stored under the loop index, so the reply's levels must arrive in index order.
            Singleton<VIPNewManager>.instance.AddRewardInfo(i, rewards);
        }
        // Level derived from the total recharge. It stays in nCurLevel but is also published to
        // UserMgr, which SetInfo reads to limit the right arrow.
        nCurLevel = (int)(Singleton<VIPNewManager>.instance.GetVIPLevle(total));
        UserMgr.getInstance.nVIPNew = nCurLevel;
        LabelVIPNow.text = nCurLevel.ToString();
        // 12 is treated as the top level: there is no next level, so the bar shows the last
        // entry's cost over itself and is filled.
        if (nCurLevel == 12)
        {
            LabelAdd.text = string.Empty;
            LabelVIPNext.text = string.Empty;
            LabelProcess.text = Singleton<VIPNewManager>.instance[Singleton<VIPNewManager>.instance.VIPNewCount - 1].cost.ToString() + "/"
                                 + Singleton<VIPNewManager>.instance[Singleton<VIPNewManager>.instance.VIPNewCount - 1].cost.ToString();
            process.sliderValue = 1;
        }
        else
        {
            // The amount still needed is shown only while positive. For example, a total of 300
            // with a next-level cost of 1000 gives 700; at or above the cost the label is empty.
            LabelAdd.text = (Singleton<VIPNewManager>.instance[nCurLevel + 1].cost - total > 0) ? (Singleton<VIPNewManager>.instance[nCurLevel + 1].cost - total).ToString() : string.Empty;
            LabelVIPNext.text = (nCurLevel + 1).ToString();
            LabelProcess.text = total.ToString() + "/"
                                 + Singleton<VIPNewManager>.instance[nCurLevel + 1].cost.ToString();
            // Same example: 300 / 1000 gives a slider value of 0.3. The value is capped at 1 once
            // the total reaches the cost.
            process.sliderValue = (total < Singleton<VIPNewManager>.instance[nCurLevel + 1].cost) ? (float)(total) / Singleton<VIPNewManager>.instance[nCurLevel + 1].cost : 1;
        }
        // Level 0 has no page, so a player with no VIP level starts browsing at level 1.
        nCurLevel = (nCurLevel == 0) ? 1 : nCurLevel;
        SetInfo();
    }
    // 请求领取VIP奖励返回
    void GET_RECHARGE_VIP_REWARD_ACK(Message msg)
    {
        msg.Clear();
        int flag = 0, vipnewlevel = 0;
        // The flag comes first. Only on success (0) is a level popped after it.
        msg.Pop(ref flag);
        switch (flag)
        {
            case 0:
                // After a successful claim another request goes out under the DAILY protocol,
                // alongside the local updates below.
                Singleton<ClientSocket>.instance.SendMessage((int)ProtocolSetting.DAILY, (int)Daily.UPDATE_STATE);
                msg.Pop(ref vipnewlevel);
                // Counter of claimable rewards held by the manager, lowered by one per successful
                // claim.
                --Singleton<VIPNewManager>.instance.nReceive;
                promptShow(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_GET_RECHARGE_VIP_REWARD_ACK_TIP1]);
                VIPNewManager.RewardInfo st = Singleton<VIPNewManager>.instance.getRewardInfo(vipnewlevel);
                if (st != null)
                {
                    // State 3 is the value SetInfo draws as a disabled button with the TIP5 text.
                    // Re-adding the entry stores it back under the same level.
                    st.byState = 3;
                    Singleton<VIPNewManager>.instance.AddRewardInfo(vipnewlevel, st);
                    SetInfo();
                }
                break;
            case 1:
                promptShow(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_GET_RECHARGE_VIP_REWARD_ACK_TIP2]);
                break;
            case 2:
                promptShow(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_GET_RECHARGE_VIP_REWARD_ACK_TIP3]);
                break;
            case 3:
                promptShow(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_GET_RECHARGE_VIP_REWARD_ACK_TIP4]);
                break;
            case 4:
                promptShow(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_GET_RECHARGE_VIP_REWARD_ACK_TIP5]);
                break;
            case 5:
                promptShow(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_GET_RECHARGE_VIP_REWARD_ACK_TIP6]);
                break;
            case 6:
                promptShow(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_GET_RECHARGE_VIP_REWARD_ACK_TIP7]);
                break;
            default:
                // Any flag outside 0 to 6 falls back to the TIP8 text.
                promptShow(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_GET_RECHARGE_VIP_REWARD_ACK_TIP8]);
                break;
        }
    }
    #endregion
    #region inner function
    private void promptShow(string text)
    {
        // The prompt is placed at a fixed spot and is given this panel's object.
        PromptDlg.getInstance.init(text,
                                    new Vector3(0, 90, -250),
                                    gameObject);
    }
    #endregion
    #region button function
    // 向右切换按钮
    private void OnRightClick()
    {
        // Clamped to the last index. For example, with 13 entries, level 12 stays 12, but the
        // slide still plays.
        nCurLevel = (nCurLevel >= Singleton<VIPNewManager>.instance.VIPNewCount - 1) ? Singleton<VIPNewManager>.instance.VIPNewCount - 1 : nCurLevel + 1;
        if (nCurLevel < Singleton<VIPNewManager>.instance.VIPNewCount)
        {
            // Slides page object 3 toward x = -800, keeping its y and z. The page contents are not
            // redrawn here; SetInfo is what returns the page to the origin.
            PanelVIPNewGameObject[3].GetComponent<TweenPosition>().to = new Vector3(-800, PanelVIPNewGameObject[3].GetComponent<TweenPosition>().to.y, PanelVIPNewGameObject[3].GetComponent<TweenPosition>().to.z);
            PanelVIPNewGameObject[3].GetComponent<TweenPosition>().Reset();
            PanelVIPNewGameObject[3].GetComponent<TweenPosition>().Play(true);
        }
    }
    // 向左切换按钮
    private void OnLeftClick()
    {
        // Clamped at 1, since level 0 has no page. The slide goes the other way, to x = +800.
        nCurLevel = (nCurLevel <= 1) ? 1 : nCurLevel - 1;
        if (nCurLevel > 0)
        {
            PanelVIPNewGameObject[3].GetComponent<TweenPosition>().to = new Vector3(800, PanelVIPNewGameObject[3].GetComponent<TweenPosition>().to.y, PanelVIPNewGameObject[3].GetComponent<TweenPosition>().to.z);
            PanelVIPNewGameObject[3].GetComponent<TweenPosition>().Reset();
            PanelVIPNewGameObject[3].GetComponent<TweenPosition>().Play(true);
        }
    }
    // 设置当前面板信息
    private void SetInfo()
    {
        // Puts the page back at the origin after any arrow slide.
        PanelVIPNewGameObject[3].transform.localPosition = new Vector3(0, 0, 0);
        PanelVIPNewGameObject[4].GetComponent<UILabel>().text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.VIP_ACCUMULATED_TOPUP], Singleton<VIPNewManager>.instance[nCurLevel].cost);
        // 刷新所有物品信息
        foreach (GameObject g in Rewards)
        {
            // All reward slots are hidden first, so slots beyond this level's item count stay
            // hidden.
            g.SetActive(false);
        }
        // Slot i shows item i. The level must have no more items than there are Rewards slots.
        List<VIPNewManager.ItemInfo> itemInfos = Singleton<VIPNewManager>.instance.getRewardInfo(nCurLevel).itemInfos;
        for (int i = 0; i < itemInfos.Count; i++)
        {
            Rewards[i].SetActive(true);
            Rewards[i].GetComponentInChildren<ResourceLoad>().resourceName = itemInfos[i].nItemcode.ToString();
            // -1 marks a missing field. Both missing shows the TIP1 text; only days missing shows
            // "x" and the count; only times missing shows the days and the TIP2 text. When both
            // are set, the label keeps its previous text.
            if (itemInfos[i].nDays == -1 && itemInfos[i].nTimes == -1)
            {
                Rewards[i].GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_INFO_TIP1];
            }
            else if (itemInfos[i].nDays == -1)
            {
                Rewards[i].GetComponentInChildren<UILabel>().text = "x" + itemInfos[i].nTimes.ToString();
            }
            else if (itemInfos[i].nTimes == -1)
            {
                Rewards[i].GetComponentInChildren<UILabel>().text = itemInfos[i].nDays.ToString() + UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_INFO_TIP2];
            }
        }
        // 刷新7列奖励信息
        for (int i = 0; i < 7; i++)
        {
            // Always seven description lines, so each level's strDes needs at least seven entries.
            labelDes[i].text = Singleton<VIPNewManager>.instance.getRewardInfo(nCurLevel).strDes[i];
        }
        // 刷新按钮标志
        if (Singleton<VIPNewManager>.instance.getRewardInfo(nCurLevel).byState == 1)
        {
            btnReceive.GetComponent<BoxCollider>().enabled = false;
            btnReceive.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_INFO_TIP3];
            btnReceive.GetComponentInChildren<UISprite>().spriteName = "bt灰";
        }
        if (Singleton<VIPNewManager>.instance.getRewardInfo(nCurLevel).byState == 2)
        {
            btnReceive.GetComponent<BoxCollider>().enabled = true;
            btnReceive.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_INFO_TIP4];
            btnReceive.GetComponentInChildren<UISprite>().spriteName = "特殊按钮";
        }
        if (Singleton<VIPNewManager>.instance.getRewardInfo(nCurLevel).byState == 3)
        {
            btnReceive.GetComponent<BoxCollider>().enabled = false;
            btnReceive.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_INFO_TIP5];
            btnReceive.GetComponentInChildren<UISprite>().spriteName = "bt灰";
        }
        // 左右箭头标志
        if (nCurLevel <= 1)
        {
            LabelLastLevel.text = string.Empty;
            PanelVIPNewGameObject[0].SetActive(false);
        }
        else
        {
            LabelLastLevel.text = (nCurLevel - 1).ToString();
            PanelVIPNewGameObject[0].SetActive(true);
        }
        // The right arrow is hidden at the last level. It is also hidden above level 5 for a
        // player whose VIP level is 0, so such a player can step up to level 6 at most.
        if (nCurLevel >= Singleton<VIPNewManager>.instance.VIPNewCount - 1 || UserMgr.getInstance.nVIPNew == 0 && nCurLevel > 5)
        {
            LabelNextLevel.text = string.Empty;
            PanelVIPNewGameObject[1].SetActive(false);
        }
        else
        {
            LabelNextLevel.text = (nCurLevel + 1).ToString();
            PanelVIPNewGameObject[1].SetActive(true);
        }
        PanelVIPNewGameObject[2].GetComponent<UILabel>().text = (nCurLevel).ToString();
    }
    // 领取奖励按钮
    private void OnRechargeReceive()
    {
        // Claims the reward of the level being browsed, which need not be the player's own level.
        Singleton<ClientSocket>.instance.SendMessage((int)ProtocolSetting.PLAYER_INFO, (int)NetPlayerInfo.GET_RECHARGE_VIP_REWARD_REQ, nCurLevel);
    }
    #endregion
}
