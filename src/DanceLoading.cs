using UnityEngine;

/// <summary>
/// The dance scene counts as loading on the DanceControl hub until this object has started; the count going back to
/// zero is PreloadFinish, on which DanceMode asks the round's network side to tell the server (as DanceNetwork does for
/// the normal round; the rift round's RiftNetwork does not count itself).
/// </summary>
public class DanceLoading : MonoBehaviour
{
    void Awake()
    {
        EventControl<DanceControl, int>.instance.preloading++;
    }

    void Start()
    {
        EventControl<DanceControl, int>.instance.preloading--;
    }
}
