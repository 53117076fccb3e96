namespace RALRIRO.SrvKernel.SrvCommand.Sending
{
    /// <summary>
    /// Тип отправки ответа
    /// </summary>
    public enum SendingType
    {
        /// <summary>
        /// Response sent to one connection or to all of them.
        /// </summary>
        SINGLE, BROADCAST
    }
}
