/*
 * Stores nine money box rows, keyed 1 to 9, that AddMoneyBoxInfomation fills with constants. Each
 * row pairs a MoneyBoxLevel with a UseGCash amount and a MoneyBoxVolumn. Keys trail levels by one,
 * so key 1 holds level 2 and key 9 holds level 10. Nothing can be read through the indexer until
 * the fill method has run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MoneyBoxInfo : Singleton<MoneyBoxInfo> 
{
    /// <summary>
    /// MoneyBoxVolumn grows by 30240 per row, from 60480 at key 1 to 302400 at key 9.
    /// </summary>
    public class MoneyBoxManager
    {
        public byte MoneyBoxLevel;
        public Int32 UseGCash;
        public Int32 MoneyBoxVolumn;
    }
    Dictionary<Int32, MoneyBoxManager> moneyboxmanager = new Dictionary<int, MoneyBoxManager>();

    /// <summary>
    /// Takes a dictionary key, not a level; asking for key 0 or 10 throws KeyNotFoundException.
    /// </summary>
    public MoneyBoxManager this[int index]
    {
        get
        {
            return moneyboxmanager[index];
        }
    }

    /// <summary>
    /// Clearing before adding means a second call rebuilds the same table instead of throwing on
    /// duplicate keys.
    /// </summary>
    public void AddMoneyBoxInfomation()
    {
        moneyboxmanager.Clear();
        moneyboxmanager.Add(1, new MoneyBoxManager());
        moneyboxmanager[1].MoneyBoxLevel = 2;
        moneyboxmanager[1].UseGCash = 10000;
        moneyboxmanager[1].MoneyBoxVolumn = 60480;
        moneyboxmanager.Add(2, new MoneyBoxManager());
        moneyboxmanager[2].MoneyBoxLevel = 3;
        moneyboxmanager[2].UseGCash = 50000;
        moneyboxmanager[2].MoneyBoxVolumn = 90720;
        moneyboxmanager.Add(3, new MoneyBoxManager());
        moneyboxmanager[3].MoneyBoxLevel = 4;
        moneyboxmanager[3].UseGCash = 100000;
        moneyboxmanager[3].MoneyBoxVolumn = 120960;
        moneyboxmanager.Add(4, new MoneyBoxManager());
        moneyboxmanager[4].MoneyBoxLevel = 5;
        moneyboxmanager[4].UseGCash = 500000;
        moneyboxmanager[4].MoneyBoxVolumn = 151200;
        moneyboxmanager.Add(5, new MoneyBoxManager());
        moneyboxmanager[5].MoneyBoxLevel = 6;
        moneyboxmanager[5].UseGCash = 1000000;
        moneyboxmanager[5].MoneyBoxVolumn = 181440;
        moneyboxmanager.Add(6, new MoneyBoxManager());
        moneyboxmanager[6].MoneyBoxLevel = 7;
        moneyboxmanager[6].UseGCash = 1500000;
        moneyboxmanager[6].MoneyBoxVolumn = 211680;
        moneyboxmanager.Add(7, new MoneyBoxManager());
        moneyboxmanager[7].MoneyBoxLevel = 8;
        moneyboxmanager[7].UseGCash = 2500000;
        moneyboxmanager[7].MoneyBoxVolumn = 241920;
        moneyboxmanager.Add(8, new MoneyBoxManager());
        moneyboxmanager[8].MoneyBoxLevel = 9;
        moneyboxmanager[8].UseGCash = 4000000;
        moneyboxmanager[8].MoneyBoxVolumn = 272160;
        moneyboxmanager.Add(9, new MoneyBoxManager());
        moneyboxmanager[9].MoneyBoxLevel = 10;
        moneyboxmanager[9].UseGCash = 8000000;
        moneyboxmanager[9].MoneyBoxVolumn = 302400;
    }
}
