using System;
using RALRIRO.Proxy.Exceptions;

namespace RALRIRO.Proxy.Client.Socks5
{
	/// <summary>
	/// Представляет ответ сервера, выбранный метод аутентификации. 
	/// </summary>
	//          (METHOD)         
	//
	// +----+--------+
	// |VER | METHOD |
	// +----+--------+
	// | 1  |  1     |
	// +----+--------+
	// 
	public class AuthenticationMethodResponse : AbstractMessage 
	{
		/// <summary>
		/// Размер ответа.
		/// </summary>
		public const byte RESPONSE_LENGTH = 2;

		/// <summary>
		/// Значение пакета ответа в байтах.
		/// </summary>
		public readonly byte[] Response;

		private AuthenticationMethodResponse()
		{
		}

		/// <summary>
		/// Инициализирует объект <see cref="AuthenticationMethodResponse"/>.
		/// </summary>
		/// <param name="response">Ответ сервера в виде массива байтов.</param>
		public AuthenticationMethodResponse(byte[] response)
		{
			if (response == null) {
				throw new ArgumentNullException("response");
			}

			if (response.Length != RESPONSE_LENGTH) {
				throw new ProxyClientException(string.Format("Размер массива должен равняться {0} байта", RESPONSE_LENGTH));
			}

			this.Response = response;
		}

		/// <summary>
		/// Преобразует ответ сервера в значение <see cref="AuthenticationMethod"/>.
		/// </summary>
		/// <returns>Метод аутентификации.</returns>
		public AuthenticationMethod Decode()
		{
			CheckResponseVersion(Response[0]);

			byte method = Response[1];
			CheckMethod(method);

			return (AuthenticationMethod)method;
		}

		private static void CheckMethod(byte method)
		{
			if (method == 0x01) {
				throw new ProxyClientException("Указан неподдерживаемый метод аутентификации GssApi.");
			}
			
			// Codes 0x03 to 0x7F are rejected; 0x00 and 0x02 pass.
			if (2 < method && method < 0x80) {
				throw new ProxyClientException(string.Format("Указан неподдерживаемый метод аутентификации в ответе proxy-сервера: {0}. Этот код из диапазона, используемого IANA.", method));
			}

			// Codes 0x80 to 0xFE are rejected; 0xFF is allowed through as the "no acceptable
			// method" answer.
			if (0x7F < method && method < 0xFF) {
				throw new ProxyClientException(string.Format("Указан неподдерживаемый метод аутентификации в ответе proxy-сервера: {0}. Этот код из зарезервированного диапазона.", method));
			}
		}
	}
}
