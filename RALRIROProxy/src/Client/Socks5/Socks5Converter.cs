using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using RALRIRO.Proxy.Exceptions;

namespace RALRIRO.Proxy.Client.Socks5
{
	/// <summary>
	/// Преобразует адрес до вида, совместимого с Socks.
	/// </summary>
	internal class Socks5Converter
	{
		/// <summary>
		/// Приводит IP-адрес или имя хоста к массиву байтов.
		/// </summary>
		/// <param name="host">IP-адрес или имя хоста.</param>
		/// <param name="addressType">Тип адреса хоста.</param>
		/// <returns> Адрес хоста, представленный массивом байтов.</returns>
		internal byte[] AddressToBytes(string host, out AddressType addressType)
		{
			if (string.IsNullOrEmpty(host)) {
				throw new ArgumentNullException("host");
			}

			addressType = GetHostAddressType(host);

			switch (addressType) {
				case AddressType.IPv4 :
				case AddressType.IPv6 :
					// IPv4 gives 4 bytes, IPv6 gives 16; the matching address-type byte tells the
					// server which length to expect.
					return IPAddress.Parse(host).GetAddressBytes();

				default :
					//Считаем, что имя хоста содержит до 255 символов
					byte[] buffHost = new byte[host.Length + 1];
					// The length-prefix byte is why a name can't exceed 255 characters;
					// Convert.ToByte throws OverflowException on longer names.
					buffHost[0] = System.Convert.ToByte(host.Length);
					// The length prefix counts characters, so this is only correct when every
					// character is ASCII and maps to one byte.
					Encoding.ASCII.GetBytes(host).CopyTo(buffHost, 1);

					return buffHost;
			}
		}

		/// <summary>
		/// Определяет тип адреса хоста.
		/// </summary>
		private AddressType GetHostAddressType(string host)
		{
			IPAddress address;

			// Any string that does not parse as an IP literal goes to the server as a domain name
			// and is not resolved locally.
			if (!IPAddress.TryParse(host, out address)) {
				return AddressType.DomainName;
			}

			switch (address.AddressFamily) {
				case AddressFamily.InterNetwork :
					return AddressType.IPv4;

				case AddressFamily.InterNetworkV6 :
					return AddressType.IPv6;

				default : {
					throw new ProxyClientException(string.Format("Тип адреса {0} хоста {1} не поддерживается.\r\nПоддерживаются только InterNetwork (IPv4) и InterNetworkV6 (IPv6).", address.AddressFamily, host));
				}
			}
		}
	}
}
