/*
 * Reads replies of the room (RM) group: each Read calls base.Read first and then takes its fields
 * in a fixed order. RM_LEVEL_UP_INFO_ACK reads the room record one field at a time, and
 * RM_LEVEL_UP_INFO_ACK1 hands the same sequence to SERVERROOMINFO.read. RM_CHANGE_STATE_ACK reads
 * one byte and then one unsigned 32-bit value.
 */
using UnityEngine;
using System.Security.Cryptography;

public class RM_LEVEL_UP_INFO_ACK : InPacket
{
    public byte level;      //房间等级
    public int jindu;   // 当前房间进度
    public int max_jindu;   // 升级所需要的进度
    public int duration_value;      //有效天数/人气值
    public int max_value;   //最大值
    public uint diamond;    //钻石
    public uint mb;         //迷宝
    public uint charm;      //魅力
    public byte state;      //房子状态, 0 空, 1等待, 2游戏中
    public byte os_count;   //派对人满人数
    public byte comu_music_count;       //社区内的音乐
    public byte vip_music_count;        //贵宾音乐
    public byte family_music_count;     //家族音乐
    public byte comu_effect_count;      //社区内的音效
    public byte vip_effect_count;       //贵宾音效
    public byte family_effect_count;    //家族音效
    public byte comu_voice_count;       //社区内的发音
    public byte vip_voice_count;        //贵宾音效
    public byte family_voice_count;     //家族音效
    public byte comu_face_count;        //社区字符
    public byte vip_face_count;         //贵宾字符
    public byte family_face_count;      //家族字符
    public byte animation_count;        //动画数量

    public override void Read()
    {
        // This runs before any field is read, so the reads below start from wherever base.Read
        // leaves the stream.
        base.Read();
        // ReadInt8 results go straight into byte fields, and C# converts to byte implicitly only
        // from byte, so despite its name this read yields values 0–255.
        this.level = this.ReadInt8();
        this.jindu = this.ReadInt32();
        this.max_jindu = this.ReadInt32();
        this.duration_value = this.ReadInt32();
        this.max_value = this.ReadInt32();
        this.diamond = this.ReadUInt32();
        this.mb = this.ReadUInt32();
        this.charm = this.ReadUInt32();
        // The order of these reads must match SERVERROOMINFO.read exactly; swapping two of them
        // shifts every field that follows.
        this.state = this.ReadInt8();
        this.os_count = this.ReadInt8();
        this.comu_music_count = this.ReadInt8();
        this.vip_music_count = this.ReadInt8();
        this.family_music_count = this.ReadInt8();
        this.comu_effect_count = this.ReadInt8();
        this.vip_effect_count = this.ReadInt8();
        this.family_effect_count = this.ReadInt8();
        this.comu_voice_count = this.ReadInt8();
        this.vip_voice_count = this.ReadInt8();
        this.family_voice_count = this.ReadInt8();
        this.comu_face_count = this.ReadInt8();
        this.vip_face_count = this.ReadInt8();
        this.family_face_count = this.ReadInt8();
        this.animation_count = this.ReadInt8();
    }
}

public class RM_LEVEL_UP_INFO_ACK1 : InPacket
{
	/// <summary>
	/// The object is created when the packet is, so read always has an instance to fill, and a
	/// second Read overwrites it in place.
	/// </summary>
	public SERVERROOMINFO roomInfoList = new SERVERROOMINFO();
    public override void Read()
    {
        base.Read();
		roomInfoList.read(this);
    }
}

public class RM_CHANGE_STATE_ACK : InPacket
{
    public byte opr;   // 房子状态
    public uint ix;    // 房间号

    public override void Read()
    {
        base.Read();
        // opr is read before ix; reversing the two reads would misread both.
        this.opr = this.ReadInt8();
        this.ix = this.ReadUInt32();
    }
}
