using System;
using RALRIRO.Proxy.Exceptions;

namespace RALRIRO.Proxy.Client.HttpProxy
{
	/// <summary>
	/// Разбирает ответ Http Proxy-сервера на запрос подключения.
	/// </summary>
	public class HttpProxyResponse
	{
		private readonly string _responseText;

		/// <summary>
		/// Инициализирует объект <see cref="HttpProxyResponse"/>.
		/// </summary>
		/// <param name="responseText">Текст ответа сервера.</param>
		public HttpProxyResponse(string responseText)
		{
			_responseText = responseText;
		}

		/// <summary>
		/// Разбирает строку состояния ответа ("HTTP/1.x код текст").
		/// </summary>
		/// <exception cref="T:RALRIRO.Proxy.Exceptions.ProxyClientException">Ответ не является ответом HTTP.</exception>
		public HttpResponseHeader DecodeResponseHeader()
		{
			if (string.IsNullOrEmpty(_responseText) || !_responseText.StartsWith("HTTP/", StringComparison.OrdinalIgnoreCase)) {
				throw new ProxyClientException(string.Format("Ответ не является ответом HTTP: {0}", _responseText));
			}

			// The header ends at the first empty line; only the status line is parsed.
			int headerEnd = _responseText.IndexOf("\r\n\r\n", StringComparison.Ordinal);
			string header = headerEnd < 0 ? _responseText.TrimEnd() : _responseText.Substring(0, headerEnd);
			string statusLine = header.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)[0];
			string[] parts = statusLine.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);

			int code;
			if (parts.Length < 2 || !int.TryParse(parts[1], out code)) {
				throw new ProxyClientException(string.Format("Строка состояния ответа HTTP не содержит кода: {0}", statusLine));
			}

			HttpResponseCode responseCode = Enum.IsDefined(typeof(HttpResponseCode), code) ? (HttpResponseCode)code : HttpResponseCode.None;
			return new HttpResponseHeader(responseCode, header);
		}
	}
}
