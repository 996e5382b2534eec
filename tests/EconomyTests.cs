using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// Economy: the hub's economy panels (src/Scenes/StateCommunityHall.txt, "# --- economy ---") with the
// game client logged in as carol on the game-server stand-in (started as a process); and the shopping-cart rules.
[Collection("engine")]
public class EconomyTests : IDisposable
{
    Process server;
    int tcpPort;
    readonly StringBuilder log = new StringBuilder();
    const string Econ = "UI Root (2D)/Camera/Anchor - Center/Economy/";

    // A table in the packed form BytesReader reads (i32 rows, i32 columns, a type byte a column, the rows), as the
    // update's config zip hands it to the managers.
    static byte[] Pack(string file)
    {
        string[] types = { "string", "int8", "uint8", "int16", "uint16", "int32", "uint32", "float" };
        string[] lines = File.ReadAllLines(Path.Combine(TestRepo.Root, "src", "Data", file)).Where(l => l.Trim().Length > 0).ToArray();
        byte[] t = lines[0].Split('\t').Select(h => (byte)Array.IndexOf(types, h.Substring(h.IndexOf(':') + 1))).ToArray();
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(lines.Length - 1); w.Write(t.Length); w.Write(t);
        foreach (string row in lines.Skip(1))
        {
            string[] c = row.Split('\t');
            for (int i = 0; i < t.Length; i++)
            {
                string v = i < c.Length && c[i].Length > 0 ? c[i] : (t[i] == 0 ? "" : "0");
                if (t[i] == 0) { byte[] b = Encoding.UTF8.GetBytes(v); w.Write(b.Length); w.Write(b); }
                else if (t[i] == 2) w.Write(byte.Parse(v));
                else w.Write(int.Parse(v, CultureInfo.InvariantCulture));
            }
        }
        return ms.ToArray();
    }

    static void LoadTables()
    {
        Singleton<ItemInformationManager>.instance.Clear();
        Singleton<ShopInformationManager>.instance.Clear();
        Singleton<ItemInformationManager>.instance.streamReader = Pack("Item.tsv");
        Singleton<ShopInformationManager>.instance.streamReader = Pack("Shop.tsv");
        Singleton<VIPNewManager>.instance.streamReader = Pack("VIPNew.tsv");
    }

    // From the program's start: update, log in as carol (500 diamonds, 1000 gold), reach the hub; with a platform
    // (GAME_PLATFORM) its channel SDK signs its user in instead.
    void EnterHub(string serverArgs = "", string platform = null)
    {
        Environment.SetEnvironmentVariable("GAME_PLATFORM", platform);
        int httpPort;
        server = TestRepo.StartServer(TestRepo.NewInstall("economy"), "--alive-seconds 600 --new-diamond 500 --account carol:c1 " + serverArgs,
            log, out tcpPort, out httpPort);
        TestRepo.FreshClient();
        Application.LoadLevel("StateUpdate");
        Assert.True(Until(() => Application.loadedLevelName == "StateLogin" && GameObject.Find(Login) != null));
        Run(0.5);
        UICamera.Tap(GameObject.Find(Login));
        Run(0.3);
        if (platform == null)
        {
            GameObject.Find(Change + "UserNameLogin").GetComponent<UIInput>().text = "carol";
            GameObject.Find(Change + "PasswordLogin").GetComponent<UIInput>().text = "c1";
            UICamera.Tap(GameObject.Find(Change + "BtnOK"));
        }
        Assert.True(Until(() => Application.loadedLevelName == "StateCommunityHall"));
        Run(1);
    }

    // A second account online (a bare client logged in, 602): the lists that show the others list it.
    TcpClient LogInBob()
    {
        var bob = new TcpClient("127.0.0.1", tcpPort);
        byte[] f = new GameServer.Writer(602).Str("bob").Str("b1").I32(0).I32(0).Str("").Str("bob").Str("dev-bob").Frame();
        byte[] frame = new byte[f.Length + 1];
        Array.Copy(f, frame, f.Length);
        Array.Copy(BitConverter.GetBytes(frame.Length), frame, 4);
        bob.GetStream().Write(frame, 0, frame.Length);
        return bob;
    }

    const string Login = "UI Root (2D)/Camera/Anchor/PanelBase/BtnLogin";
    const string Change = "UI Root (2D)/Camera/Anchor/PanelChange/";

