// Game-server stand-in: the rift ("TuiTu", 12000): map refresh with the opponents' details, start of a mission
// (or opening a chest), loading done, the round's end, reset. Replies are laid out as RiftManager's OnTuiTu*Ack
// parsers (src/RiftManager.cs, called by StateRift and RiftNetwork) pop them. The map: every fourth node is a chest,
// the three before it are missions against computer dancers.
namespace GameServer
{
    static class HandlersRift
    {
        const int RebornCost = 30, ChestGold = 50, WinExp = 40;
        static readonly string[] Npcs = { "Mia", "Leo", "Zoe" };

        static int Mission(Account a) { return a.RiftChapter % 4; }
        static bool AtChest(Account a) { return Mission(a) == 3; }
        static int PassingScore(Account a, int mission) { return 800 * (a.RiftChapter / 4 + 1) + 100 * mission; }

        // 12008 TUITU_REFRESH_REQ: -
        // 12009: i32 0, i32 chapter, i32 missionIndex, i32 missionCount (3), i32 resetsLeft, u8 state (1 may fight,
        //   0 lost: a PK costs a resurrection), i32 resurrectsLeft, i32 rebornCost; then 3 x 12011 TUITU_NPC_DETAIL_ACK:
        //   i32 0, i32 index, str nick, str head, u8 sex, i32 starFashion, i32 passingScore.
        [Handles(12008)]
        static void Refresh(Session s, Reader r)
        {
            Account a = s.Account;
            if (a == null) return;
            s.Send(new Writer(12009).I32(0).I32(a.RiftChapter).I32(Mission(a)).I32(Npcs.Length).I32(a.RiftResets)
                .U8(a.RiftState).I32(a.RiftResurrects).I32(RebornCost));
            for (int i = 0; i < Npcs.Length; i++)
                s.Send(new Writer(12011).I32(0).I32(i).Str(Npcs[i]).Str("head" + i).U8(i % 2).I32(a.RiftChapter / 4 + i)
                    .I32(PassingScore(a, i)));
        }

        // 12000 TUITU_START_REQ: -
        // On a chest node: 12005 (the chest, TUITU_END_ACK layout): i32 0, i32 gold, i32 exp 0, i32 0 rewards; the
        // chapter moves on. Otherwise 12001: i32 ret (0 go, 1 no resurrection left, 2 too little gold for it);
        // 0 -> i32 score carried into the round (0), i32 bonus (50 per chapter section).
        [Handles(12000)]
        static void Start(Session s, Reader r)
        {
            Account a = s.Account;
            if (a == null) return;
            if (AtChest(a))
            {
                int gold = ChestGold * (a.RiftChapter / 4 + 1);
                a.Gold += gold;
                a.RiftChapter++;
                s.Send(new Writer(12005).I32(0).I32(gold).I32(0).I32(0));
                return;
            }
            int ret = 0;
            if (a.RiftState == 0)
            {
                ret = a.RiftResurrects == 0 ? 1 : a.Gold < RebornCost ? 2 : 0;
                if (ret == 0) { a.RiftResurrects--; a.Gold -= RebornCost; a.RiftState = 1; }
            }
            var w = new Writer(12001).I32(ret);
            if (ret == 0) w.I32(0).I32(50 * (a.RiftChapter / 4));
            s.Send(w);
        }

        // 12002 TUITU_FINISHLOADING_REQ: -
        // 12003: i32 0, u8 opponent's vip, i32 n, n x i32 avatar parts, i32 m, m x i32 part effects (default body: 0, 0)
        [Handles(12002)]
        static void FinishLoading(Session s, Reader r)
        {
            if (s.Account == null) return;
            s.Send(new Writer(12003).I32(0).U8(0).I32(0).I32(0));
        }

        // 12004 TUITU_END_REQ: i32 score danced
        // 12005: i32 ret (0 won, 1 below the opponent's passing score); 0 -> i32 gold, i32 exp, i32 0 rewards.
        // A win moves to the next node; a loss leaves the mission to be fought again with a resurrection.
        [Handles(12004)]
        static void End(Session s, Reader r)
        {
            int score = r.I32();
            Account a = s.Account;
            if (a == null) return;
            Program.Log(s.Name + " rift mission " + Mission(a) + ": " + score + " of " + PassingScore(a, Mission(a)));
            if (score < PassingScore(a, Mission(a)))
            {
                a.RiftState = 0;
                s.Send(new Writer(12005).I32(1));
                return;
            }
            int gold = score / 100;
            a.Gold += gold; a.Exp += WinExp;
            a.RiftChapter++;
            a.RiftState = 1;
            s.Send(new Writer(12005).I32(0).I32(gold).I32(WinExp).I32(0));
        }

        // 12006 TUITU_RESET_REQ: u8 type (1 the player's reset, 0 after a data error: free)
        // 12007: i32 ret (0 ok, 1 no reset left); the map starts again at node 0 with full resurrections.
        [Handles(12006)]
        static void Reset(Session s, Reader r)
        {
            int type = r.U8();
            Account a = s.Account;
            if (a == null) return;
            if (type == 1 && a.RiftResets == 0) { s.Send(new Writer(12007).I32(1)); return; }
            if (type == 1) a.RiftResets--;
            a.RiftChapter = 0; a.RiftState = 1; a.RiftResurrects = 3;
            s.Send(new Writer(12007).I32(0));
        }
    }
}
