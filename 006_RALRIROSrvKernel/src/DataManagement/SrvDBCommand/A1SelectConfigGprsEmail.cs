using System;
using System.Data;
using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel.ErrorHandling;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка настроек GPRS Email, заданных для сообщения (таблица ConfigGprsEmail).
    /// </summary>
    internal class A1SelectConfigGprsEmail : SrvDbCommand
    {
        private const string QUERY =
              "SELECT Smtpserv, Smtpun, Smtppw, Pop3serv, Pop3un, Pop3pw "
            + "FROM ConfigGprsEmail WHERE Message_ID = ?MessageId LIMIT 1";

        public A1SelectConfigGprsEmail(string connectionString)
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
                    string.Format(AppError.ARGUMENT_NULL, "Init", "A1SelectConfigGprsEmail", "object[] initObjects"));
            }
            if (initObjects.Length != 1)
            {
                throw new ArgumentException(string.Format(AppError.DB_WRONG_INIT_PARAMS_LENGTH,
                    "A1SelectConfigGprsEmail", initObjects.Length, 1), "object[] initObjects");
            }

            MyDbCommand.Parameters["?MessageId"].Value = (int)initObjects[0];
        }

        protected override MySqlDataReader InternalExecuteReader()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();
            return MyDbCommand.ExecuteReader();
        }
    }
}
