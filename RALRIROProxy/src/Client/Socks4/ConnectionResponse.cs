namespace RALRIRO.Proxy.Client.Socks4
{
	/// <summary>
	/// Представляет ответ Socks4-сервера на запрос подключения к целевому узлу.
	/// </summary>
	//
	// +----+----+------+------+
	// | VN | CD | PORT | IP   |
	// +----+----+------+------+
	// | 1  | 1  |  2   |  4   |
	// +----+----+------+------+
	//
	public class ConnectionResponse
	{
		private readonly byte[] _response;

		/// <summary>
		/// Инициализирует объект <see cref="ConnectionResponse"/>.
		/// </summary>
		/// <param name="response">Ответ сервера в виде массива байтов.</param>
		public ConnectionResponse(byte[] response)
		{
			_response = response;
		}

		/// <summary>
		/// Преобразует ответ сервера в значение <see cref="Socks4ServerResponse"/>.
		/// </summary>
		public Socks4ServerResponse Decode()
		{
			return (Socks4ServerResponse)_response[1];
		}
	}
}
