using System.Net;

namespace RALRIRO.Proxy.Util
{
	/// <summary>
	/// Преобразует имя хоста в ip-адрес (подключаемое DNS-разрешение).
	/// </summary>
	public interface IHostToAddressConverter
	{
		/// <summary>
		/// Выполняет преобразование имени хоста в ip-адрес.
		/// </summary>
		IPAddress Convert(string hostName);
	}
}
