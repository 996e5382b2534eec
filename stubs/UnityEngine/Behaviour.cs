// Engine stand-in (Unity 4 UnityEngine): Behaviour — a component that can be enabled; a MonoBehaviour hears OnEnable/OnDisable.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                var mb = this as MonoBehaviour;
                if (mb == null || destroyed || !mb.awoken || m_GameObject.isAsset || !m_GameObject.activeInHierarchy) return;
                Host.Message(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }
}
