/*
 * Read-only view of grid data: subclasses map an index to an item and back, and this class
 * resolves transforms, the touched cell and the selection to those indexes.
 */
using UnityEngine;

[RequireComponent(typeof(UIResourceGrid))]

public abstract class ResourceGridRead : ResourceGridContents
{
	public object this[Transform transform]
	{
		get
		{
			int index = resourceGrid.IndexOf(transform);
			return index == -1 ? null : this[index];
		}
	}

	public object touchedItem
	{
		get { return this[resourceGrid.touchIndex]; }
		set { resourceGrid.touchIndex = IndexOf(value); }
	}

	public object selectedItem
	{
		get { return this[resourceGrid.selectionIndex]; }
	}

	public abstract object this[int index]
	{
		get;
	}

	protected abstract int IndexOf(object value);
}
