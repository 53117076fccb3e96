using System;
using System.Data;
using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel.ErrorHandling;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка точек контрольной зоны в порядке их ввода.
    /// </summary>
    internal class A1SelectZonePoints : SrvDbCommand
    {
        private const string QUERY =
              "SELECT Latitude, Longitude FROM ZonePoints WHERE Zone_ID = ?ZoneId ORDER BY ZonePoint_ID";

        public A1SelectZonePoints(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;
            MyDbCommand.Parameters.Add(new MySqlParameter("?ZoneId", MySqlDbType.Int32));
        }

        /// <summary>
        /// Метод инициализирует параметры запроса
        /// </summary>
        /// <param name="initObjects">Item[0] - ZoneId</param>
        public override void Init(params object[] initObjects)
        {
            if (initObjects == null)
            {
                throw new ArgumentNullException("object[] initObjects",
                    string.Format(AppError.ARGUMENT_NULL, "Init", "A1SelectZonePoints", "object[] initObjects"));
            }
            if (initObjects.Length != 1)
            {
                throw new ArgumentException(string.Format(AppError.DB_WRONG_INIT_PARAMS_LENGTH,
                    "A1SelectZonePoints", initObjects.Length, 1), "object[] initObjects");
            }

            MyDbCommand.Parameters["?ZoneId"].Value = (int)initObjects[0];
        }

        protected override MySqlDataReader InternalExecuteReader()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();
            return MyDbCommand.ExecuteReader();
        }
    }
}
