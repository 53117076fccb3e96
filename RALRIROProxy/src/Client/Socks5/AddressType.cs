namespace RALRIRO.Proxy.Client.Socks5
{
	/// <summary>
	/// Тип адреса узла в сообщениях Socks5 (значения передаются как байт ATYP).
	/// </summary>
	internal enum AddressType
	{
		IPv4 = 0x01,
		DomainName = 0x03,
		IPv6 = 0x04
	}
}
