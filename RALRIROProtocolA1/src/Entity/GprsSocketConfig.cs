using System;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Настройки Socket GPRS (команды 52, 62, 72, 82).
    /// </summary>
    public class GprsSocketConfig : CommonDescription
    {
        /// <summary>Сервер (20).</summary>
        public String Server { get; set; } = String.Empty;

        /// <summary>Порт.</summary>
        public ushort Port { get; set; }

        /// <summary>
        /// Проверяет длину имени сервера.
        /// </summary>
        /// <param name="errorMessage">Сообщение об ошибке.</param>
        /// <returns>True - если проверка прошла успешно, иначе false.</returns>
        public override bool Validate(out String errorMessage)
        {
            return ValidateLengths("GprsSocketConfig(Настройки Socket GPRS)", out errorMessage, "Server", Server, 20);
        }
    }
}
