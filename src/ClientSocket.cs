/*
 * Owns the single TCP connection to the game server. It opens the connection asynchronously, sends
 * built Message packets, and on the socket callback threads splits the incoming byte stream into
 * Message objects. Incoming data is read as a 4-byte length followed by the rest of the packet.
 * Each complete packet is enqueued under a lock and handed out one at a time through the message
 * property, which Msg polls from the main thread. canSend makes a new send wait for the previous
 * one before the one shared send argument object is reused. Sent protocols are recorded in
 * requestList. Together with responseList and preparing, they decide whether SwitchWaiting shows
 * the waiting panel.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;

/// <summary>
/// 客户端Socket（由网络调用）
/// </summary>
public class ClientSocket : Singleton<ClientSocket>
{
    /// <summary>
    /// Holds the last connect status text, set when a connect starts and to the SocketError name
    /// when it completes.
    /// </summary>
    public string debug;
    public string log;
    public string protocol;
    /// <summary>
    /// Overwritten by Message.Push with the Encoding.Default bytes of every string pushed into any
    /// message.
    /// </summary>
    public byte[] NickName;
    /// <summary>
    /// 静止
    /// </summary>
    public bool still;
    /// <summary>
    /// 后台 
    /// </summary>
    public bool background;
    /// <summary>
    /// While true it counts as waiting, like a pending request. The next SendMessage sets it back
    /// to false.
    /// </summary>
    public bool preparing;

    /// <summary>
    /// 接收类型
    /// </summary>
    private enum RecieveType
    {
        /// <summary>
        /// Reading the 4-byte length prefix.
        /// </summary>
        Length,
        /// <summary>
        /// Reading the rest of the packet, _messageLength - 4 bytes.
        /// </summary>
        Message
    }

    /// <summary>
    /// 等待中
    /// </summary>
    private bool _waiting;
    /// <summary>
    /// The panel visibility that SwitchWaiting last recorded. In the preload scene, waitingState
    /// replaces it with the current waiting value.
    /// </summary>
    private bool _waitingState;
    /// <summary>
    /// Whether the panel was already visible before waiting opened it. When it was, SwitchWaiting
    /// leaves it open when waiting ends.
    /// </summary>
    private bool _waitingLastState;
    private bool _waitingClose;

    /// <summary>
    /// socket对象
    /// </summary>
    private Socket _socket;
    /// <summary>
    /// 异步事件参数（发送）
    /// </summary>
    private SocketAsyncEventArgs _sendAsyncEventArgs;
    /// <summary>
    /// 异步事件参数（接收）
    /// </summary>
    private SocketAsyncEventArgs _recieveAsyncEventArgs;

    /// <summary>
    /// 消息接受队列
    /// </summary>
    private Queue<Message> _messageQueue = new Queue<Message>();

    /// <summary>
    /// SendMessage sets this to false before sending, and SendCompleted sets it to true after a
    /// successful send.
    /// </summary>
    bool canSend = true;
    /// <summary>
    /// Holds the unit being received, either the 4 prefix bytes or the packet body. It grows as
    /// data arrives.
    /// </summary>
    private byte[] msgBuffer;
    /// <summary>
    /// The number of bytes of the current unit received so far. It is reset to 0 when a unit is
    /// complete.
    /// </summary>
    private int bytesTransferred;
    /// <summary>
    /// Stored by ConnectAsyncUntilSuccess(address, port) so that the overload without parameters
    /// can connect again to the same server.
    /// </summary>
    private string _address;
    private int _port;

    /// <summary>
    /// 请求队列
    /// </summary>
    public List<int> requestList = new List<int>();
    /// <summary>
    /// 响应队列
    /// </summary>
    public List<int> responseList = new List<int>();

    #region C#里的属性（C#的一个特点）

    /// <summary>
    /// 是否需要等待状态
    /// </summary>
    private bool waiting
    {
        // Reading this property has a side effect: when the socket is down, all pending requests
        // and responses and the waiting flags are cleared first. So after a disconnect the result
        // depends only on preparing.
        get
        {
            // 如果断线了则不等待
            if (!IsConnected())
            {
                requestList.Clear();
                responseList.Clear();
                _waiting = _waitingState = _waitingLastState = false;
            }
            // 预请求|请求未响应会执行等待状态
            return (preparing || requestList.Count > 0 || responseList.Count > 0) &&
                (HideSceneLoad.instance == null || !HideSceneLoad.instance.gameObject.activeInHierarchy);
        }
    }

    /// <summary>
    /// 是否需要等待状态】
    /// </summary>
    public bool waitingState
    {
        get
        {
            // Entering the preload scene always cancels a previous waitingClose, so waiting can
            // show again there.
            if (Application.loadedLevelName == Singleton<Config>.instance.statePreload)
            {
                waitingClose = false;
            }
            // 不需要打开则不执行
            if (!Singleton<GlobalManager>.instance.waitingOpen || waitingClose) { return false; }

            // 如果断线了则不等待
            if (!IsConnected())
            {
                requestList.Clear();
                responseList.Clear();
                _waiting = _waitingState = _waitingLastState = false;
            }

            if (Application.loadedLevelName == Singleton<Config>.instance.statePreload)
            {
                // In the preload scene the stored state follows the live value and does not keep
                // whatever SwitchWaiting last recorded.
                _waitingState = waiting;
            }
            // True if the panel was last recorded as visible or if something is still pending.
            return _waitingState  || waiting;
        }
    }

    /// <summary>
    /// 是否需要关闭等待状态
    /// </summary>
    public bool waitingClose
    {
        get { return _waitingClose; }
        set
        {
            // Only a change acts. Setting true clears every pending request and response, so the
            // panel has nothing to wait for.
            if (_waitingClose != value)
            {
                if (value)
                {
                    requestList.Clear();
                    responseList.Clear();
                    _waiting = _waitingState = _waitingLastState = false;
                }
                _waitingClose = value;
            }
        }
    }



    /// <summary>
    /// 切换等待状态
    /// </summary>
    /// <param name="panelWaiting">等待面板</param>
    public void SwitchWaiting(GameObject panelWaiting)
    {
        if (panelWaiting == null) { return; }

        // 不需要打开则不执行
        if (!Singleton<GlobalManager>.instance.waitingOpen || waitingClose) { return; }

        // While the HideSceneLoad object is active, the waiting panel is always hidden, and it is
        // not recorded as opened by someone else.
        if (HideSceneLoad.instance != null && HideSceneLoad.instance.gameObject.activeInHierarchy)
        {
            if (panelWaiting.activeInHierarchy)
            {
                _waitingLastState = false;
                panelWaiting.SetActive(false);
            }
        }
        else if (_waiting != waiting)
        {
            // Waiting has just started. Remember whether the panel was already open before showing
            // it.
            if (waiting)
            {
                _waitingLastState = panelWaiting.activeInHierarchy;
                panelWaiting.SetActive(waiting);
            }
            else if (!_waitingLastState)
            {
                // Waiting has just ended. The panel is hidden only if waiting opened it. A panel
                // that was open before stays open.
                panelWaiting.SetActive(_waitingLastState);
            }
            _waiting = waiting;
        }
        else if (waiting)
        {
            if (_waitingLastState)
            {
                // Still waiting. Once the panel is hidden, _waitingLastState becomes false and
                // stays false until waiting starts again.
                _waitingLastState = panelWaiting.activeInHierarchy;
            }
            panelWaiting.SetActive(waiting);
        }

        // Records the resulting visibility, which waitingState reports.
        _waitingState = panelWaiting.activeInHierarchy;
    }

    /// <summary>
    /// 异步事件参数（发送消息专用）
    /// </summary>
    private SocketAsyncEventArgs sendAsyncEventArgs
    {
        get
        {
            // Created once and reused for every send. That is why sends must wait on canSend.
            if (_sendAsyncEventArgs == null)
            {
                _sendAsyncEventArgs = new SocketAsyncEventArgs();
                _sendAsyncEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(SendCompleted);
            }
            return _sendAsyncEventArgs;
        }
    }

    /// <summary>
    /// 异步事件参数（接受消息专用）
    /// </summary>
    private SocketAsyncEventArgs recieveAsyncEventArgs
    {
        get
        {
            // Created lazily. Close sets the field to null, so each new connection gets a new
            // object.
            if (_recieveAsyncEventArgs == null)
            {
                _recieveAsyncEventArgs = new SocketAsyncEventArgs();
                _recieveAsyncEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(RecieveCompleted);
            }
            return _recieveAsyncEventArgs;
        }
    }

    /// <summary>
    /// 消息队列弹出的消息（先进先出）
    /// </summary>
    public Message message
    {
        get
        {
            // Each read removes the message it returns. The lock is needed because
            // RecieveCompleted enqueues on a socket callback thread.
            lock (_messageQueue) return _messageQueue.Count == 0 ? null : _messageQueue.Dequeue();
        }
    }
    #endregion

    #region 网络接口

    /// <summary>
    /// 异步连接端口
    /// </summary>
    /// <param name="address">IP地址</param>
    /// <param name="port">端口</param>
    /// <returns>成功标记</returns>
    public bool ConnectAsync(string address, int port)
    {
        debug = "Start Connect";
        canSend = true;
        // The framing parser is reset to expect a length prefix, because a new connection starts
        // at a packet boundary.
        _recieveType = RecieveType.Length;
        // 先关闭已有的socket连接（很重要）
        Close();
        // IPv4 only, because AddressFamily.InterNetwork is used. IPAddress.Parse throws on an
        // address string it cannot parse.
        _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        SocketAsyncEventArgs socketArgs = new SocketAsyncEventArgs();
        socketArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(address), port);
        socketArgs.Completed += new EventHandler<SocketAsyncEventArgs>(ConnectCompleted);
        // The return value is not a success flag. It is true when the connect is still pending and
        // ConnectCompleted will be raised later.
        if (_socket.ConnectAsync(socketArgs)) { return true; }
        // A synchronous completion does not raise Completed, so the handler is called here
        // directly. The method then returns false, even if the connect succeeded.
        ConnectCompleted(_socket, socketArgs);
        return false;
    }

    /// <summary>
    /// 异步连接端口Until成功（从登录服务器上取）
    /// </summary>
    /// <returns></returns>
    public bool ConnectAsyncUntilSuccess()
    {
        // Uses the address and port stored by the last call with parameters. Before any such call
        // they are null and 0.
        return ConnectAsyncUntilSuccess(_address, _port);
    }

    /// <summary>
    /// 异步连接端口Until成功（从登录服务器上取）
    /// </summary>
    /// <param name="address"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    public bool ConnectAsyncUntilSuccess(string address, int port)
    {
        // Stored so that a failed attempt can reconnect on its own through the overload without
        // parameters.
        _address = address;
        _port = port;
        debug = "Start Connect";
        canSend = true;
        _recieveType = RecieveType.Length;
        // 先关闭已有的socket连接（很重要）
        Close();
        _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        SocketAsyncEventArgs socketArgs = new SocketAsyncEventArgs();
        socketArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(address), port);
        socketArgs.Completed += new EventHandler<SocketAsyncEventArgs>(ConnectCompletedUntilSuccess);
        Singleton<LoginLog>.instance.AppendLog("ServerIP:" + address);
        // Same return rule as ConnectAsync: true means still pending. Synchronous completions are
        // handled on the next line.
        if (_socket.ConnectAsync(socketArgs)) { return true; }
        ConnectCompletedUntilSuccess(_socket, socketArgs);
        return false;
    }

    /// <summary>
    /// 送信
    /// </summary>
    /// <param name="message">消息体</param>
    public void SendMessage(Message message)
    {
        // Nothing happens, and nothing is queued, when the socket is missing or not connected.
        if (_socket != null && _socket.Connected)
        {
            // Blocks the calling thread, in 1 ms sleeps, until the previous send has completed.
            // Only then can the shared send argument object be reused.
            while (!canSend) { Thread.Sleep(1); }
            canSend = false;
            // Lays out the packet bytes, so message.protocol below reads the major + minor written
            // into bytes 4 to 7.
            message.PushEnd();

            // 例外消息
            if (!waitingClose && Singleton<GlobalManager>.instance.waitingOpen && (
                message.major != 12000 && message.protocol != 151 && message.protocol != 617 && message.protocol != 714 && message.protocol != 1007 && message.protocol != 5548 && message.protocol != 782 
                && message.protocol != 1018 && message.protocol != 792 && message.protocol != 3010 && message.protocol != 826 && message.protocol != 737 && message.protocol != 1012 && message.protocol != 14000 
                && message.protocol != 14002)) // 不显示功能
            {
                // Protocols on the GlobalManager ignore list are sent like any other, but they are
                // never recorded as requests, so they never open the waiting panel.
                bool ignore = false;
                if (Singleton<GlobalManager>.instance.ignoreMessage != null && Singleton<GlobalManager>.instance.ignoreMessage.Count > 0)
                {
                    foreach (var protocol in Singleton<GlobalManager>.instance.ignoreMessage)
                    {
                        if (message.protocol == protocol)
                        {
                            ignore = true;
                            break;
                        }
                    }
                }
                if (!ignore)
                {
                   // The recorded protocol waits in requestList until a ClientBehaviour that
                   // handles protocol + 1 claims it in LateUpdate.
                   requestList.Add(message.protocol);
                }
            }
            // Any pre-request waiting ends once a real message goes out.
            preparing = false;
            // The whole built packet is sent at once: length prefix, protocol, payload and counter
            // byte.
            sendAsyncEventArgs.SetBuffer(message.message, 0, message.message.Length);
            if (!_socket.SendAsync(sendAsyncEventArgs))
                SendCompleted(_socket, sendAsyncEventArgs);
        }
    }

    /// <summary>
    /// 送信
    /// </summary>
    /// <param name="major">主分类号</param>
    /// <param name="minor">次分类号</param>
    /// <param name="objects">数据体</param>
    public void SendMessage(int major, int minor, params object[] objects)
    {
        // Checked before building, so that Push and its side effects do not run when nothing would
        // be sent.
        if (_socket == null || !_socket.Connected)
        { return; }
        // Values are pushed in argument order. Strings are written null-terminated, and all other
        // values through BinaryDigit.
        Message request = new Message(major, minor);
        foreach (object obj in objects)
        {
            request.Push(obj);
        }
        SendMessage(request);
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public void Close()
    {
        // Does nothing when the socket is not connected. A socket that never connected is left in
        // place until ConnectAsync replaces it.
        if (_socket != null && _socket.Connected)
        {
            // 旧socket上未完成的接收用的是这个参数，关闭前放开它（关闭会让那次接收完成），新连接另建一个
            _recieveAsyncEventArgs = null;
            try
            {
                // Shutdown can throw on a socket that has already failed. That is logged, and
                // finally still closes the socket and drops the reference.
                _socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception e)
            {
                Singleton<LogManager>.instance.DebugLogException(e);
            }
            finally
            {
                _socket.Close();
                _socket = null;
            }
        }
    }

    /// <summary>
    /// 是否连接
    /// </summary>
    /// <returns>连接标记</returns>
    public bool IsConnected()
    {
        // Connected reflects the state of the last socket operation, so a dropped link may still
        // report true until a read or write fails.
        if (_socket != null && _socket.Connected)
        {
            return true;
        }
        return false;
    }
    #endregion
    #region Completed委托

    /// <summary>
    /// 连接完成
    /// </summary>
    /// <param name="sender">发送者</param>
    /// <param name="e">事件参数</param>
    void ConnectCompleted(object sender, SocketAsyncEventArgs e)
    {
        try
        {
            debug = e.SocketError.ToString();
            // 不为空表明异常
            if (e.SocketError != SocketError.Success)
            {
                // On failure the socket is closed and no receive is started, so IsConnected turns
                // false and Msg.Update reacts to the lost connection.
                Singleton<LogManager>.instance.DebugLogError(e.SocketError);
                Close();
                return;
            }
            // Starts the receive loop: each completed read starts the next one.
            RecieveMessage();
        }
        catch (Exception exp)
        {
            Close();
            Singleton<LogManager>.instance.DebugLogException(exp);
        }
    }

    /// <summary>
    /// 连接完成Until成功）
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void ConnectCompletedUntilSuccess(object sender, SocketAsyncEventArgs e)
    {
        try
        {
            debug = e.SocketError.ToString();
            // 不为空表明异常
            if (e.SocketError != SocketError.Success)
            {
                Singleton<LogManager>.instance.DebugLogError(e.SocketError);
                Close();
                // On the login screen the login state is told that the server could not be
                // reached. No new connection attempt is made on this path.
                if(ModelLocator.getInstance.CurState == State.StateLogin)
                {
                    StateLogin.serverClose();
                }
                Singleton<LoginLog>.instance.AppendLog("Login Server Failed!");
                return;
            }
            RecieveMessage();
            Singleton<LoginLog>.instance.AppendLog("Login Server Success!");
        }
        catch (Exception exp)
        {
            Close();
            Singleton<LogManager>.instance.DebugLogException(exp);
            // Only an exception in this handler leads to a new attempt with the stored address and
            // port.
            ConnectAsyncUntilSuccess();
        }
    }

    /// <summary>
    /// 发送完成
    /// </summary>
    /// <param name="sender">发送者</param>
    /// <param name="e">事件参数</param>
    void SendCompleted(object sender, SocketAsyncEventArgs e)
    {
        // Runs on the socket callback thread, or on the sending thread when the send completed
        // synchronously.
        Singleton<LogManager>.instance.DebugLog(DateTime.Now + "send");
        if (e.SocketError != SocketError.Success)
        {
            Singleton<LogManager>.instance.DebugLogError(e.SocketError);
            return;
        }
        // Lets the next SendMessage continue. This is reached only when the send reported success.
        canSend = true;
    }

    /// <summary>
    /// 接收完成
    /// </summary>
    /// <param name="sender">发送者</param>
    /// <param name="e">事件参数</param>
    void RecieveCompleted(object sender, SocketAsyncEventArgs e)
    {
        // Close sets _recieveAsyncEventArgs to null, and the next receive creates a new object. A
        // late completion of the old object therefore fails this check and stops here without
        // closing the new socket.
        if (e != _recieveAsyncEventArgs) { return; } // 已关闭的旧连接
        try
        {
            if (e.SocketError != SocketError.Success || e.BytesTransferred == 0)
            {
                // Zero bytes on a successful read means the server closed the connection in an
                // orderly way.
                if (e.BytesTransferred == 0)
                {
                    ModelLocator.getInstance.DebugString = "end";
                }
                Singleton<LogManager>.instance.DebugLogError(e.SocketError);
                Close();

                Singleton<LogManager>.instance.DebugLog("disconnected");
                return;
            }

            // 接受数据（缓冲区随实际收到的数据增长）
            int required = bytesTransferred + e.BytesTransferred;
            // For example, with a 3000-byte body and a 1024-byte start buffer, reads of 1024, 1024
            // and 952 bytes need 2048 bytes (doubled to 2048) and then 3000 bytes. The doubled
            // size of 4096 is capped at the body size of 3000. The cap never goes below what is
            // needed.
            if (msgBuffer.Length < required)
            {
                int capacity = Math.Max(msgBuffer.Length * 2, required);
                if (_recieveType == RecieveType.Message)
                {
                    capacity = Math.Max(Math.Min(capacity, _messageLength - 4), required);
                }
                Array.Resize(ref msgBuffer, capacity);
            }
            // Received bytes are appended after the ones already gathered, because a unit can
            // arrive over several reads.
            Array.Copy(e.Buffer, 0, msgBuffer, bytesTransferred, e.BytesTransferred);
            bytesTransferred += e.BytesTransferred;

            if (_recieveType == RecieveType.Length)
            { // 接收长度
                // The prefix can arrive in pieces. Only once all 4 bytes are in is it parsed.
                if (bytesTransferred == 4)
                {
                    // The length counts the whole packet including these 4 bytes, so the body
                    // still to read is _messageLength - 4.
                    _messageLength = BinaryDigit.GetValue<int>(msgBuffer, 0);
                    _recieveType = RecieveType.Message;
                    // The body is then gathered from the start of a new buffer, which
                    // RecieveMessage allocates when this is 0.
                    bytesTransferred = 0; // 记得要清空
                }
            }
            else
            {
                // The packet is complete when the body bytes plus the 4 prefix bytes equal the
                // announced length.
                if (_messageLength == (bytesTransferred + 4))
                { // 接收消息
                    int major = 0;
                    BinaryDigit.GetValue(ref major, msgBuffer, 0);
                    Singleton<LogManager>.instance.DebugLog(major + "recieve");
                    Singleton<LogManager>.instance.DebugLog(DateTime.Now + "Recieve");
                    // Built only to check its protocol. A separate Message is built from the same
                    // buffer for the queue.
                    Message message = new Message(_messageLength, msgBuffer);
                    
                    // 后台收到的请求
                    if (background && message.protocol == 150 && ModelLocator.getInstance.CurState != State.StateGame)
                    {
                        // While the application is in the background and not in the game state,
                        // protocol 150 is answered here on the socket thread and never reaches the
                        // queue.
                        SendMessage(150, 1);
                    }
                    else
                    {
                        // Message copies the body into its own array, so msgBuffer can be replaced
                        // for the next packet.
                        lock (_messageQueue) _messageQueue.Enqueue(new Message(_messageLength, msgBuffer));
                    }

                    // Back to reading a length prefix for the next packet.
                    _recieveType = RecieveType.Length;
                    bytesTransferred = 0;
                }
            }
            // Queues the next read. It asks for the remaining bytes of the current unit, or for a
            // new prefix.
            RecieveMessage();
        }
        catch (Exception exp)
        {
            // Any parsing or enqueue error ends the connection, and the receive loop stops.
            Close();
            Singleton<LogManager>.instance.DebugLogException(exp);
            ModelLocator.getInstance.DebugString = "end2";
        }
    }
    #endregion

    #region 私有方法

    /// <summary>
    /// 接收消息
    /// </summary>
    void RecieveMessage()
    {
        if (!_socket.Connected) { return; }
        // A negative announced length is logged and replaced by 1024, so the reads below get a
        // length they can use.
        if (_messageLength < 0)
        {
            Singleton<LogManager>.instance.DebugLogError("Error Length:" + _messageLength);
            _messageLength = 1024;
        }

        // In Length mode this reads the 4-byte prefix, otherwise the body, which is the announced
        // length minus the prefix.
        int length = _recieveType == RecieveType.Length ? 4 : _messageLength - 4;
        if (bytesTransferred == 0)
        {
            // A new buffer is allocated only at the start of a unit, at most 1024 bytes.
            // RecieveCompleted grows it if needed.
            msgBuffer = new byte[Math.Min(length, 1024)];
        }
        // Each read asks for at most 1024 bytes of what is left of the unit. For example, 3000
        // body bytes are requested as 1024, 1024 and then 952.
        var array = new byte[Math.Min(length - bytesTransferred, 1024)];
        recieveAsyncEventArgs.SetBuffer(array, 0, array.Length);
        // When the receive completes synchronously, Completed is not raised, so the handler is
        // called directly. A long run of synchronous completions therefore recurses through
        // RecieveCompleted.
        if (!_socket.ReceiveAsync(recieveAsyncEventArgs))
            RecieveCompleted(_socket, recieveAsyncEventArgs);
    }

    /// <summary>
    /// Parser state shared between RecieveMessage and RecieveCompleted. ConnectAsync resets
    /// _recieveType, but not _messageLength.
    /// </summary>
    RecieveType _recieveType;
    int _messageLength;

    #endregion

}
