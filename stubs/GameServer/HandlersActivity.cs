// Game-server stand-in: activities: monthly check-in, seven-day gift, daily and main tasks, achievements,
// rankings, the talent list and the new-player guide. Layouts are the ones the client's handlers pop (CheckMonthDlg,
// SevenGiftDlg, DailyTaskManager, StateTask, StateTalent, PanelStarDlg, StateGarden/StateRoom guide handlers); for the
// parsers of RankManager, AchieveManager and the hub's seven-day info the layout is given at each handler. Result
// codes other than 0 are the stand-in's own choice among the codes each handler knows. Rules: StateActivity.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GameServer
{
    static class HandlersActivity
    {
        static State State { get { return Program.State; } }

        static bool LoggedIn(Session s, int id)
        {
            if (s.Account != null) return true;
            Program.Log(s.Name + " " + id + " before login, not answered");
            return false;
        }

        // ---- monthly check-in ----

        // 5028 MONTH_GIFT_GET_INGO_REQ: -
        // 5029: i32 year, i32 month, i32 day (the server's date), u8 VIP level, u8 today's status (0 not signed, 1, 2)
        [Handles(5028)]
        static void CheckInInfo(Session s, Reader r)
        {
            if (!LoggedIn(s, 5028)) return;
            DateTime t = State.Today();
            s.Send(new Writer(5029).I32(t.Year).I32(t.Month).I32(t.Day).U8(s.Account.Vip).U8(State.CheckInStatus(s.Account, t)));
        }

        // 5030 MONTH_GIFT_GET_REWARD_REQ: i32 year, i32 month, i32 day
        // 5031: i32 result (0 signed: the day's prize of Checkmonth.tsv is added to the account; 1 not today or already
        //   signed)
        [Handles(5030)]
        static void CheckIn(Session s, Reader r)
        {
            if (!LoggedIn(s, 5030)) return;
            int y = r.I32(), m = r.I32(), d = r.I32();
            s.Send(new Writer(5031).I32(State.CheckIn(s.Account, y, m, d)));
        }

        // 803 XG_EVERYDAY_SIGN_PRIZE_INFO_REQ (the garden asks it at its start): - -> 804: u8 today's check-in status
        //   (as 5029's); the garden reads nothing of it.
        [Handles(803)]
        static void EverydaySignInfo(Session s, Reader r)
        {
            if (LoggedIn(s, 803)) s.Send(new Writer(804).U8(State.CheckInStatus(s.Account, State.Today())));
        }

        // ---- seven-day gift ----

        // 5006 SEVEN_DAY_GET_INFO_REQ (the hub's start, which ends a visit to the garden): -
        // 5007: 8 x i32 SevenGiftState (days 1..7, then the all-days gift): 0 CanNotSign, 1 CanSign, 2 Signed, 3 CanResign
        //   (the all-days gift: 1 when all seven are signed, 2 when claimed, else 0); then the same eight gifts' items,
        //   8 x 4 x {i32 item code, i32 days, i32 times}, and 7 x i32 the days' re-sign costs in gold (SevenGift.tsv)
        [Handles(5006)]
        static void SevenInfo(Session s, Reader r)
        {
            s.InGarden = false;
            if (!LoggedIn(s, 5006)) return;
            Account a = s.Account;
            var w = new Writer(5007);
            for (int d = 1; d <= 7; d++) w.I32((int)State.SevenState(a, d));
            bool all = a.SevenSigned.Skip(1).All(x => x);
            w.I32((int)(a.SevenClaimed ? State.Seven.Signed : all ? State.Seven.CanSign : State.Seven.CanNotSign));
            for (int g = 1; g <= 8; g++) foreach (int[] i in State.SevenGift(g)) w.I32(i[0]).I32(i[1]).I32(i[2]);
            for (int d = 1; d <= 7; d++) w.I32(State.ResignCost(d));
            s.Send(w);
        }

        // 5008 SEVEN_DAY_SIGN_REQ: i32 day (1..7). 5009: i32 error (0 signed; 1 already; 2 not yet; 3 past, re-sign)
        [Handles(5008)]
        static void SevenSign(Session s, Reader r)
        {
            if (!LoggedIn(s, 5008)) return;
            s.Send(new Writer(5009).I32(State.SevenSign(s.Account, r.I32())));
        }

        // 5010 SEVEN_DAY_ADD_SIGN_REQ: i32 day. 5011: i32 error; 0 -> i32 day, i32 gold left (the client sets GCash to it)
        [Handles(5010)]
        static void SevenResign(Session s, Reader r)
        {
            if (!LoggedIn(s, 5010)) return;
            int day = r.I32();
            int e = State.SevenResign(s.Account, day);
            var w = new Writer(5011).I32(e);
            if (e == 0) w.I32(day).I32(s.Account.Gold);
            s.Send(w);
        }

        // 5012 SEVEN_DAY_GET_REWARD_REQ: -. 5013: i32 error (0 claimed; 1 not all signed; 2 already claimed)
        [Handles(5012)]
        static void SevenClaim(Session s, Reader r)
        {
            if (!LoggedIn(s, 5012)) return;
            s.Send(new Writer(5013).I32(State.SevenClaim(s.Account)));
        }

        // ---- daily tasks ----

        // 4008 DAILY_TASK_GET_LIST_REQ: -. 4009: i32 0, i32 n, n x {i32 id, i32 progress, u8 state}
        [Handles(4008)]
        static void DailyList(Session s, Reader r)
        {
            if (!LoggedIn(s, 4008)) return;
            var w = new Writer(4009).I32(0).I32(State.DailyTasks.Length);
            foreach (State.DailyTask t in State.DailyTasks)
            {
                byte st = State.DailyState(s.Account, t);
                w.I32(t.Id).I32(st >= 2 ? 1 : 0).U8(st);
            }
            s.Send(w);
        }

        // 4010 DAILY_TASK_GET_REWARD_REQ / 4012 DAILY_TASK_BUY_REQ: i32 id.
        // 4011 / 4013: i32 result (0; 1 not completed / already done; 2 already received; 3 no such task; 4 no
        //   diamonds); 0 -> i32 id, i32 progress
        [Handles(4010)]
        static void DailyClaim(Session s, Reader r) { Daily(s, r, 4011, false); }

        [Handles(4012)]
        static void DailyBuy(Session s, Reader r) { Daily(s, r, 4013, true); }

        static void Daily(Session s, Reader r, int reply, bool buy)
        {
            if (!LoggedIn(s, reply - 1)) return;
            int id = r.I32();
            int e = State.DailyClaim(s.Account, id, buy);
            var w = new Writer(reply).I32(e);
            if (e == 0) w.I32(id).I32(1);
            s.Send(w);
        }

        // ---- main and story tasks (StateTask) ----

        // 4000 TASK_GET_LIST_REQ: -. 4001: u8 n, n x {i32 id, i32 progress, u8 state, u8 isMain(1), i32 0 rewards}
        //   The main line is a chain: only its current task (the first of the table not yet rewarded) is listed, so the
        //   accept / claim buttons StateTask sets from the list's rows are that task's.
        [Handles(4000)]
        static void TaskList(Session s, Reader r)
        {
            if (!LoggedIn(s, 4000)) return;
            var open = new List<KeyValuePair<int, byte>>();
            foreach (string[] row in State.TaskTable)
            {
                int id = int.Parse(row[0]);
                byte st = State.TaskState(s.Account, id);
                if (st < 3) { open.Add(new KeyValuePair<int, byte>(id, st)); break; }
            }
            var w = new Writer(4001).U8(open.Count);
            foreach (var t in open) w.I32(t.Key).I32(t.Value >= 2 ? 1 : 0).U8(t.Value).U8(1).I32(0);
            s.Send(w);
        }

        // 4002 TASK_ACCEPT_REQ: i32 id. 4003: i32 id, u8 result (0 accepted; 1 not acceptable; 2 level too low)
        [Handles(4002)]
        static void TaskAccept(Session s, Reader r)
        {
            if (!LoggedIn(s, 4002)) return;
            int id = r.I32();
            s.Send(new Writer(4003).I32(id).U8(State.TaskAccept(s.Account, id)));
        }

        // 4004 TASK_GET_REWARD_REQ: i32 id. 4005: i32 id, u8 result (0 rewarded; 1 not done)
        [Handles(4004)]
        static void TaskReward(Session s, Reader r)
        {
            if (!LoggedIn(s, 4004)) return;
            int id = r.I32();
            s.Send(new Writer(4005).I32(id).U8(State.TaskReward(s.Account, id)));
        }

        // 4006 TASK_GET_UNDONE_LIST_REQ: -. 4007: i32 n (tasks to accept or to claim), n > 0 -> i32 the first one's id
        [Handles(4006)]
        static void TaskUndone(Session s, Reader r)
        {
            if (!LoggedIn(s, 4006)) return;
            var ids = State.TaskTable.Select(row => int.Parse(row[0]))
                .Where(id => { byte st = State.TaskState(s.Account, id); return st == 0 || st == 2; }).ToList();
            var w = new Writer(4007).I32(ids.Count);
            if (ids.Count > 0) w.I32(ids[0]);
            s.Send(w);
        }

        // ---- achievements (AchieveManager) ----

        // 4300 ACHIEVEMENT_GET_INFO_REQ: -. 4301: i32 n, n x {i32 id, i32 progress, u8 state (0 going, 1 can claim, 2 claimed)}
        [Handles(4300)]
        static void AchievementList(Session s, Reader r)
        {
            if (!LoggedIn(s, 4300)) return;
            var w = new Writer(4301).I32(State.Achievements.Length);
            foreach (State.Achievement x in State.Achievements)
                w.I32(x.Id).I32(Math.Min(x.Progress(s.Account), x.Goal)).U8(State.AchievementState(s.Account, x));
            s.Send(w);
        }

        // 4302 ACHIEVEMENT_GET_REWARD_REQ: i32 id. 4303: i32 result (0; 1 not reached; 2 already; 3 unknown), i32 id.
        //   A reward that raised the star fashion is followed by SH_GET_STARFAHSION_ACK (1513): i32 star, i32 rank.
        [Handles(4302)]
        static void AchievementClaim(Session s, Reader r)
        {
            if (!LoggedIn(s, 4302)) return;
            int id = r.I32(), star = s.Account.StarFashion;
            s.Send(new Writer(4303).I32(State.AchievementClaim(s.Account, id)).I32(id));
            if (s.Account.StarFashion > star) StarFashion(s, r);
        }

        // 1512 SH_GET_STARFAHSION_REQ (the hub on entry): -. 1513: i32 star fashion, i32 its place among the accounts.
        [Handles(1512)]
        static void StarFashion(Session s, Reader r)
        {
            if (!LoggedIn(s, 1512)) return;
            s.Send(new Writer(1513).I32(s.Account.StarFashion).I32(State.Ranked(a => a.StarFashion).IndexOf(s.Account) + 1));
        }

        // ---- rankings (RankManager): i32 page. Reply: i32 page, i32 maxPage, i32 n,
        //   n x {i32 rank (1-based), str nick, u8 level, u8 vip, i32 value[, str couple nick for 2011]}, 10 rows a page ----

        static void RankPage(Session s, Reader r, int reply, Func<Account, int> value, bool couple)
        {
            if (!LoggedIn(s, reply - 1)) return;
            int page = r.More ? r.I32() : 0;
            List<Account> all = State.Ranked(value);
            if (couple) all = all.Where(a => a.CoupleNick.Length > 0).ToList();
            int max = State.MaxPage(all.Count, State.RankPage);
            if (page < 0 || page > max) page = max;
            var rows = all.Skip(page * State.RankPage).Take(State.RankPage).ToList();
            var w = new Writer(reply).I32(page).I32(max).I32(rows.Count);
            for (int i = 0; i < rows.Count; i++)
            {
                Account a = rows[i];
                w.I32(page * State.RankPage + i + 1).Str(a.Name).U8(a.Level).U8(a.Vip).I32(value(a));
                if (couple) w.Str(a.CoupleNick);
            }
            s.Send(w);
        }

        [Handles(2000)] static void RankLevel(Session s, Reader r) { RankPage(s, r, 2001, a => a.Level, false); }
        [Handles(2004)] static void RankCharm(Session s, Reader r) { RankPage(s, r, 2005, a => a.Charm, false); }
        [Handles(2006)] static void RankSkill(Session s, Reader r) { RankPage(s, r, 2007, a => a.TotalStars, false); }
        [Handles(2010)] static void RankCouple(Session s, Reader r) { RankPage(s, r, 2011, a => a.Charm, true); }
        [Handles(2012)] static void RankSpent(Session s, Reader r) { RankPage(s, r, 2013, a => a.Spent, false); }

        // 2026 RK_STARFASHION_REQ: i32 page. 2027: i32 page, i32 maxPage, i32 n, n x {str nick, u8 level, u8 vip, i32 score}
        [Handles(2026)]
        static void StarRank(Session s, Reader r)
        {
            if (!LoggedIn(s, 2026)) return;
            int page = r.More ? r.I32() : 0;
            List<Account> all = State.Ranked(a => a.StarFashion);
            int max = State.MaxPage(all.Count, State.StarRankPage);
            var rows = all.Skip(Math.Max(page, 0) * State.StarRankPage).Take(State.StarRankPage).ToList();
            var w = new Writer(2027).I32(page).I32(max).I32(rows.Count);
            foreach (Account a in rows) w.Str(a.Name).U8(a.Level).U8(a.Vip).I32(a.StarFashion);
            s.Send(w);
        }

        // 2024 LAST_WEEK_RK_REQ: -. 2025: i32 0, str name1, u8 len, 5 x {i32 rank, str name, u8 len}: the six best by level
        //   ("" where there are fewer accounts; StateTalent then shows the list panel instead of the main one).
        [Handles(2024)]
        static void Talent(Session s, Reader r)
        {
            if (!LoggedIn(s, 2024)) return;
            List<Account> best = State.Ranked(a => a.Level).Take(6).ToList();
            Func<int, string> name = i => i < best.Count ? best[i].Name : "";
            var w = new Writer(2025).I32(0).Str(name(0)).U8(Encoding.UTF8.GetByteCount(name(0)));
            for (int i = 1; i < 6; i++) w.I32(i + 1).Str(name(i)).U8(Encoding.UTF8.GetByteCount(name(i)));
            s.Send(w);
        }

        // 839 (StateTalent's GET_TALENT_REQ, one for each of last week's talents): str nick. 840: that player's details
        //   in XG_USERDETAIL_ACK's layout (710), which the talent screen's profile panel (PlayerInfo) reads.
        [Handles(839)]
        static void TalentDetail(Session s, Reader r)
        {
            string nick = r.Str();
            if (!LoggedIn(s, 839)) return;
            s.Send(HandlersSocial.Detail(840, s, State.FindNick(nick)));
        }

        // ---- settings ----

        // 727 XG_SAVECONFIG_REQ: u8 music volume, u8 forbid invitations. 728: i32 0, u8 volume, u8 forbid (as sent;
        //   StateLobbySel applies them)
        [Handles(727)]
        static void SaveConfig(Session s, Reader r)
        {
            byte volume = r.U8(), forbid = r.U8();
            if (!LoggedIn(s, 727)) return;
            s.Send(new Writer(728).I32(0).U8(volume).U8(forbid));
        }

        // ---- store-rating reward ----

        // 1330 GX_APPSTORE_COMMENT_REWARD_REQ (JumpToComment's "comment now"): -. 1331: i32 flag (0 claimed before;
        //   1 claimed now: CommentReward diamonds given)
        [Handles(1330)]
        static void CommentReward(Session s, Reader r)
        {
            if (!LoggedIn(s, 1330)) return;
            s.Send(new Writer(1331).I32(State.CommentClaim(s.Account) ? 1 : 0));
        }

        // ---- new-player guide ----

        // 798 XG_NEW_PLAYER_UPDATE_REQ: i32 flag index. 799: u8 index, i32 result (0 set; 1 no such flag)
        [Handles(798)]
        static void GuideFlag(Session s, Reader r)
        {
            if (!LoggedIn(s, 798)) return;
            int i = r.I32();
            bool ok = i >= 0 && i < s.Account.GuideFlags.Length;
            if (ok) s.Account.GuideFlags[i] = 1;
            s.Send(new Writer(799).U8(i).I32(ok ? 0 : 1));
        }

        // 4400 GUIDE_GET_STEP_ID_REQ: -. 4401: i32 big step, i32 small step, i32 guide id, u8 n, n x i32 accepted task
        [Handles(4400)]
        static void GuideStep(Session s, Reader r)
        {
            if (!LoggedIn(s, 4400)) return;
            Account a = s.Account;
            List<int> accepted = a.Tasks.Where(t => t.Value == 1 || t.Value == 2).Select(t => t.Key).ToList();
            var w = new Writer(4401).I32(a.GuideBig).I32(a.GuideSmall).I32(a.GuideId).U8(accepted.Count);
            foreach (int id in accepted) w.I32(id);
            s.Send(w);
        }

        // 4402 GUIDE_GET_SET_ID_REQ: i32 big step, i32 small step, i32 guide id (as far as sent). 4403: u8 0
        [Handles(4402)]
        static void GuideSet(Session s, Reader r)
        {
            if (!LoggedIn(s, 4402)) return;
            Account a = s.Account;
            if (r.Remaining >= 4) a.GuideBig = r.I32();
            if (r.Remaining >= 4) a.GuideSmall = r.I32();
            if (r.Remaining >= 4) a.GuideId = r.I32();
            s.Send(new Writer(4403).U8(0));
        }
    }
}
