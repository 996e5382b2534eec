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

// Jobs 64-80 (economy): the hub's economy panels (src/Scenes/StateCommunityHall.txt, "# --- economy ---") with the
// game client logged in as carol on the game-server stand-in (started as a process); and the shopping-cart rules.
[Collection("engine")]
public class EconomyTests : IDisposable
{
    Process server;
    int tcpPort;
    readonly StringBuilder log = new StringBuilder();
    const string Econ = "UI Root (2D)/Camera/Anchor - Center/Economy/";

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    static string ServerExe() { return TestRepo.ServerExe; }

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

    // Logs the client in as carol (500 diamonds, 1000 gold) and loads the hub.
    void EnterHub()
    {
        string gameData = Path.Combine(Path.GetTempPath(), "economy-" + Path.GetRandomFileName());
        Environment.SetEnvironmentVariable("GAME_DATA", gameData);
        tcpPort = FreePort();
        int httpPort = FreePort();
        server = Process.Start(new ProcessStartInfo("mono", "\"" + ServerExe() + "\" --tcp-port " + tcpPort + " --http-port " + httpPort
            + " --save-dir \"" + Path.Combine(gameData, "SaveDir") + "\" --patchlist \"" + Path.Combine(gameData, "persistent")
            + "\" --alive-seconds 600 --new-diamond 500 --account carol:c1 --data \"" + Path.Combine(TestRepo.Root, "src", "Data") + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
        server.OutputDataReceived += (o, e) => { lock (log) log.AppendLine(e.Data); };
        server.BeginOutputReadLine();
        for (int i = 0; i < 300 && !File.Exists(Path.Combine(gameData, "persistent", "patchlist")); i++) Thread.Sleep(20);
        Host.Reset();
        Host.SceneDir = Path.Combine(TestRepo.Root, "src", "Scenes");
        Singleton<AssetManager<GameObject>>.instance.UnloadAll();
        LoadTables();
        ClientSocket client = Singleton<ClientSocket>.instance;
        for (int i = 0; i < 300 && !client.IsConnected(); i++)
        {
            if (i % 50 == 0) client.ConnectAsync("127.0.0.1", tcpPort);
            Thread.Sleep(10);
        }
        client.SendMessage(600, 2, "carol", "c1", 0, 0);
        UserMgr.getInstance.MCash = 500;
        UserMgr.getInstance.GCash = 1000;
        UserMgr.getInstance.byEnergy = 50;
        ModelLocator.getInstance.CurState = State.StateCommunityHall;
        var net = new GameObject("NetControl");
        net.AddComponent<Msg>();
        UnityEngine.Object.DontDestroyOnLoad(net);
        UnityEngine.Object.DontDestroyOnLoad(new GameObject("AssetUpdate").AddComponent<AssetUpdate>().gameObject);
        string zip = Path.Combine(gameData, "assets.zip");
        new WebClient { Proxy = null }.DownloadFile("http://127.0.0.1:" + httpPort + "/assets_301.zip", zip);
        new ICSharpCode.SharpZipLib.Zip.FastZip().ExtractZip(zip, Singleton<Config>.instance.assetRoot, null);
        Application.LoadLevel("StateCommunityHall");
        Run(1);
    }

    public void Dispose()
    {
        Singleton<ClientSocket>.instance.Close();
        if (server != null && !server.HasExited) server.Kill();
        if (server != null) File.WriteAllText(Path.Combine(Path.GetTempPath(), "economy-server.log"), log.ToString());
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

    // Job 74: buying energy: 4820 -> byEnergy from the server (50 + 20), the price taken from MCash, BUYSUCCESS.
    [Fact]
    public void EnergyIsBoughtWithDiamonds()
    {
        EnterHub();
        GameObject p = Open("PanelEnergy");
        p.SendMessage("OnButtonSure");
        Run(1);
        Assert.Equal(70, UserMgr.getInstance.byEnergy);
        Assert.Equal(480, UserMgr.getInstance.MCash);
        Assert.Contains("BUYSUCCESS", Toast());
    }

    // Job 72: one wish: the server's info (2211) allows it, the prize ack adds the gold and shows TIP4 + gold + TIP5.
    [Fact]
    public void AWishPaysOutGold()
    {
        EnterHub();
        GameObject p = Open("PanelXuYuan");
        p.SendMessage("OnOneXuYuanClick");
        Run(1);
        Assert.True(UserMgr.getInstance.GCash > 1000, "gold " + UserMgr.getInstance.GCash);
        Assert.Contains("XU_YUAN_LOGIC_START_TIP4", Toast());
    }

    // Job 75: a redeem code from the server's settings gives its item once (NOTICE_1); the second time NOTICE_3.
    [Fact]
    public void RedeemCodeWorksOnce()
    {
        EnterHub();
        GameObject p = Open("PanelExchange");
        p.GetComponent<ExchangeDialog>().exchangeCode = "WELCOME";
        p.GetComponent<ExchangeDialog>().OnXGGetTypePrizeReq();
        Run(1);
        Assert.Contains("Star Stone", Toast());
        p.GetComponent<ExchangeDialog>().OnXGGetTypePrizeReq();
        Run(1);
        Assert.Contains("EXCHANGE_DIALOG_NOTICE_3", Toast());
    }

    // Job 73: sweeping with tickets: two tickets and 50 energy give two runs: gold +100, energy -20.
    [Fact]
    public void SweepUsesTicketsAndEnergy()
    {
        EnterHub();
        GameObject p = Open("PanelSaoDang");
        p.SendMessage("StartSaoDang");
        Run(1);
        Assert.Equal(30, UserMgr.getInstance.byEnergy);
        Assert.Equal(1100, UserMgr.getInstance.GCash);
    }

    // Job 71: the free gold capsule: 2208 {0,1} after the button animation; the prize ack shows a capsule, the
    // free draw is used up (the server's info says 0 free draws afterwards).
    [Fact]
    public void NiuDanFreeCoinDraw()
    {
        EnterHub();
        GameObject p = Open("PanelNiuDan");
        p.SendMessage("OnCoinOne");
        Run(3);
        Assert.Contains("<- 2208", log.ToString());
        Assert.Contains("-> 2209", log.ToString());
        Assert.DoesNotContain("NIU_DAN_LOGIC_START_TIP", Toast());
    }

    // Job 76 (purchase checks): the VIP info comes from the server's state: a player who never paid is no VIP,
    // and the VIP reward claim is refused with REWARD_TIP2.
    [Fact]
    public void VipRewardRefusedWithoutPayment()
    {
        EnterHub();
        GameObject p = Open("PanelExchange");
        p.SendMessage("lingquXW");
        Run(1);
        Assert.Equal(0, (int)UserMgr.getInstance.byVIP);
        Assert.Contains("EXCHANGE_DIALOG_REWARD_TIP2", Toast());
    }

    // ---- shopping-cart rules (job 65) ----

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
        Assert.Equal(5, cart[200001].deductionValue);
        Assert.Equal("65", cart.allMoneyM_String);        // 50 + 120 - 100 - 5
        Assert.Equal("-105", cart.allMoneyM_DeductionString);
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
