/*
 * Base for components inside a grid cell; it finds the cell's index in the nearest UIResourceGrid
 * and the contents component with the same id, caching both on first use.
 */
using UnityEngine;

public abstract class ResourceGridReceiver<T> : MonoBehaviour where T : ResourceGridContents
{
	public int id = 0;

	private T _resourceGridContents;

	private int _gridIndex = -1;
	public int gridIndex
	{
		get
		{
			// -1 means not yet resolved; if no grid is found or the cell is not in it, the lookup
			// repeats on every read.
			if (_gridIndex == -1)
			{
				UIResourceGrid resourceGrid = NGUITools.FindInParents<UIResourceGrid>(gameObject);
				if (resourceGrid != null)	_gridIndex = resourceGrid.IndexOf(transform);
			}

			return _gridIndex;
		}
	}

	public byte gridIndexByte
	{
		get { return (byte)gridIndex; }
	}

	public int indexFromOne
	{
		get { return gridIndex + 1; }
	}

	protected T resourceGridContents
	{
		get
		{
			if (_resourceGridContents == null)	_resourceGridContents = ResourceGridContents.FindResourceGridContents<T>(transform, id);
			return _resourceGridContents;
		}
	}
}
