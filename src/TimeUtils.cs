using System;

/// <summary>
/// Keeps the offset between the server clock and this device's clock.
/// SynTime asks the server for its time (XG_SYNC_TIME_REQ); OnTimeMsg takes the answer
/// (XG_SYNC_TIME_ACK: i64 server time in milliseconds since 1970-01-01 UTC).
/// </summary>
public class TimeUtils : Singleton<TimeUtils>
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private long _offsetMilliseconds;

    public void SynTime()
    {
        Singleton<ClientSocket>.instance.SendMessage((int)Major.XG_BASE, (int)XG_BASE.XG_SYNC_TIME_REQ);
    }

    public void OnTimeMsg(Message message)
    {
        message.Clear();
        long serverMilliseconds = 0;
        message.Pop(ref serverMilliseconds);
        _offsetMilliseconds = serverMilliseconds - (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;
        Singleton<LogManager>.instance.DebugLog("server time offset(ms): " + _offsetMilliseconds);
    }
}
