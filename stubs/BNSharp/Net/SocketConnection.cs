// Stand-in for the BNSharp library: the client's TCP connection.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BNSharp.Plugins;

namespace BNSharp.Net
{
    public class SocketConnection : IProxiedRealConnection
    {
        private readonly Socket m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        /// <summary>
        /// Resolves host through DNS (an IP literal is taken as it is). When the environment variable
        /// BNSHARP_GATEWAY holds an address, that address replaces every resolved one.
        /// </summary>
        public IPEndPoint ResolveEndPoint(string host, int port)
        {
            string gateway = Environment.GetEnvironmentVariable("BNSHARP_GATEWAY");
            IPAddress address = string.IsNullOrEmpty(gateway)
                ? Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork)
                : IPAddress.Parse(gateway);
            return new IPEndPoint(address, port);
        }

        public void Connect(IPEndPoint endPoint) => m_socket.Connect(endPoint);

        public void Close() => m_socket.Close();

        public void Send(byte[] data, int index, int length) => m_socket.Send(data, index, length, SocketFlags.None);

        /// <summary>A socket that the peer closed or reset reads as null.</summary>
        public byte[] Receive(byte[] buffer, int index, int length)
        {
            for (int read = 0; read < length;)
            {
                int n = m_socket.Receive(buffer, index + read, length - read, SocketFlags.None, out SocketError error);
                if (n == 0 || error == SocketError.ConnectionReset)
                    return null;
                if (error != SocketError.Success)
                    throw new SocketException((int)error);
                read += n;
            }
            return buffer;
        }

        public byte[] Receive()
        {
            byte[] header = Receive(new byte[4], 0, 4);
            if (header == null)
                return null;
            byte[] packet = new byte[BitConverter.ToUInt16(header, 2)];
            header.CopyTo(packet, 0);
            return Receive(packet, 4, packet.Length - 4);
        }
    }
}
