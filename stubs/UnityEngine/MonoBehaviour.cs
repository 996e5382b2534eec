// Engine stand-in (Unity 4 UnityEngine): MonoBehaviour — coroutines and delayed calls by name; the frame loop lives in Host.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine at once up to its first yield; it goes on in later frames (see Coroutine).</summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, Coroutine.MethodNameOf(routine)); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            foreach (MethodInfo m in Messages.Find(GetType(), methodName))
            {
                if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
                object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
                IEnumerator routine;
                try { routine = (IEnumerator)m.Invoke(this, args); }
                catch (TargetInvocationException e) { Host.LogException(e.InnerException ?? e, GetType().Name + "." + methodName); return null; }
                return Host.StartCoroutine(this, routine, methodName);
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method in " + GetType().Name);
            return null;
        }

        /// <summary>Stops this behaviour's coroutines made by the method of that name (started by name or as an IEnumerator).</summary>
        public void StopCoroutine(string methodName) { Host.StopCoroutines(this, methodName); }
        public void StopCoroutine(IEnumerator routine) { Host.StopCoroutine(this, routine); }
        public void StopAllCoroutines() { Host.StopCoroutines(this, null); }

        public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Host.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Host.CancelInvoke(this, methodName); }
    }
}
