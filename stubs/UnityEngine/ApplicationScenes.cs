// Engine stand-in (Unity 4 UnityEngine): Application's scene loading; a scene is built from its description (SceneLoader).
namespace UnityEngine
{
    public static partial class Application
    {
        public static string loadedLevelName { get { return Host.levelName; } }

        /// <summary>At the end of this frame every root object not kept by DontDestroyOnLoad goes, and the scene is built.</summary>
        public static void LoadLevel(string name) { Host.QueueLoad(name, null, 0); }

        /// <summary>As LoadLevel, one frame later; the operation is done once the scene is built.</summary>
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            var op = new AsyncOperation();
            Host.QueueLoad(levelName, op, 1);
            return op;
        }
    }
}
