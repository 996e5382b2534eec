// Game-server stand-in: the player's activity state (monthly check-in, seven-day gift, daily and main tasks,
// achievements, rankings, new-player guide) and the rules the replies are computed by.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
    public partial class Account
    {
        public readonly Dictionary<string, int> CheckIns = new Dictionary<string, int>(); // "yyyy-MM-dd" -> 1 signed, 2 VIP part too
        public DateTime SevenStart;                                  // day 1 of the seven-day gift (first asked)
        public readonly bool[] SevenSigned = new bool[8];            // [1..7]
        public bool SevenClaimed;
        public readonly Dictionary<int, string> DailyReceived = new Dictionary<int, string>(); // daily task -> day received
        public readonly Dictionary<int, byte> Tasks = new Dictionary<int, byte>();              // main task -> TaskState
        public readonly HashSet<int> AchievementsClaimed = new HashSet<int>();
        public readonly byte[] GuideFlags = new byte[64];            // ModelLocator's byState flags (700/98)
        public int GuideBig, GuideSmall, GuideId;
        public int Spent, StarFashion;                               // Spent: the diamonds paid out (the spending ranking)
        int diamond;
        public int Diamond { get { return diamond; } set { if (value < diamond) Spent += diamond - value; diamond = value; } }
        public bool CommentRewarded;                                 // the store-rating reward is claimed once
        public readonly List<Writer> Notices = new List<Writer>();   // level / charm rises not told yet
    }

    public partial class State
    {
        public const int RankPage = 10;        // rows of one ranking page (RankManager)
        public const int StarRankPage = 50;    // rows of one star-fashion page (PanelStarDlg pages by 50)
        public const int DailyBuyCost = 10;    // diamonds for finishing a daily task at once
        public const int CommentReward = 20;   // diamonds for rating the game in the store

        /// <summary>The server's date; check-in and the seven-day gift go by it.</summary>
        public static Func<DateTime> Today = () =>
            Program.Settings != null && Program.Settings["date"].Length > 0
                ? DateTime.ParseExact(Program.Settings["date"], "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)
                : DateTime.Now.Date;

        static string Key(DateTime d) { return d.ToString("yyyy-MM-dd"); }

        // --- monthly check-in: status of a day 0 not signed, 1 signed, 2 signed and the VIP part taken ---
        public int CheckInStatus(Account a, DateTime day)
        {
            int s;
            return a.CheckIns.TryGetValue(Key(day), out s) ? s : 0;
        }

        /// <summary>0 signed, the day's prize given; 1 refused (not today, or already signed; a VIP may sign a second
        /// time).</summary>
        public int CheckIn(Account a, int year, int month, int day)
        {
            DateTime today = Today();
            if (year != today.Year || month != today.Month || day != today.Day) return 1;
            int s = CheckInStatus(a, today);
            if (s == 0 || (s == 1 && a.Vip > 0))
            {
                a.CheckIns[Key(today)] = s + 1;
                CheckInPrize(a, today, s);
                return 0;
            }
            return 1;
        }

        /// <summary>The day's prize of Checkmonth.tsv as CheckmonthManger's RewardTime announces it: nItemTimes of the
        /// item (twice on a VIP day for a VIP's first sign), or one of an item for nItemDays; item 1 is gold.</summary>
        static void CheckInPrize(Account a, DateTime today, int status)
        {
            string[] row = Rows("Checkmonth.tsv").FirstOrDefault(r => N(r, 1) == today.Month && N(r, 2) == today.Day);
            if (row == null || N(row, 6) == 0) return;
            GivePrize(a, N(row, 6), N(row, 3) == -1 ? 1 : N(row, 3) * (N(row, 5) == 1 && a.Vip > 0 && status == 0 ? 2 : 1));
        }

        /// <summary>A prize into the backpack: item 1 is gold.</summary>
        static void GivePrize(Account a, int code, int times)
        {
            if (code == 1) a.Gold += times;
            else a.Give(code, times);
        }

        // --- seven-day gift: day d of the gift is the d-th day since it was first asked for ---
        public enum Seven { CanNotSign = 0, CanSign = 1, Signed = 2, CanResign = 3 }

        public int SevenDay(Account a)
        {
            if (a.SevenStart == default(DateTime)) a.SevenStart = Today().AddDays(1 - settings.Int("new-seven-day"));
            return (int)(Today() - a.SevenStart).TotalDays + 1;
        }

        /// <summary>The gift of a day (1..7; 8 the all-days gift) as SevenGift.tsv lists it, one row an item: {item code,
        /// days, times (-1 none; both -1 for ever), the day's re-sign cost in gold}.</summary>
        public static List<int[]> SevenGift(int day)
        {
            return Rows("SevenGift.tsv").Where(r => N(r, 0) == day).Select(r => new[] { N(r, 1), N(r, 2), N(r, 3), N(r, 4) }).ToList();
        }

        public static int ResignCost(int day) { return SevenGift(day).Select(i => i[3]).FirstOrDefault(); }

        /// <summary>A signed day's or the claimed all-days gift's items go into the backpack (one of an item for days or
        /// for ever), as the check-in's prize does.</summary>
        static void GiveSevenGift(Account a, int day)
        {
            foreach (int[] i in SevenGift(day)) GivePrize(a, i[0], i[2] == -1 ? 1 : i[2]);
        }

        public Seven SevenState(Account a, int day)
        {
            int now = SevenDay(a);
            return a.SevenSigned[day] ? Seven.Signed : day == now ? Seven.CanSign : day < now ? Seven.CanResign : Seven.CanNotSign;
        }

        /// <summary>0 signed, its gift given; 1 already signed; 2 that day has not come; 3 that day is past (re-sign it).</summary>
        public int SevenSign(Account a, int day)
        {
            if (day < 1 || day > 7) return 2;
            switch (SevenState(a, day))
            {
                case Seven.Signed: return 1;
                case Seven.CanNotSign: return 2;
                case Seven.CanResign: return 3;
            }
            a.SevenSigned[day] = true;
            GiveSevenGift(a, day);
            return 0;
        }

        /// <summary>0 signed for the day's cost that 5007 announces, its gift given; 1 already signed; 2 not a past day;
        /// 3 not enough gold.</summary>
        public int SevenResign(Account a, int day)
        {
            if (day < 1 || day > 7) return 2;
            Seven s = SevenState(a, day);
            if (s == Seven.Signed) return 1;
            if (s != Seven.CanResign) return 2;
            int cost = ResignCost(day);
            if (a.Gold < cost) return 3;
            a.Gold -= cost;
            a.SevenSigned[day] = true;
            GiveSevenGift(a, day);
            return 0;
        }

        /// <summary>0 claimed, the all-days gift given; 1 not all seven days signed; 2 already claimed.</summary>
        public int SevenClaim(Account a)
        {
            if (a.SevenClaimed) return 2;
            for (int d = 1; d <= 7; d++) if (!a.SevenSigned[d]) return 1;
            a.SevenClaimed = true;
            GiveSevenGift(a, 8);
            return 0;
        }

        // --- daily tasks (DailyTaskManager.TaskState: 1 in progress, 2 completed, 3 received), all of today ---
        public class DailyTask { public int Id, Gold; public Func<Account, State, bool> Done; }
        public static readonly DailyTask[] DailyTasks =
        {
            new DailyTask { Id = 101, Gold = 100, Done = (a, s) => true },                                   // log in
            new DailyTask { Id = 102, Gold = 100, Done = (a, s) => s.CheckInStatus(a, Today()) > 0 },       // check in
            new DailyTask { Id = 103, Gold = 200, Done = (a, s) => a.SevenSigned.Count(x => x) > 0 },       // seven-day gift
        };

        public byte DailyState(Account a, DailyTask t)
        {
            string day;
            if (a.DailyReceived.TryGetValue(t.Id, out day) && day == Key(Today())) return 3;
            return (byte)(t.Done(a, this) ? 2 : 1);
        }

        /// <summary>0 received (gold given); 1 not completed; 2 already received; 3 no such task.</summary>
        public int DailyClaim(Account a, int id, bool buy)
        {
            DailyTask t = DailyTasks.FirstOrDefault(x => x.Id == id);
            if (t == null) return 3;
            byte s = DailyState(a, t);
            if (s == 3) return 2;
            if (buy) { if (s == 2) return 1; if (a.Diamond < DailyBuyCost) return 4; a.Diamond -= DailyBuyCost; }
            else if (s != 2) return 1;
            a.DailyReceived[t.Id] = Key(Today());
            a.Gold += t.Gold;
            return 0;
        }

        // --- main and story tasks from the client's own Task table (src/Data/Task.txt) ---
        // Columns used here: 0 id, 3 condition (this stand-in's: "login" or "checkin"), 4 level, 22 gold, 23 diamonds.
        List<string[]> taskTable;
        public List<string[]> TaskTable
        {
            get
            {
                if (taskTable != null) return taskTable;
                taskTable = new List<string[]>();
                string file = Path.Combine(settings.DataDir, "Task.txt");
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file).Skip(1))
                        if (line.Length > 0 && !line.StartsWith("//")) taskTable.Add(line.Split(','));
                return taskTable;
            }
        }

        string[] TaskRow(int id) { return TaskTable.FirstOrDefault(r => r[0] == id.ToString()); }

        /// <summary>TaskState: 0 can accept, 1 accepted, 2 done (reward waiting), 3 rewarded.</summary>
        public byte TaskState(Account a, int id)
        {
            byte s;
            if (!a.Tasks.TryGetValue(id, out s)) s = 0;
            if (s == 1)
            {
                string cond = TaskRow(id)[3];
                if (cond == "login" || (cond == "checkin" && CheckInStatus(a, Today()) > 0)) a.Tasks[id] = s = 2;
            }
            return s;
        }

        /// <summary>0 accepted; 1 not acceptable now; 2 level too low.</summary>
        public int TaskAccept(Account a, int id)
        {
            string[] row = TaskRow(id);
            if (row == null || TaskState(a, id) != 0) return 1;
            if (a.Level < int.Parse(row[4])) return 2;
            a.Tasks[id] = 1;
            return 0;
        }

        /// <summary>0 rewarded (gold and diamonds of the table given); 1 not done.</summary>
        public int TaskReward(Account a, int id)
        {
            string[] row = TaskRow(id);
            if (row == null || TaskState(a, id) != 2) return 1;
            a.Tasks[id] = 3;
            a.Gold += int.Parse(row[22]);
            a.Diamond += int.Parse(row[23]);
            return 0;
        }

        // --- achievements: progress counted from the state; state 0 in progress, 1 can claim, 2 claimed. A reward is gold
        //   or an item (as the Achieve table's rewardKey); an item's stars add to the star fashion ---
        public class Achievement { public int Id, Goal, Gold, Item; public Func<Account, int> Progress; }
        public static readonly Achievement[] Achievements =
        {
            new Achievement { Id = 1, Goal = 1, Gold = 50, Progress = a => a.CheckIns.Count },
            new Achievement { Id = 2, Goal = 7, Item = 110101, Progress = a => a.SevenSigned.Count(x => x) },
            new Achievement { Id = 3, Goal = 1, Gold = 50, Progress = a => a.Tasks.Count(t => t.Value == 3) },
            // a collection: how many of its items (the Achieve table's items column) the player holds
            new Achievement { Id = 4, Goal = 2, Gold = 50, Progress = a => Rows("Achieve.tsv").Where(r => N(r, 0) == 4)
                .SelectMany(r => r[7].Split(';')).Count(c => a.Count(int.Parse(c)) > 0) },
        };

        public byte AchievementState(Account a, Achievement x)
        {
            return (byte)(a.AchievementsClaimed.Contains(x.Id) ? 2 : x.Progress(a) >= x.Goal ? 1 : 0);
        }

        /// <summary>0 claimed; 1 not reached; 2 already claimed; 3 no such achievement.</summary>
        public int AchievementClaim(Account a, int id)
        {
            Achievement x = Achievements.FirstOrDefault(y => y.Id == id);
            if (x == null) return 3;
            byte s = AchievementState(a, x);
            if (s != 1) return s == 2 ? 2 : 1;
            a.AchievementsClaimed.Add(id);
            a.Gold += x.Gold;
            ItemRow item;
            if (x.Item != 0 && Items.TryGetValue(x.Item, out item)) { a.Give(x.Item, 1); a.StarFashion += item.Star; }
            return 0;
        }

        /// <summary>True when the store-rating reward is given now; false when it was given before.</summary>
        public bool CommentClaim(Account a)
        {
            if (a.CommentRewarded) return false;
            a.CommentRewarded = true;
            a.Diamond += CommentReward;
            return true;
        }

        // --- level and charm rises: the level follows the exp by the client's table (ModelLocator, its first ten
        //   levels), the charm level rises with each digit of the charm (0: 1, 1-9: 2, 10-99: 3 ...) ---
        static readonly int[] LevelExp = { 0, 100, 400, 900, 1600, 2500, 3600, 4800, 6100, 7500, 9000 };

        public static int LevelOf(int exp) { int l = 1; while (l < LevelExp.Length && exp >= LevelExp[l]) l++; return l; }
        public static int CharmLevelOf(int charm) { return charm <= 0 ? 1 : 1 + charm.ToString().Length; }

        /// <summary>
        /// Exp and charm gained. A rise is kept for the player until Notify: RM_LEVEL_UP_INFO_ACK (1021: u8 old charm
        /// level, u8 new, i16 old level, i16 new), and on a level rise XG_USER_UPDATE_NOTIFY_ACK (781: str nick as the
        /// seats name him, u16 old level, u16 new), which shows the rise over his seat.
        /// </summary>
        public void Gain(Account a, int exp, int charm)
        {
            int level = a.Level, charmLevel = CharmLevelOf(a.Charm);
            a.Exp += exp;
            a.Charm += charm;
            a.Level = Math.Max(a.Level, LevelOf(a.Exp));
            if (a.Level == level && CharmLevelOf(a.Charm) == charmLevel) return;
            a.Notices.Add(new Writer(1021).U8(charmLevel).U8(CharmLevelOf(a.Charm)).I16(level).I16(a.Level));
            if (a.Level != level) a.Notices.Add(new Writer(781).Str(a.DancerName).U16(level).U16(a.Level));
        }

        /// <summary>
        /// Tells the rises (in the room's screen: after a flower, or back from a round): 1021 to the player, 781 to the
        /// others in his room (the player has it only outside a room, as both open his level-up notice).
        /// </summary>
        public void Notify(Session s)
        {
            foreach (Writer w in s.Account.Notices)
                if (s.Room == null || w.Protocol == 1021) s.Send(w);
                else foreach (Session to in s.Room.Members) if (to != s) to.Send(w);
            s.Account.Notices.Clear();
        }

        // --- rankings over all accounts, best first (ties by name) ---
        public List<Account> Ranked(Func<Account, int> value)
        {
            return Accounts.Where(a => !a.Guest).OrderByDescending(value).ThenBy(a => a.Name, StringComparer.Ordinal).ToList();
        }

        /// <summary>Last page index for n rows (0 when empty).</summary>
        public static int MaxPage(int n, int pageSize) { return n == 0 ? 0 : (n - 1) / pageSize; }
    }
}
