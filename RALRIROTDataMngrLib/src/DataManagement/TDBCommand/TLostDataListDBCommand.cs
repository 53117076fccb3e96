/*
 * Reads every row of DataGpsLost with no filter. Columns come in the order Mobitel_ID,
 * Begin_SrvPacketID, End_SrvPacketID, matching the fields of LostDataRange.
 */
using System.Data;

using MySql.Data.MySqlClient;

namespace RALRIRO.TDataMngrLib.DataManagement.TDBCommand
{
    /// <summary>
    /// Читает из базы данных все диапазоны потерянных пакетов телетреков.
    /// </summary>
    internal class TLostDataListDBCommand : TDbCommand
    {
        private const string QUERY = "SELECT Mobitel_ID, Begin_SrvPacketID, End_SrvPacketID FROM DataGpsLost";

        public TLostDataListDBCommand(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;
        }

        protected override MySqlDataReader InternalExecuteReader()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();
            // The reader is returned open, so the connection must stay open until the caller has
            // finished reading.
            return MyDbCommand.ExecuteReader();
        }
    }
}
