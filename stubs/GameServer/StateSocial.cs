// Game-server stand-in: the social part of the state: friends, friend requests, mail, flowers received, avatar
// picture, marriage. Kept in memory for the run (not in the JSON state file).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class Mail
    {
        public int Index;
        public string From = "", Title = "", Body = "", Date = "";
        public int ItemCode = int.MaxValue;     // int.MaxValue: no attachment (MailDlg's own test)
        public short Count = -1;                // -1: a timed item, shown as one
        public string FriendNick = "";          // flag 4: whom "add friend" adds; flag 5/6: the couple
        public byte Flag;                       // MailDlg flags: 4 add friend, 5 proposal, 6 can marry, 7 refused, 10 married
        public bool Read, Taken;
    }

    public partial class Account
    {
        public byte Sex, Vip;
        public int Charm;
        public readonly List<string> Friends = new List<string>();        // account names
        public readonly List<string> FriendApplies = new List<string>();  // who asked to become a friend
        public readonly List<Mail> Mails = new List<Mail>();
        public readonly Dictionary<int, int> MailItems = new Dictionary<int, int>();  // attachments taken: code -> count
        public int NextMail = 1;
        public string HeadFile = "", HeadTime = "";   // the avatar picture's upload name (OTHER_SET_HEAD_REQ)
        public int VoiceSignSeconds;                 // the voice signature's length (VOICE_SIGN_REQ)
        public readonly List<string> Photos = new List<string>();   // the album's pictures (UPLOAD_PHOTO_FINISH_REQ)
        public string PushToken = "";                // the push registration's device token (PUSH_INFO_DETAIL_REQ)
        public string CoupleNick = "";
        public byte CoupleState;                      // 0 single, 1 married
        public readonly List<string> ProposalsFrom = new List<string>();
        public int UserIndex { get { int i; int.TryParse(UserId.Substring(UserId.IndexOf('_') + 1), out i); return i; } }
    }

    /// <summary>A family (guild): its members in rank order, the leader first.</summary>
    public class Family
    {
        public int Id;
        public string Name = "";
        public readonly List<string> Members = new List<string>();
    }

    public partial class State
    {
        List<Family> families;
        List<string[]> mentors;

        /// <summary>The families of the "families" setting (id:name:leader:member..., comma-separated).</summary>
        public List<Family> Families
        {
            get
            {
                if (families != null) return families;
                families = new List<Family>();
                foreach (string f in settings.List("families"))
                {
                    string[] p = f.Trim().Split(':');
                    var family = new Family { Id = int.Parse(p[0]), Name = p[1] };
                    family.Members.AddRange(p.Skip(2).Where(m => FindNick(m) != null));
                    families.Add(family);
                }
                return families;
            }
        }

        public Family FamilyOf(Account a)
        {
            return Families.FirstOrDefault(f => f.Members.Contains(a.Name));
        }

        /// <summary>Mentor relations (master, apprentice) of the "mentors" setting; cancelling one removes it.</summary>
        public List<string[]> Mentors
        {
            get
            {
                if (mentors == null) mentors = settings.List("mentors").Select(m => m.Trim().Split(':')).Where(m => m.Length == 2).ToList();
                return mentors;
            }
        }

        /// <summary>The players' nicknames are their account names.</summary>
        public Account FindNick(string nick)
        {
            return Accounts.FirstOrDefault(a => a.Name == nick) ?? Accounts.FirstOrDefault(a => a.UserId == nick);   // rounds name dancers by user id
        }

        public Session SessionOf(Account a)
        {
            return Online.FirstOrDefault(s => s.Account == a && !s.Closed);
        }

        /// <summary>Who hears a room chat line or the small horn, and who is listed as online: the online players
        /// of the sender's planet (a login puts players into the least full channel, so a channel would split them).</summary>
        public IEnumerable<Session> ChatMates(Session s)
        {
            return Online.Where(o => o.Account != null && !o.Closed && o.Planet == s.Planet).ToList();
        }

        /// <summary>Who hears a room chat line or voice message: the members of the sender's room when seated in one,
        /// else (the hub) the players of the planet.</summary>
        public IEnumerable<Session> RoomMates(Session s)
        {
            return s.Room != null ? s.Room.Members.Where(o => !o.Closed).ToList() : ChatMates(s);
        }

        public Mail Post(Account to, string from, string title, string body)
        {
            var m = new Mail { Index = to.NextMail++, From = from, Title = title, Body = body, Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm") };
            to.Mails.Add(m);
            return m;
        }
    }
}
