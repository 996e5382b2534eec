/*
 * Drives the in-dance HUD of a rift mission from dance events registered in Awake. StartDance
 * plays the opening animation and moves the progress slider to the saved score. RoleState reads
 * the player's score from the shared danceData JSON and animates toward it. EndNotes triggers the
 * bonus animation; after a delay the bonus is added to danceData and RefreshScores is raised.
 * EndDance hides the panel. Only one ToScore coroutine runs at a time, through _toScoreRoutine,
 * and the items and animations arrays must follow the order of ItemFlag and AnimationFlag.
 */
using UnityEngine;
using System.Collections;
using MyJSON;

public class RiftGameUI : MonoBehaviour
{
    public Animation[] animations;
    public GameObject[] items;
    public string[] iconNames;
    public Vector3[] headOffsets;
    public string[] extraFields;
    public GameObject[] extraItems;

    /// <summary>
    /// Last score sent to the slider, used by RoleState to skip unchanged updates.
    /// </summary>
    private int _score { get { return _uiData.score; } set { _uiData.score = value; } }

    private UIData _uiData = new UIData();

    private IEnumerator _toScoreRoutine;
    
    private GameObject _othersHeadObject { get { return items[(int)ItemFlag.OthersHead]; } }
    private GameObject _panel { get { return items[(int)ItemFlag.Panel]; } }
    private UISlider _scoreProgress { get { return items[(int)ItemFlag.ScoreProgress].GetComponent<UISlider>(); } }
    private TweenRoll _scoreBonus { get { return items[(int)ItemFlag.ScoreBonus].GetComponent<TweenRoll>(); } }

    private Animation _opening { get { return animations[(int)AnimationFlag.Opening]; } }
    private Animation _success { get { return animations[(int)AnimationFlag.Success]; } }
    private Animation _bonus { get { return animations[(int)AnimationFlag.Bonus]; } }
    /// <summary>
    /// The unlock animation is optional: with only three animations this returns null and the
    /// unlock step is skipped.
    /// </summary>
    private Animation _unlock { get { return animations.Length > 3 ? animations[(int)AnimationFlag.Unlock] : null; } }

    public string userHead { get { return UserMgr.getInstance.StrHeadTime; } }
    public string username { get { return UserMgr.getInstance.UserName; } }
    public int userStar { get { return UserMgr.getInstance.StarFashion; } }
    public string othersHead { get { return Singleton<RiftManager>.instance.misson == null ? string.Empty : Singleton<RiftManager>.instance.misson.head; } }
    /// <summary>
    /// Returns empty when missionIndex is past the end of iconNames.
    /// </summary>
    public string othersIcon { get { return Singleton<RiftManager>.instance.missionIndex < iconNames.Length ? iconNames[(int)Singleton<RiftManager>.instance.missionIndex] : string.Empty; } }
    public int othersStar { get { return Singleton<RiftManager>.instance.misson == null ? 0 : Singleton<RiftManager>.instance.misson.starFashion; } }
    public int targetScore { get { return Singleton<RiftManager>.instance.passingScore; } }


