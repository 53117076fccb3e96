namespace RALRIRO.Proxy
{
	/// <summary>
	/// Протокол Proxy-сервера, через который устанавливается подключение.
	/// </summary>
	public enum ProxyType
	{
		Http,
		Socks4,
		Socks4a,
		Socks5
	}
}
