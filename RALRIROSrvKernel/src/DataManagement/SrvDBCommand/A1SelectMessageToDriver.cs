/*
 * Fetches the driver message text stored for one message id through a parameterised MySQL query.
 * Init sets ?MessageId and has to run before InternalExecuteReader, which opens the connection and
 * returns the reader.
 */
using System;
using System.Data;

using MySql.Data.MySqlClient;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    class A1SelectMessageToDriver : SrvDbCommand
    {
        /// <summary>
        /// COALESCE turns a NULL DriverMessage into an empty string, so the Message column is never
        /// DBNull. With no LIMIT, every row matching the id is returned.
        /// </summary>
        private const string QUERY = "SELECT COALESCE(DriverMessage, '') AS Message "
                                   + "FROM ConfigDriverMessage "
                                   + " WHERE Message_ID = ?MessageId";

        public A1SelectMessageToDriver(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;

            /// Add parameters.
            /// Входные параметры
            MyDbCommand.Parameters.Add(new MySqlParameter("?MessageId", MySqlDbType.Int32));
        }

        /// <summary>
        /// Выполняет инициализацию входных параметров запроса.
        /// </summary>
        /// <param name="initObjects">Массив с входными параметрами для запроса:
        /// messageId.</param>
        public override void Init(params Object[] initObjects)
        {
            if (initObjects == null)
            {
                throw new ArgumentNullException("object[] initObjects",
                    string.Format("{0}. В метод {1} класса {2} не передан параметр {3}.",
                    "Srv_2", "Init", "A1SelectMessageToDriver", "object[] initObjects"));
            }
            // Exactly one argument is allowed, and it has to be boxed as Int32 for the cast below
            // to succeed.
            if (initObjects.Length != 1)
            {
                throw new ArgumentException(string.Format(
                    "{0}. Команде {1} в метод Init передан параметр object[] initObjects длиной {2}, ожидалось принять массив длиной {3}.",
                    "Srv_48", "A1SelectMessageToDriver", initObjects.Length, 1), "object[] initObjects");
            }

            /// Параметры ?messageId
            MyDbCommand.Parameters["?MessageId"].Value = (Int32)initObjects[0];
        }

        protected override MySqlDataReader InternalExecuteReader()
        {
            // Each call opens the connection; the returned reader stays open on it.
            MyDbCommand.Connection = this.Connection;
            Connection.Open();
            return MyDbCommand.ExecuteReader();
        }
    }
}
