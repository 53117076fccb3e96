namespace RALRIRO.SrvKernel.SrvSystem.Messages
{
    // MessageType must be incremented for next item only
    /// <summary>
    /// Типы внутренних сообщений
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Explicit negative values keep UNDEFINED and DUMMY apart from the real messages, which
        /// start at 0.
        /// </summary>
        UNDEFINED = -2,
        DUMMY = -1,
        /// <summary>
        /// Команда управления - старт обработчика запросов
        /// </summary>
        CMD_START,
        /// <summary>
        /// Отклик обработчика запросов - о работе обработчика запросов
        /// </summary>
        STARTED,
        /// <summary>
        /// Команда управления - стоп обработчика запросов
        /// </summary>
        CMD_STOP,
        /// <summary>
        /// Отклик обработчика запросов - о остановке
        /// </summary>
        STOPPED,
        /// <summary>
        /// Команда управления - остановка текущего обработчика
        /// </summary>
        STOP_EXECUTING_THREAD,
        /// <summary>
        /// Все подключения отработаны. 
        /// </summary>
        CONNECTIONS_AVAILABLE,
        /// <summary>
        /// Произошло переполнение буфера
        /// </summary>
        ERROR_OVERFLOW,
        /// <summary>
        /// Событие об получении очередного пакета
        /// </summary>
        PACKET_RECEIVED,
        /// <summary>
        /// Обработка состояния завершена
        /// </summary>
        STATE_EXECUTING_DONE,
        /// <summary>
        /// Флаг обновления состояния подключения
        /// </summary>
        SETTINGS_REFRESH,
        /// <summary>
        /// New members are only appended after the last one, because the values follow the
        /// declaration order.
        /// </summary>
        CHECK_MAIL,
        MESSAGE_READ,
        REFRESH_SETTINGS,
        HL_FOUND,
        /// <summary>
        /// Установить соединения с транспортным сервисом.
        /// Сообщение идет в обратную сторону - от транспортного сервиса.
        /// </summary>
        CONNECT,
        HandleIncomTransportPacket,
        EstablishSrvConnection,
        ConnectionIsOk
    }
}
