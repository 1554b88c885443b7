// Stand-in for the BNSharp library: the hooks through which a proxy carries the client's connection.
using System.Net;

namespace BNSharp.Plugins
{
    /// <summary>The client's own socket, handed to a proxy connector.</summary>
    public interface IProxiedRealConnection
    {
        IPEndPoint ResolveEndPoint(string host, int port);
        void Send(byte[] data, int index, int length);
        /// <summary>Reads exactly length bytes into buffer at index and returns buffer; null when the socket closed.</summary>
        byte[] Receive(byte[] buffer, int index, int length);
        /// <summary>Reads one whole BNCS packet, header included; null when the socket closed.</summary>
        byte[] Receive();
    }

    /// <summary>
    /// A proxy: the client calls Initialize, connects to ResolveEndPoint's answer, calls Negotiate,
    /// and then sends and receives everything through the connector.
    /// </summary>
    public interface IProxyConnector
    {
        void Initialize(IProxiedRealConnection client);
        bool Negotiate();
        IPEndPoint ResolveEndPoint(string host, int port);
        byte[] Receive(byte[] buffer, int index, int length);
        byte[] Receive();
        void Send(byte[] data, int index, int length);
    }
}
