/*
 * Shows an avatar model under this object. A prefab, assigned directly or loaded from Resources by
 * name, is instantiated, parented here and given the stored rotation and scale. AlignCenter then
 * shifts the model by its lowest mesh point, and each setter change runs that again. Update spins
 * the model when autorotation is on and not paused. Outside State.StateGame it also swaps the face
 * texture every few seconds, first to a _z variant and then back, and OnLoadFinish applies each
 * loaded texture.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Extend/Avatar Show")] 
public class UIAvatarShow : MonoBehaviour {
	
	[SerializeField]private bool mAutorotation = false;
	[SerializeField]private GameObject mPrefab = null;
	[SerializeField]private GameObject mAvatar = null;
	[SerializeField]private Quaternion mLocalRotation = Quaternion.identity;
	[SerializeField]private Vector3	mLocalScale = Vector3.one;
	public float rotationalSpeed = 180.0f;
	
	public bool pause = false;
	
	/// <summary>
	/// A name equal to the current prefab's changes nothing. An empty name clears the prefab, and
	/// any other name goes to Resources.Load, which logs an error if nothing is found. In every
	/// other case the old instance is destroyed and rebuilt.
	/// </summary>
	public string avatarName {
		get {
			return (mPrefab == null) ? string.Empty : mPrefab.name;
		}
		set {
			if (mPrefab != null && mPrefab.name == value)
				return;
			
			if (string.IsNullOrEmpty(value))
			{
				mPrefab = null;
			}
			else
			{
				mPrefab = Resources.Load(value) as GameObject;
				if (mPrefab == null)
					Singleton<LogManager>.instance.DebugLogError("The prefab named '"+value+"' is not existed.");
			}
			
			CreateAvatarByPrefab();
		}
	}
	
	public GameObject prefab {
		get {
			return mPrefab;
		}
		set {
			if (mPrefab == value)
				return;
			
			mPrefab = value;
			CreateAvatarByPrefab();
		}
	}
	
	/// <summary>
	/// The previous instance is destroyed only when a different object replaces it; a null value
	/// leaves no avatar, and Attach then does nothing.
	/// </summary>
	public GameObject avatar {
		get {
			return mAvatar;
		}
		set 
		{
			if (mAvatar != value && mAvatar != null)
				DestroyImmediate(mAvatar);
			mAvatar = value;
			Attach();
		}
	}

    /// <summary>
    /// Points the first two UIButtonMessage components on the avatar at value, so the avatar must
    /// carry at least two.
    /// </summary>
    public GameObject ClickTarget
    {
        set
        {
            for (int i = 0; i < 2; ++i)
            {
                BtnPlayer = mAvatar.GetComponents<UIButtonMessage>();
                BtnPlayer[i].target = value;
            }
        }
    }

	Vector3 _lastPosition = Vector3.zero;
	
	UIButtonMessage[] BtnPlayer = new UIButtonMessage[2];
	
	/// <summary>
	/// Turning autorotation off snaps the avatar back to the stored rotation; turning it on leaves
	/// the current pose for Update to spin.
	/// </summary>
	public bool autorotation {
		get {
			return mAutorotation;
		} 
		set {
			if (mAutorotation == value)
				return;
			
			mAutorotation = value;
			
			if (avatar == null)
				return;
			
			if (!autorotation) {
				avatar.transform.localRotation = mLocalRotation;
				AlignCenter();
			}
		}
	}
	
	public Quaternion rotation {
		get {
			return mLocalRotation;
		} 
		// While autorotation is on, the value is only stored and takes effect when autorotation is
		// switched off.
		set {
			if (mLocalRotation == value)
				return;
			
			mLocalRotation = value;
			
			if (avatar == null)
				return;
			
			if (!autorotation) {
				avatar.transform.localRotation = mLocalRotation;
				AlignCenter();
			}
		}
	}
	
	public Vector3 rotationEulerAngles {
		get {
			return mLocalRotation.eulerAngles;
		} 
		set {
			// Converting to a quaternion first means Euler angles for the same rotation compare
			// equal and change nothing.
			Quaternion rot = Quaternion.Euler(value);
			if (mLocalRotation == rot)
				return;
			
			mLocalRotation = rot;
			
			if (avatar == null)
				return;
			
			if (!autorotation) {
				avatar.transform.localRotation = mLocalRotation;
				AlignCenter();
			}
		}
	}
	
	public Vector3 scale {
		get {
			return mLocalScale;
		} 
		set {
			if (mLocalScale == value)
				return;
			
			mLocalScale = value;
			
			if (avatar == null)
				return;
			
			avatar.transform.localScale = mLocalScale;
			AlignCenter();
		}
	}

    float Duration;

	// Use this for initialization
	void Start () {
        Vector3 scaler;
        scaler.x = this.transform.localScale.x;
        scaler.y = this.transform.localScale.y;
        scaler.z = this.transform.localScale.z;
        this.transform.localScale = scaler;

        // Starting the timer here means no face swap happens in the first three seconds.
        Duration = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		
		if ( avatar == null )
			return;
		
		if ( mAutorotation && !pause ) {
			// RotateAroundLocal takes radians, so the speed in degrees per second is converted
			// before each frame's step.
			avatar.transform.RotateAroundLocal(Vector3.up, rotationalSpeed*Mathf.Deg2Rad*Time.deltaTime);
			AlignCenter();
		}

        if (ModelLocator.getInstance.CurState != State.StateGame)
        {
            // Random.Range with ints leaves out the upper bound, so each frame draws a fresh
            // interval of 3 to 7 whole seconds and compares it with the truncated elapsed time.
            int intervalTime = Random.Range(3, 8);
            if ((int)(Time.time - Duration) >= intervalTime)
            {
                ShowHappyFace();

                // The _z face loads now, and ShowNormalFace loads the plain texture 0.05 seconds
                // later.
                StartCoroutine(ShowNormalFace());

                Duration = Time.time;
            }
        }
	}
	
	/// <summary>
	/// Mirrors this component's enabled state onto every renderer in the avatar, hiding the model
	/// without destroying it.
	/// </summary>
	void OnEnable () {
		
		if ( avatar == null )
			return;
		
		foreach ( Renderer renderer in avatar.GetComponentsInChildren<Renderer>() )
			renderer.enabled = true;
	}
	
	void OnDisable () {
		
		if ( avatar == null )
			return;
		
		foreach ( Renderer renderer in avatar.GetComponentsInChildren<Renderer>() )
			renderer.enabled = false;
	}
	
	void OnDestroy () {
		if (avatar != null)
			DestroyImmediate(avatar);
		this.StopCoroutine("AlignCenterYield");
        this.StopCoroutine("ShowNormalFace");
        faceName = null;
	}
	
	/// <summary>
	/// The old instance is destroyed before the null check, so a null prefab leaves no avatar at
	/// all.
	/// </summary>
	void CreateAvatarByPrefab () {
		if (avatar != null)
			DestroyImmediate(avatar);
		
		if (prefab == null)
			return;
		
		mAvatar = Instantiate(prefab) as GameObject;
		mAvatar.name = prefab.name;
		
		Attach();
	}
	
	void Attach () {
		
		if (avatar == null)
			return;
		
		avatar.transform.parent = transform;
		avatar.transform.localRotation = mLocalRotation;
		avatar.transform.localScale = mLocalScale;
		
		foreach (Transform child in avatar.GetComponentsInChildren<Transform>()) 
			child.gameObject.layer = gameObject.layer;
		
		if (avatar.GetComponentsInChildren<Renderer>().Length == 0) 
			Singleton<LogManager>.instance.DebugLogWarning("Missing ["+avatar.name+".Renderer]");
		
		// Calls the matching handler directly so the new instance's renderers follow the current
		// enabled state.
		if (enabled)	OnEnable();
		else			OnDisable();
		
		AlignCenter();
	}
	
	void AlignCenter () {
		StartCoroutine(AlignCenterYield());
	}
	
	/// <summary>
	/// Measures only skinned meshes on the avatar root or its direct children, waiting frame by
	/// frame for each mesh to load. The avatar is detached and reset so TransformPoint gives
	/// coordinates in its unrotated, unscaled frame, and the smallest vertex z becomes zMin.
	/// Example: a lowest vertex at z -0.9 places the avatar at local y 0.9.
	/// </summary>
	IEnumerator AlignCenterYield () {
		
		if (avatar == null)
			yield break;
		
		float zMin = 0;
		bool  bFirst = true;
		Transform parent = avatar.transform.parent;
		Quaternion currentRotation = avatar.transform.localRotation;
		
		foreach (SkinnedMeshRenderer m in avatar.GetComponentsInChildren<SkinnedMeshRenderer>()) {
			if (m.transform.parent != null && m.transform.parent != avatar.transform)
				continue;
			
			while (m.sharedMesh == null)
				yield return 1;
			
			avatar.transform.parent = null;
			
			avatar.transform.localPosition = Vector3.zero;
			avatar.transform.localEulerAngles = Vector3.zero;
			avatar.transform.localScale = Vector3.one;
			
			foreach (Vector3 v in m.sharedMesh.vertices) {
				Vector3 vLocal = m.transform.TransformPoint(v);
				zMin = bFirst ? vLocal.z : Mathf.Min(vLocal.z, zMin);
				bFirst = false;
			}
		}
		
		// If no mesh qualified, zMin stays 0 and the avatar sits at the local origin.
		avatar.transform.parent = parent ;
		avatar.transform.localPosition = new Vector3(0, -zMin, 0);
		// Under autorotation the spin angle captured at the start is kept; otherwise the stored
		// rotation is applied.
		if (mAutorotation)
			avatar.transform.localRotation = currentRotation;
		else
			avatar.transform.localEulerAngles = rotationEulerAngles;
		avatar.transform.localScale = scale;
	}

    string _faceName = null;

    /// <summary>
    /// Changing to a different name unloads both textures loaded for the previous face, the plain
    /// one and the _z variant, keyed by the material name without its (Instance) suffix.
    /// </summary>
    string faceName
    {
        get
        {
            return _faceName;
        }
        set
        {
            if (_faceName != value &&
                !string.IsNullOrEmpty(_faceName))
            {
                Singleton<AssetManager<Texture>>.instance.Unload(_faceName.Replace(" (Instance)", string.Empty), OnLoadFinish);
                Singleton<AssetManager<Texture>>.instance.Unload(_faceName.Replace(" (Instance)", "_z"), OnLoadFinish);
            }

            _faceName = value;
        }
    }

    /// <summary>
    /// Looks through the avatar root renderer's materials for one of the two face materials and
    /// loads its _z texture into it through OnLoadFinish. If neither face material is found,
    /// faceName is cleared.
    /// </summary>
    void ShowHappyFace()
    {
        if (transform.GetChildCount() > 0)
        {
            foreach (Material mat in avatar.GetComponent<Renderer>().sharedMaterials)
            {
                if (mat == null)
                    continue;

                if (mat.name == "100027_man_face (Instance)" || mat.name == "100029_woman_face (Instance)")
                {
                    faceName = mat.name;

                    Singleton<AssetManager<Texture>>.instance.folder = "AvatarPart/Textures";
                    Singleton<AssetManager<Texture>>.instance.LoadAsset(this, mat.name.Replace(" (Instance)", "_z"), OnLoadFinish, mat);
                    return;
                }
            }
        }

        faceName = null;
    }

    /// <summary>
    /// Waits 0.05 seconds, then loads the plain texture into the same face material.
    /// </summary>
    IEnumerator ShowNormalFace()
    {
        if (transform.GetChildCount() > 0)
        {
            foreach (Material mat in avatar.GetComponent<Renderer>().sharedMaterials)
            {
                if (mat == null)
                    continue;

                if (mat.name == "100027_man_face (Instance)" || mat.name == "100029_woman_face (Instance)")
                {
                    yield return new WaitForSeconds(0.05f);

                    faceName = mat.name;

                    Singleton<AssetManager<Texture>>.instance.folder = "AvatarPart/Textures";
                    Singleton<AssetManager<Texture>>.instance.LoadAsset(this, mat.name.Replace(" (Instance)", string.Empty), OnLoadFinish, mat);
                    yield break;
                }
            }
        }

        faceName = null;
    }

    /// <summary>
    /// The material passed to LoadAsset arrives as args[0], and its main texture is replaced.
    /// </summary>
    void OnLoadFinish(Texture texture, params object[] args)
    {
        Material material = args[0] as Material;
        if (material == null)
            return;

        material.SetTexture("_MainTex", texture);
    }
}
