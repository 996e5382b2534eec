/*
 * Keeps one player record per room slot, keyed by slot byte. init creates a fixed number of empty
 * Open slots for the room type in ModelLocator. It also sets startLookPlayer, which is how many
 * leading slots the slots and count members skip. Records are then edited in place through the
 * Add, Set, swap and remove methods. remove leaves an Open placeholder rather than a gap.
 * LookOnNum works separately: it counts named records above a slot threshold that depends on the
 * room type.
 */
using System.Collections.Generic;
using System;

public class LookPlayerInformationManager : StateManager<LookPlayerInformationManager>, ICollectionSingleton
{
    public enum LookPlayerGender : byte
    {
        Female = 0,
        Male = 1,
    }

    public enum LookPlayerState : byte
    {
        Open = 0,
        User = 1,
        Close = 2,
    }

    public class LookPlayerInformation
    {
        public byte bySlot;
        public string LKNickName;
        public LookPlayerGender LKGender;
        public UInt16 LKLV;
        public LookPlayerState LKState;
        /// <summary>
        /// Gives the same result for every record: true when the local user's slot in UserMgr
        /// equals the master slot. The record's own fields play no part.
        /// </summary>
        public bool kickout
        {
            get
            {
                return UserMgr.getInstance.MySlot == UserMgr.getInstance.MasterSlot;
            }
        }

        public bool isUser
        {
            get
            {
                return LKState == LookPlayerState.User;
            }
        }

        public bool isClose
        {
            get
            {
                return LKState == LookPlayerState.Close;
            }
        }

        /// <summary>
        /// Write-only byte form of LKState. The raw byte is cast to the enum without checking that
        /// it is 0, 1 or 2.
        /// </summary>
        public byte byLKState
        {
            set
            {
                LKState = (LookPlayerState)value;
            }
        }

        public byte byVIP;
        public byte byCharm;
        public bool isPopMenu;

        /// <summary>
        /// Returns LKNickName unchanged.
        /// </summary>
        public string LKNickNameColor
        {
            get
            {
                return LKNickName;
            }
        }
    }

    /// <summary>
    /// Number of leading slots left out by slots and count. init sets it to 4 or 2.
    /// </summary>
    public byte startLookPlayer;
    private Dictionary<byte, LookPlayerInformation> _lookPlayerInformations = new Dictionary<byte, LookPlayerInformation>();

    /// <summary>
    /// Exchanges the records held at two slots. Both slots must already exist, or the dictionary
    /// read throws KeyNotFoundException.
    /// </summary>
    public void swap(byte source, byte dest)
    {
        LookPlayerInformation temp = new LookPlayerInformation();
        temp = _lookPlayerInformations[source];
        _lookPlayerInformations[source] = _lookPlayerInformations[dest];
        _lookPlayerInformations[dest] = temp;
    }

    /// <summary>
    /// Returns null for a slot with no record instead of throwing.
    /// </summary>
    public LookPlayerInformation this[byte bySlot]
    {
        get
        {
            if (_lookPlayerInformations.ContainsKey(bySlot))
                return _lookPlayerInformations[bySlot];
            return null;
        }
    }

    /// <summary>
    /// Copies the keys in dictionary enumeration order and drops the first startLookPlayer of them.
    /// After init with 9 slots and startLookPlayer 4, this returns 5 keys. RemoveRange throws if
    /// there are fewer keys than startLookPlayer.
    /// </summary>
    public List<byte> slots
    {
        get
        {
            List<byte> p = new List<byte>(_lookPlayerInformations.Keys);
            p.RemoveRange(0, startLookPlayer);
            return p;
        }
    }

    /// <summary>
    /// Total number of records minus startLookPlayer: after init for room type 1 this is 22 - 2 =
    /// 20. The result is negative if there are fewer records than startLookPlayer.
    /// </summary>
    public int count
    {
        get
        {
            return _lookPlayerInformations.Count - startLookPlayer;
        }
    }

