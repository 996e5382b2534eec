// Engine stand-in (Unity 4 UnityEngine): Application paths, platform and device calls (LoadLevel lives in ApplicationScenes.cs).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
    }

    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static partial class Application
    {
        /// <summary>All game folders hang off one setting: env GAME_DATA, default ./gamedata.</summary>
        internal static string GameDataRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("GAME_DATA");
                if (string.IsNullOrEmpty(root)) root = Path.Combine(Directory.GetCurrentDirectory(), "gamedata");
                return Path.GetFullPath(root);
            }
        }

        static string Folder(string path) { Directory.CreateDirectory(path); return path; }

        public static string persistentDataPath { get { return Folder(Path.Combine(GameDataRoot, "persistent")); } }
        public static string dataPath { get { return Folder(Path.Combine(GameDataRoot, "data")); } }
        public static string streamingAssetsPath { get { return Folder(Path.Combine(dataPath, "StreamingAssets")); } }
        public static string temporaryCachePath { get { return Folder(Path.Combine(GameDataRoot, "cache")); } }

        /// <summary>Env GAME_PLATFORM names a RuntimePlatform; the game is an Android client, so Android by default (and
        /// for a channel's &lt;platformName&gt;:&lt;userId&gt;, which AndroidJavaObject's ChannelSdk reads).</summary>
        public static RuntimePlatform platform
        {
            get
            {
                string name = Environment.GetEnvironmentVariable("GAME_PLATFORM");
                RuntimePlatform p;
                if (!string.IsNullOrEmpty(name) && Enum.TryParse(name, true, out p)) return p;
                return RuntimePlatform.Android;
            }
        }

        /// <summary>Not Unity API: set by Quit() for the host's frame loop to read.</summary>
        public static bool quitRequested;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitRequested = true;
        }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }

        /// <summary>Nothing is rendered, so the screenshot is a blank file at the given path (relative to persistentDataPath, as on a phone).</summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            File.WriteAllBytes(path, new byte[0]);
        }

        /// <summary>The device grants every request at once.</summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            granted |= mode;
            return new AsyncOperation { isDone = true, progress = 1f };
        }

        public static bool HasUserAuthorization(UserAuthorization mode) { return (granted & mode) == mode; }

        static UserAuthorization granted;
    }

    public static class Screen
    {
        public static int width { get { return 960; } }
        public static int height { get { return 640; } }
    }

    public static class SystemInfo
    {
        /// <summary>Env GAME_DEVICE_ID, else a stable hash of the game-data folder (one folder, one device).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
                if (!string.IsNullOrEmpty(id)) return id;
                using (var sha = System.Security.Cryptography.SHA1.Create())
                {
                    byte[] h = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Application.GameDataRoot));
                    return BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
                }
            }
        }
    }
}
