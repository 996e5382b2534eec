/*
 * Exposes an editable string list as a resource grid source. The indexer clamps out-of-range
 * indices to the nearest end and returns null while the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;


[AddComponentMenu("UI/Resource Grid/String Contents")]
public class GridStringContents : ResourceGridRead{
	public List<string> stringContents = new List<string>();
	
	public override object this[int index]
	{
		get
		{
           if (stringContents == null || stringContents.Count == 0) return null;
            index = Mathf.Clamp(index, 0, stringContents.Count - 1);
            return stringContents[index];
		}
	}
	/// <summary>
	/// Uses string equality and returns the first matching position, or -1 when absent.
	/// </summary>
	protected override int IndexOf(object value) { return stringContents.IndexOf((string)value); }
}
