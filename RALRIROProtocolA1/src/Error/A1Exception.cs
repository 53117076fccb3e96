using System;

namespace RALRIRO.Protocol.A1.Error
{
    /// <summary>
    /// Ошибка кодирования или раскодирования пакета протокола A1 (текст начинается с кода A1_N).
    /// </summary>
    public class A1Exception : Exception
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса A1Exception.
        /// </summary>
        /// <param name="message">Текст ошибки.</param>
        public A1Exception(String message)
            : base(message)
        {
        }
    }
}
