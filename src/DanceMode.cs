/*
 * Runs one dance round as a beat clock driven by Update, talking to the rest of the game only
 * through events and shared dance data on the DanceControl event hub. Update walks a step counter
 * from countdown to notes start, per-beat play, the closing five seconds and the song end. For
 * players, each beat end advances a level-step state machine that requests notes, waits for a hit,
 * then holds for display or punishment beats. NotesJudge grades hits against timing windows,
 * updates the combo and posts a JudgeResult. RoleState and OnGetNoteAck turn results, including
 * those of computer dancers, into per-role effects.
 */
using UnityEngine;
using System;
using MyJSON;

public class DanceMode : MonoBehaviour {
	/// <summary>
	/// Slot limits per dance type: a player whose slot index is at or above maxRoles[_danceType]
	/// becomes an onlooker.
	/// </summary>
	[SerializeField]
	private int[] maxRoles = new int[]{ 4, 2, 4 };

	/// <summary>
	/// Timing windows in seconds, indexed by grade 0 to 3, around the point three quarters into a
	/// beat; both bounds are exclusive and the first match wins.
	/// </summary>
	[SerializeField]
	private Vector2[] judageRange = new Vector2[]  {
		new Vector2(0.0f, 0.1f),
		new Vector2(-0.1f, 0.23f),
		new Vector2(-0.23f, 0.41f),
		new Vector2(-0.41f, 0.54f)
	};

	/// <summary>
	/// Base score multiplier per grade, same indexing as judageRange.
	/// </summary>
	[SerializeField]
	private float[] scoreFactors = new float[] {
		1.5f,
		1.0f,
		0.7f,
		0.3f
	};

	/// <summary>
	/// Score value per note level, read at index abs(level) - 1, so levels 1 to 10 are covered.
	/// </summary>
	[SerializeField]
	private float[] noteGroupValue = new float[] {
		1.0f, 1.5f, 2.0f, 2.5f, 3.0f, 4.0f, 5.0f, 6.0f, 7.0f, 8.0f
	};

	/// <summary>
	/// Hit effect per grade 0 to 3; a miss (grade 4) plays none.
	/// </summary>
	[SerializeField]
	private string[] gradeEffects = new string[] {
		"perfectEft",
		"greatEft",
		"coolEft",
		"badEft"
	};

	/// <summary>
	/// Effect per key_down index from the key-click data.
	/// </summary>
	[SerializeField]
	private string[] keyEffects = new string[] {
		"note_c_b",
		"note_c_r",
		"note_c_y",
		"baozha "
	};

	public string[] extraFields;
	public GameObject[] extraItems;

	/// <summary>
	/// Round counters; judgeBeats starts at -1 so the first judge always sees a gap from the
	/// previous one.
	/// </summary>
	private class ModeData {
		public bool onlooker;
		public int step;
		public int beatStep;
		public float startNotesTime;
		public float oneBeatTime;
		public int beats;
		public int combo;
		public int judgeBeats = -1;
	}

	private ModeData _modeData = new ModeData();

	protected bool _onlooker {
		get { return _modeData.onlooker; }
		set { _modeData.onlooker = value; }
	}

	protected int _step {
		get { return _modeData.step; }
		set { _modeData.step = value; }
	}

	protected int _beatStep {
		get { return _modeData.beatStep; }
		set { _modeData.beatStep = value; }
	}

	protected float _startNotesTime {
		get { return _modeData.startNotesTime; }
		set { _modeData.startNotesTime = value; }
	}

	protected float _oneBeatTime {
		get { return _modeData.oneBeatTime; }
		set { _modeData.oneBeatTime = value; }
	}

	protected int _beats {
		get { return _modeData.beats; }
		set { _modeData.beats = value; }
	}

	protected int _judgeBeats {
		get { return _modeData.judgeBeats; }
		set { _modeData.judgeBeats = value; }
	}

	protected int _combo {
		get { return _modeData.combo; }
		set { _modeData.combo = value; }
	}

	/// <summary>
	/// Read from the shared dance data on every access; it was stored in Awake from the room type.
	/// </summary>
	protected byte _danceType {
		get {
			return EventControl<DanceControl, int>.instance.GetDanceData("danceType").ToByte();
		}
	}

