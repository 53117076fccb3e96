using System;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Основные настройки GPRS (команды 50, 60, 70, 80).
    /// </summary>
    public class GprsBaseConfig : CommonDescription
    {
        /// <summary>Режим.</summary>
        public ushort Mode { get; set; }

        /// <summary>APN сервер (25).</summary>
        public String ApnServer { get; set; } = String.Empty;

        /// <summary>Логин APN (10).</summary>
        public String ApnLogin { get; set; } = String.Empty;

        /// <summary>Пароль APN (10).</summary>
        public String ApnPassword { get; set; } = String.Empty;

        /// <summary>DNS сервер (16).</summary>
        public String DnsServer { get; set; } = String.Empty;

        /// <summary>Номер дозвона (11).</summary>
        public String DialNumber { get; set; } = String.Empty;

        /// <summary>Логин GPRS (10).</summary>
        public String GprsLogin { get; set; } = String.Empty;

        /// <summary>Пароль GPRS (10).</summary>
        public String GprsPassword { get; set; } = String.Empty;

        /// <summary>
        /// Проверяет длины строковых полей.
        /// </summary>
        /// <param name="errorMessage">Сообщение об ошибке.</param>
        /// <returns>True - если проверка прошла успешно, иначе false.</returns>
        public override bool Validate(out String errorMessage)
        {
            return ValidateLengths("GprsBaseConfig(Основные настройки GPRS)", out errorMessage,
                "ApnServer", ApnServer, 25, "ApnLogin", ApnLogin, 10, "ApnPassword", ApnPassword, 10, "DnsServer", DnsServer, 16,
                "DialNumber", DialNumber, 11, "GprsLogin", GprsLogin, 10, "GprsPassword", GprsPassword, 10);
        }
    }
}
