/*
 * Swings the object about its local z axis in half turns during the tween, starting from its
 * rotation in Start; cycles is the number of out-and-back swings per run.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Extend/Cycle")]
public class TweenCycle : UITweener
{
    public float cycles;

    Quaternion mRot;

    void Start()
    {
        mRot = transform.localRotation;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        float f = factor * cycles * 2f;
        int i = Mathf.FloorToInt(f);
        float remainer = f - i;

        // Odd half cycles count down toward -180 so that each half starts where the previous one
        // ended: with cycles 1, factor 0.25 is halfway to +180 and factor 0.75 is halfway to -180.
        remainer = i % 2 ==0 ? remainer : 1f - remainer;

        float rotZ = i % 2 == 0 ? 180f : -180f;

        transform.localRotation = Quaternion.Slerp(mRot, mRot * Quaternion.Euler(new Vector3(0f, 0f, rotZ)), remainer);
    }

    static public TweenCycle Begin(GameObject go, float duration, float cycles)
    {
        TweenCycle comp = UITweener.Begin<TweenCycle>(go, duration);
        comp.cycles = cycles;
        return comp;
    }
}
