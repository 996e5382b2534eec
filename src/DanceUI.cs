/*
 * Runs the in-dance HUD. Awake subscribes handlers on the shared EventControl<DanceControl, int>
 * instance and disables two checkboxes; Start fills the song title, restores both checkbox states
 * from dance data and re-enables them. Handlers then update the countdown, progress tween, grade
 * popup, score ranking and pre-dance info panel from a JSON payload in args[0] or from dance data.
 * Widgets are reached by indexing items with ItemFlag or found by child name, and lookups are
 * cached in UIData. Checkbox and button callbacks send SwitchScene, SwitchCamera and DanceLeave
 * back through the same instance.
 */
using UnityEngine;
using System.Collections;
//using DanceEvent = GameCore.LogicControl.DanceEvent;
//using DanceControl = GameCore.LogicControl.DanceControl;
using MyJSON;

public class DanceUI : MonoBehaviour {
	/// <summary>
	/// Member values index items, from Panel at 0 to ButtonBack at 10, so the inspector array order
	/// must follow this enum.
	/// </summary>
	private enum ItemFlag {
		Panel, SongTitle, SongTime, SongProgress, SceneSwitch, CameraSwitch, GradeAnimate, ButtonCondition, PanelMarryCondition, StartUI, ButtonBack, 
	}

	/// <summary>
	/// Caches components found by child name on first access, so later calls skip the transform
	/// search.
	/// </summary>
	class UIData {
		public UILabel[] roles;
		public UILabel[] scores;
		public UISprite gradeSprite;
		public UISprite comboXPurple;
		public TweenRoll gradeCombo;
	}

	public GameObject[] items;
	public GameObject[] ranks;
	public string[] extraFields;
	public GameObject[] extraItems;

	private UIData _uiData = new UIData();
	/// <summary>
	/// JudgeResult indexes this array with the payload's grade, so grade 0 shows the first name and
	/// grades must stay within the array's length.
	/// </summary>
	[SerializeField]
	private string[] gradeName = new string[] {"perfect", "great", "cool", "bad", "miss",};

	private GameObject _panel { get { return items[(int)ItemFlag.Panel]; } }
	private UILabel _songTitle { get { return items[(int)ItemFlag.SongTitle].GetComponent<UILabel>(); } }
	private UILabel _songTime { get { return items[(int)ItemFlag.SongTime].GetComponent<UILabel>(); } }
	private UITweener _songProgress { get { return items[(int)ItemFlag.SongProgress].GetComponent<UITweener>(); } }
	private UICheckbox _sceneSwitch { get { return items[(int)ItemFlag.SceneSwitch].GetComponent<UICheckbox>(); } }
	private UICheckbox _cameraSwitch { get { return items[(int)ItemFlag.CameraSwitch].GetComponent<UICheckbox>(); } }
	private GameObject _gradeAnimate { get { return items[(int)ItemFlag.GradeAnimate]; } }
	private GameObject _buttonCondition { get { return items[(int)ItemFlag.ButtonCondition]; } }
	private GameObject _panelMarryCondition { get { return items[(int)ItemFlag.PanelMarryCondition]; } }

	private UISprite _gradeSprite
	{
		get
		{
			if(_uiData.gradeSprite == null)
			{
				_uiData.gradeSprite = _gradeAnimate.transform.Find("GradeSprite").GetComponent<UISprite>();
			}

			return _uiData.gradeSprite;
		}
	}

	private UISprite _comboXPurple
	{
		get
		{
			if(_uiData.comboXPurple == null)
			{
				_uiData.comboXPurple = _gradeAnimate.transform.Find("ComboXPurple").GetComponent<UISprite>();
			}
			
			return _uiData.comboXPurple;
		}
	}

	private TweenRoll _gradeCombo
	{
		get
		{
			if(_uiData.gradeCombo == null)
			{
				_uiData.gradeCombo = _gradeAnimate.transform.Find("GradeCombo").GetComponent<TweenRoll>();
			}
			
			return _uiData.gradeCombo;
		}
	}

