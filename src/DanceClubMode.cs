/*
 * Implements the club dance mode as a beat-driven state machine on top of DanceMode: each player's
 * slot is shown in turn, then a match round runs per slot, then a result pause, and finally free
 * club dancing. OnBeatStart advances the state every beat. The _clubState setter fires the
 * matching ClubEvent and switches notes, keyboard and camera whenever the state actually changes,
 * and it also resets the slot cursor. Slots and role names come from the JSON dance data held by
 * DanceControl, and camera, choose and approve requests go out as JSON events on the same hub.
 * Scoring uses fixed per-grade points, multiplied while the player's own slot is featured.
 */
using System.Collections.Generic;
using MyJSON;

public class DanceClubMode : DanceMode
{
    /// <summary>
    /// Per-session club state; the properties below forward to it.
    /// </summary>
    private class ClubData
    {
        public ClubState clubState = ClubState.None;
        public int showIndex = 0;                      //当前展示序号
        public int showSlot = 0;                       //当前展示角色
        public int stateStartBeats = 0;
        public string showName = null;                                  //当前展示角色名字
    }
    private enum ClubState
    {
        None,
        Show,           //角色展示
        Match,          //表演赛
        Result,
        Club,           //夜店
    }

    private ClubData _clubData = new ClubData();

    #region property

    private ClubState _clubState
    {
        set
        { 
            // Assigning the current state again does nothing, so no event or side effect repeats.
            if (_clubData.clubState != value)
            {
                switch(value)
                {
                    case ClubState.Show:
                        EventControl<DanceControl, int>.instance.TriggerEvent(
                            ClubEvent.ShowStart);
                        break;
                    case ClubState.Match:
                        EventControl<DanceControl, int>.instance.TriggerEvent(
                            ClubEvent.MatchStart);
                        SwitchNotes(false);
                        KeyboardSwitch(false, true);
                        // During the match the camera is locked to Camera_012; DanceCamera then
                        // stops its animation and poses that clip.
                        LockCamera(true, 12);
                        // Match and Result record the beat they began on so _stateBeats counts
                        // from zero. Show uses the absolute beat count instead, and Club needs no
                        // timing.
                        _stateStartBeats = _beats;
                        break;
                    case ClubState.Result:
                        EventControl<DanceControl, int>.instance.
                            TriggerEvent(ClubEvent.MatchResult);
                        _stateStartBeats = _beats;
                        break;
                    case ClubState.Club:
                        EventControl<DanceControl, int>.instance.TriggerEvent(
                            ClubEvent.ClubStart);
                        SwitchNotes(true);
                        KeyboardSwitch(true, true);
                        LockCamera(false, 12);
                        break;
                }
                // Every state change restarts slot iteration from the lowest slot.
                _showIndex = 0;
                _clubData.clubState = value;
            }
        }
        get{return _clubData.clubState;}
    }
    private int _showIndex
    {
        set{_clubData.showIndex = value;}
        get{return _clubData.showIndex;}
    }
    private int _showSlot
    {
        set{_clubData.showSlot = value;}
        get{return _clubData.showSlot; }
    }
    private int _mySlot
    {
        get { return EventControl<DanceControl, int>.instance.GetDanceData("my_slot").ToInt(); }
    }
    private bool _showMine
    {
        // True only while the featured slot is this player's own and the state is Show or Match.
        get { return _showSlot == _mySlot && (_clubState == ClubState.Show || 
            _clubState == ClubState.Match); }
    }
    private string _showName
    {
        set { _clubData.showName = value; }
        get { return _clubData.showName; }
    }
    private int _stateStartBeats
    {
        set { _clubData.stateStartBeats = value; }
        get { return _clubData.stateStartBeats; }
    }
    private int _stateBeats
    {
        // Beats since the last Match or Result entry; for example, entering at beat 40 makes beat
        // 45 give 5.
        get { return _beats - _stateStartBeats; }
    }

    protected override bool isAsync
    {
        get { return false; }
    }

    #endregion


    protected override void InitEventHandler()
    {
        base.InitEventHandler();
        EventControl<DanceControl, int>.instance.AddEventHanlder(
            ClubEvent.MatchChoose, MatchChoose);
    }

