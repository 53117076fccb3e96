/*
 * Reads the ConfigEvent row stored for one message id with a parameterised MySQL query. Init has
 * to run first, since it sets the ?MessageId value; InternalExecuteReader then opens the
 * connection and returns the reader.
 */
using System;
using System.Data;

using MySql.Data.MySqlClient;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    class A1SelectConfigEvent : SrvDbCommand
    {
        /// <summary>
        /// SELECT * returns every column of the table, and LIMIT 1 keeps at most one row even if
        /// several rows share the Message_ID.
        /// </summary>
        private const string QUERY = "SELECT * "
                                   + "FROM ConfigEvent WHERE Message_ID = ?MessageId "
                                   + "LIMIT 1";

        public A1SelectConfigEvent(string connectionString) : base(connectionString)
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
                    "Srv_2", "Init", "A1SelectConfigEvent", "object[] initObjects"));
            }
            // Exactly one element is accepted. The unboxing cast to Int32 throws
            // InvalidCastException if that element is boxed as another type, such as a long.
            if (initObjects.Length != 1)
            {
                throw new ArgumentException(string.Format(
                    "{0}. Команде {1} в метод Init передан параметр object[] initObjects длиной {2}, ожидалось принять массив длиной {3}.",
                    "Srv_48", "A1SelectConfigEvent", initObjects.Length, 1), "object[] initObjects");
            }

            /// Параметры ?messageId
            MyDbCommand.Parameters["?MessageId"].Value = (Int32)initObjects[0];
        }

        protected override MySqlDataReader InternalExecuteReader()
        {
            // The connection is opened on each call, and the reader is returned still open and
            // bound to this connection.
            MyDbCommand.Connection = this.Connection;
            Connection.Open();
            return MyDbCommand.ExecuteReader();
        }
    }
}
