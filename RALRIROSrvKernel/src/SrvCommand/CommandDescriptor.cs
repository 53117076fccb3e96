namespace RALRIRO.SrvKernel.SrvCommand
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Класс занимается загрузкой информации о поддерживаемых сервером команд и предоставляет доступ к ней
    /// </summary>
    public static class CommandDescriptor
    {
        /// <summary>
        /// Коллекция содержит перечень поддерживаемых сервером команд
        /// </summary>
        private static Dictionary<Int32, string> commands;

        /// <summary>
        /// Метод инициализирует описание команд
        /// </summary>
        public static void Init(Dictionary<Int32, string> cmdDescription)
        {
            // The dictionary is stored by reference, not copied, so later changes by the caller
            // are visible here. Until Init runs, the lookups below throw NullReferenceException.
            commands = cmdDescription;
        }       
        /// <summary>
        /// Метод проверяет наличие команды в списке поддерживаемых (введена ли команда)
        /// </summary>
        /// <param name="cmdCode">Код команды</param>
        /// <returns>
        /// true - если код соответствует поддерживаемой команде.
        /// false - если код не соответствует поддерживаемой команде.
        /// </returns>
        public static Boolean IsCommandExist(Int32 cmdCode)
        {
            // A code that is absent from the map counts as not supported.
            if (commands.ContainsKey(cmdCode))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Метод возвращает описание команды, соответствующее переданному коду.
        /// </summary>
        /// <param name="cmdCode">Код команды.</param>
        /// <returns>Описание команды</returns>
        public static String GetDescription(Int32 cmdCode)
        {
            if (commands.ContainsKey(cmdCode))
            {
                return commands[cmdCode];
            }
            // Unknown codes get a fixed placeholder text instead of an exception, so callers can
            // always log a description.
            return "UNKNOWN COMMAND";
        }
    }
}
