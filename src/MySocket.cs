/*
 * Wraps one IPv4 TCP socket with callback-style connect, send, receive and close. Async_Connect
 * stores the connect and receive callbacks and must run before Async_Send, which uses the socket
 * it creates. A successful connect reports through the connect callback and then starts a receive
 * loop: each completed read is copied out of one shared buffer, handed on as bytes and UTF-8 text,
 * and the next read is started. A failed or zero-length read reports a failure and ends the loop,
 * while sends and closes report through the callback passed to each call.
 */
using System;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Plain asynchronous TCP client used by NetConnect/NetConnectBack. Results come back through the
/// callbacks on socket threads; each received chunk is handed over as it arrives.
/// </summary>
public class MySocket
{
    public enum Erro_Socket
    {
        Connect_Erro_Succ,
        Connect_Erro_Fail,
        Send_Erro_Succ,
        Send_Erro_Fail,
        Recv_Erro_Succ,
        Recv_Erro_Fail,
        Close_Erro_Succ,
        Close_Erro_Fail
    }

    public delegate void SocketCallBack(bool success, Erro_Socket error, string exception);
    public delegate void ReceiveCallBack(bool success, Erro_Socket error, string exception, byte[] byteMessage, string strMessage);

    private Socket _socket;
    private SocketCallBack _onConnect;
    private ReceiveCallBack _onReceive;
    /// <summary>
    /// Every read shares this buffer, and the next read starts only after the previous bytes are
    /// copied out, so no chunk is overwritten before it is handed on.
    /// </summary>
    private readonly byte[] _buffer = new byte[4096];

    public bool IsConnect()
    {
        return _socket != null && _socket.Connected;
    }

    public void Async_Connect(string ip, int port, SocketCallBack onConnect, ReceiveCallBack onReceive)
    {
        _onConnect = onConnect;
        _onReceive = onReceive;
        try
        {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // The socket travels as the async state, so OnConnected ends the same socket it began
            // on even if a later Async_Connect replaces _socket.
            _socket.BeginConnect(ip, port, OnConnected, _socket);
        }
        catch (Exception e)
        {
            // Errors raised while starting the connect are reported at once on the caller's
            // thread.
            onConnect(false, Erro_Socket.Connect_Erro_Fail, e.Message);
        }
    }

    private void OnConnected(IAsyncResult result)
    {
        Socket socket = (Socket)result.AsyncState;
        try
        {
            socket.EndConnect(result);
        }
        catch (Exception e)
        {
            _onConnect(false, Erro_Socket.Connect_Erro_Fail, e.Message);
            return;
        }
        _onConnect(true, Erro_Socket.Connect_Erro_Succ, string.Empty);
        // Reading begins only after the success report.
        BeginReceive(socket);
    }

    private void BeginReceive(Socket socket)
    {
        try
        {
            socket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, OnReceived, socket);
        }
        catch (Exception e)
        {
            _onReceive(false, Erro_Socket.Recv_Erro_Fail, e.Message, null, null);
        }
    }

    private void OnReceived(IAsyncResult result)
    {
        Socket socket = (Socket)result.AsyncState;
        int count;
        try
        {
            count = socket.EndReceive(result);
        }
        catch (Exception e)
        {
            _onReceive(false, Erro_Socket.Recv_Erro_Fail, e.Message, null, null);
            return;
        }
        if (count <= 0)
        {
            // The other side closed the connection.
            _onReceive(false, Erro_Socket.Recv_Erro_Fail, "connection closed", null, null);
            return;
        }
        byte[] data = new byte[count];
        Array.Copy(_buffer, data, count);
        // A chunk may end inside a multi-byte UTF-8 character, so strMessage can differ from
        // decoding the whole stream at once.
        _onReceive(true, Erro_Socket.Recv_Erro_Succ, string.Empty, data, Encoding.UTF8.GetString(data));
        BeginReceive(socket);
    }

    public void Async_Send(byte[] data, SocketCallBack onSend)
    {
        try
        {
            _socket.BeginSend(data, 0, data.Length, SocketFlags.None, result =>
            {
                try
                {
                    _socket.EndSend(result);
                    onSend(true, Erro_Socket.Send_Erro_Succ, string.Empty);
                }
                catch (Exception e)
                {
                    onSend(false, Erro_Socket.Send_Erro_Fail, e.Message);
                }
            }, null);
        }
        catch (Exception e)
        {
            // This also catches a send made before any connect, while _socket is still null.
            onSend(false, Erro_Socket.Send_Erro_Fail, e.Message);
        }
    }

    public void Async_Disconnect(SocketCallBack onDisconnect)
    {
        try
        {
            if (_socket != null)
            {
                // Shutdown is skipped for an unconnected socket; Close still runs, and success is
                // reported even when no socket was ever made.
                if (_socket.Connected)
                {
                    _socket.Shutdown(SocketShutdown.Both);
                }
                _socket.Close();
            }
            onDisconnect(true, Erro_Socket.Close_Erro_Succ, string.Empty);
        }
        catch (Exception e)
        {
            onDisconnect(false, Erro_Socket.Close_Erro_Fail, e.Message);
        }
    }

    /// <summary>Copies length bytes of src to dst at dstOffset.</summary>
    public static void MemCpy(byte[] dst, byte[] src, int dstOffset, int length)
    {
        // The destination comes first, so MemCpy(dst, src, 2, 3) writes src[0..2] into dst[2..4].
        Array.Copy(src, 0, dst, dstOffset, length);
    }

    /// <summary>Copies length bytes of src from srcOffset to dst at dstOffset.</summary>
    public static void MemCpy(byte[] dst, byte[] src, int dstOffset, int srcOffset, int length)
    {
        Array.Copy(src, srcOffset, dst, dstOffset, length);
    }
}