    private void Awake()
    {
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.StartDance, StartDance);
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.RoleState, RoleState);
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.EndNotes, PlayBonusAnimation);
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.EndDance, EndDance);
    }

    private void Start()
    {
        // headOffsets may be shorter than the mission list; missions beyond it keep the prefab's
        // head position.
        if (Singleton<RiftManager>.instance.missionIndex < headOffsets.Length)
        {
            _othersHeadObject.transform.localPosition = headOffsets[(int)Singleton<RiftManager>.instance.missionIndex];
        }
    }

    private void StartDance(object[] args)
    {
        // Sets autoCheckUp to false and popupCount to one while the opening plays;
        // InactiveWhenPlayFinish sets the count back to 0 when the animation ends.
        PopupMask.autoCheckUp = false;
        PopupMask.popupCount = 1;

        PlayAnimation(_opening);

        // showSuccess is false here, so reaching the target through the stored starting score does
        // not play the success animation.
        _toScoreRoutine = ToScore(Singleton<RiftManager>.instance.score, EventControl<DanceControl, int>.instance.realTime, 0.2f, false);
        StartCoroutine(_toScoreRoutine);
    }

    private void RoleState(object[] args)
    {
        JsonData danceDataJson = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
        // The player's slot comes from slots keyed by user name, and the score is read from roles
        // under that slot.
        string slot = danceDataJson["slots"][UserMgr.getInstance.UserName].ToString();
        int score = danceDataJson["roles"][slot]["score"].ToInt();

        // The running tween is stopped before a new one starts, so two coroutines never drive the
        // slider at once.
        if (_score != score)
        {
            if (_toScoreRoutine != null)
                StopCoroutine(_toScoreRoutine);
            _toScoreRoutine = ToScore(score, EventControl<DanceControl, int>.instance.realTime, 0.2f);
            StartCoroutine(_toScoreRoutine);
            _score = score;
        }
    }

    private void PlayBonusAnimation(object[] args)
    {
        if (Singleton<RiftManager>.instance.bonus > 0)
        {
            PopupMask.autoCheckUp = false;
            PopupMask.popupCount = 1;

            _scoreBonus.changeTo = Singleton<RiftManager>.instance.bonus;

            PlayAnimation(_bonus);

            // bonusTweenDelay is the public field declared at the end of the class.
            StartCoroutine(PlayBonusTween(bonusTweenDelay));
        }
    }

    private void EndDance(object[] args)
    {
        _panel.SetActive(false);
    }

    private void PlayAnimation(AnimationFlag animationFlag)
    {
        PlayAnimation(animations[(int)animationFlag]);
    }

    private void PlayAnimation(Animation animation)
    {
        // InactiveWhenPlayFinish disables each Animation after it plays, so a later call on the
        // same Animation does nothing unless it is enabled again.
        if (animation.enabled && !animation.isPlaying)
        {
            animation.gameObject.SetActive(true);

            animation.Play();

            StartCoroutine(InactiveWhenPlayFinish(animation));
        }
    }

    private IEnumerator PlayBonusTween(float delay)
    {
        float time = EventControl<DanceControl, int>.instance.realTime;
        // The delay is timed with the dance clock's TimeSince rather than Unity time.
        while (EventControl<DanceControl, int>.instance.TimeSince(time) < delay)
            yield return 1;
        // Setting the speed to the clip's length makes it finish in one second: a 2-second clip
        // plays at speed 2.
        _success[_success.clip.name].speed = _success.clip.length;
        // The count-up lasts for the rest of the bonus clip minus one second: a 5-second clip at
        // time 1.5 gives 2.5 seconds.
        float duration = _bonus.clip.length - _bonus[_bonus.clip.name].time - 1;
        _scoreBonus.duration = duration;
        _scoreBonus.to = 0;
        _scoreBonus.Reset();
        _scoreBonus.Play(true);

        JsonData danceDataJson = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
        string slot = danceDataJson["slots"][UserMgr.getInstance.UserName].ToString();
        int score = danceDataJson["roles"][slot]["score"].ToInt();

        if (_toScoreRoutine != null)
            StopCoroutine(_toScoreRoutine);
        // The slider tweens to score plus bonus over the same duration as the bonus roll.
        _toScoreRoutine = ToScore(score + Singleton<RiftManager>.instance.bonus, EventControl<DanceControl, int>.instance.realTime, duration);
        StartCoroutine(_toScoreRoutine);

        // The stored score now includes the bonus; RiftNetwork.EndDance subtracts the bonus again
        // when it computes the net score.
        danceDataJson["roles"][slot]["score"] = score + Singleton<RiftManager>.instance.bonus;
        EventControl<DanceControl, int>.instance.danceData = danceDataJson.ToJson();

        EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.RefreshScores);
    }

    private IEnumerator InactiveWhenPlayFinish(AnimationFlag animationFlag)
    {
        return InactiveWhenPlayFinish(animations[(int)animationFlag]);
    }

    private IEnumerator InactiveWhenPlayFinish(Animation animation)
    {
        // Waits frame by frame until playback stops, then disables and hides the animation and
        // sets popupCount back to 0.
        while (animation != null && animation.isPlaying)
        {
            yield return 1;
        }

        animation.enabled = false;
        animation.gameObject.SetActive(false);

        PopupMask.popupCount = 0;
    }

    private IEnumerator ToScore(int toScore, float startTime, float duration, bool showSuccess = true)
    {
        float from = _scoreProgress.sliderValue;
        // Progress is measured from the starting score while that score is below the target, and
        // from 0 otherwise.
        int fromScore = Singleton<RiftManager>.instance.score < targetScore ? Singleton<RiftManager>.instance.score : 0;
        // Reaching the target fills 78% of the bar: with target 1000 and start 200, a score of 600
        // gives 400*0.78/800 = 0.39 and 1000 gives 0.78.
        float to = Mathf.Clamp01((toScore - fromScore) * 0.78f / (targetScore - fromScore));
        // If the bar is already past the 0.78 mark, the unlock animation is not played again.
        bool unlocked = _scoreProgress.sliderValue > 0.78f;
        // The slider only moves upward; when the goal is at or below the current value, the loop
        // is skipped and only the success check runs.
        while (_scoreProgress.sliderValue < to)
        {
            float deltaTime = EventControl<DanceControl, int>.instance.TimeSince(startTime);
            float factor = Mathf.Clamp01(deltaTime / duration);
            _scoreProgress.sliderValue = NGUIMath.Lerp(from, to, factor);
            if (!unlocked && _scoreProgress.sliderValue > 0.78f)
            {
                unlocked = true;
                if (_unlock != null)
                {
                    _unlock.Play();
                }
            }
            yield return 1;
        }

        // The success animation plays once the animation ends, but only when showSuccess is set
        // and the score has reached the target.
        if (showSuccess && toScore >= targetScore)
        {
            PlayAnimation(_success);
        }
    }

    private class UIData
    {
        public int score;
    }

    /// <summary>
    /// Values are indices into animations and must match its order.
    /// </summary>
    private enum AnimationFlag
    {
        Opening,
        Success,
        Bonus,
        Unlock
    }

    /// <summary>
    /// Values index the items array, so the inspector order must match.
    /// </summary>
    private enum ItemFlag
    {
        OthersHead,
        Panel,
        ScoreProgress,
        ScoreBonus
    }
    public float bonusTweenDelay = 1.0f;
}
