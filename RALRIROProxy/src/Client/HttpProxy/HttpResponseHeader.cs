using System;
using RALRIRO.Proxy.Exceptions;

namespace RALRIRO.Proxy.Client.HttpProxy
{
	/// <summary>
	/// Описывает заголовок Http-ответа.
	/// </summary>
	public class HttpResponseHeader
	{
		private HttpResponseCode _code;

		/// <summary>
		/// Код ответа.
		/// </summary>
		public HttpResponseCode Code
		{
			get
			{
				return _code;
			}
		}


		private string _text;

		/// <summary>
		/// Текст заголовка ответа.
		/// </summary>
		public string Text
		{
			get
			{
				return _text;
			}
		}


		private HttpResponseHeader()
		{
		}

		/// <summary>
		/// Инициализирует объект <see cref="HttpResponseHeader"/>.
		/// </summary>
		/// <param name="code">Код заголовка.</param>
		/// <param name="text">Текст заголовка.</param>
		public HttpResponseHeader(HttpResponseCode code, string text)
		{
			// Text may be empty but never null, so error messages can always include it.
			if (text == null) {
				throw new ArgumentNullException("text");
			}

			_code = code;
			_text = text;
		}
	}
}