	protected byte _danceMode {
		get {
			return EventControl<DanceControl, int>.instance.GetDanceData("danceMode").ToByte();
		}	
	}

	/// <summary>
	/// Mode 0 is async; in other modes OnBeatEnd forces a SpaceClick at an unhit beat and a
	/// finished punishment fires NextNote.
	/// </summary>
	protected virtual bool isAsync {
		get {
			return _danceMode == 0;
		}
	}

	protected enum LEVEL_STEP {
		LS_NONE,
		LS_WAIT_FOR_HITTING,
		LS_SHOW_PAS,
		LS_PUNISHMENT,
		LS_FINISH_MOVE
	}

	private int m_curLevel;
	private string m_curPasName = string.Empty;
	private LEVEL_STEP m_levelStep;
	private int m_punishmentCount;
	private int m_pasCount;
	private int m_finishMoveLevel;
	private int m_finishMoveCountDown;
	private bool m_canHit;
	private int m_perfectTime;
	private int m_lastPerfectTime;

	protected int m_npcNoteIndex;
	protected bool m_hasBeat;
	protected int m_curNotesLen;
	protected string curPasName {
		set {
			m_curPasName = value;
		}

		get {
			return m_curPasName;
		}
	}

	/// <summary>
	/// Marks the socket as waiting to close for the round and stores type and mode before Start or
	/// any event reads them.
	/// </summary>
	void Awake() {
		Singleton<ClientSocket>.instance.waitingClose = true;
		InitEventHandler();
	
		EventControl<DanceControl, int>.instance.SetDanceData("danceType", ModelLocator.getInstance.byRoomType);
		EventControl<DanceControl, int>.instance.SetDanceData("danceMode",
			UserMgr.getInstance.byMusicLev);
	}
		
