using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rankings of StateRank (level, charm, skill, couple, spending), a page of pagecount rows at
/// a time. It sits in the StateRank scene and fills the rank grid's contents as pages arrive.
/// Each reply: i32 curPage, i32 maxPage (last page), i32 n, then n rows of
/// {i32 place, str nickname, u8 level, u8 vip, i32 value}; couple rows end with the partner's nickname.
/// </summary>
public class RankManager : MonoBehaviour
{
    public enum RankKind
    {
        Level,
        Charm,
        Skill,
        Couple,
        Consumption,
    }

    private const int major_protocol = 2000;

    public static RankManager instance;

    public RankKind kind;
    public int curPage;
    public int maxPage;
    public int pagecount = 10;

    public List<string> nicknames = new List<string>();
    public List<string> names = new List<string>();     // shown name ("a & b" for couples)
    public List<string> values = new List<string>();
    public List<string> vips = new List<string>();
    public List<string> places = new List<string>();

    public UIResourceGrid rankGrid;
    public GridStringContents nameContents;
    public GridStringContents valueContents;
    public GridStringContents vipContents;
    public GridStringContents placeContents;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public void OnRKLVRankReq(int page) { Request(RankKind.Level, RK_BASE.RK_LV_RANK_REQ, page); }
    public void OnRKFlowerCharmReq(int page) { Request(RankKind.Charm, RK_BASE.RK_FLOWER_CHARM_REQ, page); }
    public void OnRKSongStarReq(int page) { Request(RankKind.Skill, RK_BASE.RK_SONGSTAR_REQ, page); }
    public void OnRKCoupleValueReq(int page) { Request(RankKind.Couple, RK_BASE.RK_COUPLE_VALUE_REQ, page); }
    public void OnRKConsumptionReq(int page) { Request(RankKind.Consumption, RK_BASE.RK_CONSUME_REQ, page); }

    public void OnRKLVRankACK(Message message) { OnRankAck(message, RankKind.Level); }
    public void OnRKFlowerCharmAck(Message message) { OnRankAck(message, RankKind.Charm); }
    public void OnRKSongStarAck(Message message) { OnRankAck(message, RankKind.Skill); }
    public void MSG_RK_COUPLE_VALUE_ACK(Message message) { OnRankAck(message, RankKind.Couple); }
    public void MSG_RK_CONSUME_VALUE_ACK(Message message) { OnRankAck(message, RankKind.Consumption); }

    /// <summary>Page 0 of a ranking starts the list afresh.</summary>
    private void Request(RankKind rankKind, RK_BASE protocol, int page)
    {
        if (page == 0 || rankKind != kind)
        {
            kind = rankKind;
            curPage = 0;
            maxPage = 0;
            ClearRows();
        }
        Singleton<ClientSocket>.instance.SendMessage(major_protocol, (int)protocol, page);
    }

    /// <summary>A page of another ranking than the one shown is dropped.</summary>
    private void OnRankAck(Message message, RankKind rankKind)
    {
        if (rankKind != kind) return;
        message.Clear();
        int page = 0;
        int pages = 0;
        int count = 0;
        message.Pop(ref page).Pop(ref pages).Pop(ref count);
        curPage = page;
        maxPage = pages;

        int first = page * pagecount;
        if (nicknames.Count > first) RemoveFrom(first);
        for (int i = 0; i < count; i++)
        {
            int place = 0;
            string nickname = string.Empty;
            string partner = string.Empty;
            byte level = 0;
            byte vip = 0;
            int value = 0;
            message.Pop(ref place).Pop(ref nickname).Pop(ref level).Pop(ref vip).Pop(ref value);
            if (rankKind == RankKind.Couple) message.Pop(ref partner);

            nicknames.Add(nickname);
            names.Add(rankKind == RankKind.Couple ? nickname + " & " + partner : nickname);
            vips.Add("vip" + vip);
            values.Add(value.ToString());
            places.Add(place.ToString());
        }
        Show();
    }

    private void ClearRows()
    {
        RemoveFrom(0);
        Show();
    }

    private void RemoveFrom(int index)
    {
        foreach (List<string> list in new List<string>[] { nicknames, names, values, vips, places })
        {
            if (list.Count > index) list.RemoveRange(index, list.Count - index);
        }
    }

    private void Show()
    {
        if (nameContents != null) nameContents.stringContents = names;
        if (valueContents != null) valueContents.stringContents = values;
        if (vipContents != null) vipContents.stringContents = vips;
        if (placeContents != null) placeContents.stringContents = places;
        if (rankGrid != null) rankGrid.refreshCount = nicknames.Count;
    }
}
