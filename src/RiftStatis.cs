/*
 * Shows the end-of-mission result screen. StatisDance, raised from RiftNetwork.OnTuiTuEndAck,
 * reads the result JSON. On success it shows the success item with gold and experience; on failure
 * it shows the failure item and, while resurrect times remain, the retry item, using up one.
 * Update sends the player back to the Rift scene once the popup mask is selected while a result is
 * visible, and _onBackClick keeps that to a single call. Other handlers set ModelLocator states
 * before preloading a scene.
 */
using UnityEngine;
using MyJSON;

public class RiftStatis : MonoBehaviour
{
    public GameObject[] items;
    public string[] extraFields;
    public GameObject[] extraItems;

    private bool _onBackClick { get { return _statisData.onBackClick; } set { _statisData.onBackClick = value; } }

    private StatisData _statisData = new StatisData();

    private GameObject _success { get { return items[(int)ItemFlag.Success]; } }
    private GameObject _failure { get { return items[(int)ItemFlag.Failure]; } }
    private GameObject _again { get { return items[(int)ItemFlag.Again]; } }

    public int gold { get { return _statisData.gold; } private set { _statisData.gold = value; } }
    public int experience { get { return _statisData.experience; } private set { _statisData.experience = value; } }
    /// <summary>
    /// Reward key and value come from the first RewardsManager entry, or 0 when there is none.
    /// </summary>
    public int rewardKey { get { return Singleton<RewardsManager>.instance[0] == null ? 0 : Singleton<RewardsManager>.instance[0].itemCode; } }
    public int rewardValue { get { return Singleton<RewardsManager>.instance[0] == null ? 0 : Singleton<RewardsManager>.instance[0].times; } }
    public int rebornCost { get { return Singleton<RiftManager>.instance.rebornCost; } }


    private void Awake()
    {
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.StatisDance, StatisDance);
    }

    private void Update()
    {
        // _onBackClick becomes true in OnBackClick, so the return runs at most once.
        if (!_onBackClick && PopupMask.selected)
        {
            if (_success.activeInHierarchy || _failure.activeInHierarchy)
            {
                OnBackClick();
            }
        }
    }

    private void OnDestroy()
    {
        Singleton<RewardsManager>.instance.Clear();
    }

    private void OnBackClick()
    {
        // Undoes the popupCount increment made in StatisDance.
        PopupMask.popupCount--;
        Preload.PreloadScene(State.StateRift);
        _onBackClick = true;
    }

    private void OnAgainClick()
    {
        Singleton<RiftManager>.instance.OnTuiTuStartReq();
    }

    private void GotoStarFashion()
    {
        // States and load name must be set before PreloadScene starts, since it loads by LoadName.
        ModelLocator.getInstance.PreState = State.StateRiftGame;
        ModelLocator.getInstance.CurState = State.StateLobby;
        ModelLocator.getInstance.LoadName = "StateLobby";
        StartCoroutine(Preload.PreloadScene());
    }

    private void GotoShop()
    {
        ModelLocator.getInstance.PreState = State.StateRiftGame;
        ModelLocator.getInstance.CurState = State.StateShop;
        ModelLocator.getInstance.LoadName = "Shopping Mall";
        StartCoroutine(Preload.PreloadScene());
    }

    private void StatisDance(object[] args)
    {
        // Unity's overloaded equality makes this true for a destroyed component, so an event
        // arriving after destruction is ignored.
        if (this == null) return;
        string jsonString = (string)args[0];
        JsonData statisDanceJson = JsonMapper.ToObject(jsonString);
        int result = statisDanceJson["result"].ToInt();

        if (result == 0)
        {
            experience = statisDanceJson["EXP"].ToInt();
            gold = statisDanceJson["gold"].ToInt();

            _success.SetActive(true);
        }
        else
        {
            _failure.SetActive(true);
            // Each failure with retries left shows the retry item and uses one up: with 1 left it
            // is shown and drops to 0, and the next failure shows none.
            if (Singleton<RiftManager>.instance.resurrectTimes != 0)
            {
                _again.SetActive(true);
                Singleton<RiftManager>.instance.resurrectTimes--;
            }
        }

        PopupMask.autoCheckUp = false;
        // Raises the count by one but to at least 1: from -1 it becomes 1, from 2 it becomes 3.
        if (++PopupMask.popupCount < 1) PopupMask.popupCount = 1;
    }

    private class StatisData
    {
        public int gold;
        public int experience;
        public bool onBackClick;
    }

    /// <summary>
    /// Order must match the items array.
    /// </summary>
    private enum ItemFlag
    {
        Success,
        Failure,
        Again
    }
}
