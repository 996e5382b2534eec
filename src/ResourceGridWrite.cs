/*
 * Stores any object per grid index in a dictionary, addressable by index or by a transform inside
 * a cell; unset indexes read as null.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("UI/Resource Grid/Grid Write")]

public class ResourceGridWrite : ResourceGridContents
{
	private Dictionary<int, object> _contents = new Dictionary<int, object>();

	public object this[int index]
	{
		get
		{
			return _contents.ContainsKey(index) ? _contents[index] : null;
		}

		set
		{
			_contents[index] = value;
		}
	}

	public object this[Transform transform]
	{
		get
		{
			int index = resourceGrid.IndexOf(transform);
			return _contents.ContainsKey(index) ? _contents[index] : null;
		}

		set
		{
			// A transform outside every cell resolves to -1, so its value is stored under key -1.
			int index = resourceGrid.IndexOf(transform);
			_contents[index] = value;
		}
	}
}
