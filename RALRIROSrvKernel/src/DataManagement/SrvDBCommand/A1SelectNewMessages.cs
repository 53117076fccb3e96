namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка новых исходящих сообщений (Direction = 1) одного телетрека в порядке их поступления.
    /// </summary>
    internal class A1SelectNewMessages : A1OneIntParamDbCommand
    {
        private const string QUERY =
              "SELECT Message_ID AS MessageId, Command_ID AS CommandID, MessageCounter "
            + "FROM Messages "
            + "WHERE (Mobitel_ID = ?MobitelId) AND (isNew = 1) AND (Direction = 1) "
            + "ORDER BY Message_ID";

        public A1SelectNewMessages(string connectionString)
            : base(connectionString, QUERY, "?MobitelId")
        {
        }
    }
}
