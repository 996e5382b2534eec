/*
 * Checks the Message field codec, the ClientSocket wire format against a loopback TCP listener,
 * and the request and response bookkeeping that runs in a Unity host frame. The socket test uses
 * the shared Singleton<ClientSocket> and the UserMgr message counter, so it closes the client in a
 * finally block. The request test clears the client's request and response lists afterwards
 * because they are shared state too.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

public class CoreTests
{
    [Fact]
    public void EveryFieldTypeRoundTripsThroughRefAndOutPops()
    {
        Message m = new Message(700, 9);
        m.Push((byte)200).Push((sbyte)-5).Push((short)-300).Push((ushort)60000).Push(-70000).Push(4000000000u)
         .Push(-5000000000L).Push(9000000000000000000UL).Push(1.5f).Push(-2.25).Push("舞者").Push(42);
        m.PushEnd(false);

        byte b = 0; sbyte sb = 0; short s = 0; ushort us = 0; int i = 0; uint ui = 0;
        long l = 0; ulong ul = 0; float f = 0; double d = 0; string str = string.Empty; int last = 0;
        // Clear() returns the read position to the first field, which the asserts below depend on;
        // each Pop then takes its width from the variable's type.
        m.Clear().Pop(ref b).Pop(ref sb).Pop(ref s).Pop(ref us).Pop(ref i).Pop(ref ui)
         .Pop(ref l).Pop(ref ul).Pop(ref f).Pop(ref d).Pop(ref str).Pop(ref last);
        // Comparing boxed objects checks the type as well as the value, so a field popped at the
        // wrong width fails here.
        Assert.Equal(new object[] { (byte)200, (sbyte)-5, (short)-300, (ushort)60000, -70000, 4000000000u, -5000000000L, 9000000000000000000UL, 1.5f, -2.25, "舞者", 42 },
                     new object[] { b, sb, s, us, i, ui, l, ul, f, d, str, last });

        // The out form reads the same fields, choosing each width from the variable's type.
        m.Clear().Pop(out byte ob).Pop(out sbyte osb).Pop(out short os).Pop(out ushort ous).Pop(out int oi).Pop(out uint oui)
         .Pop(out long ol).Pop(out ulong oul).Pop(out float of).Pop(out double od).Pop(out string ostr).Pop(out int olast);
        Assert.Equal(new object[] { b, sb, s, us, i, ui, l, ul, f, d, str, last },
                     new object[] { ob, osb, os, ous, oi, oui, ol, oul, of, od, ostr, olast });
    }

    [Fact]
    public void ClientSocketFramesMatchTheWireFormatBothWays()
    {
        // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            ClientSocket client = Singleton<ClientSocket>.instance;
            // The connect runs asynchronously; AcceptTcpClient blocks until it arrives, and the
            // loop below waits up to 500 × 10 ms for the client to report itself connected.
            client.ConnectAsync("127.0.0.1", port);
            using (TcpClient server = listener.AcceptTcpClient())
            {
                NetworkStream stream = server.GetStream();
                // A read timeout makes a missing frame throw instead of hanging the test.
                stream.ReadTimeout = 5000;
                for (int t = 0; t < 500 && !client.IsConnected(); t++) Thread.Sleep(10);

                // Client to server: i32 length (whole frame), i32 major+minor, payload, counter byte.
                UserMgr.getInstance.MsgCount = 7;
                client.SendMessage(600, 2, "ab", 5, (byte)9);
                // 17 = 4 length + 4 protocol (600 + 2 = 602 = 0x025A, little-endian) + "ab" with
                // its zero terminator + int 5 + byte 9 + counter 7.
                byte[] expected = { 17, 0, 0, 0, 0x5A, 0x02, 0, 0, (byte)'a', (byte)'b', 0, 5, 0, 0, 0, 9, 7 };
                byte[] sent = new byte[expected.Length];
                // Read can return fewer bytes than asked for, so it loops until the whole frame is
                // in.
                for (int read = 0; read < sent.Length; )
                    read += stream.Read(sent, read, sent.Length - read);
                Assert.Equal(expected, sent);

                // Server to client: i32 length, i32 protocol, payload; no counter.
                byte[] reply = { 13, 0, 0, 0, 0x5B, 0x02, 0, 0, 0, 0, 0, 0, 1 };
                while (client.message != null) { }   // frames an earlier test left queued
                stream.Write(reply, 0, reply.Length);
                Message received = null;
                for (int t = 0; t < 500 && received == null; t++) { Thread.Sleep(10); received = client.message; }
                Assert.NotNull(received);
                // The received message keeps the whole frame, length header included.
                Assert.Equal(reply, received.message);
                Assert.Equal(603, received.protocol);
                // After Clear() the reads start at the payload, past the length and protocol.
                received.Clear().Pop(out int ret).Pop(out byte flag);
                Assert.Equal(0, ret);
                Assert.Equal(1, flag);
                client.Close();                   // before the server's end, which the client would also close on
                client.SendMessage(new Message(600, 2));   // after the close: nothing is sent
            }
        }
        finally
        {
            // Closing again here keeps the shared client from staying connected when an assert
            // above throws.
            Singleton<ClientSocket>.instance.Close();
            listener.Stop();
        }
    }

    // A request waits (the response list) until its answer comes, also when the same answer came before.
    [Fact]
    public void RequestWaitsForItsAnswerAfterAnEarlierOne()
    {
        TestRepo.FreshClient();
        ClientSocket client = Singleton<ClientSocket>.instance;
        new UnityEngine.GameObject("net").AddComponent<ClientBehaviour>().AddPostEventHandler(600, 3, m => { });
        try
        {
            // The second frame runs with no new message, so 603 can only come from the answer
            // delivered in the first frame.
            Msg.message = new Message(600, 3);   // the answer, a first time
            UnityEngine.Host.Frame(1 / 30f);
            Msg.message = null;
            client.requestList.Add(602);         // asked again
            UnityEngine.Host.Frame(1 / 30f);
            Assert.Contains(603, client.responseList);
        }
        finally { client.requestList.Clear(); client.responseList.Clear(); }
    }
}
