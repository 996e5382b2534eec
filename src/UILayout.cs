/*
 * Scales and anchors a widget hierarchy to the screen of the camera that draws its layer, using an
 * 800x480 reference area minus padding. Awake runs a layout once (directly unless animate), and
 * LateUpdate repeats it whenever the camera's pixel rect differs from the last one recorded. A
 * layout pass can pick the style from the aspect ratio. OnUpdateSize then scales the object so its
 * bounds fill the padded area, and OnUpdatePosition moves it so its bounds meet the padded screen
 * edges chosen by side.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UILayout : MonoBehaviour {
	public int paddingLeft;
	public int paddingRight;
	public int paddingTop;
	public int paddingBottom;
	/// <summary>
	/// Side( default TopLeft )
	/// </summary>
	public Side side;
	/// <summary>
	/// Style( default Horizontal )
	/// </summary>
	public Style style;
	/// <summary>
	/// need runtime?
	/// </summary>
	public bool automatic;
	/// <summary>
	/// Animate for the first time
	/// </summary>
	public bool animate;
	
	/// <summary>
	/// extraFields[i] is extraItems[i]'s name
	/// </summary>
	public string[] extraFields;
	/// <summary>
	/// extraItems[i] is extraFields[i]'s target
	/// </summary>
	public GameObject[] extraItems;
	
	private LayoutData _layoutData = new LayoutData();
	
	/// <summary>
	/// The camera is looked up again whenever the object's layer changes.
	/// </summary>
	public Camera currentCamera {
		get {
			if (_layoutData.currentCamera == null || _layoutData.layer != gameObject.layer) {
				_layoutData.currentCamera = NGUITools.FindCameraForLayer(gameObject.layer);
				_layoutData.layer = gameObject.layer;
			}
			return _layoutData.currentCamera;
		}
	}
	
	/// <summary>
	/// E.g. paddingLeft 20 and paddingRight 20 give 760.
	/// </summary>
	public int paddingWidth {
		get {
			return LayoutData.relativeWidth - paddingLeft - paddingRight;
		}
	}
	
	public int paddingHeight {
		get {
			return LayoutData.relativeHeight - paddingTop - paddingBottom;
		}
	}
	
	public UIPanel _clipPanel {
		get { return _layoutData.clipPanel; }
		set { _layoutData.clipPanel = value; }
	}
	
	public float realTime {
		get {
			return (float)(System.DateTime.UtcNow.Ticks / 1e7 % 100000d);
		}
	}
	
	#region unity
	void Awake() {
		if (enabled) {
			//give the clip panel
			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null && panel.clipping != UIDrawCall.Clipping.None) _clipPanel = panel;
			// Update the initial state
			OnUpdate(!animate);
		}
	}

	void LateUpdate(){
		OnUpdate();
	}
	
	void OnGUI(){
	}
	
	#endregion
	
	public void OnUpdate(bool directly = false) {
		// Zero pixel height is skipped because later steps divide by it.
		if (currentCamera != null && currentCamera.pixelHeight != 0) {
			UILabel label = GetComponent<UILabel>();
			//skip labels that have no font
			if (label != null && label.font == null) return;
			//if widget has been hidden return
			Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(currentCamera.transform, transform);
			if (bound.size == Vector3.zero) return;
			if (directly || _layoutData.pixelRect != currentCamera.pixelRect) {
				//auto adjust the scale
				if (automatic && style != Style.Both) {
					// Wider than 10:6 picks Vertical, e.g. 1920x1080 (1.78); 1024x768 (1.33) picks
					// Horizontal.
					float currentRatio = (currentCamera.pixelWidth * 1.0f / currentCamera.pixelHeight);
					float textureRatio = 10f / 6f;
					style = currentRatio > textureRatio ? Style.Vertical : Style.Horizontal;
				}
				
				OnUpdateSize();
				OnUpdatePosition();
				
				// A direct pass does not record the rect, so the next LateUpdate lays out again.
				if (!directly) _layoutData.pixelRect = currentCamera.pixelRect;
			}
		}
	}
	
	public void OnUpdateSize() {
		if (style != Style.None) {
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(currentCamera.transform, transform);
			
			Vector2 ratio;
			// Target size is the padded area in camera pixels, e.g. 760 of 800 on a 1600-pixel
			// camera gives 1520. Horizontal keeps that width and derives the height from the
			// padded aspect, Vertical does the reverse, and Both stretches each axis.
			ratio.x = paddingWidth * currentCamera.pixelWidth * 1.0f / LayoutData.relativeWidth;
			ratio.y = paddingHeight * currentCamera.pixelHeight * 1.0f / LayoutData.relativeHeight;
			
			float currentWidth = ratio.x;
			float currentHeight = ratio.y;
			
			if (style == UILayout.Style.Horizontal) {
				currentHeight = currentWidth * paddingHeight / paddingWidth;
			} else if (style == Style.Vertical) {
				currentWidth = currentHeight * paddingWidth / paddingHeight;
			}
			
			Vector3 scale = transform.localScale;
			// Scale is multiplied by target over current bounds size, so bounds of 760 against a
			// target of 1520 double it.
			scale.x *= currentWidth / bounds.size.x;
			scale.y *= currentHeight / bounds.size.y;
			transform.localScale = scale;
			// Only the first clipping panel counts: y and z scale are corrected so the lossy scale
			// matches x, and if the panel sits on this object its clip size is set to the target
			// size.
			foreach (UIPanel panel in gameObject.GetComponentsInChildren<UIPanel>()) {
				if (panel.clipping != UIDrawCall.Clipping.None) {
					scale.y *= transform.lossyScale.x / transform.lossyScale.y;
					scale.z *= transform.lossyScale.x / transform.lossyScale.z;	//dangerous code but working
					transform.localScale = scale;	//dangerous code but working
					if (panel.gameObject == gameObject) panel.clipRange = new Vector4(panel.clipRange.x, panel.clipRange.y, ratio.x, ratio.y);
					break;
				}
			}

			// Any RenderShow below gets the same one-time correction.
			foreach (RenderShow r in gameObject.GetComponentsInChildren<RenderShow>()) {
				scale.y *= transform.lossyScale.x / transform.lossyScale.y;
				scale.z *= transform.lossyScale.x / transform.lossyScale.z;
				transform.localScale = scale;
				break;
			}
		}
	}
	
	#region UpdatePosition
	/// <summary>
	/// Screen coordinates are rounded to whole pixels at z 0 before conversion.
	/// </summary>
	private Vector3 ScreenToWorldPoint(float x, float y) {
		Vector3 v = Vector3.zero;
		v.x = Mathf.RoundToInt(x);
		v.y = Mathf.RoundToInt(y);
		return currentCamera.ScreenToWorldPoint(v);
	}
	
	public void OnUpdatePosition() {
		if (side != Side.None) {
			Bounds bound = NGUIMath.CalculateAbsoluteWidgetBounds(transform, true);
			
			Vector2 ratio;
			ratio.x = currentCamera.pixelWidth * 1.0f / LayoutData.relativeWidth;
			ratio.y = currentCamera.pixelHeight * 1.0f / LayoutData.relativeHeight;
			
			Vector3 pos = transform.position;
			
			// Left sides align bound.min.x to the left padding, right sides align bound.max.x, and
			// the rest center between the paddings, e.g. width 1600, ratio 2, padding 10 and 30
			// give (1600 + (10 - 30) * 2) * 0.5 = 780.
			if (side == Side.Left || side == Side.TopLeft || side == Side.BottomLeft) {
				Vector3 vPos = ScreenToWorldPoint(paddingLeft * ratio.x, 0);
				pos.x += vPos.x - bound.min.x;
			} else if (side == Side.Right || side == Side.TopRight || side == Side.BottomRight) {
				Vector3 vPos = ScreenToWorldPoint(currentCamera.pixelWidth - paddingRight * ratio.x, 0);
				pos.x += vPos.x - bound.max.x;
			} else {
				Vector3 vPos = ScreenToWorldPoint((currentCamera.pixelWidth + (paddingLeft - paddingRight) * ratio.x) * 0.5f, 0);
				pos.x += vPos.x - bound.center.x;
			}
			
			if (side == Side.Top || side == Side.TopLeft || side == Side.TopRight) {
				Vector3 vPos = ScreenToWorldPoint(0, currentCamera.pixelHeight - paddingTop * ratio.y);
				pos.y += vPos.y - bound.max.y;
			} else if (side == Side.Bottom || side == Side.BottomLeft || side == Side.BottomRight) {
				Vector3 vPos = ScreenToWorldPoint(0, paddingBottom * ratio.y);
				pos.y += vPos.y - bound.min.y;
			} else {
				Vector3 vPos = ScreenToWorldPoint(0, (currentCamera.pixelHeight + (paddingBottom - paddingTop) * ratio.y) * 0.5f);
				pos.y += vPos.y - bound.center.y;
			}
			// Local z is saved and restored so moving in world space keeps the local z.
			float depth = transform.localPosition.z;
			transform.position = pos;
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y ,depth);
		}
	}
	#endregion
	
	public enum Side {
		None,
		
		BottomLeft,
		Left,
		TopLeft,
		
		Top,
		
		TopRight,
		Right,
		BottomRight,
		
		Bottom,
		
		Center,
	}
	
	public enum Style {
		None,
		Horizontal,
		Vertical,
		Both
	}
	
	/// <summary>
	/// The 800x480 reference size that padding and ratios are measured against.
	/// </summary>
	public class LayoutData {
		public const int relativeWidth = 800;
		public const int relativeHeight = 480;
		public int layer;
		public Camera currentCamera;
		public Rect pixelRect;
		public List<UIWidget> widgets = new List<UIWidget>();
		public UIPanel clipPanel;
		public float startTime;
	}
}
