namespace RALRIRO.Proxy.Client.Socks5
{
	/// <summary>
	/// Метод аутентификации, выбранный Socks5-сервером (коды протокола).
	/// </summary>
	public enum AuthenticationMethod
	{
		NoAuthenticationRequired = 0x00,
		UsernamePassword = 0x02,
		NoAcceptableMethods = 0xFF
	}
}
