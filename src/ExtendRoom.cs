/*
 * Opens and closes a room panel. Extend plays the tweens forward and slides the object 1 unit
 * along x; UnExtend plays them back and slides it -1, so a matched pair returns it to its start.
 */
using UnityEngine;

public class ExtendRoom : MonoBehaviour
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

        iTween.MoveBy(this.gameObject, iTween.Hash("x", 1, "easeType", "easeInOutExpo", "loopType", "once", "delay", .1));
    }

    void UnExtend()
    {
        for (int i = 0; i < tween.Length; i++)
            tween[i].Play(false);

        iTween.MoveBy(this.gameObject, iTween.Hash("x", -1, "easeType", "easeInOutExpo", "loopType", "once", "delay", .1));
    }




}
