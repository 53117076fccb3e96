namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка параметров запроса GPS данных, заданных для сообщения (таблица DataGpsQuery).
    /// </summary>
    internal class A1SelectDataGpsQuery : A1OneIntParamDbCommand
    {
        private const string QUERY =
              "SELECT * FROM DataGpsQuery WHERE Message_ID = ?MessageId LIMIT 1";

        public A1SelectDataGpsQuery(string connectionString)
            : base(connectionString, QUERY, "?MessageId")
        {
        }
    }
}
