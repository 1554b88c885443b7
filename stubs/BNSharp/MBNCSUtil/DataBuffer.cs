// Stand-in for the BNSharp library: a growing little-endian byte buffer.
using System;
using System.IO;
using System.Text;

namespace BNSharp.MBNCSUtil
{
    public class DataBuffer
    {
        private readonly MemoryStream m_stream = new MemoryStream();

        public int Count => (int)m_stream.Length;

        public byte[] UnderlyingBuffer => m_stream.ToArray();

        public void InsertByte(byte value) => m_stream.WriteByte(value);
        public void InsertInt16(short value) => InsertByteArray(BitConverter.GetBytes(value));
        public void InsertUInt16(ushort value) => InsertByteArray(BitConverter.GetBytes(value));
        public void InsertInt32(int value) => InsertByteArray(BitConverter.GetBytes(value));
        public void InsertUInt32(uint value) => InsertByteArray(BitConverter.GetBytes(value));
        public void InsertInt64(long value) => InsertByteArray(BitConverter.GetBytes(value));
        public void InsertByteArray(byte[] data) => m_stream.Write(data, 0, data.Length);

        /// <summary>Writes the text (null as empty) and a terminating zero byte.</summary>
        public void InsertCString(string value)
        {
            InsertByteArray(Encoding.UTF8.GetBytes(value ?? ""));
            InsertByte(0);
        }

        /// <summary>Writes a four-character code as its four ASCII bytes, first character first.</summary>
        public void InsertDwordString(string value)
        {
            byte[] code = new byte[4];
            Encoding.ASCII.GetBytes(value, 0, Math.Min(4, value.Length), code, 0);
            InsertByteArray(code);
        }

        public virtual byte[] GetData() => m_stream.ToArray();
    }
}
