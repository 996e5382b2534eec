// Game-server stand-in: a small HTTP/1.1 server (TcpListener on 127.0.0.1) for the update, config and file servers.
// It also takes proxy requests ("GET http://updates.example:8080/0/ HTTP/1.1"), so with http_proxy pointing here the
// hosts and IPs the code names reach it; every request is routed by its path alone, the host is ignored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using LitJson;

namespace GameServer
{
    public class HttpServer
    {
        readonly Settings settings;

        class Request
        {
            public string Method, Target, Path;
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public byte[] Body = new byte[0];
        }

        public HttpServer(Settings settings) { this.settings = settings; }

        public void Start()
        {
            var listener = new TcpListener(IPAddress.Loopback, settings.Int("http-port"));
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient c = listener.AcceptTcpClient();
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        // One request a connection, answered with "Connection: close".
        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    Request req = ReadRequest(stream);
                    if (req == null) return;
                    int status; string type; byte[] body;
                    Route(req, out status, out type, out body);
                    Program.Log("HTTP " + req.Method + " " + req.Target + " -> " + status + " (" + body.Length + " bytes)");
                    Respond(stream, req, status, type, body);
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is FormatException)
                {
                    Program.Log("HTTP " + e.Message);
                }
            }
        }

        static string ReadLine(Stream s)
        {
            var b = new List<byte>();
            int c;
            while ((c = s.ReadByte()) >= 0)
            {
                if (c == '\n') break;
                if (c != '\r') b.Add((byte)c);
            }
            if (c < 0 && b.Count == 0) return null;
            return Encoding.UTF8.GetString(b.ToArray());
        }

        static Request ReadRequest(Stream s)
        {
            string line = ReadLine(s);
            if (string.IsNullOrEmpty(line)) return null;
            string[] parts = line.Split(' ');
            if (parts.Length < 3) throw new FormatException("bad request line: " + line);
            var req = new Request { Method = parts[0].ToUpperInvariant(), Target = parts[1] };
            // An absolute URI (proxy form) keeps only its path; the host is not looked at.
            string path = req.Target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ? new Uri(req.Target).AbsolutePath : req.Target;
            int q = path.IndexOf('?');
            req.Path = Uri.UnescapeDataString(q >= 0 ? path.Substring(0, q) : path);
            while (!string.IsNullOrEmpty(line = ReadLine(s)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0) req.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string value;
            if (req.Headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                s.Write(cont, 0, cont.Length);
            }
            if (req.Headers.TryGetValue("Content-Length", out value))
            {
                req.Body = new byte[long.Parse(value)];
                for (int got = 0; got < req.Body.Length;)
                {
                    int r = s.Read(req.Body, got, req.Body.Length - got);
                    if (r <= 0) throw new IOException("body cut short");
                    got += r;
                }
            }
            return req;
        }

        static void Respond(Stream s, Request req, int status, string type, byte[] body)
        {
            int from = 0, to = body.Length - 1;
            string range;
            // "Range: bytes=N-" or "bytes=N-M" (VersionUpdate resumes a download with it).
            if (status == 200 && req.Headers.TryGetValue("Range", out range))
            {
                Match m = Regex.Match(range, @"bytes=(\d+)-(\d*)");
                if (m.Success)
                {
                    from = int.Parse(m.Groups[1].Value);
                    if (m.Groups[2].Value.Length > 0) to = Math.Min(to, int.Parse(m.Groups[2].Value));
                    status = from <= to || body.Length == from ? 206 : 416;
                }
            }
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(status).Append(' ').Append(Reason(status)).Append("\r\n");
            head.Append("Content-Type: ").Append(type).Append("\r\n");
            int length = status == 416 ? 0 : Math.Max(0, to - from + 1);
            if (status == 206) head.Append("Content-Range: bytes ").Append(from).Append('-').Append(to).Append('/').Append(body.Length).Append("\r\n");
            head.Append("Content-Length: ").Append(length).Append("\r\n");
            head.Append("Connection: close\r\nProxy-Connection: close\r\n\r\n");   // Mono reads the latter on a proxied request
            byte[] h = Encoding.ASCII.GetBytes(head.ToString());
            s.Write(h, 0, h.Length);
            if (req.Method != "HEAD" && length > 0) s.Write(body, from, length);
            s.Flush();
        }

        static string Reason(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 206: return "Partial Content";
                case 404: return "Not Found";
                case 405: return "Method Not Allowed";
                case 416: return "Range Not Satisfiable";
                default: return "Error";
            }
        }

        static byte[] Text(string s) { return Encoding.UTF8.GetBytes(s); }

        void Route(Request req, out int status, out string type, out byte[] body)
        {
            status = 200;
            type = "text/plain; charset=utf-8";
            body = new byte[0];
            string path = req.Path;
            string last = path.Substring(path.LastIndexOf('/') + 1);
            bool get = req.Method == "GET" || req.Method == "HEAD";

            if (path.Equals("/Default.aspx", StringComparison.OrdinalIgnoreCase) && req.Method == "POST")
            {
                body = Text(Upload(req) + "\r\n");
            }
            else if (path.StartsWith("/SaveDir/", StringComparison.OrdinalIgnoreCase))
            {
                string file = SavePath(path.Substring("/SaveDir/".Length));
                if (file == null || !File.Exists(file)) status = 404;
                else if (get) { type = "application/octet-stream"; body = File.ReadAllBytes(file); }
                else if (req.Method == "DELETE") File.Delete(file);
                else status = 405;
            }
            else if (!get) status = 405;
            else if (Regex.IsMatch(path, @"^/\d+/$")) { type = "application/json"; body = Text(ConfigJson()); }
            else if (last == "ServerStatus") body = Text(settings["maintenance"] == "1" ? "0" : "1");
            else if (last == "BillboardText2") body = Text(settings["billboard"]);
            else if (last == "ServerErorr.txt") body = ServerError();
            else if (last == "GameConfigZip" + settings["config-version"] + ".zip") { type = "application/zip"; body = DataPack.ConfigZip(settings); }
            else if (last == DataPack.AssetZipName(settings)) { type = "application/zip"; body = DataPack.AssetZip(settings); }
            else if (last == "version.txt") body = Text(AssetVersionList());
            else if (last == "fileInfo.txt") body = Text(DataPack.FileInfo(settings));
            else status = 404;
        }

        // The asset version list: a first line, then "version,zip,length" lines, each ending in "\r\n".
        string AssetVersionList()
        {
            return settings["config-start"] + "\r\n" + settings["config-version"] + "\r\n"
                + settings["asset-version"] + "," + DataPack.AssetZipName(settings) + "," + DataPack.AssetZip(settings).Length + "\r\n";
        }

        // The config JSON DownLoadHttp and UserMgr read. "version" serves both readers: DownLoadHttp takes its first two
        // lines as the config zip start and current versions; VersionUpdate skips line one and reads the lines after
        // it as "version,zip,length" (the bare config number on line two is older than any asset version, so skipped).
        string ConfigJson()
        {
            var json = new JsonData();
            json["version"] = AssetVersionList();
            var status = new JsonData();
            status.SetJsonType(JsonType.Array);
            string[] names = settings.List("servers");
            for (int i = 0; i < names.Length; i++)
            {
                var sj = new JsonData();
                sj["id"] = i + 1;
                sj["per"] = settings.ListInt("status", i, 60);
                sj["isNew"] = settings.ListInt("is-new", i, 1);
                status.Add(sj);
            }
            json["serverStatus"] = status;
            string cdn = settings.HttpBase + "/cdn/";
            json["CDN"] = cdn;
            foreach (string k in new[] { "URL1_1", "URL1_2", "URL1_3", "URL2_1", "URL2_2", "URL2_3" }) json[k] = cdn;
            json["OBB_MD5"] = "";
            json["ios_ver"] = settings["ios-ver"];
            json["recommendServer"] = 0;
            return json.ToJson();
        }

        // ServerErorr.txt: line 0 the language, then the three texts DownLoadHttp shows (at least four lines), then the
        // notice the login screen shows when the game server can't be reached.
        byte[] ServerError()
        {
            if (settings["server-error-file"].Length > 0) return File.ReadAllBytes(settings["server-error-file"]);
            return Text("en\r\nChecking the game version, please wait...\r\nQuit the game?\r\nLoading resources failed, please log in again.\r\n"
                + "The game server can't be reached. Please try again later.\r\n");
        }

        /// <summary>A path under SaveDir, or null if it would leave it.</summary>
        string SavePath(string relative)
        {
            string root = Path.GetFullPath(settings.SaveDir);
            string full = Path.GetFullPath(Path.Combine(root, relative.TrimStart('/', '\\')));
            return full.StartsWith(root + Path.DirectorySeparatorChar) ? full : null;
        }

        // The upload the clients send: multipart/form-data, one part name="file"; filename="<folder>/<name>", the data,
        // then "\r\n--<boundary>". The file is stored as SaveDir/<folder>/<name>; the first reply line is "Success".
        string Upload(Request req)
        {
            string type;
            req.Headers.TryGetValue("Content-Type", out type);
            Match bm = Regex.Match(type ?? "", "boundary=\"?([^\";]+)\"?");
            if (!bm.Success) return "Error";
            string boundary = bm.Groups[1].Value;
            byte[] b = req.Body;
            int headEnd = IndexOf(b, Encoding.ASCII.GetBytes("\r\n\r\n"), 0);
            if (headEnd < 0) return "Error";
            string head = Encoding.UTF8.GetString(b, 0, headEnd);
            Match fm = Regex.Match(head, "filename=\"([^\"]*)\"");
            if (!fm.Success) return "Error";
            int start = headEnd + 4;
            int end = LastIndexOf(b, Encoding.ASCII.GetBytes("\r\n--" + boundary));
            if (end < start) return "Error";
            string file = SavePath(fm.Groups[1].Value);
            if (file == null) return "Error";
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var f = File.Create(file)) f.Write(b, start, end - start);
            Program.Log("HTTP stored " + file + " (" + (end - start) + " bytes)");
            return "Success";
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
                if (Matches(hay, needle, i)) return i;
            return -1;
        }

        static int LastIndexOf(byte[] hay, byte[] needle)
        {
            for (int i = hay.Length - needle.Length; i >= 0; i--)
                if (Matches(hay, needle, i)) return i;
            return -1;
        }

        static bool Matches(byte[] hay, byte[] needle, int at)
        {
            for (int j = 0; j < needle.Length; j++) if (hay[at + j] != needle[j]) return false;
            return true;
        }
    }
}
