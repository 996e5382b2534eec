/*
 * Runs the client connection as a Unity component. ConnectEX starts a thread that calls
 * Async_Connect with a connect callback and a receive callback. On success, the connect callback
 * starts a second thread that sends the oldest entry of the static send pool every 20 ms while the
 * socket reports connected. Callers queue outgoing data through the static SendMessageEX or
 * PutMessageToPool, which frame it with a length header, a type and a one-byte counter. Received
 * byte arrays go into the static receive pool, and Update takes one per frame and hands it to the
 * UI root object, so both pools are shared between socket threads and the main thread.
 */
using UnityEngine;
using System.Threading;
using System.Collections;
using System;
using LitJson;
using System.Text;

//use for client
public class NetConnect : MonoBehaviour
{
    
    private Thread thread2;
    private string ip;
    private int port;
    /// <summary>
    /// Static so the static enqueue methods can check it; it is created in Awake, before any
    /// connect.
    /// </summary>
    public static MySocket mySocket;
    private static Thread thread;
    /// <summary>
    /// Not created in Awake: whichever PutGetMessageToPool runs first creates it, which is why
    /// Update tests it for null.
    /// </summary>
    public static ArrayList get_MessageDataPoolAL;
    public static ArrayList send_MessageDataPoolAL;
    private static readonly object getPoolLock = new object();
    private static readonly object sendPoolLock = new object();
    //new add game object
    GameObject RootUI;
    public static bool isExistGame = false;

	// Use this for initialization
	void Awake ()
	{
        mySocket = new MySocket();
        send_MessageDataPoolAL = new ArrayList();
        // Looked up by object name once; AnalyseData forwards every received message to this
        // object.
        RootUI = GameObject.Find("UI Root (2D)");
	}
    void Start()
    {

        ip = "192.168.57.63";
        port = 16010;
        MsgCount = 0;
        
    }

    void Update()
    {
        //receive
        lock (getPoolLock)
        {
            if (get_MessageDataPoolAL != null && get_MessageDataPoolAL.Count != 0)
            {
                try
                {
                    // Only the head message is handled each frame, so a burst of N messages takes N
                    // frames to drain.
                    AnalyseData((byte[])get_MessageDataPoolAL[0]);
                }
                catch (Exception e)
                {
                    Debug.Log(e.ToString());
                }
                // The removal sits outside the try, so a message whose handling throws is logged and
                // dropped instead of being retried every frame.
                get_MessageDataPoolAL.RemoveAt(0);
            }
        }
    }
    //网络的连接
    public void ConnectEX(string ip, int port)
    {
        this.ip = ip;
        this.port = port;
        // Connecting runs off the main thread so the connect call does not stall Update.
        thread2 = new Thread(AysConnect);
        thread2.Start();
    }
    private void AysConnect()
    {
        mySocket.Async_Connect(ip, port, CallBack_Connect, CallBack_Receive);
    }
    

    //连接成功的时候会自动开启一个线程一直输出内容,监听pool
    private void CallBack_Connect(bool s, MySocket.Erro_Socket errorcode, string exception)
    {
 
        if (errorcode == MySocket.Erro_Socket.Connect_Erro_Succ)
        {
            // The send loop exists only after a successful connect; messages queued earlier wait
            // in the pool and go out once it starts.
            thread = new Thread(LoopSendMessage);
            thread.Start();
            Debug.Log("connOK");
        }
        else
        {
            Debug.Log("CallBack_Connect" + s + errorcode.ToString() + exception);
        }
    }
    private void CallBack_Send(bool s, MySocket.Erro_Socket errorcode, string exception)
    {
        if (errorcode != MySocket.Erro_Socket.Send_Erro_Succ)
        {
            Debug.Log("CallBack_Send" + s + errorcode.ToString() + exception);
        }
    }
    //取出消息队列中的最前面消息并发送它
    private void LoopSendMessage()
    {
        // Polls rather than waits, so a queued message can sit up to about 20 ms; the loop ends
        // once IsConnect returns false or the socket is cleared.
        while (mySocket != null && mySocket.IsConnect())
        {
            lock (sendPoolLock)
            {
                if (send_MessageDataPoolAL != null && send_MessageDataPoolAL.Count != 0)
                {
                    // Reading index 0 and then removing it keeps first-in first-out order; the send
                    // completes asynchronously and CallBack_Send logs only failures.
                    mySocket.Async_Send((byte[])send_MessageDataPoolAL[0], CallBack_Send);
                    send_MessageDataPoolAL.RemoveAt(0);
                }
            }
            Thread.Sleep(20);
        }
    }
    void OnDestroy()
    {
        Disconnect();
    }
    //断开连接
    private void CallBack_DisConnect(bool s, MySocket.Erro_Socket errorcode, string exception)
    {
        if (thread != null && errorcode == MySocket.Erro_Socket.Close_Erro_Succ)
        {
            // The send thread is stopped only when the close reports success; otherwise the error
            // is logged and the loop runs until IsConnect turns false.
            thread.Abort();
        }
        else
        {
            Debug.Log("CallBack_DisConnect" + s + errorcode.ToString() + exception);
        }
    }

