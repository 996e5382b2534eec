/*
 * Reads binary table data. Static helpers each decode one value at a byte position passed by
 * reference and advance that position by the value's size. readFields uses them to fill an
 * object's public fields from one row. A row is laid out as consecutive values whose types come
 * from a separate array of TitleType codes, one per column, and column j is stored into the j-th
 * field in GetFields order. Numbers use BitConverter, so they are read in the running machine's
 * byte order.
 */
using System;
using System.Text;
using System.Reflection;
public class BytesReader
{
    /// <summary>
    /// Column type codes as stored in the titles array, numbered from 0 for t_string to 7 for
    /// t_float.
    /// </summary>
    protected enum TitleType : byte
    {
        t_string,
        t_int8,
        t_uint8,
        t_int16,
        t_uint16,
        t_int32,
        t_uint32,
        t_float
    }
    public BytesReader()
    { 
    }

    public static int ReadInt32(byte[] buffer, ref int pos)
    {
        int result = BitConverter.ToInt32(buffer, pos);
        pos += 4;
        return result;
    }

    public static uint ReadUInt32(byte[] buffer, ref int pos)
    {
        uint result = BitConverter.ToUInt32(buffer, pos);
        pos += 4;
        return result;
    }

    public static short ReadInt16(byte[] buffer, ref int pos)
    {
        short result = BitConverter.ToInt16(buffer, pos);
        pos += 2;
        return result;
    }

    public static ushort ReadUInt16(byte[] buffer, ref int pos)
    {
        ushort result = BitConverter.ToUInt16(buffer, pos);
        pos += 2;
        return result;
    }

    public static sbyte ReadInt8(byte[] buffer, ref int pos)
    {
        // Casts the raw byte, so 0xFF reads as -1.
        sbyte result = (sbyte)buffer[pos];
        pos += 1;
        return result;
    }

    public static byte ReadUInt8(byte[] buffer, ref int pos)
    {
        byte result = buffer[pos];
        pos += 1;
        return result;
    }

    public static string ReadString(byte[] buffer, ref int pos)
    {
        // Strings are a 4-byte length followed by that many UTF-8 bytes. pos ends after the last
        // byte, so a length of 3 moves pos forward by 7 in total.
        int count = ReadInt32(buffer, ref pos);
        string result = Encoding.UTF8.GetString(buffer, pos, count);
        pos += count;
        return result;
    }

    public static float ReadFloat(byte[] buffer, ref int pos)
    {
        float result = System.BitConverter.ToSingle(buffer, pos);
        pos += 4;
        return result;
    }

    public static bool readFields<T>(T tp, byte[] stream, ref int bufferPos, byte[] titles, int titleCount)
    {
        // Field order must match the column order in titles; the first titleCount fields are
        // written.
        FieldInfo[] fieldInfos = typeof(T).GetFields();
        bool isFail = false;

        for (int j = 0; j < titleCount; ++j)
        {
            switch (titles[j])
            {
                case (byte)TitleType.t_string:
                    try
                    {
                        // The value is read, and pos advanced, before ChangeType runs. A failed
                        // conversion therefore still consumes the column's bytes, and later
                        // columns stay aligned.
                        fieldInfos[j].SetValue(tp, System.Convert.ChangeType(ReadString(stream, ref bufferPos), fieldInfos[j].FieldType));
                    }
                    catch (System.Exception ex)
                    {
                        Singleton<LogManager>.instance.DebugLogError(ex);
                        // Failures are logged and remembered but do not stop the row, so every
                        // column is still read.
                        isFail = true;
                    }
                    break;

                case (byte)TitleType.t_int8:
                    try
                    {
                        fieldInfos[j].SetValue(tp, System.Convert.ChangeType(ReadInt8(stream, ref bufferPos), fieldInfos[j].FieldType));
                    }
                    catch (System.Exception ex)
                    {
                        Singleton<LogManager>.instance.DebugLogError(ex.ToString());
                        isFail = true;
                    }
                    break;

                case (byte)TitleType.t_uint8:
                    try
                    {
                        fieldInfos[j].SetValue(tp, System.Convert.ChangeType(ReadUInt8(stream, ref bufferPos), fieldInfos[j].FieldType));
                    }
                    catch (System.Exception ex)
                    {
                        Singleton<LogManager>.instance.DebugLogError(ex);
                        isFail = true;
                    }
                    break;

                case (byte)TitleType.t_int16:
                    try
                    {
                        fieldInfos[j].SetValue(tp, System.Convert.ChangeType(ReadInt16(stream, ref bufferPos), fieldInfos[j].FieldType));
                    }
                    catch (System.Exception ex)
                    {
                        Singleton<LogManager>.instance.DebugLogError(ex);
                        isFail = true;
                    }
                    break;

                case (byte)TitleType.t_uint16:
                    try
                    {
                        fieldInfos[j].SetValue(tp, System.Convert.ChangeType(ReadUInt16(stream, ref bufferPos), fieldInfos[j].FieldType));
                    }
                    catch (System.Exception ex)
                    {
                        Singleton<LogManager>.instance.DebugLogError(ex);
                        isFail = true;
                    }
                    break;

                case (byte)TitleType.t_int32:
                    try
                    {
                        fieldInfos[j].SetValue(tp, System.Convert.ChangeType(ReadInt32(stream, ref bufferPos), fieldInfos[j].FieldType));
                    }
                    catch (System.Exception ex)
                    {
                        Singleton<LogManager>.instance.DebugLogError(ex);
                        isFail = true;
                    }
                    break;

                case (byte)TitleType.t_uint32:
                    try
                    {
                        fieldInfos[j].SetValue(tp, System.Convert.ChangeType(ReadUInt32(stream, ref bufferPos), fieldInfos[j].FieldType));
                    }
                    catch (System.Exception ex)
                    {
                        Singleton<LogManager>.instance.DebugLogError(ex);
                        isFail = true;
                    }
                    break;

                case (byte)TitleType.t_float:
                    try
                    {
                        fieldInfos[j].SetValue(tp, System.Convert.ChangeType(ReadFloat(stream, ref bufferPos), fieldInfos[j].FieldType));
                    }
                    catch (System.Exception ex)
                    {
                        Singleton<LogManager>.instance.DebugLogError(ex);
                        isFail = true;
                    }
                    break;
                // An unknown type code reads nothing and leaves bufferPos where it was.
                default:
                    break;
            }
        }

        // True only when every column was stored; the object may still hold the values that did
        // convert.
        return !isFail;
    }
}
