using System;
using System.Text;
using Converter = RALRIRO.Proxy.Util.Converter;

namespace RALRIRO.Proxy.Client.Socks4
{
	/// <summary>
	/// Представляет запрос подключения к целевому узлу в режиме Socks4a.
	/// </summary>
	public class ConnectionV4aRequest : ConnectionV4Request
	{
		/// <summary>
		/// Инициализирует объект <see cref="ConnectionV4aRequest"/>
		/// </summary>
		public ConnectionV4aRequest(string host, ushort port, string login)
			: base(host, port, login)
		{
		}

		/// <summary>
		/// Возвращает обработанный для передачи серверу запрос.
		/// </summary>
		/// <returns>Запрос, представленный в виде массива байтов.</returns>
		public override byte[] Encode()
		{
			/*    Socks4a Connect
             *
			 *	 +------+------+----------+----------+----------------+----------+---------------+
			 *   | 1(ver)| 1(code)|  2(port)  |  4(0.0.0.1) |  X (login) | 1(0x00) |  X(целевой узел) | 
			 *	 +------+------+----------+----------+----------------+----------+---------------+
			 */

			int loginLength = string.IsNullOrEmpty(Login) ? 0 : Login.Length;

			//Для Socks4a ip-адрес становится равным 0.0.0.1
			byte[] address = new byte[] { 0, 0, 0, 1 };
			// Each character is taken as one byte, which is correct only for ASCII names.
			byte[] domainName = Encoding.ASCII.GetBytes(Host);

			// Header 8 + login + NUL + name + NUL: login "bob" with "a.com" gives 10 + 3 + 5 = 18
			// bytes.
			byte[] request = new byte[10 + loginLength + domainName.Length];
			request[0] = Socks4Client.VERSION_NUMBER;
			request[1] = 1;
			Converter.PortToBytes(Port).CopyTo(request, 2);
			address.CopyTo(request, 4);
			
			if (loginLength > 0) {
				Encoding.ASCII.GetBytes(Login).CopyTo(request, 8);
			}

			// This NUL ends the user-id field; the name starts right after it.
			request[8 + loginLength] = 0;

			domainName.CopyTo(request, 9 + loginLength);
			// This NUL ends the domain name, which takes up the last byte of the array.
			request[9 + loginLength + domainName.Length] = 0;

			return request;
		}
	}
}
