using System;
using RALRIRO.Proxy.Client.HttpProxy;
using RALRIRO.Proxy.Client.Socks4;
using RALRIRO.Proxy.Client.Socks5;

namespace RALRIRO.Proxy.Client
{
	/// <summary>
	/// Создает Proxy-клиента для заданного протокола.
	/// </summary>
	public class ProxyClientFactory
	{
		/// <summary>
		/// Возвращает Proxy-клиента протокола <paramref name="type"/> с конфигурацией <paramref name="cfg"/>.
		/// </summary>
		public IProxyClient CreateProxyClient(ProxyCfg cfg, ProxyType type)
		{
			switch (type) {
				case ProxyType.Http :
					return new HttpProxyClient(cfg);

				case ProxyType.Socks4 :
					return new Socks4Client(cfg);

				case ProxyType.Socks4a :
					return new Socks4aClient(cfg);

				case ProxyType.Socks5 :
					return new Socks5Client(cfg);

				default :
					throw new ArgumentOutOfRangeException("type");
			}
		}
	}
}
