/*
 * On Start, refreshes this object's avatar from the current user's head-file name and index.
 */
using UnityEngine;

public class exUISelfUpdata : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        iconSpriteInit.checkAndDownImage(UserMgr.getInstance.StrHeadTime, UserMgr.getInstance.UserIndex, gameObject);
    }
}
