using System;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Конфигурация телефонных номеров телетрека (команды 12, 22, 32, 42).
    /// </summary>
    public class PhoneNumberConfig : CommonDescription
    {
        /// <summary>Разрешенный номер №1 (11).</summary>
        public String NumberAccept1 { get; set; } = String.Empty;

        /// <summary>Разрешенный номер №2 (11).</summary>
        public String NumberAccept2 { get; set; } = String.Empty;

        /// <summary>Разрешенный номер №3 (11).</summary>
        public String NumberAccept3 { get; set; } = String.Empty;

        /// <summary>Номер диспетчера (11).</summary>
        public String NumberDspt { get; set; } = String.Empty;

        /// <summary>Имя №1 (8).</summary>
        public String Name1 { get; set; } = String.Empty;

        /// <summary>Имя №2 (8).</summary>
        public String Name2 { get; set; } = String.Empty;

        /// <summary>Имя №3 (8).</summary>
        public String Name3 { get; set; } = String.Empty;

        /// <summary>SOS номер (11).</summary>
        public String NumberSOS { get; set; } = String.Empty;

        /// <summary>
        /// Проверяет длины номеров (11) и имен (8).
        /// </summary>
        /// <param name="errorMessage">Сообщение об ошибке.</param>
        /// <returns>True - если проверка прошла успешно, иначе false.</returns>
        public override bool Validate(out String errorMessage)
        {
            return ValidateLengths("PhoneNumberConfig(Конфигурация телефонных номеров)", out errorMessage,
                "NumberAccept1", NumberAccept1, 11, "NumberAccept2", NumberAccept2, 11, "NumberAccept3", NumberAccept3, 11,
                "NumberDspt", NumberDspt, 11, "Name1", Name1, 8, "Name2", Name2, 8, "Name3", Name3, 8, "NumberSOS", NumberSOS, 11);
        }
    }
}
