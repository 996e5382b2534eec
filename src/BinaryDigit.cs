/*
 * Converts between objects and raw bytes with interop marshalling. GetBytes flattens a struct, or
 * every element of a sequence recursively, into its marshalled layout. The GetValue overloads
 * rebuild structs from a byte array at a given offset. The ref overload can also refill a
 * pre-sized list element by element and returns the bytes consumed, so a caller can move its index
 * across consecutive fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

public class BinaryDigit
{
    /// <summary>将结构体或列表转换为字节数组</summary>
    public static byte[] GetBytes(object obj)
    {
        // Any IEnumerable, nested ones included, is flattened in element order; an empty sequence
        // gives an empty array.
        if (obj is System.Collections.IEnumerable)
        {
            var tmp = new List<Byte>();
            foreach (var tmp1 in (System.Collections.IEnumerable)obj)
            {
                tmp.AddRange(GetBytes(tmp1));
            }
            return tmp.ToArray();
        }

        // SizeOf gives the unmanaged size of the object's marshalled layout, which sets how many
        // bytes this returns.
        var len = Marshal.SizeOf(obj);
        var p = Marshal.AllocHGlobal(len);
        try
        {
            var result = new Byte[len];
            Marshal.StructureToPtr(obj, p, false);
            Marshal.Copy(p, result, 0, len);
            Marshal.DestroyStructure(p, obj.GetType());
            return result;
        }
        finally
        {
            // Freed in finally so the unmanaged buffer is released even when marshalling throws.
            Marshal.FreeHGlobal(p);
        }
    }

    /// <summary> 从字节数组中读Struct，(并计算下个字节的位置)，列表只支持定长类型 </summary>
    public static int GetValue<T>(ref T obj, Byte[] bytes, int index = 0)
    {
        // For a list, its count and the runtime types of its existing elements decide what is
        // read, and each element is overwritten in place. For example, three ints starting at
        // index 4 are read from offsets 4, 8 and 12, and 12 is returned.
        if (obj is System.Collections.IList)
        {
            var currentIndex = index;
            for (var i = 0; i != ((System.Collections.IList)obj).Count; i++)
            {
                ((System.Collections.IList)obj)[i] = GetValue(((System.Collections.IList)obj)[i].GetType(), bytes, currentIndex);
                currentIndex += Marshal.SizeOf(((System.Collections.IList)obj)[i]);
            }
            return currentIndex - index;
        }
        else
        {
            // Uses the runtime type of obj, so obj must already hold an instance; the return value
            // is the size consumed.
            obj = (T)GetValue(obj.GetType(), bytes, index);
            return Marshal.SizeOf((object)obj);
        }
    }

    public static object GetValue(Type type, Byte[] bytes, int index = 0)
    {
        var len = Marshal.SizeOf(type);
        var p = Marshal.AllocHGlobal(len);
        try
        {
            // Copies at most the bytes left after index: an 8-byte struct at index 4 of a 10-byte
            // array copies only 6.
            Marshal.Copy(bytes, index, p, Math.Min(len, bytes.Length - index));
            return Marshal.PtrToStructure(p, type);
        }
        catch (Exception e)
        {
            // Failures are logged and null is returned instead of being thrown.
            Singleton<LogManager>.instance.DebugLogException(e);
            return null;
        }
        finally
        {
            Marshal.FreeHGlobal(p);
        }
    }

    /// <summary> 从字节数组中读Struct </summary>
    public static T GetValue<T>(byte[] bytes, int index = 0)
    {
        // Unlike the Type overload, this one has no catch, so exceptions reach the caller.
        var len = Marshal.SizeOf(typeof(T));
        var p = Marshal.AllocHGlobal(len);
        try
        {
            Marshal.Copy(bytes, index, p, Math.Min(len, bytes.Length - index));
            return (T)Marshal.PtrToStructure(p, typeof(T));
        }
        finally
        {
            Marshal.FreeHGlobal(p);
        }
    }
}
