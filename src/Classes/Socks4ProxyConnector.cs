/*
 * Speaks the SOCKS4 connect handshake over a connection supplied by the Battle.net library, then
 * passes sends and receives through unchanged while echoing them into the bot's log box.
 * Initialize must come first, because it stores the connection that every other method uses.
 * ResolveEndPoint hands back the proxy's own address. Negotiate then asks that proxy to open a
 * stream to the Server and Port in the settings.
 */
using System;
using System.Text;
using BNSharp.Plugins;
using BNSharp.MBNCSUtil;
using Ixviren.Structs;
using System.Drawing;

namespace Ixviren.Classes
{
    class Socks4ProxyConnector : IProxyConnector
    {
        private Settings set;
        private IProxiedRealConnection m_con;
        private BNET b;

        public Socks4ProxyConnector(Settings s, BNET b)
        {
            set = s;
            this.b = b;
        }

        public void Initialize(IProxiedRealConnection client)
        {
            m_con = client;
            b.bot.r.rtbADD(b.bot.TheRTB, new message(Color.Green, "Proxy module now Initialized."));
        }

        public bool Negotiate()
        {
            b.bot.r.rtbADD(b.bot.TheRTB, new message(Color.Green, "Proxy module now negotiating."));
            DataBuffer buffer = new DataBuffer();
            buffer.InsertByte(0x04); //Version 4
            buffer.InsertByte(0x01); //Connect Stream

            // The port goes out most significant byte first. On a little-endian host GetBytes
            // gives the low byte first, so 6112 (0x17E0) yields E0 17 and is written as 17 E0.
            byte[] portbytes = BitConverter.GetBytes((short)set.Port);
            buffer.InsertByte(portbytes[1]);
            buffer.InsertByte(portbytes[0]);

            buffer.InsertByteArray(m_con.ResolveEndPoint(set.Server, set.Port).Address.GetAddressBytes());

            buffer.InsertCString("ixviren"); //ignored.

            m_con.Send(buffer.UnderlyingBuffer, 0, buffer.Count);

            byte[] inpacket = new byte[8];
            // A SOCKS4 reply is eight bytes, and its second byte is 0x5A when the proxy grants the
            // request; any other value makes Negotiate return false.
            inpacket = m_con.Receive(inpacket, 0, 8);

            return (inpacket[1] == 0x5A);
        }

        /// <summary>
        /// Ignores host and port and returns the configured proxy endpoint instead.
        /// </summary>
        public System.Net.IPEndPoint ResolveEndPoint(string host, int port)
        {
            b.bot.r.rtbADD(b.bot.TheRTB, new message(Color.Green, "Proxy module now resolving end point."));
            return m_con.ResolveEndPoint(set.Proxy, set.ProxyPort);
        }

        public byte[] Receive(byte[] buffer, int index, int length)
        {
            string hex = BitConverter.ToString(buffer);
            string ascii = b.bot.Data_Hex_Asc(hex.Replace("-", null));
            b.bot.r.rtbADD(b.bot.TheRTB, new message(Color.Green, string.Format("Proxy module now receiving {0} {1}", hex, ascii)));
            return m_con.Receive(buffer, index, length);
        }

        public byte[] Receive()
        {
            return m_con.Receive();
        }

        public void Send(byte[] data, int index, int length)
        {
            string hex = BitConverter.ToString(data);
            string ascii = b.bot.Data_Hex_Asc(hex.Replace("-", null));
            b.bot.r.rtbADD(b.bot.TheRTB, new message(Color.Green, string.Format("Proxy module now sending {0} {1}", hex, ascii)));
            m_con.Send(data, index, length);
        }
    }
}
