/*
 * Holds a table of five flower records, keyed 0 to 4, that AddFlowerInfomation fills with
 * constants. Each record has an item code, an nProfitSec value, three material IDs each paired
 * with a byte count, and an nGBCost. The dictionary starts empty, so AddFlowerInfomation must run
 * before the indexer is read; GetFlowerManagerCount returns 0 until then and 5 after.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FlowerInfo : Singleton<FlowerInfo> 
{
    /// <summary>
    /// One table row; the A, B and C material ID and count fields go together in pairs, and the
    /// byte counts cannot exceed 255.
    /// </summary>
    public class FlowerManager
    {
        public Int32 nItemcode;
        public Int32 nProfitSec;
        public Int32 nMaterialIDA;
        public byte byMaterialNumA;
        public Int32 nMaterialIDB;
        public byte byMaterialNumB;
        public Int32 nMaterialIDC;
        public byte byMaterialNumC;
        public Int32 nGBCost;
    }

    Dictionary<Int32, FlowerManager> flowermanager = new Dictionary<int, FlowerManager>();

    /// <summary>
    /// Looks up by dictionary key, not by position; a key outside 0 to 4, or any key before the
    /// table is filled, throws KeyNotFoundException.
    /// </summary>
    public FlowerManager this[int index]
    {
        get
        {
            return flowermanager[index];
        }
    }

    public int GetFlowerManagerCount()
    {
        return flowermanager.Count;
    }
    
    /// <summary>
    /// Clearing first lets this run more than once, since Dictionary.Add throws on a key already
    /// present. All five rows use the same three material IDs, and nGBCost is 0 in each. Only the
    /// item code, nProfitSec and the material counts (1, 2, 5, 10, 25) differ.
    /// </summary>
    public void AddFlowerInfomation()
    {
        flowermanager.Clear();
        flowermanager.Add(0, new FlowerManager());                                                                           
        flowermanager[0].nItemcode = 800001;
        flowermanager[0].nProfitSec = 3;
        flowermanager[0].nMaterialIDA = 800064;
        flowermanager[0].byMaterialNumA = 1;
        flowermanager[0].nMaterialIDB = 800065;
        flowermanager[0].byMaterialNumB = 1;
        flowermanager[0].nMaterialIDC = 800066;
        flowermanager[0].byMaterialNumC = 1;
        flowermanager[0].nGBCost = 0;
        flowermanager.Add(1, new FlowerManager());
        flowermanager[1].nItemcode = 800002;
        flowermanager[1].nProfitSec = 10;
        flowermanager[1].nMaterialIDA = 800064;
        flowermanager[1].byMaterialNumA = 2;
        flowermanager[1].nMaterialIDB = 800065;
        flowermanager[1].byMaterialNumB = 2;
        flowermanager[1].nMaterialIDC = 800066;
        flowermanager[1].byMaterialNumC = 2;
        flowermanager[1].nGBCost = 0;
        flowermanager.Add(2, new FlowerManager());
        flowermanager[2].nItemcode = 800003;
        flowermanager[2].nProfitSec = 3;
        flowermanager[2].nMaterialIDA = 800064;
        flowermanager[2].byMaterialNumA = 5;
        flowermanager[2].nMaterialIDB = 800065;
        flowermanager[2].byMaterialNumB = 5;
        flowermanager[2].nMaterialIDC = 800066;
        flowermanager[2].byMaterialNumC = 5;
        flowermanager[2].nGBCost = 0;
        flowermanager.Add(3, new FlowerManager());
        flowermanager[3].nItemcode = 800004;
        flowermanager[3].nProfitSec = 3;
        flowermanager[3].nMaterialIDA = 800064;
        flowermanager[3].byMaterialNumA = 10;
        flowermanager[3].nMaterialIDB = 800065;
        flowermanager[3].byMaterialNumB = 10;
        flowermanager[3].nMaterialIDC = 800066;
        flowermanager[3].byMaterialNumC = 10;
        flowermanager[3].nGBCost = 0;
        flowermanager.Add(4, new FlowerManager());
        flowermanager[4].nItemcode = 800005;
        flowermanager[4].nProfitSec = 6;
        flowermanager[4].nMaterialIDA = 800064;
        flowermanager[4].byMaterialNumA = 25;
        flowermanager[4].nMaterialIDB = 800065;
        flowermanager[4].byMaterialNumB = 25;
        flowermanager[4].nMaterialIDC = 800066;
        flowermanager[4].byMaterialNumC = 25;
        flowermanager[4].nGBCost = 0;
    }
}
