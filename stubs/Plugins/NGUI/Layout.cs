// NGUI replacement (NGUI 2.x): layout and scrolling (UIGrid, UITable, UIDraggablePanel, UIDragPanelContents, UIDragObject,
// UICenterOnChild) and screen fitting (UIRoot, UIAnchor, UIStretch).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Puts its children in cells of cellWidth x cellHeight, maxPerLine to a row (Horizontal) or column (Vertical).</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;
	public bool sorted;
	public bool hideInactive = true;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>Lays out the children (by name when sorted; inactive ones skipped when hideInactive).</summary>
	public void Reposition()
	{
		List<Transform> list = UITable.Children(transform, sorted, hideInactive);
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.UpdateScrollbars(true);
	}
}

/// <summary>Stacks its children by their widget sizes into columns (0: one row), going down or up, with padding.</summary>
public class UITable : MonoBehaviour
{
	public enum Direction { Down, Up }

	public int columns;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	internal static List<Transform> Children(Transform parent, bool sorted, bool hideInactive)
	{
		var list = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform t = parent.GetChild(i);
			if (t != null && (!hideInactive || NGUITools.GetActive(t.gameObject))) list.Add(t);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}

	public void Reposition()
	{
		List<Transform> list = Children(transform, sorted, hideInactive);
		int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
		var bounds = new Bounds[list.Count];
		var colWidth = new float[cols];
		var rowHeight = new float[(list.Count + cols - 1) / cols];
		for (int i = 0; i < list.Count; i++)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i], list[i], !hideInactive);
			Vector3 scale = list[i].localScale;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x * scale.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y * scale.y);
		}
		float y = 0f;
		for (int row = 0; row < rowHeight.Length; row++)
		{
			float x = 0f;
			for (int col = 0; col < cols && row * cols + col < list.Count; col++)
			{
				int i = row * cols + col;
				Vector3 s = list[i].localScale;
				float px = x + padding.x - bounds[i].min.x * s.x;
				float py = direction == Direction.Down ? -y - padding.y - bounds[i].max.y * s.y : y + padding.y - bounds[i].min.y * s.y;
				list[i].localPosition = new Vector3(px, py, list[i].localPosition.z);
				x += colWidth[col] + padding.x * 2f;
			}
			y += rowHeight[row] + padding.y * 2f;
		}
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.UpdateScrollbars(true);
	}
}

/// <summary>Content of a clipped panel that scrolls: the panel object moves and its clip area moves back the same amount.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	public delegate void OnDragFinished();
	/// <summary>Called when a drag of the content ends (UICenterOnChild recentres then).</summary>
	public OnDragFinished onDragFinished;

	/// <summary>A press on the content (from UIDragPanelContents); its release ends the drag.</summary>
	public void Press(bool pressed) { if (!pressed && onDragFinished != null) onDragFinished(); }

	/// <summary>A drag on the content moves it by the drag's delta.</summary>
	public void Drag(Vector2 delta) { MoveRelative(new Vector3(delta.x, delta.y, 0f)); }

	/// <summary>The content's box in the panel's space.</summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	/// <summary>Scrolls by a move of the content.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector4 cr = panel.clipRange;
		panel.clipRange = new Vector4(cr.x - relative.x, cr.y - relative.y, cr.z, cr.w);
		UpdateScrollbars(false);
	}

	/// <summary>Scrolls back so that the content's top-left corner meets the clip area's top-left corner.</summary>
	public void ResetPosition()
	{
		Bounds b = bounds;
		Vector4 cr = panel.clipRange;
		MoveRelative(new Vector3(cr.x - cr.z * 0.5f - b.min.x, cr.y + cr.w * 0.5f - b.max.y, 0f));
	}

	/// <summary>Sets the scroll bars (where present) from where the clip area lies over the content.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		Bounds b = bounds;
		Vector4 cr = panel.clipRange;
		if (horizontalScrollBar != null && b.size.x > cr.z)
			horizontalScrollBar.scrollValue = (cr.x - cr.z * 0.5f - b.min.x) / (b.size.x - cr.z);
		if (verticalScrollBar != null && b.size.y > cr.w)
			verticalScrollBar.scrollValue = (b.max.y - (cr.y + cr.w * 0.5f)) / (b.size.y - cr.w);
	}
}

