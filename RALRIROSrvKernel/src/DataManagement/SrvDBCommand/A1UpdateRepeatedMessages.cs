using MySql.Data.MySqlClient;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выводит из обращения более ранние новые повторы той же команды телетрека (с меньшим MessageCounter).
    /// </summary>
    internal class A1UpdateRepeatedMessages : A1DbCommand
    {
        private const string QUERY =
              "UPDATE Messages SET isNew = 0 "
            + "WHERE (Mobitel_ID = ?MobitelId) AND (Command_ID = ?CommandId) AND (Direction = 1) AND (isNew = 1) "
            + "AND (MessageCounter < ?MessageCounter)";

        public A1UpdateRepeatedMessages(string connectionString)
            : base(connectionString, QUERY)
        {
            AddParameters(MySqlDbType.Int32, "?MobitelId", "?CommandId", "?MessageCounter");
        }

        /// <summary>
        /// Метод инициализирует параметры запроса
        /// </summary>
        /// <param name="initObjects">Item[0] - MobitelId  Item[1] - CommandId  Item[2] - MessageCounter</param>
        public override void Init(params object[] initObjects)
        {
            CheckInit(initObjects, 3);

            MyDbCommand.Parameters["?MobitelId"].Value = (int)initObjects[0];
            MyDbCommand.Parameters["?CommandId"].Value = (int)initObjects[1];
            MyDbCommand.Parameters["?MessageCounter"].Value = (int)initObjects[2];
        }
    }
}
