using System;
using System.Data;
using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel.ErrorHandling;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка новых исходящих сообщений (Direction = 1) одного телетрека в порядке их поступления.
    /// </summary>
    internal class A1SelectNewMessages : SrvDbCommand
    {
        private const string QUERY =
              "SELECT Message_ID AS MessageId, Command_ID AS CommandID, MessageCounter "
            + "FROM Messages "
            + "WHERE (Mobitel_ID = ?MobitelId) AND (isNew = 1) AND (Direction = 1) "
            + "ORDER BY Message_ID";

        public A1SelectNewMessages(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;
            MyDbCommand.Parameters.Add(new MySqlParameter("?MobitelId", MySqlDbType.Int32));
        }

        /// <summary>
        /// Метод инициализирует параметры запроса
        /// </summary>
        /// <param name="initObjects">Item[0] - MobitelId</param>
        public override void Init(params object[] initObjects)
        {
            if (initObjects == null)
            {
                throw new ArgumentNullException("object[] initObjects",
                    string.Format(AppError.ARGUMENT_NULL, "Init", "A1SelectNewMessages", "object[] initObjects"));
            }
            if (initObjects.Length != 1)
            {
                throw new ArgumentException(string.Format(AppError.DB_WRONG_INIT_PARAMS_LENGTH,
                    "A1SelectNewMessages", initObjects.Length, 1), "object[] initObjects");
            }

            MyDbCommand.Parameters["?MobitelId"].Value = (int)initObjects[0];
        }

        protected override MySqlDataReader InternalExecuteReader()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();
            return MyDbCommand.ExecuteReader();
        }
    }
}
