using System;
using System.Text;
using RALRIRO.Proxy.Exceptions;
using Converter = RALRIRO.Proxy.Util.Converter;

namespace RALRIRO.Proxy.Client.Socks4
{
    /// <summary>
    /// Представляет запрос подключения к целевому узлу в режиме Socks4.
    /// </summary>
    public class ConnectionV4Request
    {
        /// <summary>
        /// Адрес конечного узла.
        /// </summary>
        public readonly string Host;

        /// <summary>
        /// Порт конечного узла.
        /// </summary>
        public readonly ushort Port;

        /// <summary>
        /// Идентификатор пользователя, инициализирующего запрос.
        /// </summary>
        public readonly string Login;


        private ConnectionV4Request()
        {
        }

        /// <summary>
        /// Инициализирует объект <see cref="ConnectionV4Request"/>
        /// </summary>
        public ConnectionV4Request(string host, ushort port, string login)
        {
            if (string.IsNullOrEmpty(host)) {
                throw new ArgumentNullException("host");
            }

            this.Host = host;
            this.Port = port;
            this.Login = login;
        }

        /// <summary>
        /// Возвращает обработанный для передачи серверу запрос.
        /// </summary>
        /// <returns>Запрос, представленный в виде массива байтов.</returns>
        public virtual byte[] Encode()
        {
            /*    Socks4 Connect
             *
			 *	 +------+------+----------+----------+----------------+ 
			 *   | 1(ver)| 1(code)|  2(port)  |  4(host) |        X (login) | 
			 *	 +------+------+----------+----------+----------------+ 
			 */

            int loginLength = string.IsNullOrEmpty(Login) ? 0 : Login.Length;

            // Fixed part: version 1 + command 1 + port 2 + IPv4 4 + terminating NUL 1 = 9; with
            // login "bob" the total is 12 bytes.
            byte[] request = new byte[9 + loginLength];
            request[0] = Socks4Client.VERSION_NUMBER;
            request[1] = 1;
            Converter.PortToBytes(Port).CopyTo(request, 2);
            // Copies four bytes only; an IPv6 literal or an IPv6 DNS result gives 16 bytes and the
            // copy throws.
            Converter.IpAddressToBytes(Host).CopyTo(request, 4);

            if (loginLength > 0) {
                // The byte count assumes one byte per character, which only holds for ASCII
                // logins.
                Encoding.ASCII.GetBytes(Login).CopyTo(request, 8);
            }

            // The user-id field ends in NUL even when it is empty.
            request[8 + loginLength] = 0;

            return request;
        }
    }
}
