using System;
using System.Data;
using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel.ErrorHandling;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка телефонных номеров, заданных для сообщения: ConfigTel со ссылками на Telnumbers (нет номера - пустая строка).
    /// </summary>
    internal class A1SelectConfigPhone : SrvDbCommand
    {
        private const string QUERY =
              "SELECT COALESCE(tSos.TelNumber, '') AS NumberSOS, "
            + "COALESCE(tDspt.TelNumber, '') AS NumberDspt, "
            + "COALESCE(t1.TelNumber, '') AS NumberAccept1, "
            + "COALESCE(t2.TelNumber, '') AS NumberAccept2, "
            + "COALESCE(t3.TelNumber, '') AS NumberAccept3, "
            + "COALESCE(t1.Name, '') AS Name1, "
            + "COALESCE(t2.Name, '') AS Name2, "
            + "COALESCE(t3.Name, '') AS Name3 "
            + "FROM ConfigTel c "
            + "LEFT JOIN Telnumbers tSos ON tSos.TelNumber_ID = c.telSOS "
            + "LEFT JOIN Telnumbers tDspt ON tDspt.TelNumber_ID = c.telDspt "
            + "LEFT JOIN Telnumbers t1 ON t1.TelNumber_ID = c.telAccept1 "
            + "LEFT JOIN Telnumbers t2 ON t2.TelNumber_ID = c.telAccept2 "
            + "LEFT JOIN Telnumbers t3 ON t3.TelNumber_ID = c.telAccept3 "
            + "WHERE c.Message_ID = ?MessageId LIMIT 1";

        public A1SelectConfigPhone(string connectionString)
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
                    string.Format(AppError.ARGUMENT_NULL, "Init", "A1SelectConfigPhone", "object[] initObjects"));
            }
            if (initObjects.Length != 1)
            {
                throw new ArgumentException(string.Format(AppError.DB_WRONG_INIT_PARAMS_LENGTH,
                    "A1SelectConfigPhone", initObjects.Length, 1), "object[] initObjects");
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
