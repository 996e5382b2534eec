/*
 * Draws an avatar off-screen and shows it in the UI. A camera, culling only the avatar's layer,
 * renders into a RenderTexture that is displayed by this object's UITexture. Layers are either
 * fixed at 20 or taken from a static sorted list of layers in use above 20. The camera and texture
 * are created once, when an avatar is first present. After that they are only enabled or disabled.
 * LateUpdate makes the camera follow the avatar and moves any avatar child that is off the render
 * layer back onto it.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UITexture))]
public class RenderShow : MonoBehaviour 
{
	private class RenderData
	{
		public const	int	baseLayer = 20;
		/// <summary>
		/// Shared by all instances, sorted ascending, and listing the layers already claimed when
		/// lockLayer is off.
		/// </summary>
		public static List<int> layers = new List<int>();
		public	UITexture	uiTexture;
		public	Camera		renderCamera;
		public	RenderTexture	renderTexture;
		public	int			currentLayer = -1;
		public	bool		makePixelPerfect = true;
	}
	
	private	RenderData _renderData = new RenderData();
	[SerializeField]
	private GameObject _avatar;
	public 	GameObject 	avatar{
		set{
			if(_avatar != value){
				_avatar = value;
				// Setting null hides the texture and stops the camera. A new avatar either creates
				// the camera or re-enables the existing one.
				if(value == null){
					OnDisable();
				}
				else if(_renderCamera == null){
					Render();
				}
				else{
					_renderCamera.enabled = true;
				}
			}
			// Moves every child transform onto the render layer, since the camera culls everything
			// else.
			if(value != null && value.layer != currentLayer){
				Transform[] tfrms = value.GetComponentsInChildren<Transform>();
				foreach(Transform tfm in tfrms){
					tfm.gameObject.layer = currentLayer;
				}
			}
		}
	}

	public	bool	lockLayer = true;
	public	int		currentLayer{
		get{
			// With lockLayer on, every instance shares layer 20 and nothing is added to the shared
			// list.
			if(lockLayer){
				return RenderData.baseLayer;
			}
			// Binary search for the first free layer above 20. With layers [21,22,24]: m=1 matches
			// 22, so l=2; m=2 finds 24 > 23, so r=1; the loop ends with l=2 and layer 23. An empty
			// list gives layer 21.
			if(_renderData.currentLayer == -1){
				int l = 0;
				int r = RenderData.layers.Count-1;
				int m = (l + r)/2;
				while(l <= r){
					int n = m+1+RenderData.baseLayer;
					if(n < RenderData.layers[m]){
						r = m-1;
					}
					else if(n == RenderData.layers[m]){
						l = m+1;
					}
					m = (l + r)/2;
				}
				_renderData.currentLayer = l+1+RenderData.baseLayer;
				RenderData.layers.Add(_renderData.currentLayer);
				RenderData.layers.Sort();
			}
			return _renderData.currentLayer;
		}
	}
	
#region Component Proeprty
	private	UITexture	_uiTexture{
		get{
			if( _renderData.uiTexture == null){
				_renderData.uiTexture = gameObject.GetComponent<UITexture>();
			}
			return _renderData.uiTexture;
		}
	}
#endregion
#region Private properties
	private	Camera		_renderCamera{
		get{
			return _renderData.renderCamera;
		}
		set{
			_renderData.renderCamera = value;
		}
	}
	private	RenderTexture	_renderTexture{
		get{
			return _renderData.renderTexture;
		}
		set{
			_renderData.renderTexture = value;
		}
	}
	public	bool	orthographic = true;
	public	float	zoom = 1.0f;
	public	float	cameraSize = 1f;
	public	float	viewHeight = 1f;
	public	float	aspectRatio = 1f;
	public	bool	makePixelPerfect{
		get{
			return _renderData.makePixelPerfect;
		}
		set{
			_renderData.makePixelPerfect = value;
		}
	}
	public	Vector3	avatarOffset = Vector3.zero;
#endregion
	// Use this for initialization
	void Start () 
	{
		_uiTexture.enabled = _avatar != null;
		MakePixelPerfect();
		Render();
    }
	
	void LateUpdate(){
		if(_avatar != null){
			_renderCamera.transform.position = _avatar.transform.position + avatarOffset;
			if(_avatar.layer != currentLayer){
				Transform[] tfrms = _avatar.GetComponentsInChildren<Transform>();
				foreach(Transform tfm in tfrms){
					tfm.gameObject.layer = currentLayer;
				}
			}
		}
	}
	void OnEnable()	
	{
		if(_uiTexture != null){
			_uiTexture.enabled = true;
		}
		if(_renderCamera != null && _avatar != null){
			_renderCamera.enabled = true;
		}
	}
	void OnDisable() 
	{
		if(_uiTexture != null){
			_uiTexture.enabled = false;
		}
		if(_renderCamera != null){
			_renderCamera.enabled = false;
		}
	}
	void OnDestroy(){
		RenderData.layers.Remove(currentLayer);
		if(_renderTexture != null){
			_renderTexture.Release();
		}
		Resources.UnloadUnusedAssets();
	}
	private void Render()
	{
		if(_renderCamera != null || _avatar == null){
			return;
		}
		// The target region is viewHeight of the screen height, and its width is that times
		// aspectRatio.
		int height = (int)(Screen.height * viewHeight);
		int width = (int)(height * aspectRatio);
		_renderCamera = new GameObject("RenderCamera", typeof(Camera)).GetComponent<Camera>();
		_renderCamera.clearFlags = CameraClearFlags.Skybox;
		_renderCamera.backgroundColor = Color.clear;
		// 2 raised to the layer index is the single-layer bit mask, so the camera sees only that
		// layer.
		_renderCamera.cullingMask = (int)Mathf.Pow(2f, currentLayer);
		_renderCamera.transform.parent = transform;
		_renderCamera.orthographic = orthographic;
		_renderCamera.orthographicSize = cameraSize;
		// An orthographic camera allows a negative near plane, which also takes in geometry just
		// behind the camera.
		_renderCamera.near = orthographic ? -2 : 0.01f;
		_renderCamera.far = 2f;
		_renderCamera.fov = 45f;
		
		_renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
		_renderCamera.targetTexture = _renderTexture;
		_renderTexture.name = "RenderTexture";
		_uiTexture.enabled = true;
		_uiTexture.mainTexture = _renderTexture;
		// Crops the full-screen texture to the target region: centered horizontally, starting at
		// the bottom. At 1920×1080 with viewHeight 0.5 and aspect 1, the region is 540×540, giving
		// the rect (0.359, 0, 0.281, 0.5).
		Vector2 uvSize = new Vector2(width * 1f / Screen.width, height * 1f / Screen.height);
		_uiTexture.uvRect = new Rect((1f - uvSize.x) * 0.5f, 0f, uvSize.x, uvSize.y);
    }
	
	public void MakePixelPerfect()
	{
		if(!makePixelPerfect){
			return;
		}
		// A scale axis of exactly 1 counts as unset. When both axes are 1, x becomes
		// viewHeight·aspectRatio·zoom·2 divided by lossy x, and y then follows as x / aspectRatio.
		// If only one axis is set, the other is derived from it through aspectRatio.
		Vector3 scale = transform.localScale;
		if(scale.x == 1){
			if(scale.y == 1){
				scale.x *= viewHeight * aspectRatio * zoom * 2f / transform.lossyScale.x;
			}
			else{
				scale.x = scale.y * aspectRatio;
			}
		}
		if(scale.y == 1){
			if(scale.x == 1){
				scale.y *= viewHeight * zoom * 2f / transform.lossyScale.y;
			}
			else{
				scale.y = scale.x / aspectRatio;
			}
		}
		// When both axes are explicit, aspectRatio is taken from them instead.
		if(scale.x != 1 && scale.y != 1){
			aspectRatio = scale.x / scale.y;
		}
		transform.localScale = scale;
		// Runs once; later calls return early.
		makePixelPerfect = false;
	}
}
