// Game-server stand-in: rooms (RM 1000 and the lobby's room requests): list, create, enter, leave, full room info,
// seats, ban. Replies are laid out as StateRoom's MSG_INTO_ACK, RM_ALLINFO_ACK,
// MSG_RM_SLOTCTRL_ACK / RM_BAN_ACK, RM_CHANGE_STATE_ACK and StateGame's
// MSG_OUTOF_ACK / MSG_RM_OUTOF_BROADCAST_ACK pop them.
// The room list and create requests (702, 704) come from the lobby screen, whose class is not in src/: their
// layouts below are this stand-in's own.
using System.Linq;

namespace GameServer
{
    static class HandlersRoom
    {
        static State State { get { return Program.State; } }

        // 702 XG_ROOMALLINFO_REQ: -
        // 703: i32 n, n x {u8 roomNo, str title, u8 roomType, u8 players, u8 playing}   (rooms of my channel)
        [Handles(702)]
        static void RoomList(Session s, Reader r)
        {
            var rooms = State.Rooms.Where(x => x.Planet == s.Planet && x.Channel == s.Channel).ToList();
            var w = new Writer(703).I32(rooms.Count);
            foreach (Room x in rooms)
                w.U8(x.No).Str(x.Title).U8(x.Type).U8(x.Members.Count()).U8(x.Playing ? 1 : 0);
            s.Send(w);
        }

        // 704 XG_ROOMCREATE_REQ: str title, str password, i32 roomType (as StateTask sends it)
        // 705 XG_ROOMCREATEOK_ACK: i32 ret (0 ok, 1 not in a channel / already in a room), u8 roomNo, str title.
        // The creator is the master in seat 0.
        [Handles(704)]
        static void Create(Session s, Reader r)
        {
            string title = r.Str();
            if (r.More) r.Str();
            byte type = r.More ? (byte)r.I32() : (byte)0;
            if (s.Account == null || s.Channel == 0 || s.Room != null) { s.Send(new Writer(705).I32(1)); return; }
            Room room = State.NewRoom(s, title.Length > 0 ? title : s.Account.Name, type);
            State.Seat(room, s);
            room.Master = 0;
            s.Send(new Writer(705).I32(0).U8(room.No).Str(room.Title));
        }

        // 1000 RM_INTO_REQ: u8 roomNo
        // 1001: i32 ret (0 ok, 1 no such room, 2 full, 3 playing, 4 refused: not logged in, or banned from this room by
        //   its master); 0 -> the room and its 9 seats (MSG_INTO_ACK). The others get RM_ALLINFO_ACK (1011) with the new
        //   member.
        [Handles(1000)]
        static void Into(Session s, Reader r)
        {
            int no = r.U8();
            Room room = State.Rooms.FirstOrDefault(x => x.No == no && x.Planet == s.Planet && x.Channel == s.Channel);
            int ret = s.Account == null || (room != null && room.Banned.Contains(s.Account)) ? 4 : room == null ? 1 : room.Playing ? 3 : 0;
            if (ret == 0 && s.Room != room && State.Seat(room, s) < 0) ret = 2;
            if (ret != 0) { s.Send(new Writer(1001).I32(ret)); return; }
            IntoReply(s, room);
            foreach (Session o in room.Members.Where(o => o != s)) AllInfo(o);
        }

        static void IntoReply(Session s, Room room)
        {
            var w = new Writer(1001).I32(0);
            w.U8(room.No).U8(room.SlotOf(s)).Str(room.Title).I32(room.SongId).U8(room.MusicRand).U8(room.Level)
             .I32(room.MapId).U8(room.MapRand).U8(room.Master).U8(room.GameMode).U8(room.Type).U8(0);
            for (int i = 0; i < Room.Seats; i++)
            {
                // PlayerStateType: 0 empty (open), 1 used (closed), 2 sitting
                w.U8(i).U8(room.Slot[i] != null ? 2 : room.Closed[i] ? 1 : 0);
                if (room.Slot[i] != null) Member(w, room.Slot[i]);
            }
            s.Send(w);
        }

        // A sitting member as both room packets carry him: i32 diamondVip, u8 vip, u8 vipShow, u8 platformVip,
        // i32 exchangeCode, str exchangeCode, str nick, u16 level, u8 sex, u8 equipState, i32 foot, hand, coat, pants,
        // face, i32 n items (none), u8 charmLv, u8 skillLv, u8 ringLv, i32 djItem.
        static void Member(Writer w, Session m)
        {
            Account a = m.Account;
            w.I32(0).U8(a.Vip).U8(0).U8(0).I32(0).Str("").Str(a.DancerName).U16(a.Level).U8(a.Sex).U8(0)
             .I32(0).I32(0).I32(0).I32(0).I32(0).I32(0).U8(0).U8(0).U8(0).I32(0);
        }

