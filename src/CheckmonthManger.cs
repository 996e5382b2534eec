/*
 * Holds the monthly sign-in calendar: per-month, per-day reward records decoded from a binary
 * table, each with a sign state, and the current year, month and day that the UI bindings compare
 * against. The streamReader setter decodes every row into a DayInfo and files it under its month
 * and day through Add_Sign_info_Month. Setting nCurMonth resets that month's days to unsigned. The
 * indexer then reads and updates days of the current month. DayInfo's properties combine a day's
 * own state with nCurDay and the user's VIP flag and gender to choose sprite names, reward codes
 * and count text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RenviTro.Addon;


public class CheckmonthManger : StateManager<CheckmonthManger>, ICollectionSingleton
{

    /// <summary>
    /// Row shape that BytesReader.readFields fills from the binary table; reward holds one item
    /// code, or two codes separated by ';'.
    /// </summary>
    private class ReadHelper
    {
        public int nID;
        public int nMonth;
        public int nDays;
        public int nItemTimes;
        public int nItemDays;
        public bool isVIP;
        public string reward = string.Empty;
    }


    /// <summary>
    /// One calendar day: its reward, its sign state and whether VIP users get a second claim. Most
    /// string properties return sprite names for the day's cell.
    /// </summary>
    public class DayInfo
    {
        public int nID;
        public int nMonth;
        public int nDays;
        public int nItemCodeMale;
        public int nItemCodeFeMale;
        public int nItemTimes;
        public int nItemDays;
        public int byState = -1;//0 未签 1 已签 -1 无类型
        public bool isVIP;

        public string strChecked
        {
            get
            {
                // Today's cell stays unmasked while it can still be claimed, meaning it is
                // unsigned, or it is a VIP day already signed once and the user has VIP. Otherwise
                // states 1 and 2 get the signed mask.
                if ((Singleton<CheckmonthManger>.instance.nCurDay == this.nDays)
                    && (this.byState == 0
                    || (this.isVIP && this.byState == 1 && UserMgr.getInstance.byVIP != 0)))
                {
                    return "Empty";
                }

                if (this.byState == 1 || this.byState == 2)
                    return "签到已签遮罩";

                return "Empty";
            }
        }

        public string strChecking
        {
            get
            {
                // Alternates the two backgrounds in a checkerboard with rows of six days. Day 1
                // gives ItemBack2 and day 2 gives ItemBack1. Day 7 starts the second row, where
                // (7-1)/6 = 1, so it gives ItemBack1.
                if ((this.nDays % 2 == 0 && (this.nDays - 1) / 6 % 2 == 0) ||
                    (this.nDays % 2 == 1 && (this.nDays - 1) / 6 % 2 == 1))
                {
                    return "ItemBack1";
                }
                else
                {
                    return "ItemBack2";
                }
            }
        }

        public string canCheck
        {
            get
            {
                // Uses the same claimable test as strChecked, so only the claimable cell for today
                // gets the selection sprite.
                if ((Singleton<CheckmonthManger>.instance.nCurDay == this.nDays) && (this.byState == 0 || (this.isVIP && this.byState == 1 && UserMgr.getInstance.byVIP != 0)))
                    return "xuanzhong1";

                return "Empty";
            }
        }
        public bool isChecked
        {
            get
            {
                if (byState == 1)
                    return true;

                return false;
            }
        }

        public string isCheckedTick
        {
            get
            {
                if (byState == 1 || byState == 2)
                    return "勾";

                return "Empty";
            }
        }
        public int nItemCode
        {
            get
            {
                // A gender of 0 selects the female reward code; any other value selects the male
                // code.
                if (0 == UserMgr.getInstance.Gender)
                {
                    return nItemCodeFeMale;
                }
                else
                {
                    return nItemCodeMale;
                }
            }
        }

        public string RewardTime
        {
            get
            {
                // A value of -1 means the field is unused, and a count takes precedence over days.
                // VIP doubling applies only while the day is unsigned: with nItemTimes = 3, a VIP
                // day, a VIP user and byState 0, the text is " ×6".
                if (nItemTimes == -1 && nItemDays == -1)
                {
                    return UserMgr.getInstance.languageReader[LanguageKey.CHECK_MONTH_MANAGER_REWARD_TIME_TIP1];
                }
                else if (nItemTimes != -1)
                {
                    return " ×" + (nItemTimes + ((isVIP && UserMgr.getInstance.byVIP != 0 && 0 == byState) ? nItemTimes : 0));
                }
                else if (nItemDays != -1)
                {
                    return " ×" + ((nItemDays + ((isVIP && UserMgr.getInstance.byVIP != 0 && 0 == byState) ? nItemDays : 0))).ToString() + UserMgr.getInstance.languageReader[LanguageKey.CHECK_MONTH_MANAGER_REWARD_TIME_TIP2];
                }
                return String.Empty;
            }
        }
        public string RewardTimeDlg
        {
            get
            {
                // Same text as RewardTime but never doubled.
                if (nItemTimes == -1 && nItemDays == -1)
                {
                    return UserMgr.getInstance.languageReader[LanguageKey.CHECK_MONTH_MANAGER_REWARD_TIME_TIP1];
                }
                else if (nItemTimes != -1)
                {
                    return " ×" + nItemTimes;
                }
                else if (nItemDays != -1)
                {
                    return " ×" + nItemDays.ToString() + UserMgr.getInstance.languageReader[LanguageKey.CHECK_MONTH_MANAGER_REWARD_TIME_TIP2];
                }
                return String.Empty;
            }
        }

        public bool isNormal
        {
            get
            {
                if (nItemCode != 2)
                    return true;

                return false;
            }
        }

        public bool isMB
        {
            get
            {
                if (!isNormal)
                    return true;

                return false;
            }
        }
    }

    private List<DayInfo> MonthInfo = new List<DayInfo>();
    public Dictionary<int, DayInfo> _dtSign_info_Month = new Dictionary<int, DayInfo>();//当月缓存   不能用一个月的数据端来管理所有月份，防止奖品发送pending之后修改月份变量纪录当前月份的数据丢失
    public Dictionary<int, Dictionary<int, DayInfo>> _dtSign_info_All = new Dictionary<int, Dictionary<int, DayInfo>>();//存储一个长度12的字典，字典的key记录月份，value记录读取MB得到的月份info
    public byte bVIPLevel;

    public int nCurYear = 1;
    public int _nCurMonth = 1;
    public int nCurDay = 1;

    /// <summary>
    /// Number of days loaded for the current month, or 0 when that month has no data.
    /// </summary>
    public int nNowDays
    {
        get
        {
            if (_dtSign_info_All.ContainsKey(nCurMonth))
                return _dtSign_info_All[nCurMonth].Count;

            return 0;
        }
    }

    public int nCurMonth
    {
        get
        {
            return _nCurMonth;
        }
        // The month is assigned first, so the loop resets every day of the new month to unsigned.
        // That month must already exist in _dtSign_info_All.
        set
        {
            _nCurMonth = value;
            foreach (int key in _dtSign_info_All[nCurMonth].Keys)
            {
                _dtSign_info_All[nCurMonth][key].byState = 0;
            }
        }
    }

    public byte[] streamReader
    {
        set
        {
            byte[] streaming = value;
            int offset = 0;
            // Layout: a row count, a string-table length, that many bytes of string table, then
            // the rows. Each row is decoded with the string table.
            int count = BytesReader.ReadInt32(streaming, ref offset);
            int uniqueStringCount = BytesReader.ReadInt32(streaming, ref offset);
            byte[] uniqueStringTable = new byte[uniqueStringCount];
            for (int i = 0; i < uniqueStringCount; i++)
            {
                uniqueStringTable[i] = BytesReader.ReadUInt8(streaming, ref offset);
            }

            for (int index = 0; index < count; index++)
            {
                ReadHelper readHelper = new ReadHelper();
                // Rows that readFields rejects are skipped. Every kept row starts with byState 0.
                if (BytesReader.readFields(readHelper, streaming, ref offset, uniqueStringTable, uniqueStringCount))
                {
                    DayInfo dayinfo = new DayInfo();
                    dayinfo.nID = readHelper.nID;
                    dayinfo.nMonth = readHelper.nMonth;
                    dayinfo.nDays = readHelper.nDays;
                    dayinfo.nItemTimes = readHelper.nItemTimes;
                    dayinfo.nItemDays = readHelper.nItemDays;
                    dayinfo.isVIP = readHelper.isVIP;
                    dayinfo.byState = 0;

                    // One code is used for both genders. With two codes, the first item's
                    // smallType decides which one is female: 100 or more means the first code is
                    // female. Any other count falls back to a fixed code for both genders.
                    // int.Parse throws on non-numeric parts.
                    string[] itemCode = readHelper.reward.Split(';');
                    if (itemCode.Length == 1)
                    {
                        dayinfo.nItemCodeMale = dayinfo.nItemCodeFeMale = int.Parse(itemCode[0]);
                    }
                    else if (itemCode.Length == 2)
                    {
                        // Requires the first code to already be resolvable through
                        // ItemInformationManager when the table is decoded.
                        if (ItemInformationManager.instance[int.Parse(itemCode[0])].smallType >= 100) // female first
                        {
                            dayinfo.nItemCodeFeMale = int.Parse(itemCode[0]);
                            dayinfo.nItemCodeMale = int.Parse(itemCode[1]);
                        }
                        else // male first
                        {
                            dayinfo.nItemCodeFeMale = int.Parse(itemCode[1]);
                            dayinfo.nItemCodeMale = int.Parse(itemCode[0]);
                        }
                    }
                    else
                    {
                        // ERROR
                        dayinfo.nItemCodeMale = dayinfo.nItemCodeFeMale = 900001;
                    }

                    // A later row with the same month and day replaces the earlier one.
                    Add_Sign_info_Month(dayinfo);
                }
            }
        }
    }

    /// <summary>
    /// Creates the month's dictionary on first use and stores the day keyed by nDays.
    /// </summary>
    public void Add_Sign_info_Month(DayInfo di)
    {
        if (!_dtSign_info_All.ContainsKey(di.nMonth))
        {
            _dtSign_info_All[di.nMonth] = new Dictionary<int, DayInfo>();
        }
        if (!_dtSign_info_All[di.nMonth].ContainsKey(di.nDays))
        {
            _dtSign_info_All[di.nMonth][di.nDays] = new DayInfo();
        }
        _dtSign_info_All[di.nMonth][di.nDays] = di;
    }

    /// <summary>
    /// Looks up a day of the current month by its day number. Returns null when the month or the
    /// day is not loaded.
    /// </summary>
    public DayInfo this[int bySlot]
    {
        get
        {
            if (_dtSign_info_All.ContainsKey(nCurMonth))
            {
                return _dtSign_info_All[nCurMonth].ContainsKey(bySlot) ? _dtSign_info_All[nCurMonth][bySlot] : null;
            }
            return null;
        }
        // Copies only byState into the stored day; the stored instance is kept. The current month
        // must already be loaded.
        set
        {
            if (_dtSign_info_All[nCurMonth].ContainsKey(bySlot))
            {
                _dtSign_info_All[nCurMonth][bySlot].byState = value.byState;
            }
        }
    }
}
