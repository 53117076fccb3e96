using System;
using RALRIRO.Proxy.Exceptions;

namespace RALRIRO.Proxy.Client.Socks5
{
	/// <summary>
	/// Представляет ответ сервера на запрос подключения к целевому узлу.
	/// </summary>
	public class ConnectionResponse : AbstractMessage 
	{
		/// <summary>
		/// Значение пакета ответа в байтах.
		/// </summary>
		public readonly byte[] Response;
	
		private ConnectionResponse()
		{
		}

		/// <summary>
		/// Инициализирует объект <see cref="ConnectionResponse"/>.
		/// </summary>
		/// <param name="response">Ответ сервера в виде массива байтов.</param>
		public ConnectionResponse(byte[] response)
		{
			if (response == null) {
				throw new ArgumentNullException("response");
			}

			// Only the version and status bytes are needed, so longer replies are accepted and the
			// bound address that follows is ignored.
			if (response.Length < 2) {
				throw new ProxyClientException("Длина переданного ответа сервера не соответствует ожидаемой.");
			}

			this.Response = response;
		}

		/// <summary>
		/// Преобразует ответ сервера в значение <see cref="Socks5ServerResponse"/>.
		/// </summary>
		/// <returns>Статус ответа сервера.</returns>
		public Socks5ServerResponse Decode()
		{
			CheckResponseVersion(Response[0]);
			// Any byte value is cast, including ones with no named enum member.
			return (Socks5ServerResponse)Response[1];
		}
	}
}