        // 1011 RM_ALLINFO_ACK: i32 roomNo, u8 roomNo (the client's byMaxUserCount, which it shows as the room number), u8 mySlot, str title, i32 musicId, u8 randMusic, u8 musicLv,
        //   i32 sceneIdx, u8 randMap, u8 masterSlot, u8 gameMode, u8 roomType, u8 roomState, then 9 x {u8 slot,
        //   u8 taken (1: the member follows)}.
        static void AllInfo(Session s)
        {
            Room room = s.Room;
            if (room == null) return;
            var w = new Writer(1011).I32(room.No).U8(room.No).U8(room.SlotOf(s)).Str(room.Title).I32(room.SongId)
                .U8(room.MusicRand).U8(room.Level).I32(room.MapId).U8(room.MapRand).U8(room.Master).U8(room.GameMode)
                .U8(room.Type).U8(room.Playing ? 1 : 0);
            for (int i = 0; i < Room.Seats; i++)
            {
                w.U8(i).U8(room.Slot[i] != null ? 1 : 0);
                if (room.Slot[i] != null) Member(w, room.Slot[i]);
            }
            s.Send(w);
        }

        // 1010 RM_ALLINFO_REQ: -  -> 1011 as above. After a round (StateGame and DanceStatis ask for it) the room is
        // announced with RM_INTO_BEFORE_ACK (1006, no payload), on which the game scene loads StateRoom, and then
        // filled by MSG_INTO_ACK (1001), which the new room screen handles.
        [Handles(1010)]
        static void AllInfoReq(Session s, Reader r)
        {
            if (s.Room == null) return;
            if (s.Room.Rounds.Remove(s)) { s.Send(new Writer(1006)); IntoReply(s, s.Room); State.Notify(s); return; }
            AllInfo(s);
        }

        // 1003 RM_OUTOF_REQ: -
        // 1004: i32 ret (0 ok, 1 not in a room). The others are told the seat is free: in the room screen by
        //   RM_SLOTCTRL_ACK (1013: u8 slot, u8 0 left, u8 1 when the one who left was the master), during a round by
        //   RM_OUTOF_BROADCAST_ACK (1005: u8 slot, u8 0), as StateGame takes it. A new master gets the room anew (1011).
        [Handles(1003)]
        static void OutOf(Session s, Reader r)
        {
            Room room = s.Room;
            if (room == null) { s.Send(new Writer(1004).I32(1)); return; }
            State.Unseat(s);
            s.Send(new Writer(1004).I32(0));
        }

        // How the others learn that a seat was left (State.Unseat: the room was left, a kick, a lost connection).
        internal static void Left(Room room, int slot, bool wasMaster)
        {
            foreach (Session o in room.Members)
            {
                o.Send(room.Playing ? new Writer(1005).U8(slot).U8(0) : new Writer(1013).U8(slot).U8(0).U8(wasMaster ? 1 : 0));
                if (wasMaster && !room.Playing) AllInfo(o);
            }
        }

        // 1012 RM_SLOTCTRL_REQ (the master; others get nothing): u8 slot, then i32 1 (close) / i32 2 (open) as
        //   StateRoom.OnLookOnListClick sends them for a seat shown "Open" / "Close", or u8 0 (kick, which also bans: the
        //   player may not come back into this room).
        // 1013 to everyone in the room: u8 slot, u8 state (0 left, 1 closed, 2 opened), u8 0. A kicked player gets
        //   RM_BAN_ACK (1014).
        [Handles(1012)]
        static void SlotCtrl(Session s, Reader r)
        {
            Room room = s.Room;
            int slot = r.U8();
            int op = r.Remaining >= 4 ? r.I32() : r.U8();
            if (room == null || room.SlotOf(s) != room.Master || slot < 0 || slot >= Room.Seats || slot == room.Master) return;
            if (op == 0)
            {
                Session kicked = room.Slot[slot];
                if (kicked == null) return;
                State.Unseat(kicked);
                room.Banned.Add(kicked.Account);
                kicked.Send(new Writer(1014));
                return;
            }
            if (room.Slot[slot] != null || (op != 1 && op != 2)) return;
            room.Closed[slot] = op == 1;
            foreach (Session o in room.Members) o.Send(new Writer(1013).U8(slot).U8(op).U8(0));
        }

        // 1015 RM_RMINTO_OK_REQ: - (the creator's room is on screen and asks for its members' charm): 1011 as above.
        [Handles(1015)]
        static void IntoOk(Session s, Reader r) { AllInfo(s); }

        // 1022 RM_CHANGE_STATE_REQ: -  (dancer <-> onlooker)
        // 1023 to everyone: i32 ret (0 ok, 1 no free seat on the other side); 0 -> u8 oldSlot, u8 newSlot,
        //   u8 masterSlot, i32 djItem.
        [Handles(1022)]
        static void ChangeState(Session s, Reader r)
        {
            Room room = s.Room;
            if (room == null) return;
            int from = room.SlotOf(s);
            bool dancer = from < 4;
            int to = -1;
            for (int i = dancer ? 4 : 0; i < (dancer ? Room.Seats : 4) && to < 0; i++)
                if (room.Slot[i] == null && !room.Closed[i]) to = i;
            if (to < 0) { s.Send(new Writer(1023).I32(1)); return; }
            room.Slot[from] = null; room.Ready[from] = false;
            room.Slot[to] = s;
            if (room.Master == from) room.Master = to;
            foreach (Session o in room.Members) o.Send(new Writer(1023).I32(0).U8(from).U8(to).U8(room.Master).I32(0));
        }
    }
}
