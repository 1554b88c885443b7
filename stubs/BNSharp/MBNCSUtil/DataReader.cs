// Stand-in for the BNSharp library: reads little-endian values from a byte array.
using System;
using System.Text;

namespace BNSharp.MBNCSUtil
{
    public class DataReader
    {
        private readonly byte[] m_data;
        private int m_pos;

        public DataReader(byte[] data) : this(data, 0) { }

        public DataReader(byte[] data, int offset)
        {
            m_data = data;
            m_pos = offset;
        }

        public byte ReadByte() => m_data[m_pos++];
        public short ReadInt16() => BitConverter.ToInt16(ReadByteArray(2), 0);
        public ushort ReadUInt16() => BitConverter.ToUInt16(ReadByteArray(2), 0);
        public int ReadInt32() => BitConverter.ToInt32(ReadByteArray(4), 0);
        public uint ReadUInt32() => BitConverter.ToUInt32(ReadByteArray(4), 0);
        public long ReadInt64() => BitConverter.ToInt64(ReadByteArray(8), 0);

        public byte[] ReadByteArray(int length)
        {
            byte[] result = new byte[length];
            Array.Copy(m_data, m_pos, result, 0, length);
            m_pos += length;
            return result;
        }

        public string ReadCString()
        {
            int end = Array.IndexOf(m_data, (byte)0, m_pos);
            string value = Encoding.UTF8.GetString(m_data, m_pos, end - m_pos);
            m_pos = end + 1;
            return value;
        }

        /// <summary>Reads four bytes as a four-character code, zero bytes dropped.</summary>
        public string ReadDwordString() => Encoding.ASCII.GetString(ReadByteArray(4)).TrimEnd('\0');
    }
}
