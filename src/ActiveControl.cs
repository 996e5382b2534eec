/*
 * Exposes a GameObject's active state and its Collider's enabled flag as paired bool properties,
 * so each can be driven like a plain field; the inactive variants read and write the negation of
 * the active ones.
 */
using UnityEngine;

[AddComponentMenu("System/Active Control")]
public class ActiveControl : MonoBehaviour
{
    public bool activeSelf {
        get {
            return gameObject.activeSelf;
        }
        // SetActive is called only when the value differs, so assigning the current value again
        // does nothing.
        set {
            if (gameObject.activeSelf != value)
            {
                gameObject.SetActive(value);
            }
        }
    }

    public bool activeInHierarchy {
        get {
            return gameObject.activeInHierarchy;
        }
        // The check uses activeInHierarchy but the change goes through SetActive on the object's
        // own flag; under an inactive parent, assigning true sets the own flag while
        // activeInHierarchy still reads false.
        set {
            if (gameObject.activeInHierarchy != value)
            {
                gameObject.SetActive(value);
            }
        }
    }

    public bool activeCollider {
        get {
            // Reads false when there is no Collider, so inactiveCollider then reads true.
            return GetComponent<Collider>() == null ? false : GetComponent<Collider>().enabled;
        }
        set {
            // Without a Collider the assignment is ignored.
            if (GetComponent<Collider>() == null || GetComponent<Collider>().enabled == value)
            {
                return;
            }
            GetComponent<Collider>().enabled = value;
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
