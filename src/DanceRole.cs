/*
 * Drives one dancer avatar in a dance scene, picked out by the slot number parsed from flags[0].
 * Awake subscribes to DanceControl events, and OnDisable removes them. CreateRole builds the
 * avatar from the JSON role data. It then loads clips, the name plate and the halo effects through
 * AssetManager callbacks, and Update keeps those pinned to skeleton bones every frame. Judge
 * results become pas clips whose speed and start phase come from the beat timing that OnPushData
 * stores. Clips that play once are unloaded after they finish, and the ready clip is queued as the
 * fallback after every motion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MyJSON;


/// <summary>
/// Both components are fetched through GetComponent on every access below, so these attributes keep
/// those getters from returning null.
/// </summary>
[RequireComponent(typeof(UIAvatarShow))]
[RequireComponent(typeof(PlayerControl))]
public class DanceRole : MonoBehaviour
{
	/// <summary>
	/// Used for every cross-fade, and also added to the pas duration in JudgeResult so the
	/// stretched clip still covers the fade.
	/// </summary>
	private const float _crossFadeTime = 0.2f;
	/// <summary>
	/// The integer value of each member indexes maleMotions and femaleMotions, so the member order
	/// must match the array order. PlayDanceMotionEvent also parses member names from JSON text, so
	/// renaming a member changes which strings it accepts.
	/// </summary>
	private enum MotionFlag
	{
		DanceStep,
		MissMotion,
		StartMotion,
		EndMotion,
		ReadyMotion,
		ZhanShiMotion1,
		ZhanShiMotion2,
		ZhanShiMotion3,
		ShengLiMotion,
	}
	
	private enum PartFlag
	{
		Foot,
		Hand,
	}

	/// <summary>
	/// Holds one clip name per MotionFlag member, in the same order. It is serialized, so values
	/// set in the inspector replace these defaults, and both arrays must keep nine entries.
	/// </summary>
	[SerializeField]
	private string[] maleMotions = { "man_wubu", "man_miss", "m_kaichang", "m_jieshu", "m_yaobaidaiji", "m_zhanshi_1", "m_zhanshi_2", "m_zhanshi_3", "m_shenglizhanshi" };
	[SerializeField]
	private string[] femaleMotions = { "woman_wubu", "woman_miss", "w_kaichang", "w_jieshu", "w_yaobaidaiji", "w_zhanshi_1", "w_zhanshi_2", "w_zhanshi_3", "w_shenglizhanshi" };
	/// <summary>
	/// Index 0 is the fallback foot effect and index 1 the fallback hand effect, used by
	/// _footEffectName and _handEffectName.
	/// </summary>
	[SerializeField]
	private string[] defalutPartEffect = { "jiaodiguanghuan002", "Guangdai001" };

	private string[] finishMoveMale = { "m_320_wubu1", "m_320_wubu2", "m_320_wubu3" };
	private string[] finishMoveFemale = { "320_wubu1", "320_wubu2", "320_wubu3" };
   

    //pname的动作名
    private string m_pasName = string.Empty;

	/// <summary>
	/// flags[0] is parsed as this role's slot on every read of _slot. flags[1] is parsed as the
	/// slot that receives RoleShowStart next, where -1 means the show hands over to CheckStartTime
	/// instead.
	/// </summary>
	public string[] flags;
	public string[] extraFields;
	public GameObject[] extraItems;

	/// <summary>
	/// Seconds per beat and the time the notes start, both written only by OnPushData. They stay 0
	/// until that event arrives.
	/// </summary>
	private float m_oneBeatTime;          
	private float m_startNoteTime;        
		
	/// <summary>
	/// Parsed again on each access, so a flags[0] that is not an integer throws FormatException
	/// wherever the slot is read.
	/// </summary>
	private int _slot { get { return int.Parse(flags[0]); } }

	private PlayerControl _playerControl { get { return GetComponent<PlayerControl>(); } }
	private UIAvatarShow _avatarShow { get { return GetComponent<UIAvatarShow>(); } }
	/// <summary>
	/// Returns null until PlayerControl has created a player model, and again after RoleLeave
	/// destroys it.
	/// </summary>
	private Animation _playerAnimation { get { return _playerControl == null || _playerControl.player == null ? null : _playerControl.player.GetComponent<Animation>(); } }

	/// <summary>
	/// Holds per-role state behind the wrapper properties below. roleCreatedCount is static, so
	/// every DanceRole instance shares a single counter.
	/// </summary>
	class RoleData
	{
		public int diamondvip;
		public byte vipLevel;
		public PlayerField playerField = new PlayerField();
		public GameObject playerName;
		public GameObject fontEffect;
		public GameObject handEffectL;
		public GameObject handEffectR;
		public string danceStep;
		public Dictionary<string, Transform> bones = new Dictionary<string, Transform>();
		private UILabel _nameLabel;
		
		public bool roleActive = false;
		public float SHOWTIME = 2f;
		public string maleShowAniName = "m_zhanshi_";
		public string femaleShowAniName = "w_zhanshi_";
		public static int roleCreatedCount = 0;
		
		public Gender gender { get { return (Gender)playerField.gender; } }
		
		/// <summary>
		/// Looks up the label lazily under the child "PlayerName" of the instantiated name plate
		/// and caches it once found. It stays null until OnPlayerNameLoadFinish has run.
		/// </summary>
		public UILabel nameLabel
		{
			get 
			{
				if (_nameLabel == null && playerName != null)
					_nameLabel = playerName.transform.Find("PlayerName").GetComponent<UILabel>();
				
				return _nameLabel;
			}
		}
	}

	private RoleData _roleData = new RoleData();

	private byte _vipLevel { get { return _roleData.vipLevel; } set { _roleData.vipLevel = value; } }
	private int _diamondvip { get { return _roleData.diamondvip; } set { _roleData.diamondvip = value; } }
	private PlayerField _playerField { get { return _roleData.playerField; } set { _roleData.playerField = value; } }
	
	public Gender gender { get { return _roleData.gender; } }	
	private string[]    _motionNames    { get { return gender == Gender.Male ? maleMotions : femaleMotions; } }
	private string      _danceStep      { get { return _roleData.danceStep; } set { _roleData.danceStep = value; } }
	private GameObject  _playerName     { get { return _roleData.playerName; } set { _roleData.playerName = value; } }
	private UILabel     _nameLabel      { get { return _roleData.nameLabel; } }
	/// <summary>
	/// When parts[17] is 0, this picks the VIP foot halo for the current VIP level and falls back
	/// to defalutPartEffect[0] if that entry is empty or "0". Any other parts[17] gives "0", which
	/// CreateRole treats as no foot effect to load.
	/// </summary>
	private string      _footEffectName { get { return _playerField.parts[17] == 0 ? (string.IsNullOrEmpty (Singleton<VIPManager>.instance.strFoothalo [_vipLevel]) || Singleton<VIPManager>.instance.strFoothalo [_vipLevel] == "0" ? defalutPartEffect [0] : Singleton<VIPManager>.instance.strFoothalo [_vipLevel]) : "0"; } }
	/// <summary>
	/// Same rule as the foot effect, but driven by parts[16] and strHandhalo, with
	/// defalutPartEffect[1] as the fallback.
	/// </summary>
	private string      _handEffectName { get { return _playerField.parts[16] == 0 ? (string.IsNullOrEmpty (Singleton<VIPManager>.instance.strHandhalo [_vipLevel]) || Singleton<VIPManager>.instance.strHandhalo [_vipLevel] == "0" ? defalutPartEffect [1] : Singleton<VIPManager>.instance.strHandhalo [_vipLevel]) : "0"; } }
	private GameObject  _footEffect     { get { return _roleData.fontEffect; } set { _roleData.fontEffect = value; } }
	private GameObject  _handEffectL    { get { return _roleData.handEffectL; } set { _roleData.handEffectL = value; } }
	private GameObject  _handEffectR    { get { return _roleData.handEffectR; } set { _roleData.handEffectR = value; } }
	private Dictionary<string, Transform> _bones { get { return _roleData.bones; } }
	
	/// <summary>
	/// Each bone getter returns null until Update has filled _bones from the player's skeleton.
	/// </summary>
	public Transform head { get { return _bones.ContainsKey("Bip01 Head") ? _bones["Bip01 Head"] : null; } }
	public Transform leftHand { get { return _bones.ContainsKey("Bip01 L Hand") ? _bones["Bip01 L Hand"] : null; } }
	public Transform rightHand { get { return _bones.ContainsKey("Bip01 R Hand") ? _bones["Bip01 R Hand"] : null; } }
	public Transform waist { get { return _bones.ContainsKey("Bip01") ? _bones["Bip01"] : null; } }
	/// <summary>
	/// Reading returns the component's enabled flag, while writing stores RoleData.roleActive, so
	/// the getter and setter touch different values.
	/// </summary>
	public bool roleActive { get { return enabled; } set { _roleData.roleActive = value; } }
	private float SHOWTIME { get { return _roleData.SHOWTIME; } set { _roleData.SHOWTIME = value; } }
	private string maleShowAniName { get { return _roleData.maleShowAniName; } set { _roleData.maleShowAniName = value; } }
	private string femaleShowAniName { get { return _roleData.femaleShowAniName; } set { _roleData.femaleShowAniName = value; } }

	private int roleCreatedCount { get { return RoleData.roleCreatedCount; } set { RoleData.roleCreatedCount = value; } }


	void Awake()
	{
		// These handlers are added here and removed in OnDisable, so a disabled role stops
		// reacting to dance events.
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.InitData, CreateRole);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.StartNotes, ShowPlayerName);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.PlayMotion, PlayDanceMotionEvent);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.RoleLeave, RoleLeave);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.RoleEffect, PlayEffect);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.BuildNotesDone, OnBuildNotesDone);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.JudgeResult, JudgeResult1);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.RoleState, JudgeResult2);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.PushData, OnPushData);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.EndDance, PlayWinnerMotion);

		
		// Because the counter is shared, each instance's Awake resets it to zero before the roles
		// are counted in CreateRole.
		roleCreatedCount = 0;
	}

	void Start()
	{
		// Announces this role's slot as JSON such as {"slot":2}, passing the component itself as
		// an extra argument.
		JsonData data = new JsonData();
		data["slot"] = _slot;
		EventControl<DanceControl, int>.instance.TriggerEvent(RoleEvent.SignUp, data.ToJson(), this);
	}

	/// <summary>
	/// Once a player model exists, builds the bone map a single time. It then moves the name label,
	/// hand effects and foot effect to their bones every frame. The bone indexers throw
	/// KeyNotFoundException if the skeleton lacks one of the named bones.
	/// </summary>
	void Update()
	{
		if (_playerControl.player != null)
		{
			//保险起见，其实不清楚为何有的时候骨架看样子没生成
			if (_bones.Count == 0)
			{
				Transform boneRoot = _playerControl.player.transform.Find("Bip01");

				if (boneRoot != null)
				{
					// GetComponentsInChildren includes boneRoot itself, so "Bip01" ends up in the
					// map and waist can resolve.
					Transform[] bones = boneRoot.GetComponentsInChildren<Transform>();


                    foreach (Transform trans in bones)
					{
						// Assigning through the indexer means a repeated bone name keeps the last
						// transform instead of throwing.
						_bones[trans.name] = trans;
					}
				}
			}

			if (_bones.Count > 0)
			{
				if (_nameLabel != null)
				{
                    //控制名字
					_nameLabel.transform.position = _bones["Bip01 Head"].position + new Vector3(0f, 0.2f, 0f);
				}
				
				if (_handEffectL != null)
				{
                    //控制特效位置
					_handEffectL.transform.position = _bones["Bip01 L Finger0"].position;
				}
				
				if (_handEffectR != null)
				{
					_handEffectR.transform.position = _bones["Bip01 R Finger0"].position;
				}
				
				if (_footEffect != null)
				{
					Vector3 leftFoot = _bones["Bip01 L Foot"].position;
					Vector3 rightFoot = _bones["Bip01 R Foot"].position;
					// The effect sits at the midpoint of the feet on the model's root height. For
					// example, feet at (0,0.1,1) and (1,0.3,1) give (0.5,0.2,1), and y is then
					// replaced by the root's y.
					Vector3 foot = (leftFoot + rightFoot) * 0.5f;
					
					_footEffect.transform.position = new Vector3(foot.x, _playerControl.player.transform.position.y, foot.z);
				}			
			}
		}
	}

	void OnDisable()
	{
		EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.InitData, CreateRole);
		EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.StartNotes, ShowPlayerName);
		EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.RoleLeave, RoleLeave);
		EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.PlayMotion, PlayDanceMotionEvent);
		EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.RoleEffect, PlayEffect);
		EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.BuildNotesDone, OnBuildNotesDone);
		EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.JudgeResult, JudgeResult1);
		EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.RoleState, JudgeResult2);
		EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.PushData, OnPushData);
		EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.EndDance, PlayWinnerMotion);
		

		// Playback is stopped before the clips are removed so that none of them is still in use.
		if (_playerAnimation != null)
		{
			_playerAnimation.Stop();

			if (_playerAnimation.GetClip(_motionNames[(int)MotionFlag.ReadyMotion]) != null)
			{
				_playerAnimation.RemoveClip(_motionNames[(int)MotionFlag.ReadyMotion]);
			}

			if (_playerAnimation.GetClip(_motionNames[(int)MotionFlag.ShengLiMotion]) != null)
			{
				_playerAnimation.RemoveClip(_motionNames[(int)MotionFlag.ShengLiMotion]);
			}

			if (_playerAnimation.GetClip(_motionNames[(int)MotionFlag.EndMotion]) != null)
			{
				_playerAnimation.RemoveClip(_motionNames[(int)MotionFlag.EndMotion]);
			}

			if (!string.IsNullOrEmpty(_danceStep))
			{
				if (_playerAnimation.GetClip(_danceStep) != null)
				{
					_playerAnimation.RemoveClip(_danceStep);
				}
			}
		}		

		// The ready clip is unloaded with both callbacks because CreateRole loads it through
		// OnDaijiLoadFinish, and OnDaijiLoadFinish loads it again through OnDanceMoitonLoadFinish.
		// Each Unload pairs a name with the callback its LoadAsset used.
		AssetManager<AnimationClip>.instance.Unload(_motionNames[(int)MotionFlag.ReadyMotion], OnDaijiLoadFinish);
		AssetManager<AnimationClip>.instance.Unload(_motionNames[(int)MotionFlag.ReadyMotion], OnDanceMoitonLoadFinish);
		AssetManager<AnimationClip>.instance.Unload(_motionNames[(int)MotionFlag.ShengLiMotion], OnDanceMoitonLoadFinish);
		AssetManager<AnimationClip>.instance.Unload(_motionNames[(int)MotionFlag.EndMotion], OnDanceMoitonLoadFinish);

		if (!string.IsNullOrEmpty(_danceStep))
		{
			AssetManager<AnimationClip>.instance.Unload(_danceStep, OnDanceMoitonLoadFinish);
		}
		
		if (_playerName != null)
		{
			DestroyImmediate(_playerName);
		}
		
		AssetManager<GameObject>.instance.Unload("PlayerName", OnPlayerNameLoadFinish);

		if (_footEffect != null)
		{
			DestroyImmediate(_footEffect);
		}
		AssetManager<GameObject>.instance.Unload(_footEffectName, OnFootEffectLoadFinish);
		
		if (_handEffectL != null)
		{
			DestroyImmediate(_handEffectL);
		}
		if (_handEffectR != null)
		{
			DestroyImmediate(_handEffectR);
		}
		AssetManager<GameObject>.instance.Unload(_handEffectName, OnHandEffectLoadFinish);

		// The avatar display is turned off only when an avatar was assigned in CreateRole.
		if (_avatarShow.avatar != null)
		{
			_avatarShow.enabled = false;
		}
    }

	void OnDestroy()
	{
	}

	/// <summary>
	/// 人物初始化
	/// </summary>
	/// <param name="args"></param>
	private void CreateRole(object[] args)
	{
		// args[0] holds the dance data as JSON, and its "roles" object is keyed by slot strings.
		// When this slot is absent the component disables itself, so Update stops running and
		// PlayDanceMotion ignores requests.
		string jsonString = (string)args[0];
		JsonData data = JsonMapper.ToObject(jsonString);

		JsonData roleInfo = data["roles"];
		enabled = roleInfo.ContainsKey(_slot.ToString());

		if (!enabled)
		{
			return;
		}

		JsonData player = roleInfo[_slot.ToString()];
		_diamondvip = player["diamondvip"].ToInt();
		_vipLevel = player["vip_level"].ToByte();
		byte sex = player["sex"].ToByte();
		_playerField.PlayerName = player["name"].ToString();
		_playerField.gender = sex;
		
		JsonData parts = player["parts"];
		JsonData partsEft = player["partsEft"];
		// Copies as many entries as the JSON supplies, so a JSON array longer than the PlayerField
		// array throws IndexOutOfRangeException.
		for (int i = 0; i != parts.Count; ++i)
		{
			_playerField.parts[i] = parts[i].ToInt();
		}
		
		for (int i = 0; i != partsEft.Count; ++i)
		{
			_playerField.partsEft[i] = partsEft[i].ToInt();
		}

		// A whole-coat item in part 2 clears part 3 and its effect.
		if (UserMgr.getInstance.IsWholeCoat(_playerField.parts[2]))
		{
			_playerField.parts[3] = 0;
			_playerField.partsEft[3] = 0;
		}
        // When danceType is 1, parts 0 to 4 are replaced by fixed item ids chosen by sex (0 or 1).
        // Any other sex value keeps its own parts.
        if (EventControl<DanceControl, int>.instance.GetDanceData("danceType").ToByte() == 1)
        {
                            
            //男生
            if (sex == 0)
            {
                _playerField.parts[1] = 100029;
                _playerField.parts[0] = 100294;
                _playerField.parts[2] = 100295;
                _playerField.parts[3] = 0;
                _playerField.parts[4] = 100296;
            }
                //女生
            else if (sex == 1)
            {
                _playerField.parts[1] = 100027;

                _playerField.parts[0] = 100297;
                _playerField.parts[2] = 100298;
                _playerField.parts[3] = 100299;
                _playerField.parts[4] = 100300;

            }


        }

		// The model is created from _playerField after sex and VIP level are set, then handed to
		// the avatar display.
		_playerControl.SetSex(sex);
		_playerControl.SetVIPNewLevel(_diamondvip);
		_playerControl.Create(_playerField);
		_avatarShow.avatar = _playerControl.player;

		
		// folder is a setting on the shared AssetManager and PlayDanceMotion changes it, so it is
		// set again before each load.
		AssetManager<AnimationClip>.instance.folder = "Motion";
		AssetManager<AnimationClip>.instance.LoadAsset(this, _motionNames[(int)MotionFlag.ReadyMotion], OnDaijiLoadFinish);
		
		AssetManager<GameObject>.instance.folder = "EffectPrefab";
		AssetManager<GameObject>.instance.LoadAsset(this, "PlayerName", OnPlayerNameLoadFinish);
		
		if (_footEffectName != "0")
		{	
			AssetManager<GameObject>.instance.LoadAsset(this, _footEffectName, OnFootEffectLoadFinish);
		}
		
		if (_handEffectName != "0")
		{	
			AssetManager<GameObject>.instance.LoadAsset(this, _handEffectName, OnHandEffectLoadFinish);
		}
		
		// When the counter reaches the number of roles in the JSON, StartRoleShow starts the show.
		// With three roles, the third CreateRole to run fires it.
		roleActive = true;

		roleCreatedCount += 1;
		StartRoleShow(roleInfo.Count);
    }

	/// <summary>
	/// 角色离开
	/// </summary>
	/// <param name="args"></param>
	private void RoleLeave(object[] args)
	{
		// Only the role whose slot matches reacts. It disables itself, destroys the model and
		// clears the bone cache, so Update would rebuild the cache for a new model.
		string jsonString = (string)args[0];
		JsonData data = JsonMapper.ToObject(jsonString);
		
		int slot = data["slot"].ToInt();
		if (_slot == slot)
		{
			enabled = false;
			roleActive = false;
			
			if (_playerControl.player != null)
			{
				DestroyImmediate(_playerControl.player);
				_bones.Clear();
			}
		}
	}

	/// <summary>
	/// 显示角色名称
	/// </summary>
	/// <param name="args"></param>
	private void ShowPlayerName(object[] args)
	{
		// The name plate is created hidden in OnPlayerNameLoadFinish, and this handler reveals it
		// when the notes start.
		if (_playerName != null)
		{
			_playerName.SetActive(true);
		}
	}

	/// <summary>
	/// 播放音符动作事件
	/// </summary>
	/// <param name="args"></param>
	private void PlayDanceMotionEvent(object[] args)
	{
		// A message without roleName reaches every role; with roleName, only the role with that
		// player name acts. motionFlag must be the exact name of a MotionFlag member, or
		// Enum.Parse throws ArgumentException. loop defaults to false.
		string jsonString = (string)args[0];
		JsonData data = JsonMapper.ToObject(jsonString);
		
		if (data.ContainsKey("roleName"))
		{
			string roleName = data["roleName"].ToString();
			if (roleName != _playerField.PlayerName)
			{
				return;
			}
		}
		
		string motionFlag = data["motionFlag"].ToString();
		bool loop = data.ContainsKey("loop") ? data["loop"].ToBoolean() : false;
		
		MotionFlag moFlag = (MotionFlag)Enum.Parse(typeof(MotionFlag), motionFlag);
		PlayDanceMotion(moFlag, loop);	
	}

	/// <summary>
	/// 播放音符动作
	/// </summary>
	/// <param name="motionFlag"></param>
	/// <param name="loop"></param>
	private void PlayDanceMotion(MotionFlag motionFlag, bool loop = false)
	{
		PlayDanceMotion("Motion", _motionNames[(int)motionFlag], 0f, 0f, loop);	
	}

	/// <summary>
	/// Requests the ready clip looped through the same path as every other motion.
	/// </summary>
	public void PlayWaitMotion()
	{
		PlayDanceMotion(MotionFlag.ReadyMotion, true);
	}

	/// <summary>
	/// 播放动作
	/// </summary>
	/// <param name="path"></param>
	/// <param name="danceMotion"></param>
	/// <param name="time"></param>
	/// <param name="dt"></param>
	/// <param name="isLoop"></param>
	public void PlayDanceMotion(string path, string danceMotion, float time = 0f, float dt = 0f, bool isLoop = false)
	{
		// Does nothing while disabled. time, dt and isLoop travel through LoadAsset and arrive in
		// OnDanceMoitonLoadFinish as args[0], args[1] and args[2].
		if (enabled)
		{
			AssetManager<AnimationClip>.instance.folder = path;
			AssetManager<AnimationClip>.instance.LoadAsset(this, danceMotion, OnDanceMoitonLoadFinish, time, dt, isLoop);
		}
	}

    /// <summary>
    /// 得到动作名称
    /// </summary>
    /// <param name="name">由服务器传来的动作名称</param>
    /// <returns></returns>
    private string GetPasName(string name)
    {
        //如果不是男的,直接返回动作名称
        if (_roleData.gender != Gender.Male)
        {
            // Only male roles get the prefix, so a pas name "320_wubu1" becomes "m_320_wubu1" for
            // a male and stays unchanged for a female.
            return name;
        }
        //如果是男的,返回加了"m_"的名称
        return "m_" + name;
    }


	/// <summary>
	/// Adds the ready clip as a loop, then requests it again through PlayDanceMotion so that it is
	/// cross-faded in by OnDanceMoitonLoadFinish.
	/// </summary>
	private void OnDaijiLoadFinish(AnimationClip asset, object[] args)
	{
		if (_playerAnimation != null)
		{
			_playerAnimation.AddClip(asset, asset.name);
			_playerAnimation[asset.name].wrapMode = WrapMode.Loop;
            //待机动作
            PlayDanceMotion("Motion", _motionNames[(int)MotionFlag.ReadyMotion], 0f, 0f, false);
		}
	}

    /// <summary>
    /// 动作加载完成
    /// </summary>
    /// <param name="asset">加载资源</param>
    /// <param name="args">参数</param>
	private void OnDanceMoitonLoadFinish(AnimationClip asset, object[] args)
	{
        //第一个参数为动作时间
		float time = (float)args[0];
        //第二个参数为插值
		float dt = (float)args[1];
        
		if (_playerAnimation != null)
		{
            //将加载的动作添加到动画组件里
			string clipName = asset.name;
            //取得动画名称
			_playerAnimation.AddClip(asset, clipName);
			AnimationState state = _playerAnimation[clipName];

            //是否循环播放
			if ((bool)args[2])
			{
				state.wrapMode = WrapMode.Loop;
			}
			else
			{
				state.wrapMode = WrapMode.Once;
			}

            //待机动作永远循环播放
			if (clipName == _motionNames[(int)MotionFlag.ReadyMotion])
			{
				// The ready clip is forced to loop, so it is never handed to UnloadWhenPlayFinish
				// and stays loaded.
				state.wrapMode = WrapMode.Loop;
            }

			// The speed stretches the clip to fit time. For example, a 1.5 s clip with time 0.7
			// plays at about 2.14, and dt 0.2 starts it at 0.2/0.7, about 0.29 of the way through.
			if (time > 0)
			{
                //重新设置动作速度
				state.speed = state.length / time;
				if (dt > 0)
				{
                    //播放插值
					state.normalizedTime = dt / time;
				}
			}
			else
			{
                //否则就以默认速度播放
                state.speed = 1f;
                state.normalizedTime = 0f;
			}
			
			if (dt >= 0)
			{
				// The ready clip is queued with CompleteOthers, so it fades back in only after the
				// current clip ends.
				_playerAnimation.CrossFade(clipName, _crossFadeTime);
				_playerAnimation.CrossFadeQueued(_motionNames[(int)MotionFlag.ReadyMotion], _crossFadeTime, QueueMode.CompleteOthers);
				
				if (state.wrapMode == WrapMode.Once)
				{
					StartCoroutine(UnloadWhenPlayFinish(clipName));
				}
			}
			else
			{
                //dt小于0，是一个延迟的动作
				StartCoroutine(delayPlayMotion(clipName, -dt, state.wrapMode != WrapMode.Once));
			}

            //保存当前播放动作的名称
			_danceStep = clipName;
		}
	}

    /// <summary>
    /// 延迟动作
    /// </summary>
    /// <param name="name">动作名称</param>
    /// <param name="dt">偏移值</param>
    /// <param name="loop">是否循环播放</param>
    /// <returns></returns>
	private IEnumerator delayPlayMotion(string name, float dt, bool loop)
	{
		// Waits, then skips the play if the model has been destroyed in the meantime.
		yield return new WaitForSeconds(dt);
		if (_playerAnimation == null)
		{
			yield break;
		}
		_playerAnimation.CrossFade(name, _crossFadeTime);
        _playerAnimation.CrossFadeQueued(_motionNames[(int)MotionFlag.ReadyMotion], _crossFadeTime, QueueMode.CompleteOthers);
		if (!loop)
		{
			StartCoroutine(UnloadWhenPlayFinish(name));
		}
	}

	/// <summary>
	/// 当动作播放完毕后卸载
	/// </summary>
	/// <param name="clipName"></param>
	/// <returns></returns>
    private IEnumerator UnloadWhenPlayFinish(string clipName)
    {
        //动作文件播放完毕卸载动作文件
        if (_playerAnimation != null && _playerAnimation.GetClip(clipName) != null)
        {
            // Forcing Once makes IsPlaying eventually turn false, so the loop below can end.
            _playerAnimation[clipName].wrapMode = WrapMode.Once;
        }
		while (_playerAnimation != null && _playerAnimation.IsPlaying(clipName))
		{
			// Yielding 1 simply waits one frame between checks.
			yield return 1;
		}

		if (_playerAnimation != null && _playerAnimation.GetClip(clipName) != null)
		{
			_playerAnimation.RemoveClip(clipName);
		}
		AssetManager<AnimationClip>.instance.Unload(clipName, OnDanceMoitonLoadFinish);
        
        // The step is cleared only if no newer clip has replaced it in the meantime.
        if(_danceStep == clipName)
            _danceStep = null;
    }

	/// <summary>
	/// 角色名称加载完毕回调
	/// </summary>
	/// <param name="asset"></param>
	/// <param name="args"></param>
    private void OnPlayerNameLoadFinish(GameObject asset, object[] args)
    {
		// The name plate stops copying the player's local values and faces the camera that renders
		// the "3D" layer. It stays hidden until ShowPlayerName runs.
		_playerName = Instantiate(asset) as GameObject;
		ForwardValue forwardValue = _playerName.GetComponent<ForwardValue>();
		forwardValue.enabled = false;//不需要继承player的local值了
		LookAtTarget ltt = _playerName.GetComponent<LookAtTarget>();
		ltt.target = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("3D")).transform;
		_nameLabel.text = _playerField.PlayerName;
		_playerName.SetActive(false);
	}

	/// <summary>
	/// 脚下光特效加载完毕后回调
	/// </summary>
	/// <param name="asset"></param>
	/// <param name="args"></param>
	private void OnFootEffectLoadFinish(GameObject asset, object[] args)
	{
		
		// The effect starts at unit scale. Because && binds tighter than ||, it is halved when the
		// global control is 1, or when the VIP foot halo entry is neither empty nor "0".
		_footEffect = Instantiate(asset) as GameObject;
		string cor = Singleton<VIPManager>.instance.strFoothalo[_vipLevel];
		_footEffect.transform.localScale = Vector3.one;
		if(Singleton<GlobalManager>.instance.vipFootEffectControl == 1 || !string.IsNullOrEmpty (cor) && cor != "0")
		{
			_footEffect.transform.localScale *= 0.5f;
		}
		
	}

	/// <summary>
	/// 手部特效加载完毕
	/// </summary>
	/// <param name="asset"></param>
	/// <param name="args"></param>
	private void OnHandEffectLoadFinish(GameObject asset, object[] args)
	{
		// Two copies are made from one prefab, one per hand, at 0.01 scale. Update keeps them on
		// the finger bones.
		_handEffectL = Instantiate(asset) as GameObject;
		_handEffectR = Instantiate(asset) as GameObject;
		_handEffectL.transform.localScale = Vector3.one * 0.01f;
		_handEffectR.transform.localScale = Vector3.one * 0.01f;
	}

	/// <summary>
	/// 播放特效
	/// </summary>
	/// <param name="args"></param>
	private void PlayEffect(object[] args)
	{
		// Filters by roleName the same way PlayDanceMotionEvent does. It then adds a "pos" equal
		// to the role position plus the optional offset, rewrites args[0] in place and re-raises
		// it as DanceEvent.PlayEffect. For example, a role at (2,0,5) with offset (0,1.5,0) gives
		// pos (2,1.5,5).
		string jsonString = (string)args[0];
		JsonData data = JsonMapper.ToObject(jsonString);
		
		if (data.ContainsKey("roleName"))
		{
			string roleName = data["roleName"].ToString();
			if (roleName != _playerField.PlayerName)
			{
				return;
			}
		}
		
		Vector3 offset = Vector3.zero;
		if (data.ContainsKey("offset"))
		{
			offset.x = data["offset"]["x"].ToFloat();
			offset.y = data["offset"]["y"].ToFloat();
			offset.z = data["offset"]["z"].ToFloat();
		}
		
		JsonData effectPos = new JsonData();
		effectPos["x"] = transform.position.x + offset.x;
		effectPos["y"] = transform.position.y + offset.y;
		effectPos["z"] = transform.position.z + offset.z;
		
		data["pos"] = effectPos;
		
		args[0] = data.ToJson();
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.PlayEffect, args);
	}

    /// <summary>
    /// 判断结果
    /// </summary>
    /// <param name="args"></param>
	private void JudgeResult1(object[] args)
	{
		// The JudgeResult event drives only the local user's role.
		JudgeResult(true, args);
	}
	
	private void JudgeResult2(object[] args)
	{
		// The RoleState event drives every role except the local user's.
		JudgeResult(false, args);
	}
	
	private void JudgeResult(bool self, object[] args)
	{
        //得到玩家名
		string jsonString = (string)args[0];
		JsonData data = JsonMapper.ToObject(jsonString);
		string playerName = data["UserName"].ToString();
		if (playerName != _roleData.playerField.PlayerName)
		{
			return;
		}
		
		if (self)
		{
            //如果服务器返回得名字与本地登录的名字不同则返回
			if (playerName != UserMgr.getInstance.UserName)
			{
				return;
			}
		}
		else if (playerName == UserMgr.getInstance.UserName)
		{
			return;
		}
		
		//评分等级
		int grade = data["grade"].ToInt();
        //音符等级
		int notesLevel = data["notesLevel"].ToInt();
		
		// A negative notesLevel gives 4 beats, 0 to 5 gives 1 beat, and 6 or above gives 2 beats.
		float actionTime = 0; //动作时长
        if (notesLevel < 0)
        {
            //长音
            actionTime = 4.0f;
        }
        else if (notesLevel < 6)
        {
            //single
            actionTime = 1.0f;
        }
        else
        { 
            //duet
            actionTime = 2.0f;
        }

		//动作时间 
		float time = m_oneBeatTime * actionTime + _crossFadeTime;
		
		//PName
		string pasName = data["PasName"].ToString();
		//当前动作播放到第几拍
		float dt = (EventControl<DanceControl, int>.instance.passTime - m_startNoteTime) % m_oneBeatTime - m_oneBeatTime * 0.75f;
		if (grade == 4)
		{
			//grade 4表示miss
			PlayDanceMotion("Motion", _motionNames[((int)MotionFlag.MissMotion)], 0f, 0f, false);
		}
		else
		{
            
			PlayDanceMotion("Motion/Pas", GetPasName(pasName), time, dt, false);
		}
	}

	private void OnBuildNotesDone(object[] args)
	{
		//PName
		string jsonString = (string)args[0];
		JsonData data = JsonMapper.ToObject(jsonString);
		// Stores the pas name sent with the finished note build.
		m_pasName = data["pasName"].ToString();
    }

	/// <summary>
	/// 进度条预加载完毕
	/// </summary>
	/// <param name="args"></param>
	private void OnPushData(object[] args)
	{
		// Only the keys present in the message are overwritten, so a message without one of them
		// keeps the earlier value.
		string jsonString = (string)args[0];
		JsonData data = JsonMapper.ToObject(jsonString);

		if (data.ContainsKey("OneBeatTime"))
		{
			m_oneBeatTime = data["OneBeatTime"].ToFloat();
		}			
		if (data.ContainsKey("StartNotesTime"))
		{
			m_startNoteTime = data["StartNotesTime"].ToFloat();
		}
	}

	private void StartRoleShow(int count)
	{
		// The equality check fires the start once, when the last expected role has been created.
		if (roleCreatedCount == count)
		{
			EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.RoleShowStart, 0);
			EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.CheckStartTime);
		}
	}

	private void RoleShowIndex(params object[] args)
	{
		// args[0] is the slot whose turn it is. An inactive role passes the turn straight on; an
		// active one plays a show motion first.
		int index = (int)args[0];
		
		if (index == _slot)
		{
			if (!roleActive)
			{
				if (int.Parse(flags[1]) != -1)
				{
					EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.RoleShowStart, int.Parse(flags[1]));
				}
				else
				{
					EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.CheckStartTime);
				}
			}
			else
			{
				// 播放随机一个登场动画
				PlayDanceMotion("Motion", _motionNames[UnityEngine.Random.Range((int)MotionFlag.ZhanShiMotion1, (int)MotionFlag.ZhanShiMotion3 + 1)], 0f, 0f, false);
				
				StartCoroutine("CheckAniFinish");
			}

		}
	}

	private IEnumerator CheckAniFinish()
	{
		// Waits SHOWTIME seconds, 2 by default, then passes the turn to the slot in flags[1] or
		// ends with CheckStartTime.
		yield return new WaitForSeconds(SHOWTIME);
		
		if (int.Parse(flags[1]) != -1)
		{
			EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.RoleShowStart, int.Parse(flags[1]));
		}
		else
		{
			EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.CheckStartTime);
		}
	}

	private void PlayWinnerMotion(params object[] obj)
	{
		// Acts only when the dance data has npc_scores. The role whose label matches role "0"
		// loops the victory clip if role "0" scored more than npc_scores[0]. Every other role
		// loops it if role "0" scored less, and on a tie no role plays it.
		JsonData r = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
        //胜利的一方播放胜利动作
        if (r.ContainsKey("npc_scores"))
        {
            if (r["roles"]["0"]["name"].ToString().Equals(_nameLabel.text))
            {
                if (r["roles"]["0"]["score"].ToInt() > r["npc_scores"][0].ToInt())
				{
					//播放胜利动作
					PlayDanceMotion("Motion", _motionNames[(int)MotionFlag.ShengLiMotion], 0f, 0f, true);
				}
            }
            else if (r["roles"]["0"]["score"].ToInt() < r["npc_scores"][0].ToInt())
            {
                PlayDanceMotion("Motion", _motionNames[(int)MotionFlag.ShengLiMotion], 0f, 0f, true);
            }
        }
	}
}
