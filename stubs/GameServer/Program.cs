// Game-server stand-in: settings and start-up. A game's server is not rebuilt; this is a plain stand-in that lets the
// client's own code run. It listens on 127.0.0.1 only: TCP (the client's frame format) and HTTP (config, update and
// file servers, also usable as the http_proxy so the code's fixed hosts reach it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GameServer
{
    public class Settings
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<string> Accounts = new List<string>();

        // Every setting, its default and what it does (also printed by --help).
        public static readonly string[][] Known =
        {
            new[] { "tcp-port", "9000", "game-server TCP port" },
            new[] { "http-port", "8080", "HTTP port (config, zips, file server; also the http_proxy)" },
            new[] { "game-server", "1", "0: the TCP game server is down (not started): a login's connect fails" },
            new[] { "reply-delay", "0", "milliseconds waited before each frame sent (a slow network: the client's waiting panel shows)" },
            new[] { "host", "127.0.0.1", "address written into patchlist and the config JSON URLs" },
            new[] { "data", "", "data folder (default: src/Data found upward from the current folder)" },
            new[] { "save-dir", "", "file-server SaveDir (default: <temp>/GameServer/SaveDir)" },
            new[] { "state", "", "optional JSON file holding the accounts between runs" },
            new[] { "patchlist", "", "persistentDataPath: write the patchlist file there at start" },
            new[] { "servers", "Local", "server names, comma-separated (one patchlist line and one serverStatus each)" },
            new[] { "status", "60", "serverStatus per value per server, comma-separated (0 = under repair)" },
            new[] { "is-new", "1", "serverStatus isNew per server, comma-separated" },
            new[] { "maintenance", "0", "1: ServerStatus answers \"0\" and the client shows BillboardText2" },
            new[] { "billboard", "The server is under maintenance.", "BillboardText2 text" },
            new[] { "server-error-file", "", "file served as ServerTip/ServerErorr.txt (default: built-in lines)" },
            new[] { "planets", "Planet 1", "planet names, comma-separated (ids 1..n)" },
            new[] { "channels", "3", "channels per planet (ids 1..n), comma-separated per planet (the last one for the rest)" },
            new[] { "channel-max", "200", "players per channel" },
            new[] { "register", "1", "0: registration is disabled (601 DISABLED)" },
            new[] { "banned-devices", "", "device ids refused at register/try-play (BAN), comma-separated" },
            new[] { "new-first-init", "0", "isFirstInit of a new account (1: client goes to StateNewPlayer/StatePlayer)" },
            new[] { "new-player-step", "1", "new-player step of a new account (0 with isFirstInit 0: client goes to NewDancer)" },
            new[] { "new-gold", "1000", "gold of a new account" },
            new[] { "new-diamond", "0", "diamonds of a new account" },
            new[] { "game-version", "5", "gameVersion sent in 603/614" },
            new[] { "config-start", "1", "first config zip version (config JSON \"version\" line 1)" },
            new[] { "config-version", "1", "current config zip version N (GameConfigZipN.zip)" },
            new[] { "asset-version", "301", "asset version in the version list (client base version is 300)" },
            new[] { "song-seconds", "0", "length of every song's placeholder clip (0: the song's endTime in Music.tsv)" },
            new[] { "round-bonus", "0", "a bonus event: the extra exp and gold a round gives, in percent (the results' extras and their detail lines)" },
            new[] { "bundles", "Language.tsv:Language,Charm.txt:Charm,Star.tsv:Star.bytes,Sensitivefilter.txt:Sensitivefilter,Tips.txt:Tips,Task.txt:Task,Random_name.txt:Random_name",
                "data files packed as asset bundles Data/<name>.unity3d (the rest go into the config zip)" },
            new[] { "ios-ver", "0", "config JSON ios_ver" },
            new[] { "alive-seconds", "30", "interval of the 150 keep-alive push; a session silent 3 intervals is closed" },
            new[] { "economy-seed", "1", "seed of the lotteries' and wishes' random draws" },
            new[] { "forever-capsules", "", "NiuDan capsule prizes kept for ever (item codes, comma-separated); the others: x1 or 7 days" },
            new[] { "new-items", "110001:1,300001:10,900006:15,800001:2,900015:2", "backpack of a new account (item:count, comma-separated)" },
            new[] { "new-energy", "50", "energy of a new account" },
            new[] { "garden-slots", "3", "garden pots of a new account" },
            new[] { "garden-grow-seconds", "0", "seconds from planting until a flower can be harvested" },
            new[] { "date", "", "the server's date yyyy-MM-dd for check-in and the seven-day gift (default: today)" },
            new[] { "new-seven-day", "1", "day of the seven-day gift a new account is on at its first visit (earlier days: re-sign)" },
            new[] { "redeem-codes", "WELCOME:300001:5", "redeem codes (code:item:count, comma-separated), each usable once an account" },
            new[] { "new-bills", "", "bills mailed to a new account (sender:shop product, comma-separated): \"pay for me\" mails" },
            new[] { "new-song-stars", "", "song stars of a new account (song id:star count, comma-separated; 7 and 24 reach the 2nd and 3rd star)" },
            new[] { "families", "", "families (id:name:leader:member..., comma-separated); the client's own family is id 6" },
            new[] { "mentors", "", "mentor relations (master:apprentice, comma-separated)" },
            new[] { "new-exp", "0", "exp of a new account (its level follows the client's exp table: 100 is level 2)" },
            new[] { "new-uc-vip", "0", "UC VIP level of a new account as the UC channel reports it (0 none; 1, 2); no payment confirms one" },
            new[] { "gm-notices", "", "GM notices (716) each player gets --notice-seconds after his login, split by |" },
            new[] { "announcements", "", "server-wide announcements (822, the plain banner) sent with the GM notices, split by |" },
            new[] { "notice-seconds", "10", "seconds after a login that the GM notices and announcements come" },
            new[] { "update-notice", "", "the update notes the settings panel asks for (809 -> 810; empty: none to show)" },
        };

        public Settings(string[] args)
        {
            foreach (var k in Known) values[k[0]] = k[1];
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                if (!a.StartsWith("--")) throw new ArgumentException("unexpected argument " + a);
                string key = a.Substring(2), val;
                int eq = key.IndexOf('=');
                if (eq >= 0) { val = key.Substring(eq + 1); key = key.Substring(0, eq); }
                else if (key == "help") { val = "1"; }
                else if (i + 1 < args.Length) val = args[++i];
                else throw new ArgumentException("missing value for " + a);
                if (key == "settings") { ReadFile(val); continue; }
                Set(key, val);
            }
        }

        // A settings file holds key=value lines (# comments); "account=name:password[:banned|frozen]" may repeat.
        void ReadFile(string path)
        {
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int eq = line.IndexOf('=');
                if (eq < 0) throw new ArgumentException("bad settings line: " + line);
                Set(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
            }
        }

        void Set(string key, string val)
        {
            if (key == "account") { Accounts.Add(val); return; }
            if (key == "help") { values[key] = val; return; }
            if (!values.ContainsKey(key)) throw new ArgumentException("unknown setting " + key);
            values[key] = val;
        }

        public string this[string key] { get { return values[key]; } }
        public int Int(string key) { return int.Parse(values[key]); }
        public string[] List(string key, char separator = ',')
        {
            return values[key].Length == 0 ? new string[0] : values[key].Split(separator);
        }
        public int ListInt(string key, int index, int fallback)
        {
            string[] l = List(key);
            return l.Length == 0 ? fallback : int.Parse(l[Math.Min(index, l.Length - 1)].Trim());
        }
        public bool Has(string key) { return values.ContainsKey(key); }

        public string DataDir
        {
            get
            {
                if (values["data"].Length > 0) return values["data"];
                for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "src", "Data");
                    if (Directory.Exists(p)) return p;
                }
                throw new DirectoryNotFoundException("src/Data not found upward from the current folder; give --data");
            }
        }

        public string SaveDir
        {
            get
            {
                return values["save-dir"].Length > 0 ? values["save-dir"] : Path.Combine(Path.GetTempPath(), "GameServer", "SaveDir");
            }
        }

        public string HttpBase { get { return "http://" + values["host"] + ":" + values["http-port"]; } }
    }

    public static class Program
    {
        public static Settings Settings;
        public static State State;

        public static void Log(string text)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
        }

        static int Main(string[] args)
        {
            try { Settings = new Settings(args); }
            catch (Exception e) { Console.Error.WriteLine(e.Message); return 2; }
            if (Settings.Has("help") && Settings["help"] == "1")
            {
                Console.WriteLine("GameServer [--settings file] [--<setting> value]...");
                foreach (var k in Settings.Known) Console.WriteLine("  --" + k[0] + " (" + k[1] + "): " + k[2]);
                return 0;
            }
            try { Log("data " + Settings.DataDir); }
            catch (DirectoryNotFoundException e) { Console.Error.WriteLine(e.Message); return 2; }
            State = new State(Settings);
            Directory.CreateDirectory(Settings.SaveDir);
            // The default avatar the client fetches for a player with none of his own (PictureModel's define.txt): blank.
            string defaultIcon = Path.Combine(Settings.SaveDir, "allIcon", "define.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(defaultIcon));
            if (!File.Exists(defaultIcon))
                File.WriteAllBytes(defaultIcon, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
            if (Settings["patchlist"].Length > 0) WritePatchlist(Settings["patchlist"]);

            var http = new HttpServer(Settings);
            http.Start();
            var tcp = new TcpServer(Settings, State);
            if (Settings["game-server"] == "1") tcp.Start();
            Log("SaveDir " + Settings.SaveDir + (Settings["state"].Length > 0 ? ", state " + Settings["state"] : ""));
            Log("TCP 127.0.0.1:" + Settings["tcp-port"] + ", HTTP 127.0.0.1:" + Settings["http-port"] + " (Ctrl+C stops)");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }

        // The server list UserMgr.ReadPatch reads: count, then "id;name;ip;port|port|port;fileServer;updateAddress;serverID"
        // lines, then the address sent as notify_ip. Every entry points at this program.
        static void WritePatchlist(string folder)
        {
            Directory.CreateDirectory(folder);
            string[] names = Settings.List("servers");
            string port = Settings["tcp-port"];
            var sb = new StringBuilder();
            sb.Append(names.Length).Append('\n');
            for (int i = 0; i < names.Length; i++)
            {
                sb.Append(i + 1).Append(';').Append(names[i].Trim()).Append(';').Append(Settings["host"]).Append(';')
                  .Append(port).Append('|').Append(port).Append('|').Append(port).Append(';')
                  .Append(Settings.HttpBase).Append(';').Append(Settings.HttpBase).Append("/ttxw/Android/").Append(';')
                  .Append(i + 1).Append('\n');
            }
            sb.Append(Settings["host"]).Append('\n');
            File.WriteAllText(Path.Combine(folder, "patchlist"), sb.ToString());
            Log("wrote " + Path.Combine(folder, "patchlist"));
            // The announcement pictures the phone keeps in AnnounceUnity (AnnounceManager only reads them there): a
            // blank placeholder bundle for each picture of the announcement table.
            Directory.CreateDirectory(Path.Combine(folder, "AnnounceUnity"));
            string[] rows = File.ReadAllLines(Path.Combine(Settings.DataDir, "Announce.txt"));
            for (int i = 1; i < rows.Length; i++)
                if (rows[i].Trim().Length > 0) File.WriteAllBytes(Path.Combine(folder, "AnnounceUnity", rows[i].Split(',')[1] + ".unity3d"), new byte[0]);
        }
    }
}
