/*
 * Drives the club-dance overlay. Awake subscribes handlers to events on the shared
 * EventControl<DanceControl, int> instance. Each handler reads a JSON payload from args[0] or the
 * shared danceData string, then plays an animation or toggles a trigger object. Animations and
 * trigger objects are reached by indexing the inspector arrays with the AnimationFlag and ItemFlag
 * enums, so array order must match enum order. Button callbacks send MatchChoose and MatchApprove
 * back through the same instance. A one-byte save file at the configured path records whether the
 * new-teacher tip was dismissed, and Awake reads it before deciding whether to listen for
 * StartDance.
 */
using UnityEngine;
using System.Collections;
//using ClubEvent = GameCore.LogicControl.ClubEvent;
//using ClubUIEvent = GameCore.LogicControl.ClubUIEvent;
//using DanceEvent = GameCore.LogicControl.DanceEvent;
//using DanceControl = GameCore.LogicControl.DanceControl;
using MyJSON;

public class ClubGameUI : MonoBehaviour {
	/// <summary>
	/// Each member's integer value is an index into animations; for example ClubFailure is 8, so
	/// animations needs at least nine entries for MatchResult to reach it.
	/// </summary>
	enum AnimationFlag {
		Show, Match, Club, MineShow, ChooseSuccess, ChooseFailure, MatchSuccess, ClubSuccess, ClubFailure, 
	}

	/// <summary>
	/// Each member's value indexes items: Choose is 0, Approve1 to Approve3 are 1 to 3, NewTeacher
	/// is 4 and NewTeacherTrigger is 5.
	/// </summary>
	enum ItemFlag {
		Choose, Approve1, Approve2, Approve3, NewTeacher, NewTeacherTrigger, 
	}

	/// <summary>
	/// Holds the dismissal flag loaded in Awake; closeNewTeacher stays false when no save file
	/// exists.
	/// </summary>
	class UIData {
		public bool closeNewTeacher;
	}

	public Animation[] animations;
	public GameObject[] items;
	public Transform[] addHearts;
	public string[] extraFields;
	public GameObject[] extraItems;

	private UIData _uiData = new UIData();

	private Animation _show { get { return animations[(int)AnimationFlag.Show]; } }
	private Animation _match { get { return animations[(int)AnimationFlag.Match]; } }
	private Animation _club { get { return animations[(int)AnimationFlag.Club]; } }
	private Animation _mineShow { get { return animations[(int)AnimationFlag.MineShow]; } }
	private Animation _clubSuccess { get { return animations[(int)AnimationFlag.ClubSuccess]; } }
	private Animation _clubFailure { get { return animations[(int)AnimationFlag.ClubFailure]; } }

	private GameObject _chooseTrigger { get { return items[(int)ItemFlag.Choose]; } }

	/// <summary>
	/// Builds a fresh three-element list on each access holding items 1 to 3 in order, so list
	/// position 0 is Approve1; callers either index it or use IndexOf on it.
	/// </summary>
	private System.Collections.Generic.List<GameObject> _approveTriggers
	{
		get
		{
			var result = new System.Collections.Generic.List<GameObject>();
			result.Add(items[(int)ItemFlag.Approve1]);
			result.Add(items[(int)ItemFlag.Approve2]);
			result.Add(items[(int)ItemFlag.Approve3]);
			return result;
		}
	}

	private GameObject _newTeacher { get { return items[(int)ItemFlag.NewTeacher]; } }
	/// <summary>
	/// Looked up with GetComponent on every access; its checked state is read only when the tip
	/// closes.
	/// </summary>
	private UICheckbox _newTeacherTrigger { get { return items[(int)ItemFlag.NewTeacherTrigger].GetComponent<UICheckbox>(); } }

	private bool _closeNewTeacher
	{
		get { return _uiData.closeNewTeacher; }
		set { _uiData.closeNewTeacher = value; }
	}

