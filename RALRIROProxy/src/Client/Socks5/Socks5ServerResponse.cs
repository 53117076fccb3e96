namespace RALRIRO.Proxy.Client.Socks5
{
	/// <summary>
	/// Код ответа Socks5-сервера на запрос подключения (поле REP).
	/// </summary>
	public enum Socks5ServerResponse
	{
		Succeeded = 0x00,
		GeneralFailure = 0x01,
		ConnectionNotAllowedByRuleset = 0x02,
		NetworkUnreachable = 0x03,
		HostUnreachable = 0x04,
		ConnectionRefused = 0x05,
		TtlExpired = 0x06,
		CommandNotSupported = 0x07,
		AddressTypeNotSupported = 0x08
	}
}
