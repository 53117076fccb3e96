namespace RALRIRO.Protocol.A1
{
    /// <summary>
    /// Идентификаторы команд протокола A1 (байт 0 пакета LEVEL3). Исходящая команда равна коду
    /// команды в БД (Messages.CommandID), ответ телетрека - коду запроса + 10.
    /// </summary>
    public enum CommandDescriptor : byte
    {
        /// <summary>Сообщение водителю.</summary>
        MessageToDriver = 10,
        /// <summary>Установка SMS адресов.</summary>
        SMSConfigSet = 11,
        /// <summary>Установка телефонных номеров.</summary>
        PhoneConfigSet = 12,
        /// <summary>Установка настроек событий.</summary>
        EventConfigSet = 13,
        /// <summary>Установка уникальных параметров.</summary>
        UniqueConfigSet = 14,
        /// <summary>Установка контрольных зон.</summary>
        ZoneConfigSet = 15,
        /// <summary>Установка идентификационных параметров.</summary>
        IdConfigSet = 17,
        /// <summary>Ответ на установку SMS адресов.</summary>
        SetSmsNumbersAnswer = 21,
        /// <summary>Ответ на установку телефонных номеров.</summary>
        SetCallingNumbersAnswer = 22,
        /// <summary>Ответ на установку настроек событий.</summary>
        SetEventsNumbersAnswer = 23,
        /// <summary>Ответ на установку уникальных параметров.</summary>
        SetUniquesAnswer = 24,
        /// <summary>Подтверждение реконфигурирования зон от телетрека.</summary>
        SetZonesStateAnswer = 25,
        /// <summary>Ответ на установку идентификационных параметров.</summary>
        SetPredefinedIdsAnswer = 27,
        /// <summary>Запрос SMS адресов.</summary>
        SMSConfigQuery = 31,
        /// <summary>Запрос телефонных номеров.</summary>
        PhoneConfigQuery = 32,
        /// <summary>Запрос настроек событий.</summary>
        EventConfigQuery = 33,
        /// <summary>Запрос уникальных параметров.</summary>
        UniqueConfigQuery = 34,
        /// <summary>Запрос данных GPS.</summary>
        DataGpsQuery = 36,
        /// <summary>Запрос идентификационных параметров.</summary>
        IdConfigQuery = 37,
        /// <summary>Ответ на запрос SMS адресов.</summary>
        SetSmsNumbersAnswerError = 41,
        /// <summary>Ответ на запрос телефонных номеров.</summary>
        SetCallingNumbersAnswerError = 42,
        /// <summary>Ответ на запрос настроек событий.</summary>
        SetEventsNumbersAnswerError = 43,
        /// <summary>Ответ на запрос уникальных параметров.</summary>
        SetUniquesAnswerError = 44,
        /// <summary>Ответ на запрос данных GPS.</summary>
        DataGpsAnswer = 46,
        /// <summary>Ответ на запрос идентификационных параметров.</summary>
        SetPredefinedIdsAnswerError = 47,
        /// <summary>Данные GPS (обратная совместимость с прежними версиями A1-firmware).</summary>
        DataAnswer = 49,
        /// <summary>Установка основных настроек GPRS.</summary>
        GprsBaseConfigSet = 50,
        /// <summary>Установка настроек Email GPRS.</summary>
        GprsEmailConfigSet = 51,
        /// <summary>Установка настроек Socket GPRS.</summary>
        GprsSocketConfigSet = 52,
        /// <summary>Установка настроек FTP GPRS.</summary>
        GprsFtpConfigSet = 53,
        /// <summary>Установка настроек провайдера GPRS.</summary>
        GprsProviderConfigSet = 54,
        /// <summary>Ответ на установку основных настроек GPRS.</summary>
        SetGprsBaseAnswer = 60,
        /// <summary>Ответ на установку настроек Email GPRS.</summary>
        SetGprsEmailAnswer = 61,
        /// <summary>Ответ на установку настроек Socket GPRS.</summary>
        SetGprsSocketAnswer = 62,
        /// <summary>Ответ на установку настроек FTP GPRS.</summary>
        SetGprsFtpAnswer = 63,
        /// <summary>Ответ на установку настроек провайдера GPRS.</summary>
        SetGprsProvidersAnswer = 64,
        /// <summary>Запрос основных настроек GPRS.</summary>
        GprsBaseConfigQuery = 70,
        /// <summary>Запрос настроек Email GPRS.</summary>
        GprsEmailConfigQuery = 71,
        /// <summary>Запрос настроек Socket GPRS.</summary>
        GprsSocketConfigQuery = 72,
        /// <summary>Запрос настроек FTP GPRS.</summary>
        GprsFtpConfigQuery = 73,
        /// <summary>Запрос настроек провайдера GPRS.</summary>
        GprsProviderConfigQuery = 74,
        /// <summary>Ответ на запрос основных настроек GPRS.</summary>
        SetGprsBaseAnswerError = 80,
        /// <summary>Ответ на запрос настроек Email GPRS.</summary>
        SetGprsEmailAnswerError = 81,
        /// <summary>Ответ на запрос настроек Socket GPRS.</summary>
        SetGprsSocketAnswerError = 82,
        /// <summary>Ответ на запрос настроек FTP GPRS.</summary>
        SetGprsFtpAnswerError = 83,
        /// <summary>Ответ на запрос настроек провайдера GPRS.</summary>
        SetGprsProvidersAnswerError = 84,
        /// <summary>Ошибка ответа на запрос (Decoder такой код не выдает).</summary>
        QueryAnswerError = 255
    }
}
