using RALRIRO.Proxy.Exceptions;

namespace RALRIRO.Proxy.Client
{
	/// <summary>
	/// Представляет конфигурацию прокси-клиента.
	/// </summary>
	public class ProxyCfg
	{
		/// <summary>
		/// Адрес Proxy-сервера.
		/// </summary>
		public readonly string Host;

		/// <summary>
		/// Порт Proxy-сервера.
		/// </summary>
		public readonly int Port;

		/// <summary>
		/// Имя пользователя. 
		/// </summary>
		public readonly string Login;

		/// <summary>
		/// Пароль для авторизации на Proxy-сервере.
		/// </summary>
		public readonly string Password;

		private int _answerTimeout;

		/// <summary>
		/// Таймаут ожидания ответа Proxy-сервера (c).
		/// </summary>
		public int AnswerTimeout
		{
			get
			{
				return _answerTimeout;
			}
		}

		private ProxyCfg()
		{
		}

		/// <summary>
		/// Инициализирует объект <see cref="ProxyCfg"/>.
		/// </summary>
		/// <param name="host">Адрес Proxy-сервера.</param>
		/// <param name="port">Порт Proxy-сервера.</param>
		/// <param name="login">>Имя пользователя для авторизации на Proxy-сервере.</param>
		/// <param name="password">Пароль для авторизации на Proxy-сервере.</param>
		/// <param name="answerTimeout">Таймаут ожидания ответа Proxy-сервера (сек).</param>
		public ProxyCfg(string host, int port, string login, string password, int answerTimeout)
		{
			Host = host;
			Port = port;
			// Login and Password may be null; the request encoders treat a null login as an empty
			// user id.
			Login = login;
			Password = password;
			_answerTimeout = answerTimeout;

			// Validation runs after every field is assigned, because it reads the fields rather
			// than the parameters.
			Validate();
		}

		/// <summary>
		/// Проверяет корректность значений настроек.
		/// </summary>
		private void Validate()
		{
			ValidateHost();
			Util.PortValidator.Validate(Port);
			ValidateAnswerTimeout();
		}


		/// <summary>
		/// Проверяет корректность значения адреса узла.
		/// </summary>
		private void ValidateHost()
		{
			// Only null or empty is rejected; the host is not checked any further.
			if (string.IsNullOrEmpty(Host)) {
				throw new ProxyClientException("Адрес прокси-сервера должен быть указан.");
			}
		}

		/// <summary>
		/// Проверяет корректность значения.
		/// </summary>
		private void ValidateAnswerTimeout()
		{
			// Out-of-range timeouts are clamped rather than rejected: 0 becomes 1 and 45 becomes
			// 30 seconds.
			if (_answerTimeout < 1) {
				_answerTimeout = 1;
				return;
			}

			if (_answerTimeout > 30) {
				_answerTimeout = 30;
				return;
			}
		}
	}
}
