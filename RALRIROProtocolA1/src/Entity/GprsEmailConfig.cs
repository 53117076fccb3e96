using System;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Настройки Email GPRS: SMTP и POP3 серверы (команды 51, 61, 71, 81).
    /// </summary>
    public class GprsEmailConfig : CommonDescription
    {
        /// <summary>SMTP сервер (25).</summary>
        public String SmtpServer { get; set; } = String.Empty;

        /// <summary>Логин SMTP (10).</summary>
        public String SmtpLogin { get; set; } = String.Empty;

        /// <summary>Пароль SMTP (10).</summary>
        public String SmtpPassword { get; set; } = String.Empty;

        /// <summary>POP3 сервер (25).</summary>
        public String Pop3Server { get; set; } = String.Empty;

        /// <summary>Логин POP3 (10).</summary>
        public String Pop3Login { get; set; } = String.Empty;

        /// <summary>Пароль POP3 (10).</summary>
        public String Pop3Password { get; set; } = String.Empty;

        /// <summary>
        /// Проверяет длины полей.
        /// </summary>
        /// <param name="errorMessage">Сообщение об ошибке.</param>
        /// <returns>True - если проверка прошла успешно, иначе false.</returns>
        public override bool Validate(out String errorMessage)
        {
            return ValidateLengths("GprsEmailConfig(Настройки Email GPRS)", out errorMessage,
                "SmtpServer", SmtpServer, 25, "SmtpLogin", SmtpLogin, 10, "SmtpPassword", SmtpPassword, 10,
                "Pop3Server", Pop3Server, 25, "Pop3Login", Pop3Login, 10, "Pop3Password", Pop3Password, 10);
        }
    }
}
