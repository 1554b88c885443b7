// Stand-in for the BNSharp library: a BNCS packet (0xFF, id, ushort total length, payload).
using System;

namespace BNSharp.MBNCSUtil
{
    public class BncsPacket : DataBuffer, IDisposable
    {
        public BncsPacket(byte id)
        {
            PacketID = id;
        }

        public byte PacketID { get; }

        public override byte[] GetData()
        {
            byte[] payload = base.GetData();
            byte[] data = new byte[payload.Length + 4];
            data[0] = 0xFF;
            data[1] = PacketID;
            BitConverter.GetBytes((ushort)data.Length).CopyTo(data, 2);
            payload.CopyTo(data, 4);
            return data;
        }

        public void Dispose() { }
    }
}
