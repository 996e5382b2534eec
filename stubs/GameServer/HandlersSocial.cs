// Game-server stand-in: social requests: room chat and horns, player lists, friends, flowers, mail,
// marriage answers, mentor info, profiles and the avatar picture. Reply layouts are the ones the client's handlers pop
// (RoomChatDlg/StateRoom, CycleText, PlayerList, PlayerInformationManagerNew, MailDlg, PartnerDlg, PicCutController,
// SocialInfoManager). Result codes other than 0 are the stand-in's own choice among the codes each handler knows.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    static class HandlersSocial
    {
        static State State { get { return Program.State; } }

        static bool LoggedIn(Session s, int id)
        {
            if (s.Account != null) return true;
            Program.Log(s.Name + " " + id + " before login, not answered");
            return false;
        }

        static string Nick(Session s) { return s.Account.Name; }

        // ---- chat and horns ----

        // 1007 RM_CHATT_REQ: str text. 1008 to everyone in the sender's room (in the hub: on the planet), the sender too:
        //   str nick, u8 relax, str text. In a room the nick is the one its seats know the sender by (the bubble).
        [Handles(1007)]
        static void RoomChat(Session s, Reader r)
        {
            string text = r.Str();
            if (!LoggedIn(s, 1007) || text.Trim().Length == 0) return;
            foreach (Session o in State.RoomMates(s)) o.Send(new Writer(1008).Str(RoomNick(s)).U8(0).Str(text));
        }

        static string RoomNick(Session s) { return s.Room != null ? s.Account.DancerName : Nick(s); }

        // 1016 RM_TALK_PATH_REQ: -. 1017: str folder the room's voice messages are uploaded to.
        [Handles(1016)]
        static void TalkPath(Session s, Reader r)
        {
            if (!LoggedIn(s, 1016)) return;
            s.Send(new Writer(1017).Str("RoomVoice/" + s.Planet));
        }

        // 1018 RM_TALK_UPLOAD_REQ: str file (uploaded into the folder 1017 gave). 1019 RM_TALK_UPLOAD_ACK to the other
        //   players of the room (in the hub: the planet): str nick (as 1008 names him), str path of the file under
        //   SaveDir (what VoiceChatManager.DownloadFile takes). Only a voice message, a file stored in that folder, is
        //   relayed: the avatar upload sends the same request for its picture.
        [Handles(1018)]
        static void TalkUpload(Session s, Reader r)
        {
            string file = r.Str();
            if (!LoggedIn(s, 1018) || file.Length == 0) return;
            string path = "RoomVoice/" + s.Planet + "/" + file;
            if (!System.IO.File.Exists(System.IO.Path.Combine(Program.Settings.SaveDir, path))) return;
            foreach (Session o in State.RoomMates(s).Where(o => o != s))
                o.Send(new Writer(1019).Str(RoomNick(s)).Str(path));
        }

        // 735 XG_XIAOLABA_REQ: str text. 736 to the planet: i32 0, str nick, str text; an empty text: i32 1 to the sender.
        [Handles(735)]
        static void SmallHorn(Session s, Reader r)
        {
            string text = r.Str();
            if (!LoggedIn(s, 735)) return;
            if (text.Trim().Length == 0) { s.Send(new Writer(736).I32(1)); return; }
            foreach (Session o in State.ChatMates(s)) o.Send(new Writer(736).I32(0).Str(Nick(s)).Str(text));
        }

        // 737 XG_DALABA_REQ: str text (already filtered by the client). 738 to every online player:
        //   i32 0, str nick, u8 type, u8 vip, u8 sex, str text; then 825 XG_DALABA_OK_ACK i32 0 to the sender.
        //   An empty text: 738 i32 1 and 825 i32 1 to the sender only.
        [Handles(737)]
        static void BigHorn(Session s, Reader r)
        {
            string text = r.Str();
            if (!LoggedIn(s, 737)) return;
            Account a = s.Account;
            if (text.Trim().Length == 0)
            {
                s.Send(new Writer(738).I32(1));
                s.Send(new Writer(825).I32(1));
                return;
            }
            foreach (Session o in State.Online.Where(o => o.Account != null && !o.Closed).ToList())
                o.Send(new Writer(738).I32(0).Str(a.Name).U8(0).U8(a.Vip).U8(a.Sex).Str(text));
            s.Send(new Writer(825).I32(0));
        }

        // ---- player lists ----

        static IEnumerable<Account> OthersOnline(Session s)
        {
            return State.ChatMates(s).Select(o => o.Account).Where(a => a != s.Account).Distinct();
        }

        // 712 XG_USERLIST_REQ: -. 713: i32 n, u8 more (0 = last page), n x {str nick, u16 level, u8 sex, u8 vip,
        //   u8 vipNew, i32 userIndex, str headTime}: the other players of the planet.
        [Handles(712)]
        static void UserList(Session s, Reader r)
        {
            if (!LoggedIn(s, 712)) return;
            List<Account> list = OthersOnline(s).ToList();
            var w = new Writer(713).I32(list.Count).U8(0);
            foreach (Account a in list) w.Str(a.Name).U16(a.Level).U8(a.Sex).U8(a.Vip).U8(a.Vip).I32(a.UserIndex).Str(a.HeadTime);
            s.Send(w);
        }

        // 721 XG_FRIENDLIST_REQ: -. 722: i32 0, i32 n, n x {i32 userIndex, str nick, u8 sex, u16 level, u8 online,
        //   u8 vip, u8 vipNew}.
        [Handles(721)]
        static void FriendList(Session s, Reader r)
        {
            if (!LoggedIn(s, 721)) return;
            List<Account> list = s.Account.Friends.Select(State.FindNick).Where(a => a != null).ToList();
            var w = new Writer(722).I32(0).I32(list.Count);
            foreach (Account a in list)
                w.I32(a.UserIndex).Str(a.Name).U8(a.Sex).U16(a.Level).U8(State.SessionOf(a) != null ? 1 : 0).U8(a.Vip).U8(a.Vip);
            s.Send(w);
        }

        // 788 XG_SEARCH_AROUND_REQ: -. 789 (PlayerInformationManagerNew's layout): i32 n, n x {str nick, u8 sex,
        //   u16 level, i32 distance, i32 charm, u8 vip, u8 vipNew, i32 userIndex, str headTime}. Asked from a room, the
        //   room's search panel reads it (StateRoom's layout): u8 n, n x {str nick, u8 sex, u16 level, i32 charm
        //   received, i32 charm given, u8 war level, i32 vip}; from the garden, the garden's search panel (StateGarden's
        //   layout): the room's, each row followed by str headTime and i32 userIndex.
        [Handles(788)]
        static void Around(Session s, Reader r)
        {
            if (!LoggedIn(s, 788)) return;
            List<Account> list = OthersOnline(s).ToList();
            if (s.Room != null || s.InGarden)
            {
                var room = new Writer(789).U8(Math.Min(list.Count, 255));
                foreach (Account a in list.Take(255))
                {
                    room.Str(a.Name).U8(a.Sex).U16(a.Level).I32(a.Charm).I32(0).U8(0).I32(a.Vip);
                    if (s.Room == null) room.Str(a.HeadTime).I32(a.UserIndex);
                }
                s.Send(room);
                return;
            }
            var w = new Writer(789).I32(list.Count);
            foreach (Account a in list)
                w.Str(a.Name).U8(a.Sex).U16(a.Level).I32(0).I32(a.Charm).U8(a.Vip).U8(a.Vip).I32(a.UserIndex).Str(a.HeadTime);
            s.Send(w);
        }

        // 5044 RECOMMEND_FRIEND_LIST_REQ: -. 5045: i32 n, n x {i32 userIndex, str headTime, str nick, u8 sex,
        //   f32 lat, f32 lon, i32 vip, i32 vipNew}: online players who are not yet friends.
        [Handles(5044)]
        static void Recommend(Session s, Reader r)
        {
            if (!LoggedIn(s, 5044)) return;
            List<Account> list = State.Online.Select(o => o.Account)
                .Where(a => a != null && a != s.Account && !s.Account.Friends.Contains(a.Name)).Distinct().ToList();
            var w = new Writer(5045).I32(list.Count);
            foreach (Account a in list) w.I32(a.UserIndex).Str(a.HeadTime).Str(a.Name).U8(a.Sex).F32(0).F32(0).I32(a.Vip).I32(a.Vip);
            s.Send(w);
        }

        // 5022 XG_FRIEND_APPLY_LIST_REQ: -. 5023: i32 0, i32 n, n x {i32 userIndex, str nick, u8 sex, i32 level,
        //   u8 vip, u8 vipNew, str headTime}: who added me while I have not added them.
        [Handles(5022)]
        static void ApplyList(Session s, Reader r)
        {
            if (!LoggedIn(s, 5022)) return;
            List<Account> list = s.Account.FriendApplies.Select(State.FindNick).Where(a => a != null).ToList();
            var w = new Writer(5023).I32(0).I32(list.Count);
            foreach (Account a in list) w.I32(a.UserIndex).Str(a.Name).U8(a.Sex).I32(a.Level).U8(a.Vip).U8(a.Vip).Str(a.HeadTime);
            s.Send(w);
        }

        // 5034 OTHER_GET_HEAD_REQ: i32 userIndex. 5035: i32 0, i32 userIndex, str nick, str headTime; unknown: i32 1.
        [Handles(5034)]
        static void GetHead(Session s, Reader r)
        {
            int index = r.I32();
            if (!LoggedIn(s, 5034)) return;
            Account a = State.Accounts.FirstOrDefault(x => x.UserIndex == index);
            if (a == null) { s.Send(new Writer(5035).I32(1)); return; }
            s.Send(new Writer(5035).I32(0).I32(a.UserIndex).Str(a.Name).Str(a.HeadTime));
        }

        // ---- friends ----

        // 723 XG_FRIENDADD_REQ: str nick. 724: str nick, i32 ret: 0 added, 1 no such player, 2 already a friend,
        //   3 oneself. The other player gets an "add friend" mail (flag 4) and an entry in the apply list.
        [Handles(723)]
        static void FriendAdd(Session s, Reader r)
        {
            string nick = r.Str();
            if (!LoggedIn(s, 723)) return;
            Account me = s.Account, other = State.FindNick(nick);   // a room names players by their seat (user id)
            int ret = other == null ? 1 : me.Friends.Contains(other.Name) ? 2 : other == me ? 3 : 0;
            if (ret == 0)
            {
                me.Friends.Add(other.Name);
                me.FriendApplies.Remove(other.Name);
                if (!other.Friends.Contains(me.Name) && !other.FriendApplies.Contains(me.Name))
                {
                    other.FriendApplies.Add(me.Name);
                    Mail m = State.Post(other, me.Name, "Friend request", me.Name + " added you as a friend.");
                    m.Flag = 4;
                    m.FriendNick = me.Name;
                }
            }
            s.Send(new Writer(724).Str(nick).I32(ret));
        }

        // 725 XG_FRIENDDEL_REQ: str nick. 726: str nick, i32 ret: 0 removed, 1 not a friend.
        [Handles(725)]
        static void FriendDel(Session s, Reader r)
        {
            string nick = r.Str();
            if (!LoggedIn(s, 725)) return;
            Account other = State.FindNick(nick);
            s.Send(new Writer(726).Str(nick).I32(other != null && s.Account.Friends.Remove(other.Name) ? 0 : 1));
        }

        // ---- flowers ----

        // 784 XG_SEND_FLOWER_REQ: str nick, i32 itemCode, i32 count. 785 to the sender: str nick, i32 itemCode,
        //   i32 count, i32 ret: 0 sent (taken from the sender's backpack), 1 no such player, 2 no count or not that many
        //   in the backpack. Sent to another player they arrive as a gift mail with the flowers attached; sent to
        //   oneself (dressing up: the garden's outfit flowers) they only add charm. Each flower adds the
        //   charm the send panel shows for it (PlayerList's CHARM_VALUE by item code % 10: a rose 10).
        static readonly int[] FlowerCharm = { 0, 10, 20, 60, 120, 300, 60, 120, 300 };
        [Handles(784)]
        static void SendFlower(Session s, Reader r)
        {
            string nick = r.Str();
            int item = r.I32(), count = r.I32();
            if (!LoggedIn(s, 784)) return;
            State.Economy(s.Account);
            Account to = State.FindNick(nick);
            int ret = to == null ? 1 : count <= 0 || !s.Account.Take(item, count) ? 2 : 0;
            if (ret == 0)
            {
                State.Gain(to, 0, count * (item % 10 < FlowerCharm.Length ? FlowerCharm[item % 10] : 0));
                Session toSession = State.SessionOf(to);
                if (toSession != null) State.Notify(toSession);
                if (to != s.Account)
                {
                    Mail m = State.Post(to, s.Account.Name, "Flowers", s.Account.Name + " sent you " + count + " flowers.");
                    m.ItemCode = item;
                    m.Count = (short)count;
                }
            }
            s.Send(new Writer(785).Str(nick).I32(item).I32(count).I32(ret));
        }

        // ---- mail (MailDlg's layouts) ----

        // 1800 ML_MAILLIST_REQ: -. 1801: i32 n, u8 more (0 = last), n x {i32 index, str sender, str title, str date,
        //   i32 itemCode (int.MaxValue = none or taken), u8 read}.
        [Handles(1800)]
        static void MailList(Session s, Reader r)
        {
            if (!LoggedIn(s, 1800)) return;
            List<Mail> mails = s.Account.Mails;
            var w = new Writer(1801).I32(mails.Count).U8(0);
            foreach (Mail m in mails)
                w.I32(m.Index).Str(m.From).Str(m.Title).Str(m.Date).I32(m.Taken ? int.MaxValue : m.ItemCode).U8(m.Read ? 1 : 0);
            s.Send(w);
        }

        static Mail FindMail(Session s, int index)
        {
            return s.Account.Mails.FirstOrDefault(m => m.Index == index);
        }

        // 1802 ML_MAILREAD_REQ: i32 index. 1803: i32 index, i32 res (0, or 1 no such mail), then in the layout of the
        // mailbox that asked. Both mailboxes send the same request, so the session's place tells them apart: the hub
        // reads mail in MailDlg, a room (whose scene has no MailDlg) in PlayerList's NewMailDlg.
        //   MailDlg: str body, i32 itemCode, i16 count, str friendNick, u8 flag, (itemCode != int.MaxValue) str avatar,
        //     u16 itemSid.
        //   NewMailDlg: str body, i32 itemCode, i32 times, i32 vip days (-1: none), u8 source (its mail kinds: 4 add
        //     friend, 5 proposal, 6 can marry, 7 refused, 9 flowers), (itemCode != int.MaxValue) str prompt, u16 count.
        [Handles(1802)]
        static void MailRead(Session s, Reader r)
        {
            int index = r.I32();
            if (!LoggedIn(s, 1802)) return;
            Mail m = FindMail(s, index);
            var w = new Writer(1803).I32(index).I32(m == null ? 1 : 0);
            if (m != null)
            {
                m.Read = true;
                int item = m.Taken ? int.MaxValue : m.ItemCode;
                if (s.Room == null)
                {
                    w.Str(m.Body).I32(item).I16(m.Count).Str(m.FriendNick).U8(m.Flag);
                    if (item != int.MaxValue) w.Str("").U16(0);
                }
                else
                {
                    w.Str(m.Body).I32(item).I32(m.Count).I32(-1).U8(m.ItemCode != int.MaxValue && m.Flag == 0 ? 9 : m.Flag);
                    if (item != int.MaxValue) w.Str("").U16((ushort)Math.Max((short)1, m.Count));
                }
            }
            s.Send(w);
        }

        // 1804 ML_MAILPOST_REQ: str to, str title, str body. 1805: i32 res: 0 sent, 1 no such player, 2 to oneself,
        //   3 empty title.
        [Handles(1804)]
        static void MailPost(Session s, Reader r)
        {
            string to = r.Str(), title = r.Str(), body = r.Str();
            if (!LoggedIn(s, 1804)) return;
            Account a = State.FindNick(to);
            int res = a == null ? 1 : a == s.Account ? 2 : title.Trim().Length == 0 ? 3 : 0;
            if (res == 0) State.Post(a, s.Account.Name, title, body);
            s.Send(new Writer(1805).I32(res));
        }

        // 1806 ML_MAILDELETE_REQ: i32 index. 1807: i32 index, i32 res: 0 deleted, 1 no such mail, 2 attachment not taken.
        [Handles(1806)]
        static void MailDelete(Session s, Reader r)
        {
            int index = r.I32();
            if (!LoggedIn(s, 1806)) return;
            Mail m = FindMail(s, index);
            int res = m == null ? 1 : m.ItemCode != int.MaxValue && !m.Taken ? 2 : 0;
            if (res == 0) s.Account.Mails.Remove(m);
            s.Send(new Writer(1807).I32(index).I32(res));
        }

        // 1808 ML_MAILDELETEALL_REQ: -. 1809: i32 number deleted; mails with an attachment not yet taken stay.
        [Handles(1808)]
        static void MailDeleteAll(Session s, Reader r)
        {
            if (!LoggedIn(s, 1808)) return;
            int n = s.Account.Mails.RemoveAll(m => m.ItemCode == int.MaxValue || m.Taken);
            s.Send(new Writer(1809).I32(n));
        }

        // 1810 ML_MAILGETATTACH_REQ: i32 index. 1811: i32 index, i32 res: 0 taken, 1 no such mail, 2 no attachment,
        //   5 already taken (NewMailDlg's codes). A taken attachment is added to the account's items.
        [Handles(1810)]
        static void MailAttachment(Session s, Reader r)
        {
            int index = r.I32();
            if (!LoggedIn(s, 1810)) return;
            Mail m = FindMail(s, index);
            int res = m == null ? 1 : m.ItemCode == int.MaxValue ? 2 : m.Taken ? 5 : 0;
            if (res == 0)
            {
                m.Taken = true;
                int have;
                s.Account.MailItems.TryGetValue(m.ItemCode, out have);
                s.Account.MailItems[m.ItemCode] = have + Math.Max(1, (int)m.Count);
            }
            s.Send(new Writer(1811).I32(index).I32(res));
        }

        // 1812 ML_MAILSTATE_REQ: -. 1813: i32 0, i32 unread mails, i32 achievements, u8 new tasks (main tasks to accept
        //   or to claim), i32 mail gold, u8 check-in, u8 mod, i32 daily tasks completed but not received (the other
        //   counters are 0 here).
        [Handles(1812)]
        static void MailState(Session s, Reader r)
        {
            if (!LoggedIn(s, 1812)) return;
            Account a = s.Account;
            int newTasks = State.TaskTable.Select(row => int.Parse(row[0])).Count(id => { byte st = State.TaskState(a, id); return st == 0 || st == 2; });
            int daily = State.DailyTasks.Count(t => State.DailyState(a, t) == 2);
            s.Send(new Writer(1813).I32(0).I32(a.Mails.Count(m => !m.Read)).I32(0).U8((byte)Math.Min(newTasks, 255)).I32(0).U8(0).U8(0).I32(daily));
        }

        // ---- marriage ----

        // 3000 MG_MRGAPP_REQ: str nick (StateRoom's proposal). 3001: i32 res: 0 proposed, 1 no such player, 2 oneself,
        //   3 one of the two is married; str nick. The other gets a proposal mail (flag 5) naming the proposer where
        //   each mailbox reads the couple: MailDlg before the title's '-', NewMailDlg between the body's quotes.
        [Handles(3000)]
        static void Propose(Session s, Reader r)
        {
            string nick = r.Str();
            if (!LoggedIn(s, 3000)) return;
            Account me = s.Account, other = State.FindNick(nick);
            int res = other == null ? 1 : other == me ? 2 : me.CoupleState != 0 || other.CoupleState != 0 ? 3 : 0;
            if (res == 0)
            {
                if (!other.ProposalsFrom.Contains(me.Name)) other.ProposalsFrom.Add(me.Name);
                Mail m = State.Post(other, me.Name, me.Name + "-Proposal", "\"" + me.Name + "\" asks you to marry.");
                m.Flag = 5;
                m.FriendNick = me.Name;
            }
            s.Send(new Writer(3001).I32(res).Str(nick));
        }

        // 3004 MG_MRGACP_REQ: str couple, u8 op (0 accept a proposal, 1 agree to a divorce), u8 agree[, i32 mail].
        // 3005: i32 res, str nick, u8 srcState, u8 dstState. res 1: no proposal from that player / not my couple.
        [Handles(3004)]
        static void MarryAnswer(Session s, Reader r)
        {
            string couple = r.Str();
            byte op = r.U8(), agree = r.U8();
            if (!LoggedIn(s, 3004)) return;
            Account me = s.Account, other = State.FindNick(couple);
            var w = new Writer(3005);
            if (other == null || (op == 0 ? !me.ProposalsFrom.Contains(couple) : me.CoupleNick != couple))
            {
                s.Send(w.I32(1).Str(couple).U8(me.CoupleState).U8(me.CoupleState));
                return;
            }
            if (op == 0) me.ProposalsFrom.Remove(couple);
            if (agree == 1)
            {
                bool marry = op == 0;
                me.CoupleNick = other.CoupleNick = marry ? couple : "";
                if (marry) other.CoupleNick = me.Name;
                me.CoupleState = other.CoupleState = (byte)(marry ? 1 : 0);
                // Each spouse gets the marriage mail (NewMailDlg's kind 10) from the other: its button divorces (3002).
                if (marry)
                    foreach (Account a in new[] { me, other })
                    {
                        Account from = a == me ? other : me;
                        Mail m = State.Post(a, from.Name, from.Name + "-Married", "You and \"" + from.Name + "\" are married.");
                        m.Flag = 10;
                        m.FriendNick = from.Name;
                    }
            }
            else if (op == 0)   // a refused proposal: the proposer gets the refusal mail (both mailboxes' kind 7)
                State.Post(other, me.Name, me.Name + "-Refused", "\"" + me.Name + "\" declined your proposal.").Flag = 7;
            // MailDlg reads (0,1) as "now married" and (1,1) as "divorce agreed"; a refusal changes no couple.
            s.Send(w.I32(0).Str(couple).U8(op).U8(agree));
        }

        // 3002 MG_MRGDIV_REQ: i32 1. 3003: i32 res (0, or 1 not married), u8 state after.
        [Handles(3002)]
        static void Divorce(Session s, Reader r)
        {
            r.I32();
            if (!LoggedIn(s, 3002)) return;
            Account me = s.Account, other = State.FindNick(me.CoupleNick);
            if (me.CoupleState == 0) { s.Send(new Writer(3003).I32(1).U8(0)); return; }
            if (other != null) { other.CoupleState = 0; other.CoupleNick = ""; }
            me.CoupleState = 0;
            me.CoupleNick = "";
            s.Send(new Writer(3003).I32(0).U8(0));
        }

        // ---- family and mentor ----

        // 5512 FAMILY_GET_MEMBER_LIST_REQ: i32 family. 5513: i32 res (1: no such family, or not one of its members);
        //   0 -> i32 family, then the leader {u8 vip, u8 apply, u8 sex, i32 userIndex, str nick, i32 exp, u8 power,
        //   i32 capital, i32 arpu, u8 online, i32 offline hours}, i32 n, n x the same record for the other members
        //   (power 0 the leader, 2 a member).
        [Handles(5512)]
        static void FamilyMembers(Session s, Reader r)
        {
            int id = r.I32();
            if (!LoggedIn(s, 5512)) return;
            Family f = State.Families.FirstOrDefault(x => x.Id == id);
            if (f == null || !f.Members.Contains(Nick(s))) { s.Send(new Writer(5513).I32(1)); return; }
            var w = new Writer(5513).I32(0).I32(f.Id);
            List<Account> members = f.Members.Select(State.FindNick).ToList();
            for (int i = 0; i < members.Count; i++)
            {
                Account a = members[i];
                if (i == 1) w.I32(members.Count - 1);
                w.U8(a.Vip).U8(0).U8(a.Sex).I32(a.UserIndex).Str(a.Name).I32(0).U8(i == 0 ? 0 : 2).I32(0).I32(0)
                 .U8(State.SessionOf(a) != null ? 1 : 0).I32(0);
            }
            if (members.Count == 1) w.I32(0);
            s.Send(w);
        }

        // 5508 FAMILY_INVITE_REQ: str nick (StateRoom.FamilyInvite, the player shown). 5509: i32 res: 0 invited, then
        //   str my family's name; 1 I am in no family, 2 the player is in a family already, 4 no such player. The
        //   invitation goes to the player as a mail naming the family.
        [Handles(5508)]
        static void FamilyInvite(Session s, Reader r)
        {
            string nick = r.Str();
            if (!LoggedIn(s, 5508)) return;
            Family mine = State.FamilyOf(s.Account);
            Account other = State.FindNick(nick);
            int res = mine == null ? 1 : other == null ? 4 : State.FamilyOf(other) != null ? 2 : 0;
            var w = new Writer(5509).I32(res);
            if (res == 0)
            {
                State.Post(other, Nick(s), "Family invitation", Nick(s) + " invites you to the family " + mine.Name + ".");
                w.Str(mine.Name);
            }
            s.Send(w);
        }

        // 733 XG_BRING_INFO_REQ: -. 734: str my master, str my apprentice, i32 times I may still take a master, i32 times
        //   I may still take an apprentice (one of each at a time), i32 x4 the points earned together (none kept here).
        [Handles(733)]
        static void BringInfo(Session s, Reader r)
        {
            if (!LoggedIn(s, 733)) return;
            string[] master = State.Mentors.FirstOrDefault(m => m[1] == Nick(s));
            string[] apprentice = State.Mentors.FirstOrDefault(m => m[0] == Nick(s));
            s.Send(new Writer(734).Str(master == null ? "" : master[0]).Str(apprentice == null ? "" : apprentice[1])
                .I32(master == null ? 1 : 0).I32(apprentice == null ? 1 : 0).I32(0).I32(0).I32(0).I32(0));
        }

        // 731 XG_CANCEL_BRING_REQ: -. 732: str master, i32 flag: 0 I left my master, 1 I have no master.
        [Handles(731)]
        static void CancelBring(Session s, Reader r)
        {
            if (!LoggedIn(s, 731)) return;
            string[] master = State.Mentors.FirstOrDefault(m => m[1] == Nick(s));
            if (master != null) State.Mentors.Remove(master);
            s.Send(new Writer(732).Str(master == null ? "" : master[0]).I32(master == null ? 1 : 0));
        }

        // ---- room invitation ----

        // 782 XG_INVITE_REQ: str nick (PlayerList.OpenUserInfoDlg while inviting). 783 XG_INVITE_ACK (StateRoom): i32
        //   type: 1 invited, 2 no such player or offline, 3 already in a room, 4 the inviter is not a room's master.
        //   The invitee gets the invitation as a mail naming the room (no client screen takes it otherwise).
        [Handles(782)]
        static void Invite(Session s, Reader r)
        {
            string nick = r.Str();
            if (!LoggedIn(s, 782)) return;
            Account a = State.FindNick(nick);
            Session other = a == null ? null : State.SessionOf(a);
            int type = s.Room == null || s.Room.SlotOf(s) != s.Room.Master ? 4 : other == null ? 2 : other.Room != null ? 3 : 1;
            if (type == 1)
                State.Post(a, Nick(s), "Room invitation", Nick(s) + " invites you to room " + s.Room.No + " (" + s.Room.Title + ").");
            s.Send(new Writer(783).I32(type));
        }

        // ---- profile and pictures ----

        // 709 XG_USERDETAIL_REQ: str nick. 710 (StateRoom's MSG_XG_USERDETAIL_ACK): i32 res (1: no such player);
        //   0 -> i32 userIndex, str sid, str nick, u8 sex, u8 vip, u8 city, i32 gm, str x5, u8, u16 level, i32 exp,
        //   i32 gold, i32 score, i32 diamonds, i32 ranking, i32 fun, i32 cup, i32, u8, str coupleNick, u16 x6, i32 x2,
        //   u8, i32 x6, i32 n (0), u8 isFriend, u8, u8, u16, u16, i32 charm.
        [Handles(709)]
        static void UserDetail(Session s, Reader r)
        {
            string nick = r.Str();
            if (!LoggedIn(s, 709)) return;
            s.Send(Detail(710, s, State.FindNick(nick)));
        }

        // The details in 710's layout (also the talent screen's 840).
        internal static Writer Detail(int reply, Session s, Account a)
        {
            var w = new Writer(reply).I32(a == null ? 1 : 0);
            if (a != null)
            {
                w.I32(a.UserIndex).Str(a.UserId).Str(a.Name).U8(a.Sex).U8(a.Vip).U8(0).I32(0);
                for (int i = 0; i < 5; i++) w.Str("");
                w.U8(0).U16(a.Level).I32(0).I32(a.Gold).I32(0).I32(a.Diamond).I32(0).I32(0).I32(0).I32(0);
                w.U8(a.CoupleState).Str(a.CoupleNick);
                for (int i = 0; i < 6; i++) w.U16(0);
                w.I32(0).I32(0).U8(0);
                for (int i = 0; i < 6; i++) w.I32(0);
                w.I32(0);
                w.U8(s.Account.Friends.Contains(a.Name) ? 1 : 0).U8(0).U8(0).U16(0).U16(0).I32(a.Charm);
            }
            return w;
        }

        // 5032 OTHER_SET_HEAD_REQ: str file (the uploaded avatar's name). 5033: i32 0, str old file, str head time
        //   (the new name, which the client keeps as its cached icon's name).
        [Handles(5032)]
        static void SetHead(Session s, Reader r)
        {
            string file = r.Str();
            if (!LoggedIn(s, 5032)) return;
            string old = s.Account.HeadFile;
            s.Account.HeadFile = s.Account.HeadTime = file;
            s.Send(new Writer(5033).I32(0).Str(old == file ? "" : old).Str(file));
        }

        // 5048 VOICE_SIGN_REQ: i32 seconds (the voice signature just uploaded). 5049: i32 0, i32 seconds kept; a length
        //   outside 1..10 (what SocialInfoManager.RecordEnd gives): i32 1.
        [Handles(5048)]
        static void VoiceSign(Session s, Reader r)
        {
            int seconds = r.I32();
            if (!LoggedIn(s, 5048)) return;
            if (seconds < 1 || seconds > 10) { s.Send(new Writer(5049).I32(1)); return; }
            s.Account.VoiceSignSeconds = seconds;
            s.Send(new Writer(5049).I32(0).I32(seconds));
        }

        // 5062 UPLOAD_PHOTO_FINISH_REQ: str file, u8 ok. 5063 (SocialInfoManager.MSG_OTHER_UPLOAD_PHOTO_ACK):
        //   i32 0, str file, str time; an upload that failed (ok 0): i32 1.
        [Handles(5062)]
        static void PhotoUploaded(Session s, Reader r)
        {
            string file = r.Str();
            byte ok = r.U8();
            if (!LoggedIn(s, 5062)) return;
            if (ok == 0) { s.Send(new Writer(5063).I32(1)); return; }
            if (!s.Account.Photos.Contains(file)) s.Account.Photos.Add(file);
            s.Send(new Writer(5063).I32(0).Str(file).Str(DateTime.Now.ToString("yyyyMMddHHmmss")));
        }

        // 5058 USER_SOCIAL_INFO_REQ: str nick. 5059 (PlayerInfo): i32 res (1: no such player); 0 -> i32 userIndex,
        //   str province, str city, str district, str voice signature file ("" none), i32 its seconds, i32 n, n x str
        //   album picture (under SaveDir/SocialDir/<userIndex>/Album).
        [Handles(5058)]
        static void SocialInfo(Session s, Reader r)
        {
            string nick = r.Str();
            if (!LoggedIn(s, 5058)) return;
            Account a = State.FindNick(nick);
            if (a == null) { s.Send(new Writer(5059).I32(1)); return; }
            var w = new Writer(5059).I32(0).I32(a.UserIndex).Str("").Str("").Str("")
                .Str(a.VoiceSignSeconds > 0 ? "voice.txt" : "").I32(a.VoiceSignSeconds).I32(a.Photos.Count);
            foreach (string p in a.Photos) w.Str(p);
            s.Send(w);
        }

        // 5054 PUSH_INFO_DETAIL_REQ (SocialInfoManager.initXinGe): i64 app id, str secret, str device token, u8 op
        //   (XGOPType). 5055: i32 0; the token is kept for the account.
        [Handles(5054)]
        static void PushInfo(Session s, Reader r)
        {
            r.I64();
            r.Str();
            string token = r.Str();
            r.U8();
            if (!LoggedIn(s, 5054)) return;
            s.Account.PushToken = token;
            Program.Log(s.Name + " push token " + token);
            s.Send(new Writer(5055).I32(0));
        }
    }
}