/// <summary>Marks an object whose drags scroll a UIDraggablePanel.</summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void OnPress(bool pressed) { if (enabled && draggablePanel != null) draggablePanel.Press(pressed); }
	void OnDrag(Vector2 delta) { if (enabled && draggablePanel != null) draggablePanel.Drag(delta); }
}

/// <summary>Moves target by the drags it receives.</summary>
public class UIDragObject : MonoBehaviour
{
	public Transform target;
	public Vector3 scale = Vector3.one;

	void OnDrag(Vector2 delta)
	{
		if (enabled && target != null) target.localPosition += Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale);
	}
}

/// <summary>Scrolls the draggable panel above so that the child nearest the clip centre sits at the centre.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable()
	{
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.onDragFinished = Recenter;
	}

	void Start() { Recenter(); }

	public void Recenter()
	{
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag == null) return;
		UIPanel panel = drag.panel;
		Vector3 centre = new Vector3(panel.clipRange.x, panel.clipRange.y, 0f);
		float best = float.MaxValue;
		Transform closest = null;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			Vector3 p = panel.transform.InverseTransformPoint(t.position);
			float d = (new Vector3(p.x, p.y, 0f) - centre).sqrMagnitude;
			if (d < best) { best = d; closest = t; }
		}
		mCenteredObject = closest != null ? closest.gameObject : null;
		if (closest == null) return;
		Vector3 local = panel.transform.InverseTransformPoint(closest.position);
		Vector3 offset = new Vector3(local.x - centre.x, local.y - centre.y, 0f);
		SpringPanel.Begin(panel.gameObject, panel.transform.localPosition - offset, springStrength);
	}
}

/// <summary>Scales the UI so that activeHeight pixels span the 2 units of an orthographic camera of size 1.</summary>
public class UIRoot : MonoBehaviour
{
	public bool automatic = true;
	public int manualHeight = 720;

	public int activeHeight { get { return automatic ? Screen.height : manualHeight; } }
	/// <summary>UI pixels per screen pixel.</summary>
	public float pixelSizeAdjustment { get { return (float)activeHeight / Screen.height; } }

	void Awake() { Rescale(); }
	void Update() { Rescale(); }

	void Rescale()
	{
		float s = 2f / Mathf.Max(1, activeHeight);
		transform.localScale = new Vector3(s, s, s);
	}
}

/// <summary>Keeps its object at a side or corner of the view of the camera drawing its layer.</summary>
public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Side side = Side.Center;
	public Vector2 relativeOffset = Vector2.zero;
	public float depthOffset;

	void Update()
	{
		Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
		if (cam == null) return;
		float x = side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft ? 0f
			: side == Side.TopRight || side == Side.Right || side == Side.BottomRight ? 1f : 0.5f;
		float y = side == Side.TopLeft || side == Side.Top || side == Side.TopRight ? 1f
			: side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight ? 0f : 0.5f;
		float z = cam.WorldToViewportPoint(transform.position).z + depthOffset;
		Vector3 v = cam.ViewportToWorldPoint(new Vector3(x + relativeOffset.x, y + relativeOffset.y, z));
		if (transform.position != v) transform.position = v;
	}
}

/// <summary>Scales its object to the size of the view (or of panelContainer's clip area) times relativeSize.</summary>
public class UIStretch : MonoBehaviour
{
	public enum Style { None, Horizontal, Vertical, Both, BasedOnHeight }

	public Style style = Style.None;
	public Vector2 relativeSize = Vector2.one;
	public UIPanel panelContainer;

	void Update()
	{
		if (style == Style.None) return;
		Vector2 size;
		if (panelContainer != null && panelContainer.clipping != UIDrawCall.Clipping.None)
			size = new Vector2(panelContainer.clipRange.z, panelContainer.clipRange.w);
		else
		{
			UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
			float adjust = root != null ? root.pixelSizeAdjustment : 1f;
			size = new Vector2(Screen.width * adjust, Screen.height * adjust);
		}
		Vector3 s = transform.localScale;
		if (style == Style.BasedOnHeight) { s.x = relativeSize.x * size.y; s.y = relativeSize.y * size.y; }
		else
		{
			if (style == Style.Horizontal || style == Style.Both) s.x = relativeSize.x * size.x;
			if (style == Style.Vertical || style == Style.Both) s.y = relativeSize.y * size.y;
		}
		if (transform.localScale != s) transform.localScale = s;
	}
}
