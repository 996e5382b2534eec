// Game-server stand-in: the TCP side in the client's own frame format (src/Message.cs, ClientSocket.cs, BinaryDigit.cs).
//   client -> server: i32 length (whole frame, itself included) | i32 protocol (major+minor) | payload | u8 counter
//   server -> client: i32 length (whole frame, itself included) | i32 protocol | payload           (length >= 8)
// Numbers little-endian; a string is UTF-8 bytes and a 0 byte. Requests are handled by methods marked [Handles(id)]
// in the area files (Handlers*.cs), gathered into one table at start; an id with no handler is logged, not answered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace GameServer
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class HandlesAttribute : Attribute
    {
        public readonly int Protocol;
        public HandlesAttribute(int protocol) { Protocol = protocol; }
    }

    /// <summary>Reads a request payload field by field, as Message.Push wrote it.</summary>
    public class Reader
    {
        readonly byte[] data;
        int pos;
        public Reader(byte[] payload) { data = payload; }
        public bool More { get { return pos < data.Length; } }
        public int Remaining { get { return data.Length - pos; } }

        byte[] Take(int n)
        {
            if (pos + n > data.Length) throw new EndOfStreamException("payload too short");
            var b = new byte[n];
            Array.Copy(data, pos, b, 0, n);
            pos += n;
            return b;
        }
        public byte U8() { return Take(1)[0]; }
        public short I16() { return BitConverter.ToInt16(Take(2), 0); }
        public ushort U16() { return BitConverter.ToUInt16(Take(2), 0); }
        public int I32() { return BitConverter.ToInt32(Take(4), 0); }
        public long I64() { return BitConverter.ToInt64(Take(8), 0); }
        public string Str()
        {
            int end = Array.IndexOf(data, (byte)0, pos);
            if (end < 0) throw new EndOfStreamException("string without its 0 byte");
            string s = Encoding.UTF8.GetString(data, pos, end - pos);
            pos = end + 1;
            return s;
        }
    }

    /// <summary>Builds a reply frame in the order and widths the client's handler pops.</summary>
    public class Writer
    {
        readonly MemoryStream body = new MemoryStream();
        public readonly int Protocol;
        public Writer(int protocol) { Protocol = protocol; }
        Writer Put(byte[] b) { body.Write(b, 0, b.Length); return this; }
        public Writer U8(int v) { body.WriteByte((byte)v); return this; }
        public Writer I16(int v) { return Put(BitConverter.GetBytes((short)v)); }
        public Writer U16(int v) { return Put(BitConverter.GetBytes((ushort)v)); }
        public Writer I32(int v) { return Put(BitConverter.GetBytes(v)); }
        public Writer I64(long v) { return Put(BitConverter.GetBytes(v)); }
        public Writer F32(float v) { return Put(BitConverter.GetBytes(v)); }
        public Writer Str(string s) { Put(Encoding.UTF8.GetBytes(s ?? "")); return U8(0); }

        public byte[] Frame()
        {
            byte[] payload = body.ToArray();
            var frame = new byte[8 + payload.Length];
            Array.Copy(BitConverter.GetBytes(frame.Length), 0, frame, 0, 4);
            Array.Copy(BitConverter.GetBytes(Protocol), 0, frame, 4, 4);
            Array.Copy(payload, 0, frame, 8, payload.Length);
            return frame;
        }
    }

    /// <summary>One client connection and the player logged in on it.</summary>
    public partial class Session
    {
        public readonly int Id;
        readonly TcpClient client;
        readonly Stream stream;
        readonly object sendLock = new object();
        public Account Account;
        public int Planet, Channel;
        public string RefreshToken = "";
        public DateTime LastHeard = DateTime.UtcNow;
        public int ExpectedCounter = -1;
        public bool Closed;

        public Session(int id, TcpClient c) { Id = id; client = c; stream = c.GetStream(); }
        public string Name { get { return "#" + Id + (Account != null ? "(" + Account.Name + ")" : ""); } }

        public void Send(Writer w)
        {
            byte[] f = w.Frame();
            if (Program.Settings.Int("reply-delay") > 0) System.Threading.Thread.Sleep(Program.Settings.Int("reply-delay"));
            try
            {
                lock (sendLock) stream.Write(f, 0, f.Length);
                Program.Log(Name + " -> " + w.Protocol + " (" + (f.Length - 8) + " bytes)");
            }
            catch (Exception e) { Program.Log(Name + " send " + w.Protocol + " failed: " + e.Message); Close(); }
        }

        public void Close()
        {
            Closed = true;
            try { client.Close(); } catch (Exception) { }
        }

        /// <summary>Reads one request frame; false when the client has gone.</summary>
        public bool Read(out int protocol, out byte[] payload, out byte counter)
        {
            protocol = 0; payload = null; counter = 0;
            byte[] head = ReadExactly(4);
            if (head == null) return false;
            int length = BitConverter.ToInt32(head, 0);
            if (length < 9 || length > 1 << 20) throw new InvalidDataException("bad frame length " + length);
            byte[] rest = ReadExactly(length - 4);
            if (rest == null) return false;
            protocol = BitConverter.ToInt32(rest, 0);
            payload = new byte[length - 9];
            Array.Copy(rest, 4, payload, 0, payload.Length);
            counter = rest[rest.Length - 1];
            return true;
        }

        byte[] ReadExactly(int n)
        {
            var b = new byte[n];
            for (int got = 0; got < n;)
            {
                int r = stream.Read(b, got, n - got);
                if (r <= 0) return null;
                got += r;
            }
            return b;
        }
    }

    public class TcpServer
    {
        readonly Settings settings;
        readonly State state;
        readonly Dictionary<int, Action<Session, Reader>> table = new Dictionary<int, Action<Session, Reader>>();
        readonly List<Session> sessions = new List<Session>();
        int nextId;

        public TcpServer(Settings settings, State state)
        {
            this.settings = settings;
            this.state = state;
            // The table: every static method marked [Handles(id)] in this assembly, signature (Session, Reader).
            foreach (Type t in typeof(TcpServer).Assembly.GetTypes())
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    foreach (HandlesAttribute h in m.GetCustomAttributes(typeof(HandlesAttribute), false))
                        table.Add(h.Protocol, (Action<Session, Reader>)Delegate.CreateDelegate(typeof(Action<Session, Reader>), m));
        }

        public void Start()
        {
            var listener = new TcpListener(IPAddress.Loopback, settings.Int("tcp-port"));
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient c = listener.AcceptTcpClient();
                    c.NoDelay = true;
                    var s = new Session(Interlocked.Increment(ref nextId), c);
                    lock (sessions) sessions.Add(s);
                    new Thread(() => Serve(s)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            new Thread(KeepAlive) { IsBackground = true }.Start();
        }

        void Serve(Session s)
        {
            Program.Log(s.Name + " connected");
            try
            {
                int protocol; byte[] payload; byte counter;
                while (s.Read(out protocol, out payload, out counter))
                {
                    s.LastHeard = DateTime.UtcNow;
                    // The counter is UserMgr.MsgCount++ (reset to 0 before each login request); a gap is only logged.
                    if (s.ExpectedCounter >= 0 && counter != s.ExpectedCounter && counter != 0)
                        Program.Log(s.Name + " counter " + counter + ", expected " + s.ExpectedCounter);
                    s.ExpectedCounter = (counter + 1) & 0xFF;
                    Action<Session, Reader> handler;
                    if (!table.TryGetValue(protocol, out handler))
                    {
                        Program.Log(s.Name + " <- " + protocol + " (" + payload.Length + " bytes): no handler, not answered");
                        continue;
                    }
                    Program.Log(s.Name + " <- " + protocol + " (" + payload.Length + " bytes)");
                    try
                    {
                        lock (state) handler(s, new Reader(payload));
                    }
                    catch (EndOfStreamException e)
                    {
                        Program.Log(s.Name + " request " + protocol + " malformed: " + e.Message);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is ObjectDisposedException)
            {
                Program.Log(s.Name + " " + e.Message);
            }
            lock (state) state.Logout(s);
            lock (sessions) sessions.Remove(s);
            s.Close();
            Program.Log(s.Name + " disconnected");
        }

        // Pushes EH_ALIVE_REQ (150) to every session; NetControl answers 151. A session that sent nothing for three
        // intervals (the client sends 617 every 5 s) is closed.
        void KeepAlive()
        {
            int seconds = settings.Int("alive-seconds");
            while (true)
            {
                Thread.Sleep(seconds * 1000);
                Session[] all;
                lock (sessions) all = sessions.ToArray();
                foreach (Session s in all)
                {
                    if ((DateTime.UtcNow - s.LastHeard).TotalSeconds > 3 * seconds)
                    {
                        Program.Log(s.Name + " silent, closing");
                        s.Close();
                    }
                    else s.Send(new Writer(150));
                }
            }
        }
    }
}
