/*
 * A generic per-type singleton MonoBehaviour that maps event keys of type T2 to handler delegates.
 * Awake stores the latest instance in the static field, so instance is null until some subclass
 * object has awoken. Add, remove and trigger convert any flag, such as an enum, to T2 before the
 * lookup. TriggerEvent runs the OnEventTrigger hook before the registered handlers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class EventControl<T1, T2> : MonoBehaviour where T1 : EventControl<T1, T2> {
    private static T1 _instance;

    private Dictionary<T2, EventHandler> _eventHandlers = new Dictionary<T2, EventHandler>();

    public static T1 instance {
        get {
            return _instance;
        }
    }

    void Awake() {
        _instance = this as T1;
    }

    public void AddEventHanlder(object flag, EventHandler eventHandler) {
        T2 key = (T2)(flag is T2 ? flag : System.Convert.ChangeType(flag, typeof(T2)));

        if (_eventHandlers.ContainsKey(key)) {
            Delegate[] temp = _eventHandlers[key].GetInvocationList();
            // The same handler is never added twice to one key.
            if (!temp.Contains(eventHandler)) {
                _eventHandlers[key] += eventHandler;
            }
        }
        else {
            _eventHandlers.Add(key, eventHandler);
        }
    }

    public void RemoveEventHandler(object flag, EventHandler eventHandler) {
        T2 key = (T2)(flag is T2 ? flag : System.Convert.ChangeType(flag, typeof(T2)));

        if (_eventHandlers.ContainsKey(key)) {
            Delegate[] temp = _eventHandlers[key].GetInvocationList();
            if (temp.Contains(eventHandler)) {
                _eventHandlers[key] -= eventHandler;

                // The key is dropped once its last handler is removed, after which TriggerEvent
                // finds nothing for it.
                if (_eventHandlers[key] == null || temp.Length == 0) {
                    _eventHandlers.Remove(key);
                }
            }
        }
    }

    public void TriggerEvent(object flag, params object[] args) {
        T2 key = (T2)(flag is T2 ? flag : System.Convert.ChangeType(flag, typeof(T2)));
        OnEventTrigger(key, args);

        if (_eventHandlers.ContainsKey(key)) {
            _eventHandlers[key](args);
        }
    }

    protected virtual void OnEventTrigger(T2 eventFlag, params object[] args) {
    }
}
