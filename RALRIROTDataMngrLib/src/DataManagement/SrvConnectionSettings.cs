namespace RALRIRO.TDataMngrLib.DataManagement
{
    /// <summary>
    /// Настройки подключения к телематическому серверу из таблицы ServiceInit.
    /// </summary>
    internal struct SrvConnectionSettings
    {
        public string Host;
        public int Port;
        public string User;
        public string Password;
    }
}
