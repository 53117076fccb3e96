using System;
using System.Data;
using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Устанавливает флаг доставки сообщения телетреку.
    /// </summary>
    internal class A1UpdateDeliveredMessage : SrvDbCommand
    {
        private const string QUERY =
              "UPDATE Messages SET isDelivered = 1 WHERE Message_ID = ?MessageId";

        public A1UpdateDeliveredMessage(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;
            MyDbCommand.Parameters.Add(new MySqlParameter("?MessageId", MySqlDbType.Int32));
        }

        /// <summary>
        /// Метод инициализирует параметры запроса
        /// </summary>
        /// <param name="initObjects">Item[0] - MessageId</param>
        public override void Init(params object[] initObjects)
        {
            if (initObjects == null)
            {
                throw new ArgumentNullException("object[] initObjects",
                    string.Format(AppError.ARGUMENT_NULL, "Init", "A1UpdateDeliveredMessage", "object[] initObjects"));
            }
            if (initObjects.Length != 1)
            {
                throw new ArgumentException(string.Format(AppError.DB_WRONG_INIT_PARAMS_LENGTH,
                    "A1UpdateDeliveredMessage", initObjects.Length, 1), "object[] initObjects");
            }

            MyDbCommand.Parameters["?MessageId"].Value = (int)initObjects[0];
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