    protected override void OnBeatStart()
    {
        #region ClubState.None
        if (_clubState == ClubState.None)
        {
            _clubState = ClubState.Show;
        }
        #endregion

        #region ClubState.Show
        // A new slot is featured whenever the absolute beat count is a multiple of clubShowBeats.
        // After the last slot, the state moves to Match within this same call.
        if (_clubState == ClubState.Show && _beats % GlobalManager.instance.clubShowBeats == 0)
        {
            CalculateShowSlot();
            if (_showSlot == -1)
            {
                _clubState = ClubState.Match;
            }
            else
            {
                if (_showMine)
                {
                    JsonData json = new JsonData();
                    // The duration is in seconds, beats times one beat's length; for example, 8
                    // beats at 0.5 s gives 4.
                    json["duration"] = (int)GlobalManager.instance.clubShowBeats * _oneBeatTime;
                    EventControl<DanceControl, int>.instance.TriggerEvent(
                        ClubEvent.ShowMine, json.ToJson());
                }
                JsonData json2 = new JsonData();
                json2["slot"] = _showSlot;
                EventControl<DanceControl, int>.instance.TriggerEvent(
                    ClubEvent.ShowRole, json2.ToJson());
            }
        }
        // Other, non-onlooking players cheer. The part of the pas name after the last underscore
        // is replaced by clubCheerMotion, with "1" appended on odd beats so two motions alternate.
        // For "dance_a" on beat 7 this yields "dance_" plus the motion plus "1".
        if (_clubState == ClubState.Show && !_showMine && !_onlooker)
        {
            string baseName = curPasName.Substring(0, curPasName.LastIndexOf("_") + 1);
            curPasName = baseName + GlobalManager.instance.clubCheerMotion + (_beats % 2 == 0 ? string.Empty : "1");
        }
        #endregion

        #region ClubState.Match
        if (_clubState == ClubState.Match)
        {
            // Position within the current slot's round. A switch from Show earlier in this same
            // call gives 0 here, so the first slot is chosen immediately.
            int beats = _stateBeats % GlobalManager.instance.clubOneMatchBeats;
            if (beats == 0)
            {
                // Each round begins by closing the previous round's choose and approve panels
                // before picking the next slot.
                SwitchChoose(false);
                FinishApprove();
                CalculateShowSlot();
                if (_showSlot == -1)
                {
                    _clubState = ClubState.Result;
                }
                else
                {
                    JsonData json2 = new JsonData();
                    json2["slot"] = _showSlot;
                    EventControl<DanceControl, int>.instance.TriggerEvent(
                        ClubEvent.MatchRole, json2.ToJson());
                }
            }
            // Checked again because the block above may have moved the state to Result.
            if (_clubState == ClubState.Match)
            {
                // Non-featured players lose the choose panel after clubChooseBeats. Once the
                // choose, pas and approve beats have all passed, the choice round ends and the
                // featured player's approve panel closes.
                if (beats == GlobalManager.instance.clubChooseBeats)
                {
                    if (!_showMine)
                    {
                        SwitchChoose(false);
                    }
                }
                else if (beats == GlobalManager.instance.clubChooseBeats +
                    GlobalManager.instance.clubChoosePasBeats + 
                    GlobalManager.instance.clubApproveBeats)
                {
                    EventControl<DanceControl, int>.instance.TriggerEvent(
                        ClubEvent.ChooseFinish);
                    if(_showMine)
                    {
                        FinishApprove();
                    }
                }
            }
        }
        #endregion

        #region ClubState.Result
        // Club dancing begins exactly clubMatchResultBeats beats after the result started.
        if (_clubState == ClubState.Result && _stateBeats == GlobalManager.instance.clubMatchResultBeats)
        {
            _clubState = ClubState.Club;
        }
        #endregion
    }
    /// <summary>
    /// Picks the next slot in ascending order: the cursor _showIndex climbs until it equals an
    /// occupied slot, that slot is featured, and the cursor moves past it. With slots 3, 1 and 5,
    /// successive calls give 1, 3, 5 and then -1, since 5 is not below the largest slot. A featured
    /// slot looks up its role name under "roles"; at -1 the name is cleared.
    /// </summary>
    private void CalculateShowSlot()
    {
        JsonData json = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
        JsonData slots = json["slots"];
        List<int> slotList = new List<int>();
        foreach(KeyValuePair<string, SimpleJSON.JSONNode> value in slots)
        {
            slotList.Add(value.Value.AsInt);
        }
        slotList.Sort();
        // _showSlot starts at 0 and holds -1 after a finished pass, and both values let a new pass
        // begin from the reset cursor.
        if(_showSlot == 0 || _showSlot < slotList[slotList.Count - 1])
        {
            while (!slotList.Contains(_showIndex))
            {
                _showIndex ++;
            }
            _showSlot = _showIndex ++;
            JsonData roles = json["roles"];
            _showName = roles[_showSlot.ToString()]["name"].ToString();
        }
        else
        {
            _showSlot = -1;
            _showName = null;
        }
    }

