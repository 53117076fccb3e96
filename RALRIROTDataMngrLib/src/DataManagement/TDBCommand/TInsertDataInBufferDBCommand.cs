using System;
using System.Data;
using System.Text;

using MySql.Data.MySqlClient;

using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.TDataMngrLib.DataManagement.TDBCommand
{
    /// <summary>
    /// Вставляет пакет строк GPS (из TCommand.GetParsedRow) одним запросом в онлайн-буфер
    /// DataGpsBuffer; поля каждой строки передаются параметрами.
    /// </summary>
    internal class TInsertDataInBufferDBCommand : TDbCommand
    {
        /// <summary>
        /// Columns in the field order of DataGpsInfo64.GetAssembledRow, then the server packet id.
        /// </summary>
        private const string INSERT = "INSERT INTO DataGpsBuffer (Mobitel_ID, LogID, Latitude, Longitude, Direction, Acceleration, UnixTime, Speed, Valid, Satellites, RssiGsm, Events, SensorsSet, Voltage, DGPS, Sensors, SrvPacketID) VALUES ";
        private const int FIELD_COUNT = 17;
        //признак строки 64-байтового пакета
        private const string ROW_PREFIX = "%%NB";

        private string[] rows;

        public TInsertDataInBufferDBCommand(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
        }

        /// <summary>
        /// initObjects: один элемент - массив строк данных string[].
        /// </summary>
        public override void Init(params object[] initObjects)
        {
            rows = (string[])initObjects[0];
            if (rows == null)
            {
                throw new ArgumentNullException("string[] rows", AppError.DB_NULL_DATA_INSERT_COMMAND);
            }
        }

        /// <summary>
        /// A malformed row throws here, inside Execute, so the batch fails and is split and retried.
        /// </summary>
        protected override ExecutionStatus InternalExecute()
        {
            StringBuilder query = new StringBuilder(INSERT);
            MyDbCommand.Parameters.Clear();
            for (int i = 0; i < rows.Length; i++)
            {
                string row = rows[i].StartsWith(ROW_PREFIX) ? rows[i].Substring(ROW_PREFIX.Length) : rows[i];
                string[] fields = row.Split(',');
                if (fields.Length != FIELD_COUNT)
                {
                    throw new ArgumentException(string.Format("Строка данных GPS содержит {0} полей, ожидалось {1}: {2}", fields.Length, FIELD_COUNT, rows[i]));
                }
                query.Append(i == 0 ? "(" : ",(");
                for (int j = 0; j < FIELD_COUNT; j++)
                {
                    string name = string.Format("?r{0}f{1}", i, j);
                    query.Append(j == 0 ? name : "," + name);
                    // DGPS and Sensors come as quoted literals ('...'): the quotes are not data.
                    MyDbCommand.Parameters.AddWithValue(name, fields[j].Trim('\''));
                }
                query.Append(")");
            }
            MyDbCommand.CommandText = query.ToString();
            MyDbCommand.Connection = Connection;
            Connection.Open();
            MyDbCommand.ExecuteNonQuery();
            return ExecutionStatus.OK;
        }
    }
}
