/*
 * Shows a dressed character preview. It collects part IDs, gender and a motion name, builds the
 * player through PlayerControl, and hands the result to RenderShow for off-screen drawing.
 * Component references and state live in one FashionShowData object, and component references are
 * looked up lazily. Changing the gender or the parts sets a refresh flag, and LateUpdate rebuilds
 * the player once no motion is loading. The motion clip loads asynchronously, and its callback
 * builds the player if needed before attaching and playing the clip.
 */
using UnityEngine;

[RequireComponent(typeof(RenderShow))]
[RequireComponent(typeof(PlayerControl))]
public class FashionShow : MonoBehaviour 
{
	private class FashionShowData 
	{
		public RenderShow renderShow;
		public UIAvatarShow avatarShow;
		public PlayerControl playerControl;
		
		public bool motionLoading;
		public AnimationClip motion;
		
		public int[] parts;
		/// <summary>
		/// Starts true, so the first LateUpdate or motion callback builds the player.
		/// </summary>
		public bool refresh = true;
	}
	
	private FashionShowData _fashionShowData = new FashionShowData();
	
	public bool self;
	public string defaultMotion;
	#region Component property
	private	RenderShow	_renderShow{
		get{
			if(_fashionShowData.renderShow == null){
				_fashionShowData.renderShow = gameObject.GetComponent<RenderShow>();
			}
			return _fashionShowData.renderShow;
		}
	}
	private	UIAvatarShow	_avatarShow{
		get{
			if( _fashionShowData.avatarShow == null){
				// Creates a child UIAvatarShow the first time it is used, rather than looking for
				// an existing one.
				_fashionShowData.avatarShow = NGUITools.AddChild<UIAvatarShow>(gameObject);
			}
			return _fashionShowData.avatarShow;
		}
	}
	private	PlayerControl	_playerControl{
		get{
			if(_fashionShowData.playerControl == null){
				_fashionShowData.playerControl = gameObject.GetComponent<PlayerControl>();
			}
			return _fashionShowData.playerControl;
		}
	}
	private	AnimationClip	_motion{
		get{
			return _fashionShowData.motion;
		}
		set{
			_fashionShowData.motion = value;
		}
	}
	private	bool	_motionLoading{
		get{
			return _fashionShowData.motionLoading;
		}
		set{
			_fashionShowData.motionLoading = value;
		}
	}
	private	bool	_refresh{
		get{
			return _fashionShowData.refresh;
		}
		set{
			_fashionShowData.refresh = value;
		}
	}
	#endregion
	#region Property
	[SerializeField]
	private Gender _gender;
	public Gender gender{
		get{
			return _gender;
		}
		set{
			if(_gender != value){
				_refresh = true;
				_gender = value;
			}
		}
	}
	[SerializeField]
	private string _motionName;
	public	byte	sex{
		get{
			return (byte)_gender;
		}
		set{
			// Same as the gender setter but takes the raw enum value, for example 1 for the gender
			// with value 1.
			if((int)_gender != value){
				_refresh = true;
				_gender = (Gender)value;
			}
		}
	}
	
	public int _diamondvip = 0;
	public int diamondvip
	{
		get{
			return _diamondvip;
		}
		set
		{
			_diamondvip = value;
		}
	}
	
	public	int[]	parts{
		get{
			return _fashionShowData.parts;
		}
		set{
			// Compares element by element, so assigning a new array with the same contents causes
			// no rebuild.
			bool equal = _fashionShowData.parts != null && value != null && _fashionShowData.parts.Length == value.Length;
			if(equal){
				for(int i = 0; i != value.Length; ++i){
					if(_fashionShowData.parts[i] != value[i]){
						equal = false;
						break;
					}
				}
			}
			if(!equal){
				// A refresh is requested only when a motion name is set. Without one, the new
				// parts are just stored until a motion arrives.
				if(value != null && !string.IsNullOrEmpty(_motionName)){
					_refresh = true;
					_renderShow.enabled = base.enabled = true;
					if(_motion == null && !_motionLoading && !string.IsNullOrEmpty(_motionName)){
						// The parts are stored before LoadMotion so they are already in place if
						// the load callback builds the player.
						_fashionShowData.parts = value;
						LoadMotion(_motionName);
					}
				}
				_fashionShowData.parts = value;
			}
		}
	}
	public	string	motionName{
		set{
			if(_motionName != value){
				// Clearing the motion releases the clip and disables the component. A non-empty
				// name loads only once parts exist; otherwise it is just stored for Start.
				if(string.IsNullOrEmpty(value)){
					UnloadMotion(_motionName);
					base.enabled = false;
				}
				else if(parts != null){
					LoadMotion(value);
					base.enabled = true;
				}
				_motionName = value;
			}
		}
	}
	public string[] extraFields;
	public GameObject[] extraItems;
	