	/// <summary>
	/// On first access, builds one label per ranks entry from its Name child; the label for rank i
	/// sits at index i, which is the order SortScores fills.
	/// </summary>
	private UILabel[] _roles
	{
		get
		{
			if(_uiData.roles == null)
			{
				_uiData.roles = new UILabel[ranks.Length];
				
				for(int i = 0; i != ranks.Length; ++i)
				{
					Transform trans = ranks[i].transform.Find("Name");
					_uiData.roles[i] = trans.GetComponent<UILabel>();
				}
			}
			
			return _uiData.roles;
		}
	}
	
	/// <summary>
	/// Same lazy build as _roles, reading each rank's Score child.
	/// </summary>
	private UILabel[] _scores
	{
		get
		{
			if(_uiData.scores == null)
			{
				_uiData.scores = new UILabel[ranks.Length];
				
				for(int i = 0; i != ranks.Length; ++i)
				{
					Transform trans = ranks[i].transform.Find("Score");
					_uiData.scores[i] = trans.GetComponent<UILabel>();
				}
			}
			
			return _uiData.scores;
		}
	}
    private GameObject startUI { get { return items[(int)ItemFlag.StartUI]; } }
	private GameObject _buttonBack { get { return items[(int)ItemFlag.ButtonBack]; } }

