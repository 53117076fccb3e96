using System;
using RALRIRO.Proxy.Exceptions;
using Converter = RALRIRO.Proxy.Util.Converter;

namespace RALRIRO.Proxy.Client.Socks5
{
	/// <summary>
	/// Представляет запрос подключения к целевому узлу.
	/// </summary>
	public class ConnectionRequest : AbstractMessage 
	{
		/// <summary>
		/// Адрес конечного узла.
		/// </summary>
		public readonly string Host;

		/// <summary>
		/// Порт конечного узла.
		/// </summary>
		public readonly ushort Port;


		private ConnectionRequest()
		{
		}

		/// <summary>
		/// Инициализирует объект <see cref="ConnectionRequest"/>
		/// </summary>
		public ConnectionRequest(string host, ushort port) 
		{
			if (string.IsNullOrEmpty(host)) {
				throw new ArgumentNullException("host");
			}

			this.Host = host;
			this.Port = port;
		}

		/// <summary>
		/// Возвращает обработанный для передачи серверу запрос.
		/// </summary>
		/// <returns>Запрос, представленный в виде массива байтов.</returns>
		public byte[] Encode()
		{
			/*      Запрос на подключение к конечному узлу.
             *      
			 *   +------+------+----------+----------+---------------+----------+
			 *   |  1(ver)| 1(code)| 1 (резерв) |1(тип адреса)|  X (конечный узел) | 2(порт) |
			 *	 +------+------+----------+----------+---------------+----------+
			 */

			Socks5Converter converter = new Socks5Converter();
			AddressType addressType;

			byte[] buffHost = converter.AddressToBytes(Host, out addressType);
			byte[] buffPort = Converter.PortToBytes(Port);

			// 4 header bytes + address + 2 port bytes; IPv4 gives 10, and the domain "a.com" gives
			// 4 + 6 + 2 = 12.
			byte[] buffer = new byte[4 + buffHost.Length + 2];
			buffer[0] = VERSION_NUMBER; // Версия протокола
			buffer[1] = 0x01;		// Команда ("01" - подключение(connection))
			buffer[2] = 0x00;		// Зарезервированный байт
			// The enum values are written directly as the address-type byte on the wire.
			buffer[3] = (byte)(addressType);// Тип адреса конечного узла

			buffHost.CopyTo(buffer, 4);
			// In Socks5 the port follows the address, while Socks4 puts it before.
			buffPort.CopyTo(buffer, 4 + buffHost.Length);

			return buffer;
		}
	}
}
