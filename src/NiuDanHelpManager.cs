/*
 * Holds fourteen item tables, numbered 00 to 13, each mapping an int key to a
 * NiuDanLogic.ItemModel. The type field chooses which table the indexer and ItemCount read, so
 * callers must set type before reading. Any type outside 0 to 13 falls back to table 00. The
 * tables are public and are filled by other code directly. clear empties all of them at once but
 * leaves type and kind unchanged.
 */
using System.Collections.Generic;

public class NiuDanHelpManager : StateManager<NiuDanHelpManager>, ICollectionSingleton
{
    /// <summary>
    /// Selects the table that the indexer and ItemCount use: type 7 reads _helpItems07, and type 20
    /// reads _helpItems00.
    /// </summary>
    public int type;

    public int kind;
    /// <summary>
    /// Public so other code can fill each table; this class never adds entries itself.
    /// </summary>
    public Dictionary<int, NiuDanLogic.ItemModel> _helpItems00 = new Dictionary<int, NiuDanLogic.ItemModel>();
    public Dictionary<int, NiuDanLogic.ItemModel> _helpItems01 = new Dictionary<int, NiuDanLogic.ItemModel>();
    public Dictionary<int, NiuDanLogic.ItemModel> _helpItems02 = new Dictionary<int, NiuDanLogic.ItemModel>();
    public Dictionary<int, NiuDanLogic.ItemModel> _helpItems03 = new Dictionary<int, NiuDanLogic.ItemModel>();
    public Dictionary<int, NiuDanLogic.ItemModel> _helpItems04 = new Dictionary<int, NiuDanLogic.ItemModel>();
    public Dictionary<int, NiuDanLogic.ItemModel> _helpItems05 = new Dictionary<int, NiuDanLogic.ItemModel>();
    public Dictionary<int, NiuDanLogic.ItemModel> _helpItems06 = new Dictionary<int, NiuDanLogic.ItemModel>();
    public Dictionary<int, NiuDanLogic.ItemModel> _helpItems07 = new Dictionary<int, NiuDanLogic.ItemModel>();
    public Dictionary<int, NiuDanLogic.ItemModel> _helpItems08 = new Dictionary<int, NiuDanLogic.ItemModel>();
    public Dictionary<int, NiuDanLogic.ItemModel> _helpItems09 = new Dictionary<int, NiuDanLogic.ItemModel>();
    public Dictionary<int, NiuDanLogic.ItemModel> _helpItems10 = new Dictionary<int, NiuDanLogic.ItemModel>();
    public Dictionary<int, NiuDanLogic.ItemModel> _helpItems11 = new Dictionary<int, NiuDanLogic.ItemModel>();
    public Dictionary<int, NiuDanLogic.ItemModel> _helpItems12 = new Dictionary<int, NiuDanLogic.ItemModel>();
    public Dictionary<int, NiuDanLogic.ItemModel> _helpItems13 = new Dictionary<int, NiuDanLogic.ItemModel>();

    /// <summary>
    /// Looks up the key in the table chosen by type and returns null when the key is absent, so a
    /// missing key never throws.
    /// </summary>
    public NiuDanLogic.ItemModel this[int bySlot]
    {
        get
        {
            switch(type)
            {
                case 0:
                    return _helpItems00.ContainsKey(bySlot) ? _helpItems00[bySlot] : null;
                case 1:
                    return _helpItems01.ContainsKey(bySlot) ? _helpItems01[bySlot] : null;
                case 2:
                    return _helpItems02.ContainsKey(bySlot) ? _helpItems02[bySlot] : null;
                case 3:
                    return _helpItems03.ContainsKey(bySlot) ? _helpItems03[bySlot] : null;
                case 4:
                    return _helpItems04.ContainsKey(bySlot) ? _helpItems04[bySlot] : null;
                case 5:
                    return _helpItems05.ContainsKey(bySlot) ? _helpItems05[bySlot] : null;
                case 6:
                    return _helpItems06.ContainsKey(bySlot) ? _helpItems06[bySlot] : null;
                case 7:
                    return _helpItems07.ContainsKey(bySlot) ? _helpItems07[bySlot] : null;
                case 8:
                    return _helpItems08.ContainsKey(bySlot) ? _helpItems08[bySlot] : null;
                case 9:
                    return _helpItems09.ContainsKey(bySlot) ? _helpItems09[bySlot] : null;
                case 10:
                    return _helpItems10.ContainsKey(bySlot) ? _helpItems10[bySlot] : null;
                case 11:
                    return _helpItems11.ContainsKey(bySlot) ? _helpItems11[bySlot] : null;
                case 12:
                    return _helpItems12.ContainsKey(bySlot) ? _helpItems12[bySlot] : null;
                case 13:
                    return _helpItems13.ContainsKey(bySlot) ? _helpItems13[bySlot] : null;
                // Any type outside 0 to 13, including negative values, reads table 00.
                default:
                    return _helpItems00.ContainsKey(bySlot) ? _helpItems00[bySlot] : null;
            }
        }
    }

    /// <summary>
    /// Empties all fourteen tables. type and kind keep their current values.
    /// </summary>
    public void clear()
    {
        _helpItems00.Clear();
        _helpItems01.Clear();
        _helpItems02.Clear();
        _helpItems03.Clear();
        _helpItems04.Clear();
        _helpItems05.Clear();
        _helpItems06.Clear();
        _helpItems07.Clear();
        _helpItems08.Clear();
        _helpItems09.Clear();
        _helpItems10.Clear();
        _helpItems11.Clear();
        _helpItems12.Clear();
        _helpItems13.Clear();
    }

    /// <summary>
    /// Number of entries in the table chosen by type, with the same fallback to table 00 for type
    /// values outside 0 to 13. If type is 13 and _helpItems13 holds 3 entries, the result is 3.
    /// </summary>
    public int ItemCount
    {
        get
        {
            switch (type)
            {
                case 0:
                    return _helpItems00.Count;
                case 1:
                    return _helpItems01.Count;
                case 2:
                    return _helpItems02.Count;
                case 3:
                    return _helpItems03.Count;
                case 4:
                    return _helpItems04.Count;
                case 5:
                    return _helpItems05.Count;
                case 6:
                    return _helpItems06.Count;
                case 7:
                    return _helpItems07.Count;
                case 8:
                    return _helpItems08.Count;
                case 9:
                    return _helpItems09.Count;
                case 10:
                    return _helpItems10.Count;
                case 11:
                    return _helpItems11.Count;
                case 12:
                    return _helpItems12.Count;
                case 13:
                    return _helpItems13.Count;
                default:
                    return _helpItems00.Count;
            }
        }
        
    }
}
