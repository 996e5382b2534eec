// Plug-in stand-in (ShareSDK for Unity, cn.sharesdk.unity3d): no social platform is installed or authorised; sharing answers Fail.
using System.Collections;
using System.IO;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum ResponseState { Success = 1, Fail = 2, Cancel = 3 }

    public enum PlatformType { WeChatSession = 22, WeChatMoments = 23 }

    public enum ContentType { IMAGE = 2 }

    public enum MediaType { IMAGE = 1 }

    public delegate void ShareResultEvent(ResponseState state, PlatformType type, Hashtable shareInfo, Hashtable error, bool end);

    public static class ShareSDK
    {
        static void Log(string what) { Debug.Log("ShareSDK: " + what); }

        public static void open(string appKey) { Log("open"); }
        public static void close() { Log("close"); }
        public static void prepare() { Log("prepare"); }
        public static void setCallbackObjectName(string objectName) { Log("callback object " + objectName); }
        public static void setPlatformConfig(PlatformType type, Hashtable config) { Log("config " + type); }

        /// <summary>No platform client is on this device.</summary>
        public static bool isPlatformValid(PlatformType type) { return false; }

        /// <summary>Answers at once through the handler: Fail, not authorised.</summary>
        public static void shareContent(PlatformType type, Hashtable content, ShareResultEvent resultHandler)
        {
            Log("share to " + type + ": not authorised");
            var error = new Hashtable();
            error["error_code"] = -1;
            error["error_msg"] = "not authorised";
            if (resultHandler != null) resultHandler(ResponseState.Fail, type, null, error, true);
        }

        /// <summary>Leaves the picked photo at persistentDataPath/targetPhoto, where the caller then reads it.</summary>
        public static void getCompressBitmap(string path)
        {
            string target = Path.Combine(Application.persistentDataPath, "targetPhoto");
            if (!string.IsNullOrEmpty(path) && File.Exists(path)) File.Copy(path, target, true);
        }

        /// <summary>The device album is not reached.</summary>
        public static void savePNGToAlbum() { Log("save to album: no album"); }
    }
}
