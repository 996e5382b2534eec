// Game-server stand-in: the dance round (GX 1200): song, map and mode choice, ready, start, loading done, the
// judgements, the end and the results. Replies are laid out as StateRoom (MSG_GX_SELMUSIC_ACK, MSG_GX_SELMAP_ACK,
// MSG_GX_READY_ACK, MSG_GX_START_ACK, MSG_GX_SONG_STAR_INFO_ACK, MSG_GX_SONG_STAR_PRIZE_ACK, MSG_GX_SELMODE_ACK),
// StateGame / DanceNetwork (MSG_GX_FINISHLOADING_ACK, MSG_GX_PLAYING_ACK, MSG_GX_END_ACK) and StateStatis
// (MSG_GX_ALLEND_ACK) pop them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class Account
    {
        // Song id -> the stars won on it over all rounds (0-3 a round); the song's stars (0-3) follow from that count as
        // the song panel tells them (MSG_GX_SONG_STAR_INFO_ACK: "stars to next" 7 - count, then 24 - count).
        Dictionary<int, int> songStars;
        public Dictionary<int, int> SongStarCounts
        {
            get
            {
                if (songStars != null) return songStars;
                songStars = new Dictionary<int, int>();
                foreach (string e in Program.Settings.List("new-song-stars"))
                {
                    string[] f = e.Trim().Split(':');
                    if (f.Length == 2) songStars[int.Parse(f[0])] = int.Parse(f[1]);
                }
                return songStars;
            }
        }
        public static byte SongLevel(int count) { return (byte)(count <= 0 ? 0 : count < 7 ? 1 : count < 24 ? 2 : 3); }
        public readonly List<int> StarPrizes = new List<int>();                          // song-star prizes taken
        public string SharedOn = "";                                                     // the day of the last rewarded share
        public int TotalStars { get { return SongStarCounts.Values.Sum(v => SongLevel(v)); } }
    }

    static class HandlersGame
    {
        const int NotesStart = 8;                        // seconds from loading done to the first notes
        const int Notes = 375;                           // notes of a classic round (StateGame keeps 375)
        static readonly int[] Points = { 100, 80, 50, 20, 0 };   // per note, by grade (0 best .. 4 miss)

        static readonly Random Rng = new Random();
        static bool IsMaster(Session s) { return s.Room != null && s.Room.SlotOf(s) == s.Room.Master; }
        static void ToRoom(Session s, Writer w) { foreach (Session o in s.Room.Members) o.Send(w); }

        // 1200 GX_SELMUSIC_REQ: i32 songId, u8 danceMode (level), u8 randType (SongType), u8 bpm
        // 1201 to the room: i32 ret (0 ok, 1 not the master, 2 no such song); 0 -> i32 songId, u8 level, u8 randType
        [Handles(1200)]
        static void SelectMusic(Session s, Reader r)
        {
            int song = r.I32(); byte level = r.U8(), rand = r.U8();
            if (s.Room == null) return;
            int ret = !IsMaster(s) ? 1 : song <= 0 ? 2 : 0;
            if (ret != 0) { s.Send(new Writer(1201).I32(ret)); return; }
            s.Room.SongId = song; s.Room.Level = level; s.Room.MusicRand = rand;
            ToRoom(s, new Writer(1201).I32(0).I32(song).U8(level).U8(rand));
        }

        // 1202 GX_SELMAP_REQ: i32 sceneIdx, i32 randFlag
        // 1203 to the room: i32 ret (0 ok, 1 not the master or no such scene); 0 -> i32 mapId, u8 randFlag. The song
        //   panel's scene strip offers 0-5 and 6, a random scene.
        [Handles(1202)]
        static void SelectMap(Session s, Reader r)
        {
            int map = r.I32(), rand = r.I32();
            if (s.Room == null) return;
            if (!IsMaster(s) || map < 0 || map > 6) { s.Send(new Writer(1203).I32(1)); return; }
            if (map == 6) { map = Rng.Next(5); rand = 1; }       // the strip's last item: a random scene (as the Start does)
            s.Room.MapId = map; s.Room.MapRand = (byte)rand;
            ToRoom(s, new Writer(1203).I32(0).I32(map).U8(rand));
        }

        // 1221 GX_SELMODE_REQ: u8 gameMode (0 classic, 1 beat)
        // 1222: i32 ret (0 ok, 1 not the master, 2 unknown mode, 3 the round runs); 0 -> u8 gameMode
        [Handles(1221)]
        static void SelectMode(Session s, Reader r)
        {
            int mode = r.U8();
            if (s.Room == null) return;
            int ret = !IsMaster(s) ? 1 : mode > 1 ? 2 : s.Room.Playing ? 3 : 0;
            if (ret != 0) { s.Send(new Writer(1222).I32(ret)); return; }
            s.Room.GameMode = (byte)mode;
            ToRoom(s, new Writer(1222).I32(0).U8(mode));
        }

        // 1204 GX_READY_REQ: -  (toggles)
        // 1205 to the room: u8 slot, u8 state (1 ready, 0 not)
        [Handles(1204)]
        static void Ready(Session s, Reader r)
        {
            if (s.Room == null) return;
            int slot = s.Room.SlotOf(s);
            s.Room.Ready[slot] = !s.Room.Ready[slot];
            ToRoom(s, new Writer(1205).U8(slot).U8(s.Room.Ready[slot] ? 1 : 0));
        }

        // 1206 GX_START_REQ: -
        // 1207 to the room: i32 ret (0 go, 1 a dancer is not ready, 2 not the master), u8 actNum (dance set 0-2).
        [Handles(1206)]
        static void Start(Session s, Reader r)
        {
            Room room = s.Room;
            if (room == null) return;
            int ret = !IsMaster(s) ? 2
                : Enumerable.Range(0, 4).Any(i => room.Slot[i] != null && i != room.Master && !room.Ready[i]) ? 1 : 0;
            int act = room.SongId % 3;
            if (ret != 0) { s.Send(new Writer(1207).I32(ret).U8(act)); return; }
            room.Playing = true;
            room.Rounds.Clear();
            for (int i = 0; i < 4; i++) if (room.Slot[i] != null) room.Rounds[room.Slot[i]] = new Round();
            ToRoom(s, new Writer(1207).I32(0).U8(act));
        }

        // 801 XG_LEVEL_DISCOUNT_INFO_REQ: -   -> 802: u8 charmDiscount, i32 endTime, u8 skillDiscount, i32 endTime
        // (no discount runs on this server: 0s)
        [Handles(801)]
        static void Discount(Session s, Reader r)
        {
            s.Send(new Writer(802).U8(0).I32(0).U8(0).I32(0));
        }

        // 1213 GX_FINISHLOADING_REQ: -
        // 1214 (laid out as StateGame.LoadPlayerMotion pops it; DanceNetwork reads the same): i32 startTime (seconds to
        // the first notes), u8 actNum, i32 n, n x u8 note (1-3, a ball colour; one per beat of the song), i32 0 (no
        // second line), u8 0 (no bonus notes), i32 dancers, per dancer {u8 slot, str nick, u8 sex, i32 hair, face, coat,
        // pants, shoes (0: the default look), i32 0 items, u8 showTimeAct}, u8 0 (no companion).
        [Handles(1213)]
        static void FinishLoading(Session s, Reader r)
        {
            Room room = s.Room;
            if (room == null) return;
            var w = new Writer(1214).I32(NotesStart).U8(room.SongId % 3).I32(Notes);
            var rand = new Random(room.SongId);
            for (int i = 0; i < Notes; i++) w.U8(1 + rand.Next(3));
            w.I32(0).U8(0).I32(room.Rounds.Count);
            foreach (Session d in room.Rounds.Keys)
                w.U8(room.SlotOf(d)).Str(d.Account.DancerName).U8(d.Account.Sex).I32(0).I32(0).I32(0).I32(0).I32(0).I32(0).U8(0);
            s.Send(w.U8(0));
        }

        // 1208 GX_PLAYING_REQ: u8 grade (0 best .. 4 miss), u16 combo, u8 notes, u8 beatBonus
        // 1209 to the room: str nick, u8 grade, i32 score (the dancer's total so far), u8 beatBonus
        [Handles(1208)]
        static void Playing(Session s, Reader r)
        {
            int grade = r.U8(), combo = r.U16(), notes = r.U8(), bonus = r.U8();
            Round round;
            if (s.Room == null || !s.Room.Rounds.TryGetValue(s, out round) || round.Ended) return;
            grade = Math.Min(grade, 4);
            round.Score += Math.Max(notes, 1) * Points[grade] + bonus;
            Count(round, grade);
            round.MaxCombo = Math.Max(round.MaxCombo, combo);
            ToRoom(s, new Writer(1209).Str(s.Account.DancerName).U8(grade).I32(round.Score).U8(bonus));
        }

        static void Count(Round round, int grade)
        {
            switch (grade) { case 0: round.Perfect++; break; case 1: round.Great++; break; case 2: round.Cool++; break; case 3: round.Bad++; break; default: round.Miss++; break; }
        }

        // The club round (StateClubGame, ClubNetwork): the judgements carry the note's own score; a dancer chooses a
        // partner, and the chosen one approves: the pair forms when the approver had been chosen by the one he approves.
        // 1318 GX_CLUBDANCE_PLAYING_REQ: u8 grade, i32 combo, i32 baseScore, i32 notesLevel, str pasName
        // 1319 to the room: str nick, u8 grade, i32 combo, i32 score (the dancer's total), i32 notesLevel, str pasName
        [Handles(1318)]
        static void ClubPlaying(Session s, Reader r)
        {
            int grade = r.U8(), combo = r.I32(), score = r.I32(), level = r.I32();
            string pas = r.Str();
            Round round;
            if (s.Room == null || !s.Room.Rounds.TryGetValue(s, out round) || round.Ended) return;
            grade = Math.Min(grade, 4);
            round.Score += Math.Max(score, 0);
            Count(round, grade);
            round.MaxCombo = Math.Max(round.MaxCombo, combo);
            ToRoom(s, new Writer(1319).Str(s.Account.DancerName).U8(grade).I32(combo).I32(round.Score).I32(level).Str(pas));
        }

        // 1320 GX_CLUBDANCE_OVERTRUE_REQ: str nick of the dancer chosen
        // 1321 to the room: str chooser, str chosen (a dancer not in this round: nothing)
        [Handles(1320)]
        static void ClubChoose(Session s, Reader r)
        {
            string chosen = r.Str();
            Round round;
            if (s.Room == null || !s.Room.Rounds.TryGetValue(s, out round)) return;
            if (!s.Room.Rounds.Keys.Any(d => d.Account.DancerName == chosen)) return;
            round.Chose = chosen;
            ToRoom(s, new Writer(1321).Str(s.Account.DancerName).Str(chosen));
        }

        // 1322 GX_CLUBDANCE_ACP_LOVE_REQ: str nick of the dancer who chose me
        // 1323 to the room: str approver, i32 his score, str target, i32 her score, i32 accepted (1 when the target had
        //   chosen the approver)
        [Handles(1322)]
        static void ClubApprove(Session s, Reader r)
        {
            string target = r.Str();
            Round mine;
            if (s.Room == null || !s.Room.Rounds.TryGetValue(s, out mine)) return;
            var other = s.Room.Rounds.FirstOrDefault(p => p.Key.Account.DancerName == target);
            if (other.Key == null) return;
            bool accepted = other.Value.Chose == s.Account.DancerName;
            ToRoom(s, new Writer(1323).Str(s.Account.DancerName).I32(mine.Score).Str(target).I32(other.Value.Score).I32(accepted ? 1 : 0));
        }

        // 1210 GX_END_REQ: -
        // 1211 to the sender (no payload); once every dancer has ended, GX_ALLEND_ACK (1212) to the room.
        [Handles(1210)]
        static void End(Session s, Reader r)
        {
            Room room = s.Room;
            Round round;
            if (room == null || !room.Rounds.TryGetValue(s, out round)) return;
            round.Ended = true;
            s.Send(new Writer(1211));
            if (room.Rounds.Values.All(x => x.Ended)) AllEnd(room);
        }

        // 1212: i32 n, n x {i32 userIdx, str headTime, str nick, i32 score, u8 rank, i32 good, i32 perfect, i32 heart,
        //   i32 energy, i32 vip, i32 vipExtraExp, i32 vipAddHeart, str expText, i32 miss, i32 vipExtraGold, i32 cool,
        //   str goldText, i32 rewards (none), u8 skillSkin, u8 nowStar, i32 skillBuff, i32 addGold, i32 addExp,
        //   u8 grade (enumPGrade), i32 maxCombo}, u8 isFail (1 when I scored nothing). As StateStatis reads the row:
        //   good is the exp won, perfect the gold won (added to the client's gold), vipAddHeart and cool the extra exp
        //   and gold of a bonus event (--round-bonus percent, in the exp and gold won) with expText and goldText their
        //   detail lines, energy what the round took (0: too little energy, so no exp or gold).
        // The club round (song level 2, ClubNetwork.OnGXClubDanceAllEndAck) gets GX_CLUBDANCE_ALLEND_ACK (1327) instead:
        //   i32 n, n x {i32 userIdx, str headTime, str nick, i32 score, i32 exp, i32 gold, i32 energy, i32 vipExtraExp1,
        //   i32 vipExtraExp2, i32 extraExp, str extraExpInfo, i32 vipExtraGold1, i32 vipExtraGold2, i32 extraGold,
        //   str extraGoldInfo, i32 rewards (none), u8 song stars before, u8 after, i32 innings (1), i32 diamonds won (0),
        //   i32 diamonds}; the event's extras go into extraExp/extraGold and their detail lines.
        // A round takes energy as a sweep run does; with too little it gives no exp or gold (energy 0 in both replies, as
        // StateStatis and ClubNetwork's DanceStatis read it). Gold and exp go to the accounts; the song's stars are kept
        // for the song-star panel.
        static void AllEnd(Room room)
        {
            var ranked = room.Rounds.Where(p => room.SlotOf(p.Key) >= 0).OrderByDescending(p => p.Value.Score).ToList();
            var rows = new List<Action<Writer>>();
            for (int i = 0; i < ranked.Count; i++)
            {
                Account a = ranked[i].Key.Account;
                Round x = ranked[i].Value;
                int rank = i + 1;
                int n = Math.Max(x.Perfect + x.Cool + x.Great + x.Bad + x.Miss, 1);
                int gold = x.Score / 100 + (ranked.Count - i) * 5, exp = x.Score / 50 + 10;
                Program.State.Economy(a);
                int energy = a.Energy < HandlersEconomy.SweepEnergy ? 0 : HandlersEconomy.SweepEnergy;
                if (energy == 0) gold = exp = 0;
                int bonus = Program.Settings.Int("round-bonus"), extraExp = exp * bonus / 100, extraGold = gold * bonus / 100;
                string expText = extraExp > 0 ? "Event +" + bonus + "%: " + extraExp + " exp" : "";
                string goldText = extraGold > 0 ? "Event +" + bonus + "%: " + extraGold + " gold" : "";
                exp += extraExp; gold += extraGold;
                a.Energy -= energy;
                // grade by the share of perfect/great notes: S >= 90%, A2 >= 80, A >= 70, B2 >= 60, B >= 50, C >= 30, D
                int share = (x.Perfect + x.Great) * 100 / n;
                int grade = share >= 90 ? 0 : share >= 80 ? 1 : share >= 70 ? 2 : share >= 60 ? 3 : share >= 50 ? 4 : share >= 30 ? 5 : 6;
                byte stars = (byte)(share >= 90 ? 3 : share >= 70 ? 2 : share >= 50 ? 1 : 0);
                int count;
                a.SongStarCounts.TryGetValue(room.SongId, out count);
                a.SongStarCounts[room.SongId] = count + stars;
                a.Gold += gold; Program.State.Gain(a, exp, 0);
                byte was = Account.SongLevel(count), now = Account.SongLevel(count + stars);
                if (room.Level == 2)
                    rows.Add(w => w.I32(a.UserIndex).Str(a.HeadTime).Str(a.DancerName).I32(x.Score).I32(exp).I32(gold).I32(energy)
                        .I32(0).I32(0).I32(extraExp).Str(expText).I32(0).I32(0).I32(extraGold).Str(goldText).I32(0).U8(was).U8(now).I32(1).I32(0).I32(a.Diamond));
                else rows.Add(w => w.I32(a.UserIndex).Str(a.HeadTime).Str(a.DancerName).I32(x.Score).U8(rank).I32(exp).I32(gold)
                    .I32(0).I32(energy).I32(a.Vip).I32(0).I32(extraExp).Str(expText).I32(x.Miss).I32(0).I32(extraGold).Str(goldText).I32(0)
                    .U8(0).U8(stars).I32(0).I32(gold).I32(exp).U8(grade).I32(x.MaxCombo));
            }
            room.Playing = false;
            for (int i = 0; i < Room.Seats; i++) room.Ready[i] = false;
            foreach (var p in ranked)
            {
                var w = new Writer(room.Level == 2 ? 1327 : 1212).I32(rows.Count);
                foreach (var row in rows) row(w);
                p.Key.Send(room.Level == 2 ? w : w.U8(p.Value.Score == 0 ? 1 : 0));
                if (room.Level != 2) continue;
                // 1329 GX_CLUBDANCE_REWARD_ACK after it: 3 (Global clubRewardCount) x {i32 item, i32 times, i32 days}, the
                // reward cards; the tapped card shows the first (ClubStatis), which goes to the backpack.
                p.Key.Account.Give(ClubCards[0], 1);
                Program.Log(p.Key.Name + " club reward card: " + ClubCards[0]);
                var cards = new Writer(1329);
                foreach (int item in ClubCards) cards.I32(item).I32(1).I32(-1);
                p.Key.Send(cards);
            }
        }

        static readonly int[] ClubCards = { 800001, 300001, 900006 };

        // 1217 GX_SONG_STAR_INFO_REQ: -
        // 1218 (as StateRoom.MSG_GX_SONG_STAR_INFO_ACK pops it): i32 n, n x {i32 songId, u8 the song's stars (0-3),
        //   i32 stars won on it, i32 open (1)} for every song of the song table in its order, then i32 3, 3 x {i32 prize
        //   gold, u8 taken} for the prizes 0-2 (the panel's HaveGet[0..2]).
        [Handles(1217)]
        static void SongStarInfo(Session s, Reader r)
        {
            Account a = s.Account;
            if (a == null) return;
            var w = new Writer(1218).I32(Songs.Count);
            foreach (int id in Songs)
            {
                int count;
                a.SongStarCounts.TryGetValue(id, out count);
                w.I32(id).U8(Account.SongLevel(count)).I32(count).I32(1);
            }
            w.I32(3);
            for (int id = 0; id < 3; id++) w.I32(Prize(id)).U8(a.StarPrizes.Contains(id) ? 1 : 0);
            s.Send(w);
        }

        static int Prize(int id) { return 100 * (id + 1); }

        // The song ids of the song table (Music.tsv, first column), in its order.
        static List<int> songs;
        internal static List<int> Songs
        {
            get
            {
                if (songs != null) return songs;
                string path = System.IO.Path.Combine(Program.Settings.DataDir, "Music.tsv");
                songs = new List<int>();
                if (System.IO.File.Exists(path))
                    foreach (string line in System.IO.File.ReadAllLines(path).Skip(1))
                    {
                        int id;
                        if (int.TryParse(line.Split('\t')[0], out id)) songs.Add(id);
                    }
                return songs;
            }
        }

        // 1316 GX_WECHAT_SHARE_REQ: -  (ShareSDKManger, once the share SDK reports the screenshot shared)
        // 1317 GX_WECHAT_SHARE_ACK: i32 ret (0 rewarded, 1 already rewarded today), i32 gold given. One reward a day.
        const int ShareGold = 20;
        [Handles(1316)]
        static void Share(Session s, Reader r)
        {
            Account a = s.Account;
            if (a == null) return;
            string today = State.Today().ToString("yyyy-MM-dd");
            bool again = a.SharedOn == today;
            if (!again) { a.SharedOn = today; a.Gold += ShareGold; }
            s.Send(new Writer(1317).I32(again ? 1 : 0).I32(again ? 0 : ShareGold));
        }

        // 1219 GX_SONG_STAR_PRIZE_REQ: i32 id (0..2, the digit ending the button's name, needing 20 / 40 / 60 stars)
        // 1220: i32 ret (0 ok, 1 too few stars, 2 already taken, 3 no such prize); 0 -> u8 id. The prize: its gold.
        [Handles(1219)]
        static void SongStarPrize(Session s, Reader r)
        {
            int id = r.I32();
            Account a = s.Account;
            if (a == null) return;
            int ret = id < 0 || id > 2 ? 3 : a.StarPrizes.Contains(id) ? 2 : a.TotalStars < 20 * (id + 1) ? 1 : 0;
            var w = new Writer(1220).I32(ret);
            if (ret == 0) { a.StarPrizes.Add(id); a.Gold += Prize(id); w.U8(id); }
            s.Send(w);
        }
    }
}