	void Awake()
	{
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.TimePass, TimePass);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.StartDance, PlayMusic);
		// SortScores is registered for StartDance, RoleState, RoleLeave and RefreshScores, so the
		// ranking rebuilds after each of these events.
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.StartDance, SortScores);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.OnlookerSet, OnlookerSet);

		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.RoleState, SortScores);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.RoleLeave, SortScores);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.JudgeResult, JudgeResult);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.RefreshScores, SortScores);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.EndDance, EndDance);		

		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.RoleShowStart,ShowStartUI);//角色表演开始前的界面显示


		// Both checkboxes stay disabled until Start has set their startsChecked values from dance
		// data.
		_sceneSwitch.enabled = false;
		_cameraSwitch.enabled = false;
	}

	void Start()
	{
		// 歌名
		_songTitle.text = EventControl<DanceControl, int>.instance.GetDanceData("songTitle").ToString();

		// 隐藏场景
		_sceneSwitch.startsChecked = EventControl<DanceControl, int>.instance.GetDanceData("scene_flag").ToInt() == 1;
		// 暂停摄像机
		_cameraSwitch.startsChecked = EventControl<DanceControl, int>.instance.GetDanceData("camera_flag").ToInt() == 1;

		_sceneSwitch.enabled = true;
		_cameraSwitch.enabled = true;

		// The condition button is shown only for the MARRY dance type and hidden for every other
		// type.
		if (EventControl<DanceControl, int>.instance.GetDanceData("danceType").ToByte() == (byte)GameCore.LogicControl.DanceType.MARRY)
		{
			_buttonCondition.SetActive(true);
		}
		else
		{
			_buttonCondition.SetActive(false);
		}
	}

	private void PlayMusic(object[] args)
	{
		// The progress tween runs one second shorter than songEndTime; for example, a songEndTime
		// of 180 gives a 179-second tween.
		_songProgress.duration = EventControl<DanceControl, int>.instance.GetDanceData("songEndTime").ToFloat() - 1f;
		_songProgress.Play(true);
	}

	/// <summary>
	/// While the panel is shown, the remaining time is songEndTime minus passTime, cast to int.
	/// Example: 125.7 becomes 125, which TimeSpan formats as 00:02:05 and Substring(3) cuts to
	/// 02:05. A result of 0 hides the panel, and later ticks then skip the update.
	/// </summary>
	private void TimePass(object[] args)
	{
		if(_panel.activeInHierarchy == true)
		{
			float songEndTime = EventControl<DanceControl, int>.instance.GetDanceData("songEndTime").ToFloat();
			int count = (int)(songEndTime - EventControl<DanceControl, int>.instance.passTime);

			if(count == 0)
			{
				_panel.SetActive(false);
			}
			else
			{
				System.TimeSpan time = new System.TimeSpan(0, 0, count);
				_songTime.text = time.ToString().Substring(3);
			}
		}
	}

	/// <summary>
	/// Only switches the back button on; a false onlooker flag leaves it as it was.
	/// </summary>
	private void OnlookerSet(object[] args)
	{
		bool onlooker = (bool) EventControl<DanceControl, int>.instance.GetDanceData("onlooker").ToBoolean();

		if(onlooker)
		{
			_buttonBack.SetActive(onlooker);
		}
	}

	/// <summary>
	/// The checkbox value is inverted into the payload, so a ticked hide box sends show false.
	/// </summary>
	private void OnSceneSwitch(bool hide)
	{
		var jd = new JsonData();
		jd["show"] = !hide;
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.SwitchScene, jd.ToJson());
	}

	/// <summary>
	/// A ticked stop box sends play false, inverted in the same way as the scene switch.
	/// </summary>
	private void OnCameraSwitch(bool stop)
	{
		var jd = new JsonData();
		jd["play"] = !stop;
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.SwitchCamera, jd.ToJson());
	}

	/// <summary>
	/// Resets the stored song difficulty to 0 before raising DanceLeave.
	/// </summary>
	private void OnBackLobbyClick()
	{
		ModelLocator.getInstance.by_SongDifficulty = 0;
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.DanceLeave);
	}

	/// <summary>
	/// Each judgement reactivates the grade object, sets its sprite from gradeName and replays its
	/// animation. Combos above 1 set the roll target and position it at x 257 for one digit or x
	/// 306 for two or more. At 1 or below, the combo sprites and purple mark are hidden with alpha
	/// 0 rather than deactivated.
	/// </summary>
	private void JudgeResult(object[] args)
	{
		string json = (string) args[0];
		JsonData jd = JsonMapper.ToObject(json);

		int grade = jd["grade"].ToInt();
		int combo = jd["combo"].ToInt();

		_gradeAnimate.SetActive(true);
		_gradeSprite.spriteName = gradeName[grade];

		if(combo > 1)
		{
			_gradeCombo.changeTo = combo;
			_gradeCombo.transform.localPosition = combo < 10 ? new Vector3(257, -46) : new Vector3(306, -46);
		}

		foreach(var item in _gradeCombo.GetComponentsInChildren<UISprite>())
		{
			item.alpha = combo > 1 ? 1 : 0;
		}

		_comboXPurple.alpha = combo > 1 ? 1 : 0;

		_gradeAnimate.GetComponent<Animation>().Play();

		StartCoroutine(DisableWhenPlayFinish());
	}

	/// <summary>
	/// JudgeResult starts one of these per judgement. Each waits until the shared grade animation
	/// stops, so a replay keeps earlier waiters running until the latest play ends.
	/// </summary>
	private IEnumerator DisableWhenPlayFinish()
	{
		while (_gradeAnimate.GetComponent<Animation>().isPlaying)
		{
			yield return 1;
		}

		_gradeAnimate.SetActive(false);
	}

	// 根据 score 给 Role 排行
	private void SortScores(params object[] args)
	{
		System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>> list = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>();
		string danceData = EventControl<DanceControl, int>.instance.danceData;
		JsonData jd = JsonMapper.ToObject(danceData);

		// Returns without touching the rows when danceData has no slots key.
		if(!jd.ContainsKey("slots"))
		{
			return;
		}

		// Each slot's value is a role key, looked up under roles to get that role's score and
		// display name.
		foreach(var item in jd["slots"])
		{
			string name = item.Value;
			var role = jd["roles"][name];

			int score = (int)role["score"].ToInt();
			string _name = (string)role["name"].ToString();

			System.Collections.Generic.KeyValuePair<int, string> kv = new System.Collections.Generic.KeyValuePair<int, string>(score, _name);
			list.Add(kv);
		}

		// Sorts by descending score: for scores 80 and 95, Sign(95 - 80) is positive, so 95 comes
		// first. Equal scores compare as 0, and List.Sort keeps no guaranteed order between them.
		var comp = new System.Comparison<System.Collections.Generic.KeyValuePair<int, string>>
		(
			(x, y) =>
			{
				return System.Math.Sign((int)y.Key - (int)x.Key);
			}
		);

		list.Sort(comp);

		// Rows are filled by rank position, so there must be no more roles than ranks entries;
		// leftover rows are deactivated.
		int i = 0;
		foreach(var item in list)
		{
			_roles[i].text = item.Value;
			_scores[i].text = item.Key.ToString();
			ranks[i].SetActive(true);
			++i;
		}

		for(; i != ranks.Length; i++)
		{
			ranks[i].SetActive(false);
		}

		// SwapRolePosition is raised after every rebuild, even when the order is unchanged.
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.SwapRolePosition);
	}

	/// <summary>
	/// Hides the panel, the condition button and panel, every rank row and the back button.
	/// </summary>
	private void EndDance(object[] args)
	{
		_panel.SetActive(false);
		_buttonCondition.SetActive(false);
		CloseMarryCondition();

		foreach(var item in ranks)
		{
			item.SetActive(false);
		}

		_buttonBack.SetActive(false);
	}

	private void OpenMarryCondition()
	{
		_panelMarryCondition.SetActive(true);
	}

	private void CloseMarryCondition()
	{
		_panelMarryCondition.SetActive(false);
	}

    //跳舞开始倒计时 
	private void ShowStartUI(params object[] obj)
	{
		// 如果不是表演者自己 则直接返回
		if (!obj[0].ToString().Equals("0"))
		{
			return;
		}

        // Title and BPM come from the parsed danceData string, while difficulty and mode come
        // through GetDanceData. The f0 format rounds BPM to a whole number, so 128.6 shows as 129.
        JsonData jd = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		string displaySongTitle = jd["songTitle"].ToString();
		string displayBMP = jd["songBPM"].ToFloat().ToString("f0");
        int displayStarLevel = EventControl<DanceControl, int>.instance.GetDanceData("songDifficulty").ToInt();
		byte displayModel = EventControl<DanceControl, int>.instance.GetDanceData("danceMode").ToByte();
        startUI.SetActive(true);
        startUI.transform.GetChild(0).FindChild("Song").FindChild("LabelSongName").gameObject.GetComponent<UILabel>().text = displaySongTitle;
        startUI.transform.GetChild(0).FindChild("BMP").FindChild("LabelBMPValue").gameObject.GetComponent<UILabel>().text = displayBMP;
		// FREE and NORMAL each get their own mode sprite; any other mode value falls through to
		// the third sprite.
		if(displayModel == (byte)GameCore.LogicControl.DanceMode.FREE)
		{
			startUI.transform.GetChild(0).FindChild("Mode").FindChild("SpriteMode").gameObject.GetComponent<UISprite>().spriteName = "MoShi_ZiYouMoShi";
		}
		else if(displayModel == (byte)GameCore.LogicControl.DanceMode.NORMAL)
		{
			startUI.transform.GetChild(0).FindChild("Mode").FindChild("SpriteMode").gameObject.GetComponent<UISprite>().spriteName = "MoShi_TongBuMoShi";
		}
		else
		{
			startUI.transform.GetChild(0).FindChild("Mode").FindChild("SpriteMode").gameObject.GetComponent<UISprite>().spriteName = "MoShi_QingLvMoShi";
		}
        // Activates children SpriteStar1 up to the difficulty, capped at 5; a difficulty of 0 or
        // less activates none.
        for (int i = 1; i <= displayStarLevel && i <= 5; ++i)
        {
            startUI.transform.GetChild(0).FindChild("Grade").FindChild("SpriteStar" + i).gameObject.SetActive(true);
        }
        
	}

    //Unity主动调用此方法 隐藏跳舞开始倒计时ui
    public void HideStartUI()
    {
        startUI.SetActive(false);
    }
}
