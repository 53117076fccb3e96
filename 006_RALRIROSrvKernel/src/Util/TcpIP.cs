using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace RALRIRO.SrvKernel.Util
{
    /// <summary>
    /// Helpers for TCP/IP addresses: port check and host name resolving.
    /// </summary>
    public static class TcpIP
    {
        private static readonly Dictionary<string, DnsInfo> resolved = new Dictionary<string, DnsInfo>();

        public static bool ValidateTcpPort(int port)
        {
            return port > IPEndPoint.MinPort && port <= IPEndPoint.MaxPort;
        }

        /// <summary>
        /// Resolves host (a name or an address) into an IP address, an IPv4 one when there is one.
        /// With useCache the address resolved last time for this host is returned without a
        /// lookup. Returns false when the host cannot be resolved.
        /// </summary>
        public static bool Resolve(string host, bool useCache, ref string ip)
        {
            lock (resolved)
            {
                DnsInfo info;
                if (useCache && resolved.TryGetValue(host, out info))
                {
                    ip = info.IpAddress;
                    return true;
                }
            }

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
            lock (resolved)
            {
                resolved[host] = new DnsInfo { IpAddress = ip, ResolvingTime = DateTime.Now };
            }
            return true;
        }
    }
}