    protected override bool OnBeatEndHandler(LEVEL_STEP levelStep)
    {
        if(levelStep == LEVEL_STEP.LS_WAIT_FOR_HITTING)
        {
            // In Match and Result, beats do not wait for input: the beat is closed and reported as
            // handled.
            if(_clubState == ClubState.Match || _clubState == ClubState.Result)
            {
                GotoNextBeat();
                OnBeatEnd();
                return true;
            }
        }
        return base.OnBeatEndHandler(levelStep);
    }

    protected override float CalculateBaseScore(int grade, int notesLevel, int combo)
    {
        // Indexed by grade, from clubPrefectPoint at 0 to clubMissPoint at 4; notes level and
        // combo play no part.
        int[] point = 
        {
            GlobalManager.instance.clubPrefectPoint,
            GlobalManager.instance.clubGreatPoint,
            GlobalManager.instance.clubCoolPoint,
            GlobalManager.instance.clubBadPoint,
            GlobalManager.instance.clubMissPoint
        };
        return point[grade] * (_showMine ? GlobalManager.instance.clubMineMultiples : 1);
    }
    protected override float CalculateExtraScore(int grade, int notesLevel, int combo)
    {
        // Club mode awards no extra score.
        return 0f;
    }

    /// <summary>
    /// The body is empty, so this mode plays no grade effect through this hook.
    /// </summary>
    protected override void PlayGradeEffect(string roleName, int grade, int combo)
    {
        
    }

	/// <summary>
	/// Answers a MatchChoose event by requesting a choice for the featured role's name.
	/// </summary>
	private void MatchChoose(params object[] args)
	{
		JsonData json = new JsonData();
		json ["roleName"] = _showName;
		EventControl<DanceControl, int>.instance.TriggerEvent (
			ClubEvent.ChooseRequest, json.ToJson());
	}

	/// <summary>
	/// Without toCamera, DanceCamera falls back to 10.
	/// </summary>
	private void LockCamera(bool lockCamera)
	{
        JsonData json = new JsonData();
        json["lock"] = lockCamera;
		EventControl<DanceControl, int>.instance.TriggerEvent(
			DanceEvent.SwitchCamera, json.ToJson());
	}

    private void LockCamera(bool lockCamera, int toCamera)
    {
        JsonData json = new JsonData();
        json["lock"] = lockCamera;
        json["toCamera"] = toCamera;
        EventControl<DanceControl, int>.instance.TriggerEvent(
            DanceEvent.SwitchCamera, json.ToJson());
    }

	private void SwitchChoose(bool show)
	{
		JsonData json = new JsonData();
		json ["show"] = show;
		EventControl<DanceControl, int>.instance.TriggerEvent (
            ClubEvent.ChooseSwitch, json.ToJson ());
	}

	/// <summary>
	/// Sends the approve panel's visibility together with a trigger index; FinishApprove hides the
	/// panel with index 0.
	/// </summary>
	private void SwitchApprove(bool show, int indexFromOne)
	{
		JsonData json = new JsonData();
		json ["show"] = show;
		json ["approve_trigger"] = indexFromOne;
		EventControl<DanceControl, int>.instance.TriggerEvent (
            ClubEvent.ApproveSwitch, json.ToJson ());
	}

	private void FinishApprove()
	{
		SwitchApprove (false, 0);
	}
}
