namespace RALRIRO.SrvKernel.Logging
{
    using System;

    /// <summary>
    /// Class intended for writing messages to log
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Метод записывает сообщение в лог.
        /// </summary>
        public static void Write(string message)
        {
            LoggerInst.Write(message);            
        }

        /// <summary>
        /// Метод записывает в лог символическое обозначение и сообщение.
        /// </summary>
        /// <param name="symbol">Символическое обозначение.</param>
        /// <param name="message">Сообщение.</param>
        public static void Write(string symbol,string message)
        {
            // The symbol and the message are joined with a single space, so "E" and "fail" become
            // "E fail".
            Write(String.Format("{0} {1}",symbol,message));
        }

        /// <summary>
        /// Метод записывает сообщение, если DebugMode = true.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        public static void WriteDebug(string symbol, string message)
        {
            // The DebugMode flag is read on every call, so changing it at runtime takes effect on
            // the next call.
            if (SrvSettings.DebugMode)
            {
                Write(String.Format("{0} {1}", symbol, message));
            }
        }

        /// <summary>
        /// Метод записывает сообщение, если DebugMode = true.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        public static void WriteDebug(string message)
        {
            if (SrvSettings.DebugMode)
            {
                LoggerInst.Write(message);
            }
        }

        /// <summary>
        /// Метод для очистки объекта от старой информации (например для файлового объекта удаление
        /// старых лог файлов.
        /// </summary>
        public static void CleanOldInformation()
        {
            LoggerInst.CleanOldInformation();
        }

        /// <summary>
        /// Возвращает путь к логам.
        /// </summary>
        /// <returns>Путь к логам.</returns>
        public static string GetLogPath()
        {
            return LoggerInst.GetLogPath();
        }

        private static ILogger LoggerInst
        {
            get
            {                
                // Double-checked lazy creation: the first check avoids taking the lock on every
                // call, and the second check inside the lock stops two threads from both creating
                // a FileLogger.
                if (loggerInst == null)
                {
                    lock (syncObject)
                    {
                        if (loggerInst == null)
                        {
                            loggerInst = Logger.CreateFileLogger();
                        }
                    }
                }
                return loggerInst;
            }
        }

        /// <summary>
        /// This field is not volatile. Thread safety of the first read depends on the lock in
        /// LoggerInst.
        /// </summary>
        private static ILogger loggerInst;

        private static object syncObject = new object();
        
        /// <summary>
        /// Метод создает объект записи в файл
        /// </summary>
        private static ILogger CreateFileLogger()
        {
            return new FileLogger();
        }
    }
}
