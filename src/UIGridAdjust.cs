/*
 * After a drag is released, springs the grid so that the child nearest to fitting inside the
 * panel's clip area ends up inside it. LateUpdate does nothing while the grid is pressed or a
 * SpringPosition is still running. Otherwise it sorts the children by how far each lies outside
 * the clip range and springs by the smallest offset.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof (UIGrid))]
public class UIGridAdjust : MonoBehaviour
{
	UIPanel _panel;
	
	UIPanel panel
	{ 
		get
		{
			if (_panel == null) 
				_panel = UIPanel.Find(transform);
			return _panel;
		} 
	}
	
	List<Transform> _children = new List<Transform>();
	
	/// <summary>
	/// The cache is rebuilt only when the child count differs, and LateUpdate's Sort reorders this
	/// same list.
	/// </summary>
	List<Transform> children
	{
		get
		{
			if (_children.Count != transform.childCount)
			{
				_children.Clear();
				for (int i=0; i!=transform.childCount; ++i)
					_children.Add(transform.GetChild(i));
			}
			return _children;
		}
	}
	
	/// <summary>
	/// Starts true, so nothing moves until OnPress(false) reports the first release.
	/// </summary>
	bool _pressed = true;
	
	// LateUpdate is called every frame, if the Behaviour is enabled
	void LateUpdate ()
	{
		if (_pressed)
			return;
		SpringPosition spr = GetComponent<SpringPosition>();
		if (spr != null && spr.enabled)
			return;
		if (children.Count == 0)
			return;
		
		children.Sort((Transform x, Transform y)=>System.Math.Sign(CalculateConstrainOffset(x).magnitude-CalculateConstrainOffset(y).magnitude));

		// A child already fully inside gives a zero offset and no movement.
		Vector3 distance = CalculateConstrainOffset(children[0]);
		if (distance.magnitude > 0)
		{
			SpringPosition spring = SpringPosition.Begin(gameObject,
			                             transform.localPosition + distance,
			                             13f);
			spring.ignoreTimeScale = true;	
			spring.worldSpace = false;    
		}
	}
	
	void OnPress (bool pressed)
	{
		_pressed = pressed;
	}         
	
	Vector3 CalculateConstrainOffset(Transform child)
	{
		Bounds childBound = NGUIMath.CalculateRelativeWidgetBounds(panel.transform, child, true);
		return CalculateConstrainOffset(childBound);
	}
	
	/// <summary>
	/// clipRange holds centre x, y and full width, height. Example: (0, 0, 400, 300) spans x -200
	/// to 200 and y -150 to 150.
	/// </summary>
	Vector3 CalculateConstrainOffset (Bounds bounds)
	{
		Vector4 scope = panel.clipRange;
		float hw = scope.z*0.5f;
		float hh = scope.w*0.5f;
		
		Vector2 minimum = new Vector2(bounds.min.x, bounds.min.y);
		Vector2 maximum = new Vector2(bounds.max.x, bounds.max.y);
		
		Vector2 min = new Vector2(scope.x - hw, scope.y - hh);
		Vector2 max = new Vector2(scope.x + hw, scope.y + hh);
		
		return NGUIMath.ConstrainRect(minimum, maximum, min, max);
	}
}