	/// <summary>
	/// These handlers stay for the object's life; note and space click also get OnNoteClick and
	/// OnSpaceClick once notes start in Update.
	/// </summary>
	protected virtual void InitEventHandler() {
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.PreloadFinish, InitDance);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.StartDance, StartDance);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.NoteClick, OnKeyClick);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.SpaceClick, OnKeyClick);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.NotesJudge, NotesJudge);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.RoleState, RoleState);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.BuildNotesDone, OnBuildNotesDone);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.GetNotesAck, OnGetNoteAck);
	}

	void Start() {
		_startNotesTime = EventControl<DanceControl, int>.instance.GetDanceData("songStartTime").ToFloat();
		// The beat length feeds every timing calculation; BPM2BeatTime turns 120 BPM into 2.0
		// seconds.
		_oneBeatTime = BPM2BeatTime(EventControl<DanceControl, int>.instance.GetDanceData("songBPM").ToFloat());
		int songDification = EventControl<DanceControl, int>.instance.GetDanceData("songDifficulty").ToInt();
		// The level is 6 by default and 9 for a song difficulty of 2 or more.
		m_finishMoveLevel = 6;
		if(songDification >= 2)
		{
			m_finishMoveLevel = 9;
		}

		JsonData data = new JsonData();
		data["OneBeatTime"] = _oneBeatTime;
		data["StartNotesTime"] = _startNotesTime;
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.PushData, data.ToJson());
	}
    
	/// <summary>
	/// Nothing runs before DanceControl reports the dance started; _step only rises, so each case
	/// runs until its time threshold passes, then hands on to the next.
	/// </summary>
	void Update() {
		if(!EventControl<DanceControl, int>.instance.startDance)
			return;

		float songEndTime = EventControl<DanceControl, int>.instance.GetDanceData("songEndTime").ToFloat();
		switch(_step) {
		case 0:
			// The ready effect and sound fire six seconds before notes begin.
			if(EventControl<DanceControl, int>.instance.passTime > _startNotesTime - 6) {
				EffectPlay("Data/ReadyGo", "ReadyGo");
				SoundPlay("ready");
				_step++;
			}
			break;
		case 1:
			if(EventControl<DanceControl, int>.instance.passTime > _startNotesTime) {
				if(_onlooker) {
					EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.OnlookerSet);
				} else {
					JsonData data = new JsonData();
					data["oneBeatTime"] = _oneBeatTime;
					EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.StartNotes, data.ToJson());
					EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.PlayStep);
					// Hit handlers are added only here for players and removed in case 2, so
					// clicks count only between notes start and five seconds before the end.
					EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.NoteClick, OnNoteClick);
					EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.SpaceClick, OnSpaceClick);
					_beatStep = 1;
					m_levelStep = LEVEL_STEP.LS_NONE;
					// Starts the first note set right away instead of waiting for a beat end.
					buildNotes();
				}
				_step++;
				OnBeatStart();
			}
			break;
		case 2:
			// Beat index and time within it since notes began; with start 10 s, beat 2 s and
			// passTime 15.5 s, beats is 2 and deltaTime 1.5.
			int beats = (int)((EventControl<DanceControl, int>.instance.passTime - _startNotesTime) / _oneBeatTime);
			float deltaTime = (EventControl<DanceControl, int>.instance.passTime - _startNotesTime) % _oneBeatTime;
			if(!_onlooker) {
				Singleton<AllPMgr>.instance.update();
				// At 1.5 of 2.0 seconds the ratio hits 0.75, the same point the judge windows are
				// centred on.
				if(Singleton<AllPMgr>.instance.isOn() && (deltaTime / _oneBeatTime) >= 0.75f) {
                	Singleton<AllPMgr>.instance.space();
				}
			}

			OnBeatTime(beats, deltaTime);
			// A beat change closes the old beat before the new index is stored; no new beat starts
			// in the last five seconds.
			if(_beats != beats) {
				OnBeatEnd();
				_beats = beats;
				if(EventControl<DanceControl, int>.instance.passTime < songEndTime - 5) {
					OnBeatStart();
				}
			}

			// In the last five seconds notes end and the hit handlers come off; case 3 then waits
			// for the full song end.
			if(EventControl<DanceControl, int>.instance.passTime > songEndTime - 5) {
				if(!_onlooker) {
					EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.EndNotes);
					EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.NoteClick, OnNoteClick);                    
					EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.SpaceClick, OnSpaceClick);
				} else {
					EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.OnlookerEnd);
				}
				SoundPlay("AllDanceWin_family");
				_step++;
			}
			break;
		case 3:
			if(EventControl<DanceControl, int>.instance.passTime > songEndTime) {
				EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.EndDance);
				KeyboardSwitch(false);
				_step++;
			}
			break;
		}
	}
    
	void OnDestroy() {
		Singleton<ClientSocket>.instance.waitingClose = false;
	}
    
	/// <summary>
	/// 240 / bpm is four beats at that tempo, so one beat here spans four metronome beats.
	/// </summary>
	protected virtual float BPM2BeatTime(float bpm) {
		return 240f / bpm;
	}

	/// <summary>
	/// Reply to BuildNotes: stores the note set's level, display name, punishment length and
	/// perfect-time gap, then opens the hit window.
	/// </summary>
	void OnBuildNotesDone(object[] args) {
		string jsonpStr = (string)args[0];
		JsonData jsData = JsonMapper.ToObject(jsonpStr);
		m_curLevel = jsData["level"].ToInt();
		m_curPasName = jsData["pasName"].ToString();
		m_punishmentCount = jsData["punishmentCount"].ToInt();
		m_perfectTime = jsData["perfectTime"].ToInt();
		m_levelStep = LEVEL_STEP.LS_WAIT_FOR_HITTING;
		// A negative level marks a special set, so the note manager always gets its size.
		Singleton<AllPMgr>.instance.changeNotes(Math.Abs(m_curLevel));
	}

	/// <summary>
	/// Asks for a new note set and enables input; OnBuildNotesDone later switches the state to
	/// waiting for a hit.
	/// </summary>
	void buildNotes() {
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.BuildNotes);
		KeyboardSwitch(true);
		m_canHit = true;
		_beatStep = 2;
	}
    
	/// <summary>
	/// Runs each frame of case 2; past three quarters of a beat it counts down once per beat, since
	/// m_hasBeat is set here and cleared at the end of OnBeatEnd.
	/// </summary>
	protected virtual  void OnBeatTime(int beats, float deltaTime) {
		if((deltaTime / _oneBeatTime) >= 0.75f && !m_hasBeat) {
			m_curNotesLen--;
			// When the count reaches zero, computer dancers ask for their next note segment;
			// OnGetNoteAck sets the next index and count.
			if(m_curNotesLen <= 0) {
				JsonData data = new JsonData();
				data["index"] = m_npcNoteIndex;
				EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.GetNotesReq, data.ToJson());
			}
			m_hasBeat = true;
		}
	}
    
	protected virtual void OnBeatStart() {}
	/// <summary>
	/// Onlookers skip the state machine, but their m_hasBeat is still cleared.
	/// </summary>
	protected virtual void OnBeatEnd() {
		if(_onlooker) {
			m_hasBeat = false;
			return;
		}

		// A subclass returning true takes the whole beat-end step over.
		if(OnBeatEndHandler(m_levelStep)) {}
		else {
			switch(m_levelStep)
			{
			case LEVEL_STEP.LS_NONE:
				buildNotes();
				break;
			case LEVEL_STEP.LS_WAIT_FOR_HITTING:
				// In sync mode an unhit note at beat end counts as a space press; the SpaceClick
				// handlers must move m_levelStep off this state, or the recursive call comes back
				// here.
				if(!isAsync) {
					EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.SpaceClick);
					OnBeatEnd();
				}
				break;
			case LEVEL_STEP.LS_SHOW_PAS:
				// The display holds for m_pasCount beats, set by NotesJudge or GotoNextBeat,
				// before a new note set is built.
				m_pasCount--;
				if(m_pasCount <= 0) {
					m_levelStep = LEVEL_STEP.LS_NONE;
				}
				break;
			case LEVEL_STEP.LS_PUNISHMENT:
				// After a miss, input stays closed for the punishmentCount beats given by the last
				// OnBuildNotesDone.
				m_punishmentCount--;
				if(m_punishmentCount <= 0) {
					m_levelStep = LEVEL_STEP.LS_NONE;
					if(!isAsync)
						EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.NextNote);
				}
				break;
			case LEVEL_STEP.LS_FINISH_MOVE:
				m_finishMoveCountDown--;
				if(m_finishMoveCountDown <= 0) {
					m_levelStep = LEVEL_STEP.LS_NONE;
				}
				break;
			};
		}

		m_hasBeat = false;
	}
	
	protected virtual bool OnBeatEndHandler(LEVEL_STEP levelStep) { return false; }
    
	protected void SwitchNotes(bool show) {
		JsonData data = new JsonData();
		data["show"] = show;
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.SwitchNotes, data.ToJson());
	}

	protected void KeyboardSwitch(bool show, bool layer = false) {
		JsonData data = new JsonData();
		data["show"] = show;
		data["layer"] = layer;
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.SwitchKeyboard, data.ToJson());
	}

	void SwapCamera(int toCamera) {
		JsonData data = new JsonData();
		data["toCamera"] = toCamera;
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.CameraSwap, data.ToJson());
	}

	void EffectPlay(string effectFolder, string effectName) {
		JsonData data = new JsonData();
		data["effectFolder"] = effectFolder;
		data["effectName"] = effectName;
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.PlayEffect, data.ToJson());
	}

	void SoundPlay(string soundName) {
		JsonData data = new JsonData();
		data["soundName"] = soundName;
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.PlaySound, data.ToJson());
	}

	void InitDance(object[] args) {
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.InitDance);
	}

	/// <summary>
	/// Its slot in the shared dance data marks the user as player or onlooker; with danceType 1 the
	/// limit is 2, so slot 2 or a missing name means onlooker.
	/// </summary>
	void StartDance(object[] args) {
		// The server's start time (GX_FINISHLOADING_ACK) is in the dance data by now; Start ran before it came.
		_startNotesTime = EventControl<DanceControl, int>.instance.GetDanceData("songStartTime").ToFloat();
		SwapCamera(1);
		//判断是否是围观者
		JsonData data = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		if(data["slots"].ContainsKey(UserMgr.getInstance.UserName)) {
			int pos = data["slots"][UserMgr.getInstance.UserName].ToInt();
			_onlooker = pos >= maxRoles[_danceType];
		} else {
			_onlooker = true;
		}
		data["onlooker"] = _onlooker;
		// Writes the result back so other listeners of danceData see it too.
		EventControl<DanceControl, int>.instance.danceData = data.ToJson();
		KeyboardSwitch(!_onlooker);
	}
	
	void OnNoteClick(object[] args) {
	}
	
	/// <summary>
	/// One press of space ends this note's input: further hits are blocked and the keyboard hidden
	/// until buildNotes runs again.
	/// </summary>
	void OnSpaceClick(object[] args) {
		m_canHit = false;
		KeyboardSwitch(false);
	}
	
	void OnKeyClick(object[] args) {
		// SpaceClick raised by OnBeatEnd has no arguments and stops here.
		if(args.Length == 0)
			return;
		
		string danceNoteData = (string)args[0];
		GameObject noteGameObject = (GameObject)args[1];
		JsonData data = JsonMapper.ToObject(danceNoteData);
		// key_down picks the effect in keyEffects, so it must be 0 to 3.
		int danceNote = data["key_down"].ToInt();
		if(noteGameObject != null) {
			JsonData effectData = new JsonData();
			effectData["effectFolder"] = "Data";
			effectData["effectName"] = keyEffects[danceNote];
			JsonData effectPosData = new JsonData();
			effectPosData["x"] = noteGameObject.transform.position.x;
			effectPosData["y"] = noteGameObject.transform.position.y;
			effectPosData["z"] = noteGameObject.transform.position.z;
			effectData["pos"] = effectPosData;
			EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.PlayEffect, effectData.ToJson());
		}

		Singleton<AllPMgr>.instance.inputKey(danceNote, noteGameObject);
	}
	
	/// <summary>
	/// Grades a finished note: a hit is correct when notesHit equals the level's absolute value,
	/// and its grade depends on where in the beat the judge came.
	/// </summary>
	void NotesJudge(object[] args) {
		string danceNoteData = (string)args[0];
		JsonData data = JsonMapper.ToObject(danceNoteData);
		int songNote = data["notesHit"].ToInt();
		int notesLevel = data["notesLevel"].ToInt();
		int level = Math.Abs(data["notesLevel"].ToInt());
		int curGrade = 4;
		float baseScore = 0.0f;
		float uniteScore = 0.0f;
		// Offset from the three-quarter point of the beat; with beat 2 s and 1.6 s into it this is
		// 0.1, outside grade 0's open (0, 0.1) but inside grade 1.
		float deltaTime = (EventControl<DanceControl, int>.instance.passTime - _startNotesTime) % _oneBeatTime - (_oneBeatTime * 0.75f);
		if(songNote == level) {//打击正确
	
			// The combo breaks if more beats passed since the last judge than the previous note's
			// perfectTime; it is compared before being replaced with the current one.
			if((_beats - _judgeBeats) > m_lastPerfectTime)
				_combo = 0;
			
            m_lastPerfectTime = m_perfectTime;
			
			for(int i = 0; i != judageRange.Length; i++) {
				Vector2 range = judageRange[i];
				if(deltaTime > range.x && deltaTime < range.y)
				{
					curGrade = i;
					//计算连击
					_combo = curGrade == 0 ? _combo + 1 : 0;
					// At level 3 and grade 0 the base is 100 × 2.0 × 1.5 = 300, and combo points
					// are added to it for the total.
					baseScore = CalculateBaseScore(curGrade, level, _combo);
					uniteScore = baseScore + CalculateExtraScore(curGrade, level, _combo);
					break;
				}
			}
			// curGrade stays 4 when no window matched, so a correct but badly timed key is a miss.
			_combo = curGrade == 4 ? 0 : _combo;
		} else {//打击错误
            _combo = 0;
        }
		
		_judgeBeats = _beats;
		_beatStep = 0;
		if(curGrade < 4)
			EffectPlay("EffectPrefab", gradeEffects[curGrade]);

		string soundName = null;
		// Combo sounds play at 2, at 5 and at every later multiple of 5, such as 10 and 15, each
		// with camera 7.
		if(_combo == 2) {
			soundName = "combo2";
		} else if(_combo == 5) {
			soundName = "Five_Combo";
		} else if(_combo > 0 && (_combo % 5) == 0) {
			soundName = "excellent";
		}
		
		if(!string.IsNullOrEmpty(soundName)) {
            SoundPlay(soundName);
			SwapCamera(7);
		}
		
		// After a miss, punishment beats follow; otherwise special sets show for three beats,
		// levels below 6 build at once, and harder sets show for one beat.
		if(curGrade == 4) {
			m_levelStep = LEVEL_STEP.LS_PUNISHMENT;
		} else if(m_curLevel < 0) {
			m_levelStep = LEVEL_STEP.LS_SHOW_PAS;
			m_pasCount = 3;
		}else if(m_curLevel < 6) {
			m_levelStep = LEVEL_STEP.LS_NONE;
		} else {
			m_levelStep = LEVEL_STEP.LS_SHOW_PAS;
			m_pasCount = 1;
		}
		_beatStep = 1;
		
		switch(curGrade) {
		case 0:
			if(_combo >= 3) {//连击
				SoundPlay("effect_p3");
			} else {
				SoundPlay("effect_p");
			}
			break;
		case 1:
			SoundPlay("effect_g");
			break;
		case 2:
			SoundPlay("effect_c");
			break;
		case 3:
			SoundPlay("effect_b");
			break;
		case 4:
			SoundPlay("effect_m");
			break;
		}

		JsonData sendData = new JsonData();
		sendData["grade"] = curGrade;
		sendData["combo"] = _combo;
		sendData["notesLevel"] = data["notesLevel"].ToInt();
		// Scores are truncated to whole numbers in the outgoing result.
		sendData["baseScore"] = (int)baseScore;
		sendData["unitScore"] = (int)uniteScore;
		sendData["PasName"] = m_curPasName;
		sendData["UserName"] = UserMgr.getInstance.UserName;
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.JudgeResult, sendData.ToJson());
	}
    
	/// <summary>
	/// notesLevel must be 1 to 10 here; NotesJudge passes the absolute level.
	/// </summary>
	protected virtual float CalculateBaseScore(int grade, int notesLevel, int combo) {
		return 100f * noteGroupValue[notesLevel - 1] * scoreFactors[grade];
	}
    
	protected virtual float CalculateExtraScore(int grade, int notesLevel, int combo) {
		return Singleton<ComboScoreManager>.instance.GetScore(combo);
	}
    
	/// <summary>
	/// Shows one role's judge result over that role; names in the npc list of the dance data are
	/// ignored here.
	/// </summary>
	void RoleState(object[] args) {
		string danceNoteData = (string)args[0];
		JsonData data = JsonMapper.ToObject(danceNoteData);
		string roleName = data["UserName"].ToString();
		//如果是npc不做表演
		JsonData npcUsers = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		if(npcUsers.ContainsKey("npc") && npcUsers["npc"].Contains(roleName))
			return;
		int grade = data["grade"].ToInt();
		int comboCount = data["combo"].ToInt();
		PlayGradeEffect(roleName, grade, comboCount);
		PlayRoleEffect(roleName, "EffectPrefab", "perfectstar", new Vector3(0, 0.78f), null);
		// Only the local user sees combo stage effects: P_01, P_02, then P_03 from a combo of 3.
		if(roleName == UserMgr.getInstance.UserName) {//是自己显示连击信息

			if(comboCount == 1) {
				PlayRoleEffect(roleName, "EffectPrefab/notesP", "P_01", new Vector3(0, 0f), null);
			} else if(comboCount == 2) {
				PlayRoleEffect(roleName, "EffectPrefab/notesP", "P_02", new Vector3(0, 0f), null);
			} else if(comboCount > 2) {
				PlayRoleEffect(roleName, "EffectPrefab/notesP", "P_03", new Vector3(0, 0f), null);
			}
		}
        
		// Special sets, marked by a negative level, add a showtime effect on any grade but a miss.
		if(data["notesLevel"].ToInt() < 0 && grade < 4) {
			PlayRoleEffect(roleName, "EffectPrefab/notesP", "p_04_showtime", new Vector3(0, 0f), null);
		}
	}

	/// <summary>
	/// The callback gets the created effect object: it turns off its ForwardValue, faces the 3D
	/// camera and shows the grade with the combo count, or 0 for a combo of 1.
	/// </summary>
	protected virtual void PlayGradeEffect(string roleName, int grade, int combo) {
		PlayRoleEffect(roleName, "EffectPrefab", "PerfectTimes", new Vector3(0, 0.83f), (callBackArgs) => {
			GameObject gradeGo = (GameObject)callBackArgs[0];
			ForwardValue forwardValue = gradeGo.GetComponent<ForwardValue>();
			forwardValue.enabled = false;
			LookAtTarget lookAtTarget = gradeGo.GetComponent<LookAtTarget>();
			lookAtTarget.target = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("3D")).transform;
			TweenRollPerfectSP trp = gradeGo.GetComponentInChildren<TweenRollPerfectSP>();
			trp.grade = grade;
			if(combo == 1) {
				trp.from = 0;
				trp.to = 0;
			} else {
				trp.from = combo;
				trp.to = combo;
			}
			trp.duration = 2;
		});
	}

	/// <summary>
	/// The call_back flag tells the RoleEffect handler that a callback comes with the event.
	/// </summary>
	void PlayRoleEffect(string roleName, string effectFolder, string effectName, Vector3 offset, EventCallBack eventCallBack = null, bool unload = true) {
		JsonData data = new JsonData();
		data["roleName"] = roleName;
		data["effectFolder"] = effectFolder;
		data["effectName"] = effectName;
		JsonData offsetData = new JsonData();
		offsetData["x"] = offset.x;
		offsetData["y"] = offset.y;
		offsetData["z"] = offset.z;
		data["offset"] = offsetData;
		data["unload"] = unload;
		if(eventCallBack != null) {
			data["call_back"] = 1;
			EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.RoleEffect, data.ToJson(), eventCallBack);
		} else {
			EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.RoleEffect, data.ToJson());
		}
	}

	/// <summary>
	/// Computer dancers run only when the dance data has an npc list; each segment sets the beat
	/// count before the next request.
	/// </summary>
	void OnGetNoteAck(object[] args) {
		string danceData = EventControl<DanceControl, int>.instance.danceData;
		JsonData danceJsonData = JsonMapper.ToObject(danceData);

		if(!danceJsonData.ContainsKey("npc"))
			return;

		string danceNoteSegment = (string)args[0];
		JsonData noteSegmentData = JsonMapper.ToObject(danceNoteSegment);

		m_npcNoteIndex = noteSegmentData["index"].ToInt();
		int notesLevel = noteSegmentData["pasLvl"].ToInt();
		string pasName = noteSegmentData["pasName"].ToString();

		// Special sets last 4 beats, levels below 6 one, and harder ones 2.
		if(notesLevel < 0) {//炫技
			m_curNotesLen = 4;
		} else if(notesLevel < 6) {//普通
			m_curNotesLen = 1;
		} else {//难
			m_curNotesLen = 2;
		}
		// Every computer dancer gets a perfect zero-score result; this class's RoleState skips
		// names in the npc list, so it shows nothing for them.
		JsonData npcIds = danceJsonData["npc"];
		for(int i = 0; i != npcIds.Count; i++) {
			JsonData npcDanceInfo = new JsonData();
			npcDanceInfo["grade"] = 0;
			npcDanceInfo["combo"] = 0;
			npcDanceInfo["notesLevel"] = notesLevel;
			npcDanceInfo["baseScore"] = 0;
			npcDanceInfo["unitScore"] = 0;
			npcDanceInfo["PasName"] = pasName;
			npcDanceInfo["UserName"] = npcIds[i].ToString();
			EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.RoleState, npcDanceInfo.ToJson());
		}
	}

	/// <summary>
	/// For subclasses: same level-based state change as after a judged hit, followed by NextNote.
	/// </summary>
	protected void GotoNextBeat() {
		if(m_curLevel < 0) {
			m_levelStep = LEVEL_STEP.LS_SHOW_PAS;
			m_pasCount = 3;
		}else if(m_curLevel < 6) {
			m_levelStep = LEVEL_STEP.LS_NONE;
		} else {
			m_levelStep = LEVEL_STEP.LS_SHOW_PAS;
			m_pasCount = 1;
		}
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.NextNote);
	}
}
