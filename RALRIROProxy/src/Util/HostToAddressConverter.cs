using System;
using System.Net;

namespace RALRIRO.Proxy.Util
{
	/// <summary>
	/// Экземпляр <see cref="T:RALRIRO.Proxy.Util.IHostToAddressConverter"/> используемый по-умолчанию для преобразования имени хоста.
	/// Выполняет преобразование, используя <see cref="T:System.Net.Dns" />, возвращая первый ip-адрес найденный в DNS.
	/// </summary>
	internal class HostToAddressConverter : IHostToAddressConverter
	{
		/// <summary>
		/// Выполняет преобразование имени хоста в ip-адрес.
		/// </summary>
		/// <param name="hostName">Имя хоста для преобразования.</param>
		/// <returns>Возвращает <see cref="T:System.Net.IPAddress"/>, разрешенный из заданного имени хоста.</returns>
		public IPAddress Convert(string hostName)
		{
			// Takes the first address of any family, so it can be IPv6; an empty list throws,
			// which the caller wraps as a DNS error.
			return Dns.GetHostEntry(hostName).AddressList[0];
		}
	}
}
