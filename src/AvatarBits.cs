// Small components on avatar and effect prefabs.
using UnityEngine;

/// <summary>
/// Bone list of an avatar skeleton; attachments bind their skinned meshes to these bones.
/// Filled from the children when the prefab left it empty.
/// </summary>
public class AllBones : MonoBehaviour
{
    public Transform[] bones;

    void Awake()
    {
        if (bones == null || bones.Length == 0)
            bones = GetComponentsInChildren<Transform>();
    }
}

/// <summary>Turns the object to the same facing as its target (a camera), so labels and effects face the viewer.</summary>
public class LookAtTarget : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        if (target != null)
            transform.rotation = target.rotation;
    }
}

/// <summary>Keeps the object on its target's position while enabled; callers switch it off to place the object themselves.</summary>
public class ForwardValue : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        if (target != null)
            transform.position = target.position;
    }
}

/// <summary>Marker: a result-screen item carrying it stays shown.</summary>
public class ForwardOnceFlag : MonoBehaviour
{
}

/// <summary>Scene item of the speed-mode game, referenced from StateGame's inspector.</summary>
public class Knifes : MonoBehaviour
{
}
