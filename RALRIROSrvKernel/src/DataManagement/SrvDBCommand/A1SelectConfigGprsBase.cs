namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка основных настроек GPRS, заданных для сообщения (таблица ConfigGprsBase).
    /// </summary>
    internal class A1SelectConfigGprsBase : A1OneIntParamDbCommand
    {
        private const string QUERY =
              "SELECT Mode, Apnserv, Apnun, Apnpw, Dnsserv1, Dialn1, Ispun, Isppw "
            + "FROM ConfigGprsBase WHERE Message_ID = ?MessageId LIMIT 1";

        public A1SelectConfigGprsBase(string connectionString)
            : base(connectionString, QUERY, "?MessageId")
        {
        }
    }
}
