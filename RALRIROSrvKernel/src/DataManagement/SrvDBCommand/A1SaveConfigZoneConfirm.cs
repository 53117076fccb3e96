using System;
using System.Data;

using MySql.Data.MySqlClient;

using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выполняет запись подтврждения записи параметров геозон для телетреков A1
    /// с помощью SQL-запроса.
    /// </summary>
    class A1SaveConfigZoneConfirm : SrvDbCommand
    {
        /// <summary>
        /// Stores the tracker's zone result in the AdvCounter column of the Messages row named by
        /// ZoneMsgId; no other column is touched.
        /// </summary>
        private const string QUERY = "UPDATE Messages SET AdvCounter = ?ZoneResult WHERE Message_ID = ?ZoneMsgId";

        public A1SaveConfigZoneConfirm(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;

            /// Add parameters.
            MyDbCommand.Parameters.Add(new MySqlParameter("?ZoneResult", MySqlDbType.Int32));
            // Parameter order here does not matter, since values are assigned by name in Init.
            MyDbCommand.Parameters.Add(new MySqlParameter("?ZoneMsgId", MySqlDbType.Int32));
        }

        /// <summary>
        /// Выполняет инициализацию входных параметров запроса.
        /// </summary>
        /// <param name="initObjects">Массив с входными параметрами для запроса:
        /// zoneMsgId, zoneResult.</param>
        public override void Init(params object[] initObjects)
        {
            if (initObjects == null)
            {
                // Init needs exactly two values, so a null array is refused before anything is
                // bound.
                throw new ArgumentNullException("object[] initObjects",
                    string.Format("{0}. В метод {1} класса {2} не передан параметр {3}.",
                    "Srv_2", "Init", "A1SaveConfigZoneConfirm", "object[] initObjects"));
            }
            if (initObjects.Length != 2)
            {
                throw new ArgumentException(string.Format(
                    "{0}. Команде {1} в метод Init передан параметр object[] initObjects длиной {2}, ожидалось принять массив длиной {3}.",
                    "Srv_48", "A1SaveConfigZoneConfirm", initObjects.Length, 2), "object[] initObjects");
            }

            /// Параметры ?ZoneMsgId, ?ZoneResult
            MyDbCommand.Parameters["?ZoneMsgId"].Value = (int)initObjects[0];
            // Index 0 is the zone message id and index 1 the result, the reverse of the parameter
            // order in the query; a value that is not a boxed int throws InvalidCastException.
            MyDbCommand.Parameters["?ZoneResult"].Value = (int)initObjects[1];
        }

        /// <summary>
        /// Выполняет SQL-запрос, задействованный для записи в БД
        /// подтверждения записи параметров геозоны.
        /// </summary>
        protected override ExecutionStatus InternalExecute()
        {
            MyDbCommand.Connection = this.Connection;
            // The connection is opened here on every run, so the base class has to own closing it.
            Connection.Open();
            MyDbCommand.ExecuteNonQuery();

            // OK is returned even when no row matched, because the affected-row count is not
            // checked.
            return ExecutionStatus.OK;
        }
    }
}
