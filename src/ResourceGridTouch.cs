/*
 * Tracks whether this part of a grid cell is pressed and, on press, registers it as the grid's
 * current touch, so the grid keeps that cell while it is held.
 */
using UnityEngine;

[AddComponentMenu("UI/Resource Grid/Item Touch")]
[RequireComponent(typeof(UIDragPanelContents))]

public class ResourceGridTouch : MonoBehaviour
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

	[HideInInspector]
	public bool touch = false;
	void OnPress(bool pressed)
	{
		touch = pressed;
		if (!pressed)	return;
		resourceGrid.currentTouch = this;
	}

}
