using System;
using System.Data;
using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel.ErrorHandling;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка основных настроек GPRS, заданных для сообщения (таблица ConfigGprsBase).
    /// </summary>
    internal class A1SelectConfigGprsBase : SrvDbCommand
    {
        private const string QUERY =
              "SELECT Mode, Apnserv, Apnun, Apnpw, Dnsserv1, Dialn1, Ispun, Isppw "
            + "FROM ConfigGprsBase WHERE Message_ID = ?MessageId LIMIT 1";

        public A1SelectConfigGprsBase(string connectionString)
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
                    string.Format(AppError.ARGUMENT_NULL, "Init", "A1SelectConfigGprsBase", "object[] initObjects"));
            }
            if (initObjects.Length != 1)
            {
                throw new ArgumentException(string.Format(AppError.DB_WRONG_INIT_PARAMS_LENGTH,
                    "A1SelectConfigGprsBase", initObjects.Length, 1), "object[] initObjects");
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
