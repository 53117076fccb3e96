using System.Net.Sockets;
using RALRIRO.Proxy.Exceptions;

namespace RALRIRO.Proxy.Client.Socks4
{
	/// <summary>
	/// Описывает клиента, работающего по протоколу Socks4a.
	/// </summary>
	public class Socks4aClient : Socks4Client
	{
		/// <summary>
		/// Инициализирует объект соккет-клиента.
		/// </summary>
		public Socks4aClient(ProxyCfg cfg)
			: base(cfg)
		{
		}

		/// <summary>
		/// Отправляет команду на подключение к конечному узлу.
		/// </summary>
		protected override void SendConnectToHost(NetworkStream proxy)
		{
			//Сначала пробуем отправить команду в режиме Socks4
			try {
				// The base request resolves the host through DNS; only a ProxyClientException,
				// such as a failed lookup, switches over to Socks4a.
				base.SendConnectToHost(proxy);
			}
			catch (ProxyClientException) {
				//Т.к. хост задан в виде доменного имени, нужна команда Socks4a.
                SendConnectToHost4a(proxy);
			}
		}

		/// <summary>
		/// Отправляет команду в режиме Socks4a на подключение к конечному узлу.
		/// </summary>
		private void SendConnectToHost4a(NetworkStream proxy)
		{
			//Отправляем Socks-серверу команду на подключение с DNS-расширениями.
			byte[] request = new ConnectionV4aRequest(DestinationHost, DestinationPort, ProxyConfig.Login).Encode();
			// The new request is written only after the base request failed before writing
			// anything, because the error comes from encoding and the write happens after it.
			proxy.Write(request, 0, request.Length);
		}
	}
}
