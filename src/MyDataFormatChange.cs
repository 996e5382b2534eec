/*
 * Converts between an int and its four bytes in the machine's byte order, wraps one byte as an
 * array, and joins two arrays into a new one.
 */
using System;

/// <summary>Byte/int conversions for NetConnect's frames (host byte order, as BinaryDigit).</summary>
public static class MyDataFormatChange
{
    public static byte[] intToByte(int value)
    {
        return BitConverter.GetBytes(value);
    }

    public static int byteToInt(byte[] bytes)
    {
        // Reads bytes 0 to 3 only; a shorter array throws.
        return BitConverter.ToInt32(bytes, 0);
    }

    public static byte[] byteToBytes(byte value)
    {
        return new byte[] { value };
    }

    public static byte[] ConnectBytes(byte[] first, byte[] second)
    {
        byte[] result = new byte[first.Length + second.Length];
        Array.Copy(first, result, first.Length);
        Array.Copy(second, 0, result, first.Length, second.Length);
        return result;
    }
}
