/*
 * Base for keyed lookup tables of T2 records, exposed as a singleton of T1. Records are filled
 * either from a network Message or from a binary table, by reflecting over T2's public fields.
 * indexerFieldID chooses the key: 0 uses the row position, and N uses the value of field N-1.
 * Subclasses can reject or post-process each record in OnInformationHanlder before it is stored.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

public abstract class CollectionSingleton<T1, T2, T3> : Singleton<T1>, ICollectionSingleton where T1 : new() where T2 : class, new()
{
    protected Dictionary<T3, T2> _informations = new Dictionary<T3, T2>();
    protected CollectionSingleton() { }

    public T2 this[T3 index]
    {
        // Returns null for keys that are not present instead of throwing.
        get { return _informations.ContainsKey(index) ? _informations[index] : null; }
    }

    public virtual List<T3> keys
    {
        get { return new List<T3>(_informations.Keys); }
    }

    public virtual int count
    {
        get { return _informations.Count; }
    }

    public byte[] streamReader
    {
        set
        {
            // Only the first load takes effect: assigning again while records exist is ignored.
            // Call Clear to reload.
            if (_informations.Count == 0)
            {
                ParseCSVStreaming(value);
            }
        }
    }

    protected abstract int indexerFieldID { get; }

    protected virtual bool OnInformationHanlder(T2 information)
    {
        return true;
    }

    public void ParseMessage(Message message)
    {
        int count = 0;
        message.Pop(ref count);

        // Each record's fields are popped in the order GetFields returns them, so the message must
        // send values in that order.
        FieldInfo[] fields = typeof(T2).GetFields();
        for (int index = 0; index != count; index++)
        {
            T2 information = new T2();
            foreach (FieldInfo field in fields)
            {
                object value = field.GetValue(information);
                message.Pop(ref value);
                field.SetValue(information, value);
            }

            // Here the row position starts at 0. ParseCSVStreaming starts it at 1, so the same row
            // gets different keys from the two loaders. When keyed by position, a public index
            // property on T2, if it exists, receives the position.
            T3 key = (T3)Convert.ChangeType(indexerFieldID == 0 ? index : fields[indexerFieldID - 1].GetValue(information), typeof(T3));
            if (indexerFieldID == 0)
            {
                PropertyInfo indexerInfo = typeof(T2).GetProperty("index");
                if (indexerInfo != null)
                    indexerInfo.SetValue(information, index, null);
            }

            // A false return drops the record. A repeated key overwrites the earlier record.
            if (OnInformationHanlder(information))
            {
                _informations[key] = information;
            }
        }
    }

    public void ParseCSVStreaming(byte[] streaming)
    {
        int offset = 0;

        int count = BytesReader.ReadInt32(streaming, ref offset);
        int uniqueStringCount = BytesReader.ReadInt32(streaming, ref offset);
        byte[] uniqueStringTable = new byte[uniqueStringCount];
        for (int i = 0; i < uniqueStringCount; i++)
        {
            uniqueStringTable[i] = BytesReader.ReadUInt8(streaming, ref offset);
        }

        // Rows are numbered from 1. Rows that readFields rejects are skipped, but their number is
        // still used up.
        for (int index = 1; index <= count; index++)
        {
            T2 information = new T2();
            if (BytesReader.readFields(information, streaming, ref offset, uniqueStringTable, uniqueStringCount))
            {
                FieldInfo[] fields = typeof(T2).GetFields();
                T3 key = (T3)Convert.ChangeType(indexerFieldID == 0 ? index : fields[indexerFieldID - 1].GetValue(information), typeof(T3));
                if (indexerFieldID == 0)
                {
                    PropertyInfo indexerInfo = typeof(T2).GetProperty("index");
                    if (indexerInfo != null)
                        indexerInfo.SetValue(information, index, null);
                }
                if (OnInformationHanlder(information))
                {
                    _informations[key] = information;
                }
            }
        }
    }

    public void AddInformation(T3 index, T2 information)
    {
        _informations[index] = information;
    }

    public virtual void Clear()
    {
        _informations.Clear();
    }
}