    static bool Until(Func<bool> done, double seconds = 20) { return TestRepo.Until(done, seconds); }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
        TestRepo.ClearAssets();
        Singleton<ClientSocket>.instance.Close();
        WebRequest.DefaultWebProxy = null;
        if (server != null && !server.HasExited) server.Kill();
    }

    static void Run(double seconds)
    {
        for (int i = 0; i < seconds * 30; i++) { Thread.Sleep(10); Host.Frame(1 / 30f); }
    }

    static string Toast()
    {
        return string.Join("|", UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>()
            .Where(l => l.gameObject.activeInHierarchy && l.name == "Label" && l.transform.parent != null && l.transform.parent.GetComponent<PanelReward>() != null)
            .Select(l => l.text).ToArray());
    }

    static GameObject Open(string panel)
    {
        GameObject go = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/Economy").transform.Find(panel).gameObject;
        go.SetActive(true);
        Run(1);
        return go;
    }

    // Buying energy: a tap on the bar shows its tips, a second hides them; Add shows the first purchase's price
    // (Energy.tsv) and the dialog's return closes it; 4820 -> byEnergy from the server
    // (50 + 20), the price taken from MCash, BUYSUCCESS's text. MCash is the balance the hub asked for at its start
    // (700/113 -> 814).
    [Fact]
    public void EnergyIsBoughtWithDiamonds()
    {
        EnterHub();
        Assert.Equal(500, UserMgr.getInstance.MCash);
        GameObject p = Open("PanelEnergy");
        int diamonds = UserMgr.getInstance.MCash;
        EnergyLogic energy = p.GetComponent<EnergyLogic>();
        UICamera.Tap(GameObject.Find(Econ + "PanelEnergy/ProgressBar"));
        Assert.True(energy.TipsDlg.activeInHierarchy);
        UICamera.Tap(GameObject.Find(Econ + "PanelEnergy/ProgressBar"));
        Assert.False(energy.TipsDlg.activeInHierarchy);
        UICamera.Tap(GameObject.Find(Econ + "PanelEnergy/ButtonAdd"));
        UICamera.Tap(GameObject.Find(Econ + "PanelEnergy/ConfirmDlg/ButtonReturn"));
        Assert.False(energy.ConfirmDlg.activeSelf);
        UICamera.Tap(GameObject.Find(Econ + "PanelEnergy/ButtonAdd"));
        Assert.Equal("Diamonds: 20", GameObject.Find(Econ + "PanelEnergy/ConfirmDlg/Label1").GetComponent<UILabel>().text);
        UICamera.Tap(GameObject.Find(Econ + "PanelEnergy/ButtonSure"));
        Run(1);
        Assert.Equal(70, UserMgr.getInstance.byEnergy);
        Assert.Equal(diamonds - 20, UserMgr.getInstance.MCash);
        Assert.Contains("Energy bought.", Toast());      // the text, not the raw key
    }

    // One wish: the server's info (2211) allows it, the prize ack adds the gold and shows TIP4 + gold + TIP5;
    // the seeded draw makes it a critical wish (x5): the badge is copied and the record shows it with the gold won.
    [Fact]
    public void AWishPaysOutGold()
    {
        EnterHub();
        GameObject p = Open("PanelXuYuan");
        p.SendMessage("OnOneXuYuanClick");
        Run(1);
        Assert.True(UserMgr.getInstance.GCash > 1000, "gold " + UserMgr.getInstance.GCash);
        Assert.Contains("The wish brought you", Toast());
        XuYuanLogic pool = p.GetComponent<XuYuanLogic>();
        Assert.True(pool.Record01.activeSelf && pool.BaoJi01.activeSelf);
        Assert.Equal("500", pool.CoinValueLabel01.text);
    }

    // One rule: after one wish 4 are left; the many-wish is announced (2211) as 4 x 10 diamonds, which the
    // client takes, and the server charges the same: the balance it sends (814) is the one shown.
    [Fact]
    public void ManyWishCostsWhatItAnnounces()
    {
        EnterHub();
        GameObject p = Open("PanelXuYuan");
        p.SendMessage("OnOneXuYuanClick");
        Run(1);
        p.SendMessage("OnMoreXuYuanClick");
        Assert.Equal("× 40", p.GetComponent<XuYuanLogic>().CenterLabel.text);
        p.SendMessage("OnOkButtonClick");
        Run(1);
        int shown = UserMgr.getInstance.MCash;
        Singleton<ClientSocket>.instance.SendMessage(700, 113);
        Run(1);
        Assert.Equal(500 - 50, shown);
        Assert.Equal(shown, UserMgr.getInstance.MCash);
    }

    // A redeem code typed into the dialog's input gives its item once (NOTICE_1); the second time NOTICE_3.
    [Fact]
    public void RedeemCodeWorksOnce()
    {
        EnterHub();
        Open("PanelExchange");
        GameObject.Find(Econ + "PanelExchange/InputCode").GetComponent<UIInput>().text = "WELCOME";
        UICamera.Tap(GameObject.Find(Econ + "PanelExchange/ButtonRedeem"));
        Run(1);
        Assert.Contains("Star Stone", Toast());
        UICamera.Tap(GameObject.Find(Econ + "PanelExchange/ButtonRedeem"));
        Run(1);
        Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_NOTICE_3], Toast());
    }

    // Sweeping with tickets: three tickets and 50 energy (the energy panel asks the server) give three runs
    // ("Uses 3 sweep tickets"): gold +150, energy -30. The panel's return is refused while the runs come in (a record
    // a spring's time), then clears the records; the confirm panel's return closes it (the hub's button shows it again).
    [Fact]
    public void SweepUsesTicketsAndEnergy()
    {
        EnterHub("--new-items 110001:1,300001:10,900006:15,800001:2,900015:3");
        Open("PanelEnergy");
        Assert.Equal(50, UserMgr.getInstance.byEnergy);
        GameObject p = Open("PanelSaoDang");
        Assert.Equal("Uses 3 sweep tickets", GameObject.Find(Econ + "PanelSaoDang/PanelSure/SaoDang_label2").GetComponent<UILabel>().text);
        int gold = UserMgr.getInstance.GCash;
        UICamera.Tap(GameObject.Find(Econ + "PanelSaoDang/PanelSure/ButtonStart"));
        Transform records = GameObject.Find(Econ + "PanelSaoDang/RecordParent").transform;
        Assert.True(Until(() => records.childCount == 3, 5));      // the template and two runs
        UICamera.Tap(GameObject.Find(Econ + "PanelSaoDang/ButtonReturn"));
        Run(0.1);
        Assert.Contains("The sweep is still running.", Toast());
        Run(2);
        Assert.Equal(4, records.childCount);
        UICamera.Tap(GameObject.Find(Econ + "PanelSaoDang/ButtonReturn"));
        Run(0.2);
        Assert.Equal(1, records.childCount);
        lock (log) Assert.Contains("-> 4829", log.ToString());      // the confirm window's closing is noted
        Assert.Equal(20, UserMgr.getInstance.byEnergy);
        Assert.Equal(gold + 150, UserMgr.getInstance.GCash);
        UICamera.Tap(GameObject.Find(Econ + "ButtonSaoDang"));
        UICamera.Tap(GameObject.Find(Econ + "PanelSaoDang/PanelSure/ButtonReturn"));
        Assert.False(p.GetComponent<SaoDangLogic>().Panel_Sure.activeSelf);
    }

    // The free gold capsule: 2208 {0,1} after the button animation; the prize ack shows a capsule, the
    // free draw is used up (the server's info says 0 free draws afterwards). Then ten gold capsules (900 gold): ten cards,
    // each prize in the form the client shows it: a worn item for 7 days, a material x1.
    [Fact]
    public void NiuDanFreeCoinDraw()
    {
        EnterHub();
        GameObject p = Open("PanelNiuDan");
        p.SendMessage("OnCoinOne");
        Run(3);
        lock (log) Assert.Contains("<- 2208", log.ToString());
        lock (log) Assert.Contains("-> 2209", log.ToString());
        Assert.Equal(1000, UserMgr.getInstance.GCash);      // the server's money after the draw: it was free
        Assert.DoesNotContain("NIU_DAN_LOGIC_START_TIP", Toast());
        NiuDanLogic machine = p.GetComponent<NiuDanLogic>();
        Assert.EndsWith(" 7 days", machine.ItemNameFrontOne.text);
        Assert.True(machine.YesFrontOne.activeInHierarchy);
        Assert.Equal("Free draws: 0 / 1", machine.CoinLabelTime.text);
        UICamera.Tap(GameObject.Find(Econ + "PanelNiuDan/FrontOne/YesFrontOne"));
        UICamera.Tap(GameObject.Find(Econ + "PanelNiuDan/ButtonCoinTen"));
        Run(3);
        Assert.Equal("Sneakers 7 days", GameObject.Find(Econ + "PanelNiuDan/FrontTen/Card0/ItemName").GetComponent<UILabel>().text);
        Assert.Equal("Star Thread ×1", GameObject.Find(Econ + "PanelNiuDan/FrontTen/Card9/ItemName").GetComponent<UILabel>().text);
    }

    // The other capsule machines (60 diamonds, --forever-capsules 100295 --economy-seed 24): the diamond help lists the
    // diamond pool that 2207 announced (25; tab 3 its quality-3 items), the VIP help the VIP pool (27). After the free
    // capsule one diamond capsule is the Jeans, kept for ever: the special card holds it until its mask is tapped, then
    // the ordinary card shows it; the server charged 10. The VIP machine refuses a non-VIP (result 3's text), and ten
    // diamond capsules are refused with 50 diamonds left.
    [Fact]
    public void NiuDanDiamondDrawOfAForeverPrize()
    {
        EnterHub("--new-diamond 60 --forever-capsules 100295 --economy-seed 24");
        NiuDanLogic machine = Open("PanelNiuDan").GetComponent<NiuDanLogic>();
        Action<string> tap = path => { UICamera.Tap(GameObject.Find(Econ + "PanelNiuDan/" + path)); Run(0.5); };
        tap("DiamondNiuDan/ButtonHelp");
        Assert.Equal(25, machine.helpdiamond.resourceCount);
        tap("diamondHelp/Tabs/button03");
        Assert.Equal("Star Coat", machine.helpdiamond[0].GetComponentInChildren<UILabel>().text);
        tap("diamondHelp/ButtonClose");
        tap("VipNiuDan/ButtonHelp");
        Assert.Equal(27, machine.helpdiamondvip.resourceCount);
        tap("vipHelp/ButtonClose");
        Assert.False(machine.vipHelp.activeSelf);
        tap("ButtonCoinOne");
        Run(2);
        tap("FrontOne/YesFrontOne");
        tap("ButtonDiamondOne");
        Run(2);
        Assert.Equal("Jeans (forever)", machine.ItemNameFrontSpecial.text);
        Assert.False(machine.YesFrontOne.activeInHierarchy);
        tap("MaskSpecial");
        Assert.False(machine.CardSpecial.activeSelf);
        Assert.Equal("Jeans (forever)", machine.ItemNameFrontOne.text);
        Assert.Equal(50, UserMgr.getInstance.MCash);
        tap("FrontOne/YesFrontOne");
        tap("ButtonVip");
        Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_START_TIP3], Toast());
        tap("ButtonDiamondTen");
        Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.NIU_DAN_LOGIC_REQUEST_AGAIN_CALL_BACK_TIP2], Toast());
        Assert.Equal(50, UserMgr.getInstance.MCash);
    }

    // The VIP shop from the hub: the entry is logged on the server (5072 {3}), ShopType 1, and the shop
    // screen loads through Preload with the hub as the screen before, showing the VIP tab's products.
    [Fact]
    public void VipShopIsEnteredFromTheHub()
    {
        EnterHub();
        Open("PanelEnterShop").SendMessage("OnGotoVIPShop");
        Assert.Equal(1, ModelLocator.getInstance.ShopType);
        Assert.Equal(State.StateCommunityHall, ModelLocator.getInstance.PreState);
        Assert.True(Until(() => Application.loadedLevelName == "Shopping Mall", 10));
        lock (log) Assert.Contains("<- 5072 (4 bytes)", log.ToString());
        Run(0.5);
        Assert.Equal(new List<int> { 900001 }, GameObject.Find("UI Root (2D)/Camera/Anchor - Center/StateShop").GetComponent<StateShop>().productContents.intContents);
    }

    // The normal shop from the hub lists the tab's products; the coat and the halo go into the cart,
    // the halo with 10 coupons (-100); the coat's days button picks its next product (forever, 50 diamonds); Buy is
    // charged once by the server (1501 0: TIP1, 120 - 100 + 50 diamonds); the dress (800 gold) is bought, a second
    // one is refused for want of gold (TIP3) and the money stays.
    [Fact]
    public void ShopCartIsChargedOnceAndRefusedWithoutMoney()
    {
        Singleton<ShoppingCartManager>.instance.RemoveAll();     // the process's cart and tables: the rule tests change them
        Singleton<ShopInformationManager>.instance.Clear();
        EnterHub();
        Open("PanelEnterShop").SendMessage("OnGotoNormalShop");
        const string S = "UI Root (2D)/Camera/Anchor - Center/StateShop/";
        Assert.True(Until(() => Application.loadedLevelName == "Shopping Mall" && GameObject.Find(S + "Products/ItemShop : 2") != null, 15));
        Run(0.5);
        StateShop shop = GameObject.Find(S).GetComponent<StateShop>();
        Assert.Equal(new List<int> { 110001, 110101, 200001 }, shop.productContents.intContents);
        UICamera.Tap(GameObject.Find(S + "Products/ItemShop : 0"));
        UICamera.Tap(GameObject.Find(S + "Products/ItemShop : 2"));
        UICamera.Tap(GameObject.Find(S + "ButtonCart"));
        Run(0.5);
        Assert.Equal("500|20|-100", shop.LabelTotalG.text + "|" + shop.LabelTotalM.text + "|" + shop.LabelDeduction.text);
        UICamera.Tap(GameObject.Find(S + "PanelCart/Rows/ItemCart : 0/ButtonLimit"));
        Run(0.5);
        Assert.Equal("0|70", shop.LabelTotalG.text + "|" + shop.LabelTotalM.text);
        UICamera.Tap(GameObject.Find(S + "PanelCart/ButtonBuy"));
        Run(1);
        Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.STATE_SHOP_SH_BUY_ITEM_ACK_TIP1], Toast());
        Assert.Equal(500 - 70, UserMgr.getInstance.MCash);
        Assert.Equal(0, Singleton<ShoppingCartManager>.instance.productCount);
        Assert.Equal(5, UserMgr.getInstance.DeductionInformations[900006]);
        for (int i = 0; i < 2; i++)
        {
            UICamera.Tap(GameObject.Find(S + "Products/ItemShop : 1"));
            UICamera.Tap(GameObject.Find(S + "ButtonCart"));
            UICamera.Tap(GameObject.Find(S + "PanelCart/ButtonBuy"));
            Run(1);
        }
        Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.STATE_SHOP_SH_BUY_ITEM_ACK_TIP3], Toast());
        Assert.Equal(1000 - 800, UserMgr.getInstance.GCash);
    }

    // Refreshing the card lottery (2202) costs 100 diamonds on the server; the ack's five cards fill the grid
    // and the dialog takes the 100 from MCash.
    [Fact]
    public void LotteryRefreshCostsDiamonds()
    {
        EnterHub();
        GameObject p = Open("PanelLottery");
        int diamonds = UserMgr.getInstance.MCash;
        p.SendMessage("RefreshClick");
        Run(1);
        lock (log) Assert.Contains("-> 2203", log.ToString());
        Assert.Equal(diamonds - 100, UserMgr.getInstance.MCash);
        Assert.Equal(5, p.GetComponent<LotteryDlg>().backpackContents.intContents.Count);
    }

    // The lottery button opens the dialog, which asks for the five cards (2200); the ticket start shuffles them
    // under the mask, which lifts a second after the cards' move; a tap on a card draws (2204):
    // the server's prize is turned up in the tapped card's place (diamonds show as 0, gold as 1, an item as its code),
    // its label shows the prize, and the gold shown after the draw is the server's. The board over the dialog after the
    // draw deals a new round when tapped (2200 again).
    [Fact]
    public void CardIsDrawnFromTheLottery()
    {
        EnterHub();
        UICamera.Tap(GameObject.Find(Econ + "ButtonLottery"));
        Run(1);
        LotteryDlg lottery = GameObject.Find(Econ + "PanelLottery").GetComponent<LotteryDlg>();
        Assert.Equal(5, lottery.backpackContents.intContents.Count);
        UICamera.Tap(GameObject.Find(Econ + "PanelLottery/ButtonTicketStart"));
        Run(1);
        Assert.True(lottery.PanelMask.activeSelf);
        Assert.True(Until(() => !lottery.PanelMask.activeSelf, 8));
        UICamera.Tap(GameObject.Find(Econ + "PanelLottery/Cards/Card : 2/Button"));
        Run(1);
        string[] prize;
        lock (log) prize = System.Text.RegularExpressions.Regex.Match(log.ToString(), @"drew the card (\d):(\d+)").Groups.Cast<System.Text.RegularExpressions.Group>().Skip(1).Select(g => g.Value).ToArray();
        Assert.Equal(prize[0] == "0" ? int.Parse(prize[1]) : prize[0] == "1" ? 1 : 0, lottery.backpackContents.intContents[2]);
        if (prize[0] != "0") Assert.Equal(prize[1], lottery.Count.stringContents[2]);
        Assert.Equal(lottery.Count.stringContents[2], GameObject.Find(Econ + "PanelLottery/Cards/Card : 2/Count").GetComponent<UILabel>().text);
        int gold = UserMgr.getInstance.GCash;           // the client took 100 gold for the ticket draw; so did the server
        Singleton<ClientSocket>.instance.SendMessage(700, 113);
        Run(1);
        Assert.Equal(gold, UserMgr.getInstance.GCash);
        UICamera.Tap(lottery.BlackBoard);
        Run(1.5);
        Assert.False(lottery.BlackBoard.activeSelf);
        lock (log) Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(log.ToString(), "<- 2200 ").Count);
    }

    // The backpack button opens the panel, which asks the server for the wardrobe (1902): the coupons in it
    // become the cart's DeductionInformations; two quick taps on the coat's cell (a double click) equip it (1904).
    // The tool tab hides the wardrobe and shows the tool panel; the backpack button shows the wardrobe again.
    [Fact]
    public void BackpackItemIsEquipped()
    {
        EnterHub();
        UICamera.Tap(GameObject.Find(Econ + "ButtonCabinet"));
        Run(1);
        Assert.Equal(15, UserMgr.getInstance.DeductionInformations[900006]);
        GridIntContents items = GameObject.Find(Econ + "PanelCabinet").GetComponent<CabinetDlg>().backpackContents;
        GameObject coat = GameObject.Find(Econ + "PanelCabinet/Items/ItemCabinet : " + items.intContents.IndexOf(110001));
        UICamera.Tap(coat);
        UICamera.Tap(coat);
        Run(0.5);
        lock (log) Assert.Contains("(carol) 110001 equipped", log.ToString());
        UICamera.Tap(GameObject.Find(Econ + "ButtonTool"));
        PanelCabinetTool tabs = GameObject.Find(Econ + "PanelCabinetTool").GetComponent<PanelCabinetTool>();
        Assert.True(tabs.PanelTool.activeSelf && !tabs.PanelCabinet.activeSelf);
        UICamera.Tap(GameObject.Find(Econ + "ButtonCabinet"));
        Assert.True(tabs.PanelCabinet.activeSelf && !tabs.PanelTool.activeSelf);
    }

    // The backpack's cells show their items' icons: the coat's cell loads the coat's icon bundle (Avatar2D/110001).
    [Fact]
    public void BackpackCellsShowTheItemsIcons()
    {
        EnterHub();
        UICamera.Tap(GameObject.Find(Econ + "ButtonCabinet"));
        Run(1);
        GridIntContents items = GameObject.Find(Econ + "PanelCabinet").GetComponent<CabinetDlg>().backpackContents;
        Transform icon = GameObject.Find(Econ + "PanelCabinet/Items/ItemCabinet : " + items.intContents.IndexOf(110001)).transform.Find("Icon");
        Assert.True(Until(() => icon.childCount == 1, 5));
        Assert.Equal("110001", icon.GetChild(0).name);
    }

    // The backpack's quality filter: the quality-3 checkbox leaves the two quality-3 items (Item table), a second
    // tap on it turns the filter off and every item shows again. Beside it, the player's star fashion (none yet).
    [Fact]
    public void BackpackIsFilteredByQuality()
    {
        EnterHub("--new-items 110001:1,300001:10,800001:2,200001:1,110101:1");
        UICamera.Tap(GameObject.Find(Econ + "ButtonCabinet"));
        Run(1);
        GridIntContents items = GameObject.Find(Econ + "PanelCabinet").GetComponent<CabinetDlg>().backpackContents;
        Assert.Equal(5, items.intContents.Count);
        Assert.Equal("0", GameObject.Find(Econ + "PanelCabinet/LabelStar").GetComponent<UILabel>().text);
        UICamera.Tap(GameObject.Find(Econ + "PanelCabinet/Quality/Quality3"));
        Assert.Equal(new List<int> { 110001, 110101 }, items.intContents);
        UICamera.Tap(GameObject.Find(Econ + "PanelCabinet/Quality/Quality3"));
        Assert.Equal(0, ModelLocator.getInstance.cabineQuality);
        Assert.Equal(5, items.intContents.Count);
    }

    // The recharge-VIP level comes from the server's recharge total (4814): never paid is level 0 with
    // "0/10" to level 1; claiming level 1's reward (4816) is refused with REWARD_ACK_TIP2.
    [Fact]
    public void RechargeVipRewardNeedsARecharge()
    {
        EnterHub();
        GameObject p = Open("PanelVIPNew");
        Assert.Equal("0/10", p.GetComponent<PanelVIPNew>().LabelProcess.text);
        p.SendMessage("OnRechargeReceive");
        Run(1);
        Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_GET_RECHARGE_VIP_REWARD_ACK_TIP2], Toast());
    }

    // The level pages: the server's levels (4815) start at level 0, as the panel files entry i as level i, so
    // level 1's page shows its own reward (VIPNew.tsv: 110001); its right arrow slides to level 2's page (its reward and
    // description, VIPNEW_DES_02) and the left back. The page shows level 0, the next level, 10 to go and the progress;
    // the arrows' labels name the levels beside.
    [Fact]
    public void RechargeVipPagesShowEachLevelsReward()
    {
        EnterHub();
        PanelVIPNew panel = Open("PanelVIPNew").GetComponent<PanelVIPNew>();
        Func<string, string> text = n => GameObject.Find(Econ + "PanelVIPNew/" + n).GetComponent<UILabel>().text;
        Assert.Equal("0>1 10 0/10 0", text("LabelVIPNow") + ">" + text("LabelVIPNext") + " " + text("LabelAdd") + " "
            + text("LabelProcess") + " " + GameObject.Find(Econ + "PanelVIPNew/Process").GetComponent<UISlider>().sliderValue);
        Func<string> page = () => text("LabelLastLevel") + "<" + panel.PanelVIPNewGameObject[2].GetComponent<UILabel>().text + ":"
            + panel.Rewards[0].GetComponentInChildren<ResourceLoad>().resourceName + ":" + panel.labelDes[0].text + ">" + text("LabelNextLevel");
        Assert.Equal("<1:110001:Energy up to 60>2", page());
        UICamera.Tap(GameObject.Find(Econ + "PanelVIPNew/Part1"));
        Run(1.5);
        Assert.Equal("1<2:200001:Energy up to 80>", page());
        UICamera.Tap(GameObject.Find(Econ + "PanelVIPNew/Part0"));
        Run(1.5);
        Assert.Equal("<1:110001:Energy up to 60>2", page());
    }

    // A never-paid player picks tier 1 (the tiers' page shows the player's name and the tier's price) and tops
    // up: the store (StoreKit stand-in, billing) is asked and the waiting panel shows; leaving for the store and coming
    // back hides and shows it as the code does; the store's refusal (purchaseFailed) closes it. Nothing is paid, so the
    // server's VIP info (4800) still says no VIP. The panel's opening read the VIP info into its buttons and asked for
    // the coin exchange value (4830), answered.
    [Fact]
    public void VipPurchaseAttemptStaysUnpaid()
    {
        EnterHub();
        GameObject p = Open("PanelVIP");
        lock (log) Assert.Contains("-> 4831", log.ToString());
        Assert.Equal("Top up", p.GetComponent<PanelVIP>().TopUpButtonUC.transform.GetChild(1).GetComponent<UILabel>().text);   // the VIP info (4801) was read
        UICamera.Tap(GameObject.Find(Econ + "PanelVIP/CheckboxTier1"));
        Func<string, string> text = n => GameObject.Find(Econ + "PanelVIP/PanelWMVIP/" + n).GetComponent<UILabel>().text;
        Assert.Equal(UserMgr.getInstance.UserName + ":3 USD", text("LabelName") + ":" + text("LabelPrice"));
        UICamera.Tap(GameObject.Find(Econ + "PanelVIP/ButtonTopUp"));
        GameObject waiting = p.GetComponent<PanelVIP>().PanelWaiting;
        Assert.True(waiting.activeSelf);
        Host.ApplicationPause(true);
        Assert.False(waiting.activeSelf);
        Host.ApplicationPause(false);
        Assert.True(waiting.activeSelf);
        Run(1.5);
        Assert.False(waiting.activeSelf);
        Singleton<ClientSocket>.instance.SendMessage(4800, 0);
        Run(1);
        Assert.Equal(0, (int)UserMgr.getInstance.byVIP);
        lock (log) Assert.DoesNotContain("<- 812", log.ToString());
    }

    // On the UC platform (GAME_PLATFORM=UC:20001: the channel SDK signs its user in): the exchange dialog shows
    // its UC-VIP part; no UC VIP is confirmed here, so the claim button stays behind its popup, and a claim (4810) is
    // refused from the server's state (REWARD_UC_TIP1); the popup's Go opens the VIP panel at its UC page.
    [Fact]
    public void UcVipRewardNeedsAUcVip()
    {
        try
        {
            EnterHub("", "UC:20001");
            GameObject p = Open("PanelExchange");
            ExchangeDialog dialog = p.GetComponent<ExchangeDialog>();
            Assert.True(dialog.UCVIP.activeSelf);
            Assert.True(dialog.UCVIPPopUp.gameObject.activeSelf);
            Assert.False(dialog.UCVIPButton.gameObject.activeSelf);
            p.SendMessage("lingquUC");
            Run(1);
            Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_REWARD_UC_TIP1], Toast());
            UICamera.Tap(GameObject.Find(Econ + "PanelExchange/UCVIP/UCVIPPopUp/ButtonGo"));
            Run(1);
            Assert.True(GameObject.Find(Econ + "PanelVIP").GetComponent<PanelVIP>().PanelUCVIP.activeInHierarchy);   // OnActivateUC
        }
        finally { Environment.SetEnvironmentVariable("GAME_PLATFORM", null); }
    }

    // The UC page (GAME_PLATFORM=UC:20001 and a UC VIP as the channel reports it, --new-uc-vip 1): its checkbox
    // opens it; its UC-VIP reward is given (4808 -> 4809 0), its first-pay reward refused, nothing being paid (4812 ->
    // 4813 3).
    [Fact]
    public void UcPageRewardsAreAsked()
    {
        EnterHub("--new-uc-vip 1", "UC:20001");
        Open("PanelVIP");
        UICamera.Tap(GameObject.Find(Econ + "PanelVIP/CheckboxUC"));
        UICamera.Tap(GameObject.Find(Econ + "PanelVIP/PanelUCVIP/ButtonZS"));
        Run(1);
        Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_UC_VIP_SPECIFIC_REWARD_REQ_TIP1], Toast());
        UICamera.Tap(GameObject.Find(Econ + "PanelVIP/PanelUCVIP/ButtonSC"));
        Run(1);
        Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_UC_FIRST_PAY_REWARD_ACK_TIP4], Toast());
    }

    // The exchange dialog of a UC VIP (GAME_PLATFORM=UC:20001, --new-uc-vip 1): the VIP info (4801) shows the
    // UC-VIP reward claimable; a tap claims it (4810 -> 4811 0: the UC gift named) and the refreshed info shows it claimed.
    [Fact]
    public void ExchangeDialogUcVipRewardIsClaimedOnce()
    {
        EnterHub("--new-uc-vip 1", "UC:20001");
        ExchangeDialog dialog = Open("PanelExchange").GetComponent<ExchangeDialog>();
        Func<Transform, string> state = b => b.Find("Label").GetComponent<UILabel>().text + ":" + b.GetComponent<BoxCollider>().enabled;
        Assert.Equal("Claim:True", state(dialog.UCVIPButton));
        UICamera.Tap(dialog.UCVIPButton.gameObject);
        Run(1);
        Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.EXCHANGE_DIALOG_REWARD_TIP1] + "UC VIP Gift", Toast());
        Assert.Equal("Claimed:False", state(dialog.UCVIPButton));
    }

    // Purchase checks: the VIP info comes from the server's state: a player who never paid is no VIP,
    // and the VIP reward claim is refused with REWARD_TIP2.
    [Fact]
    public void VipRewardRefusedWithoutPayment()
    {
        EnterHub();
        GameObject p = Open("PanelExchange");
        Assert.False(p.GetComponent<ExchangeDialog>().XWVIPButton.gameObject.activeSelf);     // the popup instead
        p.SendMessage("lingquXW");
        Run(1);
        Assert.Equal(0, (int)UserMgr.getInstance.byVIP);
        Assert.Contains("Only VIP players", Toast());
    }

    // The room's first-recharge pack: never paid, so the server's 820 says state 0: the recharge button shows,
    // the receive button stays hidden, and the prize (kept for ever) is named with FIRST_PAY_ACK_TIP1.
    [Fact]
    public void FirstPayPackOnTheRoomScreenNeedsAPayment()
    {
        StateRoom room = EnterRoom();
        UICamera.Tap(GameObject.Find(R + "/ButtonFirstPay"));
        Run(1);
        Assert.True(room.PanelFirst.activeSelf);
        Assert.True(room.FirstPayChongzhi.activeSelf);
        Assert.False(room.FirstPayLingqu.activeSelf);
        Assert.Equal(0, UserMgr.getInstance.byFirstPayState);
        Assert.Equal("Star Dress" + UserMgr.getInstance.languageReader[LanguageKey.STATE_COMMUNITY_HALL_CHECK_FIRST_PAY_ACK_TIP1], room.PanelFirstPayName[0].text);
    }

    // The limited-time pack: on offer (PropleManager holding the pack as the server's data would), the hub's pack
    // button pops it with the count-down to its expiry, the pay button and the prize's name; when the time is up and
    // it was not bought, it asks again (843, 819) and closes itself.
    [Fact]
    public void LimitedPackCountsDownAndClosesWhenOver()
    {
        EnterHub();
        PropleManager pack = Singleton<PropleManager>.instance;
        pack.Clear();
        pack.itemcode.Add(110001); pack.timelimits.Add(-1); pack.datelimits.Add(-1);
        pack.state = 0; pack.count = 1; pack.rechargeNum = 30;
        pack.expiredTime = DateTime.Now.AddSeconds(90).ToString();
        UICamera.Tap(GameObject.Find(Econ + "ButtonProple"));
        Run(0.5);
        PropleDialog dialog = GameObject.Find("UI Root (2D)/PanelProple").GetComponent<PropleDialog>();
        Assert.Matches("^01:(30|29)$", GameObject.Find("UI Root (2D)/PanelProple/LabelTime").GetComponent<UILabel>().text);
        Assert.True(dialog.ButtonPay.activeSelf && !dialog.ButtonGetReward.activeSelf);
        Assert.Equal("Star Coat" + UserMgr.getInstance.languageReader[LanguageKey.STATE_COMMUNITY_HALL_CHECK_FIRST_PAY_ACK_TIP1], dialog.itemNames[0].text);
        pack.expiredTime = DateTime.Now.AddSeconds(-1).ToString();
        Run(1);
        Assert.Null(GameObject.Find("UI Root (2D)/PanelProple"));
        lock (log) Assert.Contains("<- 843", log.ToString());
        lock (log) Assert.Contains("<- 819", log.ToString());
        pack.Clear(); pack.state = pack.count = -1; pack.expiredTime = string.Empty;
    }

    // The limited-time pack from the server: the hub asks for it (843); the answer (844) fills PropleManager, so
    // the pack shows the server's prizes, price (digits 3 0) and time left (30 minutes); its pay button closes it and
    // opens the recharge page; nothing is paid, so asked again the server still offers it unbought.
    [Fact]
    public void LimitedPackComesFromTheServerAndStaysUnpaid()
    {
        EnterHub();
        UICamera.Tap(GameObject.Find(Econ + "ButtonProple"));
        Run(0.5);
        PropleDialog dialog = GameObject.Find("UI Root (2D)/PanelProple").GetComponent<PropleDialog>();
        Assert.Equal("Star Stone\nx5", dialog.itemNames[1].text);
        Assert.Equal("30", dialog.rechargeNums[0].spriteName + dialog.rechargeNums[1].spriteName);
        Assert.Matches("^(30:00|29:[0-9]{2})$", dialog.GetComponent<Calculagraph>().timeLabel.text);
        UICamera.Tap(dialog.ButtonPay);
        Run(0.5);
        Assert.True(GameObject.Find(Econ + "PanelVIP").activeSelf);
        Singleton<PropleManager>.instance.state = -1;
        Singleton<ClientSocket>.instance.SendMessage(700, 143);
        Run(1);
        Assert.Equal(0, Singleton<PropleManager>.instance.state);
        Assert.Equal(0, (int)Singleton<PropleManager>.instance.firstPayState);
    }

    const string R = "UI Root (2D)/Camera/Anchor - Center/StateRoom";

    // From the hub into a room of carol's own (create 704, the room list 1000 as the lobby asks it).
    StateRoom EnterRoom(string serverArgs = "")
    {
        EnterHub(serverArgs);
        Singleton<ClientSocket>.instance.SendMessage(700, 4, "Carol's room", string.Empty, 0);
        Run(0.3);
        Singleton<ClientSocket>.instance.SendMessage(1000, 0, (byte)1);
        Singleton<ClientSocket>.instance.still = true;
        Preload.PreloadScene(State.StateRoom);
        Assert.True(Until(() => Application.loadedLevelName == "StateRoom" && GameObject.Find(R) != null, 15));
        Run(1);
        return GameObject.Find(R).GetComponent<StateRoom>();
    }

    // The room's star-force button opens the bag in strengthen mode (items 1900, materials 1902); the coat's tap
    // hands it to the star-force panel (6 Star Essence of the 2 needed); its gold button forces it (1910): one star more,
    // the materials left shown (change()) and the room's header showing the gold the server holds (814: 1000 - 300).
    [Fact]
    public void ItemIsStarForcedFromTheRoomsCabinet()
    {
        EnterRoom("--new-items 110001:1,900114:6,900112:3");
        UICamera.Tap(GameObject.Find(R + "/ButtonForce"));
        Run(1);
        CabinetDlg cabinet = GameObject.Find(R + "/Bag/PanelCabinet").GetComponent<CabinetDlg>();
        UICamera.Tap(GameObject.Find(R + "/Bag/PanelCabinet/Items/ItemBackpack : " + cabinet.backpackContents.intContents.IndexOf(110001)));
        Run(0.3);
        Assert.Equal("[00FF00]6/2", cabinet.starForce.LabelMatNum.text);          // the coat is conjoined: 2 + 1
        int stars = UserMgr.getInstance.StarFashion;
        UICamera.Tap(GameObject.Find(R + "/Bag/PanelStarForce/ButtonGB"));
        Run(1);
        Assert.Equal(stars + 1, UserMgr.getInstance.StarFashion);
        Assert.Equal("[00FF00]4/2", cabinet.starForce.LabelMatNum.text);
        Assert.Equal("700", GameObject.Find("UI Root (2D)/Camera/Anchor/PanelInfo/LabelGcash").GetComponent<UILabel>().text);
        lock (log) Assert.Contains("-> 1911", log.ToString());
    }

    // With GAME_PLATFORM=Mi:20001, a channel recharge of VIP tier 1 from the VIP panel: the SDK takes the order
    // (OnRechargeSuccess), RechargeDialog hands it to the server (837), whose answer (838) starts PlatformListener's
    // polling (5064) for the tier's price of the VIP table; the server never confirms a payment, so each answer is
    // "not paid" (RCHG_RES_1), the diamonds stay, and the polling goes on every 5 seconds.
    [Fact]
    public void RechargeIsPolledButNeverConfirmed()
    {
        EnterHub("", "Mi:20001");
        Open("PanelVIP");
        int diamonds = UserMgr.getInstance.MCash;
        Func<int> polls = () => { lock (log) return log.ToString().Split('\n').Count(l => l.Contains("<- 5064")); };
        int before = polls();
        UICamera.Tap(GameObject.Find(Econ + "PanelVIP/CheckboxTier1"));
        UICamera.Tap(GameObject.Find(Econ + "PanelVIP/ButtonRecharge"));
        Run(1);
        lock (log) Assert.Matches(@"recharge order Mi-\d+ noted, never confirmed", log.ToString());
        Assert.Equal(before + 1, polls());
        Assert.Equal(300, UserMgr.getInstance.rechargeMoney);
        Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.RCHG_RES_1], Toast());
        Assert.True(Until(() => polls() == before + 2, 8));
        Assert.Equal(diamonds, UserMgr.getInstance.MCash);
    }

    // A "pay for me" bill arrives as mail (flag 2); reading it and pressing OK pays it (1506): PAYBILL_ACK_TIP2
    // and the price leaves carol's diamonds; a second OK is refused as already paid (TIP4).
    [Fact]
    public void BillFromTheMailIsPaidOnce()
    {
        EnterHub("--new-bills bob:4");
        Open("PanelEnergy");    // the economy part of carol's account is set up, with the bill
        const string C = "UI Root (2D)/Camera/Anchor - Center/";
        UICamera.Tap(GameObject.Find(C + "ButtonMail"));
        Run(1);
        UICamera.Tap(GameObject.Find(C + "PanelMailList/GridMailSel/Grid/EventMail_0/ButtonRead"));
        Run(1);
        UICamera.Tap(GameObject.Find(C + "PanelMailRead/ButtonOK"));
        Run(1);
        Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_SH_PAYBILL_ACK_TIP2], Toast());
        lock (log) Assert.Contains("(carol) paid bill 1: 120 diamonds, 380 left", log.ToString());
        UICamera.Tap(GameObject.Find(C + "PanelMailList/GridMailSel/Grid/EventMail_0/ButtonRead"));
        Run(1);
        UICamera.Tap(GameObject.Find(C + "PanelMailRead/ButtonOK"));
        Run(1);
        Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.MAIL_DLG_SH_PAYBILL_ACK_TIP4], Toast());
    }

    // In the room's newer mailbox: the bill shown there is taken only by a VIP whose tier pays (VIP.tsv); carol,
    // no VIP, gets the VIP notice instead, whose OK closes it, and nothing is paid.
    [Fact]
    public void BillInTheRoomsMailboxNeedsAPayingVip()
    {
        EnterRoom("--new-bills bob:4");
        const string M = "UI Root (2D)/Camera/Anchor - Center/PlayerList/PanelNewMail/";
        UICamera.Tap(GameObject.Find(R + "/ButtonNewMail"));
        Assert.True(Until(() => GameObject.Find(M + "ButtonGetMail") != null, 5));
        UICamera.Tap(GameObject.Find(M + "ButtonGetMail"));
        Run(0.5);
        Assert.True(GameObject.Find(M + "PanelNoticeVIP") != null);
        UICamera.Tap(GameObject.Find(M + "PanelNoticeVIP/ButtonOK"));
        Run(0.5);
        Assert.Null(GameObject.Find(M + "PanelNoticeVIP"));
        lock (log) Assert.DoesNotContain("(carol) <- 1506", log.ToString());
    }

    // The hub's compose button opens the compose screen, which asks for its products (5036); a product's tap
    // selects it and the dancer tries it on; a condition's tap opens the complete dialog with its text and progress,
    // whose OK asks nothing for a condition without a price (all of them: ComposeInformationManager) and closes it.
    // Claiming before the conditions are done is refused
    // (COMPOSE_ERR_02); completing all of them after the notice's OK (5068) costs the table's price and marks the
    // product completed, its conditions reading 1/1; then the reward is given (COMPOSE_DES_00) and the product is received.
    [Fact]
    public void ComposeRewardAfterCompletingAllConditions()
    {
        EnterHub();
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelBase/BtnCompose"));
        Assert.True(Until(() => Application.loadedLevelName == "StateCompose", 15));
        Run(1.5);
        const string C = "UI Root (2D)/Camera/Anchor - Center/StateCompose/";
        ComposeManager compose = Singleton<ComposeManager>.instance;
        Assert.Equal(ComposeManager.ComposeState.InProgress, compose[1].state);
        Assert.Equal("Star CoatForever", GameObject.Find(C + "Products/Product1/Name").GetComponent<UILabel>().text);
        System.Reflection.FieldInfo worn = typeof(PlayerControl).GetField("_playerField", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        PlayerControl dancer = GameObject.Find(C + "Player").GetComponent<PlayerControl>();
        UICamera.Tap(GameObject.Find(C + "Products/Product2"));
        Assert.Equal(3, compose.selectedProductID);
        Assert.Contains(110101, ((PlayerField)worn.GetValue(dancer)).parts);
        UICamera.Tap(GameObject.Find(C + "Products/Product0"));
        Assert.Equal(1, compose.selectedProductID);
        Assert.Contains(110001, ((PlayerField)worn.GetValue(dancer)).parts);
        UICamera.Tap(GameObject.Find(C + "Conditions/Condition2"));
        Assert.Equal(2, compose.selectedConditionIndex);
        Run(0.2);
        Assert.Equal("Complete a task\n(0/1)", GameObject.Find(C + "CompleteDialog/Label").GetComponent<UILabel>().text);
        UICamera.Tap(GameObject.Find(C + "CompleteDialog/ButtonOK"));
        Run(0.5);
        Assert.False(GameObject.Find(C).GetComponent<StateCompose>().items[3].activeSelf);
        lock (log) Assert.DoesNotContain("<- 5042", log.ToString());
        UICamera.Tap(GameObject.Find(C + "ButtonReward"));
        Run(1);
        Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.COMPOSE_ERR_02], Toast());
        int diamonds = UserMgr.getInstance.MCash;
        UICamera.Tap(GameObject.Find(C + "ButtonCompleteAll"));
        Run(0.3);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelNotice/ButtonOK"));
        Run(1);
        Assert.Equal(ComposeManager.ComposeState.Completed, compose[1].state);
        Assert.Equal(diamonds - 60, UserMgr.getInstance.MCash);
        Assert.Contains("1/1", GameObject.Find(C + "Conditions/Condition2/Label").GetComponent<UILabel>().text);
        UICamera.Tap(GameObject.Find(C + "ButtonReward"));
        Run(1);
        Assert.Contains(UserMgr.getInstance.languageReader[LanguageKey.COMPOSE_DES_00], Toast());
        Assert.Equal(ComposeManager.ComposeState.Received, compose[1].state);
    }

    // The hub's garden button shows the server's pots (743 -> 3 pots, then 747: none planted) and the buy-pot
    // slot (800000). An empty pot's tap opens the flower list, a flower's tap plants it (749); the ripe flower's tap
    // harvests it (790). Tapping the buy-pot slot asks through the notice with the Global table's price; OK buys the
    // pot (759): the diamonds go down by that price and a fourth empty pot appears before the buy-pot slot. The help
    // button opens the garden's help, its close button closes it; the shop button goes to the shop.
    [Fact]
    public void GardenFlowerIsPlantedAndHarvestedAndAPotBought()
    {
        EnterHub();
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelBase/BtnGarden"));
        Assert.True(Until(() => Application.loadedLevelName == "StateGarden", 15));
        Run(1.5);
        StateGarden garden = GameObject.Find("UI Root (2D)").GetComponent<StateGarden>();
        Assert.Equal(new List<int> { 0, 0, 0, 800000 }, garden.backpackContents.intContents);
        Func<int, GameObject> pot = i => garden.backpackContents.transform.Cast<Transform>().First(c => c.name.EndsWith(": " + i)).Find("Pot").gameObject;
        UICamera.Tap(pot(0));
        Run(0.3);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelGarden/PanelStudy/Flowers/ItemStudy : 0"));
        Run(1);
        Assert.Equal(800001, garden.backpackContents.intContents[0]);
        UICamera.Tap(pot(0));
        Run(1);
        Assert.Equal(0, garden.backpackContents.intContents[0]);
        lock (log) Assert.Contains("-> 791", log.ToString());
        UICamera.Tap(pot(3));
        Assert.True(garden.PanelNotice.activeSelf);
        Assert.Contains("50", garden.NoticeText.text);
        int diamonds = UserMgr.getInstance.MCash;
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelNotice/ButtonOK"));
        Run(1);
        Assert.Equal(diamonds - 50, UserMgr.getInstance.MCash);
        Assert.Equal(new List<int> { 0, 0, 0, 0, 800000 }, garden.backpackContents.intContents);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelGarden/ButtonHelp"));
        Assert.True(garden.PanelHelp.activeSelf);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelGarden/PanelHelp/ButtonClose"));
        Assert.False(garden.PanelHelp.activeSelf);
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelGarden/ButtonShop"));
        Assert.True(Until(() => Application.loadedLevelName == "Shopping Mall", 15));
    }

    // Sending a flower: the planted pot shows its time left (the pot's Time label); the flower bag's rose opens
    // the sending panel, whose OK opens the player list (bob online); bob's tap sends him the rose (784): "Flowers sent.
    // Charm +10", and the list closes.
    [Fact]
    public void GardenShowsTimeLeftAndSendsAFlower()
    {
        EnterHub("--garden-grow-seconds 60 --account bob:b1");
        using (LogInBob())
        {
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelBase/BtnGarden"));
            Assert.True(Until(() => Application.loadedLevelName == "StateGarden", 15));
            Run(1.5);
            const string G = "UI Root (2D)/Camera/Anchor - Center/";
            UICamera.Tap(GameObject.Find(G + "PanelGarden/Pots/GardenPot : 0/Pot"));
            Run(0.3);
            UICamera.Tap(GameObject.Find(G + "PanelGarden/PanelStudy/Flowers/ItemStudy : 0"));
            Func<string> time = () => GameObject.Find(G + "PanelGarden/Pots/GardenPot : 0/Time").GetComponent<UILabel>().text;
            Assert.True(Until(() => System.Text.RegularExpressions.Regex.IsMatch(time(), "^00:00:5[0-9]$"), 3), time());   // once a second
            UICamera.Tap(GameObject.Find(G + "PanelGarden/ButtonFlowerBag"));
            Run(0.3);
            UICamera.Tap(GameObject.Find(G + "PanelGarden/PanelSeed/Seeds/ItemSeed : 0"));
            UICamera.Tap(GameObject.Find(G + "PanelSend/ButtonOK"));
            Run(1);
            UICamera.Tap(GameObject.Find(G + "PanelPlayerList/Grid/EventPlayerNewInfo : 0/Button"));
            Run(1);
            Assert.Contains("Flowers sent. Charm +10", Toast());
            Assert.Null(GameObject.Find(G + "PanelPlayerList"));
        }
    }

    // The outfit flowers: the flower bag lists the outfit flowers (800006-800008, bigType 1 smallType 4 in the
    // item table) apart from the flowers; an outfit's tap opens PanelSendM, whose button puts it on (784 to oneself):
    // "You wear the outfit. Charm +60", and the bag then holds one less.
    [Fact]
    public void GardenOutfitFlowerIsPutOn()
    {
        EnterHub("--new-items 800001:2,800006:3");
        UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelBase/BtnGarden"));
        Assert.True(Until(() => Application.loadedLevelName == "StateGarden", 15));
        Run(1.5);
        const string G = "UI Root (2D)/Camera/Anchor - Center/";
        StateGarden garden = GameObject.Find("UI Root (2D)").GetComponent<StateGarden>();
        UICamera.Tap(GameObject.Find(G + "PanelGarden/ButtonFlowerBag"));
        Run(0.3);
        Assert.Equal(new List<int> { 800006 }, garden.seedContentsM.intContents);
        UICamera.Tap(GameObject.Find(G + "PanelGarden/PanelSeed/SeedsM/ItemSeedM : 0"));
        UICamera.Tap(GameObject.Find(G + "PanelSendM/ButtonDressUp"));
        Run(1);
        Assert.Contains("You wear the outfit. Charm +60", Toast());
        UICamera.Tap(GameObject.Find(G + "PanelGarden/ButtonFlowerBag"));
        Run(0.3);
        Assert.Equal(new List<int> { 2 }, garden.seedCountsM.intContents);
    }

    // From the task list: after the login and check-in tasks, the gardener task (Task.txt jump 3) is accepted
    // from the hub's task panel, which takes the player to the garden.
    [Fact]
    public void GardenTaskLeadsToTheGarden()
    {
        EnterHub("--date 2026-03-05");
        const string C = "UI Root (2D)/Camera/Anchor - Center/";
        UICamera.Tap(GameObject.Find(C + "PanelCheckMonth/GridDays/ItemCheckDay : 4"));
        UICamera.Tap(GameObject.Find(C + "PanelCheckMonth/ButtonSign"));
        Run(0.5);
        for (int task = 0; task < 3; task++)
        {
            UICamera.Tap(GameObject.Find(C + "PanelTask/ButtonGet"));
            Run(0.5);
            if (task == 2) break;
            UICamera.Tap(GameObject.Find(C + "PanelTask/ButtonGetReward"));
            Run(0.5);
            UICamera.Tap(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelBase/BtnTask"));
            Run(0.5);
        }
        Assert.Equal(2004, TaskMgr.getInstance.nTaskID);
        Assert.True(Until(() => Application.loadedLevelName == "StateGarden", 15));
    }

    // ---- shopping-cart rules ----

    static void Cart(Dictionary<int, int> coupons)
    {
        Host.Reset();
        LoadTables();
        Singleton<ShopManager>.instance.charmLevel = 0;
        UserMgr.getInstance.DeductionInformations.Clear();
        foreach (var c in coupons) UserMgr.getInstance.DeductionInformations[c.Key] = c.Value;
        Singleton<ShoppingCartManager>.instance.RemoveAll();
        Singleton<ShoppingCartManager>.instance._curCartDeduction.Clear();
        Singleton<ShoppingCartManager>.instance._deductionCurUse.Clear();
    }

    // Coupons 900006 are shared out in cart order: each product takes up to its canDeductionValue/10 coupons.
    [Fact]
    public void CouponsAreSharedInCartOrder()
    {
        Cart(new Dictionary<int, int> { { 900006, 15 } });
        var shop = Singleton<ShopInformationManager>.instance;
        foreach (int id in new[] { 2, 4 }) { shop[id].canDeductionValue = 100; shop[id].deductionTypes = "7"; }
        ShoppingCartManager cart = Singleton<ShoppingCartManager>.instance;
        cart.AddProduct(110001, -1, -1);
        cart[110001].selectedProductID = 2;
        cart.AddProduct(200001, -1, -1);
        cart.initCart();
        Assert.Equal(100, cart[110001].deductionValue);
        Assert.Equal(50, cart[200001].deductionValue);
        Assert.Equal("20", cart.allMoneyM_String);        // 50 + 120 - 100 - 5 x 10
        Assert.Equal("-150", cart.allMoneyM_DeductionString);
    }

    // What Buy sends: each product with the coupons its row offers (selectedDeductions, read in cart order as the
    // screen shows them): the first takes 10 of the 15 coupons, the second the 5 left; a product without coupon
    // types sends none.
    [Fact]
    public void BuyRequestCarriesEachRowsCoupons()
    {
        Cart(new Dictionary<int, int> { { 900006, 15 } });
        var shop = Singleton<ShopInformationManager>.instance;
        shop[2].canDeductionValue = 100; shop[2].deductionTypes = "7";
        ShoppingCartManager cart = Singleton<ShoppingCartManager>.instance;
        foreach (int item in new[] { 110001, 200001, 110101 }) cart.AddProduct(item, -1, -1);
        cart[110001].selectedProductID = 2;
        cart.initCart();
        foreach (int item in cart.itemCodes) Assert.NotEmpty(cart[item].selectedDeductions);
        Assert.Equal(new List<int> { 2, 7, 10, 4, 7, 5, 3, 0, 0 }, cart.selectedProductIDsWithDeduction);
    }

    // Gold and diamond totals are kept apart, unselected products do not count, and the limit flags pick the
    // product id (item + (flag + 1) x 100000000).
    [Fact]
    public void TotalsByCurrencyAndLimits()
    {
        Cart(new Dictionary<int, int>());
        ShoppingCartManager cart = Singleton<ShoppingCartManager>.instance;
        cart.AddProduct(110001, -1, 7);
        cart.AddProduct(110101, -1, 30);
        cart.AddProduct(200001, -1, -1);
        Assert.Equal(1300, cart.allMoneyG);
        Assert.Equal(120, cart.allMoneyM);
        Assert.Equal(110001 + 2 * 100000000, cart[110001].productID);
        Assert.Equal(110101 + 3 * 100000000, cart[110101].productID);
        Assert.Equal(-1, cart[200001].productID);
        cart[110101].selected = false;
        Assert.Equal(500, cart.allMoneyG);
        cart.RemoveSelected();
        Assert.Equal(new List<int> { 110101 }, cart.itemCodes);
    }

    // Removing a product gives its coupons back to what the cart may still use.
    [Fact]
    public void RemovingAProductReturnsItsCoupons()
    {
        Cart(new Dictionary<int, int> { { 900006, 15 } });
        ShoppingCartManager cart = Singleton<ShoppingCartManager>.instance;
        cart.AddProduct(110001, -1, -1);
        cart.initdeductionCurUse();
        cart._deductionCurUse[900006] = 5;
        cart._curCartDeduction[110001] = new ShoppingCartManager.CartDeduction { deductionType = 900006, deductionValue = 10 };
        cart.RemoveSelectedByKey(110001);
        Assert.Equal(15, cart._deductionCurUse[900006]);
        Assert.Equal(0, cart.productCount);
    }
}
