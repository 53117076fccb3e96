using MySql.Data.MySqlClient;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Связывает отправленное сообщение с текстом отправки (Sources) и отмечает его отправленным: оно больше не новое.
    /// </summary>
    internal class A1UpdateSentMessage : A1DbCommand
    {
        private const string QUERY =
              "UPDATE Messages SET Source_ID = ?SourceId, isSend = 1, isNew = 0 WHERE Message_ID = ?MessageId";

        public A1UpdateSentMessage(string connectionString)
            : base(connectionString, QUERY)
        {
            AddParameters(MySqlDbType.Int32, "?MessageId", "?SourceId");
        }

        /// <summary>
        /// Метод инициализирует параметры запроса
        /// </summary>
        /// <param name="initObjects">Item[0] - MessageId  Item[1] - SourceId</param>
        public override void Init(params object[] initObjects)
        {
            CheckInit(initObjects, 2);

            MyDbCommand.Parameters["?MessageId"].Value = (int)initObjects[0];
            MyDbCommand.Parameters["?SourceId"].Value = (int)initObjects[1];
        }
    }
}
