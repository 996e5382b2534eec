/*
 * Base for data components placed beside a UIResourceGrid; id lets several such components share
 * one grid and be told apart.
 */
using UnityEngine;

[RequireComponent(typeof(UIResourceGrid))]

public abstract class ResourceGridContents : MonoBehaviour
{
	public int id = 0;

	private UIResourceGrid _resourceGrid;
	public UIResourceGrid resourceGrid
	{
		get
		{
			if (_resourceGrid == null)	_resourceGrid = GetComponent<UIResourceGrid>();
			return _resourceGrid;
		}
	}

	/// <summary>
	/// Checks transform, then each ancestor in turn, and returns the first T with a matching id, or
	/// null if none has one.
	/// </summary>
	public static T FindResourceGridContents<T>(Transform transform, int id = 0) where T : ResourceGridContents
	{
		while (transform != null)
		{
			foreach (T contents in transform.GetComponents<T>())
			{
				if (contents.id != id)	continue;
				return contents;
			}

			transform = transform.parent;
		}

		return null;
	}
}
