// Game-server stand-in: economy requests (shop, backpack, star-force, compose, garden, card lottery, NiuDan, wishing,
// sweep, energy, redeem codes, the packs, VIP and recharge queries). Replies are laid out as the client's handlers pop
// them (BackpackManager, PanelStarForce, ComposeManager, StateGarden, LotteryDlg, NiuDanLogic, XuYuanLogic,
// SaoDangLogic, EnergyLogic, ExchangeDialog, PanelVIP, PanelVIPNew, StateRoom, PropleManager). Money is the account's;
// no payment is ever confirmed, so VIP days, recharge totals and the first-pay state only change by the server's own
// state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServer
{
    static class HandlersEconomy
    {
        static State State { get { return Program.State; } }

        static Account Me(Session s)
        {
            if (s.Account == null) return null;
            State.Economy(s.Account);
            return s.Account;
        }

        static void Money(Session s)
        {
            s.Send(new Writer(814).I32(s.Account.Diamond).I32(s.Account.Gold).I32(s.Account.Level));
        }

        // ---- shop ----

        // 1500 SH_BUYITEM_REQ: i32 n, n x {i32 productID, i32 deductionType (0, 7 or 8), i32 deduction (coupons)}, the
        //   cart's selectedProductIDsWithDeduction. 1501: i32 result (0 bought, 1 unknown product, 2 not enough gold,
        //   3 not enough diamonds, 4 coupons not owned or above the product's limit), i32 gold, i32 diamonds.
        [Handles(1500)]
        static void Buy(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int n = r.I32();
            var lines = new List<int[]>();
            for (int i = 0; i < n; i++) lines.Add(new[] { r.I32(), r.I32(), r.I32() });
            int gold = 0, diamonds = 0, result = 0;
            var coupons = new Dictionary<int, int>();
            foreach (int[] l in lines)
            {
                State.ShopRow p;
                if (!State.Shop.TryGetValue(l[0], out p)) { result = 1; break; }
                int coupon = l[1] == 7 ? 900006 : l[1] == 8 ? 900007 : 0;
                int off = coupon == 900006 ? l[2] * 10 : coupon == 900007 ? l[2] * 1000 : 0;
                if (coupon != 0 && (!p.DeductTypes.Contains(l[1]) || off > p.CanDeduct || p.CostType != 1)) { result = 4; break; }
                if (coupon != 0) coupons[coupon] = (coupons.ContainsKey(coupon) ? coupons[coupon] : 0) + l[2];
                if (p.CostType == 0) gold += p.Cost; else diamonds += Math.Max(0, p.Cost - off);
            }
            if (result == 0 && coupons.Any(c => a.Count(c.Key) < c.Value)) result = 4;
            if (result == 0 && a.Gold < gold) result = 2;
            if (result == 0 && a.Diamond < diamonds) result = 3;
            if (result == 0)
            {
                a.Gold -= gold;
                a.Diamond -= diamonds;
                foreach (var c in coupons) a.Take(c.Key, c.Value);
                foreach (int[] l in lines)
                {
                    State.ShopRow p = State.Shop[l[0]];
                    a.Give(p.Item, p.Times > 0 ? p.Times : 1);
                }
            }
            s.Send(new Writer(1501).I32(result).I32(a.Gold).I32(a.Diamond));
        }

        // ---- backpack ----

        // The date of an item kept for ever, as the client's texts name it (TASK_MANAGER_REWARD_TIP5): every item here.
        const string Forever = "Forever";

        static Writer Wardrobe(int protocol, Account a)
        {
            var w = new Writer(protocol).I32(a.Items.Count).U8(0);
            foreach (OwnedItem i in a.Items.Values)
            {
                State.ItemRow row;
                State.Items.TryGetValue(i.Code, out row);
                w.U8(row != null ? row.SmallType : 0).I32(i.Code).I16(i.Times).U8(0).Str(Forever).Str(row != null ? row.Name : "")
                 .I16(0).U8(i.Equipped ? 1 : 0).I32(i.Quality);
            }
            return w;
        }

        // 1900 HO_WARDROBE_REQ / 1902 HO_WARDROBE_ITEM_REQ: -
        // 1901 / 1903: i32 n, u8 hasMore, n x {u8 bigType, i32 itemCode, i16 times, u8 expired, str date (Forever), str name,
        //   i16 minLevel, u8 equipped, i32 quality}
        [Handles(1900)]
        static void WardrobeAll(Session s, Reader r) { Account a = Me(s); if (a != null) s.Send(Wardrobe(1901, a)); }

        [Handles(1902)]
        static void WardrobeItems(Session s, Reader r) { Account a = Me(s); if (a != null) s.Send(Wardrobe(1903, a)); }

        // 1904 HO_DBLCLICK_REQ: i32 itemCode, i32 1. Puts the item on (taking off what sits on the same part), or
        // takes it off; the client expects no reply and asks for the wardrobe again.
        [Handles(1904)]
        static void Equip(Session s, Reader r)
        {
            Account a = Me(s);
            int code = r.I32();
            OwnedItem item;
            if (a == null || !a.Items.TryGetValue(code, out item)) return;
            State.ItemRow row;
            int part = State.Items.TryGetValue(code, out row) ? row.SmallType : -1;
            if (!item.Equipped)
                foreach (OwnedItem o in a.Items.Values)
                    if (State.Items.TryGetValue(o.Code, out row) && row.SmallType == part) o.Equipped = false;
            item.Equipped = !item.Equipped;
            Program.Log(s.Name + " " + code + (item.Equipped ? " equipped" : " taken off"));
        }

        // ---- star-force ----

        // The materials of an item's star-force as the client names them (PanelStarForce.GetMatItemCode: 900100 + 5 x
        // (quality - 1) + the part's column; a conjoined item takes half, rounded down, of the column-2 material), how
        // many in all (Global Strengthen_soul_<q>), the gold (Strengthen_gold_<q>) and the key force's diamonds
        // (Strengthen_cost_<q>).
        static Dictionary<int, int> Materials(OwnedItem i)
        {
            State.ItemRow row;
            State.Items.TryGetValue(i.Code, out row);
            int part = row != null ? row.SmallType % 100 : -1, n = State.Global("Strengthen_soul_" + i.Quality);
            int first = 900100 + 5 * (i.Quality - 1);
            var m = new Dictionary<int, int>();
            m[first + (part == 0 ? 0 : part == 2 ? 1 : part == 3 ? 2 : part == 4 ? 3 : 4)] = row != null && row.Conjoined == 1 ? (n + 1) / 2 : n;
            if (row != null && row.Conjoined == 1) m[first + 2] = n / 2;
            return m;
        }
        static int ForceGold(OwnedItem i) { return State.Global("Strengthen_gold_" + i.Quality); }
        static int KeyPrice(OwnedItem i) { return State.Global("Strengthen_cost_" + i.Quality); }

        // 1910 HO_FORCE_ITEM_REQ: i32 itemCode (materials and gold) / 1912 HO_FORCE_ITEM_KEY_REQ: i32 itemCode (diamonds)
        // 1911 / 1913: i32 result (0; 1 no such item, 2 not enough materials, gold or diamonds, 3 already 5 stars);
        //   0 -> i32 stars added, i32 quality
        [Handles(1910)]
        static void Force(Session s, Reader r) { StarForce(s, r.I32(), 1911, false); }

        [Handles(1912)]
        static void ForceKey(Session s, Reader r) { StarForce(s, r.I32(), 1913, true); }

        static void StarForce(Session s, int code, int reply, bool key)
        {
            Account a = Me(s);
            if (a == null) return;
            OwnedItem i;
            int result = !a.Items.TryGetValue(code, out i) ? 1 : i.Star >= 5 ? 3
                : key ? (a.Diamond < KeyPrice(i) ? 2 : 0)
                : (Materials(i).Any(m => a.Count(m.Key) < m.Value) || a.Gold < ForceGold(i) ? 2 : 0);
            var w = new Writer(reply).I32(result);
            if (result == 0)
            {
                if (key) a.Diamond -= KeyPrice(i);
                else { foreach (var m in Materials(i)) a.Take(m.Key, m.Value); a.Gold -= ForceGold(i); }
                i.Star++;
                w.I32(1).I32(i.Quality);
            }
            s.Send(w);
        }

        // 1914 HO_FORCE_ITEM_KEY_PRICE_REQ: i32 itemCode -> 1915: i32 result (0, 1 no such item), i32 price
        [Handles(1914)]
        static void ForcePrice(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            OwnedItem i;
            bool has = a.Items.TryGetValue(r.I32(), out i);
            s.Send(new Writer(1915).I32(has ? 0 : 1).I32(has ? KeyPrice(i) : 0));
        }

        // ---- compose ----

        const int ComposeTarget = 1, ComposeTaskPrice = 10, ComposeRefreshPrice = 20;

        // 5036 COMPOSE_REWARD_GET_INFO_REQ: -
        // 5037: i32 oldLevel, i32 newLevel, i32 refreshCost, str refreshTime, i32 n, n x {i32 productId, i32 state
        //   (ComposeManager.ComposeState: 1 in progress, 2 all conditions done), 6 x i32 progress}
        [Handles(5036)]
        static void ComposeInfo(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            var w = new Writer(5037).I32(a.ComposeLevel).I32(a.ComposeLevel).I32(ComposeRefreshPrice).Str("00:00")
                .I32(a.ComposeProgress.Count);
            for (int p = 0; p < a.ComposeProgress.Count; p++)
            {
                w.I32(p + 1).I32(a.ComposeProgress[p].All(x => x >= ComposeTarget) ? 2 : 1);
                foreach (int x in a.ComposeProgress[p]) w.I32(x);
            }
            s.Send(w);
        }

        static int[] Product(Account a, int id) { return id >= 1 && id <= a.ComposeProgress.Count ? a.ComposeProgress[id - 1] : null; }

        // 5038 COMPOSE_GET_REWARD_REQ: i32 productId -> 5039: i32 result (0; 1 unknown product, 2 conditions not done)
        //   0 -> i32 productId. The reward is the product's item; its conditions start again.
        [Handles(5038)]
        static void ComposeReward(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int id = r.I32();
            int[] p = Product(a, id);
            int result = p == null ? 1 : p.Any(x => x < ComposeTarget) ? 2 : 0;
            var w = new Writer(5039).I32(result);
            if (result == 0)
            {
                Array.Clear(p, 0, p.Length);
                a.Give(110101, 1);
                a.ComposeLevel++;
                w.I32(id);
            }
            s.Send(w);
        }

        // 5040 COMPOSE_REFRESH_REWARD_REQ: - -> 5041: i32 result (0; 1 not enough diamonds); 0 -> i32 cost, str time
        [Handles(5040)]
        static void ComposeRefresh(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            var w = new Writer(5041).I32(a.Diamond < ComposeRefreshPrice ? 1 : 0);
            if (a.Diamond >= ComposeRefreshPrice)
            {
                a.Diamond -= ComposeRefreshPrice;
                foreach (int[] p in a.ComposeProgress) Array.Clear(p, 0, p.Length);
                w.I32(ComposeRefreshPrice).Str("00:00");
            }
            s.Send(w);
        }

        // 5042 COMPOSE_COMPLETE_TASK_REQ: i32 productId, i32 condition -> 5043: i32 result (0; 1 unknown, 2 not enough
        //   diamonds); 0 -> i32 productId, i32 condition, i32 state (ComposeManager.ComposeState: 2 when all are done, else 1)
        [Handles(5042)]
        static void ComposeTask(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int id = r.I32(), cond = r.I32();
            int[] p = Product(a, id);
            int result = p == null || cond < 0 || cond >= 6 ? 1 : a.Diamond < ComposeTaskPrice ? 2 : 0;
            var w = new Writer(5043).I32(result);
            if (result == 0)
            {
                a.Diamond -= ComposeTaskPrice;
                p[cond] = ComposeTarget;
                w.I32(id).I32(cond).I32(p.All(x => x >= ComposeTarget) ? 2 : 1);
            }
            s.Send(w);
        }

        // 5068 COMPOSE_COMPLETE_ALL_TASK_REQ: i32 productId -> 5069: i32 result (0; 1 unknown, 2 not enough diamonds);
        //   0 -> i32 productId. It costs the product's price (Compose.tsv).
        [Handles(5068)]
        static void ComposeAll(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int id = r.I32();
            int[] p = Product(a, id);
            int price = p == null ? 0 : State.ComposePrice(id);
            int result = p == null ? 1 : a.Diamond < price ? 2 : 0;
            var w = new Writer(5069).I32(result);
            if (result == 0)
            {
                a.Diamond -= price;
                for (int i = 0; i < p.Length; i++) p[i] = ComposeTarget;
                w.I32(id);
            }
            s.Send(w);
        }

        // ---- garden ----

        const int MaxPots = 10, PotPrice = 50;

        static int SecondsLeft(Flower f) { return Math.Max(0, (int)Math.Ceiling((f.Ripe - DateTime.UtcNow).TotalSeconds)); }

        // 743 XG_GARDEN_INFO_REQ (the garden's start): - -> 744: i32 0, u16 pots
        [Handles(743)]
        static void GardenInfo(Session s, Reader r)
        {
            Account a = Me(s);
            s.InGarden = true;
            if (a != null) s.Send(new Writer(744).I32(0).U16(a.GardenSlots));
        }

        // 747 XG_GARDEN_FLOWER_INFO_REQ: - -> 748: i32 n, n x {u16 pot, i32 seed, i32 seconds until ripe}, u8 hasMore
        [Handles(747)]
        static void GardenFlowers(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            var w = new Writer(748).I32(a.Flowers.Count);
            foreach (var f in a.Flowers.OrderBy(x => x.Key)) w.U16(f.Key).I32(f.Value.Seed).I32(SecondsLeft(f.Value));
            s.Send(w.U8(0));
        }

        static int Plant(Account a, int seed, int pot)
        {
            if (pot < 0 || pot >= a.GardenSlots || a.Flowers.ContainsKey(pot)) return 1;
            if (!a.Take(seed, 1)) return 2;
            a.Flowers[pot] = new Flower { Seed = seed, Ripe = DateTime.UtcNow.AddSeconds(State.EconomySetting("garden-grow-seconds")) };
            return 0;
        }

        // 749 XG_GARDEN_FLOWER_GET_REQ: i32 seed, planted in the first empty pot -> 750: i32 result (0; 1 no empty pot,
        //   2 no such seed in the backpack); 0 -> u16 pot, i32 seed, i32 seconds until ripe
        [Handles(749)]
        static void GardenPlantAny(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int seed = r.I32();
            int pot = Enumerable.Range(0, a.GardenSlots).Where(p => !a.Flowers.ContainsKey(p)).DefaultIfEmpty(-1).First();
            int result = Plant(a, seed, pot);
            var w = new Writer(750).I32(result);
            if (result == 0) w.U16(pot).I32(seed).I32(SecondsLeft(a.Flowers[pot]));
            s.Send(w);
        }

        // 773 XG_GARDEN_PLANT_FLOWER_REQ: i32 seed, u16 pot -> 774: i32 result (0; 1 pot taken or missing, 2 no seed);
        //   0 -> u16 pot, u16 pot, i32 seed, u8 0, i32 seconds until ripe, i32 0
        [Handles(773)]
        static void GardenPlant(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int seed = r.I32(), pot = r.U16();
            int result = Plant(a, seed, pot);
            var w = new Writer(774).I32(result);
            if (result == 0) w.U16(pot).U16(pot).I32(seed).U8(0).I32(SecondsLeft(a.Flowers[pot])).I32(0);
            s.Send(w);
        }

        // 759 XG_GARDEN_SLOT_BUY_REQ: - -> 760: i32 result (0; 1 not enough diamonds, 2 all pots bought);
        //   0 -> u16 pots now, u16 index of the new pot
        [Handles(759)]
        static void GardenBuyPot(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int result = a.GardenSlots >= MaxPots ? 2 : a.Diamond < PotPrice ? 1 : 0;
            var w = new Writer(760).I32(result);
            if (result == 0)
            {
                a.Diamond -= PotPrice;
                a.GardenSlots++;
                w.U16(a.GardenSlots).U16(a.GardenSlots - 1);
            }
            s.Send(w);
        }

        // 790 XG_GARDEN_HARVEST_FLOWER_REQ: u16 pot -> 791: i32 result (0; 1 not ripe yet, 2 nothing planted);
        //   0 -> u16 pot, i32 flowers gained (put in the backpack as the seed's item)
        [Handles(790)]
        static void GardenHarvest(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int pot = r.U16();
            Flower f;
            int result = !a.Flowers.TryGetValue(pot, out f) ? 2 : SecondsLeft(f) > 0 ? 1 : 0;
            var w = new Writer(791).I32(result);
            if (result == 0)
            {
                a.Flowers.Remove(pot);
                a.Give(f.Seed, 2);
                w.U16(pot).I32(2);
            }
            s.Send(w);
        }

        // ---- card lottery ----

        const int LotteryDrawGold = 100, LotteryRefreshDiamonds = 100, LotteryFreeRefreshSeconds = 3600;

        static Writer Cards(Writer w, Account a)
        {
            foreach (Prize p in a.LotteryCards) w.U8(p.Type).I32(p.Code).I32(p.Times).I32(p.Days);
            return w;
        }

        // 2200 LOTTERY_LOAD_PRIZE_INFO_REQ: - -> 2201: u8 mode (1 a ticket draw, 0 a gold draw), u8 tickets,
        //   5 x {u8 prize type (0 item, 1 gold, 2 diamonds), i32 item or amount, i32 times, i32 days}, i32 startTime
        [Handles(2200)]
        static void LotteryInfo(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            s.Send(Cards(new Writer(2201).U8(a.LotteryTickets > 0 ? 1 : 0).U8(a.LotteryTickets), a).I32(FreeRefreshIn(a)));
        }

        // Seconds until the cards may be refreshed for free (the client counts them down and then asks, type 0).
        static int FreeRefreshIn(Account a)
        {
            if (a.LotteryFreeAt == DateTime.MinValue) a.LotteryFreeAt = DateTime.UtcNow.AddSeconds(LotteryFreeRefreshSeconds);
            return Math.Max(0, (int)Math.Ceiling((a.LotteryFreeAt - DateTime.UtcNow).TotalSeconds));
        }

        // 2202 LOTTERY_REFRESH_PRIZE_REQ: u8 refreshType (1 paid, 0 the timed free one) -> 2203: i32 result (0; 1 not
        //   enough diamonds, or a free refresh that is not due yet); 0 -> u8 mode, i32 diamonds left, u8 ticket mode,
        //   5 cards, i32 seconds until the next free refresh
        [Handles(2202)]
        static void LotteryRefresh(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            bool free = r.U8() == 0;
            if (free ? FreeRefreshIn(a) > 0 : a.Diamond < LotteryRefreshDiamonds) { s.Send(new Writer(2203).I32(1)); return; }
            if (free) a.LotteryFreeAt = DateTime.UtcNow.AddSeconds(LotteryFreeRefreshSeconds);
            else a.Diamond -= LotteryRefreshDiamonds;
            State.RollLottery(a);
            s.Send(Cards(new Writer(2203).I32(0).U8(0).I32(a.Diamond).U8(a.LotteryTickets > 0 ? 1 : 0), a).I32(FreeRefreshIn(a)));
        }

        // 2204 LOTTERY_GET_PRIZE_REQ: - -> 2205: i32 result (0; 1 not enough gold);
        //   0 -> u8 1 when a ticket was used (the client counts its tickets down), i32 0, u8 prize type, i32 item or
        //   amount, i32 times, i32 days. Every draw costs 100 gold, as the client takes them (LotteryDlg); a ticket,
        //   when there is one, is used as well.
        [Handles(2204)]
        static void LotteryDraw(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            if (a.Gold < LotteryDrawGold) { s.Send(new Writer(2205).I32(1)); return; }
            bool ticket = a.LotteryTickets > 0;
            if (ticket) a.LotteryTickets--;
            a.Gold -= LotteryDrawGold;
            Prize p = a.LotteryCards[State.Rng.Next(a.LotteryCards.Count)];
            Award(a, p);
            Program.Log(s.Name + " drew the card " + p.Type + ":" + p.Code + (ticket ? " with a ticket" : "") + " for " + LotteryDrawGold + " gold");
            s.Send(new Writer(2205).I32(0).U8(ticket ? 1 : 0).I32(0).U8(p.Type).I32(p.Code).I32(p.Times).I32(p.Days));
            if (p.Type != 0) Money(s);       // gold or diamonds won: the client adds none itself, the balance follows (814)
        }

        static void Award(Account a, Prize p)
        {
            if (p.Type == 1) a.Gold += p.Code;
            else if (p.Type == 2) a.Diamond += p.Code;
            else a.Give(p.Code, p.Times > 0 ? p.Times : 1);
        }

        // ---- NiuDan capsule machine ----

        const int NiuDanGold = 100, NiuDanDiamonds = 10, NiuDanVip = 50;

        static List<int> Capsules() { return State.Items.Keys.Where(c => c >= 100000).OrderBy(c => c).ToList(); }

        // The diamond pool as the client reads it: whole lines of five.
        static List<int> DiamondCapsules() { List<int> pool = Capsules(); return pool.Take(pool.Count / 5 * 5).ToList(); }

        // A capsule prize {i32 item, i16 times, i16 days} in the form the client shows it: an item named by the
        // forever-capsules setting for ever (-1, -1); one the backpack keeps by count (bigType 2 materials, 3
        // consumables and tickets, 1 tools of a tool part such as flowers) as x1 (1, -1); a worn one for 7 days (-1, 7).
        static Writer Capsule(Writer w, int code)
        {
            State.ItemRow row = State.Items[code];
            if (Program.Settings.List("forever-capsules").Select(int.Parse).Contains(code)) return w.I32(code).I16(-1).I16(-1);
            if (row.BigType >= 2 || row.BigType == 1 && row.SmallType < 9) return w.I32(code).I16(1).I16(-1);
            return w.I32(code).I16(-1).I16(7);
        }

        // 2214 LOTTERY_GET_EGG_QUAN_REQ: - -> 2215: i32 coin tickets, i32 diamond tickets
        [Handles(2214)]
        static void NiuDanTickets(Session s, Reader r)
        {
            Account a = Me(s);
            if (a != null) s.Send(new Writer(2215).I32(a.NiuDanCoinTickets).I32(a.NiuDanDiamondTickets));
        }

        // 2206 LOTTERY_GET_NiuDan_INFO_REQ: - -> 2207: u8 firstGet, i32 gold price, i32 diamond price, i32 VIP price,
        //   i32 seconds to the free gold draw, i32 seconds to the free diamond draw, i32 free gold draws, i32 all free,
        //   i32 n, n x {i32 item, i16 times, i16 days} (gold pool), the diamond pool and, with vipShow 1, the VIP pool
        //   (each i32 n and n prizes), u8 vipGet. The VIP machine is shown to all; only a VIP may draw from it.
        [Handles(2206)]
        static void NiuDanInfo(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            List<int> pool = Capsules(), diamonds = DiamondCapsules();
            var w = new Writer(2207).U8(0).I32(NiuDanGold).I32(NiuDanDiamonds).I32(NiuDanVip).I32(0).I32(86400)
                .I32(a.NiuDanFree).I32(1).I32(pool.Count);
            foreach (int c in pool) Capsule(w, c);
            w.I32(diamonds.Count);
            foreach (int c in diamonds) Capsule(w, c);
            w.U8(1).I32(pool.Count);
            foreach (int c in pool) Capsule(w, c);
            s.Send(w.U8(a.VipDaysLeft > 0 ? 1 : 0));
        }

        // 2208 LOTTERY_GET_NiuDan_EGG_PRIZE_REQ: u8 type (0 gold, 1 diamonds, 2 VIP), u8 kind (1 or 10)
        // 2209: i32 result (0; 1 not enough gold, 2 not enough diamonds, 3 VIP only, 4 bad request);
        //   0 -> u8 type, u8 free draws left, i32 0, u8 kind, i32 n, n x {i32 item, i16 times, i16 days}.
        //   Ten draws cost nine; a free gold draw or a ticket pays for one.
        [Handles(2208)]
        static void NiuDanDraw(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int type = r.U8(), kind = r.U8();
            int count = kind == 10 ? 10 : 1, pay = kind == 10 ? 9 : 1;
            int result = 0;
            if (kind != 1 && kind != 10 || type > 2 || type == 2 && kind != 1) result = 4;
            else if (type == 0)
            {
                if (kind == 1 && a.NiuDanFree > 0) a.NiuDanFree--;
                else if (kind == 1 && a.NiuDanCoinTickets > 0) a.NiuDanCoinTickets--;
                else if (a.Gold < NiuDanGold * pay) result = 1;
                else a.Gold -= NiuDanGold * pay;
            }
            else if (type == 1)
            {
                if (kind == 1 && a.NiuDanDiamondTickets > 0) a.NiuDanDiamondTickets--;
                else if (a.Diamond < NiuDanDiamonds * pay) result = 2;
                else a.Diamond -= NiuDanDiamonds * pay;
            }
            else if (a.VipDaysLeft <= 0) result = 3;
            else if (a.Diamond < NiuDanVip) result = 2;
            else a.Diamond -= NiuDanVip;
            var w = new Writer(2209).I32(result);
            if (result == 0)
            {
                List<int> pool = type == 1 ? DiamondCapsules() : Capsules();
                w.U8(type).U8(a.NiuDanFree).I32(0).U8(kind).I32(count);
                for (int i = 0; i < count; i++)
                {
                    int c = pool[State.Rng.Next(pool.Count)];
                    a.Give(c, 1);
                    Capsule(w, c);
                }
            }
            s.Send(w);
        }

        // ---- wishing pool ----

        const int WishesPerDay = 5, WishDiamonds = 10, WishGold = 100, ManyWishes = 5;

        // Wishes a many-wish makes now: as many as are left, up to five (Pray charges 10 diamonds for each).
        static int ManyNow(Account a) { return Math.Max(0, Math.Min(ManyWishes, WishesPerDay - a.Wishes)); }

        // 2210 LOTTERY_GET_PRAY_INFO_REQ: - -> 2211: i32 used, i32 all, i32 diamonds for one, i32 gold for one,
        //   i32 wishes in a many-wish, i32 diamonds for many, i32 gold for many (the client takes the diamonds it is told)
        [Handles(2210)]
        static void PrayInfo(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            s.Send(new Writer(2211).I32(a.Wishes).I32(WishesPerDay).I32(WishDiamonds).I32(WishGold)
                .I32(ManyNow(a)).I32(WishDiamonds * ManyNow(a)).I32(WishGold * ManyNow(a)));
        }

        // 2212 LOTTERY_GET_PRAY_PRIZE_REQ: u8 1 (one wish) or 2 (as many as left, up to five)
        // 2213: i32 result (0; 1 no wishes left, 2 not enough diamonds); 0 -> u8 type, i32 n, n x {i32 diamonds paid,
        //   i32 gold gained, i32 crit (1, 2 or 5, drawn from the seeded random)}
        [Handles(2212)]
        static void Pray(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int type = r.U8();
            int n = Math.Min(type == 2 ? ManyWishes : 1, WishesPerDay - a.Wishes);
            int result = n <= 0 ? 1 : a.Diamond < WishDiamonds * n ? 2 : 0;
            var w = new Writer(2213).I32(result);
            if (result == 0)
            {
                w.U8(type).I32(n);
                for (int i = 0; i < n; i++)
                {
                    int roll = State.Rng.Next(10), crit = roll == 0 ? 5 : roll < 3 ? 2 : 1;
                    a.Diamond -= WishDiamonds;
                    a.Gold += WishGold * crit;
                    a.Wishes++;
                    w.I32(WishDiamonds).I32(WishGold * crit).I32(crit);
                }
            }
            s.Send(w);
        }

        // ---- sweep ----

        internal const int SweepEnergy = 10, SweepDiamonds = 10, SweepTicket = 900015;

        // 13002 CLEAN_NUMBER_REQ: - -> 13003: i32 sweep tickets (item 900015)
        [Handles(13002)]
        static void SweepTickets(Session s, Reader r)
        {
            Account a = Me(s);
            if (a != null) s.Send(new Writer(13003).I32(a.Count(SweepTicket)));
        }

        // 13000 CLEAN_START_REQ: u8 0 (tickets) or 1 (diamonds). One run per 10 energy (and per ticket).
        // 13001: i32 result (0; 1 not enough energy, 2 no tickets, 3 not enough diamonds); 0 -> i32 n,
        //   n x {i32 gold, i32 exp}, n x {i32 m, m x {i32 item, i32 times, i32 days}}
        [Handles(13000)]
        static void Sweep(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            bool pay = r.U8() == 1;
            int runs = a.Energy / SweepEnergy;
            if (!pay) runs = Math.Min(runs, a.Count(SweepTicket));
            int result = a.Energy < SweepEnergy ? 1 : runs == 0 ? 2 : pay && a.Diamond < runs * SweepDiamonds ? 3 : 0;
            var w = new Writer(13001).I32(result);
            if (result == 0)
            {
                if (pay) a.Diamond -= runs * SweepDiamonds; else a.Take(SweepTicket, runs);
                a.Energy -= runs * SweepEnergy;
                a.Gold += runs * 50;
                w.I32(runs);
                for (int i = 0; i < runs; i++) w.I32(50).I32(20);
                for (int i = 0; i < runs; i++) { a.Give(300001, 1); w.I32(1).I32(300001).I32(1).I32(-1); }
            }
            s.Send(w);
        }

        // ---- energy ----

        const int FreeEnergy = 20;

        static int BuyLimit(Account a) { return 2 + a.VipType; }

        // 4824 VIP_GET_ENERGY_VALUE_REQ: - -> 4825: i32 0, i32 energy, i32 times bought
        [Handles(4824)]
        static void EnergyValue(Session s, Reader r)
        {
            Account a = Me(s);
            if (a != null) s.Send(new Writer(4825).I32(0).I32(a.Energy).I32(a.EnergyBought));
        }

        // 4820 VIP_BUY_ENERGY_REQ: - -> 4821: i32 result (0; 1 not enough diamonds, 2 no purchases left);
        //   0 -> i32 energy, i32 diamonds paid (the price and energy of Energy.tsv's row for times bought + 1, which
        //   EnergyLogic shows before the purchase)
        [Handles(4820)]
        static void BuyEnergy(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int[] buy = State.EnergyBuy(a.EnergyBought + 1);
            int result = a.EnergyBought >= BuyLimit(a) || buy == null ? 2 : a.Diamond < buy[0] ? 1 : 0;
            var w = new Writer(4821).I32(result);
            if (result == 0)
            {
                a.Diamond -= buy[0];
                a.EnergyBought++;
                a.Energy += buy[1];
                w.I32(a.Energy).I32(buy[0]);
            }
            s.Send(w);
        }

        // 4826 VIP_GET_ENERGY_INFO_REQ: - -> 4827: u8 1 when today's free energy is there, then i32 energy, u8 0
        [Handles(4826)]
        static void FreeEnergyInfo(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            var w = new Writer(4827).U8(a.EnergyFreeTaken == 0 ? 1 : 0);
            if (a.EnergyFreeTaken == 0) w.I32(FreeEnergy).U8(0);
            s.Send(w);
        }

        // 4822 VIP_GET_ENERGY_REQ: - -> 4823: i32 result (0; 1 already taken today); 0 -> i32 energy
        [Handles(4822)]
        static void TakeFreeEnergy(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            if (a.EnergyFreeTaken != 0) { s.Send(new Writer(4823).I32(1)); return; }
            a.EnergyFreeTaken = 1;
            a.Energy += FreeEnergy;
            s.Send(new Writer(4823).I32(0).I32(a.Energy));
        }

        // ---- redeem codes, first pay ----

        // 816 XG_GET_TYPE_PRIZE_REQ: u8 0 + str code (redeem), or u8 1 + str "0" (the first-pay pack)
        // 817: u8 type, i32 index (0 given; 1 unknown code / nothing paid yet, 2 code already used);
        //   0 -> i32 0, i32 item, i32 count, i32 0
        [Handles(816)]
        static void TypePrize(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int type = r.U8();
            string code = r.Str();
            var w = new Writer(817).U8(type);
            if (type == 1)
            {
                // The first-pay pack needs a confirmed first payment; this stand-in confirms none.
                if (a.FirstPayState != 1) { s.Send(w.I32(1)); return; }
                a.FirstPayState = 2;
                a.Give(110101, 1);
                s.Send(w.I32(0).I32(0).I32(110101).I32(1).I32(0));
                return;
            }
            int[] prize = State.RedeemCode(code);
            if (prize == null) { s.Send(w.I32(1)); return; }
            if (a.Redeemed.Contains(code)) { s.Send(w.I32(2)); return; }
            a.Redeemed.Add(code);
            a.Give(prize[0], prize[1]);
            s.Send(w.I32(0).I32(0).I32(prize[0]).I32(prize[1]).I32(0));
        }

        // 819 XG_CHECK_FIRST_PAY_REQ: - -> 820: u8 state (0 not paid, 1 paid and claimable, 2 claimed), i32 n,
        //   n x {i32 item, i32 count, i32 days}
        [Handles(819)]
        static void FirstPay(Session s, Reader r)
        {
            Account a = Me(s);
            if (a != null) s.Send(new Writer(820).U8(a.FirstPayState).I32(1).I32(110101).I32(-1).I32(-1));
        }

        // The limited-time pack: two prizes for a recharge of 30, on offer for 30 minutes from the account's first
        // economy request. Bought only by a recharge, which no channel confirms here, so it stays unpaid (state 0) and
        // then runs out (state 2).
        const int PackPrice = 30;
        static readonly int[][] PackItems = { new[] { 110101, -1, -1 }, new[] { 300001, 5, -1 } };

        // 843 FIRST_PAY_MUCH_DATA_ST_REQ: - -> 844 (PropleManager's fields): u8 first-pay state, i32 price, i32 n,
        //   n x {i32 item, i32 times, i32 days}, i32 state (0 on offer, 2 over), str expiry (local time)
        [Handles(843)]
        static void PackInfo(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            var w = new Writer(844).U8(a.FirstPayState).I32(PackPrice).I32(PackItems.Length);
            foreach (int[] i in PackItems) w.I32(i[0]).I32(i[1]).I32(i[2]);
            s.Send(w.I32(DateTime.Now < a.PackUntil ? 0 : 2).Str(a.PackUntil.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
        }

        // ---- VIP ----

        // 4800 GET_VIP_INFO_REQ: - -> 4801: u8 VIP type, i32 days left, str expiry, u8 VIP reward claimable (0/1: the
        //   exchange dialog's XWHad), u8 0 (rewards), u8 platform (1 UC with a UC VIP, else 0), u8 UC VIP (0/1), u8 UC-VIP
        //   reward of the exchange dialog claimable (0/1: its UCHad), u8 0, u8 first-pay reward claimable (0/1), u8 0,
        //   u8 UC-VIP reward of the UC page claimable (0/1), u8 0. PanelVIP reads the same bytes under its own names.
        [Handles(4800)]
        static void VipInfo(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int uc = a.PlatformVip > 0 ? 1 : 0;
            bool vip = a.VipDaysLeft > 0;
            s.Send(new Writer(4801).U8(vip ? a.VipType : 0).I32(a.VipDaysLeft).Str(a.VipExpire).U8(vip && !a.VipRewardTaken ? 1 : 0).U8(0)
                .U8(uc).U8(uc).U8(uc == 1 && !a.UcClaimed.Contains(4811) ? 1 : 0).U8(0).U8(uc == 1 && !a.UcClaimed.Contains(4813) ? 1 : 0).U8(0)
                .U8(uc == 1 && !a.UcClaimed.Contains(4809) ? 1 : 0).U8(0));
        }

        // 4802 GET_VIP_REWARD_REQ: - -> 4803: u8 0 given (the tier's gift of VIP.tsv), 1 not a VIP, 2 already taken
        [Handles(4802)]
        static void VipReward(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int result = a.VipDaysLeft <= 0 ? 1 : a.VipRewardTaken ? 2 : 0;
            if (result == 0) { a.VipRewardTaken = true; a.Give(State.VipGift(a.VipType), 1); }
            s.Send(new Writer(4803).U8(result));
        }

        // 4808 GET_UC_VIP_SPECIFIC_REWARD_REQ / 4810 GET_UC_VIP_REWARD_REQ / 4812 GET_UC_FIRST_PAY_REWARD_REQ:
        //   u8 platformVip -> 4809 / 4811 / 4813: u8 platformVip, u8 result (0 given: the UC reward item 210012; 1 no
        //   UC VIP; 2 already taken; for 4812, 3 no first payment). The account's channel VIP level is the
        //   new-uc-vip setting (0 by default: no channel confirms one here) and its first payment is never confirmed.
        [Handles(4808)]
        static void UcSpecific(Session s, Reader r) { UcClaim(s, r.U8(), 4809, a => true); }

        [Handles(4810)]
        static void UcReward(Session s, Reader r) { UcClaim(s, r.U8(), 4811, a => true); }

        [Handles(4812)]
        static void UcFirstPay(Session s, Reader r) { UcClaim(s, r.U8(), 4813, a => a.FirstPayState > 0); }

        static void UcClaim(Session s, int platformVip, int reply, Func<Account, bool> may)
        {
            Account a = Me(s);
            if (a == null) return;
            int result = a.PlatformVip == 0 ? 1 : !may(a) ? 3 : a.UcClaimed.Contains(reply) ? 2 : 0;
            if (result == 0) { a.UcClaimed.Add(reply); a.Give(210012, 1); }
            s.Send(new Writer(reply).U8(platformVip).U8(result));
        }

        // 4830 (GET_COIN_EXCHANGE_VALUE, sent as the VIP panel opens): - -> 4831: i32 gold one diamond is worth (the
        //   rate of the wish's and NiuDan's prices). No screen of the client reads it.
        const int GoldPerDiamond = WishGold / WishDiamonds;

        [Handles(4830)]
        static void CoinExchange(Session s, Reader r) { if (Me(s) != null) s.Send(new Writer(4831).I32(GoldPerDiamond)); }

        // Notes from the client, each answered p+1: i32 0, noted; nothing is paid by them. 4806 (VIP_BUY, i32 money): a
        //   VIP bought through the channel's recharge; 4828: the sweep's confirm window closed (no payload) or a channel
        //   recharge started (VIP_RECHARGE, i32 money).
        [Handles(4806)]
        static void VipBuyNote(Session s, Reader r) { Note(s, 4807, " VIP purchase of " + r.I32() + " started"); }

        [Handles(4828)]
        static void ClientNote(Session s, Reader r)
        {
            Note(s, 4829, r.More ? " recharge of " + r.I32() + " started" : " closed the sweep window");
        }

        static void Note(Session s, int reply, string what)
        {
            if (Me(s) == null) return;
            Program.Log(s.Name + what);
            s.Send(new Writer(reply).I32(0));
        }

        // Recharge-VIP levels from VIPNew.tsv, level 0 first (the client files entry i as level i): Lv, cost (total
        //   recharged needed), ..., gift (item) in the last column.
        static List<string[]> VipLevels()
        {
            var rows = new List<string[]>();
            string path = System.IO.Path.Combine(Program.Settings.DataDir, "VIPNew.tsv");
            if (!System.IO.File.Exists(path)) return rows;
            foreach (string l in System.IO.File.ReadAllLines(path).Skip(1))
                if (l.Trim().Length > 0) rows.Add(l.Split('\t'));
            return rows;
        }

        // 4814 GET_RECHARGE_VIP_INFO_REQ: - -> 4815: i32 total recharged, i32 n, n x {i32 level, u8 state (0 not
        //   reached), i32 m, m x {i32 item, i32 1, i32 -1}}
        [Handles(4814)]
        static void RechargeVipInfo(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            List<string[]> levels = VipLevels();
            var w = new Writer(4815).I32(a.RechargeTotal).I32(levels.Count);
            foreach (string[] l in levels)
            {
                int gift;
                bool hasGift = int.TryParse(l[l.Length - 1], out gift) && l.Length == 16;
                w.I32(int.Parse(l[0])).U8(a.RechargeTotal >= int.Parse(l[1]) ? 1 : 0).I32(hasGift ? 1 : 0);
                if (hasGift) w.I32(gift).I32(1).I32(-1);
            }
            s.Send(w);
        }

        // 4816 GET_RECHARGE_VIP_REWARD_REQ: i32 level -> 4817: i32 flag (0 given; 1 level not reached)
        [Handles(4816)]
        static void RechargeVipReward(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int level = r.I32();
            string[] l = VipLevels().FirstOrDefault(x => int.Parse(x[0]) == level);
            bool reached = l != null && a.RechargeTotal >= int.Parse(l[1]);
            var w = new Writer(4817).I32(reached ? 0 : 1);
            if (reached) w.I32(level);
            s.Send(w);
        }
        // ---- recharge tracking, bills ----

        // 837 XG_PAY_FINISH_REQ: u8 channel, str serial, u64 timestamp (a channel's recharge order placed)
        // 838 XG_PAY_FINISH_ACK: i32 0, the order is noted; the client then polls 5064, which this stand-in always
        //   answers "not paid", since it confirms no payment.
        [Handles(837)]
        static void PayFinish(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            r.U8();
            Program.Log(s.Name + " recharge order " + r.Str() + " noted, never confirmed");
            s.Send(new Writer(838).I32(0));
        }

        // 1506 SH_PAYBILL_REQ: i32 mail index, i32 1 (pay). A bill is a flag-2 mail asking the reader to pay for a shop
        //   product; paying takes its price from the reader's money and gives the item to the sender.
        // 1507 SH_PAYBILL_ACK: i32 res (0 paid; 1 no such bill, 2 already paid, 3 not enough gold, 4 not enough
        //   diamonds, 5 unknown product); 0 -> i32 mail index, u8 1 (paid), i32 price, i32 that money left
        [Handles(1506)]
        static void PayBill(Session s, Reader r)
        {
            Account a = Me(s);
            if (a == null) return;
            int index = r.I32();
            Mail m = a.Mails.FirstOrDefault(x => x.Index == index && x.Flag == 2);
            int product;
            State.ShopRow p = null;
            int res = m == null || !a.Bills.TryGetValue(index, out product) ? 1 : m.Taken ? 2
                : !State.Shop.TryGetValue(product, out p) ? 5
                : p.CostType == 0 ? (a.Gold < p.Cost ? 3 : 0) : (a.Diamond < p.Cost ? 4 : 0);
            var w = new Writer(1507).I32(res);
            if (res == 0)
            {
                if (p.CostType == 0) a.Gold -= p.Cost; else a.Diamond -= p.Cost;
                m.Taken = true;
                Account from = State.FindNick(m.From);
                if (from != null) { State.Economy(from); from.Give(p.Item, p.Times > 0 ? p.Times : 1); }
                w.I32(index).U8(1).I32(p.Cost).I32(p.CostType == 0 ? a.Gold : a.Diamond);
                Program.Log(s.Name + " paid bill " + index + ": " + p.Cost + (p.CostType == 0 ? " gold, " : " diamonds, ")
                    + (p.CostType == 0 ? a.Gold : a.Diamond) + " left");
            }
            s.Send(w);
        }
    }
}
