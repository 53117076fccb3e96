using System;
using System.Runtime.Serialization;
using System.Net.Sockets;
using RALRIRO.Proxy.Client;

namespace RALRIRO.Proxy.Exceptions
{
	/// <summary>
	/// Предоставляет информацию об ошибке, связанной с использованием Proxy-клиента.
	/// </summary>
	[Serializable]
	public class ProxyClientException : System.Exception
	{
		/// <summary>
		/// Инициализирует объект класса <see cref="ProxyClientException"/>.
		/// </summary>
		/// <param name="message">Сообщение об ошибке, описывающее сбой при работе клиента.</param>
		public ProxyClientException(string message)
			: base(string.Format("PROXY ERROR: {0}", message))
		{
		}

		/// <summary>
		/// Инициализирует объект класса <see cref="ProxyClientException"/>.
		/// </summary>
		public ProxyClientException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Инициализирует объект класса <see cref="ProxyClientException"/>.
		/// </summary>
		private ProxyClientException()
		{
		}

		/// <summary>
		/// Инициализирует объект класса <see cref="ProxyClientException"/>.
		/// </summary>
		/// <param name="info">Значение <see cref="T:System.Runtime.Serialization.SerializationInfo"/>, в котором хранятся значения свойств object</param>
		/// <param name="context">Значение <see cref="T:System.Runtime.Serialization.StreamingContext"/>, в котором содержится контекстная информация о сериализации.</param>
		protected ProxyClientException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
