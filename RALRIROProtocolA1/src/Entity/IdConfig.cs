using System;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Идентификационные параметры телетрека и его модулей (команды 17, 27, 37, 47).
    /// </summary>
    public class IdConfig : CommonDescription
    {
        /// <summary>Короткий идентификатор (4).</summary>
        public String DevIdShort { get; set; } = String.Empty;

        /// <summary>Длинный идентификатор (16).</summary>
        public String DevIdLong { get; set; } = String.Empty;

        /// <summary>Идентификатор модуля GPS (4).</summary>
        public String ModuleIdGps { get; set; } = String.Empty;

        /// <summary>Идентификатор модуля GSM/GPRS (4).</summary>
        public String ModuleIdGsm { get; set; } = String.Empty;

        /// <summary>Идентификатор модуля MM (4).</summary>
        public String ModuleIdMm { get; set; } = String.Empty;

        /// <summary>Идентификатор модуля RF (4).</summary>
        public String ModuleIdRf { get; set; } = String.Empty;

        /// <summary>Идентификатор модуля SS (4).</summary>
        public String ModuleIdSs { get; set; } = String.Empty;

        /// <summary>Версия протокола (16).</summary>
        public String VerProtocolLong { get; set; } = String.Empty;

        /// <summary>Краткая версия протокола (4).</summary>
        public String VerProtocolShort { get; set; } = String.Empty;

        /// <summary>
        /// Проверяет длины полей по ширине их полей в пакете.
        /// </summary>
        /// <param name="errorMessage">Сообщение об ошибке.</param>
        /// <returns>True - если проверка прошла успешно, иначе false.</returns>
        public override bool Validate(out String errorMessage)
        {
            return ValidateLengths("IdConfig(Идентификационные параметры)", out errorMessage,
                "DevIdShort", DevIdShort, 4, "DevIdLong", DevIdLong, 16, "ModuleIdGps", ModuleIdGps, 4,
                "ModuleIdGsm", ModuleIdGsm, 4, "ModuleIdMm", ModuleIdMm, 4, "ModuleIdRf", ModuleIdRf, 4,
                "ModuleIdSs", ModuleIdSs, 4, "VerProtocolLong", VerProtocolLong, 16, "VerProtocolShort", VerProtocolShort, 4);
        }
    }
}