	#endregion
	#region Private Unity3d callback function
	void Awake()
	{
		if (self && UserMgr.getInstance!=null )
		{
			this._gender = (Gender)UserMgr.getInstance.Gender;
			// defaultMotion holds one motion per gender separated by ';'. With "boyIdle;girlIdle"
			// and a gender value of 1, the motion is "girlIdle".
			string[] vecString = this.defaultMotion.Split(';');
			this._motionName = vecString[(int)UserMgr.getInstance.Gender];
		}
	}
	void Start () 
	{
		_renderShow.MakePixelPerfect();
		Vector3 scale = transform.localScale;
		// Inverts the parent's world scale so the avatar child ends up at unit world scale. For
		// example, a lossy scale of 2 gives a local scale of 0.5.
		scale.x = 1f / transform.lossyScale.x;
		scale.y = 1f / transform.lossyScale.y;
		scale.z = 1f / transform.lossyScale.z;
		_avatarShow.transform.localScale = scale;
		_avatarShow.transform.eulerAngles = new Vector3(0f, 180f);
		// The avatar sits on the layer RenderShow's camera culls to, so it is drawn only into the
		// render texture.
		_avatarShow.gameObject.layer = _renderShow.currentLayer;
		if(parts == null || string.IsNullOrEmpty(_motionName)){
			base.enabled = false;
		}
		else{
			LoadMotion(_motionName);
		}
    }
	
	void LateUpdate()
	{
		// Waits for the motion to finish loading; otherwise the player would be built without its
		// clip.
		if(_refresh && !_motionLoading){
			CreatePlayer();
			_refresh = false;
		}
	}
	
	void OnEnable(){
		if(parts == null || string.IsNullOrEmpty(_motionName)){
			base.enabled = false;
		}
	}
	
	void OnDestroy () 
	{
		if(!string.IsNullOrEmpty(_motionName)){
			if(_playerControl != null && _playerControl.player != null)
			{
				DestroyImmediate(_playerControl.player);
			}
		}
		UnloadMotion(_motionName);
	}
	#endregion
	#region Create player
	private void CreatePlayer()
	{ 
		// Works on a copy so the leg adjustments below don't change the stored parts, which later
		// comparisons in the setter use.
		int[] p = new int[parts.Length];
		System.Array.Copy(parts, p, p.Length);
		PlayerField playerField = new PlayerField();
		playerField.PlayerName = "FashionShow";
		playerField.gender = sex;
		playerField.parts = p;
		
		// A whole coat covers the legs, so the leg slot is cleared. Otherwise an empty leg slot
		// gets the default bottom.
		if (UserMgr.getInstance.IsWholeCoat(playerField.parts[(int)ClothId.EClothClass.Coat]))
		{
			playerField.parts[(int)ClothId.EClothClass.Leg] = 0;
		}
		else
		{
			if (playerField.parts[(int)ClothId.EClothClass.Leg] == 0)
			{
				playerField.parts[(int)ClothId.EClothClass.Leg] = (int)ClothId.EClothContentId.BottomNormal;
			}
		}
		
		_playerControl.SendMessage("SetSex", (byte)sex);
		_playerControl.SendMessage("SetVIPNewLevel", diamondvip);
		
		_playerControl.SendMessage("Create", playerField);
		_avatarShow.avatar = _playerControl.player;
		_renderShow.avatar = _avatarShow.avatar;
	}
	#endregion
	#region Motion
	private void LoadMotion(string name)
	{
		_motionLoading = true;
		Singleton<AssetManager<AnimationClip>>.instance.folder = "Motion";
		// The previous motion name is passed as the callback argument before it is replaced, so
		// the callback can release the old clip.
		Singleton<AssetManager<AnimationClip>>.instance.LoadAsset(this, name,
			OnMotionLoadFinish, _motionName);
		_motionName = name;
	}
	private void UnloadMotion(string name)
	{
		if(!string.IsNullOrEmpty(name)){
			if(_playerControl != null && _playerControl.player != null 
				&& _playerControl.player.GetComponent<Animation>() != null){
				_playerControl.player.GetComponent<Animation>().RemoveClip(name);
			}
			if(_motion != null){
				_motion = null;
			}
			Singleton<AssetManager<AnimationClip>>.instance.Unload(name, OnMotionLoadFinish);
		}
	}

    /// <summary>
    /// Builds the player if a refresh is pending, then adds the clip under its asset name, loops it
    /// and cross-fades to it. It then unloads the previous motion if the current name has since
    /// changed.
    /// </summary>
    void OnMotionLoadFinish(AnimationClip asset, object[] args)
    { 
        _motion = asset;
        if (_refresh) {
            CreatePlayer();
            _refresh = false;
        }
		_refresh = false;
		_playerControl.player.GetComponent<Animation>().AddClip(asset, asset.name);
	    _playerControl.player.GetComponent<Animation>().wrapMode = WrapMode.Loop;
        _playerControl.player.GetComponent<Animation>().CrossFade(asset.name);
	    string motionName = (string)args[0];
	    if (_motionName != motionName)
	    { 
		    UnloadMotion(motionName);
	    }
        _motionLoading = false;
    }
	#endregion
}
