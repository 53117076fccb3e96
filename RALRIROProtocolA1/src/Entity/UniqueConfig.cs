using System;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Уникальные параметры телетрека: ID диспетчера и пароли (команды 14, 24, 34, 44).
    /// </summary>
    public class UniqueConfig : CommonDescription
    {
        /// <summary>ID диспетчера (4).</summary>
        public String DispatcherID { get; set; } = String.Empty;

        /// <summary>Пароль (8).</summary>
        public String Password { get; set; } = String.Empty;

        /// <summary>Временный пароль (8).</summary>
        public String TmpPassword { get; set; } = String.Empty;

        /// <summary>
        /// Проверяет длины полей (4, 8, 8).
        /// </summary>
        /// <param name="errorMessage">Сообщение об ошибке.</param>
        /// <returns>True - если проверка прошла успешно, иначе false.</returns>
        public override bool Validate(out String errorMessage)
        {
            return ValidateLengths("UniqueConfig(Уникальные параметры)", out errorMessage,
                "DispatcherID", DispatcherID, 4, "Password", Password, 8, "TmpPassword", TmpPassword, 8);
        }
    }
}
