namespace RALRIRO.Proxy.Client.Socks4
{
	/// <summary>
	/// Код ответа Socks4-сервера на запрос подключения (второй байт ответа).
	/// </summary>
	public enum Socks4ServerResponse
	{
		RequestGranted = 0x5A,
		RequestRejectedOrFailed = 0x5B,
		RequestFailedCannotConnectToIdentd = 0x5C,
		RequestRejectedDifferentUserId = 0x5D
	}
}
