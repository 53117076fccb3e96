using System;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Общая часть всех сообщений протокола A1: идентификаторы команды, сообщения и телетрека,
    /// исходный пакет и его hex представление.
    /// </summary>
    public abstract class CommonDescription
    {
        /// <summary>
        /// Получить или задать идентификатор команды.
        /// </summary>
        public CommandDescriptor CommandID { get; set; }

        /// <summary>
        /// Получить или задать идентификатор сообщения в рамках команды.
        /// </summary>
        public ushort MessageID { get; set; }

        /// <summary>
        /// Получить или задать короткий идентификатор телетрека (4 символа).
        /// </summary>
        public String ShortID { get; set; }

        /// <summary>
        /// Получить или задать идентификатор телетрека в БД.
        /// </summary>
        public int MobitelID { get; set; }

        /// <summary>
        /// Получить или задать пакет уровня LEVEL0 (160 байт).
        /// </summary>
        public byte[] Source { get; set; }

        /// <summary>
        /// Получить или задать hex представление пакета.
        /// </summary>
        public String Message { get; set; }

        /// <summary>
        /// Возвращает описание сообщения для журнала.
        /// </summary>
        /// <returns>Строка с идентификаторами сообщения.</returns>
        public virtual String GetDebugInfo()
        {
            return String.Format("{0}: ShortID = {1}, MessageID = {2}, MobitelID = {3}", GetType().Name, ShortID, MessageID, MobitelID);
        }

        /// <summary>
        /// Проверяет корректность заполнения полей.
        /// </summary>
        /// <param name="errorMessage">Сообщение об ошибке.</param>
        /// <returns>True - если проверка прошла успешно, иначе false.</returns>
        public virtual bool Validate(out String errorMessage)
        {
            errorMessage = String.Empty;
            return true;
        }

        /// <summary>
        /// Проверяет длины строковых атрибутов по тройкам (название атрибута, значение, максимальная длина).
        /// </summary>
        /// <param name="entity">Название сущности для сообщения об ошибке.</param>
        /// <param name="errorMessage">Сообщение об ошибке (A1_9) для первого слишком длинного атрибута.</param>
        /// <param name="checks">Тройки: название атрибута, значение, максимальная длина.</param>
        /// <returns>True - если все длины допустимы, иначе false.</returns>
        protected static bool ValidateLengths(String entity, out String errorMessage, params object[] checks)
        {
            errorMessage = String.Empty;
            for (int i = 0; i < checks.Length; i += 3)
            {
                if (((String)checks[i + 1]).Length > (int)checks[i + 2])
                {
                    errorMessage = String.Format("A1_9. Длина значения атрибута {0} сущности {1} не может быть больше {2}.", checks[i], entity, checks[i + 2]);
                    return false;
                }
            }

            return true;
        }
    }
}
