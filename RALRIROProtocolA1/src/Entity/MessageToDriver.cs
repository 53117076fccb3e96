using System;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Текстовое сообщение водителю (команда 10).
    /// </summary>
    public class MessageToDriver : CommonDescription
    {
        /// <summary>Текст сообщения (79).</summary>
        public String Text { get; set; } = String.Empty;

        /// <summary>
        /// Проверяет длину текста.
        /// </summary>
        /// <param name="errorMessage">Сообщение об ошибке.</param>
        /// <returns>True - если проверка прошла успешно, иначе false.</returns>
        public override bool Validate(out String errorMessage)
        {
            return ValidateLengths("MessageToDriver(Сообщение водителю)", out errorMessage, "Text", Text, 79);
        }
    }
}
