/*
 * Routes messages delivered through Msg.message to handlers configured per protocol, and keeps the
 * request and response lists of the ClientSocket singleton in step, since those lists drive the
 * waiting panel. Awake turns the two editor lists into dictionaries keyed by major + minor, and
 * AddPreEventHandler and AddPostEventHandler can add to them later. In each Update, pre handlers
 * for the current message run at once. A message that has a post handler is held and run at the
 * end of LateUpdate, after the request and response bookkeeping. A response protocol is taken to
 * be its request protocol plus one, and OnDisable and a one-frame coroutine clear entries that
 * would otherwise stay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 客户端行为（所有Io命令的入口）
/// </summary>
public class ClientBehaviour : MonoBehaviour
{
    public enum Depth
    {
        /// <summary>
        /// 自身
        /// </summary>
        Self,
        /// <summary>
        /// 子节点
        /// </summary>
        Children,
        /// <summary>
        /// 场景中所有
        /// </summary>
        Everything
    }

    public Depth depth;

    /// <summary>
    /// 事件信息
    /// </summary>
    [Serializable]
    public class EventInfo
    {
        /// <summary>
        /// 主分类号
        /// </summary>
        public int major;
        /// <summary>
        /// 次分类号
        /// </summary>
        public int minor;
        /// <summary>
        /// 响应的行为集
        /// </summary>
        public List<EventBehaviour> eventBehaviours = new List<EventBehaviour>();
        /// <summary>
        /// 响应的函数名
        /// </summary>
        public List<string> eventHandlerNames = new List<string>();
    }

    /// <summary>
    /// 请求消息
    /// </summary>
    private Message _postMessage;
    /// <summary>
    /// 记录的消息（用于取消监听时清除请求）
    /// </summary>
    private Message _message;

    /// <summary>
    /// 响应前的事件信息（在编辑器里显示）
    /// </summary>
    [SerializeField]
    private List<EventInfo> _preEventInfoList = new List<EventInfo>();
    /// <summary>
    /// 响应后的事件信息（在编辑器里显示）
    /// </summary>
    [SerializeField]
    private List<EventInfo> _postEventInfoList = new List<EventInfo>();

    /// <summary>
    /// 响应前的事件信息字典（由响应前的事件信息自动生成，访问用）
    /// </summary>
    private Dictionary<int, Message.EventHandler> _preEventInfos = new Dictionary<int, Message.EventHandler>();
    /// <summary>
    /// 响应后的事件信息字典（由响应后的事件信息自动生成，访问用）
    /// </summary>
    private Dictionary<int, Message.EventHandler> _postEventInfos = new Dictionary<int, Message.EventHandler>();

    /// <summary>
    /// Returns the serialized list object itself, not a copy. Edits made after Awake do not reach
    /// the dictionaries, because those are built only once from these lists.
    /// </summary>
    public List<EventInfo> preEventInfoList
    {
        get
        {
            return _preEventInfoList;
        }
    }

    public List<EventInfo> postEventInfoList
    {
        get
        {
            return _postEventInfoList;
        }
    }

    /// <summary>
    /// 核心功能：注册字典
    /// </summary>
    void Awake()
    {
        // Assigning new dictionaries here throws away any handler that AddPreEventHandler or
        // AddPostEventHandler added before Awake ran.
        _preEventInfos = CreateEventInfos(_preEventInfoList);
        _postEventInfos = CreateEventInfos(_postEventInfoList);
    }

    /// <summary>
    /// 核心功能：执行回调函数
    /// </summary>
    void Update()
    {
        // 断线的话就退出
        if (Singleton<ClientSocket>.instance.still) { return; }

        // 核心功能：读消息
        Message message = Msg.message;
        // 没消息就跳过
        if (message == null) { return; }

        // For a received packet, protocol is read from bytes 4 to 7, so it equals the major +
        // minor key that the dictionaries use.
        int protocol = message.protocol;

        // Post handlers are not called here. The message is kept so that LateUpdate can call them
        // after it has updated the response list. _message also records the message for that
        // bookkeeping.
        if (_postEventInfos.ContainsKey(protocol))
        {
            _postMessage = message;
            _message = message;
        }

        // Pre handlers run right away in Update, so for a protocol that has both kinds they always
        // run before the post handlers.
        if (_preEventInfos.ContainsKey(protocol))
        {
            // An entry can be null when its configured list had no behaviour/name pairs, so only
            // non-null entries are invoked.
            if (_preEventInfos[protocol] != null) { _preEventInfos[protocol].Invoke(message); }
            _message = message;
        }
    }

    /// <summary>
    /// 核心功能：维护请求队列和响应队列
    /// </summary>
    void LateUpdate()
    {
        // 断线的话就退出
        if (Singleton<ClientSocket>.instance.still) { return; }

        // 从后往前检查请求的消息进响应集合     
        for (var i = Singleton<ClientSocket>.instance.requestList.Count; i != 0; i--)
        {
            // The list is walked from the end so that RemoveAt(i - 1) does not shift the entries
            // that are still to be visited.
            var protocol = Singleton<ClientSocket>.instance.requestList[i - 1];
            // A request and its response are paired by number: a sent request 100 is answered by
            // response 101. This component claims the request only if it handles 101.
            var responseProtocol = protocol + 1;
            if (_postEventInfos.ContainsKey(responseProtocol) || _preEventInfos.ContainsKey(responseProtocol))
            {
                // The Contains check keeps each response protocol at most once in responseList, so
                // one Remove later clears it.
                if (!Singleton<ClientSocket>.instance.responseList.Contains(responseProtocol))
                {
                    Singleton<ClientSocket>.instance.responseList.Add(responseProtocol);
                }
                // The request counts as answered here, and the waiting state now depends on the
                // response entry.
                Singleton<ClientSocket>.instance.requestList.RemoveAt(i - 1);
            }
        }

        // 中间还是要维护响应集合的（考虑到响应会快于请求被添加进响应集合）
        if (_message != null)
        {
            // The message may come in before its request was moved into responseList. In that case
            // nothing is removed, and the entry is removed when its own message is processed.
            if (Singleton<ClientSocket>.instance.responseList.Contains(_message.protocol))
            {
                Singleton<ClientSocket>.instance.responseList.Remove(_message.protocol);
                if (Singleton<ClientSocket>.instance.responseList.Count == 0)
                { // 响应都来了就没必要有请求了（清掉请求队列避免出现请求队列里一直有东西的情况）
                    // When no responses are pending, the requests that remain cannot be paired any
                    // more, so they are dropped to let waiting end.
                    Singleton<ClientSocket>.instance.requestList.Clear();
                }
            }
            // Cleared on every path, so each message is counted against responseList only once.
            _message = null;
        }

        // 立马检查一次并不一定能检查到，添加多一次在等待响应返回后检查请求队列是否包含了检查遗漏的请求
        if (Singleton<ClientSocket>.instance.requestList.Count > 0)
        {
            // The list is copied so the coroutine compares against this frame's contents. It is
            // started by name so that OnDisable can stop it by name. A new one starts every
            // LateUpdate while requests stay pending.
            StartCoroutine("CheckRequestResponse", new List<int>(Singleton<ClientSocket>.instance.requestList));
        }

        // 请求响应必须放在最后，因为请求响应可能需要用到上面维护的集合
        if (_postMessage != null)
        {
            // 断线了就没必要发请求了
            if (!Singleton<ClientSocket>.instance.IsConnected())
            {
                // Returning here leaves _postMessage set, so the post handler is tried again in a
                // later LateUpdate, unless a newer message replaces it.
                return;
            }
            try
            {
                // An exception from a handler is logged and not passed on, so the pending message
                // is still cleared below.
                _postEventInfos[_postMessage.protocol].Invoke(_postMessage);
            }
            catch (Exception e)
            {
                Singleton<LogManager>.instance.DebugLogException(e);
            }

            _postMessage = null;
        }
    }

    /// <summary>
    /// Removes every pending response that this component would have handled, so a disabled
    /// listener does not leave the waiting panel up. If that empties responseList, the request list
    /// is cleared as well.
    /// </summary>
    void OnDisable()
    {
        // 从后往前检查响应的消息退响应集合
        for (var i = Singleton<ClientSocket>.instance.responseList.Count; i != 0; i--)
        {
            var protocol = Singleton<ClientSocket>.instance.responseList[i - 1];
            if (_postEventInfos.ContainsKey(protocol) || _preEventInfos.ContainsKey(protocol))
            {
                Singleton<ClientSocket>.instance.responseList.Remove(protocol);
                if (Singleton<ClientSocket>.instance.responseList.Count == 0)
                { // 响应都来了就没必要有请求了（清掉请求队列避免出现请求队列里一直有东西的情况）
                    Singleton<ClientSocket>.instance.requestList.Clear();
                }
            }
        }

        // 停止检查请求与响应状态一致的执行序列
        StopCoroutine("CheckRequestResponse");
    }

    void OnDestroy()
    {
        // Runs the same cleanup again when the object is destroyed.
        OnDisable();
    }


    /// <summary>
    /// 增加响应前的行为
    /// </summary>
    /// <param name="major"></param>
    /// <param name="minor"></param>
    /// <param name="eventHandler"></param>
    public void AddPreEventHandler(int major, int minor, Message.EventHandler eventHandler)
    {
        // TryGetValue leaves eventHandlers null when the protocol is missing. Adding to a null
        // delegate gives a delegate with only the new handler. Adding the same handler twice makes
        // it run twice.
        Message.EventHandler eventHandlers = null;
        _preEventInfos.TryGetValue(major + minor, out eventHandlers);
        eventHandlers += eventHandler;
        _preEventInfos[major + minor] = eventHandlers;
    }

    /// <summary>
    /// 增加响应后的行为
    /// </summary>
    /// <param name="major"></param>
    /// <param name="minor"></param>
    /// <param name="eventHandler"></param>
    public void AddPostEventHandler(int major, int minor, Message.EventHandler eventHandler)
    {
        // Same as AddPreEventHandler, but for the handlers that LateUpdate calls. A handler added
        // under a new key also makes LateUpdate claim the matching request protocol.
        Message.EventHandler eventHandlers = null;
        _postEventInfos.TryGetValue(major + minor, out eventHandlers);
        eventHandlers += eventHandler;
        _postEventInfos[major + minor] = eventHandlers;
    }

    /// <summary>
    /// 检查请求和响应情况（可能请求与响应功能分散在各个脚本里，可能有些请求因协议传错而接受不到请求，所以为避免未知的请求无限滞留，所以要过一轮后不一致的请求应该清空）
    /// </summary>
    /// <param name="requestList">请求序列快照</param>
    /// <returns></returns>
    IEnumerator CheckRequestResponse(List<int> requestList)
    {
        // Yielding a plain value makes the coroutine resume on the next frame. That gives
        // responses one frame to arrive before the check.
        yield return 1;
        // 核心思想：过了一轮之后当前的请求对比前面的相对是没有添加响应集合的那些请求中与请求队列不为空的情况判断是否遗漏而清空（为避免请求被清掉后仍能正常遍历有请求数量为条件）
        if (Singleton<ClientSocket>.instance.requestList.Count == requestList.Count &&
            Singleton<ClientSocket>.instance.requestList.FindAll(obj => !requestList.Contains(obj)).Count == 0 &&
            Singleton<ClientSocket>.instance.responseList.Count == 0)
        {
            // This clears only when, a frame later, the request list holds exactly the same
            // protocols as the snapshot and no response is pending. That means nothing has moved,
            // so the stuck requests are dropped.
            Singleton<ClientSocket>.instance.requestList.Clear();
        }
    }

    /// <summary>
    /// 创建事件信息（从编辑器面板下配置的信息添加到字典）
    /// </summary>
    /// <param name="eventInfoList">事件信息列表</param>
    /// <returns>创建的事件信息</returns>
    Dictionary<int, Message.EventHandler> CreateEventInfos(List<EventInfo> eventInfoList)
    {
        // The key is major + minor, for example major 100 and minor 5 give 105. Two entries whose
        // sums are equal share a key, and the later entry in the list overwrites the earlier one.
        Dictionary<int, Message.EventHandler> eventInfos = new Dictionary<int, Message.EventHandler>();
        foreach (var eventInfo in eventInfoList)
        {
            int protocol = eventInfo.major + eventInfo.minor;
            Delegate handlers = null;
            // 避免协议名和行为数不一致出错，设置个最小值计数
            for (int i = 0; i != Mathf.Min(eventInfo.eventBehaviours.Count, eventInfo.eventHandlerNames.Count); ++i)
            {
                // The pair at index i belongs together, and entries beyond the shorter list are
                // ignored. CreateDelegate binds the named method on that behaviour instance, and
                // the false argument makes the name match case-sensitive.
                EventBehaviour behaviour = eventInfo.eventBehaviours[i];
                string eventHandlerName = eventInfo.eventHandlerNames[i];
                // 反射用法
                var eventHandler = Delegate.CreateDelegate(typeof(Message.EventHandler), behaviour, eventHandlerName, false);
                // Combining with a null delegate returns the other delegate, so the first handler
                // starts the chain.
                handlers = Delegate.Combine(handlers, eventHandler);
            }
            // 填字典
            eventInfos[protocol] = handlers as Message.EventHandler;
        }
        return eventInfos;
    }
}
