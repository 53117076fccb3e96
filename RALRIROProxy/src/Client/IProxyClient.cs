using System.Net.Sockets;

namespace RALRIRO.Proxy.Client
{
	/// <summary>
	/// Клиент, подключающийся к целевому узлу через Proxy-сервер.
	/// </summary>
	public interface IProxyClient
	{
		/// <summary>
		/// Выполняет подключение к целевому узлу через Proxy-сервер.
		/// </summary>
		TcpClient ConnectToHost(string destinationHost, int destinationPort);
	}
}
