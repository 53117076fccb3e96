using System;
using System.Net.Sockets;
using System.Text;
using RALRIRO.Proxy.Exceptions;

namespace RALRIRO.Proxy.Client.Socks5
{
	/// <summary>
	/// Описывает клиента, работающего по протоколу Socks5.
	/// </summary>
	public class Socks5Client : ProxyClient
	{
		/// <summary>
		/// Номер версии подпротокола аутентификации по имени и паролю.
		/// </summary>
		private const byte USERNAME_PASSWORD_VERSION = 1;

		/// <summary>
		/// Инициализирует объект соккет-клиента.
		/// </summary>
		public Socks5Client(ProxyCfg cfg)
			: base(cfg)
		{
		}

		/// <summary>
		/// Выполняет подключение к целевому узлу через Socks5-proxy сервер.
		/// </summary>
		/// <exception cref="T:RALRIRO.Proxy.Exceptions.ProxyClientException">При возникновении ошибок в процессе взаимодействия с сервером.</exception>
		protected override TcpClient CreateConnection()
		{
			TcpClient client = new TcpClient();

			/*
			 *    1.		"Клиент" -> методы аутентификации -> "Socks5-сервер" -> выбранный метод -> "Клиент".
			 *    2.		(метод 0x02) "Клиент" -> имя и пароль -> "Socks5-сервер" -> статус -> "Клиент".
			 *    3.		"Клиент" -> запрос подключения -> "Socks5-сервер" -> ответ о подключении -> "Клиент".
			 */

			try {
				client.Connect(ProxyConfig.Host, ProxyConfig.Port);
				NetworkStream proxyStream = client.GetStream();

				SendAuthenticationMethods(proxyStream);
				WaitForResponse(proxyStream);
				AuthenticationMethod method = new AuthenticationMethodResponse(ReadResponse(proxyStream, AuthenticationMethodResponse.RESPONSE_LENGTH)).Decode();

				if (method == AuthenticationMethod.UsernamePassword && !string.IsNullOrEmpty(ProxyConfig.Login)) {
					Authenticate(proxyStream);
				}
				else if (method != AuthenticationMethod.NoAuthenticationRequired) {
					throw new ProxyClientException(string.Format("Proxy SOCKS5 сервер {0}:{1} не принял предложенные методы аутентификации (ответ: {2}).",
						ProxyConfig.Host, ProxyConfig.Port, method));
				}

				byte[] request = new ConnectionRequest(DestinationHost, DestinationPort).Encode();
				proxyStream.Write(request, 0, request.Length);
				WaitForResponse(proxyStream);
				HandleResponse(proxyStream);

				return client;
			}
			catch {
				// A failed handshake closes the connection to the proxy.
				client.Close();
				throw;
			}
		}

		/// <summary>
		/// Отправляет список методов аутентификации: без аутентификации и, если задан логин, имя/пароль.
		/// </summary>
		private void SendAuthenticationMethods(NetworkStream proxy)
		{
			// +-----+----------+----------+
			// | VER | NMETHODS | METHODS  |
			// +-----+----------+----------+
			byte[] request = string.IsNullOrEmpty(ProxyConfig.Login)
				? new byte[] { AbstractMessage.VERSION_NUMBER, 1, (byte)AuthenticationMethod.NoAuthenticationRequired }
				: new byte[] { AbstractMessage.VERSION_NUMBER, 2, (byte)AuthenticationMethod.NoAuthenticationRequired, (byte)AuthenticationMethod.UsernamePassword };
			proxy.Write(request, 0, request.Length);
		}

		/// <summary>
		/// Проходит аутентификацию по имени и паролю (RFC 1929).
		/// </summary>
		private void Authenticate(NetworkStream proxy)
		{
			// +-----+------+-------+------+--------+
			// | VER | ULEN | UNAME | PLEN | PASSWD |
			// +-----+------+-------+------+--------+
			byte[] login = Encoding.ASCII.GetBytes(ProxyConfig.Login);
			byte[] password = Encoding.ASCII.GetBytes(ProxyConfig.Password ?? string.Empty);
			byte[] request = new byte[3 + login.Length + password.Length];
			request[0] = USERNAME_PASSWORD_VERSION;
			request[1] = System.Convert.ToByte(login.Length);
			login.CopyTo(request, 2);
			request[2 + login.Length] = System.Convert.ToByte(password.Length);
			password.CopyTo(request, 3 + login.Length);
			proxy.Write(request, 0, request.Length);

			WaitForResponse(proxy);
			// Reply: VER, STATUS; status 0 is success.
			byte[] response = ReadResponse(proxy, 2);
			if (response[1] != 0) {
				throw new ProxyClientException(string.Format("Proxy SOCKS5 сервер {0}:{1} отклонил имя пользователя или пароль (статус {2}).",
					ProxyConfig.Host, ProxyConfig.Port, response[1]));
			}
		}

		/// <summary>
		/// Читает ответ на запрос подключения целиком (вместе с адресом узла) и проверяет его статус.
		/// </summary>
		private void HandleResponse(NetworkStream proxy)
		{
			// +-----+-----+-------+------+----------+----------+
			// | VER | REP |  RSV  | ATYP | BND.ADDR | BND.PORT |
			// +-----+-----+-------+------+----------+----------+
			byte[] header = ReadResponse(proxy, 4);
			Socks5ServerResponse response = new ConnectionResponse(header).Decode();

			if (response != Socks5ServerResponse.Succeeded) {
				throw new ProxyClientException(string.Format(
					"Установить подключение к хосту {0}:{1} через proxy SOCKS5 сервер {2}:{3} не удалось.\r\n Ответ сервера: {4}.",
					DestinationHost, DestinationPort, ProxyConfig.Host, ProxyConfig.Port, response));
			}

			// The bound address is read off the stream so that it does not reach the caller as data.
			int addressLength;
			switch ((AddressType)header[3]) {
				case AddressType.IPv4 :
					addressLength = 4;
					break;

				case AddressType.IPv6 :
					addressLength = 16;
					break;

				case AddressType.DomainName :
					addressLength = ReadResponse(proxy, 1)[0];
					break;

				default :
					throw new ProxyClientException(string.Format("В ответе proxy-сервера указан неизвестный тип адреса: {0}.", header[3]));
			}
			ReadResponse(proxy, addressLength + 2);
		}

		/// <summary>
		/// Читает из потока ровно <paramref name="length"/> байт.
		/// </summary>
		private byte[] ReadResponse(NetworkStream proxy, int length)
		{
			byte[] buffer = new byte[length];
			int offset = 0;
			while (offset < length) {
				int count = proxy.Read(buffer, offset, length - offset);
				if (count == 0) {
					throw new ProxyClientException(string.Format("Proxy-сервер {0}:{1} закрыл соединение до окончания ответа.", ProxyConfig.Host, ProxyConfig.Port));
				}
				offset += count;
			}
			return buffer;
		}
	}
}