    //响应消息事件
    private void CallBack_Receive(bool s, MySocket.Erro_Socket errorcode, string exception, byte[] byteMessage, string strMessage)
    {
        if (errorcode != MySocket.Erro_Socket.Recv_Erro_Succ)
        {
            Debug.Log("CallBack_Receive" + s + errorcode.ToString() + exception + strMessage);
        }
        else
        {
            // Only successful receives reach the pool, and the raw bytes are queued unchanged for
            // Update.
            PutGetMessageToPool(byteMessage);
        }
    }

    //以下为主要内容


    public static void SendMessageEX(int type1, byte[] data)
    {
        if (mySocket != null)
        {
            // When the socket has not been created yet, the message is dropped without any log.
            PutMessageToPool(type1, data);
        }
    }
    
    //接受的数据加入消息池
    public static void PutGetMessageToPool(int type1, byte[] message)
    {
        // Builds a receive-format frame for a locally produced message: total length in bytes 0–3,
        // type in 4–7, payload from offset 20, and bytes 8–19 left zero. A 10-byte message gives a
        // 30-byte array whose header says 30.
        byte[] temp2 = new byte[20 + message.Length];
        MySocket.MemCpy(temp2, MyDataFormatChange.intToByte(temp2.Length), 0, 4);
        MySocket.MemCpy(temp2, MyDataFormatChange.intToByte(type1), 4, 4);
        MySocket.MemCpy(temp2, message, 20, message.Length);
        lock (getPoolLock)
        {
            if (get_MessageDataPoolAL == null)
            {
                get_MessageDataPoolAL = new ArrayList();
            }
            get_MessageDataPoolAL.Add(temp2);
        }
    }
    private void PutGetMessageToPool(byte[] get_Message)
    {
        lock (getPoolLock)
        {
            if (get_MessageDataPoolAL == null)
            {
                get_MessageDataPoolAL = new ArrayList();
            }
            get_MessageDataPoolAL.Add(get_Message);
        }
    }
    //发送的数据加入消息池
    public static void PutMessageToPool(int type1, byte[] data)
    {
        lock (sendPoolLock)
        {
            if (send_MessageDataPoolAL == null)
            {
                send_MessageDataPoolAL = new ArrayList();
            }
            send_MessageDataPoolAL.Add(PackageMyMessage(type1, data));
            Debug.Log("poolCall:" + send_MessageDataPoolAL.Count);
        }
    }

    //包装消息
    static byte MsgCount;
    /// <summary>
    /// Shorthand for a frame with zero handle and check values; each call also consumes one value
    /// of the shared MsgCount.
    /// </summary>
    public static byte[] PackageMyMessage(int Type1, byte[] data)
    {
        return PackageMyMessage(Type1, 0, 0, data);
    }

    public static byte[] PackageMyMessage(int Type1, int uHandleCode, int uCheck, byte[] data)
    {
        // Starts with a zero int as a placeholder for the length, followed by the type.
        byte[] message = MyDataFormatChange.ConnectBytes(MyDataFormatChange.intToByte(0), MyDataFormatChange.intToByte(Type1));
        if (data != null)
        {
            message = MyDataFormatChange.ConnectBytes(message, data);
        }
        byte[] localIntBytes = new byte[4];
        // Overwrites the placeholder with the length of header plus payload: a 6-byte payload
        // gives 4 + 4 + 6 = 14.
        localIntBytes = MyDataFormatChange.intToByte(message.Length);
        for (int i = 0; i < 4; i++)
        {
            message[i] = localIntBytes[i];
        }

        // The counter byte is appended after the length was written, so it is not counted: the
        // 14-byte example becomes 15 bytes with a header of 14. MsgCount is a byte, so it wraps
        // from 255 back to 0.
        message = MyDataFormatChange.ConnectBytes(message, MyDataFormatChange.byteToBytes(MsgCount++));

        return message;
    }
    

    //解析消息
    void AnalyseData(byte[] byteMessage)
    {
        
            // Unity's SendMessage calls a method named ParaseMsg on RootUI's components; if RootUI
            // was not found, the resulting exception is logged by Update.
            RootUI.SendMessage("ParaseMsg", byteMessage);
    }

    //网络其他工具类
    public static string RemoveEmptyChar(string str)
    {
        // Cuts the string at its first NUL, so "ab\0cd" becomes "ab"; a string without a NUL is
        // returned unchanged.
        int i = str.IndexOf("\0");
        if (i != -1)
        {
            str = str.Remove(i);
        }
        return str;
    }
    public static string GetString(byte[] byt)
    {
        // Decodes UTF-8 and then drops the zero padding that follows the text in fixed-size byte
        // fields.
        return RemoveEmptyChar(Encoding.UTF8.GetString(byt));
    }
    public void Disconnect()
    {
        // Completion arrives in CallBack_DisConnect, which stops the send thread on success.
        mySocket.Async_Disconnect(CallBack_DisConnect);
    }

    
}
