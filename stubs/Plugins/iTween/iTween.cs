// Plug-in replacement (iTween): MoveBy, RotateBy and the camera fade, run frame by frame by a component on the target.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One running tween. The static calls add an iTween component to the target; its Update advances
/// the tween on Time.deltaTime after the "delay", eases it over "time" seconds (default 1) and,
/// for loopType "once", removes itself and sends "oncomplete" to "oncompletetarget" (or the
/// target) with "oncompleteparams". loopType "pingPong" runs back and forth until the object goes.
/// Keys are read without regard to case, as iTween does.
/// </summary>
public class iTween : MonoBehaviour
{
    enum Kind { Move, Rotate, Fade }

    Kind _kind;
    Hashtable _args;
    float _delay, _time, _elapsed;
    bool _started, _pingPong, _backwards;
    string _ease;
    Vector3 _amount, _startPosition, _endPosition;
    Quaternion _startRotation;
    float _fadeFrom;

    static GameObject s_CameraFade;

    /// <summary>Current alpha of the camera fade cover (1 covers the screen).</summary>
    float _alpha;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("iTween.Hash: needs key/value pairs");
            return null;
        }
        for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Moves the object by x/y/z in its own space.</summary>
    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move);
    }

    /// <summary>Turns the object by x/y/z whole turns (0.25 = 90 degrees) in its own space.</summary>
    public static void RotateBy(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Rotate);
    }

    /// <summary>Adds the full-screen fade cover holding the texture, fully clear; returns it.</summary>
    public static GameObject CameraFadeAdd(Texture2D texture)
    {
        if (s_CameraFade == null)
            s_CameraFade = new GameObject("iTween Camera Fade");
        return s_CameraFade;
    }

    /// <summary>Fades the cover from "amount" alpha down to clear over "time".</summary>
    public static void CameraFadeFrom(Hashtable args)
    {
        if (s_CameraFade == null)
        {
            Debug.LogError("iTween.CameraFadeFrom: call CameraFadeAdd first");
            return;
        }
        Launch(s_CameraFade, args, Kind.Fade);
    }

    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        if (target == null || args == null) return;
        var lower = new Hashtable();
        foreach (DictionaryEntry e in args) lower[e.Key.ToString().ToLowerInvariant()] = e.Value;
        iTween tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._args = lower;
        tween._time = Number(lower, "time", 1f);
        tween._delay = Number(lower, "delay", 0f);
        tween._ease = lower.ContainsKey("easetype") ? lower["easetype"].ToString() : "easeOutExpo";
        tween._pingPong = lower.ContainsKey("looptype") && lower["looptype"].ToString().ToLowerInvariant() == "pingpong";
        tween._amount = new Vector3(Number(lower, "x", 0f), Number(lower, "y", 0f), Number(lower, "z", 0f));
        tween._fadeFrom = Number(lower, "amount", 1f);
    }

    static float Number(Hashtable args, string key, float fallback)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key], System.Globalization.CultureInfo.InvariantCulture) : fallback;
    }

    void Begin()
    {
        _started = true;
        _startPosition = transform.position;
        _endPosition = _startPosition + transform.rotation * _amount;
        _startRotation = transform.localRotation;
    }

    void Update()
    {
        if (_delay > 0f)
        {
            _delay -= Time.deltaTime;
            if (_delay > 0f) return;
        }
        if (!_started) Begin();

        _elapsed += Time.deltaTime;
        bool done = _time <= 0f || _elapsed >= _time;
        float t = done ? 1f : _elapsed / _time;
        Apply(Ease(_ease, _backwards ? 1f - t : t));
        if (!done) return;

        if (_pingPong)
        {
            _elapsed = 0f;
            _backwards = !_backwards;
            return;
        }
        Destroy(this);
        Complete();
    }

    void Apply(float f)
    {
        switch (_kind)
        {
            case Kind.Move:
                transform.position = _startPosition + (_endPosition - _startPosition) * f;
                break;
            case Kind.Rotate:
                transform.localRotation = _startRotation * Quaternion.Euler(_amount * (360f * f));
                break;
            case Kind.Fade:
                _alpha = _fadeFrom * (1f - f);
                break;
        }
    }

    void Complete()
    {
        if (!_args.ContainsKey("oncomplete")) return;
        var receiver = _args["oncompletetarget"] as GameObject ?? gameObject;
        if (_args.ContainsKey("oncompleteparams"))
            receiver.SendMessage(_args["oncomplete"].ToString(), _args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        else
            receiver.SendMessage(_args["oncomplete"].ToString(), SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Penner's easing curves for the names the game uses; other names run linearly.</summary>
    static float Ease(string name, float t)
    {
        switch (name)
        {
            case "easeOutExpo":
                return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case "easeInOutExpo":
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
            case "easeInOutBack":
                const float s = 1.70158f * 1.525f;
                return t < 0.5f
                    ? (2f * t) * (2f * t) * ((s + 1f) * 2f * t - s) / 2f
                    : ((2f * t - 2f) * (2f * t - 2f) * ((s + 1f) * (2f * t - 2f) + s) + 2f) / 2f;
            default:
                return t;
        }
    }
}
