using System.Net.Sockets;
using System.Text;
using RALRIRO.Proxy.Exceptions;

namespace RALRIRO.Proxy.Client.HttpProxy
{
	/// <summary>
	/// Описывает клиентское соединение с сервером Proxy HTTP.
	/// </summary>
	public class HttpProxyClient : ProxyClient
	{
		/// <summary>
		/// Инициализирует объект Proxy-клиента.
		/// </summary>
		public HttpProxyClient(ProxyCfg cfg)
			: base(cfg)
		{
		}

		/// <summary>
		/// Выполняет подключение к целевому узлу через HTTP Proxy-сервер.
		/// </summary>
		/// <exception cref="T:RALRIRO.Proxy.Exceptions.ProxyClientException">При возникновении ошибок в процессе взаимодействия с сервером.</exception>         
		protected override TcpClient CreateConnection()
		{
			TcpClient client = new TcpClient();

			/*                 Диаграммы взаимодействия клиента с Http Proxy-сервером.

			 *  Подключение к целевому узлу через Proxy-сервер.
		
			 1.		"Клиент" -> TCP-запрос подключения -> "Proxy-сервиер".
			 2.		"Proxy-сервиер" -> TCP-запрос подключения -> "Целевой узел".
			 ==
			 3.		"Целевой узел" -> TCP-ответ  -> "Proxy-сервиер".
			 4.		"Proxy-сервиер" -> Ответ о подключении -> "Клиент".

			 */

			try {
				//Подключаемся к Http Proxy-серверу.
				client.Connect(ProxyConfig.Host, ProxyConfig.Port);
				NetworkStream proxyStream = client.GetStream();

				//Отправляем ему команду на подключение (т.е. на создание в свою очередь соединения с указанным узлом).
				SendConnectToHost(proxyStream);

				//Ожидаем ответа от Proxy-сервера.
				WaitForResponse(proxyStream);
 
				//Обрабатываем ответ Proxy-сервера
				HandleResponse(proxyStream, client.ReceiveBufferSize);

				return client;
			}
			catch {
				// A failed handshake closes the connection to the proxy.
				client.Close();
				throw;
			}
		}

		/// <summary>
		/// Отправляет серверу команду на установление соединения с узлом.
		/// </summary>
		protected void SendConnectToHost(NetworkStream proxy)
		{
			//Отправляем пакет на подключение.
			byte[] request = new HttpProxyConnectionRequest(DestinationHost, DestinationPort).Encode();
			// DestinationPort is already in range, so the request's own port check cannot fail
			// here.
			proxy.Write(request, 0, request.Length);
		}


		/// <summary>
		/// Обрабатывает ответ сервера.
		/// </summary>
		private void HandleResponse(NetworkStream proxy, int receiveBufferSize)
		{
			//Выделяем буфер под получение ответа.
			byte[] buffer = new byte[receiveBufferSize];
			StringBuilder responseHeader = new StringBuilder();		
			int readedcount = 0;

			do {
				// On a closed connection Read returns 0 and the loop ends with whatever was
				// collected.
				readedcount = proxy.Read(buffer, 0, receiveBufferSize);
				// Decoding each chunk separately can split a multibyte UTF-8 character that sits
				// on a chunk boundary.
				responseHeader.Append(Encoding.UTF8.GetString(buffer, 0, readedcount));
			} while (proxy.DataAvailable);

			//Декодируем пришедший ответ.
			HttpResponseHeader response;

			try {
				response = new HttpProxyResponse(responseHeader.ToString()).DecodeResponseHeader();
			}
			catch (ProxyClientException ex) {
				// Wraps the parse error with the proxy address; this overload leaves out the
				// "PROXY ERROR" prefix.
				throw new ProxyClientException(
					string.Format("Ошибка обработки ответа прокси сервера {0}:{1}.\r\n {2}", ProxyConfig.Host, ProxyConfig.Port, ex.Message), ex);
			}

			//Проверяем код состояния ответа.
			if (response.Code != HttpResponseCode.OK) {
				//Подключение не прошло, обрабатываем ошибку.
				HandleProxyResponseError(response);
			}
		}

		/// <summary>
		/// Обрабатывает ошибку ответа .
		/// </summary>
		private void HandleProxyResponseError(HttpResponseHeader responseHeader)
		{
			string responseCodeMessage;
			switch (responseHeader.Code) {
				case HttpResponseCode.None :
					responseCodeMessage = string.Format(
						"Прокси сервер {0}:{1} не смог вернуть распознаваемый код ответа.\r\n Заголовок ответа: {2}.",
						ProxyConfig.Host, ProxyConfig.Port, responseHeader.Text);
					break;
				
				case HttpResponseCode.BadGateway :
					responseCodeMessage = string.Format(
						"Код ответа прокси сервера {0}:{1} Bad Gateway (502).\r\n Если прокси сервером является Microsoft ISA, пожалуйста ознакомтесь с решением Q283284.\r\n Заголовок ответа: {2}.",
						ProxyConfig.Host, ProxyConfig.Port, responseHeader.Text);
					break;

				default :
					responseCodeMessage = string.Format(
						"Код ответа прокси сервера {0}:{1} ошибка: {2}.\r\n Заголовок ответа: {3}.",
						ProxyConfig.Host, ProxyConfig.Port, responseHeader.Code, responseHeader.Text);
					break;
			}

			// Always throws, so HandleResponse returns only for a 200 reply.
			throw new ProxyClientException(responseCodeMessage);
		}
	}
}
