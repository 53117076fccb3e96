/*
 * Defines the severity levels of server errors and a catalogue of message templates. Every
 * template starts with its own code of the form Srv_N, and most carry String.Format placeholders
 * that callers fill. A1InsertConfigPhone, for instance, formats ARGUMENT_NULL and
 * DB_WRONG_INIT_PARAMS_LENGTH with its method name, a class label and the argument values.
 */
namespace RALRIRO.SrvKernel.ErrorHandling
{   
    /// <summary>
    /// Типы сообщений об ошибках работы сервера
    /// </summary>
    public enum ErrorLevel 
    {
        ERROR, WARNING,
        /// <summary>
        /// Warning is an alias with the same value as WARNING, so MildError follows it as 2. ERROR
        /// is 0, and WARNING and Warning both equal 1.
        /// </summary>
        Warning = WARNING, MildError
    }

    /// <summary>
    /// Список констант содержит сообщения об ошибках сервера.
    /// </summary>
    public static class AppError
    {

        /// <summary>
        /// {0} is a method name and {1} a class name.
        /// </summary>
        public const string NOT_IMPLEMENTED =
                    "Srv_1. Метод {0} класса {1} должен быть перекрыт в потомках. Не следует вызывать его напрямую.";
        /// <summary>
        /// Traced from A1InsertConfigPhone.Init called with null: {0}=Init,
        /// {1}=A1InsertConfigPhoneDbCommand and {2}=object[] initObjects, which gives 'Srv_2. В
        /// метод Init класса A1InsertConfigPhoneDbCommand не передан параметр object[]
        /// initObjects.'
        /// </summary>
        public const string ARGUMENT_NULL =
                    "Srv_2. В метод {0} класса {1} не передан параметр {2}.";
        public const string BUFFER_OVERFlOW =
                    "Srv_3. Произошло переполнение буфера(метод {0} класса {1}).";

        public const string LOGGER_ABSTRACT_USING =
                    "Srv_15. Do not use abstract class Logger directly.";
        
        public const string ERROR_HANDLER_NULL_CTOR =
                  "Srv_20. В конструктор объекта ErrorHandler не передана ссылка на интерфейс ILogger.";
        public const string ERROR_HANDLER_NULL_HANDLE =
            "Srv_21. В метод Handle объекта ErrorHandler не передан параметр исключение(Exception).";
        /// <summary>
        /// {0} is the error type and {1} the allowed count that was exceeded.
        /// </summary>
        public const string ERROR_OVERFLOW_EX_COUNT =
            "Srv_22. Количество ошибок типа {0} превысило допустимое значение {1}.";

        public const string SETTINGS_FILE_NOT_FOUND =
            "Srv_30. Не найден файл с настройками {0}.";

        public const string DB_NUMBER_COLUMNS =
                    "Srv_40. Количесво столбцов в таблице {0} и полученного набора данных после выполнения команды {1} различны.";
        public const string DB_NULL_DATAMANAGER_CTOR =
            "Srv_41. В конструктор объекта SrvDbCommand не передан параметр строка подключения.";
        public const string DB_NULL_DATA_INSERT_COMMAND =
            "Srv_42. В метод инициализации (Init) команды вставки новых данных не передан массив строк данных";
        public const string DB_NULL_DATAGPS_PARAM =
            "Srv_43. В метод DataManager.InsertDataInBuffer не передан обязательный параматр DataGpsStruct[] DataGPS.";
        public const string DB_NUMBER_COLUMNS_LOST_DATA =
                    "Srv_44. Количесво столбцов в наборе данных пропущенных записей: {0}, и ожидаемое количество: {1}, различны.";
        /// <summary>
        /// {0} receives the connection string itself.
        /// </summary>
        public const string DB_CONNECTION = "Srv_45. Невозможно подключиться к базе данных. Строка подключения: {0}";
        /// <summary>
        /// Templates without placeholders, like this one, can be used as they are, without
        /// String.Format.
        /// </summary>
        public const string DB_COMMAND_POOL = "Srv_46. Не была проведена инициализация пула команд.";
        public const string DB_CRITICAL_COMMAND = "Srv_47. Не выполнена важная команда: {0}. Дальнейшая работа обработка невозможна.";
        /// <summary>
        /// {0} is the command, {1} the length received and {2} the length expected.
        /// A1InsertConfigPhone given a two-item array yields 'длиной 2, ожидалось принять массив
        /// длиной 3'.
        /// </summary>
        public const string DB_WRONG_INIT_PARAMS_LENGTH = "Srv_48. Команде {0} в метод Init передан параметр object[] initObjects длиной {1}, ожидалось принять массив длиной {2}.";
        /// <summary>
        /// Takes three values: the command, the connection string and the error text. The embedded
        /// \r\n breaks place them on separate lines.
        /// </summary>
        public const string DB_COMMAND_EXECUTING_FAILED = "Srv_49. Ошибка выполнения команды {0}, строка подключения: {1}. \r\n Сообщение об ошибке: {2} \r\n Детализированную информацию см. ниже.";

