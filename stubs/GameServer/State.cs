// Game-server stand-in: in-memory state (accounts, who is online, planets and channels), optionally kept in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;

namespace GameServer
{
    /// <summary>Result codes the client switches on: the numbering of its MSGSTATEG2C (src/LoginIds.cs).</summary>
    public enum Code
    {
        SUCCESS = 0, EXIST = 1, LOAD_FAILED = 2, PLAYER_NUM_FULL = 3, CHANNEL_ERROR = 4, FOCUS_ERROR = 5,
        PENDING_ERROR = 6, STARTUP_ERROR = 7, ID_ERROR = 8, PSWD_ERROR = 9, FORBIDDEN = 10, FREEZE = 11, ILLEGAL = 12,
        GENDER_ERROR = 13, NEW_PLAYER_ERROR = 14, WRONG_CHANNEL = 15, PERMITION_EXPIRE = 16, START_UP_ERROR = 17,
        BAN = 18, DISABLED = 19
    }

    public partial class Account
    {
        public string Name = "", Password = "", UserId = "", DeviceId = "";
        public string Status = "";          // "", "banned" or "frozen"
        public bool Guest;
        public int FirstInit, NewPlayerStep, Gold, Level = 1, Logins;
    }

    public class Channel
    {
        public int Planet, Id, Max;
        public string Name;
    }

    public partial class State
    {
        readonly Settings settings;
        readonly string file;
        public readonly List<Account> Accounts = new List<Account>();
        public readonly List<Session> Online = new List<Session>();
        public readonly List<string> Planets = new List<string>();
        public readonly List<Channel> Channels = new List<Channel>();
        int nextUser = 10001;

        public State(Settings settings)
        {
            this.settings = settings;
            file = settings["state"];
            foreach (string p in settings.List("planets")) Planets.Add(p.Trim());
            for (int p = 1; p <= Planets.Count; p++)
                for (int c = 1; c <= settings.ListInt("channels", p - 1, 3); c++)
                    Channels.Add(new Channel { Planet = p, Id = c, Max = settings.Int("channel-max"), Name = "Channel " + c });
            if (file.Length > 0 && File.Exists(file)) Load();
            // Accounts given in the settings: name:password[:banned|frozen]; they replace a stored one of that name.
            foreach (string a in settings.Accounts)
            {
                string[] f = a.Split(':');
                Account acc = Find(f[0]) ?? NewAccount(f[0], f.Length > 1 ? f[1] : "", "", false);
                acc.Password = f.Length > 1 ? f[1] : "";
                acc.Status = f.Length > 2 ? f[2] : "";
            }
        }

        /// <summary>An account by its name or by the user id the client keeps after login.</summary>
        public Account Find(string nameOrUserId)
        {
            return Accounts.FirstOrDefault(a => a.Name == nameOrUserId || a.UserId == nameOrUserId);
        }

        public Account NewAccount(string name, string password, string deviceId, bool guest)
        {
            var a = new Account
            {
                Name = name, Password = password, DeviceId = deviceId, Guest = guest,
                // The client splits the user id at '_' (openappid), so it holds one.
                UserId = "1_" + nextUser++,
                FirstInit = settings.Int("new-first-init"), NewPlayerStep = settings.Int("new-player-step"),
                Gold = settings.Int("new-gold"), Diamond = settings.Int("new-diamond"), Exp = settings.Int("new-exp"),
                Level = LevelOf(settings.Int("new-exp")),
            };
            if (a.Name == null) a.Name = "guest_" + a.UserId;   // a guest is known by its device, not by a name
            Accounts.Add(a);
            Save();
            return a;
        }

        public bool DeviceBanned(string deviceId)
        {
            return deviceId.Length > 0 && settings.List("banned-devices").Any(d => d.Trim() == deviceId);
        }

        public int CountIn(Channel c)
        {
            return Online.Count(s => s.Planet == c.Planet && s.Channel == c.Id);
        }

        public Channel FindChannel(int planet, int id)
        {
            return Channels.FirstOrDefault(c => c.Planet == planet && c.Id == id);
        }

        /// <summary>Puts a logged-in session into a channel: the given one, or the least full.</summary>
        public Code Enter(Session s, Channel c)
        {
            if (s.Account == null) return Code.LOAD_FAILED;
            if (c == null) c = Channels.OrderBy(CountIn).FirstOrDefault();
            if (c == null) return Code.CHANNEL_ERROR;
            bool already = s.Planet == c.Planet && s.Channel == c.Id;
            if (!already && CountIn(c) >= c.Max) return Code.PLAYER_NUM_FULL;
            s.Planet = c.Planet;
            s.Channel = c.Id;
            return Code.SUCCESS;
        }

        /// <summary>Marks the account online on this session; an older session of the same account is closed.</summary>
        public void Login(Session s, Account a)
        {
            foreach (Session old in Online.Where(o => o.Account == a && o != s).ToList())
            {
                Program.Log(old.Name + " replaced by a new login");
                Logout(old);
                old.Close();
            }
            s.Account = a;
            a.Logins++;
            if (!Online.Contains(s)) Online.Add(s);
            Save();
        }

        public void Logout(Session s)
        {
            Online.Remove(s);
            Unseat(s);
            s.Planet = s.Channel = 0;
        }

        void Load()
        {
            JsonData json = JsonMapper.ToObject(File.ReadAllText(file));
            foreach (JsonData j in json["accounts"])
            {
                Accounts.Add(new Account
                {
                    Name = (string)j["Name"], Password = (string)j["Password"], UserId = (string)j["UserId"],
                    DeviceId = (string)j["DeviceId"], Status = (string)j["Status"], Guest = (bool)j["Guest"],
                    FirstInit = (int)j["FirstInit"], NewPlayerStep = (int)j["NewPlayerStep"], Gold = (int)j["Gold"],
                    Diamond = (int)j["Diamond"], Level = (int)j["Level"], Logins = (int)j["Logins"],
                });
            }
            nextUser = (int)json["nextUser"];
        }

        public void Save()
        {
            if (file.Length == 0) return;
            var json = new JsonData();
            json["nextUser"] = nextUser;
            json["accounts"] = new JsonData();
            json["accounts"].SetJsonType(JsonType.Array);
            foreach (Account a in Accounts)
            {
                var j = new JsonData();
                j["Name"] = a.Name; j["Password"] = a.Password; j["UserId"] = a.UserId; j["DeviceId"] = a.DeviceId;
                j["Status"] = a.Status; j["Guest"] = a.Guest; j["FirstInit"] = a.FirstInit;
                j["NewPlayerStep"] = a.NewPlayerStep; j["Gold"] = a.Gold; j["Diamond"] = a.Diamond; j["Level"] = a.Level;
                j["Logins"] = a.Logins;
                json["accounts"].Add(j);
            }
            File.WriteAllText(file, json.ToJson());
        }
    }
}
