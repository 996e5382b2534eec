/*
 * Forwards each IPlatform member to the Java method of the same name on the current Unity
 * activity, which is reached through AndroidJavaObject.Call. The activity is looked up on first
 * use and cached, so every later call reuses it. String getters go through GetString, which turns
 * a null answer into an empty string. Bool getters and actions call InvokeMethod directly.
 */
using UnityEngine;

/// <summary>
/// The channel SDK on Android, reached through the Java activity. Every answer comes from the
/// Java side: sign-in, logout and recharge only ask the SDK, whose results come back later
/// through PlatformListener.
/// </summary>
public class AndroidPlatform : IPlatform
{
    /// <summary>
    /// Null until the activity property first runs, and never reset after that, so it keeps the
    /// activity found on first access.
    /// </summary>
    private AndroidJavaObject _activity;

    private AndroidJavaObject activity
    {
        get
        {
            // The lookup waits for the first call that needs the Java side; nothing looks it up at
            // construction.
            if (_activity == null)
            {
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                _activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
            return _activity;
        }
    }

    public void InvokeMethod(string methodName, params object[] args)
    {
        // The method name must match a method on the Java activity, and args is passed on as
        // Call's argument array.
        activity.Call(methodName, args);
    }

    public T InvokeMethod<T>(string methodName, params object[] args)
    {
        return activity.Call<T>(methodName, args);
    }

    // A missing string from the Java side reads as empty (these go into login packets).
    private string GetString(string methodName)
    {
        return InvokeMethod<string>(methodName) ?? string.Empty;
    }

    public string platformName { get { return GetString("getPlatformName"); } }
    public string appId { get { return GetString("getAppId"); } }
    public string weChatId { get { return GetString("getWeChatId"); } }
    public string userId { get { return GetString("getUserId"); } }
    public string nickname { get { return GetString("getNickname"); } }
    public string token { get { return GetString("getToken"); } }
    public string XinGeAPPID { get { return GetString("getXinGeAPPID"); } }
    public string XinGeSecret { get { return GetString("getXinGeSecret"); } }
    /// <summary>
    /// Bool answers are used exactly as Java returns them, with no fallback like GetString's.
    /// </summary>
    public bool isLogined { get { return InvokeMethod<bool>("isLogined"); } }
    public bool needSwitchAccount { get { return InvokeMethod<bool>("needSwitchAccount"); } }
    public bool needLogoff { get { return InvokeMethod<bool>("needLogoff"); } }
    public bool hasPlatform { get { return InvokeMethod<bool>("hasPlatform"); } }

    public void login() { InvokeMethod("login"); }
    public void autoShowLoginView() { InvokeMethod("autoShowLoginView"); }
    public void switchAccount() { InvokeMethod("switchAccount"); }
    public void logout() { InvokeMethod("logout"); }
    public void logoff() { InvokeMethod("logoff"); }
    public void showFloatBar() { InvokeMethod("showFloatBar"); }
    public void hideFloatBar() { InvokeMethod("hideFloatBar"); }
    /// <summary>
    /// The JSON text goes unchanged as the only Java argument; nothing here parses or checks it.
    /// </summary>
    public void recharge(string json) { InvokeMethod("recharge", json); }
    public void antiAddiction(string json) { InvokeMethod("antiAddiction", json); }
    public void showPlatform() { InvokeMethod("showPlatform"); }
    /// <summary>
    /// The three strings reach Java in this order: title, content, image path.
    /// </summary>
    public void faceBookShare(string title, string content, string imgPath) { InvokeMethod("faceBookShare", title, content, imgPath); }
}
