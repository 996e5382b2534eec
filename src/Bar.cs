/*
 * Runs a timed bar. Begin enables the Timer and the child colliders and plays the begin tween
 * group; End plays the end group, disables both, and passes the timer's PassTime to
 * callWhenFinished on eventReceiver. Tween durations are rescaled whenever the timer's duration
 * changes between runs.
 */
using UnityEngine;

[RequireComponent(typeof(Timer)), AddComponentMenu("Gameplay/Bar")]
public class Bar : MonoBehaviour
{
    public int beginGroup;
    public int endGroup = 1;

    public GameObject eventReceiver;
    public string callWhenFinished;

    bool _playing;

    Timer _timer;
    UITweener[] _tweeners;
    Collider[] _colliders;

    float _duration;

    void Awake()
    {
        _timer = gameObject.GetComponent<Timer>();
        _tweeners = gameObject.GetComponentsInChildren<UITweener>();
        _colliders = gameObject.GetComponentsInChildren<Collider>();

        _timer.enabled = false;
        Collider(false);

        _duration = _timer.duration;
    }

    /// <summary>
    /// Tweeners in the chosen group restart from their beginning, and all others are disabled so no
    /// earlier group keeps running.
    /// </summary>
    void Play(int tweenGroup)
    {
        foreach (var tweener in _tweeners)
        {
            if (tweener.tweenGroup == tweenGroup)
            {
                tweener.Reset();
                tweener.Play(true);
            }
            else
            {
                tweener.enabled = false;
            }
        }
    }

    void Collider(bool enabled)
    {
        foreach (var collider in _colliders)
        {
            collider.enabled = enabled;
        }
    }

    void Begin()
    {
        // A second Begin while playing is ignored, so BeginWithDuration during a run changes the
        // timer's duration but not the tweens.
        if (_playing) return;

        // Rescales by the new timer duration over the old one: going from 10 to 5 seconds halves
        // every tweener, so 2s becomes 1s.
        if (!Mathf.Approximately(_duration, _timer.duration))
        {
            var ratio = _timer.duration / _duration;
            foreach (UITweener tweener in _tweeners)
            {
                tweener.duration *= ratio;
            }
        }

        _duration = _timer.duration;

        Play(beginGroup);
        _timer.enabled = true;
        Collider(true);

        _playing = true;
    }

    void BeginWithDuration(float duration)
    {
        _timer.duration = duration;
        Begin();
    }

    void End()
    {
        Play(endGroup);
        _timer.enabled = false;
        Collider(false);

        _playing = false;

        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
        {
            eventReceiver.SendMessage(callWhenFinished, _timer.PassTime, SendMessageOptions.DontRequireReceiver);
        }
    }
}
