using System;
using System.Net.Sockets;
using Converter = RALRIRO.Proxy.Util.Converter;

namespace RALRIRO.Proxy.Client.Socks4
{
	/// <summary>
	/// Описывает клиента, работающего по протоколу Socks4.
	/// </summary>
	public class Socks4Client : ProxyClient
	{
		/// <summary>
		/// Номер версии протокола.
		/// </summary>
		public const byte VERSION_NUMBER = 4;

		/// <summary>
		/// Инициализирует объект соккет-клиента.
		/// </summary>
		public Socks4Client(ProxyCfg cfg)
			: base(cfg)
		{
		}

		/// <summary>
		/// Выполняет подключение "к целевому узлу через Socks4-proxy сервер.
		/// </summary>
		/// <exception cref="T:RALRIRO.Proxy.Exceptions.ProxyClientException">При возникновении ошибок в процессе взаимодействия с сервером.</exception>         
		protected override TcpClient CreateConnection()
		{
			TcpClient client = new TcpClient();

			/*     
			 *                                   Подключение "к целевому узлу через Socks4-proxy сервер.

			 *		 
			 *    1.		"Клиент" -> TCP-запрос подключения -> "Socks4-сервиер".
			 * 
			 *	  2.		"Socks4-сервиер" -> TCP-запрос подключения -> "Целевой узел".
			 * ==
			 *	  3.		"Целевой узел" -> TCP-ответ подключения -> "Socks4-сервиер".
			 * 
			 *    4.		"Socks4-сервиер" -> Ответ о подключении -> "Клиент".
			 */

			try {
				//Подключаемся к Socks-серверу.
				client.Connect(ProxyConfig.Host, ProxyConfig.Port);
				NetworkStream proxyStream = client.GetStream();

				//Отправляем Socks-серверу команду на подключение (т.е. на создание в свою очередь соединения с указанным узлом).
				SendConnectToHost(proxyStream);

				//Ожидаем ответа от Socks-сервера.
				WaitForResponse(proxyStream);
 
				//Обрабатываем ответ Proxy-сервера
				HandleResponse(proxyStream);

				//Возвращаем готовый к работе объект подключения к узлу.
				return client;
			}
			catch {
				// A failed handshake closes the connection to the proxy.
				client.Close();
				throw;
			}
		}

		/// <summary>
		/// Отправляет команду на подключение к конечному узлу.
		/// </summary>
		protected virtual void SendConnectToHost(NetworkStream proxy)
		{
			// A domain name is resolved locally here; in the Socks4a subclass a failed resolution
			// raises ProxyClientException and sends a different request.
			byte[] request = new ConnectionV4Request(DestinationHost, DestinationPort, ProxyConfig.Login).Encode();
			proxy.Write(request, 0, request.Length);
		}

		/// <summary>
		/// Обрабатывает ответ от Socks4-сервера.
		/// </summary>
		private void HandleResponse(NetworkStream proxy)
		{
			//Выделяем буфер под заголовок ответа.
			byte[] buffer = new byte[8];		
			// Reads once and ignores the returned count, so a reply split over several packets
			// leaves the buffer partly zero and is decoded from that.
			proxy.Read(buffer, 0, 8);

			//Декодируем пришедший ответ.
			Socks4ServerResponse response = new ConnectionResponse(buffer).Decode();

			//Проверяем статус подключения.
			if (response != Socks4ServerResponse.RequestGranted) {//Не получилось, обрабатываем ошибку.
				// Always throws, so when this method returns the connection is granted.
				HandleProxyResponseError(response);
			}
		}

		/// <summary>
		/// Обрабатывает ошибку ответа Socks4-сервера.
		/// </summary>
		private void HandleProxyResponseError(Socks4ServerResponse responseCode)
		{
			string responseCodeMessage;
			switch (responseCode) {
				case Socks4ServerResponse.RequestRejectedOrFailed :
					responseCodeMessage = "Запрос отклонен или ошибочен";
					break;

				case Socks4ServerResponse.RequestFailedCannotConnectToIdentd :
					responseCodeMessage = "Запрос не удался - не запущен Identd сервер";
					break;

				case Socks4ServerResponse.RequestRejectedDifferentUserId :
					responseCodeMessage = "Запрос отклонен - указанный в запросе user-id не подтвержден Identd сервером";
					break;

				default :
					responseCodeMessage = string.Format("Получен неизвестный код ответа от proxy-сервера: {0}", responseCode);
					break;
			}

			throw new Exceptions.ProxyClientException(string.Format(
				"Установить подключение к хосту {0}:{1} через proxy SOCKS4 сервер {2}:{3} не удалось.\r\n Ответ сервера: {4}.",
				DestinationHost, DestinationPort, ProxyConfig.Host, ProxyConfig.Port, responseCodeMessage));
		}
	}
}