	void Awake()
	{
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.ShowStart,	ShowStart);
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.MatchStart,	MatchStart);
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.ClubStart,	ClubStart);

		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.ShowMine,	ShowMine);
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.ChooseSwitch,	ChooseSwitch);
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.ApproveSwitch,ApproveSwitch);
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.ApproveResult,ApproveResult);
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.ApproveFailure,ApproveFailure);
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.MatchResult,	MatchResult);
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubUIEvent.AddHearts,	AddHearts);

		// The save file holds the single byte written by OnNewTeacherCloseClick, and only its
		// first byte is read; a value of 1 means the checkbox was ticked and the tip stays
		// suppressed.
		if(System.IO.File.Exists(Singleton<Config>.instance.clubDanceSaveFile))
		{
			_closeNewTeacher = (bool) (System.IO.File.ReadAllBytes(Singleton<Config>.instance.clubDanceSaveFile)[0] == 1);
		}

		// The StartDance hook is registered only after the flag is loaded, so when the tip is
		// suppressed ShowTips is never subscribed and cannot run.
		if(_closeNewTeacher == false)
		{
			EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.StartDance, ShowTips);
		}
	}

	/// <summary>
	/// Shows the tip only when the current user's name is a key under slots in danceData, then
	/// schedules it to close after 5 seconds measured on EventControl time.
	/// </summary>
	private void ShowTips(params object[] args)
	{
		JsonData jd = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);

		if(jd["slots"].ContainsKey(UserMgr.getInstance.UserName))
		{
			_newTeacher.SetActive(true);

			StartCoroutine(CloseNewTeacherCoroutine(5f));
		}
	}
	
	/// <summary>
	/// Waits by comparing TimeSince against a start taken from realTime, checking once per frame,
	/// then runs the same close path as the button, which also rewrites the save file from the
	/// checkbox state.
	/// </summary>
	private IEnumerator CloseNewTeacherCoroutine(float duration)
	{
		float time = EventControl<DanceControl, int>.instance.realTime;
		
		while(EventControl<DanceControl, int>.instance.TimeSince(time) < duration)
		{
			yield return 1;
		}
		
		OnNewTeacherCloseClick();
	}

	private void ShowStart(params object[] args)
	{
		PlayAnimation(AnimationFlag.Show);
	}

	private void MatchStart(params object[] args)
	{
		PlayAnimation(AnimationFlag.Match);
	}

	private void ClubStart(params object[] args)
	{
		PlayAnimation(AnimationFlag.Club);
	}

	/// <summary>
	/// The payload's duration sets how long the first MineShow play is left running;
	/// inactiveWhenPlayFinish is false, so the object stays visible until showMineEnd takes over.
	/// </summary>
	private void ShowMine(params object[] args)
	{
		string json = (string) args[0];
		JsonData jd = JsonMapper.ToObject(json);

		float duration = jd["duration"].ToFloat();
		PlayAnimation(AnimationFlag.MineShow, false);

		StartCoroutine(showMineEnd(duration));
	}

	/// <summary>
	/// After the delay, takes the first AnimationState from the component's enumeration and makes
	/// its clip the default before playing again with auto-hide. PlayAnimation skips an animation
	/// that is still playing, so this second play starts only if the first has stopped by then.
	/// </summary>
	private IEnumerator showMineEnd(float duration)
	{
		float time = EventControl<DanceControl, int>.instance.realTime;

		while(EventControl<DanceControl, int>.instance.TimeSince(time) < duration)
		{
			yield return 1;
		}

		var _e = _mineShow.GetEnumerator();
		_e.MoveNext();
		AnimationState _s = (AnimationState)_e.Current;
		_mineShow.clip = _s.clip;
		PlayAnimation(AnimationFlag.MineShow);
	}

	/// <summary>
	/// Compares the payload's slot and choose_slot with my_slot from danceData. Example: slot 2,
	/// choose_slot 4, my_slot 4 and success true plays MatchSuccess. With success false and slot 4,
	/// ChooseSuccess plays; with success false and slot 2, nothing plays.
	/// </summary>
	private void ApproveResult(params object[] args)
	{
		string json = (string) args[0];
		JsonData jd = JsonMapper.ToObject(json);

		int slot = jd["slot"].ToInt();
		int chooseSlot = jd["choose_slot"].ToInt();
		bool success = jd["success"].ToBoolean();

		JsonData _jd = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		int mySlot = _jd["my_slot"].ToInt();

		if(success && (slot == mySlot || chooseSlot == mySlot))
		{
			PlayAnimation(AnimationFlag.MatchSuccess);
		}
		else if(slot == mySlot)
		{
			PlayAnimation(AnimationFlag.ChooseSuccess);
		}
	}

	/// <summary>
	/// Plays ChooseFailure only when the failing slot equals this player's my_slot; failures in
	/// other slots are ignored.
	/// </summary>
	private void ApproveFailure(params object[] args)
	{
		string json = (string) args[0];
		JsonData jd = JsonMapper.ToObject(json);

		int slot = jd["slot"].ToInt();

		JsonData _jd = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		int mySlot = _jd["my_slot"].ToInt();

		if(slot == mySlot)
		{
			PlayAnimation(AnimationFlag.ChooseFailure);
		}
	}

	/// <summary>
	/// Ignores its args and decides from danceData: an empty club_group plays ClubFailure, and any
	/// entry plays ClubSuccess.
	/// </summary>
	private void MatchResult(params object[] args)
	{
		string danceData = EventControl<DanceControl, int>.instance.danceData;
		JsonData jd = JsonMapper.ToObject(danceData);

		PlayAnimation(jd["club_group"].Count == 0 ? AnimationFlag.ClubFailure : AnimationFlag.ClubSuccess);
	}

	private void ChooseSwitch(params object[] args)
	{
		string json = (string) args[0];
		JsonData jd = JsonMapper.ToObject(json);
		bool show = jd["show"].ToBoolean();

		_chooseTrigger.SetActive(show);
	}

	/// <summary>
	/// An approve_trigger of 0 applies show to all three approve objects. Values 1 to 3 pick from
	/// the zero-based list after subtracting one, so 2 selects list position 1, which is items[2].
	/// </summary>
	private void ApproveSwitch(params object[] args)
	{
		string json = (string) args[0];
		JsonData jd = JsonMapper.ToObject(json);

		int approveTrigger = jd["approve_trigger"].ToInt();
		bool show = (bool) jd["show"].ToBoolean();

		if(approveTrigger == 0)
		{
			foreach(var item in _approveTriggers)
			{
				item.SetActive(show);
			}
		}
		else
		{
			var item = _approveTriggers[approveTrigger - 1];

			// When pos is present, the point is projected through the 3D-layer camera to screen
			// space and back out through the 2D-layer camera, then shifted 0.1 units right; z is
			// kept from the object's current position.
			if(jd.ContainsKey("pos"))
			{
				float x = jd["pos"]["x"].ToFloat();
				float y = jd["pos"]["y"].ToFloat();

				var uicamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("2D"));
				var camera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("3D"));

				Vector3 pos = camera.WorldToScreenPoint(new Vector3(x, y, 0));
				Vector3 uipos = uicamera.ScreenToWorldPoint(pos);
				item.transform.position = new Vector3(uipos.x + 0.1f, uipos.y, item.transform.position.z);
			}

			item.SetActive(show);
		}
	}

	/// <summary>
	/// Uses the first addHearts entry not already active in the hierarchy, so overlapping calls
	/// each take a different entry; when all are active, the call shows nothing.
	/// </summary>
	private void AddHearts(params object[] args)
	{
		string json = (string) args[0];
		JsonData jd = JsonMapper.ToObject(json);

		float x = jd["x"].ToFloat();
		float y = jd["y"].ToFloat();


		// Same 3D-to-2D camera projection as ApproveSwitch, mapping the payload's world x and y
		// into UI space.
		var uicamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("2D"));
		var camera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("3D"));

		Vector3 pos = camera.WorldToScreenPoint(new Vector3(x, y, 0));
		Vector3 uipos = uicamera.ScreenToWorldPoint(pos);

		foreach(var addHeart in addHearts)
		{
			if(addHeart.gameObject.activeInHierarchy == true)
			{
				continue;
			}

			NGUITools.SetActive(addHeart.gameObject, true);
			addHeart.gameObject.GetComponentInChildren<UILabel>().param = 
						Singleton<GlobalManager>.instance.clubMatchAddHearts.ToString();

			addHeart.position = new Vector3(uipos.x, uipos.y, addHeart.position.z);

			// The heart rises 160 local units over 1.5 seconds with ease-out. The alpha tween's
			// finish callback deactivates the object, which makes the entry available to the next
			// call.
			TweenPosition.Begin(addHeart.gameObject, 1.5f, addHeart.localPosition + new Vector3(0, 160), false).method = UITweener.Method.EaseOut;
			TweenAlpha.Begin(addHeart.gameObject, 0.5f, 1, 0, 1, delegate(UITweener tween)
			{
				NGUITools.SetActive(addHeart.gameObject, false);
			}).method = UITweener.Method.EaseOut;

			break;
		}
	}

	/// <summary>
	/// Writes one byte, 1 when the checkbox is ticked and 0 otherwise, which Awake reads on the
	/// next load; it runs both from the button and after the timed close.
	/// </summary>
	private void OnNewTeacherCloseClick()
	{
		_newTeacher.SetActive(false);

		System.IO.File.WriteAllBytes(Singleton<Config>.instance.clubDanceSaveFile, 
		                             new byte[] {(byte)(_newTeacherTrigger.isChecked == true ? 1 : 0)});
	}

	/// <summary>
	/// Raises MatchChoose without a payload, then hides the choose prompt.
	/// </summary>
	private void OnChooseClick()
	{
		EventControl<DanceControl, int>.instance.TriggerEvent(ClubEvent.MatchChoose);
		_chooseTrigger.SetActive(false);
	}

	private void OnNoChooseClick()
	{
		_chooseTrigger.SetActive(false);
	}

	/// <summary>
	/// Sends the clicked object's position in the zero-based approve list, for example 0 for
	/// Approve1, then hides all three approve objects.
	/// </summary>
	private void OnApproveClick(GameObject approveTrigger)
	{
		var jd = new JsonData();
		jd["approve_trigger"] = _approveTriggers.IndexOf(approveTrigger);
		EventControl<DanceControl, int>.instance.TriggerEvent(ClubEvent.MatchApprove, jd.ToJson());

		foreach(var item in _approveTriggers)
		{
			item.SetActive(false);
		}
	}

	private void PlayAnimation(AnimationFlag animationFlag, bool inactiveWhenPlayFinish = true)
	{
		PlayAnimation(animations[(int)animationFlag], inactiveWhenPlayFinish);
	}

	/// <summary>
	/// Does nothing when the component is disabled or already playing, so events that arrive during
	/// a play are dropped. When the parent carries a UILayout, the parent is activated instead of
	/// the object itself, and InactiveWhenPlayFinish applies the same rule when hiding.
	/// </summary>
	private void PlayAnimation(Animation animation, bool inactiveWhenPlayFinish = true)
	{
		if(animation.enabled == true && animation.isPlaying == false)
		{
			if(animation.transform.parent != null && animation.transform.parent.GetComponent<UILayout>() != null)
			{
				animation.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				animation.gameObject.SetActive(true);
			}
			animation.Play();

			if(inactiveWhenPlayFinish == true)
			{
				StartCoroutine(InactiveWhenPlayFinish(animation));
			}
		}
	}

	private IEnumerator InactiveWhenPlayFinish(AnimationFlag animationFlag)
	{
		return InactiveWhenPlayFinish(animations[(int)animationFlag]);
	}

	/// <summary>
	/// Checks once per frame until the animation stops, then deactivates the parent or the object
	/// by the same UILayout rule PlayAnimation used to activate it.
	/// </summary>
	private IEnumerator InactiveWhenPlayFinish(Animation animation)
	{
		while(animation != null && animation.isPlaying == true)
		{
			yield return 1;
		}

		if(animation.transform.parent != null && animation.transform.parent.GetComponent<UILayout>() != null)
		{
			animation.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			animation.gameObject.SetActive(false);
		}
	}
}
