/*
 * Holds the player's backpack items keyed by item code, plus a second index from each (bigType,
 * smallType) pair to the codes of that type. AddItem and the indexer's setter update both
 * together. Network handlers read item records from server messages in a fixed field order and
 * feed them to AddItem. A hasMore byte read from each list message decides whether the next
 * request or reply starts by clearing both collections. When ModelLocator reports strength mode,
 * some bigType 0 items are filtered out, and the item-list reply goes to MaterialInfoMangager
 * instead of the backpack.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackpackManager : Singleton<BackpackManager>, ICollectionSingleton
{
    public enum BackpackBigType : byte { transaction = 1 }  // bigType 0 avatar parts, 1 tools (smallType a ToolPart)
    public enum BackpackSmallType { flower = (int)ToolPart.Flower }
    public class BackpackInformation
    {
        public int itemCode;
        public byte bigType;
        public byte smallType;
        public int times;
        public byte expired;
        public string date;
        public string itemName;
        public short minLevel;
        public byte equiped;
        public int quality;

        /// <summary>
        /// True only in strength mode for quality 6; strQualityTopBord maps it to "MAX" or "Empty".
        /// </summary>
        public bool isQualityTop
        {
            get
            {
                if (ModelLocator.getInstance.isStrength && this.quality == 6)
                    return true;
                return false;
            }
        }

        public string strQualityTopBord
        {
            get
            {
                if (isQualityTop)
                    return "MAX";

                return "Empty";
            }
        }

        public string details
        {
            get
            {
                // Uses the catalog name from ItemInformationManager, not itemName. A times of -1
                // appends the date on a new line; any other count appends "x" and the count, such
                // as "x3".
                return Singleton<ItemInformationManager>.instance[this.itemCode].itemName + (this.times == -1 ? "\n" + this.date : "x" + this.times);
            }
        }

        public string Angle
        {
            get
            {
                // A times of -1 marks a dated or permanent item. It shows the first ten characters
                // of date, or the localized TIP5 text when date is shorter than ten characters.
                if (this.times == -1)
                {
                    return this.itemName + "\n" + (this.date.Length < 10 ? UserMgr.getInstance.languageReader[LanguageKey.TASK_MANAGER_REWARD_TIP5] : this.date.Substring(0, 10));
                }
                // For counted items this gives the name, a newline, "X" and the count, so a count
                // of 5 ends in "\nX5".
                return this.itemName + (this.times == -1 ? string.Empty : "\nX") + this.times.ToString();
            }
        }

        public bool forever
        {
            get
            {
                // Permanent means a times of -1 with a date too short to hold ten characters.
                return this.times == -1 && this.date.Length < 10;
            }
        }
    }

    /// <summary>
    /// Key type of the type index. As a struct it compares by field values, so two separately built
    /// PartType values with the same bytes find the same list.
    /// </summary>
    public struct PartType
    {
        public byte bigType;
        public byte smallType;
    }

    private GameObject _state;

    private bool b_IsOpenBackpack;

    /// <summary>
    /// Maps each item code to its record; in the non-strength item reply the entries are re-added
    /// in display order.
    /// </summary>
    private Dictionary<int, BackpackInformation> _backpackInformations = new Dictionary<int, BackpackInformation>();
    /// <summary>
    /// Maps each type pair to the item codes of that type; AddItem and the indexer keep it in step
    /// with _backpackInformations.
    /// </summary>
    private Dictionary<PartType, List<int>> _typeInformations = new Dictionary<PartType, List<int>>();

    /// <summary>
    /// Set from the second value of each list reply. Zero makes the next OnHoWardrobeItemReq send a
    /// request and the next OnHoWardrobeAck clear existing items.
    /// </summary>
    public byte hasMore;

    public GameObject state
    {
        get
        {
            return this._state;
        }
        set
        {
            this._state = value;
        }
    }

    public bool IsOpenBackpack
    {
        get
        {
            return b_IsOpenBackpack;
        }
        set
        {
            b_IsOpenBackpack = value;
        }
    }

    public BackpackInformation this[int itemCode]
    {
        get
        {
            return this._backpackInformations.ContainsKey(itemCode) ? this._backpackInformations[itemCode] : null;
        }
        set
        {
            // Assigning null removes the item from both collections; a missing code is ignored.
            if (value == null)
            {
                if (this._backpackInformations.ContainsKey(itemCode))
                {
                    PartType pt = new PartType();
                    pt.bigType = this._backpackInformations[itemCode].bigType;
                    pt.smallType = this._backpackInformations[itemCode].smallType;
                    if (this._typeInformations.ContainsKey(pt) && this._typeInformations[pt].Contains(itemCode))
                    {
                        this._typeInformations[pt].Remove(itemCode);
                    }
                    this._backpackInformations.Remove(itemCode);
                }
            }
            else
            {
                // A non-null value is copied field by field through AddItem, so the stored object
                // is not the one assigned.
                this.AddItem(value.itemCode, value.bigType, value.smallType, value.times, value.expired, value.date, value.itemName, value.minLevel, value.equiped, value.quality);
            }
        }
    }

    public List<int> itemCodes
    {
        get
        {
            // Returns a new list, so callers may change it without touching the backpack.
            return new List<int>(this._backpackInformations.Keys);
        }
    }


    public List<int> ToolsGetParts(byte quality)
    {
        List<int> parts = new List<int>();
        List<int> returnParts = new List<int>();
        parts = new List<int>(this._backpackInformations.Keys);

        if (parts == null)
        {
            return null;
        }
        // A quality of 0 means no filter and returns every code.
        if (quality == 0)
            return parts;

        foreach (int code in parts)
        {
            // Filters by the catalog quality from ItemInformationManager, whereas GetParts uses
            // the backpack's own quality.
            if (Singleton<ItemInformationManager>.instance[code].quality == quality)
                returnParts.Add(code);
        }
        return returnParts;
    }

    public List<int> GetParts(PartType pt)
    {
        // Returns the index's own list, not a copy, so changes by the caller alter the type index;
        // returns null when no item of this type was added.
        return this._typeInformations.ContainsKey(pt) ? this._typeInformations[pt] : null;
    }

    public List<int> GetParts(PartType pt, byte quality)
    {
        List<int> parts = new List<int>();
        List<int> returnParts = new List<int>();
        parts = this._typeInformations.ContainsKey(pt) ? this._typeInformations[pt] : null;

        if (parts == null)
        {
            return null;
        }
        // Without a filter the index's own list is returned; with one, a new list of the matching
        // codes.
        if (quality == 0)
            return parts;

        foreach (int code in parts)
        {
            if (Singleton<BackpackManager>.instance[code].quality == quality)
                returnParts.Add(code);
        }
        return returnParts;
    }

    public void AddItem(int itemCode, byte bigType, byte smallType, int times, byte expired, string date, string itemName, short minLevel, byte equiped, int quality)
    {
        // In strength mode, bigType 0 items are dropped unless their date equals the localized
        // TIP5 text, the same text Angle shows for short dates.
        if (ModelLocator.getInstance.isStrength && bigType == 0 && date != UserMgr.getInstance.languageReader[LanguageKey.TASK_MANAGER_REWARD_TIP5])
            return;

        // Updates in place when the code exists, so a repeated code refreshes one record instead
        // of adding a second.
        if (!this._backpackInformations.ContainsKey(itemCode))
        {
            this._backpackInformations.Add(itemCode, new BackpackInformation());
        }
        this._backpackInformations[itemCode].itemCode = itemCode;
        this._backpackInformations[itemCode].bigType = bigType;
        this._backpackInformations[itemCode].smallType = smallType;
        this._backpackInformations[itemCode].times = times;
        this._backpackInformations[itemCode].expired = expired;
        this._backpackInformations[itemCode].date = date;
        this._backpackInformations[itemCode].itemName = itemName;
        this._backpackInformations[itemCode].minLevel = minLevel;
        this._backpackInformations[itemCode].quality = quality;
        // Counted items keep the server's equiped flag only for codes 900002, 900003 and 900018
        // and get 0 otherwise; items with times -1 always keep it.
        if (times != -1)
        {
            if (itemCode == 900002 || itemCode == 900003 || itemCode == 900018)
            {
                this._backpackInformations[itemCode].equiped = equiped;
            }
            else
            {
                this._backpackInformations[itemCode].equiped = 0;
            }
        }
        else
        {
            this._backpackInformations[itemCode].equiped = equiped;
        }
        PartType pt = new PartType();
        pt.bigType = bigType;
        pt.smallType = smallType;
        // Adds the code to its type list once; a code already there is not duplicated.
        if (!this._typeInformations.ContainsKey(pt))
        {
            this._typeInformations[pt] = new List<int>();
        }
        if (!this._typeInformations[pt].Contains(itemCode))
        {
            this._typeInformations[pt].Add(itemCode);
        }
    }

    public void OnHoWardrobeReq()
    {
        // Sends message 1900 with sub-type 0 to request the wardrobe list.
        Singleton<ClientSocket>.instance.SendMessage(1900, 0);
    }

    public void OnHoWardrobeItemReq()
    {
        // Sends the item request (1900, 2) only when the previous reply reported no more pages,
        // but clears both collections either way so the reply rebuilds them.
        if (Singleton<BackpackManager>.instance.hasMore == 0)
            Singleton<ClientSocket>.instance.SendMessage(1900, 2);

        this._backpackInformations.Clear();
        this._typeInformations.Clear();
    }
    public void OnHoWardrobeAck(Message message)
    {
        // hasMore still holds the previous reply's value here. Zero means a new list starts, so
        // old items are cleared before this page is added.
        if (Singleton<BackpackManager>.instance.hasMore == 0)
        {
            this._backpackInformations.Clear();
            this._typeInformations.Clear();
        }
        // Clear is called before reading, and OnHoWardrobeHandler then pops the count and hasMore
        // itself.
        message.Clear();
        this.OnHoWardrobeHandler(message);
    }

    public void OnHoWardrobeItemAck(Message msg)
    {
        msg.Clear();
        int iCount = 0;
        byte bigType = 0;
        int itemCode = 0;
        short times = 0;
        byte expired = 0;
        string date = string.Empty;
        string itemName = string.Empty;
        short minLevel = 0;
        byte equiped = 0;
        int quality = 0;

        // The header is a count followed by hasMore; each record then follows in the same field
        // order used by every handler here.
        msg.Pop(ref iCount).Pop(ref hasMore);

        if (!ModelLocator.getInstance.isStrength)
        {
            for (int i = 0; i < iCount; i++)
            {
                // times arrives as a short and widens to int for AddItem.
                msg.Pop(ref bigType).Pop(ref itemCode).Pop(ref times).Pop(ref expired)
                    .Pop(ref date).Pop(ref itemName).Pop(ref minLevel).Pop(ref equiped).Pop(ref quality);

                // Every record from this reply is stored with bigType 1 and the received type byte
                // as smallType.
                this.AddItem(itemCode, 1, bigType, times, expired, date, itemName, minLevel, equiped, quality);

                // Item 900005 also sets the shop's expiry date and experience flag from this
                // record.
                if (itemCode == 900005)
                {
                    Singleton<ShopManager>.instance.expiryDate = date;
                    Singleton<ShopManager>.instance.experience = true;
                }

                // Items 900006 and 900007 store their count in UserMgr's DeductionInformations,
                // replacing any earlier count.
                if (itemCode == 900006 || itemCode == 900007)
                {
                    if (UserMgr.getInstance.DeductionInformations.ContainsKey(itemCode))
                        UserMgr.getInstance.DeductionInformations[itemCode] = times;
                    else
                        UserMgr.getInstance.DeductionInformations.Add(itemCode, times);
                }
            }
            List<KeyValuePair<int, BackpackInformation>> tempList = new List<KeyValuePair<int, BackpackInformation>>(_backpackInformations);
            tempList.Sort(delegate(KeyValuePair<int, BackpackInformation> s1, KeyValuePair<int, BackpackInformation> s2)
            {
                // The sort key puts codes 200000-299999 first, then 900000-999999, then
                // 100000-199999, then all others. For example, 150000, 250000 and 950000 map to
                // 200150000, 250000 and 100950000, so they sort as 250000, 950000, 150000.
                int TempKey1 = s1.Key >= 200000 && s1.Key <= 299999 ? s1.Key :
                               s1.Key >= 900000 && s1.Key <= 999999 ? s1.Key + 100000000 :
                               s1.Key >= 100000 && s1.Key <= 199999 ? s1.Key + 200000000 : s1.Key + 300000000;

                int TempKey2 = s2.Key >= 200000 && s2.Key <= 299999 ? s2.Key :
                               s2.Key >= 900000 && s2.Key <= 999999 ? s2.Key + 100000000 :
                               s2.Key >= 100000 && s2.Key <= 199999 ? s2.Key + 200000000 : s2.Key + 300000000;

                return TempKey1.CompareTo(TempKey2);
            });

            // Re-adds the entries in sorted order so that later enumeration of the dictionary, for
            // example through itemCodes, follows this order.
            _backpackInformations.Clear();
            foreach (KeyValuePair<int, BackpackInformation> item in tempList)
            {
                _backpackInformations.Add(item.Key, item.Value);
            }
        }
        else
        {
            for (int i = 0; i < iCount; i++)
            {
                msg.Pop(ref bigType).Pop(ref itemCode).Pop(ref times).Pop(ref expired)
                    .Pop(ref date).Pop(ref itemName).Pop(ref minLevel).Pop(ref equiped).Pop(ref quality);
                // In strength mode records are not stored in the backpack; only the code and count
                // go to MaterialInfoMangager.
                Singleton<MaterialInfoMangager>.instance.addMaterial(itemCode, times);
            }
        }
    }


    public void OnHoWardrobeHandler(Message message)
    {

        int iCount = 0;
        message.Pop(ref iCount).Pop(ref hasMore);
        for (int i = 0; i != iCount; i++)
        {
            byte bigType = 0;
            int itemCode = 0;
            short times = 0;
            byte expired = 0;
            string date = string.Empty;
            string itemName = string.Empty;
            short minLevel = 0;
            byte equiped = 0;
            int quality = 0;
            // The first byte of each record is passed on as smallType, while bigType comes from
            // the item catalog instead.
            message.Pop(ref bigType).Pop(ref itemCode).Pop(ref times).Pop(ref expired)
                 .Pop(ref date).Pop(ref itemName).Pop(ref minLevel).Pop(ref equiped).Pop(ref quality);
            
            {
                // A failure while looking up or adding one item is logged with its code and skips
                // only that item.
                try
                {
                    byte _bigType = Singleton<ItemInformationManager>.instance[itemCode].bigType;
                    this.AddItem(itemCode, _bigType, bigType, times, expired, date, itemName, minLevel, equiped, quality);
                }
                catch(System.Exception)
                {
                    Singleton<LogManager>.instance.DebugLogError(itemCode);
                }
            }
        }
    }

    public int AddHoWardrobeHandler(Message message, byte bigType = 1)
    {
        byte _bigType = 0;
        int itemCode = 0;
        short times = 0;
        byte expired = 0;
        string date = string.Empty;
        string itemName = string.Empty;
        short minLevel = 0;
        byte equiped = 0;
        int quality = 0;
        // Reads exactly one record from the current message position, in the same field order as
        // the list handlers.
        message.Pop(ref _bigType).Pop(ref itemCode).Pop(ref times).Pop(ref expired)
            .Pop(ref date).Pop(ref itemName).Pop(ref minLevel).Pop(ref equiped).Pop(ref quality);
        // Stores the item only when its catalog bigType equals the requested one, but returns the
        // code in either case.
        if (bigType == Singleton<ItemInformationManager>.instance[itemCode].bigType)
            this.AddItem(itemCode, bigType, _bigType, times, expired, date, itemName, minLevel, equiped, quality);

        return itemCode;
    }

    public void OnHoDblClickReq(int itemCode)
    {
        // Sends message 1900 with sub-type 4, the item code and the value 1.
        Singleton<ClientSocket>.instance.SendMessage(1900, 4, itemCode, 1);
    }
}
