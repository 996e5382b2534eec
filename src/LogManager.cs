using System;
using UnityEngine;

/// <summary>
/// The game's log: every message goes to the engine's console (UnityEngine.Debug).
/// </summary>
public class LogManager : Singleton<LogManager>
{
    public void DebugLog(object message)
    {
        Debug.Log(message);
    }

    public void DebugLogWarning(object message)
    {
        Debug.LogWarning(message);
    }

    public void DebugLogError(object message)
    {
        Debug.LogError(message);
    }

    public void DebugLogException(Exception exception)
    {
        Debug.LogException(exception);
    }
}
