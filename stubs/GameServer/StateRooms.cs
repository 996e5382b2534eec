// Game-server stand-in: the room and dance-round part of the state (rooms of a channel, their seats, song, map,
// ready flags and the round's running scores) and each account's rift progress. Kept in memory for the run.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class Room
    {
        public const int Seats = 9;            // 4 dancers + onlookers, as MSG_INTO_ACK pops them (room type 0/2)
        public int No, Planet, Channel;
        public string Title = "";
        public byte Type;                      // ModelLocator.ROOM_TYPE: 0 star, 1 wedding, 2 ww
        public int SongId = 1, MapId;         // SongId: an id of the song table (Music.tsv)
        public byte MusicRand, Level, MapRand, GameMode = 1;
        public readonly Session[] Slot = new Session[Seats];
        public readonly bool[] Closed = new bool[Seats];
        public readonly bool[] Ready = new bool[Seats];
        public readonly HashSet<Account> Banned = new HashSet<Account>();   // kicked by the master: may not come back
        public int Master;
        public bool Playing;
        public readonly Dictionary<Session, Round> Rounds = new Dictionary<Session, Round>();
        public IEnumerable<Session> Members { get { return Slot.Where(s => s != null); } }
        public int SlotOf(Session s) { return System.Array.IndexOf(Slot, s); }
    }

    /// <summary>One dancer's tally in a running round, from the GX_PLAYING_REQ judgements.</summary>
    public class Round
    {
        public int Score, Perfect, Cool, Great, Bad, Miss, MaxCombo;
        public string Chose;                   // the club round: the dancer this one chose as partner
        public bool Ended;
    }

    public partial class Session
    {
        public Room Room;
    }

    public partial class Account
    {
        // Rift ("TuiTu") progress: node on the map (every fourth is a chest), resets and resurrections left.
        public int RiftChapter, RiftResets = 2, RiftResurrects = 3;
        public byte RiftState = 1;             // 1: the mission can be fought; 0: lost, a PK costs a resurrection
        public int Exp;
        // How the client knows itself in a room and a round: the login ack's user id is what UserMgr.UserID stores as
        // UserName, which the room and game screens compare the packets' nicks with.
        public string DancerName { get { return UserId; } }
    }

    public partial class State
    {
        public readonly List<Room> Rooms = new List<Room>();
        int nextRoom = 1;

        public Room NewRoom(Session host, string title, byte type)
        {
            var r = new Room { No = nextRoom++, Planet = host.Planet, Channel = host.Channel, Title = title, Type = type };
            if (HandlersGame.Songs.Count > 0) r.SongId = HandlersGame.Songs[0];   // a new room plays the song table's first song
            Rooms.Add(r);
            return r;
        }

        /// <summary>Seats a player in the first free dancer seat (0-3), else as an onlooker; -1 when full.</summary>
        public int Seat(Room r, Session s)
        {
            for (int i = 0; i < Room.Seats; i++)
                if (r.Slot[i] == null && !r.Closed[i]) { r.Slot[i] = s; s.Room = r; r.Ready[i] = false; return i; }
            return -1;
        }

        /// <summary>Takes a player out of his room; the room goes when empty, the master seat passes on; the others are told.</summary>
        public void Unseat(Session s)
        {
            Room r = s.Room;
            if (r == null) return;
            int i = r.SlotOf(s);
            if (i >= 0) { r.Slot[i] = null; r.Ready[i] = false; }
            r.Rounds.Remove(s);
            s.Room = null;
            bool wasMaster = r.Master == i;
            if (!r.Members.Any()) Rooms.Remove(r);
            else
            {
                if (wasMaster) r.Master = r.SlotOf(r.Members.First());
                HandlersRoom.Left(r, i, wasMaster);
            }
        }
    }
}
