// Engine stand-in (Unity 4 UnityEngine): legacy Animation with its clips and states, timed on Time.time (nothing is posed).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        float m_Length;
        public float frameRate = 30f;
        public WrapMode wrapMode;
        public float length { get { return m_Length; } }

        public AnimationClip() { }
        internal AnimationClip(string name, float length) { this.name = name; m_Length = length; }
    }

    public class TrackedReference
    {
        public static bool operator ==(TrackedReference x, TrackedReference y) { return ReferenceEquals(x, y); }
        public static bool operator !=(TrackedReference x, TrackedReference y) { return !ReferenceEquals(x, y); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public static implicit operator bool(TrackedReference r) { return !ReferenceEquals(r, null); }
    }

    /// <summary>One clip's play state. time runs on Time.time times speed while enabled.</summary>
    public sealed class AnimationState : TrackedReference
    {
        float m_Time, m_Anchor, m_Speed = 1f;
        bool m_Enabled;

        internal AnimationState(AnimationClip clip, string name, WrapMode wrap)
        {
            this.clip = clip;
            this.name = name;
            wrapMode = wrap;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip == null ? 0f : clip.length; } }

        public float time
        {
            get { return m_Enabled ? m_Time + (Time.time - m_Anchor) * m_Speed : m_Time; }
            set { m_Time = value; m_Anchor = Time.time; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Time = time; m_Anchor = Time.time; m_Speed = value; }
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { if (value == m_Enabled) return; m_Time = time; m_Anchor = Time.time; m_Enabled = value; }
        }

        /// <summary>Once/Clamp/Default states stop at the end of the clip; the others play on.</summary>
        internal bool Playing
        {
            get
            {
                if (!m_Enabled) return false;
                if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever) return true;
                float t = time;
                return m_Speed >= 0f ? t < length : t > 0f;
            }
        }

        internal void Start() { m_Time = 0f; m_Anchor = Time.time; m_Enabled = true; }
        internal void Stop() { m_Enabled = false; m_Time = 0f; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        /// <summary>The clips the object was given in the editor (a scene names them); each gets its state when first asked for.</summary>
        [SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
        readonly List<AnimationState> m_States = new List<AnimationState>();
        readonly List<AnimationState> m_Queued = new List<AnimationState>();
        WrapMode m_WrapMode;

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; foreach (var s in m_States) s.wrapMode = value; }
        }

        AnimationState Find(string name)
        {
            foreach (var s in m_States) if (s.name == name) return s;
            // The default clip always has a state of its own, as have the clips given in the editor.
            if (clip != null && clip.name == name) return Add(clip, name);
            foreach (var c in m_Animations) if (c != null && c.name == name) return Add(c, name);
            return null;
        }

        AnimationState Add(AnimationClip c, string name)
        {
            var s = new AnimationState(c, name, c.wrapMode != WrapMode.Default ? c.wrapMode : m_WrapMode);
            m_States.Add(s);
            return s;
        }

        public AnimationState this[string name] { get { return Find(name); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) throw new NullReferenceException("Animation.AddClip: clip is null");
            RemoveClip(newName);
            Add(clip, newName);
        }

        /// <summary>Adds the frames firstFrame..lastFrame of the clip as a clip of its own.</summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame)
        {
            if (clip == null) throw new NullReferenceException("Animation.AddClip: clip is null");
            float rate = clip.frameRate > 0 ? clip.frameRate : 30f;
            var sub = new AnimationClip(newName, Math.Max(0, lastFrame - firstFrame) / rate) { frameRate = rate, wrapMode = clip.wrapMode };
            RemoveClip(newName);
            Add(sub, newName);
        }

        public AnimationClip GetClip(string name)
        {
            var s = Find(name);
            return s == null ? null : s.clip;
        }

        public void RemoveClip(string clipName)
        {
            m_States.RemoveAll(s => s.name == clipName);
            m_Queued.RemoveAll(s => s.name == clipName);
        }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        /// <summary>
        /// The mode argument is ignored and every other state stops, as PlayMode.StopAll does in
        /// Unity, where StopSameLayer leaves animations on other layers playing.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            var s = Find(animation);
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (var other in m_States) if (other != s) other.Stop();
            m_Queued.Clear();
            s.Start();
            return true;
        }

        /// <summary>Nothing is blended: a cross-fade switches at once.</summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            var s = Find(animation);
            if (s == null) return null;
            // fadeLength is ignored, so the queued clip starts at full weight, unlike Unity, which
            // fades it in.
            if (queue == QueueMode.PlayNow || !AnyPlaying()) Play(animation);
            else if (!m_Queued.Contains(s)) m_Queued.Add(s);
            return s;
        }

        bool AnyPlaying()
        {
            foreach (var s in m_States) if (s.Playing && !m_Queued.Contains(s)) return true;
            return false;
        }

        // A queued state starts once the others have finished.
        void Advance()
        {
            // Queued states start only when isPlaying, IsPlaying or enumeration calls this, not
            // each frame as in Unity. A queued state's time then starts from the Time.time of that
            // call, not from when the other clips ended.
            while (m_Queued.Count > 0 && !AnyPlaying())
            {
                var next = m_Queued[0];
                m_Queued.RemoveAt(0);
                foreach (var other in m_States) if (other != next) other.Stop();
                next.Start();
            }
        }

        public void Stop() { m_Queued.Clear(); foreach (var s in m_States) s.Stop(); }
        public void Stop(string name) { var s = Find(name); if (s != null) s.Stop(); }

        public bool isPlaying { get { Advance(); return AnyPlaying(); } }
        public bool IsPlaying(string name)
        {
            Advance();
            foreach (var s in m_States) if (s.name == name) return s.Playing;
            return false;
        }

        /// <summary>Nothing is posed, so sampling does nothing.</summary>
        public void Sample() { }

        public IEnumerator GetEnumerator() { Advance(); return new List<AnimationState>(m_States).GetEnumerator(); }
    }
}
