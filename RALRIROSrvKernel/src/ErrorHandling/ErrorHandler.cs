namespace RALRIRO.SrvKernel.ErrorHandling
{
    using System;
    using System.Data.Common;
    using RALRIRO.SrvKernel.Logging;
    using RemoteInteractionLib;


    /// <summary>
    /// Класс обрабатывает ошибки и записывает их в лог
    /// </summary>
    public static class ErrorHandler
    {
        /// <summary>
        /// Максимальное количество ошибок DBException
        /// </summary>
        private const short MAX_DB_ERROR_ALLOW = 10;
        /// <summary>
        /// Максимальное количество ошибок Exception
        /// </summary>
        private const short MAX_COMMON_ERROR_ALLOW = 50;
        /// <summary>
        /// Время в миллисекундах на ошибки DBException
        /// </summary>
        private const Int32 ALLOW_DB_ERRORS_TIMEOUT = 60 * 1000;
        /// <summary>
        /// Время в миллисекундах на ошибки Exception
        /// </summary>
        private const Int32 ALLOW_COMMON_ERRORS_TIMEOUT = 10 * 1000 * 60;
        /// <summary>
        /// Текст сообщения для ошибок
        /// </summary>
        private const string ERROR_MESSAGE = "\r\n Ошибка {0} \r\n Объект: {1} \r\n Метод: {2} \r\n StackTrace: \r\n {3} \r\n";
        /// <summary>
        /// Текст сообщения для предупреждений
        /// </summary>
        private const string WARNING_MESSAGE = "\r\n Предупреждение: {0} \r\n";
        /// <summary>
        /// Количество ошибок DBException
        /// </summary>
        private static ExceptionCounter DbExcepionCounter;
        /// <summary>
        /// Количество остальных ошибок
        /// </summary>
        private static ExceptionCounter CommonExcepionCounter;
                
        /// <summary>
        /// Событие информирует о превышяении времени на обработку ошибок типа DBException
        /// </summary>
        public static event CommonEventDelegate OverflowDBExceptionsEvent;
        /// <summary>
        /// Событие информирует о превышяении времени на обработку остальных ошибок типа Exception
        /// </summary>
        public static event CommonEventDelegate OverflowCommonExceptionsEvent;

        /// <summary>
        /// Статический конструктор класса
        /// </summary>
        static ErrorHandler()
        {
            DbExcepionCounter = new ExceptionCounter(MAX_DB_ERROR_ALLOW, ALLOW_DB_ERRORS_TIMEOUT);
            DbExcepionCounter.OverflowEvent += new CommonEventDelegate(OnOverflowDBException);

            CommonExcepionCounter = new ExceptionCounter(MAX_COMMON_ERROR_ALLOW, ALLOW_COMMON_ERRORS_TIMEOUT);
            CommonExcepionCounter.OverflowEvent += new CommonEventDelegate(OnOverflowCommonException);
        }

        /// <summary>
        /// Осуществляет обработку ошибки (запись в лог)
        /// </summary>
        /// <param name="ex">Объект ошибки</param>
        public static void Handle(Exception ex)
        {
            Handle(ex, ErrorLevel.ERROR);
        }

        /// <summary>
        /// Осуществляет обработку ошибки (запись в лог)
        /// </summary>
        /// <param name="ex">Объект ошибки</param>
        /// <param name="level">Уровень важности ситуации</param>
        public static void Handle(Exception ex, ErrorLevel level)
        {
            // Null is rejected before any logging, so a null exception never reaches the counters.
            if (ex == null)
            {
                throw new ArgumentNullException("ex", AppError.ERROR_HANDLER_NULL_HANDLE);
            }

            // Every level is logged and added to the error list, but only ERROR level feeds the
            // overflow counters. Warnings never raise an alert.
            String errorMessage = AssembleErrorMessage(ex, level);
            Logger.Write(errorMessage);
            RemoteInteractionLib.RepositOfStat.AddInErrorLst(DateTime.Now.ToString() + errorMessage);

            if (level == ErrorLevel.ERROR)
            {
                // DbException subclasses, such as MySqlException, go to the stricter counter: 10
                // per minute, against 50 in ten minutes for everything else.
                if (ex is DbException)
                {
                    DbExcepionCounter.Increment();
                }
                else
                {
                    CommonExcepionCounter.Increment();
                }
            }
        }

        /// <summary>
        /// Метод создает сообщение об ошибке
        /// </summary>
        /// <param name="ex">Объект с информацией об ошибке ошибки</param>
        /// <param name="level">Уровень важности ситуации</param>
        /// <returns>Текст сообщения</returns>
        private static string AssembleErrorMessage(Exception ex, ErrorLevel level)
        {
            String errorMessage;            

            switch (level)
            {
                case ErrorLevel.MildError:
                case ErrorLevel.ERROR:
                    errorMessage = String.Format(
                        ERROR_MESSAGE,
                        ex.Message,
                        ex.Source,
                        ex.TargetSite,
                        ex.StackTrace);

                    break;
                case ErrorLevel.WARNING:
                    errorMessage = String.Format(WARNING_MESSAGE, ex.Message);
                    break;

                // Every defined level is handled above; any other value produces an empty message, but that
                // message is still written to the log.
                default:
                    errorMessage = "";
                    break;
            }            
            
            return errorMessage;            
        }

        /// <summary>
        /// Обработчик события о превышяении времени на обработку ошибок типа DBException
        /// </summary>        
        private static void OnOverflowDBException(object sender, EventArgsEx args)
        {
            String message = String.Format(
                            AppError.ERROR_OVERFLOW_EX_COUNT,
                            typeof(DbException).Name,
                            Convert.ToString(MAX_DB_ERROR_ALLOW));
            Logger.Write(message);
            // The reason is reported through the same args object, and sender is always null.
            // Subscribers must not rely on sender.
            if (OverflowDBExceptionsEvent != null)
            {
                args.Message = message;
                OverflowDBExceptionsEvent(null, args);
            }
        }

        /// <summary>
        /// Обработчик события о превышяении времени на обработку остальных ошибок типа Exception
        /// </summary>        
        private static void OnOverflowCommonException(object sender, EventArgsEx args)
        {
            String message = String.Format(
                            AppError.ERROR_OVERFLOW_EX_COUNT,
                            typeof(Exception).Name,
                            Convert.ToString(MAX_COMMON_ERROR_ALLOW));
            Logger.Write(message);
            if (OverflowCommonExceptionsEvent != null)
            {
                args.Message = message;
                OverflowCommonExceptionsEvent(null, args);
            }
        }
    }
}
