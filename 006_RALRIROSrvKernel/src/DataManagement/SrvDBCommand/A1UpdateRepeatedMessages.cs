using System;
using System.Data;
using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выводит из обращения более ранние новые повторы той же команды телетрека (с меньшим MessageCounter).
    /// </summary>
    internal class A1UpdateRepeatedMessages : SrvDbCommand
    {
        private const string QUERY =
              "UPDATE Messages SET isNew = 0 "
            + "WHERE (Mobitel_ID = ?MobitelId) AND (Command_ID = ?CommandId) AND (Direction = 1) AND (isNew = 1) "
            + "AND (MessageCounter < ?MessageCounter)";

        public A1UpdateRepeatedMessages(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;
            MyDbCommand.Parameters.Add(new MySqlParameter("?MobitelId", MySqlDbType.Int32));
            MyDbCommand.Parameters.Add(new MySqlParameter("?CommandId", MySqlDbType.Int32));
            MyDbCommand.Parameters.Add(new MySqlParameter("?MessageCounter", MySqlDbType.Int32));
        }

        /// <summary>
        /// Метод инициализирует параметры запроса
        /// </summary>
        /// <param name="initObjects">Item[0] - MobitelId  Item[1] - CommandId  Item[2] - MessageCounter</param>
        public override void Init(params object[] initObjects)
        {
            if (initObjects == null)
            {
                throw new ArgumentNullException("object[] initObjects",
                    string.Format(AppError.ARGUMENT_NULL, "Init", "A1UpdateRepeatedMessages", "object[] initObjects"));
            }
            if (initObjects.Length != 3)
            {
                throw new ArgumentException(string.Format(AppError.DB_WRONG_INIT_PARAMS_LENGTH,
                    "A1UpdateRepeatedMessages", initObjects.Length, 3), "object[] initObjects");
            }

            MyDbCommand.Parameters["?MobitelId"].Value = (int)initObjects[0];
            MyDbCommand.Parameters["?CommandId"].Value = (int)initObjects[1];
            MyDbCommand.Parameters["?MessageCounter"].Value = (int)initObjects[2];
        }

        protected override ExecutionStatus InternalExecute()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();
            MyDbCommand.ExecuteNonQuery();
            return ExecutionStatus.OK;
        }
    }
}
