/*
 * Offers the same paired active and inactive properties, but each active setter acts only on its
 * first assignment; after that its latch stays true and later writes are ignored, even when the
 * first write changed nothing.
 */
using UnityEngine;

[AddComponentMenu("System/Active Control Once")]
public class ActiveControlOnce : MonoBehaviour
{
    /// <summary>
    /// Latches for the active setters; each turns true on the first write, whatever value was
    /// written.
    /// </summary>
    bool _activeSelfOnce;
    bool _activeInHierarchyOnce;
    bool _activeColliderOnce;
    bool _inactiveSelfOnce;
    bool _inactiveInHierarchyOnce;
    bool _inactiveColliderOnce;

    public bool activeSelf {
        get {
            return gameObject.activeSelf;
        }
        set {
            // Example: the object is already active, so a first write of true changes nothing but
            // still latches, and a later write of false is ignored.
            if (gameObject.activeSelf != value && !_activeSelfOnce)
            {
                gameObject.SetActive(value);
            }
            _activeSelfOnce = true;
        }
    }

    public bool activeInHierarchy {
        get {
            return gameObject.activeInHierarchy;
        }
        set {
            if (gameObject.activeInHierarchy != value && !_activeInHierarchyOnce)
            {
                gameObject.SetActive(value);
            }
            _activeInHierarchyOnce = true;
        }
    }

    public bool activeCollider {
        get
        {
            return GetComponent<Collider>() == null ? false : GetComponent<Collider>().enabled;
        }
        set
        {
            // A missing Collider still latches the setter.
            if (GetComponent<Collider>() != null && GetComponent<Collider>().enabled != value && !_activeColliderOnce)
            {
                GetComponent<Collider>().enabled = value;
            }
            _activeColliderOnce = true;
        }
    }

    public bool inactiveSelf
    {
        get
        {
            return !activeSelf;
        }
        set
        {
            // Routes through activeSelf and so shares its latch: after activeSelf = true, a write
            // of inactiveSelf = true does nothing.
            activeSelf = !value;
        }
    }

    public bool inactiveInHierarchy
    {
        get
        {
            return !activeInHierarchy;
        }
        set
        {
            activeInHierarchy = !value;
        }
    }

    public bool inactiveCollider
    {
        get
        {
            return !activeCollider;
        }
        set
        {
            activeCollider = !value;
        }
    }
}
