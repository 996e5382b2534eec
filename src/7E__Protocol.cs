/*
 * Builds the outgoing requests of the XG_BASE message group, one class per request. Each
 * constructor passes OutPacket two ushort codes: the major code Major.XG_BASE, which is 700, and a
 * minor code from the XG_BASE enum. For example, XG_EVERYDAY_SIGN_INFO_REQ becomes the pair (700,
 * 39). Requests that carry data declare public fields, and no constructor assigns them, so each
 * stays at its default (0, or null for strings) until the caller sets it. Adding a request takes a
 * matching entry in the XG_BASE enum as well as a class here.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

public class XG_EVERYDAY_SIGN_INFO_REQ : OutPacket
{

    /// <summary>
    /// Major.XG_BASE is a member of the Major enum (700), while the bare XG_BASE is the separate
    /// enum of minor codes, where this request is 39.
    /// </summary>
    public XG_EVERYDAY_SIGN_INFO_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_EVERYDAY_SIGN_INFO_REQ)
    {
        // Only this request and XG_SEARCH_AROUND_REQ assign log_str; this one uses a single space
        // and that one an empty string, and every other class leaves the inherited value alone.
        this.log_str = " ";
    }
}//class

public class XG_EVERYDAY_SIGN_REQ : OutPacket
{
    /// <summary>
    /// Byte keeps the sign index within 0–255, and it stays 0 unless the caller sets it.
    /// </summary>
    public Byte sign_ix;
    public XG_EVERYDAY_SIGN_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_EVERYDAY_SIGN_REQ)
    {
    }
}//class

public class XG_GARDEN_INFO_REQ : OutPacket
{
    public XG_GARDEN_INFO_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_INFO_REQ)
    {
    }
}//class

public class XG_GARDEN_UPDATE_REQ : OutPacket
{
    public XG_GARDEN_UPDATE_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_UPDATE_REQ)
    {
    }
}//class

public class XG_GARDEN_FLOWER_GET_REQ : OutPacket
{
    public XG_GARDEN_FLOWER_GET_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_FLOWER_GET_REQ)
    {
    }
}//class

public class XG_GARDEN_FLOWER_UPDATE_REQ : OutPacket
{
    public XG_GARDEN_FLOWER_UPDATE_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_FLOWER_UPDATE_REQ)
    {
    }
}//class

public class XG_GARDEN_MONEYBOX_REFRESH_REQ : OutPacket
{
    public XG_GARDEN_MONEYBOX_REFRESH_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_MONEYBOX_REFRESH_REQ)
    {
    }
}//class

public class XG_GARDEN_MONEYBOX_SAVE_REQ : OutPacket
{
    /// <summary>
    /// guid is an unsigned 64-bit value and mb an unsigned 32-bit one, and both start at 0.
    /// </summary>
    public ulong guid;
    public uint mb;
    public XG_GARDEN_MONEYBOX_SAVE_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_MONEYBOX_SAVE_REQ)
    {
    }
}//class

public class XG_GARDEN_MONEYBOX_UPDATE_REQ : OutPacket
{
    public XG_GARDEN_MONEYBOX_UPDATE_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_MONEYBOX_UPDATE_REQ)
    {
    }
}//class

public class XG_GARDEN_SLOT_BUY_REQ : OutPacket
{
    /// <summary>
    /// Three one-byte fields, each 0–255; empty is an ordinary field like the other two and stays 0
    /// unless it is assigned.
    /// </summary>
    public Byte opr;
    public Byte empty;
    public Byte slot;
    public XG_GARDEN_SLOT_BUY_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_SLOT_BUY_REQ)
    {
    }
}//class

public class XG_GARDEN_GET_MATERIAL_REQ : OutPacket
{
    public uint id;
    public XG_GARDEN_GET_MATERIAL_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_GET_MATERIAL_REQ)
    {
    }
}//class

public class XG_GARDEN_GET_MATERIAL_OK_REQ : OutPacket
{
    /// <summary>
    /// Unlike the material request above, which holds a 32-bit id, this one pairs a 64-bit guid
    /// with a one-byte empty field.
    /// </summary>
    public ulong guid;
    public byte empty;
    public XG_GARDEN_GET_MATERIAL_OK_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_GET_MATERIAL_OK_REQ)
    {
    }
}//class

public class XG_GARDEN_COVER_MATERIAL_REQ : OutPacket
{
    public uint material;
    public XG_GARDEN_COVER_MATERIAL_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_COVER_MATERIAL_REQ)
    {
    }
}//class

public class XG_GARDEN_UPDATE_TIME_REQ : OutPacket
{
    public XG_GARDEN_UPDATE_TIME_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_UPDATE_TIME_REQ)
    {
    }
}//class

public class XG_GARDEN_FLOWER_STATE_REQ : OutPacket
{
    public Byte empty;
    public XG_GARDEN_FLOWER_STATE_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_FLOWER_STATE_REQ)
    {
    }
}//class

public class XG_GARDEN_MB_EXCHANGE_PCASH_REQ : OutPacket
{
    public Byte empty;
    public XG_GARDEN_MB_EXCHANGE_PCASH_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_MB_EXCHANGE_PCASH_REQ)
    {
    }
}//class

public class XG_GARDEN_PLANT_FLOWER_REQ : OutPacket
{
    /// <summary>
    /// Planting holds both a 64-bit guid and a 32-bit seed, and either one left unset stays 0.
    /// </summary>
    public ulong guid;
    public uint seed;
    public XG_GARDEN_PLANT_FLOWER_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_PLANT_FLOWER_REQ)
    {
    }
}//class

public class XG_GARDEN_QUICK_TIME_PILL_REQ : OutPacket
{
    public Byte opr;
    public XG_GARDEN_QUICK_TIME_PILL_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_QUICK_TIME_PILL_REQ)
    {
    }
}//class

public class XG_GARDEN_MATERIAL_PAYPCASH_REQ : OutPacket
{
    public uint id;
    public XG_GARDEN_MATERIAL_PAYPCASH_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GARDEN_MATERIAL_PAYPCASH_REQ)
    {
    }
}//class

public class XG_NEWPLAYER_STEP_UPDATE_REQ : OutPacket
{
    public Byte id;
    public XG_NEWPLAYER_STEP_UPDATE_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_NEWPLAYER_STEP_UPDATE_REQ)
    {
    }
}//class

public class XG_SEARCH_AROUND_REQ : OutPacket
{
    public XG_SEARCH_AROUND_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_SEARCH_AROUND_REQ)
    {
        this.log_str = "";
    }
}//class

public class XG_NEW_PLAYER_UPDATE_REQ : OutPacket
{
    /// <summary>
    /// newplayer is a signed Int32, unlike the unsigned ids elsewhere in this file, so it can hold
    /// negative values.
    /// </summary>
    public Int32 newplayer;
    public XG_NEW_PLAYER_UPDATE_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_NEW_PLAYER_UPDATE_REQ)
    {
    }
}//class

public class XG_EVERYDAY_SIGN_PRIZE_INFO_REQ : OutPacket
{
    public XG_EVERYDAY_SIGN_PRIZE_INFO_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_EVERYDAY_SIGN_PRIZE_INFO_REQ)
    {
    }
}//class

public class XG_APPSTORE_PAY_REQ : OutPacket
{
    /// <summary>
    /// serial is a string, so it stays null rather than empty until it is assigned.
    /// </summary>
    public string serial;
    public XG_APPSTORE_PAY_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_APPSTORE_PAY_REQ)
    {
    }
}//class]

public class XG_GET_NOW_MB_REQ : OutPacket
{
    public uint now_mb;
    public XG_GET_NOW_MB_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GET_NOW_MB_REQ)
    {
    }
}//class]

public class XG_GET_TYPE_PRIZE_REQ : OutPacket
{
    /// <summary>
    /// type and cmd are signed 16-bit shorts, limited to -32768 through 32767.
    /// </summary>
    public short type;
    public short cmd;
    public XG_GET_TYPE_PRIZE_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GET_TYPE_PRIZE_REQ)
    {
    }
}//class]

public class XG_CHECK_FIRST_PAY_REQ : OutPacket
{
    public XG_CHECK_FIRST_PAY_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_CHECK_FIRST_PAY_REQ)
    {
    }
}//class]

public class XG_BANNER_REQ : OutPacket
{
    public XG_BANNER_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_BANNER_REQ)
    {
    }
}//class]

public class XG_PAY_ORDER_CHECK_REQ : OutPacket
{
    public XG_PAY_ORDER_CHECK_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_PAY_ORDER_CHECK_REQ)
    {
    }
}//class]

public class XG_OFFLINE_MESSAGE_REQ : OutPacket
{
    public XG_OFFLINE_MESSAGE_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_OFFLINE_MESSAGE_REQ)
    {
    }
}//class]

public class XG_UPDATE_SATARFASHION_REQ : OutPacket
{
    public byte state;
    public XG_UPDATE_SATARFASHION_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_UPDATE_SATARFASHION_REQ)
    {
    }
}//class

public class XG_RANK_STARFAHSION_REQ : OutPacket
{
    public XG_RANK_STARFAHSION_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_RANK_STARFAHSION_REQ)
    {
    }
}//class]

public class XG_REWARD_STARFAHSION_REQ : OutPacket
{
    public XG_REWARD_STARFAHSION_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_REWARD_STARFAHSION_REQ)
    {
    }
}//class]

public class XG_SYNC_TIME_REQ : OutPacket
{
    public XG_SYNC_TIME_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_SYNC_TIME_REQ)
    {
    }
}//class]

public class XG_PAY_FINISH_REQ : OutPacket
{
    /// <summary>
    /// channel (one byte), serial (a string that is null until set) and timestamp (unsigned 64-bit)
    /// are all left for the caller to fill in.
    /// </summary>
    public byte channel;
    public string serial;
    public ulong timestamp;
    public XG_PAY_FINISH_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_PAY_FINISH_REQ)
    {
    }
}//class]

public class XG_GVLIVE_REQ : OutPacket
{
	/// <summary>
	/// target_guid is an unsigned 64-bit value, the same width as the guid fields in the garden
	/// requests.
	/// </summary>
	public ulong target_guid;
    public XG_GVLIVE_REQ()
        : base((ushort)Major.XG_BASE, (ushort)XG_BASE.XG_GVLIVE_REQ)
    {
    }
}
