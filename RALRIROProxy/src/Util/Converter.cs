using System;
using System.Net;
using RALRIRO.Proxy.Exceptions;

namespace RALRIRO.Proxy.Util
{
	/// <summary>
	/// Предоставляет вспомогательные методы, необходимые для преобразования различных типов в массивы байтов и обратно.
	/// </summary>
	public static class Converter
	{
		/// <summary>
		/// Полчает порт в байтовом представлении.
		/// </summary>
		/// <param name="port">Порт.</param>
		/// <returns> Массивы байтов для указанного порта.</returns>
		public static byte[] PortToBytes(int port)
		{
			PortValidator.Validate(port);

			byte[] buffer = new byte[2];
			// Big-endian order as the network expects: port 1080 gives bytes 4 and 56.
			buffer[0] = System.Convert.ToByte(port / 256);
			buffer[1] = System.Convert.ToByte(port % 256);

			return buffer;
		}

		/// <summary>
		/// Преобразует IP-адрес или имя хоста к массиву байтов.
		/// </summary>
		public static byte[] IpAddressToBytes(string host)
		{
			return IpAddressToBytes(host, new HostToAddressConverter());
		}


		/// <summary>
		/// Преобразует заданный в строковом виде IP-адрес или имя хоста в представление массива байтов,
		/// используя при этом указанный конвертер.
		/// </summary>
		public static byte[] IpAddressToBytes(string host, IHostToAddressConverter converter)
		{
			if (string.IsNullOrEmpty(host)) {
				throw new ArgumentNullException("host");
			}

			IPAddress address;
			if (!IPAddress.TryParse(host, out address)) {
				//Значит задан адрес в виде доменного имени,необходимо выполнить DNS-разрешение.
				try {
					// Any exception from the converter is wrapped, which is what lets Socks4a fall
					// back on a failed lookup.
					address = converter.Convert(host);
				}
				catch (Exception ex) {
					throw new ProxyClientException(string.Format("Ошибка DNS-разрешения имени хоста {0}.", host), ex);
				}
			}

			// Returns 16 bytes for IPv6; callers that expect IPv4 must make sure the address
			// family fits.
			return address.GetAddressBytes();
		}
	}
}
