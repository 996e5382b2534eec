/*
 * Lays out a virtual grid of cells instantiated from one loaded asset, creating only the cells
 * inside the panel's clip area and destroying those that scroll out. Setting resourceCount goes
 * through refreshCount, which sizes a background widget to the whole grid and flags a rebuild;
 * Update then computes the visible rectangle of cells and assigns it to range, which creates,
 * positions and removes entries in _cells. Cells are keyed by x + y * maxPerLine. A pressed cell
 * is kept until it is released. With a GridStaticFlag, existing children serve as the cells
 * instead.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("UI/Resource Grid/Resource Grid")]

public class UIResourceGrid : ResourceHandler
{
	public enum Arrangement
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public UIWidget background;
	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine = 0;

	public bool autoSize = true;

	private Vector3 _initialPosition = Vector3.zero;

	/// <summary>
	/// Applied in Awake through refreshCount.
	/// </summary>
	[SerializeField]
	private int _resourceCount = 0;

	public GameObject eventReceiver;
	public string onSelectionChange;
	public bool unloadWhenDrag = false;

	private bool _start = true;

	private Object asset;

	/// <summary>
	/// Holds only the cells that currently exist; a missing key means the cell has not been created
	/// or has scrolled out.
	/// </summary>
	private Dictionary<int, GameObject> _cells = new Dictionary<int, GameObject>();
	public GameObject this[int index]
	{
		get { return _cells.ContainsKey(index) ? _cells[index] : null; }
	}

	public int resourceCount
	{
		get { return _resourceCount; }
		set
		{
			// An equal value is ignored; refreshCount in turn ignores negatives without changing
			// the count.
			if (_resourceCount == value)	return;
			refreshCount = value;
		}
	}

	private UIPanel _panel;
	public UIPanel panel
	{
		get
		{
			if (_panel == null)	_panel = GetComponent<UIPanel>();
			return _panel;
		}
	}

	private Bounds _bounds;
	public int refreshCount
	{
		set
		{
			// A count of 0 destroys every cell at once; any other count keeps existing cells and
			// leaves it to range to add, move or remove them.
			if (value < 0)	return;
			if (value == 0 && _cells.Count > 0)
			{
				int[] keys = new int[_cells.Count];
				_cells.Keys.CopyTo(keys, 0);
				foreach (int key in keys)
				{
					DestroyImmediate(_cells[key]);
					_cells[key] = null;
				}
				_cells.Clear();
			}

			_selectionIndex = -1;
			_touchIndex = -1;

			// maxPerLine 0 is rewritten as one per line in the other arrangement, which places all
			// cells along a single line in the original direction.
			if (maxPerLine == 0)	{ arrangement = (arrangement == Arrangement.Horizontal) ? Arrangement.Vertical : Arrangement.Horizontal; maxPerLine = 1; }

			// _line is the number of lines, rounded up: 7 cells at 3 per line give (6 / 3) + 1 =
			// 3.
			_line = value == 0 ? 0 : (maxPerLine == 0 ? 1 : (value - 1) / maxPerLine + 1);
			if (background != null)
			{
				// With one line the background spans the cell count, otherwise maxPerLine; 7
				// cells, 3 per line, 200 by 200, Horizontal gives a 600 by 600 scale.
				int numberPerLine = _line == 1 ? value : maxPerLine;
				Vector3 backScale = Vector3.one;
				backScale.x = cellWidth * (arrangement == Arrangement.Horizontal ? numberPerLine : _line);
				backScale.y = cellHeight * (arrangement == Arrangement.Horizontal ? _line : numberPerLine);
				background.transform.localScale = backScale;
				ConstrainTargetToBounds();
				// Makes range measure the next cell it places to derive the origin for all cell
				// positions.
				_initialDragData = true;
			}

			_change = true;
			_resourceCount = value;
		}
	}

	private Vector4 _panelClipRange;
	private Rect _range;
	private Rect range
	{
		set
		{
			// Nothing changes when the rectangle is the same and no refresh is pending, or while
			// no asset is loaded.
			if ((_range == value && !_change) || asset == null)	return;

			// Removes cells of the old rectangle that are outside the new one or past the count,
			// except the touched cell, which Update removes once released.
			for (int x = (int)_range.xMin; x < _range.xMax; ++x)
			{
				for (int y = (int)_range.yMin; y < _range.yMax; ++y)
				{
					// Position in line plus line times maxPerLine: with 3 per line, (1, 2) is
					// index 7.
					int index = x + y * maxPerLine;
					if (value.Contains(new Vector2(x, y)) && index < resourceCount)	continue;
					if (!_cells.ContainsKey(index))	continue;
					if (index == _touchIndex)	continue;
					DestroyImmediate(_cells[index]);
					_cells[index] = null;
					_cells.Remove(index);
				}
			}

			// Creates missing cells in the new rectangle, skipping indexes past the count, and
			// repositions every cell in it.
			for (int x = (int)value.xMin; x < value.xMax; ++x)
			{
				for (int y = (int)value.yMin; y < value.yMax; ++y)
				{
					int index = x + y * maxPerLine;
					if (index >= _resourceCount)	continue;
					bool isExist = _cells.ContainsKey(index);
					if (!isExist)	_cells.Add(index, Resource.LoadGameObject(asset, gameObject, false));
					// After a refresh, the first placed cell's bounds set _initialPosition so that
					// cell's left and top edges line up with the background bounds.
					if (_initialDragData)
					{
						Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform, _cells[index].transform, true, false);
						// Cell size grows to fit the cell; if the cell is smaller, the background
						// shrinks by the gap once: a 150-wide cell in 200-wide slots takes 50 off
						// its width.
						if (autoSize)
						{
							cellWidth = Mathf.Max(cellWidth, bounds.size.x);
							cellHeight = Mathf.Max(cellHeight, bounds.size.y);
							if (bounds.size.x < cellWidth || bounds.size.y < cellHeight)
							{
								Vector3 backScale = background.transform.localScale;
								backScale.x -= bounds.size.x < cellWidth ? cellWidth - bounds.size.x : 0f;
								backScale.y -= bounds.size.y < cellHeight ? cellHeight - bounds.size.y : 0f;
								background.transform.localScale = backScale;
								ConstrainTargetToBounds();
							}
						}
						_initialPosition = _cells[index].transform.localPosition;
						_initialPosition.x -= bounds.min.x - _bounds.min.x;
						_initialPosition.y -= bounds.max.y - _bounds.max.y;
						_initialDragData = false;
					}
					Vector3 childPosition = _initialPosition;
					// Horizontal steps x rightward and y downward; Vertical swaps them.
					childPosition.x += cellWidth * (arrangement == Arrangement.Horizontal ? x : y);
					childPosition.y -= cellHeight * (arrangement == Arrangement.Horizontal ? y : x);
					_cells[index].transform.localPosition = childPosition;
					if (!isExist)
					{
						// New cells get their index in their name and a ResourceGridTouch on each
						// draggable part, so presses reach currentTouch.
						_cells[index].name += " : " + index;
						foreach (UIDragPanelContents contents in _cells[index].GetComponentsInChildren<UIDragPanelContents>())
						{
							if (contents.GetComponent<ResourceGridTouch>() != null)	continue;
							contents.gameObject.AddComponent<ResourceGridTouch>();
						}
					}
				}
			}

			_range = value;
		}
	}

	private int _selectionIndex = -1;
	public Transform selection
	{
		set
		{
			// The index comes from any transform inside a cell; the receiver is messaged only when
			// the index changes, including a change to -1.
			int index = IndexOf(value);
			if (_selectionIndex == index)	return;
			_selectionIndex = index;
			if (eventReceiver == null || string.IsNullOrEmpty(onSelectionChange))	return;
			eventReceiver.SendMessage(onSelectionChange, gameObject);
		}
	}

	public int selectionIndex
	{
		get { return _selectionIndex; }
		set { _selectionIndex = value; }
	}

	private int _touchIndex = -1;
	public int touchIndex
	{
		// No touch (-1) reads as 0.
		get { return Mathf.Max(_touchIndex, 0); }
		set
		{
			if (_touchIndex == value || _cells.Count == 0)	return;
			// Clamps to the valid index range, so 12 with 10 cells becomes 9; a cell not currently
			// created is ignored, and a hit also sets the selection without messaging.
			value = Mathf.Clamp(value, 0, Mathf.Max(_resourceCount, _cells.Count) - 1);
			if (!_cells.ContainsKey(value))	return;
			_currentTouch = _cells[value].GetComponentInChildren<ResourceGridTouch>();
			_selectionIndex = value;
			_touchIndex = value;
		}
	}

	private ResourceGridTouch _currentTouch;
	public ResourceGridTouch currentTouch
	{
		set
		{
			if (_currentTouch == value)	return;
			// Stores the index of the pressed cell for Update and range.
			_touchIndex = IndexOf(value.transform);
			_currentTouch = value;
		}
	}

	void Awake()
	{
		// Without GridStaticFlag the serialized count is applied so Update builds the cells; with
		// it, Start runs now to collect the children.
		if (GetComponent<GridStaticFlag>() == null)
		{
			_start = true;
			refreshCount = _resourceCount;
		}
		else
		{
			Start();
		}
	}

	void Start()
	{
		if (GetComponent<GridStaticFlag>() != null)
		{
			_cells.Clear();
			SortedDictionary<string, GameObject> cells = new SortedDictionary<string, GameObject>();
			// Children are numbered from 0 in sorted name order, so names decide indexes ("Cell
			// 10" sorts before "Cell 2"), and children sharing a name keep only the last.
			foreach (Transform cell in transform)	cells[cell.name] = cell.gameObject;

			int count = 0;
			foreach (GameObject cell in cells.Values)	_cells[count++] = cell;
		}
	}

	void Update()
	{
		if (GetComponent<GridStaticFlag>() != null)	return;
		// asset stays null while a dynamic bundle loads, and nothing below runs until it is
		// available.
		asset = resource.dynamicLoading ? (resource.bundle.isDone ? resource.bundle.resource : null) : resource.resource;
		if (asset == null)	return;

		// A touched cell that has left the visible rectangle is kept while pressed and destroyed
		// once released; index 7 at 3 per line is (1, 2).
		if (_touchIndex != -1 && _currentTouch != null && !_currentTouch.touch && _cells.ContainsKey(_touchIndex))
		{
			int x = _touchIndex % maxPerLine;
			int y = _touchIndex / maxPerLine;
			if (!_range.Contains(new Vector2(x, y)))
			{
				DestroyImmediate(_cells[_touchIndex]);
				_cells[_touchIndex] = null;
				_cells.Remove(_touchIndex);
				_touchIndex = -1;
				_currentTouch = null;
			}
		}

		// Recomputes only when the clip range moved, on the first pass, or after a refresh.
		if (panel != null && panel.clipRange == _panelClipRange && !_start && !_change)	return;

		// Without clipping, a panel or a background, every cell is in range: maxPerLine by _line.
		if (panel == null || background == null || panel.clipping == UIDrawCall.Clipping.None)	range = Rect.MinMaxRect(0, 0, maxPerLine, _line);
		else
		{
			// clipRange holds center x, y and size z, w, so half sizes give the visible edges.
			float width = panel.clipRange.z * 0.5f;
			float height = panel.clipRange.w * 0.5f;
			Vector2 min = new Vector2(panel.clipRange.x - width, panel.clipRange.y - height);
			Vector2 max = new Vector2(panel.clipRange.x + width, panel.clipRange.y + height);

			// Visible slots come from the distance between each clip edge and the background's
			// top-left corner, divided by cell size; 450 units from the left with 200-wide cells
			// gives xMin 2. Max values add 1 so a partly visible cell is included, and a zero clip
			// size on an axis takes the whole grid on it.
			int xMin = panel.clipRange.z == 0 ? 0 : (_bounds.min.x > min.x ? 0 : (int)((min.x - _bounds.min.x)/ cellWidth));
			int yMin = panel.clipRange.w == 0 ? 0 : (_bounds.max.y < max.y ? 0 : (int)((_bounds.max.y - max.y)/ cellHeight));
			int xMax = panel.clipRange.z == 0 ? (arrangement == Arrangement.Horizontal ? maxPerLine : _line) : (_bounds.min.x > max.x ? 0 : (int)((max.x - _bounds.min.x)/ cellWidth) + 1);
			int yMax = panel.clipRange.w == 0 ? (arrangement == Arrangement.Horizontal ? _line : maxPerLine) : (_bounds.max.y < min.y ? 0 : (int)((_bounds.max.y - min.y)/ cellHeight) + 1);

			// In Vertical, screen columns are lines, so the axes swap to give position in line as
			// x and line as y.
			Rect rect = arrangement == Arrangement.Horizontal ? Rect.MinMaxRect(xMin, yMin, xMax, yMax) : Rect.MinMaxRect(yMin, xMin, yMax, xMax);

			// Keeps the rectangle within 0 to maxPerLine and 0 to _line.
			rect.xMin = (rect.xMin < 0 ? 0 : rect.xMin);
			rect.yMin = (rect.yMin < 0 ? 0 : rect.yMin);
			rect.xMax = (rect.xMax > maxPerLine ? maxPerLine : rect.xMax);
			rect.yMax = (rect.yMax > _line ? _line : rect.yMax);

			range = rect;
		}

		if (panel != null)	_panelClipRange = panel.clipRange;
		_start = false;
		_change = false;
	}

	void OnDestroy()
	{
		// With dynamic loading, destroys the cells still present before unloading the bundle.
		if (resource.dynamicLoading)
		{
			foreach (int key in _cells.Keys)	DestroyImmediate(_cells[key]);
			resource.UnloadBundle();
		}
	}

	private bool _change = false;
	private int _line = 0;
	private bool _initialDragData = false;

	private void ConstrainTargetToBounds()
	{
		// Gives the background a collider, then places it.
		if (panel == null || background == null)	return;
		NGUITools.AddWidgetCollider(background.gameObject);

		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform, background.transform, true, false);

		Vector3 pos = background.transform.localPosition;
		// On the first pass the background's top-left moves to the clip area's top-left; later its
		// top-left stays where the previous bounds had it and the panel pulls it into view.
		// _bounds, recorded last, is the origin used by range and Update.
		if (_start)
		{
			pos.x -= panel.clipRange.z == 0 ? 0f : bounds.min.x - panel.clipRange.x + panel.clipRange.z * 0.5f;
			pos.y -= panel.clipRange.w == 0 ? 0f : bounds.max.y - panel.clipRange.y - panel.clipRange.w * 0.5f;

			background.transform.localPosition = pos;
		}
		else
		{
			pos.x -= bounds.min.x - _bounds.min.x;
			pos.y -= bounds.max.y - _bounds.max.y;

			background.transform.localPosition = pos;

			panel.ConstrainTargetToBounds(background.transform, true);

		}
		_bounds = NGUIMath.CalculateRelativeWidgetBounds(transform, background.transform, true, false);
	}

	/// <summary>
	/// Climbs to the grid's direct child, then returns that cell's key, or -1 if it is not a
	/// current cell.
	/// </summary>
	public int IndexOf(Transform cell)
	{
		while (cell != null && cell.parent != transform)	cell = cell.parent;
		foreach (KeyValuePair<int, GameObject> obj in _cells)
		{
			if (cell.gameObject != obj.Value)	continue;
			return obj.Key;
		}

		return -1;
	}

	public void OnStartItem(int index)
	{
		selectionIndex = index;
		// Shifts the content left by cellWidth * index and the clip center right by the same
		// amount, so index 3 with 200-wide cells gives position -600 and clip x 600.
		transform.localPosition = new Vector3(-cellWidth*index, transform.localPosition.y ,transform.localPosition.z);
		GetComponent<UIPanel>().clipRange = new Vector4(cellWidth*index, GetComponent<UIPanel>().clipRange.y, GetComponent<UIPanel>().clipRange.z, GetComponent<UIPanel>().clipRange.w);
	}

	public void OnDragRight()
	{
		// Returns both the content x offset and the clip center x to 0.
		transform.localPosition = new Vector3(0, transform.localPosition.y ,transform.localPosition.z);
		GetComponent<UIPanel>().clipRange = new Vector4(0, GetComponent<UIPanel>().clipRange.y, GetComponent<UIPanel>().clipRange.z, GetComponent<UIPanel>().clipRange.w);
	}

	public void OnDragLeft()
	{
		// Sets the drag's total x delta to half a cell, moves the content half a cell right and
		// the clip center half a cell left, then recenters on the nearest child.
		UICamera.currentTouch.totalDelta = new Vector2(cellWidth/2, UICamera.currentTouch.totalDelta.y);
		transform.localPosition = new Vector3(transform.localPosition.x+cellWidth/2, transform.localPosition.y ,transform.localPosition.z);
		GetComponent<UIPanel>().clipRange = new Vector4(GetComponent<UIPanel>().clipRange.x-cellWidth/2, GetComponent<UIPanel>().clipRange.y, GetComponent<UIPanel>().clipRange.z, GetComponent<UIPanel>().clipRange.w);
		GetComponent<UICenterOnChild>().Recenter();
	}
}
