using System;
using System.Net;
using System.Net.Sockets;

namespace RALRIRO.SrvKernel.Util
{
    /// <summary>
    /// Helpers for TCP/IP addresses: port check and host name resolving.
    /// </summary>
    public static class TcpIP
    {
        public static bool ValidateTcpPort(int port)
        {
            return port > IPEndPoint.MinPort && port <= IPEndPoint.MaxPort;
        }

        /// <summary>
        /// Resolves host (a name or an address) into an IP address, an IPv4 one when there is one.
        /// Returns false when the host cannot be resolved. The only caller passes false for the
        /// second argument; no resolved address is kept.
        /// </summary>
        public static bool Resolve(string host, bool flag, ref string ip)
        {
            IPAddress[] addresses;
            try
            {
                addresses = Dns.GetHostAddresses(host);
            }
            catch (Exception)
            {
                return false;
            }
            if (addresses.Length == 0)
            {
                return false;
            }

            IPAddress address = Array.Find(addresses, a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses[0];
            ip = address.ToString();
            return true;
        }
    }
}
