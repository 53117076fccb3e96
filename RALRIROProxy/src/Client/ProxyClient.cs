using System;
using System.Net.Sockets;
using System.Threading;
using RALRIRO.Proxy.Exceptions;

namespace RALRIRO.Proxy.Client
{
	/// <summary>
	/// Описывает подключаемый к Proxy-серверу клиент.
	/// </summary>
	public abstract class ProxyClient : IProxyClient
	{
		/// <summary>
		/// Интервал проверки поступления пакета с ответом, миллисекунды.
		/// </summary>
		private const int ANSWER_CHECK_INTERVAL = 50;

		/// <summary>
		/// Таймаут ответа Proxy-сервера, миллисекунды.
		/// </summary>
		private readonly int _answer_timeout;

		/// <summary>
		/// Конфигурация подключения к Proxy-серверу.
		/// </summary>
		protected internal readonly ProxyCfg ProxyConfig;

		private string _destinationHost;

		/// <summary>
		/// Адрес узла, с которым установлено соединение.
		/// </summary>
		protected internal string DestinationHost
		{
			get
			{
				return _destinationHost;
			}
		}

		private ushort _destinationPort;

		/// <summary>
		/// Номер порта, по которому установлено соединение с узлом.
		/// </summary>
		protected internal ushort DestinationPort
		{
			get
			{
				return _destinationPort;
			}
		}

		/// <summary>
		/// Blocks construction without a configuration.
		/// </summary>
		private ProxyClient()
		{
		}

		/// <summary>
		/// Инициализирует объект proxy-клиента.
		/// </summary>
		/// <param name="cfg">Конфигурация клиента.</param>
		public ProxyClient(ProxyCfg cfg)
		{
			if (cfg == null) {
				throw new ArgumentNullException("cfg");
			}

			ProxyConfig = cfg;

			_destinationHost = string.Empty;
			// Only a placeholder until ConnectToHost sets the real port; no request is built
			// before that.
			_destinationPort = 1080;

			//Устанавливаем таймаут ответа в миллисекунды.
			_answer_timeout = cfg.AnswerTimeout * 1000;
		}

		/// <summary>
		/// Выполняет подключение "к целевому узлу через Proxy-сервер.
		/// </summary>
		/// <param name="destinationHost">Имя целевого узла, к которому необходимо установить подключение.</param>
		/// <param name="destinationPort">Порт целевого узла.</param>       
		/// <exception cref="T:RALRIRO.Proxy.Exceptions.ProxyClientException">Значение порта выходит за пределы допустимого диапазона: 0-65535.</exception>        
		/// <exception cref="T:System.ArgumentNullException">Имя целевого узла не задано.</exception>   
		public TcpClient ConnectToHost(string destinationHost, int destinationPort)
		{
			if (string.IsNullOrEmpty(destinationHost)) {
				throw new ArgumentNullException("destinationHost");
			}

			// Validation must come before the ushort cast, or a value like 70000 would wrap
			// silently to 4464.
			Util.PortValidator.Validate(destinationPort);

			// State is stored on the instance before connecting, so one client is not meant to run
			// two ConnectToHost calls at the same time.
			_destinationHost = destinationHost;
			_destinationPort = (ushort)destinationPort;

			return CreateConnection();
		}

		/// <summary>
		/// Выполняет подключение "к целевому узлу через Proxy-сервер.
		/// </summary>
		/// <exception cref="T:RALRIRO.Proxy.Exceptions.ProxyClientException">При возникновении ошибок в процессе взаимодействия с сервером.</exception>         
		protected virtual TcpClient CreateConnection()
		{
			// Each protocol subclass overrides this; the base class only supplies validation and
			// waiting.
			throw new NotImplementedException("Метод CreateConnection должен быть реализован в классах-наследниках.");
		}

		/// <summary>
		/// Ожидает ответа от прокси-сервера.
		/// </summary>
		protected void WaitForResponse(NetworkStream stream)
		{
			// Counts only the time spent sleeping, so the real wait can run past the limit; with a
			// 10 s timeout the loop throws once the counter reaches 10050 ms.
			int timeCounter = 0;

			// Returns as soon as any byte is available, so callers can't assume the whole reply
			// has arrived.
			while (!stream.DataAvailable) {
				//Пакет с ответом от Proxy-сервера еще не получен- приостанавливаем выполнение.
				Thread.Sleep(ANSWER_CHECK_INTERVAL);
				timeCounter += ANSWER_CHECK_INTERVAL;

				if (timeCounter > _answer_timeout) {
					throw new ProxyClientException(string.Format("Превышен таймаут ожидания ответа Proxy-сервера {0}:{1}.", ProxyConfig.Host, ProxyConfig.Port));
				}
			}
		}
	}
}
