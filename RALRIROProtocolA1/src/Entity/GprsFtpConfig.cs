using System;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Настройки FTP GPRS (команды 53, 63, 73, 83).
    /// </summary>
    public class GprsFtpConfig : CommonDescription
    {
        /// <summary>FTP сервер (25).</summary>
        public String Server { get; set; } = String.Empty;

        /// <summary>Логин (10).</summary>
        public String Login { get; set; } = String.Empty;

        /// <summary>Пароль (10).</summary>
        public String Password { get; set; } = String.Empty;

        /// <summary>Путь к конфигурации (20).</summary>
        public String ConfigPath { get; set; } = String.Empty;

        /// <summary>Путь для выгрузки (20).</summary>
        public String PutPath { get; set; } = String.Empty;

        /// <summary>
        /// Проверяет длины полей.
        /// </summary>
        /// <param name="errorMessage">Сообщение об ошибке.</param>
        /// <returns>True - если проверка прошла успешно, иначе false.</returns>
        public override bool Validate(out String errorMessage)
        {
            return ValidateLengths("GprsFtpConfig(Настройки FTP GPRS)", out errorMessage,
                "Server", Server, 25, "Login", Login, 10, "Password", Password, 10, "ConfigPath", ConfigPath, 20, "PutPath", PutPath, 20);
        }
    }
}
