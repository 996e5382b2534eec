/*
 * Supplies a byte list as the item source of a resource grid. The indexer clamps any index into
 * range and returns null while the list is empty. IndexOf and selection work through that same
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("UI/Resource Grid/Byte Contents")]
public class GridByteContents : ResourceGridRead
{
    public List<byte> byteContents = new List<byte>();

    /// <summary>
    /// Replaces the list contents with a copy of the given array; assigning null throws from the
    /// foreach.
    /// </summary>
    public byte[] byteContentArray { set { byteContents.Clear(); foreach (byte content in value) byteContents.Add(content); } }

    /// <summary>
    /// Clamping maps out-of-range indices to the nearest end: with 3 entries, index 7 returns
    /// element 2 and index -1 returns element 0.
    /// </summary>
    public override object this[int index] { get { if (byteContents == null || byteContents.Count == 0) return null; index = Mathf.Clamp(index, 0, byteContents.Count - 1); return byteContents[index]; } }
    /// <summary>
    /// The argument is unboxed as byte, so a boxed value of any other type throws
    /// InvalidCastException.
    /// </summary>
    protected override int IndexOf(object value) { return byteContents.IndexOf((byte)value); }
    public object selection { get { return this[resourceGrid.selectionIndex]; } }
}
