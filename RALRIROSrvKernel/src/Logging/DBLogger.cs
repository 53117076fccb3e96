using System;
using RALRIRO.A1;

namespace RALRIRO.SrvKernel.Logging
{
    /// <summary>
    /// Класс для логирования событий в колонку DBMessage таблицы Messages с одновременной 
    /// записью технического сообщения в лог-файл.
    /// </summary>
    class DBLogger : BaseLogger
    {
        public DBLogger()
        {
            // Construction always throws, so this logger cannot be instantiated.
            throw new ApplicationException("Class DBLogger not implemented yet");
        }
    }
}
