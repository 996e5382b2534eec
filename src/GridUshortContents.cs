/*
 * Item source for a resource grid backed by a ushort list. The array setter copies values into the
 * list. The indexer clamps any index into range and returns null for an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("UI/Resource Grid/ushort Contents")]
public class GridushortContents : ResourceGridRead
{
    public List<ushort> ushortContents = new List<ushort>();

    /// <summary>
    /// Copies the array element by element after clearing, so later changes to the array do not
    /// reach the list.
    /// </summary>
    public ushort[] ushortContentArray { set { ushortContents.Clear(); foreach (ushort content in value) ushortContents.Add(content); } }

    /// <summary>
    /// Clamping keeps every lookup inside the list: with 2 entries, index 5 returns element 1.
    /// </summary>
    public override object this[int index] { get { if (ushortContents == null || ushortContents.Count == 0) return null; index = Mathf.Clamp(index, 0, ushortContents.Count - 1); return ushortContents[index]; } }
    /// <summary>
    /// Unboxes the argument as ushort; passing a boxed int or another type throws
    /// InvalidCastException.
    /// </summary>
    protected override int IndexOf(object value) { return ushortContents.IndexOf((ushort)value); }
    public object selection { get { return this[resourceGrid.selectionIndex]; } }
}
