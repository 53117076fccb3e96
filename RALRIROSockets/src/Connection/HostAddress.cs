/*
 * Immutable pair of an IP address string and a port, used to record a connection's remote end and
 * printed as ip:port.
 */
using System;

namespace RALRIRO.Sockets.Connection
{
    public class HostAddress
    {
        private string _ipAddress;
        private int _port;

        public string IpAddress
        {
            get 
            { 
                return _ipAddress; 
            }
        }

        public int Port
        {
            get 
            { 
                return _port; 
            }
        }

        public HostAddress(string ipAddress, int port)
        {
            // A null or empty string is rejected; the text is not parsed, so any non-empty string
            // is accepted as the address.
            if (string.IsNullOrEmpty(ipAddress))
            {
                throw new ArgumentNullException("ipAddress", "IP-адрес не может быть пустым.");
            }

            if (port <= 0 && port > 65535)
            {
                throw new ArgumentOutOfRangeException("port", port, "Значение порта должно быть в диапазоне от 0 до 65535.");
            }

            _ipAddress = ipAddress;
            _port = port;
        }

        private HostAddress() { }

        public override string ToString()
        {
            return String.Format("{0}:{1}", _ipAddress, _port);
        }
    }
}
