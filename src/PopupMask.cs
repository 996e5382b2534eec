/*
 * Shows a full-screen tinted mask while the static popupCount is nonzero and removes it when the
 * count returns to zero. Each Update may reset the count when a raycast at a fixed screen point
 * hits this mask. It also tweens the tint when the static colorTint changes, creates the mask from
 * the Resource component once the asset is available (directly, or after the bundle finishes
 * loading), and clears any UI selection inside the mask. Closing either destroys the mask at once,
 * or plays its close tweens, destroys it afterwards and then unloads the bundle.
 */
using UnityEngine;
using System.Collections;

public class PopupMask : ResourceHandler {
	private static PopupMask _instance;
	
	/// <summary>
	/// the default color tint when create new PopupMask
	/// </summary>
	public static Color colorTint = new Color(0, 0, 0, 0.7f);
	
	/// <summary>
	/// if true, every frame do CheckUp.
	/// </summary>	
	public static bool autoCheckUp = true;
	
	public static PopupMask instance {
		get {
			return _instance;
		}
	}
	
	
	public GameObject parent;
	
	/// <summary>
	/// if true, animated when close PopupMask
	/// </summary>	
	public bool animated = true;
	
	/// <summary>
	/// tweener groupid when close PopupMask
	/// </summary>	
	public int closeTweenGroup = 1;
	
	public bool closeUnload;
	
	[SerializeField]private Color _colorTint = new Color(0, 0, 0, 0.7f);
	
	private GameObject _popupMask;
	private UISprite _maskSprite;
	private float _localDepth;
	/// <summary>
	/// Set while CloseAnimation runs so ClosePopup does not start it twice; _popupMask stays
	/// non-null until destroyed, so no new mask is created mid-close.
	/// </summary>
	private bool _closing;
	
	/// <summary>
	/// popup count, plus when use, minus when close
	/// </summary>	
	public static int popupCount;
	
	/// <summary>
	/// if true,no tip when mouse up on the masksprite	
	/// </summary>	
	public static bool selected;
	
	public float localDepth {
		get {
			return _localDepth;
		}
		set {
			if (_popupMask != null) {
				Vector3 p = _popupMask.transform.localPosition;
				p.z = value;
				_popupMask.transform.localPosition = p;
			}
			_localDepth = value;
		}
	}
	public float depth {
		get {
			return transform.TransformPoint(0, 0, localDepth).z;
		}
		set {
			if (_popupMask != null) {
				Vector3 p = _popupMask.transform.position;
				p.z = value;
				_popupMask.transform.position = p;
			}
			localDepth = transform.InverseTransformPoint(0, 0, value).z;
		}
	}
	
	void Awake() {
		colorTint = _colorTint;
		_instance = this;
	}
	
	private RaycastHit raycastHit;
	void Update() {
		if (autoCheckUp) {
			// The probe point is (width / 2.5, height / 1.8), e.g. (512, 400) on 1280x720; if the
			// hit object's nearest PopupMask is this one, the count drops to zero and the mask
			// closes below.
			if (UICamera.Raycast(new Vector3(Screen.width / 2.5f, Screen.height / 1.8f), ref raycastHit)) {
				if (NGUITools.FindInParents<PopupMask>(raycastHit.collider.gameObject) == this)
					popupCount = 0;
			}
		}
		
		if (_colorTint != colorTint) {
			if (_popupMask != null && _maskSprite != null) {
				TweenColor.Begin(_maskSprite.gameObject, 0.15f, colorTint);
			}
			_colorTint = colorTint;
		}
		
		if (popupCount == 0) {
			ClosePopup();
		} else if (_popupMask == null) {
			Object resource = null;
			// Reading bundle starts the load on first access; resource stays null until isDone, so
			// creation is retried every frame until the load completes.
			if (this.resource.dynamicLoading) {
				if (this.resource.bundle.isDone) resource = this.resource.bundle.resource;
			} else {
				resource = this.resource.resource;
			}
			if (resource != null) {
				// Parent falls back to the nearest UIPanel's object, then the transform's parent,
				// then this object.
				parent = (parent == null)?((UIPanel.Find(transform) == null) ? ((transform.parent == null) ? gameObject : transform.parent.gameObject) : UIPanel.Find(transform).gameObject):parent;
				_popupMask = Resource.LoadGameObject(resource, parent, true);
				_closing = false;
				
				Vector3 p = _popupMask.transform.localPosition;
				p.z = localDepth;
				_popupMask.transform.localPosition = p;
				
				_maskSprite = _popupMask.GetComponentInChildren<UISprite>();
				
				if (_maskSprite != null) {
					_maskSprite.color = _colorTint = colorTint;
					Vector3 v = _maskSprite.transform.localScale;
					// Scale is screen size divided by this transform's scale, e.g. width 1280 with
					// scale.x 2 gives 640.
					v.x = Screen.width / transform.localScale.x;
					v.y = Screen.height / transform.localScale.y;
					_maskSprite.transform.localScale = v;
					NGUITools.AddWidgetCollider(_maskSprite.gameObject);
				}
			}
		}
		
		if (_popupMask == null) return;
		selected = (popupCount != 0 && UICamera.selectedObject != null && NGUITools.IsChild(_popupMask.transform, UICamera.selectedObject.transform));
		if (selected) UICamera.selectedObject = null;
	}
	
	void ClosePopup() {
		autoCheckUp = true;
		if (_popupMask == null || _closing) return;
		
		if (animated) {
			_closing = true;
			StartCoroutine(CloseAnimation());
		} else {
			DestroyImmediate(_popupMask);
			_maskSprite = null;
			if (resource.dynamicLoading) resource.UnloadBundle();
		}
		
		localDepth = 0f;
	}
	
	/// <summary>
	/// Plays forward only the tweeners in closeTweenGroup and delays destruction by the longest of
	/// them, e.g. 0.2 and 0.5 give 0.5, or 0 if none match; it waits until the object is gone
	/// before unloading the bundle.
	/// </summary>
	IEnumerator CloseAnimation() {
		if (_popupMask == null) yield break;
		float duration = 0f;
		foreach (UITweener tween in _popupMask.GetComponentsInChildren<UITweener>()) {
			if (tween.tweenGroup != closeTweenGroup) continue;
			tween.Play(true);
			duration = Mathf.Max(duration, tween.duration);
		}
		UpdateManager.AddDestroy(_popupMask, duration);
		_maskSprite = null;
		while (_popupMask != null) yield return 1;
		if (resource.dynamicLoading) resource.UnloadBundle();
		_closing = false;
	}
}
