namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка настроек GPRS провайдера, заданных для сообщения (таблица ConfigGprsInit).
    /// </summary>
    internal class A1SelectConfigGprsProvider : A1OneIntParamDbCommand
    {
        private const string QUERY =
              "SELECT Domain, InitString "
            + "FROM ConfigGprsInit WHERE Message_ID = ?MessageId LIMIT 1";

        public A1SelectConfigGprsProvider(string connectionString)
            : base(connectionString, QUERY, "?MessageId")
        {
        }
    }
}
