/*
 * The shop's star-fashion request sends only the code pair (1500, 12), and its reply reads one
 * byte, event_ix, after base.Read.
 */
using UnityEngine;
using System.Security.Cryptography;

public class SH_GET_STARFAHSION_ACK: InPacket
{
    public byte event_ix;
    
    public override void Read()
    {
        base.Read();
        this.event_ix = this.ReadInt8();
    }
}

public class SH_GET_STARFAHSION_REQ : OutPacket
{
    public SH_GET_STARFAHSION_REQ()
        : base((ushort)Major.SH_BASE, (ushort)SH_BASE.SH_GET_STARFAHSION_REQ)
    {
    }
}
