namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка уникальных настроек (идентификатор диспетчера, пароли), заданных для сообщения.
    /// </summary>
    internal class A1SelectConfigUnique : A1OneIntParamDbCommand
    {
        private const string QUERY =
              "SELECT dsptId AS DispatcherID, pswd AS Password, tmpPswd AS TmpPassword "
            + "FROM ConfigUnique WHERE Message_ID = ?MessageId LIMIT 1";

        public A1SelectConfigUnique(string connectionString)
            : base(connectionString, QUERY, "?MessageId")
        {
        }
    }
}
