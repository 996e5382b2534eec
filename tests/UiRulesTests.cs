using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// Shared UI and ranking rules: the sensitive-word filter behind UserMgr.filterProcess (chat, mail, loudspeaker),
// the html a chat line becomes, and how RankManager pages a ranking.
[Collection("engine")]
public class UiRulesTests
{
    static readonly BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    // The project's src/Data, found from this source file (builds may sit in a slot folder elsewhere).
    static string DataFile(string name, [CallerFilePath] string here = "")
    {
        return Path.Combine(Path.GetDirectoryName(here), "..", "src", "Data", name);
    }

    // The shipped word list, as SensitiveFilter's load callback takes it, masks a listed word in a chat line.
    [Fact]
    public void FilterProcessMasksAListedWord()
    {
        var filter = new SensitiveFilter();
        var asset = (TextAsset)typeof(TextAsset).GetConstructor(Any, null, new[] { typeof(string), typeof(byte[]) }, null)
            .Invoke(new object[] { "Sensitivefilter", File.ReadAllBytes(DataFile("Sensitivefilter.txt")) });
        typeof(SensitiveFilter).GetMethod("OnTextLoadFinish", Any).Invoke(filter, new object[] { asset, new object[0] });
        typeof(UserMgr).GetField("sensitivefliter", Any).SetValue(UserMgr.getInstance, filter);

        Assert.Equal("no ***** here", UserMgr.getInstance.filterProcess("no cheat here"));
        Assert.Equal("clean", UserMgr.getInstance.filterProcess("clean"));
    }

    // A VIP's line gets the VIP icon and the nickname colour; the chosen text colour and emoticons follow.
    [Fact]
    public void ChatLineOfAVipIsFormatted()
    {
        Assert.Equal("<img src=\"vip3\"/><font color=\"#FF0000\">bob:</font><font color=\"#FF0000\">hi <img src=\"12\"/></font>",
            HtmlWord.ParseSimpleLine("bob:hi /12", Color.red, 3, 0, 2));
        Assert.Equal("a&lt;b", HtmlWord.ParseSimpleLine("a<b", Color.red, 0, 0, 0));
        Assert.Equal("<font size=\"3\" color=\"#FF0000\"><b>abcdefghij...</b></font>",
            HtmlWord.TranlateHtmlName("abcdefghijk", Color.red, 3, 10, 1));
    }

    static Message Page(int page, int maxPage, params object[] rows)
    {
        var m = new Message(2000, 1);
        m.Push(page).Push(maxPage).Push(rows.Length / 5);
        foreach (object o in rows) m.Push(o);
        return m.PushEnd().Clear();
    }

    // The next page is appended after the rows already shown; a page of another ranking is dropped.
    [Fact]
    public void RankingPagesAreAppended()
    {
        RankManager rank = new GameObject("Rank").AddComponent<RankManager>();
        rank.OnRKLVRankACK(Page(0, 1, 1, "ann", (byte)9, (byte)2, 90, 2, "bob", (byte)8, (byte)0, 80));
        rank.OnRKLVRankACK(Page(1, 1, 3, "cat", (byte)7, (byte)1, 70));
        rank.OnRKFlowerCharmAck(Page(0, 0, 1, "zed", (byte)1, (byte)1, 5));

        Assert.Equal(new[] { "ann", "bob", "cat" }, rank.nicknames.ToArray());
        Assert.Equal(new[] { "1", "2", "3" }, rank.places.ToArray());
        Assert.Equal(new[] { "vip2", "vip0", "vip1" }, rank.vips.ToArray());
        Assert.Equal(1, rank.curPage);
        Assert.Equal(1, rank.maxPage);
    }

    // A row's labels show the entries of the grid's lists that carry their ids (Prefabs/Rank: place 3, name 0,
    // value 1); new lists show at once, and the rows follow the count.
    [Fact]
    public void RowLabelsShowTheGridListsOfTheirIds()
    {
        Host.Reset();
        Host.SceneDir = Path.Combine(TestRepo.Root, "src", "Scenes");
        GameObject go = new GameObject("Grid");
        go.AddComponent<Resource>().resourcePath = "Prefabs/Rank";
        UIResourceGrid grid = go.AddComponent<UIResourceGrid>();
        var lists = new GridStringContents[4];
        for (int i = 0; i < 4; i++) { lists[i] = go.AddComponent<GridStringContents>(); lists[i].id = i; }
        lists[0].stringContents = new System.Collections.Generic.List<string> { "alice", "bob" };
        lists[1].stringContents = new System.Collections.Generic.List<string> { "30", "20" };
        lists[3].stringContents = new System.Collections.Generic.List<string> { "1", "2" };
        grid.refreshCount = 2;
        Func<int, string, string> text = (row, column) => grid[row].transform.Find(column).GetComponent<UILabel>().text;
        for (int i = 0; i < 3; i++) Host.Frame(1 / 30f);
        Assert.Equal(new[] { "1", "alice", "30", "2", "bob", "20" },
            new[] { text(0, "Place"), text(0, "Name"), text(0, "Value"), text(1, "Place"), text(1, "Name"), text(1, "Value") });
        lists[0].stringContents = new System.Collections.Generic.List<string> { "carol" };
        grid.refreshCount = 0;
        grid.refreshCount = 1;
        for (int i = 0; i < 3; i++) Host.Frame(1 / 30f);
        Assert.Null(grid[1]);
        Assert.Equal("carol", text(0, "Name"));
    }

    // A grid's resource whose path names no folder, or nothing, keeps the object it loaded (the name check
    // compares the whole file name) instead of failing each frame.
    [Fact]
    public void ResourceWithoutAFolderKeepsItsAsset()
    {
        Host.Reset();
        Resource r = new GameObject("R").AddComponent<Resource>();
        r.resourcePath = "";
        UnityEngine.Object first = r.resource;
        Assert.Same(first, r.resource);
    }
}
