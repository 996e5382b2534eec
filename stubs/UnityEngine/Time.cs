// Engine stand-in (Unity 4 UnityEngine): Time — read from the host's frame clock (Host.Frame moves it).
namespace UnityEngine
{
    public sealed class Time
    {
        /// <summary>Seconds of frame clock since the engine started (or since Host.Reset).</summary>
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get { return time; } }
        public static float fixedTime { get { return time; } }
    }
}
