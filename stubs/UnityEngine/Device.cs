// Engine stand-in (Unity 4 UnityEngine): the phone's side: Java bridge (AndroidJavaClass/Object), the channel SDK and the
// XinGe push SDK in the game's activity, web cameras.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// No Java runs here. Each call is logged and answered with the type's default, except a few
    /// plain device facts: external storage is mounted at $GAME_DATA/sdcard, java.io.File
    /// objects answer their path, the take-photo activity hands over the newest picture of its DCIM folder, and the
    /// activity's channel SDK answers as ChannelSdk says, its push SDK as XinGe says.
    /// Object-typed answers are new stand-in objects, so chained calls go on.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_ClassName;
        readonly object[] m_Args;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            m_Args = args ?? new object[0];
            Debug.Log("[AndroidJava] new " + className + "(" + Join(m_Args) + ")");
        }

        static string Join(object[] args) { return string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString()).ToArray()); }

        static string SdCard
        {
            get { string p = Path.Combine(Application.GameDataRoot, "sdcard"); Directory.CreateDirectory(p); return p; }
        }

        object Answer(string member, object[] args, Type type)
        {
            object answer;
            if (m_ClassName == "com.unity3d.util.Download" && ApkDownload.Answer(member, out answer)) return answer;
            Debug.Log("[AndroidJava] " + m_ClassName + "." + member + "(" + Join(args) + ")");
            if (m_ClassName == "android.os.Environment")
            {
                switch (member)
                {
                    case "getExternalStorageState":
                    case "MEDIA_MOUNTED": return "mounted";
                    case "DIRECTORY_DCIM": return "DCIM";
                    case "getExternalStorageDirectory": return new AndroidJavaObject("java.io.File", SdCard);
                    case "getExternalStoragePublicDirectory":
                        return new AndroidJavaObject("java.io.File", Path.Combine(SdCard, Convert.ToString(args[0])));
                }
            }
            if (m_ClassName == "com.unity3d.player.UnityPlayer.currentActivity" && (ChannelSdk.Answer(member, out answer) || XinGe.Answer(member, out answer))) return answer;
            if (m_ClassName == "java.io.File" && (member == "toString" || member == "getPath") && m_Args.Length > 0) return m_Args[0];
            if (m_ClassName == "com.unity3d.takephoto.TakePhotoActivity" && member == "TakePhoto") { TakePhoto(Convert.ToString(args[2])); return null; }
            if (type == typeof(AndroidJavaObject)) return new AndroidJavaObject(m_ClassName + "." + member);
            if (type == typeof(void)) return null;
            if (type == typeof(string)) return "";   // a Java String answer is never null (LoginLog splits it)
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        /// <summary>The camera/gallery activity: the picture the user chose is the newest file under the sdcard's DCIM
        /// folder; it is copied to the path asked for and the plug-in reports to the PlatformListener object
        /// (UnitySendMessage), OnTakePhotoSuccess, or OnTakePhotoError when there is no picture.</summary>
        static void TakePhoto(string path)
        {
            string dcim = Path.Combine(SdCard, "DCIM");
            FileInfo chosen = Directory.Exists(dcim)
                ? new DirectoryInfo(dcim).GetFiles("*", SearchOption.AllDirectories).OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault()
                : null;
            GameObject listener = GameObject.Find("PlatformListener");
            if (chosen != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                chosen.CopyTo(path, true);
            }
            if (listener != null)
                listener.SendMessage(chosen != null ? "OnTakePhotoSuccess" : "OnTakePhotoError", "{\"path\":\"" + path.Replace("\\", "/") + "\"}", SendMessageOptions.DontRequireReceiver);
        }

        static T As<T>(object o) { return o is T ? (T)o : default(T); }

        public void Call(string methodName, params object[] args) { Answer(methodName, args, typeof(void)); }
        public T Call<T>(string methodName, params object[] args) { return As<T>(Answer(methodName, args, typeof(T))); }
        public void CallStatic(string methodName, params object[] args) { Answer(methodName, args, typeof(void)); }
        public T CallStatic<T>(string methodName, params object[] args) { return As<T>(Answer(methodName, args, typeof(T))); }
        public T Get<T>(string fieldName) { return As<T>(Answer(fieldName, null, typeof(T))); }
        public T GetStatic<T>(string fieldName) { return As<T>(Answer(fieldName, null, typeof(T))); }
        public void Dispose() { }
    }

    /// <summary>
    /// The XinGe push SDK in the game's activity: stood in, not rebuilt. Its app id and secret are the stand-in app's
    /// (1, "stand-in"); registering this device gives a token of its own (from its data folder), which the game hands
    /// to its server. No push is ever delivered.
    /// </summary>
    static class XinGe
    {
        internal static bool Answer(string member, out object answer)
        {
            switch (member)
            {
                case "getXinGeAPPID": answer = "1"; return true;
                case "getXinGeSecret": answer = "stand-in"; return true;
                case "GetXGToken": answer = "xg-" + ((uint)Application.GameDataRoot.GetHashCode()).ToString("x8"); return true;
            }
            answer = null;
            return false;
        }
    }

    /// <summary>
    /// The channel SDK (sign-in and billing) in the game's activity: stood in, not rebuilt. Env
    /// GAME_PLATFORM=&lt;platformName&gt;:&lt;userId&gt; (e.g. UC:20001) makes it present; unset, there is none and
    /// every call answers the default. Its login window (login, autoShowLoginView) signs that user in at once and
    /// reports OnLoginSuccess to the PlatformListener object; switching the account and logging off report
    /// OnLogoffSuccess, logging out OnLogoutSuccess; its Facebook share is never authorised (it logs the refusal). Its
    /// app id is the platform's name. Recharge is billing: its window
    /// takes the order and reports it placed (OnRechargeSuccess with the order's channel and serial); it never pays, so
    /// the game's server never confirms it.
    /// </summary>
    static class ChannelSdk
    {
        internal static bool Answer(string member, out object answer)
        {
            string setting = Environment.GetEnvironmentVariable("GAME_PLATFORM");
            answer = null;
            if (string.IsNullOrEmpty(setting) || !setting.Contains(":")) return false;
            string[] f = setting.Split(new[] { ':' }, 2);
            switch (member)
            {
                case "hasPlatform": case "needSwitchAccount": answer = true; break;
                case "getPlatformName": case "getAppId": answer = f[0]; break;
                case "getUserId": case "getNickname": answer = f[1]; break;
                case "getToken": answer = "token-" + f[1]; break;
                case "login": case "autoShowLoginView": Report("OnLoginSuccess", "{\"userId\":\"" + f[1] + "\"}"); break;
                case "switchAccount": Report("OnLogoffSuccess", "{\"isSwitchAccount\":true}"); break;
                case "logoff": Report("OnLogoffSuccess", "{\"isLogout\":true}"); break;
                case "logout": Report("OnLogoutSuccess", "{}"); break;
                case "faceBookShare": Debug.Log("channel SDK: Facebook share of " + f[0] + ": not authorised"); break;
                case "recharge": Report("OnRechargeSuccess", "{\"channel\":1,\"orderId\":\"" + f[0] + "-" + DateTime.UtcNow.Ticks + "\"}"); break;
                default: return false;
            }
            return true;
        }

        // The SDK's UnitySendMessage to the game object that listens for it.
        static void Report(string method, string json)
        {
            GameObject listener = GameObject.Find("PlatformListener");
            if (listener != null) listener.SendMessage(method, json, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// The client's own download of its new version (Java class com.unity3d.util.Download): downloadApk starts it, it
    /// goes on by 20 % a second of the frame clock (each step is logged) and is then finished; StopPatch cancels it.
    /// The progress polls (GetProgress, GetfinishUpdate) are answered without a log line.
    /// </summary>
    static class ApkDownload
    {
        static float s_Start = -1f;
        static int s_Logged = -20;

        static int Progress { get { return s_Start < 0f ? 0 : Math.Min(100, (int)((Time.time - s_Start) * 20f)); } }

        internal static bool Answer(string member, out object answer)
        {
            answer = null;
            switch (member)
            {
                case "downloadApk": s_Start = Time.time; s_Logged = -20; Debug.Log("[AndroidJava] Download: new version started"); return true;
                case "StopPatch": s_Start = -1f; Debug.Log("[AndroidJava] Download: stopped"); return true;
                case "GetProgress":
                    answer = Progress;
                    if (Progress / 20 != s_Logged / 20) { s_Logged = Progress; Debug.Log("[AndroidJava] Download: " + Progress + "%"); }
                    return true;
                case "GetfinishUpdate": answer = Progress >= 100; return true;
            }
            return false;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    /// <summary>A phone's two cameras, both showing a blank picture.</summary>
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices
        {
            get
            {
                return new[] { new WebCamDevice { name = "Camera 0" }, new WebCamDevice { name = "Camera 1", isFrontFacing = true } };
            }
        }

        public string deviceName { get; set; }
        public float requestedFPS { get; set; }
        public bool isPlaying { get; private set; }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            m_Width = requestedWidth;
            m_Height = requestedHeight;
            this.requestedFPS = requestedFPS;
        }

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
        public Color[] GetPixels() { return new Color[m_Width * m_Height]; }
    }
}
