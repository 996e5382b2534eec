/*
 * Integer-list item source for a resource grid. Lookups clamp the index into range and return null
 * when the list has no entries.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("UI/Resource Grid/Int Contents")]
public class GridIntContents : ResourceGridRead
{
    public List<int> intContents = new List<int>();

    /// <summary>
    /// Clears the list and copies every array element into it; a null array throws.
    /// </summary>
    public int[] intContentArray { set { intContents.Clear(); foreach (int content in value) intContents.Add(content); } }

    /// <summary>
    /// With 4 entries, index 10 is clamped to 3 and index -2 to 0.
    /// </summary>
    public override object this[int index] { get { if (intContents == null || intContents.Count == 0) return null; index = Mathf.Clamp(index, 0, intContents.Count - 1); return intContents[index]; } }
    /// <summary>
    /// Returns the first matching position or -1; a non-int boxed argument throws on unboxing.
    /// </summary>
    protected override int IndexOf(object value) { return intContents.IndexOf((int)value); }
    /// <summary>
    /// Reads the grid's selectionIndex through the clamping indexer, so an out-of-range selection
    /// still yields an end element.
    /// </summary>
    public object selection { get { return this[resourceGrid.selectionIndex]; } }
}
