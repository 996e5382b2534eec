/*
 * Builds and reads the binary packets exchanged with the server. An outgoing packet is filled with
 * Push, and PushEnd then lays it out as a 4-byte total length, the 4-byte protocol (major +
 * minor), the pushed payload and one trailing counter byte. An incoming packet is rebuilt from the
 * receive buffer of ClientSocket with its length prefix in front. Pop reads values from offset 8
 * onward.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;

public class Message
{
    /// <summary>
    /// Stays null until PushEnd runs or until the receiving constructor fills it. protocol checks
    /// this to decide where it reads from.
    /// </summary>
    public byte[] message;
    private int _major;
    private int _minor;
    private int _protocol;
    private List<byte> _messageList = new List<byte>();
    /// <summary>
    /// The read position for Pop. It starts at 8, just after the length and protocol fields.
    /// </summary>
    private int _pop = 8;
    public delegate void EventHandler(Message message);


    #region 构造函数
    public Message() : this(0, 0) { }
    /// <summary>
    /// Used for received packets. length includes the 4 prefix bytes, and buffer holds the rest, so
    /// the copy starts at offset 4 and copies at most length - 4 bytes.
    /// </summary>
    public Message(int length, byte[] buffer)
    {
        message = new byte[length];
        Array.Copy(BinaryDigit.GetBytes(length), message, 4);
        Array.Copy(buffer, 0, message, 4, Math.Min(length - 4, buffer.Length));
    }

    /// <summary>
    /// major and minor are kept only in fields. No bytes exist until PushEnd.
    /// </summary>
    public Message(int major, int minor)
    {
        this.major = major;
        this.minor = minor;
    }
    #endregion
    #region 公开方法

    /// <summary>
    /// 主分类号
    /// </summary>
    public int major
    {
        get { return _major; }
        set { _major = value; }
    }

    /// <summary>
    /// 次分类号
    /// </summary>
    public int minor
    {
        get { return _minor; }
        set { _minor = value; }
    }

    /// <summary>
    /// 分类号（主+次）
    /// </summary>
    public int protocol
    {
        get
        {
            // Once bytes exist, the protocol comes from bytes 4 to 7 and not from the fields. For
            // a received packet, major and minor stay 0.
            if (message != null && message.Length >= 8)
            {
                BinaryDigit.GetValue(ref _protocol, message, 4);
            }
            else
            {
                _protocol = major + minor;
            }
            return _protocol;
        }
        set
        {
            _protocol = value;
            // Writes the new value into the packet too, so the bytes and the field stay the same.
            if (message != null && message.Length >= 8)
            {
                Array.Copy(BinaryDigit.GetBytes(_protocol), 0, message, 4, 4);
            }
        }
    }

    /// <summary>
    /// 推入
    /// </summary>
    /// <param name="obj">需要发送的数据</param>
    public Message Push(object obj)
    {
        if (obj is string)
        {
            // Strings are UTF-8 with a terminating zero byte, which Pop uses to find where the
            // string ends.
            _messageList.AddRange(Encoding.UTF8.GetBytes((string)obj + "\0"));
            // Every string push also overwrites ClientSocket.NickName with the same text in
            // Encoding.Default.
            Singleton<ClientSocket>.instance.NickName = Encoding.Default.GetBytes((string)(obj) + "\0");
        }
        else
        {
            _messageList.AddRange(BinaryDigit.GetBytes(obj));
        }
        return this;
    }

    /// <summary>
    /// 推入完成，构造成可送信的包
    /// </summary>
    public Message PushEnd(bool tcp = true)
    {
        // Payload plus 9 bytes. For example, an 8-byte payload gives 17: length at 0 to 3,
        // protocol at 4 to 7, payload at 8 to 15, and the counter at 16.
        int length = _messageList.Count + 9;
        message = new byte[length];
        Array.Copy(BinaryDigit.GetBytes(length), message, 4);
        Array.Copy(BinaryDigit.GetBytes(major + minor), 0, message, 4, 4);
        Array.Copy(_messageList.ToArray(), 0, message, 8, _messageList.Count);
        // For TCP the last byte takes UserMgr's running message count, which is then incremented.
        // Otherwise it is 0.
        message[length - 1] = (byte)(tcp ? UserMgr.getInstance.MsgCount++ : 0);

        Singleton<LogManager>.instance.DebugLog((major + minor) + "send");
        return this;
    }
    public Message Pop<T>(ref T obj)
    {
        if (obj is string)
        {
            // The string path runs only when obj already holds a string, so callers pass in an
            // initialised string. The value ends at the next zero byte, and the cursor moves past
            // that zero.
            var count = Array.IndexOf(message, (byte)'\0', _pop) - _pop;
            obj = (T)(object)Encoding.UTF8.GetString(message, _pop, count);
            _pop += (count + 1);
        }
        else
        {
            // BinaryDigit reports how many bytes it read, and the cursor moves on by that amount.
            _pop += BinaryDigit.GetValue(ref obj, message, _pop);
        }
        return this;
    }

    public Message Clear()
    {
        _messageList.Clear();
        // Resets reading to the start of the payload, so a handler can Pop from the beginning
        // whatever has been read before.
        _pop = 8;
        return this;
    }
    #endregion
}
