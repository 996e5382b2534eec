/*
 * Shows a reward-choice panel after a dance result event and lets the player pick one reward card,
 * or picks the first card once ten seconds pass. StatisDance parses the event's JSON rewards into
 * _rewards, shows the panel and stamps _time, and Update then watches the elapsed time.
 * OnRewardClick runs once, registering every reward with ClubRewardsManager so that the clicked
 * card gets _rewards[0]. It then starts a coroutine that flips the chosen card, flips the others
 * and hides the panel.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using MyJSON;
using UnityEngine;

public class ClubStatis : MonoBehaviour {
    private class StatisData {
        public bool onRewardClick;
        public float time;
        public int remainingTime;
    }

    private class Reward {
        public int itemCode;
        public int times;
        public int days;
    }

    public string[] extraFields;
    public GameObject[] extraItems;

    private StatisData _statisData = new StatisData();
    public List<GameObject> rewardItems = new List<GameObject>();
    private List<Reward> _rewards = new List<Reward>();

    private bool _onRewardClick { get { return _statisData.onRewardClick; } set { _statisData.onRewardClick = value; } }

    private float _time { get { return _statisData.time; } set { _statisData.time = value; } }

    private float _passTime { get { return EventControl<DanceControl, int>.instance.TimeSince(_time); } }

    /// <summary>
    /// While no card is picked, this recomputes ceil(10 - elapsed) and clamps it at 0, so 3.2 s
    /// elapsed gives 7; after a pick it keeps returning the last value.
    /// </summary>
    public int remainingTime {
        get {
            if (!_onRewardClick) {
                _statisData.remainingTime = Mathf.Max(Mathf.CeilToInt(10.0f - _passTime), 0);
            }

            return _statisData.remainingTime;
        }
    }

    void Awake() {
        EventControl<DanceControl, int>.instance.AddEventHanlder(ClubStatisEvent.StatisDance, StatisDance);
    }

	void Start () {
        // The panel, which is the first child, starts hidden and only appears once StatisDance has
        // rewards.
        transform.GetChild(0).gameObject.SetActive(false);
    }

    void Update() {
        // _time stays 0 until StatisDance runs, so the timeout can't fire before rewards exist;
        // past ten seconds the first card is picked for the player.
        if(_time != 0.0f && !_onRewardClick && _passTime > 10.0f) {
            OnRewardClick(rewardItems[0]);
        }
    }

    void OnDestroy() {
        Singleton<ClubRewardsManager>.instance.Clear();
    }

    void StatisDance(params object[] args) {
        // args[0] must be a JSON string whose "rewards" array holds objects with rewardID, times
        // and days; they are appended in array order.
        string jsonString = (string)args[0];
        JsonData statisJson = JsonMapper.ToObject(jsonString);
        JsonData rewardsJson = statisJson["rewards"];

        for(int i = 0; i != rewardsJson.Count; i++) {
            JsonData rewardJson = rewardsJson[i];
            Reward reward = new Reward();
            
            reward.itemCode = rewardJson["rewardID"].ToInt();
            reward.times = rewardJson["times"].ToInt();
            reward.days = rewardJson["days"].ToInt();

            _rewards.Add(reward);
        }

        transform.GetChild(0).gameObject.SetActive(true);
        _time = EventControl<DanceControl, int>.instance.realTime;
    }

    void OnRewardClick(GameObject rewardItem) {
        if (_onRewardClick) {
            return;
        }

        int rewardIndex = rewardItems.IndexOf(rewardItem);

        for (int i = 0; i != _rewards.Count; i++) {
            // Maps card slot i to a reward. The clicked slot gets reward 0, slots before it shift
            // up by one and slots after it keep their index, so with rewardIndex 2 and four
            // rewards, slots 0..3 get rewards 1, 2, 0, 3. An IndexOf of -1 leaves the order
            // unchanged.
            int index = i != rewardIndex ? i < rewardIndex ? i + 1 : i : 0;
            Reward reward = _rewards[index];
            ClubRewardsManager.RewardInformation rewardInformation = new ClubRewardsManager.RewardInformation();

            rewardInformation.itemCode = reward.itemCode;
            rewardInformation.times = reward.times;
            rewardInformation.days = reward.days;

            Singleton<ClubRewardsManager>.instance.AddInformation(reward.itemCode, rewardInformation);
        }

        OpenReward(rewardItem);
        _onRewardClick = true;
    }

    void OpenReward(GameObject rewardItem) {
        StartCoroutine(OpenRewardCoroutine(rewardItem));
    }

    IEnumerator OpenRewardCoroutine(GameObject rewardItem) {
        UIButtonTween rewardButtonTween = rewardItem.GetComponent<UIButtonTween>();
        rewardButtonTween.Play(true);

        foreach (GameObject item in rewardItems) {
            // Colliders are turned off so no other card can be clicked while the reveal plays.
            item.GetComponent<Collider>().enabled = false;
        }

        // yield return 1 waits one frame, and the one-second pauses use the DanceControl clock
        // instead of Unity time.
        while(rewardButtonTween.isPlaying) {
            yield return 1;
        }

        float delayTime = EventControl<DanceControl, int>.instance.realTime;
        while (EventControl<DanceControl, int>.instance.TimeSince(delayTime) < 1.0f) {
            yield return 1;
        }

        // Flips every card that was not chosen so the player sees what they missed, then waits
        // until all of those tweens finish.
        foreach (GameObject item in rewardItems) {
            if (item == rewardItem) {
                continue;
            }

            UIButtonTween buttonTween = item.GetComponent<UIButtonTween>();
            buttonTween.Play(true);
        }

        foreach (GameObject item in rewardItems) {
            if (item == rewardItem) {
                continue;
            }

            UIButtonTween buttonTween = item.GetComponent<UIButtonTween>();
            while (buttonTween.isPlaying) {
                yield return 1;
            }
        }

        delayTime = EventControl<DanceControl, int>.instance.realTime;
        while (EventControl<DanceControl, int>.instance.TimeSince(delayTime) < 1.0f) {
            yield return 1;
        }

        transform.GetChild(0).gameObject.SetActive(false);
    }
}