    /// <summary>
    /// Creates the record if the slot has none, then overwrites every field and closes its pop
    /// menu. byVIP defaults to 0.
    /// </summary>
    public void AddLookPlayerInformation(byte bySlot, string LKNickName, byte LKGender, UInt16 LKLV, byte LKState, byte byCharm, byte byVIP = 0)
    {
        if (!_lookPlayerInformations.ContainsKey(bySlot))
        {
            _lookPlayerInformations[bySlot] = new LookPlayerInformation();
        }

        _lookPlayerInformations[bySlot].LKNickName = LKNickName;
        _lookPlayerInformations[bySlot].LKGender = (LookPlayerGender)LKGender;
        _lookPlayerInformations[bySlot].LKLV = LKLV;
        _lookPlayerInformations[bySlot].LKState = (LookPlayerState)LKState;
        _lookPlayerInformations[bySlot].isPopMenu = false;
        _lookPlayerInformations[bySlot].byVIP = byVIP;
        _lookPlayerInformations[bySlot].byCharm = byCharm;
    }

    public void HideAllPopMenu()
    {
        foreach (byte slot in _lookPlayerInformations.Keys)
            _lookPlayerInformations[slot].isPopMenu = false;
    }

    public void Clear()
    {
        _lookPlayerInformations.Clear();
    }

    /// <summary>
    /// Same as AddLookPlayerInformation, except the slot must already exist; a missing slot throws
    /// KeyNotFoundException.
    /// </summary>
    public void SetLookPlayerInformation(byte bySlot, string LKNickName, byte LKGender, UInt16 LKLV, byte LKState, byte byCharm, byte byVIP)
    {
        _lookPlayerInformations[bySlot].LKNickName = LKNickName;
        _lookPlayerInformations[bySlot].LKGender = (LookPlayerGender)LKGender;
        _lookPlayerInformations[bySlot].LKLV = LKLV;
        _lookPlayerInformations[bySlot].LKState = (LookPlayerState)LKState;
        _lookPlayerInformations[bySlot].isPopMenu = false;
        _lookPlayerInformations[bySlot].byVIP = byVIP;
        _lookPlayerInformations[bySlot].byCharm = byCharm;
    }

    /// <summary>
    /// Room types 0 and 2 get slots 0 to 8 with startLookPlayer 4. Room type 1 gets slots 0 to 21
    /// with startLookPlayer 2. Any other type adds nothing and leaves startLookPlayer unchanged.
    /// Records in range are reset rather than removed, so slots left from an earlier, larger layout
    /// remain.
    /// </summary>
    public void init()
    {
        if (ModelLocator.getInstance.byRoomType == 0 || ModelLocator.getInstance.byRoomType == 2)
        {
            startLookPlayer = 4;
            for (byte slot = 0; slot < 9; slot++)
            {
                AddLookPlayerInformation(slot, string.Empty, (byte)LookPlayerGender.Female, 0, (byte)LookPlayerState.Open, (byte)1);
            }
        }
        else if (ModelLocator.getInstance.byRoomType == 1)
        {
            startLookPlayer = 2;
            for (byte slot = 0; slot < 22; slot++)
            {
                AddLookPlayerInformation(slot, string.Empty, (byte)LookPlayerGender.Female, 0, (byte)LookPlayerState.Open, (byte)1);
            }
        }
    }

    /// <summary>
    /// Counts records that have a nickname and lie past a threshold slot: above 3 for Holdem and
    /// Niuniu, above 1 for Doudizhu, and none for any other room type. The room type is read from
    /// _byRoomType, not from the byRoomType field that init uses.
    /// </summary>
    public int LookOnNum()
    {
        int LookOnNum = 0;

        foreach (byte slot in _lookPlayerInformations.Keys)
        {
            if (ModelLocator.getInstance._byRoomType == RoomType.Holdem)
            {
                if (!string.IsNullOrEmpty(_lookPlayerInformations[slot].LKNickName) && slot > 3)
                {
                    LookOnNum++;
                }
            }
            else if (ModelLocator.getInstance._byRoomType == RoomType.Doudizhu)
            {
                if (!string.IsNullOrEmpty(_lookPlayerInformations[slot].LKNickName) && slot > 1)
                {
                    LookOnNum++;
                }
            }
            else if (ModelLocator.getInstance._byRoomType == RoomType.Niuniu)
            {
                if (!string.IsNullOrEmpty(_lookPlayerInformations[slot].LKNickName) && slot > 3)
                {
                    LookOnNum++;
                }
            }
        }

        return LookOnNum;

    }

    /// <summary>
    /// Resets the slot to an empty Open record with charm 1. Afterwards the slot exists even if it
    /// had no record before.
    /// </summary>
    public void remove(byte source)
    {
        _lookPlayerInformations.Remove(source);
        AddLookPlayerInformation(source, string.Empty, (byte)LookPlayerGender.Female, 0, (byte)LookPlayerState.Open, (byte)1);
    }
}
