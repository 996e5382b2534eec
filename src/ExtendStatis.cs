/*
 * Slides the object 0.5 units down with ExtendDown and back up with ExtendUp, easing in and out
 * after a 0.1 second delay.
 */
using UnityEngine;

public class ExtendStatis : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    void ExtendDown()
    {
        iTween.MoveBy(this.gameObject, iTween.Hash("y", -0.5, "easeType", "easeInOutExpo", "loopType", "once", "delay", .1));
    }

    void ExtendUp()
    {
        iTween.MoveBy(this.gameObject, iTween.Hash("y", 0.5, "easeType", "easeInOutExpo", "loopType", "once", "delay", .1));
    }


}
