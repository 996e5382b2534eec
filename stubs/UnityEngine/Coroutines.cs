// Engine stand-in (Unity 4 UnityEngine): yield instructions, Coroutine and AsyncOperation, stepped by Host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal AsyncOperation() { }
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    /// <summary>
    /// A running routine. What it yields decides when it goes on: null, a number or anything else = next frame;
    /// WaitForSeconds = once the frame clock has moved on that far; WaitForEndOfFrame = after LateUpdate;
    /// WWW / AsyncOperation = once isDone; a Coroutine = once it has finished; an IEnumerator runs nested, at once.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string method;
        internal readonly IEnumerator routine;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        float m_ResumeAt;
        int m_StepFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            this.owner = owner;
            this.method = method;
            this.routine = routine;
            m_Stack.Push(routine);
        }

        /// <summary>"Name" from a compiler-made iterator type such as "&lt;Name&gt;d__3" or "&lt;Name&gt;c__Iterator0".</summary>
        internal static string MethodNameOf(IEnumerator routine)
        {
            string n = routine == null ? "" : routine.GetType().Name;
            int end = n.IndexOf('>');
            return n.StartsWith("<") && end > 1 ? n.Substring(1, end - 1) : n;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (m_Wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || m_StepFrame == Host.frameCount) return false;
            if (m_Wait is WaitForSeconds) return Time.time >= m_ResumeAt;
            if (m_Wait is Coroutine) return ((Coroutine)m_Wait).done;
            if (m_Wait is AsyncOperation) return ((AsyncOperation)m_Wait).isDone;
            if (m_Wait is WWW) return ((WWW)m_Wait).isDone;
            return true;
        }

        /// <summary>Runs the routine to its next yield; an exception ends it and is printed.</summary>
        internal void Step()
        {
            m_StepFrame = Host.frameCount;
            while (!done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Host.LogException(e, "coroutine " + method + " of " + owner.GetType().Name);
                    done = true;
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                var nested = y as IEnumerator;
                if (nested != null) { m_Stack.Push(nested); continue; }
                m_Wait = y;
                var wait = y as WaitForSeconds;
                if (wait != null) m_ResumeAt = Time.time + wait.seconds;
                return;
            }
        }
    }
}
