// Game-server stand-in: connection upkeep (keep-alive, time sync), the payment query and the player's money and level.
using System;

namespace GameServer
{
    static class HandlersSystem
    {
        // 151 EH_ALIVE_ACK: the client's answer to the 150 push (NetControl.MSG_ALIVE_REQ). Nothing to send.
        [Handles(151)]
        static void AliveAck(Session s, Reader r) { }

        // 617 GW_CLIENT_NEED_ACTIVE_REQ: sent every 5 s by ForNetConnect; no reply is expected.
        [Handles(617)]
        static void ClientActive(Session s, Reader r) { }

        // 835 XG_SYNC_TIME_REQ: -
        // 836 XG_SYNC_TIME_ACK: i64 server time in milliseconds since 1970-01-01 UTC (NetControl hands it to TimeUtils):
        //   the server's date (--date) at this time of day.
        [Handles(835)]
        static void SyncTime(Session s, Reader r)
        {
            DateTime now = (State.Today() + DateTime.Now.TimeOfDay).ToUniversalTime();
            s.Send(new Writer(836).I64((long)(now - new DateTime(1970, 1, 1)).TotalMilliseconds));
        }

        // 809 XG_NOTICE_CONTENT_REQ: i32 0 (the settings panel's update-notes button). 810 XG_NOTCE_CONTENT_ACK: u8 server
        //   type 0, then u8 1 and str the notes (--update-notice), which StateRoom shows; with none, u8 0 and an empty str.
        [Handles(809)]
        static void UpdateNotice(Session s, Reader r)
        {
            r.I32();
            string notes = Program.Settings["update-notice"];
            s.Send(new Writer(810).U8(0).U8(notes.Length > 0 ? 1 : 0).Str(notes));
        }

        // 5064 PAY_INFO_REQ: i32 money (0 right after login; the amount while a recharge is pending)
        // 5065: i32 result; this stand-in never confirms a payment, so it is always 1 (nothing paid) and carries no
        //   more fields (memberCash, increase and transactionId follow only a 0).
        [Handles(5064)]
        static void PayInfo(Session s, Reader r)
        {
            r.I32();
            s.Send(new Writer(5065).I32(1));
        }

        // 813 XG_GET_NOW_MB_REQ: -
        // 814: i32 diamonds (MCash), i32 gold (GCash), i32 level, from the logged-in account.
        [Handles(813)]
        static void Money(Session s, Reader r)
        {
            if (s.Account == null) { Program.Log(s.Name + " 813 before login, not answered"); return; }
            s.Send(new Writer(814).I32(s.Account.Diamond).I32(s.Account.Gold).I32(s.Account.Level));
        }

        // 700 XG_CHARINFO_REQ: -  (Preload sends it on the way into a room; no screen binds the answer)
        // 701 XG_CHARINFO_ACK (this stand-in's layout): i32 userIndex, str nick, u8 sex, u16 level, i32 exp, i32 gold,
        //   i32 diamonds, u8 vip, i32 charm, from the logged-in account.
        [Handles(700)]
        static void CharInfo(Session s, Reader r)
        {
            Account a = s.Account;
            if (a == null) return;
            s.Send(new Writer(701).I32(a.UserIndex).Str(a.DancerName).U8(a.Sex).U16(a.Level).I32(a.Exp).I32(a.Gold)
                .I32(a.Diamond).U8(a.Vip).I32(a.Charm));
        }

        // 4504 ACIVITY_HAVA_REWARD_REQ: -  (the room asks on entry; no screen binds the answer)
        // 4505 ACIVITY_HAVA_REWARD_ACK (this stand-in's layout): u8 1 when a reward waits: today's check-in, the seven-day
        //   gift's sign or prize, a finished daily task or a reached achievement; else 0.
        [Handles(4504)]
        static void HaveReward(Session s, Reader r)
        {
            Account a = s.Account;
            if (a == null) return;
            State st = Program.State;
            int day = st.SevenDay(a);
            bool seven = (day <= 7 && st.SevenState(a, day) == State.Seven.CanSign)
                || (!a.SevenClaimed && Array.IndexOf(a.SevenSigned, false, 1) < 0);
            bool waits = st.CheckInStatus(a, State.Today()) == 0 || seven
                || Array.Exists(State.DailyTasks, t => st.DailyState(a, t) == 2)
                || Array.Exists(State.Achievements, x => st.AchievementState(a, x) == 1);
            s.Send(new Writer(4505).U8(waits ? 1 : 0));
        }
    }
}