        public const string CMD_NULL_PARAM_CTOR =
            "Srv_60. В конструктор команды {0} не передан обязательный параметр byte[] Params.";
        public const string PARSING_NULL_ARGUMENT =
            "Srv_80. В метод {0} статического класса TransportPacketHandler не передан параметр {1}.";
        public const string PARSING_OUT_OF_RANGE_ARRAY =
                    "Srv_81. Длина массива байт переданная в метод {0} должна быть <= {1}";
        /// <summary>
        /// {0} is the command, {1} the expected byte count and {2} the received byte count.
        /// </summary>
        public const string PARSING_UNEXPECTED_LENGTH_COMMAND =
                    "Srv_82. Длина пакета команды {0} не соответсвует ожиданиям. Ожидалось {1} байт, пришло {2} байт.";
        public const string PARSING_ZERO_LENGTH =
                    "Srv_83. Длина пакета команды равна нулю.";
        public const string PARSING_OUT_OF_RANGE =
                    "Srv_84. Переданный параметр {0} в метод GetSubArray вышел за пределы диапазона.";
        public const string PARSING_UNKNOWN_COMMAND =
            "Srv_85. Неизвестная команда {0}";
        /// <summary>
        /// Takes four values: the method, the class, the expected bytes and the passed bytes.
        /// </summary>
        public const string PARSING_UNEXPECTED_LENGTH_ARRAY =
            "Srv_86. Длина параметра-массива метода {0} класса {1} не соответсвует ожиданиям. Ожидалось {2} байт, передано {3} байт.";

        public const string TRANSPORT_NULL_PARAM_CTOR =
            "Srv_100. В конструктор Communicator не передан параметр {0}.";
        public const string TRANSPORT_PORT_PARAM_CTOR =
            "Srv_101. В конструктор Communicator передано неправильное значение порта {0} (параметр Port).";
        /// <summary>
        /// {0} takes the internal error text and {1} the IP address.
        /// </summary>
        public const string TRANSPORT_INTERNAL =
            "Srv_102. Внутренняя ошибка транспортного уровня: \r\n {0}.\r\n IpAddress: {1}." ;

        public const string MAINCTRL_COMMAND_NOT_IMPLEMENTED =
            "Srv_130. Для команды {0} не реализован обработчик.";
        public const string MAINCTRL_QUEUE_NULL_ARGUMENT =
                    "Srv_131. В метод {0} менеджера очереди команд не передан параметр {1}.";
        public const string MAINCTRL_START_FAILURE = "Srv_132. Невозможно запустить сервер см. лог-файл.";

        public const string CACHE_ROW_NOT_FOUND = "Srv_150. Не найдена строка в таблице {0}, критерии поиска: {1}.";
        
        /// <summary>
        /// In the A1 templates with two placeholders, {0} is the message and {1} the device.
        /// A1_TT_NOT_FOUND takes only the short identifier.
        /// </summary>
        public const string A1_DECODE_CMD_WRONG = "Srv_170. Непредвиденное появление команды-сообщения {0} от телетрека {1}.";
        public const string A1_TT_NOT_FOUND = "Srv_171. Телетрек с коротким идентификатором {0} не зарегистрирован в базе данных.";
        public const string A1_SAVE_NOT_IMPLEMENTED = "Srv_172. Сохранение {0} поступающих по протоколу A1 не поддерживается в текущей версии.";
        public const string A1_ENCODE_CMD_WRONG = "Srv_173. Непредвиденное появление команды-сообщения {0} для телетрека {1}." ;
        public const string A1_LOAD_NOT_IMPLEMENTED = "Srv_174. Формирование сообщения {0} для телетрека (протокол A1) не поддерживается в текущей версии.";
    }
}
