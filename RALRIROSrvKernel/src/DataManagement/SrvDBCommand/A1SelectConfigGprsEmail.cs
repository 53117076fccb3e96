namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка настроек GPRS Email, заданных для сообщения (таблица ConfigGprsEmail).
    /// </summary>
    internal class A1SelectConfigGprsEmail : A1OneIntParamDbCommand
    {
        private const string QUERY =
              "SELECT Smtpserv, Smtpun, Smtppw, Pop3serv, Pop3un, Pop3pw "
            + "FROM ConfigGprsEmail WHERE Message_ID = ?MessageId LIMIT 1";

        public A1SelectConfigGprsEmail(string connectionString)
            : base(connectionString, QUERY, "?MessageId")
        {
        }
    }
}
