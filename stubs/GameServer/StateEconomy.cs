// Game-server stand-in: the economy part of the state: the backpack, money-bought energy, garden pots, the lotteries,
// wishes, sweep tickets, VIP and recharge totals, redeemed codes; the Item and Shop tables read from the data folder.
// Kept in memory for the run (not in the JSON state file). Nothing here is ever paid for with real money.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace GameServer
{
    public class OwnedItem
    {
        public int Code, Times = 1, Quality = 1, Star;
        public bool Equipped;
    }

    public class Flower
    {
        public int Seed;
        public DateTime Ripe;
    }

    public partial class Session
    {
        public bool InGarden;                  // from the garden's start (743) to the hub's (5006): 788 in its layout
    }

    /// <summary>One prize of a lottery card or capsule: item (type 0), gold (1) or diamonds (2).</summary>
    public class Prize
    {
        public byte Type;
        public int Code, Times = -1, Days = -1;
    }

    public partial class Account
    {
        public readonly Dictionary<int, OwnedItem> Items = new Dictionary<int, OwnedItem>();
        public bool EconomyReady;
        public int Energy, EnergyBought, EnergyFreeTaken;
        public int GardenSlots;
        public readonly Dictionary<int, Flower> Flowers = new Dictionary<int, Flower>();
        public readonly List<Prize> LotteryCards = new List<Prize>();
        public int LotteryTickets;
        public DateTime LotteryFreeAt;               // the card lottery's next free (timed) refresh
        public int NiuDanFree, NiuDanCoinTickets, NiuDanDiamondTickets;
        public int Wishes;
        public int VipType, VipDaysLeft;             // set only by the server's own state; a recharge never raises them
        public string VipExpire = "";
        public bool VipRewardTaken;                  // the VIP's reward of the exchange dialog (4802), once an account
        public int RechargeTotal, FirstPayState;     // 0: not paid, so the first-pay pack cannot be claimed
        public DateTime PackUntil;                   // the limited-time pack's end (local time)
        public int PlatformVip;                      // the channel's (UC) VIP level: the new-uc-vip setting
        public readonly List<int> UcClaimed = new List<int>();   // the UC rewards taken (by reply id)
        public readonly List<string> Redeemed = new List<string>();
        public readonly Dictionary<int, int> Bills = new Dictionary<int, int>();   // bill mail index -> shop product
        public readonly List<int[]> ComposeProgress = new List<int[]>();   // per product: 6 conditions
        public int ComposeLevel = 1;

        public int Count(int code)
        {
            OwnedItem i;
            return Items.TryGetValue(code, out i) ? i.Times : 0;
        }

        public void Give(int code, int times)
        {
            OwnedItem i;
            if (!Items.TryGetValue(code, out i)) Items[code] = i = new OwnedItem { Code = code, Times = 0, Quality = State.ItemQuality(code) };
            i.Times += times;
        }

        public bool Take(int code, int times)
        {
            if (Count(code) < times) return false;
            Items[code].Times -= times;
            if (Items[code].Times == 0) Items.Remove(code);
            return true;
        }
    }

    public partial class State
    {
        public class ItemRow { public int Code, SmallType, Quality, Star, Conjoined; public byte BigType; public string Name = ""; }
        public class ShopRow { public int Product, Item, CostType, Cost, Times, Days, CanDeduct; public int[] DeductTypes; }

        static Dictionary<int, ItemRow> items;
        static Dictionary<int, ShopRow> shop;
        Random random;

        public Random Rng { get { return random ?? (random = new Random(settings.Int("economy-seed"))); } }

        static List<string[]> Rows(string file)
        {
            string path = Path.Combine(Program.Settings.DataDir, file);
            if (!File.Exists(path)) return new List<string[]>();
            return File.ReadAllLines(path, Encoding.UTF8).Skip(1).Where(l => l.Trim().Length > 0).Select(l => l.Split('\t')).ToList();
        }

        static int N(string[] row, int i)
        {
            int v;
            return i < row.Length && int.TryParse(row[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        public static Dictionary<int, ItemRow> Items
        {
            get
            {
                if (items == null)
                {
                    items = new Dictionary<int, ItemRow>();
                    foreach (string[] r in Rows("Item.tsv"))
                        items[N(r, 0)] = new ItemRow { Code = N(r, 0), Name = r[1], BigType = (byte)N(r, 2), SmallType = N(r, 3), Quality = N(r, 4), Star = N(r, 5), Conjoined = N(r, 8) };
                }
                return items;
            }
        }

        /// <summary>The Shop table as the server packs it for the client: price, currency, limits, coupon rules.</summary>
        public static Dictionary<int, ShopRow> Shop
        {
            get
            {
                if (shop == null)
                {
                    shop = new Dictionary<int, ShopRow>();
                    foreach (string[] r in Rows("Shop.tsv"))
                        shop[N(r, 0)] = new ShopRow
                        {
                            Product = N(r, 0), Item = N(r, 1), CostType = N(r, 2), Cost = N(r, 3), Times = N(r, 4), Days = N(r, 5),
                            CanDeduct = N(r, 8),
                            DeductTypes = r.Length > 9 && r[9].Trim().Length > 0 ? r[9].Split(';').Select(int.Parse).ToArray() : new int[0],
                        };
                }
                return shop;
            }
        }

        public static int ItemQuality(int code)
        {
            ItemRow r;
            return Items.TryGetValue(code, out r) ? Math.Max(1, r.Quality) : 1;
        }

        /// <summary>The economy part of an account, set up on its first economy request from the settings.</summary>
        public void Economy(Account a)
        {
            if (a.EconomyReady) return;
            a.EconomyReady = true;
            foreach (string e in settings.List("new-items"))
            {
                string[] f = e.Split(':');
                a.Give(int.Parse(f[0].Trim()), f.Length > 1 ? int.Parse(f[1]) : 1);
            }
            a.Energy = settings.Int("new-energy");
            a.GardenSlots = settings.Int("garden-slots");
            a.LotteryTickets = 1;
            a.NiuDanFree = 1;
            a.Wishes = 0;
            a.PackUntil = DateTime.Now.AddMinutes(30);
            a.PlatformVip = settings.Int("new-uc-vip");
            for (int p = 0; p < 3; p++) a.ComposeProgress.Add(new int[6]);
            foreach (string e in settings.List("new-bills"))
            {
                string[] f = e.Trim().Split(':');
                ShopRow row;
                if (f.Length != 2 || !Shop.TryGetValue(int.Parse(f[1]), out row)) continue;
                Mail m = Post(a, f[0], "Pay for me", "Please pay for ");
                m.ItemCode = row.Item;
                m.Count = (short)row.Times;
                m.Flag = 2;
                a.Bills[m.Index] = row.Product;
            }
            RollLottery(a);
        }

        /// <summary>Five new lottery cards drawn from the item table, gold and diamonds.</summary>
        public void RollLottery(Account a)
        {
            a.LotteryCards.Clear();
            List<int> codes = Items.Keys.Where(c => c >= 100000).ToList();
            for (int i = 0; i < 5; i++)
            {
                int kind = Rng.Next(5);
                if (kind == 0) a.LotteryCards.Add(new Prize { Type = 1, Code = 100 * (1 + Rng.Next(5)) });
                else if (kind == 1) a.LotteryCards.Add(new Prize { Type = 2, Code = 5 * (1 + Rng.Next(4)) });
                else a.LotteryCards.Add(new Prize { Type = 0, Code = codes[Rng.Next(codes.Count)], Times = -1, Days = 7 });
            }
        }

        /// <summary>The rewards of a redeem code from the "redeem-codes" setting (code:item:count), or null.</summary>
        public int[] RedeemCode(string code)
        {
            foreach (string e in settings.List("redeem-codes"))
            {
                string[] f = e.Trim().Split(':');
                if (f.Length == 3 && f[0] == code) return new[] { int.Parse(f[1]), int.Parse(f[2]) };
            }
            return null;
        }

        public int EconomySetting(string key) { return settings.Int(key); }

        /// <summary>A VIP tier's gift: the item of VIP.tsv's dailyReward column (a row a tier), which the client names.</summary>
        public static int VipGift(int type)
        {
            List<string[]> rows = Rows("VIP.tsv");
            return type < rows.Count ? N(rows[type], 4) : 0;
        }

        /// <summary>A compose product's price for completing all its conditions (Compose.tsv's price column, as the client shows it).</summary>
        public static int ComposePrice(int product)
        {
            string[] row = Rows("Compose.tsv").FirstOrDefault(r => N(r, 0) == product);
            return row == null ? 0 : N(row, row.Length - 1);
        }

        /// <summary>The n-th energy purchase of the day as Energy.tsv prices it (times, price, energy): {price, energy}, or null.</summary>
        public static int[] EnergyBuy(int times)
        {
            string[] row = Rows("Energy.tsv").FirstOrDefault(r => N(r, 0) == times);
            return row != null ? new[] { N(row, 1), N(row, 2) } : null;
        }

        /// <summary>A number of the Global table (key / value rows, as the client reads it), or 0.</summary>
        public static int Global(string key)
        {
            string[] row = Rows("Global.tsv").FirstOrDefault(r => r[0] == key);
            return row != null ? N(row, 1) : 0;
        }
    }
}
