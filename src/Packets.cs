using System;

/// <summary>A client-to-server packet: its protocol ids; subclasses add the fields.</summary>
public class OutPacket
{
    protected ushort major;
    protected ushort minor;
    public string log_str;

    public OutPacket(ushort major, ushort minor)
    {
        this.major = major;
        this.minor = minor;
    }
}

/// <summary>
/// A server-to-client packet read field by field from a received frame (length and protocol
/// first, as ClientSocket receives them). Subclasses override Read and call base.Read first.
/// </summary>
public abstract class InPacket
{
    public byte[] buffer;
    private int _position;

    public virtual void Read()
    {
        _position = 8;
    }

    public byte ReadInt8()
    {
        return buffer[_position++];
    }

    public int ReadInt32()
    {
        int value = BitConverter.ToInt32(buffer, _position);
        _position += 4;
        return value;
    }

    public uint ReadUInt32()
    {
        uint value = BitConverter.ToUInt32(buffer, _position);
        _position += 4;
        return value;
    }
}
