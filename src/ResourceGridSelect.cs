/*
 * Makes a grid cell the grid's selection when it gains focus, and reports whether it is the
 * selected cell; the grid and index lookups are cached.
 */
using UnityEngine;

[AddComponentMenu("UI/Resource Grid/Select Item")]

public class ResourceGridSelect : MonoBehaviour
{
	private UIResourceGrid _resourceGrid;
	private UIResourceGrid resourceGrid
	{
		get
		{
			if (_resourceGrid == null)	_resourceGrid = NGUITools.FindInParents<UIResourceGrid>(gameObject);
			return _resourceGrid;
		}
	}

	private int _gridIndex = -1;
	private int gridIndex
	{
		get
		{
			if (_gridIndex == -1)	_gridIndex = resourceGrid.IndexOf(transform);
			return _gridIndex;
		}
	}

	public bool selected
	{
		// With no selection (-1), Max turns it into 0, so the first cell counts as selected;
		// selectDirected needs an exact match.
		get { return Mathf.Max(resourceGrid.selectionIndex, 0) == gridIndex; }
	}

	public bool selectDirected
	{
		get { return resourceGrid.selectionIndex == gridIndex; }
	}

	public bool notSelectDirected
	{
		get { return !selectDirected; }
	}

	void OnSelect(bool selected)
	{
		if (!selected || !enabled)	return;
		resourceGrid.selection = transform;
	}
}
