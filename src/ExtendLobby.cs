/*
 * Opens and closes a lobby panel. Extend plays the tweens forward and slides the object 0.5 units
 * along x; UnExtend plays them back and slides it -0.5, so a matched pair returns it to its start.
 */
using UnityEngine;

public class ExtendLobby : MonoBehaviour
{
    /// <summary>
    /// 伸展动画
    /// </summary>
    public UITweener[] tween;

    // Use this for initialization
    void Start()
    {

    }

    void Extend()
    {
        for (int i = 0; i < tween.Length; i++)
            tween[i].Play(true);

        iTween.MoveBy(this.gameObject, iTween.Hash("x", 0.5, "easeType", "easeInOutExpo", "loopType", "once", "delay", .1));
    }

    void UnExtend()
    {
        for (int i = 0; i < tween.Length; i++)
            tween[i].Play(false);

        iTween.MoveBy(this.gameObject, iTween.Hash("x", -0.5, "easeType", "easeInOutExpo", "loopType", "once", "delay", .1));
    }




}
