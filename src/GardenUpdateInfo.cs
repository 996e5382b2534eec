/*
 * Keeps an eight-row table of garden upgrade steps, keyed 1 to 8, that AddGardenUpdateInfo fills
 * with constants. Each row has a level equal to its key, a slot count that rises by 2 per level, a
 * required userlevel and a GCash amount. The table is empty until AddGardenUpdateInfo runs, so the
 * indexer works only after it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GardenUpdateManager : Singleton<GardenUpdateManager> 
{
    /// <summary>
    /// level and userlevel are bytes and slot is a ushort, so they cannot hold values above 255 and
    /// 65535.
    /// </summary>
    public class GardenUpdateInfo
    {
        public byte level;
        public ushort slot;
        public byte userlevel;
        public int GCash;
    }

    Dictionary<int, GardenUpdateInfo> gardenupdateinfo = new Dictionary<int, GardenUpdateInfo>();

    /// <summary>
    /// There is no key 0, so a zero-based index throws KeyNotFoundException; key n holds level n.
    /// </summary>
    public GardenUpdateInfo this[int index]
    {
        get
        {
            return gardenupdateinfo[index];
        }
    }

    /// <summary>
    /// Clear stops a repeated call from failing on the duplicate keys that Dictionary.Add rejects.
    /// Example: key 3 gives 6 slots at userlevel 25 for 50000 GCash.
    /// </summary>
    public void AddGardenUpdateInfo()
    {
        gardenupdateinfo.Clear();
        gardenupdateinfo.Add(1, new GardenUpdateInfo());
        gardenupdateinfo[1].level = 1;
        gardenupdateinfo[1].slot = 2;
        gardenupdateinfo[1].userlevel = 20;
        gardenupdateinfo[1].GCash = 0;
        gardenupdateinfo.Add(2, new GardenUpdateInfo());
        gardenupdateinfo[2].level = 2;
        gardenupdateinfo[2].slot = 4;
        gardenupdateinfo[2].userlevel = 22;
        gardenupdateinfo[2].GCash = 8000;
        gardenupdateinfo.Add(3, new GardenUpdateInfo());
        gardenupdateinfo[3].level = 3;
        gardenupdateinfo[3].slot = 6;
        gardenupdateinfo[3].userlevel = 25;
        gardenupdateinfo[3].GCash = 50000;
        gardenupdateinfo.Add(4, new GardenUpdateInfo());
        gardenupdateinfo[4].level = 4;
        gardenupdateinfo[4].slot = 8;
        gardenupdateinfo[4].userlevel = 27;
        gardenupdateinfo[4].GCash = 200000;
        gardenupdateinfo.Add(5, new GardenUpdateInfo());
        gardenupdateinfo[5].level = 5;
        gardenupdateinfo[5].slot = 10;
        gardenupdateinfo[5].userlevel = 30;
        gardenupdateinfo[5].GCash = 1000000;
        gardenupdateinfo.Add(6, new GardenUpdateInfo());
        gardenupdateinfo[6].level = 6;
        gardenupdateinfo[6].slot = 12;
        gardenupdateinfo[6].userlevel = 35;
        gardenupdateinfo[6].GCash = 3000000;
        gardenupdateinfo.Add(7, new GardenUpdateInfo());
        gardenupdateinfo[7].level = 7;
        gardenupdateinfo[7].slot = 14;
        gardenupdateinfo[7].userlevel = 40;
        gardenupdateinfo[7].GCash = 5000000;
        gardenupdateinfo.Add(8, new GardenUpdateInfo());
        gardenupdateinfo[8].level = 8;
        gardenupdateinfo[8].slot = 16;
        gardenupdateinfo[8].userlevel = 50;
        gardenupdateinfo[8].GCash = 7200000;
    }
}
