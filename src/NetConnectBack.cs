/*
 * Uses the same connection, send loop and pool design as NetConnect, driven here from a debug GUI,
 * and parses received messages itself instead of forwarding them to the UI. Outgoing frames carry
 * a second type field and no counter: length, Type1, Type2, then the payload. Update dequeues one
 * received array per frame for AnalyseData. AnalyseData checks the length header against the
 * buffer, reads two IDs from offsets 4 and 8, copies the payload from offset 12, and lets the pair
 * of IDs pick a handler.
 */
using UnityEngine;
using System.Threading;
using System.Collections;
using System;
using LitJson;
using System.Text;

//use for client
public class NetConnectBack : MonoBehaviour
{

    private Thread thread2;
    private string ip;
    private int port;
    /// <summary>
    /// This class's statics are separate from NetConnect's, so each class holds its own socket and
    /// its own pools.
    /// </summary>
    public static MySocket mySocket;
    private static Thread thread;
    public static ArrayList get_MessageDataPoolAL;
    public static ArrayList send_MessageDataPoolAL;
    private static readonly object getPoolLock = new object();
    private static readonly object sendPoolLock = new object();
    public static bool isExistGame = false;
    //test use
    private string Content;
    // Use this for initialization
    void Awake()
    {
        mySocket = new MySocket();
        send_MessageDataPoolAL = new ArrayList();
    }
    void Start()
    {

        ip = "192.168.57.63";
        port = 16010;
        Content = " ";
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
                    // One message per frame; a throwing parse is logged and the message is still
                    // removed.
                    AnalyseData((byte[])get_MessageDataPoolAL[0]);
                }
                catch (Exception e)
                {
                    Debug.Log(e.ToString());
                }
                get_MessageDataPoolAL.RemoveAt(0);
            }
        }
    }
    //网络的连接
    public void ConnectEX(string ip, int port)
    {
        this.ip = ip;
        this.port = port;
        thread2 = new Thread(AysConnect);
        thread2.Start();
    }
    private void OnGUI()
    {
        // TextField returns the edited text, so assigning it back keeps the typed content across
        // frames.
        Content = GUILayout.TextField(Content);
        if (GUILayout.Button("link"))
        {
            // Connects with the address and port set in Start; every press starts another connect
            // thread.
            ConnectEX(ip, port);
        }
        if (GUILayout.Button("send"))
        {
        }
        if (GUILayout.Button("destory"))
        {
            // Requests the asynchronous disconnect straight from the GUI.
            OnDestory();
        }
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
            // As in NetConnect, the send loop starts only once a connect has succeeded.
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
        // Polls every 20 ms and exits once the socket reports disconnected.
        while (mySocket != null && mySocket.IsConnect())
        {
            lock (sendPoolLock)
            {
                if (send_MessageDataPoolAL != null && send_MessageDataPoolAL.Count != 0)
                {
                    // Head-first removal keeps queued messages in the order they were added.
                    mySocket.Async_Send((byte[])send_MessageDataPoolAL[0], CallBack_Send);
                    send_MessageDataPoolAL.RemoveAt(0);
                }
            }
            Thread.Sleep(20);
        }
    }
    void OnDestory()
    {
        Disconnect();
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
            // Stops the send thread only on a successful close; other results are just logged.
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
            PutGetMessageToPool(byteMessage);
        }
    }

    //以下为主要内容

    public void SendMessageEX1(int type1, byte[] data)
    {
        if (mySocket != null)
        {
            // Unlike NetConnect's static version, this needs an instance, yet it writes to the
            // static pool shared by all instances.
            PutMessageToPool(type1, data);
        }
    }

    //接受的数据加入消息池
    public static void PutGetMessageToPool(int type1, byte[] message)
    {
        // Frame layout: total length at 0–3, type at 4–7, payload from 12, and bytes 8–11 left
        // zero; a 10-byte message yields 22 bytes whose header says 22.
        byte[] temp2 = new byte[12 + message.Length];
        MySocket.MemCpy(temp2, MyDataFormatChange.intToByte(temp2.Length), 0, 4);
        MySocket.MemCpy(temp2, MyDataFormatChange.intToByte(type1), 4, 4);
        MySocket.MemCpy(temp2, message, 12, message.Length);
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
    public static byte[] PackageMyMessage(int Type1, byte[] data)
    {
        // Type2, the handle code and the check value are all passed as zero.
        return PackageMyMessage(Type1, 0, 0, 0, data);
    }
    public static byte[] PackageMyMessage(int Type1, int Type2, int uHandleCode, int uCheck, byte[] data)
    {
        // The header is 12 bytes: a length placeholder, then Type1, then Type2.
        byte[] message = MyDataFormatChange.ConnectBytes(MyDataFormatChange.intToByte(0), MyDataFormatChange.intToByte(Type1));
        message = MyDataFormatChange.ConnectBytes(message, MyDataFormatChange.intToByte(Type2));
        if (data != null)
        {
            message = MyDataFormatChange.ConnectBytes(message, data);
        }
        byte[] localIntBytes = new byte[4];
        // An 8-byte payload gives 12 + 8 = 20, written into bytes 0–3; no counter follows, so the
        // header equals the array length.
        localIntBytes = MyDataFormatChange.intToByte(message.Length);
        for (int i = 0; i < 4; i++)
        {
            message[i] = localIntBytes[i];
        }
        return message;
    }

    //解析消息
    void AnalyseData(byte[] byteMessage)
    {
        // Rejects anything shorter than the 12-byte header before any field is read from it.
        if (byteMessage == null || byteMessage.Length < 12)
        {
            Debug.Log("AnalyseData: message too short");
            return;
        }
        byte[] byteTemp = new byte[4];
        MySocket.MemCpy(byteTemp, byteMessage, 0, 4);
        int allMessageLenth = MyDataFormatChange.byteToInt(byteTemp);
        // The stated length must cover at least the header and fit in the array. Bytes past it are
        // ignored: a header of 20 in a 24-byte array gives an 8-byte payload, and the last 4 bytes
        // are unused.
        if (allMessageLenth < 12 || allMessageLenth > byteMessage.Length)
        {
            Debug.Log("AnalyseData: invalid message length " + allMessageLenth);
            return;
        }
        // Reads bytes 4–7 into the start of the reused 4-byte buffer; the next call reads bytes
        // 8–11 the same way.
        MySocket.MemCpy(byteTemp, byteMessage, 0, 4, 4);
        int MessageID1 = MyDataFormatChange.byteToInt(byteTemp);
        MySocket.MemCpy(byteTemp, byteMessage, 0, 8, 4);
        int MessageID2 = MyDataFormatChange.byteToInt(byteTemp);
        // The payload size is the stated length minus the 12 header bytes.
        byte[] messageData = new byte[allMessageLenth - 12];
        MySocket.MemCpy(messageData, byteMessage, 0, 12, allMessageLenth - 12);
        Debug.Log("ID1:  " + MessageID1 + "        ID2:  " + MessageID2 + "      dataLength:" + (allMessageLenth - 12));
        // Dispatch happens only when ID1 is 0: ID2 0 goes to MSG_Analyse_REG and ID2 1 to
        // MSG_Analyse_ONLINE, and any other pair gets only the log line above.
        switch (MessageID1)
        {
            case 0:
                {
                    switch (MessageID2)
                    {
                        case 0:
                            MSG_Analyse_REG(messageData);
                            break;
                        case 1:
                            MSG_Analyse_ONLINE(messageData);
                            break;
                    }
                }
                break;
        }
    }
    public void MSG_Analyse_REG(byte[] messageData)
    {
        
    }

    public void MSG_Analyse_ONLINE(byte[] messageData)
    {

    }

    //网络其他工具类
    public static string RemoveEmptyChar(string str)
    {
        // Truncates at the first NUL, so "ab\0cd" becomes "ab".
        int i = str.IndexOf("\0");
        if (i != -1)
        {
            str = str.Remove(i);
        }
        return str;
    }
    public static string GetString(byte[] byt)
    {
        // Decodes UTF-8 and strips the zero padding left by fixed-size fields.
        return RemoveEmptyChar(Encoding.UTF8.GetString(byt));
    }
    public void Disconnect()
    {
        // The result is handled in CallBack_DisConnect.
        mySocket.Async_Disconnect(CallBack_DisConnect);
    }
    
}
