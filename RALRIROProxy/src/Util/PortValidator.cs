using RALRIRO.Proxy.Exceptions;

namespace RALRIRO.Proxy.Util
{
	/// <summary>
	/// Предоставляет проверку валидности значения порта.
	/// </summary>
	public static class PortValidator
	{
		/// <summary>
		/// Проверяет, является ли заданный порт корректным.
		/// </summary>
		/// <param name="port">Проверяемый порт TCP.</param>
		public static void Validate(int port)
		{
			// Port 0 is accepted as valid.
			if (port < 0 || port > 65535) {
				throw new ProxyClientException(string.Format("Значение порта должно быть в диапазоне от {0} до {1}.", 0, 65535));
			}
		}
	}
}
