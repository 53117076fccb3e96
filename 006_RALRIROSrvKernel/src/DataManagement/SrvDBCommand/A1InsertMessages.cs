using System;
using System.Data;
using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Вставляет в Messages запись о сообщении, пришедшем от телетрека (Direction = 0).
    /// </summary>
    internal class A1InsertMessages : SrvDbCommand
    {
        private const string QUERY =
              "INSERT INTO Messages (Time, Command_ID, Source_ID, Address, Mobitel_ID, MessageCounter, isNew, Direction) "
            + "VALUES (?Time, ?CommandId, ?SourceId, ?Address, ?MobitelId, ?MessageCounter, 1, 0)";

        private int newMessageId;
        /// <summary>
        /// Id of the inserted Messages row; zero until a successful Execute.
        /// </summary>
        public int NewMessageId
        {
            get { return newMessageId; }
        }

        public A1InsertMessages(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;
            MyDbCommand.Parameters.Add(new MySqlParameter("?Time", MySqlDbType.Int32));
            MyDbCommand.Parameters.Add(new MySqlParameter("?CommandId", MySqlDbType.Int32));
            MyDbCommand.Parameters.Add(new MySqlParameter("?SourceId", MySqlDbType.Int32));
            MyDbCommand.Parameters.Add(new MySqlParameter("?Address", MySqlDbType.String));
            MyDbCommand.Parameters.Add(new MySqlParameter("?MobitelId", MySqlDbType.Int32));
            MyDbCommand.Parameters.Add(new MySqlParameter("?MessageCounter", MySqlDbType.Int32));
        }

        /// <summary>
        /// Метод инициализирует параметры запроса
        /// </summary>
        /// <param name="initObjects">Item[0] - unix time  Item[1] - CommandId  Item[2] - SourceId  Item[3] - address  Item[4] - MobitelId  Item[5] - MessageCounter</param>
        public override void Init(params object[] initObjects)
        {
            if (initObjects == null)
            {
                throw new ArgumentNullException("object[] initObjects",
                    string.Format(AppError.ARGUMENT_NULL, "Init", "A1InsertMessages", "object[] initObjects"));
            }
            if (initObjects.Length != 6)
            {
                throw new ArgumentException(string.Format(AppError.DB_WRONG_INIT_PARAMS_LENGTH,
                    "A1InsertMessages", initObjects.Length, 6), "object[] initObjects");
            }

            MyDbCommand.Parameters["?Time"].Value = (int)initObjects[0];
            MyDbCommand.Parameters["?CommandId"].Value = (int)initObjects[1];
            MyDbCommand.Parameters["?SourceId"].Value = (int)initObjects[2];
            MyDbCommand.Parameters["?Address"].Value = (string)initObjects[3];
            MyDbCommand.Parameters["?MobitelId"].Value = (int)initObjects[4];
            MyDbCommand.Parameters["?MessageCounter"].Value = (int)initObjects[5];
        }

        protected override ExecutionStatus InternalExecute()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();
            MyDbCommand.ExecuteNonQuery();
            newMessageId = (int)MyDbCommand.LastInsertedId;
            return ExecutionStatus.OK;
        }
    }
}
