namespace RALRIRO.SrvKernel.SrvSystem.Messages
{
    /// <summary>
    /// Делегат пост-попытки внутреннего сервиса
    /// </summary>
    /// <param name="message">Отправляемое внутреннее сообщение</param>
    public delegate void HandleMessageDelegate(MessageSpec message);

    /// <summary>
    /// Интерфейс пост-попыток
    /// </summary>
    public interface IMsgDispatcher
    {
        /// <summary>
        /// Метод вызываемий для пост-попыток
        /// </summary>
        /// <param name="message">Сообщение для постинга</param>
        /// <returns>True если сообщение успешно поставлен для пересылки</returns>
        bool Post(MessageSpec message);
    }
}
