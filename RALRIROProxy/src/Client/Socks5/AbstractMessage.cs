using RALRIRO.Proxy.Exceptions;

namespace RALRIRO.Proxy.Client.Socks5
{
	/// <summary>
	/// Предоставляет базовый функционал для сообщений протокола Socks5.
	/// </summary>
	public abstract class AbstractMessage
	{
		/// <summary>
		/// Номер версии протокола.
		/// </summary>
		public const byte VERSION_NUMBER = 5;

		/// <summary>
		/// Проверяет версию протокола в ответе сервера.
		/// </summary>
		/// <param name="version">Проверяемое значение.</param>
		protected void CheckResponseVersion(byte version)
		{
			// Every Socks5 reply starts with the version byte; any value other than 5 means the
			// peer isn't speaking Socks5.
			if (version != VERSION_NUMBER) {
				throw new ProxyClientException(string.Format("В ответе proxy-сервера указана неподдерживаемая версия протокола : {0}. Ожидалась версия {1}.", version, VERSION_NUMBER));
			}		
		}

		/// <summary>
		/// Инициализирует объект сообщения.
		/// </summary>
		protected AbstractMessage()
		{
		}
	}
}
