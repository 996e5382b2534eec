/*
 * Loads level rows from a binary blob and looks them up by Lv.
 */
using System.Collections.Generic;
using UnityEngine;


public class ExpMangager : StateManager<ExpMangager>,ICollectionSingleton
{
    public class ExpMangagerInfo
    {
        public int Lv;
        public int Star;
    }

    Dictionary<int, ExpMangagerInfo> _ExpMangagerInfos = new Dictionary<int, ExpMangagerInfo>();
    
    public ExpMangagerInfo this[int bySlot]
    {
        get { return _ExpMangagerInfos.ContainsKey(bySlot) ? _ExpMangagerInfos[bySlot] : null; }
    }

    public byte[] streamReader
    {
        set
        {
            // Setting streamReader replaces every entry. The blob holds a record count, a metadata
            // length and the metadata bytes, followed by the records that BytesReader.readFields
            // fills using that metadata.
            _ExpMangagerInfos.Clear();
            byte[] streamReader = value;
            int bodyOffset = 0;

            int count = BytesReader.ReadInt32(streamReader, ref bodyOffset);
            int reflectionDataSize = BytesReader.ReadInt32(streamReader, ref bodyOffset);

            byte[] reflectionData = new byte[reflectionDataSize];
            for (int i = 0; i < reflectionDataSize; i++)
            {
                reflectionData[i] = BytesReader.ReadUInt8(streamReader, ref bodyOffset);
            }

            for (int i = 0; i < count; i++)
            {
                    ExpMangagerInfo info = new ExpMangagerInfo();
                    if (BytesReader.readFields(info, streamReader, ref bodyOffset, reflectionData, reflectionDataSize))
                    {
                        // Records that readFields rejects are skipped, and a later record with the
                        // same Lv replaces an earlier one; the indexer returns null for an unknown
                        // level.
                        _ExpMangagerInfos[info.Lv] = info;
                    }
            }
        }


    }

}
