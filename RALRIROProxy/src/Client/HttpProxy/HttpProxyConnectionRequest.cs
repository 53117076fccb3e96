using System;
using System.Text;
using RALRIRO.Proxy.Exceptions;
using RALRIRO.Proxy.Util;

namespace RALRIRO.Proxy.Client.HttpProxy
{
	/// <summary>
	/// Описывает предзанчение и структуру запроса подключения к серверу Http.
	/// </summary>
	public class HttpProxyConnectionRequest
	{
		/// <summary>
		/// Команда подключения к серверу Proxy.
		/// </summary>
		public const string CONNECTION_COMMAND = "CONNECT {0}:{1} HTTP/1.0\r\n\r\n";

		/// <summary>
		/// Текст запроса на подключение.
		/// </summary>
		public readonly string CommandText;

		private HttpProxyConnectionRequest()
		{
		}

		/// <summary>
		/// Создает запрос подключения.
		/// </summary>
		/// <param name="host">Конечный узел.</param>
		/// <param name="port">Порт конечного узла.</param>
		public HttpProxyConnectionRequest(string host, int port)
		{
			if (string.IsNullOrEmpty(host)) {
				throw new ArgumentNullException("host");
			}

			PortValidator.Validate(port);

			// HTTP/1.0 with no headers and an empty line at the end; with host "example.org" and
			// port 443 it sends "CONNECT example.org:443 HTTP/1.0" followed by CRLF CRLF.
			CommandText = string.Format(CONNECTION_COMMAND, host, port);
		}


		/// <summary>
		/// Возвращает обработанный для передачи серверу запрос.
		/// </summary>
		/// <returns></returns>
		public byte[] Encode()
		{
			// ASCII turns non-ASCII characters in the host into '?', so an internationalised name
			// has to be given in ASCII form already.
			return Encoding.ASCII.GetBytes(CommandText);
		}
	}
}
