/*
 * Looks up a tracker's Mobitel_ID from its short device id. Init stores the id and resets the
 * cached result to -1. InternalExecute then runs the query as a scalar, and MobitelId exposes the
 * result. That result means something only after a successful execution that followed Init.
 */
using System;
using System.Data;

using MySql.Data.MySqlClient;

using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выполняет получение идентификатора телетрека по его короткому идентификатору
    /// с помощью SQL-запроса.
    /// </summary>
    class GetMobitelIdDbCommand : SrvDbCommand
    {
        /// <summary>
        /// For each config ID, the subquery picks the row with the highest
        /// InternalMobitelConfig_ID, so only a tracker's latest config version is matched against
        /// devIdShort. For example, if config ID 5 has rows numbered 3 and 7, only row 7's
        /// devIdShort counts.
        /// </summary>
        private const string QUERY = "SELECT m.Mobitel_ID AS MobitelID "
                                     + "FROM mobitels m JOIN internalmobitelconfig c "
                                     + "   ON (c.ID = m.InternalMobitelConfig_ID) "
                                     + "WHERE (c.InternalMobitelConfig_ID = ( "
                                     + "   SELECT intConf.InternalMobitelConfig_ID "
                                     + "   FROM internalmobitelconfig intConf "
                                     + "   WHERE (intConf.ID = c.ID) "
                                     + "   ORDER BY intConf.InternalMobitelConfig_ID DESC "
                                     + "   LIMIT 1)) AND (c.devIdShort = ?devIdShort) ";

        /// <summary>
        /// Holds -1 until a query finds a value.
        /// </summary>
        private Int32 mobitelId;

        public GetMobitelIdDbCommand(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;
            MyDbCommand.Parameters.Add(new MySqlParameter("?devIdShort", MySqlDbType.String));
        }

        /// <summary>
        /// Выполняет инициализацию входных параметров запроса.
        /// </summary>
        /// <param name="initObjects">Массив с входными параметрами для запроса:
        /// devIdShort.</param>
        public override void Init(params Object[] initObjects)
        {
            if (initObjects == null)
            {
                throw new ArgumentNullException("object[] initObjects",
                    string.Format("{0}. В метод {1} класса {2} не передан параметр {3}.",
                    "Srv_2", "Init", "GetMobitelIdDbCommand", "object[] initObjects"));
            }
            if (initObjects.Length != 1)
            {
                throw new ArgumentException(string.Format(
                    "{0}. Команде {1} в метод Init передан параметр object[] initObjects длиной {2}, ожидалось принять массив длиной {3}.",
                    "Srv_48", "GetMobitelIdDbCommand", initObjects.Length, 1), "object[] initObjects");
            }

            // Reset here so that a result from an earlier run does not survive a new Init.
            mobitelId = -1;

            /// Параметры ?devIdShort
            MyDbCommand.Parameters["?devIdShort"].Value = (String)initObjects[0];
        }

        /// <summary>
        /// Выполняет SQL-запрос, возвращающий идентификатор телетрека.
        /// </summary>
        protected override ExecutionStatus InternalExecute()
        {
            MyDbCommand.Connection = this.Connection;
            Connection.Open();
            // ExecuteScalar takes the first column of the first row, so if several trackers share
            // the short id, only one id comes back.
            object scalar = MyDbCommand.ExecuteScalar();
            // No matching row gives null and a NULL column gives DBNull; both yield ERROR_DATA and
            // leave MobitelId at -1.
            if (scalar == null || scalar == DBNull.Value)
            {
                return ExecutionStatus.ERROR_DATA;
            }
            mobitelId = Convert.ToInt32(scalar);
            return ExecutionStatus.OK;
        }

        #region Свойства, предназначенные для доступа к данным о результатах работы запроса

        public Int32 MobitelId
        {
            get { return mobitelId; }
        }

        #endregion
    }
}
